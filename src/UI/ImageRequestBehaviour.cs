namespace Wpf.UI
{
    /// <summary>
    /// Whether a section snapshot requests its stories' images (Enqueue) or is taken without them
    /// (Off).
    /// </summary>
    public enum ImageRequestBehaviour
    {
        Off,
        Enqueue
    }
}
