namespace Wpf.Reading
{
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Queues the actions a rasterizer thread runs
    /// </summary>
    public class WorkQueue
    {
        /// <summary>
        /// The event handle
        /// </summary>
        private readonly EventWaitHandle _eventHandle;

        /// <summary>
        /// The rasterizer
        /// </summary>
        private readonly AbstractViewRasterizer _rasterizer;

        /// <summary>
        /// The work queue
        /// </summary>
        private readonly Queue<ThreadActions> _workQueue;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkQueue"/> class.
        /// </summary>
        /// <param name="rasterizer">The rasterizer.</param>
        public WorkQueue(AbstractViewRasterizer rasterizer)
        {
            _rasterizer = rasterizer;
            _eventHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            _workQueue = new Queue<ThreadActions>();
        }

        /// <summary>
        /// Processes the work queue.
        /// </summary>
        public void ProcessWorkQueue()
        {
            ThreadActions actionToProcess;
            while (true)
            {
                // The lock covers only the dequeue, so other threads can queue work while an
                // action runs; the loop continues until the queue is empty, including items added
                // meanwhile.
                lock (_workQueue)
                {
                    if (_workQueue.Count == 0)
                    {
                        break;
                    }
                    actionToProcess = _workQueue.Dequeue();
                }
                // Actions run outside the lock, on the thread that drains the queue.
                _rasterizer.ProcessAction(actionToProcess);
            }
        }

        /// <summary>
        /// Does the work.
        /// </summary>
        /// <param name="itemToProcess">The item to process.</param>
        public void DoWork(ThreadActions itemToProcess)
        {
            // Callable from any thread; this lock pairs with the one in ProcessWorkQueue.
            lock (_workQueue)
            {
                _workQueue.Enqueue(itemToProcess);
                _eventHandle.Set();
            }
        }
    }
}
