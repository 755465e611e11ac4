namespace Wpf.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Raises ItemReadyForProcessing whenever a new head item appears: on enqueue into an empty
    /// queue and after a dequeue that leaves items behind.
    /// </summary>
    class ImageQueue<T> where T : IEquatable<T>
    {
        readonly Queue<T> _imagesToDownload = new Queue<T>();

        public event EventHandler ItemReadyForProcessing;

        public void Enqueue(T obj)
        {
            // Duplicates are ignored, found by a linear scan.
            if (_imagesToDownload.Where(o => o.Equals(obj)).Count() > 0)
                return;

            _imagesToDownload.Enqueue(obj);
            if (_imagesToDownload.Count == 1)
            {
                RaiseEvent();
            }
        }

        public T Peek()
        {
            // Throws when the queue is empty.
            return _imagesToDownload.Peek();
        }

        public T Dequeue()
        {
            var item = _imagesToDownload.Dequeue();
            if (_imagesToDownload.Count > 0)
            {
                RaiseEvent();
            }
            return item;
        }

        void RaiseEvent()
        {
            if (ItemReadyForProcessing != null)
            {
                ItemReadyForProcessing(this, new EventArgs());
            }
        }
    }
}
