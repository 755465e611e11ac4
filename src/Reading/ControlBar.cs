namespace Wpf.Reading
{
    /// <summary>
    /// The screens the control bars are set up for.
    /// </summary>
    public enum ControlBar
    {
        Wall,
        MyLibrary,
        SectionView,
        PdfView,
        TopStories
    }
}
