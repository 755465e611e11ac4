/*
 * Fetches thumbnail images over HTTP in two ways. On demand, each DownloadThumbnailMsg from the
 * default messenger starts a background worker that downloads one file; when the worker finishes,
 * a DownloadThumbnailCompletedMsg is broadcast if the file then exists. In bulk, UpdateAllThumbs
 * downloads every thumbnail in the given list into a fresh temp directory and then moves the
 * results into the thumbnail path, replacing older copies. Download errors are swallowed
 * throughout, so the presence of a file is the only sign of success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using GalaSoft.MvvmLight.Messaging;

namespace Wpf.ImageWall.Thumbs
{
    public class ThumbDownloader
    {
        /// <summary>
        /// Query template where {0} takes the cid and {1} the width in pixels.
        /// </summary>
        private const string DIRECT_THUMB_URI_FORMAT =
            "http://images1.newsstand.example/docserver/getimage.aspx?cid={0}&width={1}";

        readonly IList<Thumbnail> _thumbnails;
        private readonly string _thumbnailPath;
        /// <summary>
        /// Shared client used only by the bulk path, which calls it one file at a time; on-demand
        /// downloads each create their own client.
        /// </summary>
        private readonly WebClient _webClient = new WebClient();

        public ThumbDownloader(string thumbnailPath, IList<Thumbnail> thumbnails)
        {
            _thumbnails = thumbnails;
            _thumbnailPath = thumbnailPath;

            // Registering here means every DownloadThumbnailMsg sent after construction is handled
            // by this instance.
            Messenger.Default.Register<DownloadThumbnailMsg>(this, Download);
        }

        private void Download(DownloadThumbnailMsg msg)
        {
            var filename = msg.Filename;
            using (var worker = new BackgroundWorker())
            {
                worker.DoWork += (sender, args) =>
                                     {
                                         Download(filename);
                                     };
                // Runs after DoWork ends, whether the download succeeded or not, so OnDownloaded
                // has to check the file itself.
                worker.RunWorkerCompleted += (obj, args) =>
                                                 {
                                                     OnDownloaded(filename);
                                                 };
                worker.RunWorkerAsync();
            }
        }

        private void OnDownloaded(string filename)
        {
            // Download swallows its exceptions, so a missing file is the only way to tell that the
            // download failed; no message is sent in that case.
            if (!File.Exists(filename)) //error handleling -- download failed!!
                return;

            try
            {
                // Stamps the file with the time it arrived; if this fails, the completed message
                // is still sent.
                File.SetCreationTime(filename, DateTime.Now);
            }
            catch (Exception)
            {
            }

            Messenger.Default.Send(new DownloadThumbnailCompletedMsg(filename));
        }

        private void Download(string filename)
        {
            // The file name must have the form cid_size: "0042_225.png" gives the cid "0042" and
            // the size "225". A name without an underscore has no tokens[1].
            var fn = Path.GetFileNameWithoutExtension(filename);
            // GetFileNameWithoutExtension returns null only for a null path.
            if (fn == null)
                return;

            var tokens = fn.Split('_');
            var cid = tokens[0];
            var size = tokens[1];

            var uri = GetThumbUri(cid, size);
            var webClient = new WebClient();
            try
            {
                webClient.DownloadFile(uri, filename);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs synchronously on the calling thread and downloads the whole list before anything is
        /// moved.
        /// </summary>
        public void UpdateAllThumbs()
        {
            //download all thumbs to temp directory first
            var tempDir = CreateTempDirectory();
            // Downloading into a separate directory leaves the cache untouched until the move
            // loop, and only files that were actually written there replace cached ones.
            DownloadThumbnails(tempDir);

            //copy the downloaded thumbs to the image cachee directory (overwirte any existing one)
            var directory = new DirectoryInfo(tempDir);
            var fileInfos = directory.GetFiles();
            foreach (var fi in fileInfos)
            {
                var filename = Path.Combine(tempDir, fi.Name);
                var destination = Path.Combine(_thumbnailPath, fi.Name);
                try
                {
                    // The existing copy is deleted first because File.Move throws when the
                    // destination already exists; a failure on one file skips only that file.
                    if (File.Exists(destination))
                        File.Delete(destination);

                    File.Move(filename, destination);
                }
                catch (Exception)
                {
                }
            }

            //clean up the temp folder
            Directory.Delete(tempDir, true);
        }

        /// <summary>
        /// GetRandomFileName supplies a random name, which is used here as the directory name under
        /// the system temp path.
        /// </summary>
        private static string CreateTempDirectory()
        {
            var fileName = Path.GetRandomFileName();
            var tempDir = Path.Combine(Path.GetTempPath(), fileName);
            Directory.CreateDirectory(tempDir);

            return tempDir;
        }

        private void DownloadThumbnails(string path)
        {
            foreach (var thumb in _thumbnails)
            {
                LoadThumbnail(thumb, path);
            }
        }

        private void LoadThumbnail(Thumbnail thumbNail, string path)
        {
            var cid = thumbNail.Cid;
            var filename = Path.Combine(path, thumbNail.FileName);
            var size = thumbNail.Size;

            // The Cid setter already pads to four characters, so a stored "0042" passes through
            // unchanged.
            var uri = GetThumbUri(cid.PadLeft(4, '0'), size);
            try
            {
                _webClient.DownloadFile(uri, filename);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// A cid of "0042" with size 225 yields the query cid=0042&amp;width=225; a non-null date
        /// appends &amp;date= with the date formatted as yyyyMMdd.
        /// </summary>
        public static Uri GetThumbUri(object cid, object size, DateTime? date = null)
        {
            var uri = string.Format(DIRECT_THUMB_URI_FORMAT, cid, size);
            if (date != null)
                uri += string.Format("&date={0:yyyyMMdd} ", date);

            return new Uri(uri);
        }
    }
}
