/*
 * Keeps the top-stories button image at basePath/cache/TopStoriesButton.png and tells the library
 * view model where it is. At construction the path is published only if the file already exists.
 * When a TopStoriesButtonImageReadyMsg arrives, any earlier file is deleted, the message's
 * snapshot is copied in from local issue storage, and the path is published again.
 */
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;
using Wpf.ViewModels;

namespace Wpf.Reading
{
    public class TopSoriesButtonPresenter
    {
        private const string TopStoryButtonImagesFolder = "cache";
        private const string TopStoryButtonImage = "TopStoriesButton.png";

        private readonly string _topStoriesButtonImagePath;

        public TopSoriesButtonPresenter(string basePath)
        {
            _topStoriesButtonImagePath = Path.Combine(basePath, TopStoryButtonImagesFolder, TopStoryButtonImage);
            // Null tells the view model that no image is available yet.
            VMLocator.Instance.MyLibraryVM.TopStoriesButtonImagePath = File.Exists(_topStoriesButtonImagePath) ? _topStoriesButtonImagePath : null;
            Messenger.Default.Register<TopStoriesButtonImageReadyMsg>(this, OnTopStoriesButtonImageReady);
        }

        private void OnTopStoriesButtonImageReady(TopStoriesButtonImageReadyMsg msg)
        {
            if (File.Exists(_topStoriesButtonImagePath))
                File.Delete(_topStoriesButtonImagePath);

            new LocalIssueStorage(msg.SnapshotId.IssueId).CopySnapshot(msg.SnapshotId, msg.FileNumber, _topStoriesButtonImagePath);

            // The path is set only after the copy, so the view model is told about it once the new
            // file is written.
            VMLocator.Instance.MyLibraryVM.TopStoriesButtonImagePath = _topStoriesButtonImagePath;
        }
    }
}
