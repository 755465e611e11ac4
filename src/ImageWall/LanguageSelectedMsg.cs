namespace Wpf.ImageWall
{
    /// <summary>
    /// Carries the picked language's name.
    /// </summary>
    public class LanguageSelectedMsg
    {
        public string Language { get; private set; }
        public LanguageSelectedMsg(string language)
        {
            Language = language;
        }
    }
}
