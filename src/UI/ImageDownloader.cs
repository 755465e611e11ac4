/*
 * Downloads images requested through DownloadImageMsg messages and announces each finished local
 * path with an ImageIsReadyMsg. Messages from the default Messenger go into an ImageQueue. Its
 * ItemReadyForProcessing event dequeues one message and starts an asynchronous WebClient download
 * unless the file already exists. On completion, a failed download has its partial file deleted
 * and is retried only after an HTTP 500 error; the attempt count travels in a RequestInfo.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Timers;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;

namespace Wpf.UI
{
    class ImageDownloader
    {
		private readonly ImageQueue<DownloadImageMsg> _queue;

        public ImageDownloader()
        {
            _queue = new ImageQueue<DownloadImageMsg>();
            _queue.ItemReadyForProcessing += DownloadImage;
            Messenger.Default.Register<DownloadImageMsg>(this, AddImageToDownload);
        }

        private void DownloadImage(object sender, EventArgs e)
        {
            var msg = _queue.Dequeue();
            string path = msg.ActualLocalPath;
            var uri = new Uri(msg.DownloadPath);
            // An existing file counts as already downloaded, so the method returns without sending
            // any ImageIsReadyMsg.
            if (File.Exists(path))
                return;
            string directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory)) { Directory.CreateDirectory(directory); }
            SendRequest(path, uri, 0);
        }

        private static void SendRequest(string localPath, Uri uri, int requestNumber)
        {
            var requestInfo = new RequestInfo{ LocalPath = localPath, Uri = uri, RequestNumber = requestNumber };
            using (var wc = new WebClient())
            {
                try
                {
                    wc.DownloadFileCompleted += OnFileDownloaded;
                    // requestInfo is passed as the user state so that the static OnFileDownloaded
                    // can recover the path, the URI and the attempt number.
                    wc.DownloadFileAsync(uri, localPath, requestInfo);
                }
                catch (Exception)
                {
                    wc.CancelAsync();
                }
            }
        }

        private class RequestInfo
        {
            public string LocalPath;
            public Uri Uri;
            public int RequestNumber;
        }

        private static void OnFileDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            var requestInfo = e.UserState as RequestInfo;
            var webClient = sender as WebClient;
            if (webClient != null) { webClient.Dispose(); }                  
            if (e.Error != null || e.Cancelled)
            {
                // Any failed or cancelled download has its partially written file removed before
                // the handler decides whether to retry.
                TryDeletingFile(requestInfo.LocalPath);
                // The 500 case is recognised by comparing the exception's exact message text.
                if (e.Error != null && e.Error.Message == "The remote server returned an error: (500) Internal Server Error.")
                {
                    // Attempts are numbered from 0. If attempt 0 fails, the code waits 4000 ms and
                    // sends attempt 1; attempts 1 and 2 each wait 1000 ms before the next try.
                    // When attempt 3 fails the image is reported ready anyway, so there are at
                    // most four attempts.
                    if (requestInfo.RequestNumber >= 3)
                        Utility.SendMessage(new ImageIsReadyMsg(requestInfo.LocalPath));
                    else
                    {
                        var timer = new Timer
                                        {
                                            Interval = requestInfo.RequestNumber == 0 ? 4000 : 1000
                                        };
                        // The timer stops itself on its first tick, so each retry is sent only
                        // once.
                        timer.Elapsed += (tim, b) =>
                                             {
                                                 ((Timer) tim).Stop();
                                                 SendRequest(requestInfo.LocalPath, requestInfo.Uri,
                                                             requestInfo.RequestNumber + 1);
                                             };
                        timer.Start();
                    }
                }
                else
                    Utility.SendMessage(new ImageIsReadyMsg(requestInfo.LocalPath));
            }
            else
                Utility.SendMessage(new ImageIsReadyMsg(requestInfo.LocalPath));
        }

        private static void TryDeletingFile(string actualLocalPath)
        {
            try
            {
                File.Delete(actualLocalPath);
            }
            catch (Exception)
            {
            }
        }

        public void AddImageToDownload(DownloadImageMsg msg)
        {
            _queue.Enqueue(msg);
        }
    }
}
