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

        private readonly string _topStoriesImagesPath;

        public TopSoriesButtonPresenter(string basePath)
        {
            _topStoriesImagesPath = Path.Combine(basePath, TopStoryButtonImagesFolder, TopStoryButtonImage);
            // Reuse an image left from an earlier run, or null if none exists.
            VMLocator.Instance.MyLibraryVM.TopStoriesButtonImagePath = File.Exists(_topStoriesImagesPath) ? _topStoriesImagesPath : null;
            Messenger.Default.Register<TopStoriesButtonImageReadyMsg>(this, OnTopStoriesButtonImageReady);
        }

        private void OnTopStoriesButtonImageReady(TopStoriesButtonImageReadyMsg msg)
        {
            // Remove the old image before the new snapshot is copied to the same path.
            if (File.Exists(_topStoriesImagesPath))
                File.Delete(_topStoriesImagesPath);

            LocalIssueStorage localIssueStorage = new LocalIssueStorage(msg.SnapshotId.IssueId);
            localIssueStorage.CopySnapshot(msg.SnapshotId, msg.FileNumber, _topStoriesImagesPath);

            // Set only after the copy, so the path points at the new file.
            VMLocator.Instance.MyLibraryVM.TopStoriesButtonImagePath = _topStoriesImagesPath;
        }
    }
}
