// Stand-in for the Microsoft.SceReader framework: enums carried by the messages. Names that callers use for one meaning share a value.
namespace Microsoft.SceReader.Messages
{
    public enum ViewType
    {
        Horizontal = 0,
        Portrait = Horizontal,
        ListView = Horizontal,
        SectionHeadlines = Horizontal,
        Vertical = 1,
        Landscape = Vertical,
        GridView = Vertical,
        SectionStories = Vertical
    }

    /// <summary>
    /// The default, 0, closes: a default-constructed CloseServiceWindowsMsg closes every service window.
    /// </summary>
    public enum CloseBehaviour
    {
        Yes = 0,
        Close = Yes,
        CloseWindow = Yes,
        CloseMyLibrary = Yes,
        CloseMyLibraryAndMyLibraryEditMode = Yes,
        KeepAlive = 1,
        NoForceClose = KeepAlive
    }

    public enum ResetSearchTextBox
    {
        Reset = 0,
        No
    }
}
