/*
 * Renders section front snapshots for the index view on a dedicated background STA thread.
 * Requests arrive as Messenger messages and are passed into the work queue. The thread loop drains
 * that queue every 10 ms and moves sections into the portrait and landscape queues. A new snapshot
 * starts only when nothing is paused or in progress. For each snapshot a SectionFrontControl is
 * built and laid out at screen size. When the readiness event fires, the image and story positions
 * are saved, the section is removed from its queue, and the in-progress flag is cleared so the
 * next snapshot can start. Ready notifications go back to the constructing thread through a
 * timer-polled delegate queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Controls;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;
using static Microsoft.SceReader.ServiceProvider;
using Microsoft.SceReader.SnapshotReadiness;
using Wpf.Reading;

namespace Wpf.UI
{
    public class IndexViewRasterizer : AbstractViewRasterizer
    {
        /// <summary>
        /// Holds the control for the single in-flight snapshot. It is replaced for each new
        /// snapshot and read again when the readiness event arrives.
        /// </summary>
        private SectionFrontControl _sectionFrontControl;
        private readonly Thread _thread;
        private readonly Queue<Action> _actionsForMainThread = new Queue<Action>();
        /// <summary>
        /// Created in a field initializer, so it is bound to the dispatcher of the thread that
        /// constructs this object.
        /// </summary>
        private readonly DispatcherTimer _checkActionsTimer = new DispatcherTimer();
        /// <summary>
        /// Pausing only stops new snapshots from starting. Work items are still drained into the
        /// section queues.
        /// </summary>
        private bool _snapshottingPaused;
        private LocalIssueStorage _localImageStorage;

        public IndexViewRasterizer()
        {
            _checkActionsTimer.Tick += OnActionsTimerOnTick;
            _checkActionsTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _checkActionsTimer.Start();

            lock (Messenger.Default)
            {
                Messenger.Default.Register<StartIndexSnapshotGenerationMsg>(
                    this,
                    msg => StartSnapshottingInIndexThread(msg.Sections));

                Messenger.Default.Register<StopIndexSnapshotGenerationMsg>(
                    this,
                    msg => StopSnapshottingInIndexThread());

                Messenger.Default.Register<StartIndexSnapshotGenerationForOneSectionMsg>(
                    this,
                    msg => TakeSectionSnapshot(msg.Section, msg.ImageRequestBehaviour, msg.Orientation));

                Messenger.Default.Register<PauseIndexViewGenerationMsg>(this, msg=>PauseSnapshotting());
                Messenger.Default.Register<ContinueIndexViewGenerationMsg>(this, msg=>ContinueSnapshotting());

                Messenger.Default.Register<LoadImageInIndexThreadMsg>(this, LoadImageInThread);
            }

            // The thread is a background thread, so it does not keep the process alive. STA is set
            // before Start because WPF controls can only be created and laid out on an STA thread.
            _thread = new Thread(Go)
                {
                    Name="IndexViewThread",
                    IsBackground = true
                };
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        private void ContinueSnapshotting()
        {
            _snapshottingPaused = false;
        }

        private void PauseSnapshotting()
        {
            _snapshottingPaused = true;
        }

        private void OnActionsTimerOnTick(object sender, EventArgs e)
        {
            Action actionToExecute;
            lock (_actionsForMainThread)
            {
                if (_actionsForMainThread.Count == 0)
                {
                    return;
                }
                actionToExecute = _actionsForMainThread.Dequeue();
            }
            actionToExecute();
        }

        /// <summary>
        /// Only queues the item. Its effect happens later, on the index thread's polling loop.
        /// </summary>
        private void DoWork(ThreadActions itemToProcess)
        {
            WorkQueue.DoWork(itemToProcess);
        }

        /// <summary>
        /// A break is queued ahead of the new requests, so stale sections are cleared first. Each
        /// section is then requested in both orientations with images off.
        /// </summary>
        private void StartSnapshottingInIndexThread(IEnumerable<Section> sections)
        {
            DoWork(new ThreadActions(DoActionType.BreakIndexViewGeneration));
            foreach (Section section in sections)
            {
                TakeSectionSnapshot(section, ImageRequestBehaviour.Off, ViewType.Portrait);
                TakeSectionSnapshot(section, ImageRequestBehaviour.Off, ViewType.Landscape);
            }
        }

        private void StopSnapshottingInIndexThread()
        {
            DoWork(new ThreadActions(DoActionType.BreakIndexViewGeneration));
        }

        /// <summary>
        /// Portrait requests map to CreateHorizontalIndexViews and every other orientation maps to
        /// CreateVerticalIndexViews, matching the queue each action type fills in ProcessAction.
        /// </summary>
        private void TakeSectionSnapshot(Section section, ImageRequestBehaviour imageRequestBehaviour,
                                         ViewType orientation)
        {
            DoWork(new ThreadActions(
                       (orientation == ViewType.Portrait)
                           ? DoActionType.CreateHorizontalIndexViews
                           : DoActionType.CreateVerticalIndexViews, section, imageRequestBehaviour));
        }

        private void FinishSnapshotting(ViewType viewType)
        {
            lock (SectionQueues[viewType])
            {
                // A break can empty or refill the queue while a snapshot is in flight, so the head
                // is removed only if it is still the section just saved.
                if (SectionQueues[viewType].Count > 0 && SectionQueues[viewType].Peek().Section == _sectionFrontControl.Section)
                {
                    SectionQueues[viewType].Dequeue();
                }
            }
            // Clearing the flag lets the next polling pass start the following snapshot.
            ProcessingInProgress = false;
        }

        private void CallMethodInMainThread(Action action)
        {
            lock (_actionsForMainThread)
            {
                _actionsForMainThread.Enqueue(action);
            }
        }

        /// <summary>
        /// Reads the queue head with Peek without removing it. The head is removed only in
        /// FinishSnapshotting, after the files are saved. Landscape sets both vertical flags.
        /// </summary>
        private void TakeSectionSnapshot(ViewType viewType)
        {
            SectionImageRequestBehaviourPair sectionImageRequestBehaviourPair = SectionQueues[viewType].Peek();
            _sectionFrontControl = new SectionFrontControl
                {
                    Resources = GetResource(),
                    IsVertical = (viewType == ViewType.Landscape),
                    IsVertical_ = (viewType == ViewType.Landscape),
                    ImageRequestBehaviour = sectionImageRequestBehaviourPair.ImageRequestBehaviour
                };
            SetSize(viewType);
            InitializeData(sectionImageRequestBehaviourPair.Section);
            StartLayoutProcess();
        }

        private void StartLayoutProcess()
        {
            _sectionFrontControl.InvalidateMeasure();
            _sectionFrontControl.InvalidateArrange();
            // SetSize subtracted the margins, and they are added back here so the measure size is
            // the full screen dimension again.
            double actualWidth = _sectionFrontControl.Width + _sectionFrontControl.Margin.Right + _sectionFrontControl.Margin.Left;
            double actualHeight = _sectionFrontControl.Height + _sectionFrontControl.Margin.Top + _sectionFrontControl.Margin.Bottom;
            _sectionFrontControl.Measure(new Size(actualWidth, actualHeight));
            _sectionFrontControl.Arrange(new Rect(0, 0, actualWidth, actualHeight));
            _sectionFrontControl.UpdateLayout();
        }

        private void InitializeData(Section section)
        {
            _sectionFrontControl.DataContext=section;
            _sectionFrontControl.SetSection(section);
        }

        private void LoadImageInThread(LoadImageInIndexThreadMsg msg)
        {
            DoWork(new ThreadActions(DoActionType.InsertMainImage, msg.Action));
        }

        /// <summary>
        /// A new merged dictionary is built for each control, from two XAML resource files in this
        /// assembly.
        /// </summary>
        private static ResourceDictionary GetResource()
        {
            var resourceDictionary = new ResourceDictionary();

            resourceDictionary.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Wpf;component/Reading/Resources/DefaultSectionFrontResourcesFirstPart.xaml", UriKind.RelativeOrAbsolute) });
            resourceDictionary.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Wpf;component/Reading/Resources/DefaultSectionFrontResourcesSecondPart.xaml", UriKind.RelativeOrAbsolute) });
            return resourceDictionary;
        }

        /// <summary>
        /// Runs forever on the index thread. Each pass first moves queued work into the section
        /// queues, then tries to start a snapshot.
        /// </summary>
        private void Go()
        {
            while (true)
            {
                Thread.Sleep(10);
                WorkQueue.ProcessWorkQueue();
                StartSnapshotting();
            }
        }

        /// <summary>
        /// Break empties both queues. Create actions append the section to the matching orientation
        /// queue. InsertMainImage runs its delegate here on the index thread. Any other type is
        /// ignored.
        /// </summary>
        public override void ProcessAction(ThreadActions actionToProcess)
        {
            switch (actionToProcess.ActionType)
            {
                case DoActionType.BreakIndexViewGeneration:
                    ClearSectionQueues();
                    return;
                case DoActionType.CreateHorizontalIndexViews:
                    SectionQueues[ViewType.Portrait].Enqueue(actionToProcess.Section,
                                                               actionToProcess.ImageRequestBehaviour);
                    return;
                case DoActionType.CreateVerticalIndexViews:
                    SectionQueues[ViewType.Landscape].Enqueue(actionToProcess.Section,
                                                                actionToProcess.ImageRequestBehaviour);
                    return;
                case DoActionType.InsertMainImage:
                    actionToProcess.Action();
                    return;
            }
        }

        /// <summary>
        /// The checks run in order: paused, busy, nothing queued. The flag is set under the chosen
        /// queue's lock before rendering begins.
        /// </summary>
        private void StartSnapshotting()
        {
            if (_snapshottingPaused) return;
            if (ProcessingInProgress) return;
            if (SectionQueuesEmpty()) return;
            ViewType orientationToProcess = GetOrientationToProcess();
            lock (SectionQueues[orientationToProcess])
            {
                ProcessingInProgress = true;
                TakeSectionSnapshot(orientationToProcess);
            }
        }

        private bool SectionQueuesEmpty()
        {
            return SectionQueues[ViewType.Portrait].Count == 0 && SectionQueues[ViewType.Landscape].Count == 0;
        }

        /// <summary>
        /// When both queues have items, the orientation the screen is not showing wins. For
        /// example, a landscape screen picks Portrait, and a portrait screen picks Landscape. When
        /// only one queue has items, that one is chosen. Portrait is the fallback.
        /// </summary>
        private ViewType GetOrientationToProcess()
        {
            ScreenOrientation screenOrientation = ContentDimensions.Instance.ScreenOrientation;
            if (SectionQueues[ViewType.Portrait].Count > 0)
            {
                if (SectionQueues[ViewType.Landscape].Count == 0 || screenOrientation == ScreenOrientation.Landscape)
                {
                    return ViewType.Portrait;
                }
            }
            if (SectionQueues[ViewType.Landscape].Count > 0)
            {
                if (SectionQueues[ViewType.Portrait].Count == 0 || screenOrientation == ScreenOrientation.Portrait)
                {
                    return ViewType.Landscape;
                }
            }
            return ViewType.Portrait;
        }

        /// <summary>
        /// Subscribed in OnIssueViewingHelperChanged. It completes the snapshot that
        /// StartSnapshotting left in progress.
        /// </summary>
        private void OnReadyToTakeSnapshot(object sender, EventArgs e)
        {
            FinishSnapshot();
        }

        private void FinishSnapshot()
        {
            // The control's own section, since a break may have emptied or refilled the queue
            // while the control waited.
            _localImageStorage = new LocalIssueStorage(_sectionFrontControl.Section.IssueId);
            SectionFrontControlLayoutUpdated(null, null);
        }

        /// <summary>
        /// The file number is taken before saving, and story positions are calculated after the
        /// control is saved. The queue is advanced only after the files are written, so the next
        /// snapshot cannot overwrite _sectionFrontControl too early.
        /// </summary>
        private void SectionFrontControlLayoutUpdated(object sender, EventArgs e)
        {
            var id = _sectionFrontControl.IndexSnapshotId;
            int fileNumber = _localImageStorage.GetNextIndexViewSnapshotFileNumber(id);
            _localImageStorage.SaveIndexSnapshot(id, fileNumber, _sectionFrontControl);
            _sectionFrontControl.CalculateStoriesPosition();
            ViewManager.IssueViewingHelper.StoryPositionResolver.
              SerializeSection(_sectionFrontControl.Section,
                               _localImageStorage.GetIndexViewStoryPositionsXmlPath(id),
                               _sectionFrontControl.ViewType);
            // This notification goes through the timer queue and so runs on the constructing
            // thread's dispatcher.
            CallMethodInMainThread(()=> Utility.SendMessage(new IndexSnapshotReadyMsg(id, fileNumber)));
            FinishSnapshotting(_sectionFrontControl.ViewType);
            if (_sectionFrontControl.Section.IssueId == "TopStories" && id.ViewType == ViewType.Landscape
                && id.SectionIndex == 0)
            {
                // Sent directly on the current thread, not through the timer queue. It is sent
                // only for the first landscape section of the issue identified as TopStories.
                Utility.SendMessage(new TopStoriesButtonImageReadyMsg(id, fileNumber));
            }
        }

        /// <summary>
        /// Portrait uses the horizontal screen dimensions and landscape uses the vertical ones.
        /// Margins are subtracted, so with a width of 1366 and left and right margins of 10, Width
        /// becomes 1346.
        /// </summary>
        private void SetSize(ViewType orientation)
        {
            bool horizontal = orientation == ViewType.Portrait;
            _sectionFrontControl.Width = (horizontal ? ScreenDimensions_.Instance.HorizontalWidth : ScreenDimensions_.Instance.VerticalWidth)
                                              - _sectionFrontControl.Margin.Left - _sectionFrontControl.Margin.Right;
            _sectionFrontControl.Height = (horizontal ? ScreenDimensions_.Instance.HorizontalHeight : ScreenDimensions_.Instance.VerticalHeight)
                                              - _sectionFrontControl.Margin.Top - _sectionFrontControl.Margin.Bottom;
        }

        /// <summary>
        /// Each call adds another handler to the current helper's readiness event. Snapshots
        /// complete only after this has been called.
        /// </summary>
        public void OnIssueViewingHelperChanged(object sender, EventArgs e)
        {
            ViewManager.IssueViewingHelper.IndexViewReadinessEvents.ReadyToTakeSnapshot += OnReadyToTakeSnapshot;
        }
    }
}
