// Stand-in for the Microsoft.SceReader framework: the events that tell the rasterizers a laid-out page or section can be saved.
using System;
using System.Collections.Generic;

namespace Microsoft.SceReader.SnapshotReadiness
{
    /// <summary>
    /// An article page is ready once its content has finished loading and, if it was marked as having an image,
    /// once it has been marked as not waiting for one any more.
    /// </summary>
    public class ArticleViewReadinessEvents
    {
        private readonly Dictionary<ArticleSnapshotId, bool> _imagePresent = new Dictionary<ArticleSnapshotId, bool>();
        private readonly HashSet<ArticleSnapshotId> _contentLoaded = new HashSet<ArticleSnapshotId>();

        public event EventHandler ReadyToTakeSnapshot;

        public void Clear()
        {
            _imagePresent.Clear();
            _contentLoaded.Clear();
        }

        public void SetImagePresent(ArticleSnapshotId id, bool imagePresent)
        {
            _imagePresent[id] = imagePresent;
            FireIfReady(id);
        }

        public void FireContentFinishedLoading(ArticleSnapshotId id)
        {
            _contentLoaded.Add(id);
            FireIfReady(id);
        }

        private void FireIfReady(ArticleSnapshotId id)
        {
            bool imagePresent;
            if (!_contentLoaded.Contains(id) || (_imagePresent.TryGetValue(id, out imagePresent) && imagePresent))
            {
                return;
            }
            _contentLoaded.Remove(id);
            _imagePresent.Remove(id);
            ReadyToTakeSnapshot?.Invoke(this, EventArgs.Empty);
        }
    }

    public class IndexViewReadinessEvents
    {
        public event EventHandler ReadyToTakeSnapshot;

        internal void FireReadyToTakeSnapshot()
        {
            ReadyToTakeSnapshot?.Invoke(this, EventArgs.Empty);
        }
    }
}
