/*
 * Downloads one image asynchronously to a local path. On success it queues the callback on a
 * dispatcher; on error or cancellation it deletes the local file and never calls the callback.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Threading;

namespace Wpf.Images
{
    class WebImageDownloader
    {
        /// <summary>
        /// Per-instance state read by the completion handler, so a second DownloadImage call on the
        /// same instance overwrites the callback and path of the first.
        /// </summary>
        Action _action;
        string _localPath;

        public void DownloadImage(string localPath, Uri uri, Action action)
        {
            _action = action;

            var webClient = new WebClient();
            webClient.DownloadFileCompleted += DownloadCompleted;
            webClient.DownloadFileAsync(uri, localPath);

            _localPath = localPath;
        }

        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            bool success = !e.Cancelled && e.Error == null;

            var wc = sender as WebClient;
            // Each download creates its own client, and the client is disposed here once its
            // single download has completed.
            if (wc != null) wc.Dispose();

            if (!success)
            {
                CleanUp();
                return;
            }

            // CurrentDispatcher belongs to whichever thread raises the completion event, so the
            // callback runs on that thread's dispatcher.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, _action);
        }

        private void CleanUp()
        {
            try
            {
                // This removes any partial file; File.Delete does not throw for a missing file,
                // and any other error is ignored.
                File.Delete(_localPath);
            }
            catch (Exception)
            {
            }
        }
    }
}
