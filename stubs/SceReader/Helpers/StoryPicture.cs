// Stand-in for the Microsoft.SceReader framework: asks for a story's picture and hands it to a rasterizer's thread when it is ready.
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;

namespace Microsoft.SceReader.Helpers
{
    /// <summary>
    /// A picture of the issue's is cut from the story's page (ExtractImagesMsg), a feed's is downloaded (DownloadImageMsg),
    /// into &lt;LocalCacheFolder&gt;\&lt;issueId&gt;\pictures. On its ImageIsReadyMsg, show runs on the thread that
    /// sendToThread reaches, with the picture, or with null when none came.
    /// </summary>
    internal class StoryPicture
    {
        private readonly string _path;
        private readonly Action<Action> _sendToThread;
        private readonly Action<ImageSource> _show;

        private StoryPicture(string path, Action<Action> sendToThread, Action<ImageSource> show)
        {
            _path = path;
            _sendToThread = sendToThread;
            _show = show;
        }

        /// <summary>
        /// Asks for the story's first picture at width x height (0 for its own size). A picture already on disk is shown at
        /// once, on the caller's thread.
        /// </summary>
        internal static void Request(NdStory story, int width, int height, Action<Action> sendToThread, Action<ImageSource> show)
        {
            var data = story.ImageReferenceCollection.Cast<ImageData>().First();
            var path = Path.Combine(SceReaderSettings.LocalCacheFolder, story.IssueId, "pictures", story.Index + ".jpg");
            if (File.Exists(path))
            {
                show(LocalIssueStorage.LoadBitmap(path));
                return;
            }
            var picture = new StoryPicture(path, sendToThread, show);
            // The messenger holds the request until its picture is ready.
            Messenger.Default.Register<ImageIsReadyMsg>(picture, picture.OnImageIsReady, true);
            if (data.Url != null)
            {
                Messenger.Default.Send(new DownloadImageMsg(data.Url, path));
            }
            else
            {
                Messenger.Default.Send(new ExtractImagesMsg(path, int.Parse(story.IssueId), story.Page, width, height, data));
            }
        }

        private void OnImageIsReady(ImageIsReadyMsg msg)
        {
            if (msg.LocalPath != _path)
            {
                return;
            }
            Messenger.Default.Unregister<ImageIsReadyMsg>(this);
            _sendToThread(() => _show(File.Exists(_path) ? LocalIssueStorage.LoadBitmap(_path) : null));
        }
    }
}
