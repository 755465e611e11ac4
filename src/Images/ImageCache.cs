using System;
using System.IO;
using System.Windows.Media.Imaging;
using Wpf.ImageWall.Thumbs;
using Wpf.ViewModels;

namespace Wpf.Images
{
    class ImageCache
    {
        private const string DIRECT_THUMB_URI_FORMAT = "http://images1.thumbhost.example/docs/docserver/getimage.aspx?cid={0}&width={1}";
        /// <summary>
        /// Cached file names join cid and width, e.g. cid "1234" at width 110 gives "1234_110.jpg".
        /// </summary>
        private const string THUMB_FILE_TEMPLATE = @"{0}_{1}.jpg";

        private readonly string _imagesPath;

        public ImageCache()
        {
            _imagesPath = VMLocator.Instance.ThumbNailFileManager.ImagesPath;
        }

        /// <summary>
        /// Returns null when the thumbnail isn't cached yet; the download then runs and invokes
        /// callback, so callers must handle a null result. Each download gets its own downloader,
        /// which keeps that download's path and callback.
        /// </summary>
        public BitmapSource ReadSmallImage(string cid, Action callback)
        {
            BitmapImage image = GetSmall(cid);
            if (image == null)
                new WebImageDownloader().DownloadImage(GetThumbPath(cid, Thumbnail.SMALL_SIZE), GetUri(cid, Thumbnail.SMALL_SIZE), callback);
            return image;
        }

        private static Uri GetUri(string cid, int size)
        {
            return new Uri(string.Format(DIRECT_THUMB_URI_FORMAT, cid, size));
        }

        public BitmapImage GetSmall(string cid)
        {
            string path = GetThumbPath(cid, Thumbnail.SMALL_SIZE);
            if (!File.Exists(path))
                return null;
            try
            {
                return ReadImageFromFile(path);
            }
            catch
            {
                // Any read or decode failure counts as not cached.
                return null;
            }
        }

        private string GetThumbPath(string cid, int size)
        {
            return Path.Combine(_imagesPath, GetFilename(cid, size));
        }

        public static string GetFilename(string cid, int size)
        {
            return string.Format(THUMB_FILE_TEMPLATE, cid, size);
        }

        private static BitmapImage ReadImageFromFile(string path)
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // An empty file yields null rather than a decode exception.
                if (stream.Length == 0)
                    return null;
                img.StreamSource = stream;
                // OnLoad decodes the whole stream before the using block closes it; Freeze then
                // lets other threads use the image.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.EndInit();
                img.Freeze();
            }
            return img;
        }

        public static string GetCidFromFilename(string filename)
        {
            // The cid is the part of the name before its first underscore: "0101_110.jpg" gives "0101".
            return Path.GetFileNameWithoutExtension(filename).Split('_')[0];
        }
    }
}
