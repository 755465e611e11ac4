/*
 * Holds distinct pending items in FIFO order. It raises ItemReadyForProcessing when an item
 * becomes the head, either on an enqueue into an empty queue or after a dequeue that leaves items
 * behind.
 */
namespace Wpf.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    class ImageQueue<T> where T : IEquatable<T>
    {
        readonly Queue<T> _items = new Queue<T>();

        public event EventHandler ItemReadyForProcessing;

        public void Enqueue(T item)
        {
            // Duplicates are dropped, and the check scans the whole queue.
            if (_items.Where(o => o.Equals(item)).Count() > 0)
                return;

            _items.Enqueue(item);
            if (_items.Count == 1)
            {
                RaiseEvent();
            }
        }

        public T Peek()
        {
            // Queue.Peek throws InvalidOperationException when empty.
            return _items.Peek();
        }

        public T Dequeue()
        {
            var item = _items.Dequeue();
            if (_items.Count > 0)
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
