/*
 * Tests image delivery over the MVVM Light messenger. ImageDownloader answers DownloadImageMsg by
 * fetching a URL into a local path, and ImageExtractor answers ExtractImagesMsg by cropping a
 * cached issue page through an AlvaLinAdapter host. Both report through ImageIsReadyMsg, which
 * Announcements records. Messenger.Default is shared by every test, so each test unregisters the
 * worker it created before it ends. ImageQueue's duplicate rule and head events are checked
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;
using Wpf.Interop;
using Wpf.UI;
using Xunit;

namespace Wpf.Tests
{
    public class ArticleImageTests
    {
        /// <summary>
        /// Climbs five folders from the test binaries to the repository's content folder; the
        /// download test compares its file with a thumbnail there, and the extraction host reads a
        /// sample page from it.
        /// </summary>
        private static readonly string ContentPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "..", "..", "..", "..", "..", "stubs", "content"));

        /// <summary>
        /// Records the paths that ImageIsReadyMsg announces while it lives.
        /// </summary>
        private sealed class Announcements : IDisposable
        {
            /// <summary>
            /// Record runs on whichever thread sends ImageIsReadyMsg, while CountFor runs on the
            /// test thread, so every access to the list takes its lock.
            /// </summary>
            private readonly List<string> _paths = new List<string>();

            public Announcements()
            {
                // The instance is the recipient key, so Unregister(this) in Dispose removes this
                // registration and leaves other recipients alone.
                Messenger.Default.Register<ImageIsReadyMsg>(this, Record);
            }

            private void Record(ImageIsReadyMsg msg)
            {
                lock (_paths)
                    _paths.Add(msg.LocalPath);
            }

            public int CountFor(string path)
            {
                lock (_paths)
                    return _paths.Count(p => p == path);
            }

            /// <summary>
            /// Polls CountFor until the path has been announced at least once; SpinUntil returns
            /// false if the timeout passes first.
            /// </summary>
            public bool WaitFor(string path, int milliseconds)
            {
                return SpinWait.SpinUntil(() => CountFor(path) > 0, milliseconds);
            }

            public void Dispose()
            {
                Messenger.Default.Unregister(this);
            }
        }

        [Fact]
        public void DownloadServedByContentEndsInTheFileAndImageIsReady()
        {
            // NewBaseFolder creates only the base folder, so the images subfolder has to come into
            // being through the download.
            var path = Path.Combine(StartTests.NewBaseFolder(), "images", "0101_110.jpg");
            using (var ready = new Announcements())
            {
                var downloader = new ImageDownloader();
                Messenger.Default.Send(new DownloadImageMsg("http://images1.thumbhost.example/docs/docserver/getimage.aspx?cid=0101&width=110", path));

                Assert.True(ready.WaitFor(path, 10000));
                // Unregistering here keeps this downloader from answering DownloadImageMsg sent by
                // later tests.
                Messenger.Default.Unregister(downloader);
            }
            Assert.Equal(File.ReadAllBytes(Path.Combine(ContentPath, "thumbs", "0101_110.jpg")), File.ReadAllBytes(path));
        }

        [Fact]
        public void ServerErrorIsRetriedThenImageIsReadyWithNoFileLeft()
        {
            var path = Path.Combine(StartTests.NewBaseFolder(), "images", "failing.jpg");
            using (var ready = new Announcements())
            {
                var downloader = new ImageDownloader();
                var clock = Stopwatch.StartNew();
                Messenger.Default.Send(new DownloadImageMsg("http://images1.thumbhost.example/error500", path));

                // Four requests: waits of 4 s, 1 s and 1 s between them.
                Assert.True(ready.WaitFor(path, 20000));
                // The 4 s, 1 s and 1 s waits add up to 6 s; the 5.5 s floor allows for timer slack
                // and still proves the retries waited.
                Assert.True(clock.Elapsed >= TimeSpan.FromSeconds(5.5), clock.Elapsed.ToString());
                // The extra 1.5 s gives a late retry time to announce again, but the count must
                // still be one.
                Thread.Sleep(1500);
                Assert.Equal(1, ready.CountFor(path));
                Messenger.Default.Unregister(downloader);
            }
            // A download that fails every attempt still announces its path, but no file is left
            // behind.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void DuplicateIsQueuedOnceAndEachNewHeadIsAnnounced()
        {
            var queue = new ImageQueue<DownloadImageMsg>();
            var raised = 0;
            // Two raises are expected: item 1 becomes the head when it is enqueued, and item 2
            // becomes the head after the first Dequeue. The repeated message, with the same URL
            // and path, is not queued.
            queue.ItemReadyForProcessing += (sender, e) => raised++;

            queue.Enqueue(new DownloadImageMsg("http://a.example/1", "1.jpg"));
            queue.Enqueue(new DownloadImageMsg("http://a.example/1", "1.jpg"));
            queue.Enqueue(new DownloadImageMsg("http://a.example/2", "2.jpg"));

            Assert.Equal("1.jpg", queue.Dequeue().ActualLocalPath);
            Assert.Equal("2.jpg", queue.Dequeue().ActualLocalPath);
            Assert.Equal(2, raised);
            // With both items taken, the queue is empty, and Peek then throws.
            Assert.Throws<InvalidOperationException>(() => queue.Peek());
        }

        /// <summary>
        /// A host whose issue 7 has page 3 in its cache folder, as its download leaves it.
        /// </summary>
        private static AlvaLinAdapter HostWithPage()
        {
            var basePath = StartTests.NewBaseFolder();
            // The page lands in cache/7.pdn as 03_page.jpg, matching issue 7, page 3 in the
            // extraction messages.
            var pdn = Directory.CreateDirectory(Path.Combine(basePath, "cache", "7.pdn")).FullName;
            File.Copy(Path.Combine(ContentPath, "issues", "sample", "01_page.jpg"), Path.Combine(pdn, "03_page.jpg"));
            return new AlvaLinAdapter(basePath, ContentPath);
        }

        [Fact]
        public void ExtractionWritesTheCroppedFileThroughTheHostAndAnnouncesIt()
        {
            var host = HostWithPage();
            var path = Path.Combine(host.GetBasePath(), "images", "clip.jpg");
            using (var ready = new Announcements())
            {
                var extractor = new ImageExtractor(host);
                // No requested size: twice the source region.
                Messenger.Default.Send(new ExtractImagesMsg(path, 7, 3, 0, 0, new ImageData(10, 20, 30, 15)));
                Messenger.Default.Unregister(extractor);
                // The 30 × 15 region at (10, 20) gives a 60 × 30 file. The count is read right
                // after Send with no wait, so extraction and its announcement finish within Send.
                Assert.Equal(1, ready.CountFor(path));
            }
            using (var image = Image.FromFile(path))
                Assert.Equal(new Size(60, 30), image.Size);
        }

        [Fact]
        public void ExistingFileSkipsTheHostAndTheNextExtractionRuns()
        {
            var host = HostWithPage();
            var existing = Path.Combine(host.GetBasePath(), "existing.jpg");
            var next = Path.Combine(host.GetBasePath(), "next.jpg");
            // Known text marks the file, so any overwrite by the extractor would show.
            File.WriteAllText(existing, "kept");
            using (var ready = new Announcements())
            {
                var extractor = new ImageExtractor(host);
                Messenger.Default.Send(new ExtractImagesMsg(existing, 7, 3, 40, 20, new ImageData(0, 0, 20, 10)));
                Messenger.Default.Send(new ExtractImagesMsg(next, 7, 3, 40, 20, new ImageData(0, 0, 20, 10)));
                Messenger.Default.Unregister(extractor);
                // The second request is for a file that did not exist, and it must still be
                // extracted and announced once after the first was skipped.
                Assert.Equal(1, ready.CountFor(next));
            }
            Assert.Equal("kept", File.ReadAllText(existing));
            Assert.True(File.Exists(next));
        }
    }
}
