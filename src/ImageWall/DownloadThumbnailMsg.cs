/*
 * Immutable message that carries one file name, set once at construction.
 */
namespace Wpf.ImageWall
{
  internal class DownloadThumbnailMsg
  {
    private readonly string _filename;
    public DownloadThumbnailMsg(string filename)
    {
      _filename = filename;
    }

    public string Filename { get { return _filename; } }
  }
}
