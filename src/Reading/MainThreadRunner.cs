/*
 * Lets other threads queue delegates that run later on the thread that created this object, using
 * a DispatcherTimer that polls every 100 ms. SetTimer must be called once before anything runs.
 * Each call adds another Tick handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Wpf.Reading
{
    public class MainThreadRunner
    {
        readonly Queue<Action> _actionsForMainThread = new Queue<Action>();
        readonly DispatcherTimer _checkActionsTimer = new DispatcherTimer();
        public void SetTimer()
        {
            _checkActionsTimer.Tick += (a, b) =>
                {
                    Action actionToExecute;
                    // The lock covers only the dequeue. The action runs outside it, so an action
                    // can queue further work without deadlocking.
                    lock (_actionsForMainThread)
                    {
                        if (_actionsForMainThread.Count == 0)
                        {
                            return;
                        }
                        actionToExecute = _actionsForMainThread.Dequeue();
                    }
                    // At most one action runs per tick, so a backlog drains at about ten actions
                    // per second.
                    actionToExecute();
                };
            _checkActionsTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _checkActionsTimer.Start();
        }

        public void CallMethodInMainThread(Action action)
        {
            lock (_actionsForMainThread)
            {
                _actionsForMainThread.Enqueue(action);
            }
        }

        /// <summary>
        /// Removes pending actions that have not run yet. An action already dequeued still runs.
        /// </summary>
        public void Clear()
        {
            lock (_actionsForMainThread)
            {
                _actionsForMainThread.Clear();
            }
        }
    }
}
