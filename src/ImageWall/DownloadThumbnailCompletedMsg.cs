/*
 * Message object that carries the file name of a thumbnail whose download has completed.
 */
namespace Wpf.ImageWall
{
    class DownloadThumbnailCompletedMsg
    {
        private readonly string _filename;

        public DownloadThumbnailCompletedMsg(string filename)
        {
            _filename = filename;
        }

        public string Filename
        {
            get { return _filename; }
        }
    }
}
