/*
 * Base for background rasterizers that keep one queue of pending section snapshots per orientation
 * (portrait and landscape) and a work queue that is bound to this instance. Subclasses handle each
 * queued item in ProcessAction and use ProcessingInProgress to allow only one snapshot at a time.
 */
using System.Collections.Generic;
using Microsoft.SceReader.Messages;

namespace Wpf.Reading
{
    public abstract class AbstractViewRasterizer
    {
        /// <summary>
        /// Subclasses switch on the item's ActionType and read only the payload fields that apply
        /// to that type.
        /// </summary>
        public abstract void ProcessAction(ThreadActions actionToProcess);

        /// <summary>
        /// Both orientation keys are filled in here, so indexing the dictionary with Portrait or
        /// Landscape never throws.
        /// </summary>
        protected readonly Dictionary<ViewType, IndexSnapshotQueue> SectionQueues = new Dictionary<ViewType, IndexSnapshotQueue>()
            {
                {ViewType.Portrait, new IndexSnapshotQueue()},
                {ViewType.Landscape, new IndexSnapshotQueue()}
            };

        protected readonly WorkQueue WorkQueue;
        protected bool ProcessingInProgress;

        protected AbstractViewRasterizer()
        {
            WorkQueue = new WorkQueue(this);
        }

        /// <summary>
        /// Resets the in-progress flag as well as the queues, so the next poll can start a new
        /// snapshot even if an earlier one has not finished.
        /// </summary>
        protected void ClearSectionQueues()
        {
            SectionQueues[ViewType.Portrait].Clear();
            SectionQueues[ViewType.Landscape].Clear();
            ProcessingInProgress = false;
        }
    }
}
