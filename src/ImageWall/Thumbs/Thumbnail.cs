/*
 * Describes one thumbnail by cid and pixel size; the cid is stored left-padded to four characters,
 * and the file name comes from ImageCache for that cid and size.
 */
using Wpf.Images;

namespace Wpf.ImageWall.Thumbs
{
    public class Thumbnail
    {
        private string _cid;

        public const int LARGE_SIZE = 225;
        public const int SMALL_SIZE = 110;

        public int Size;

        public string FileName
        {
            get
            {
                return ImageCache.GetFilename(Cid, Size);
            }
        }

        public string Cid
        {
            get
            {
                return _cid;
            }
            set
            {
                // "7" becomes "0007", while values of four or more characters are kept as they
                // are; a null value throws.
                _cid = value.PadLeft(4, '0');
            }
        }
    }
}
