/*
 * Shows each section of a collection as a full-screen image, laid side by side in a horizontal
 * scroll viewer, with a spinner behind each image until its snapshot arrives. Setting Sections
 * rebuilds every image, and setting Section scrolls to that section's offset, which is the sum of
 * the widths of the images before it. Snapshots arrive as messenger messages keyed by an id made
 * from the view type, section index and issue id, and are loaded into the matching image. The
 * constructor attaches its own handlers to its routed gesture events: taps open a story, swipes
 * drag the viewer, and a finished or inertial manipulation either snaps back or asks the view
 * manager to navigate to a neighbouring section.
 */
namespace Wpf.Reading.Controls {
    using Microsoft.SceReader;
    using Microsoft.SceReader.Data;
    using Microsoft.SceReader.Events;
    using Microsoft.SceReader.Messages;
    using Microsoft.SceReader.SnapshotReadiness;
    using Microsoft.SceReader.View;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for SectionAsImage.xaml
    /// </summary>
    public partial class SectionAsImageViewer : INotifyPropertyChanged, ITappable {
        /// <summary>
        /// Maps each section's snapshot id to its image so an incoming snapshot message can find
        /// its target; ResetSectionImages fills it together with _imageControlList.
        /// </summary>
        private readonly Dictionary<IndexSnapshotId, Image> _snapshotDisplayControls;
        /// <summary>
        /// Images in the same order as the panel's children; GetSectionOffset sums the widths of
        /// the first n entries, so this order must match the on-screen order.
        /// </summary>
        private readonly IList<Image> _imageControlList;
        /// <summary>
        /// Index of the section the viewer is scrolled to; ScrollViewOffset compares against it to
        /// choose between navigating and snapping back.
        /// </summary>
        private int _currSectionIndex;
        private double _currentHorizontalOffset;
        /// <summary>
        /// Created on the first Loaded only; the null check in SectionAsImageViewerLoaded keeps a
        /// reload from making a second one.
        /// </summary>
        private Tapper _tapper;

        /// <summary>
        /// Any change of this value rebuilds all image controls through OnSectionsChanged.
        /// </summary>
        public static readonly DependencyProperty SectionsProperty = DependencyProperty.Register("Sections",
            typeof(SectionCollection), typeof(SectionAsImageViewer),
            new FrameworkPropertyMetadata(OnSectionsChanged));
        public static readonly DependencyProperty SectionProperty = DependencyProperty.Register("Section",
            typeof(Section), typeof(SectionAsImageViewer),
            new FrameworkPropertyMetadata(OnSectionChanged));
        /// <summary>
        /// Chooses which screen dimensions size each image, but it is read only while images are
        /// built, so changing it later does not resize existing images.
        /// </summary>
        public static readonly DependencyProperty IsVerticalProperty = DependencyProperty.Register("IsVertical",
           typeof(bool), typeof(SectionAsImageViewer),
           new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Part of every snapshot id, so it must be set before Sections; ids built with another
        /// value will not match incoming messages.
        /// </summary>
        public static readonly DependencyProperty ViewTypeIdProperty = DependencyProperty.Register("ViewTypeId",
           typeof(ViewType), typeof(SectionAsImageViewer),
           new FrameworkPropertyMetadata(default(ViewType)));

        /// <summary>
        /// The routed events bubble and stay private; callers reach them through the CLR events and
        /// the NonStatic properties below.
        /// </summary>
        private static readonly RoutedEvent TapEvent = EventManager.RegisterRoutedEvent("Tap", RoutingStrategy.Bubble, typeof(TapDelegateHolder.TapEventHandler), typeof(SectionAsImageViewer));
        private static readonly RoutedEvent DoubleTapEvent = EventManager.RegisterRoutedEvent("DoubleTap", RoutingStrategy.Bubble, typeof(TapDelegateHolder.DoubleTapEventHandler), typeof(SectionAsImageViewer));
        private static readonly RoutedEvent SwipeEvent = EventManager.RegisterRoutedEvent("Swipe", RoutingStrategy.Bubble, typeof(TapDelegateHolder.SwipeEventHandler), typeof(SectionAsImageViewer));
        private static readonly RoutedEvent DoubleClickEvent = EventManager.RegisterRoutedEvent("DoubleClick", RoutingStrategy.Bubble, typeof(TapDelegateHolder.DoubleClickEventHandler), typeof(SectionAsImageViewer));
        private static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(TapDelegateHolder.ClickEventHandler), typeof(SectionAsImageViewer));
        private static readonly RoutedEvent InertiaEvent = EventManager.RegisterRoutedEvent("Inertia", RoutingStrategy.Bubble, typeof(TapDelegateHolder.InertiaEventHandler), typeof(SectionAsImageViewer));
        private static readonly RoutedEvent CompletedEvent = EventManager.RegisterRoutedEvent("Completed", RoutingStrategy.Bubble, typeof(TapDelegateHolder.CompletedEventHandler), typeof(SectionAsImageViewer));

        /// <summary>
        /// Gesture handlers are attached before InitializeComponent, and the messenger registration
        /// uses this control as the recipient of snapshot-ready messages.
        /// </summary>
        public SectionAsImageViewer() {
            Tap += ViewerTap;
            DoubleTap += ViewerDoubleTap;
            Swipe += ViewerSwipe;
            Inertia += ViewerInertia;
            Completed += ViewerCompleted;
            InitializeComponent();
            _snapshotDisplayControls = new Dictionary<IndexSnapshotId, Image>();
            _imageControlList = new List<Image>();
            _currSectionIndex = 0;
            _currentHorizontalOffset = 0;
            Loaded += SectionAsImageViewerLoaded;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<IndexSnapshotReadyMsg>(this, SectionSnapshotReady);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewType ViewTypeId {
            get { return (ViewType)GetValue(ViewTypeIdProperty); }
            set { SetValue(ViewTypeIdProperty, value); }
        }

        public event TapDelegateHolder.TapEventHandler Tap {
            add { AddHandler(TapEvent, value); }
            remove { RemoveHandler(TapEvent, value); }
        }
        public event TapDelegateHolder.SwipeEventHandler Swipe {
            add { AddHandler(SwipeEvent, value); }
            remove { RemoveHandler(SwipeEvent, value); }
        }
        public event TapDelegateHolder.DoubleClickEventHandler DoubleClick {
            add { AddHandler(DoubleClickEvent, value); }
            remove { RemoveHandler(DoubleClickEvent, value); }
        }
        public event TapDelegateHolder.ClickEventHandler Click {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }
        /// <summary>
        /// Exposes the private static routed event through an instance member, as do the other
        /// NonStatic properties.
        /// </summary>
        public RoutedEvent NonStaticCompletedEvent { get { return CompletedEvent; } }

        public event TapDelegateHolder.DoubleTapEventHandler DoubleTap {
            add { AddHandler(DoubleTapEvent, value); }
            remove { RemoveHandler(DoubleTapEvent, value); }
        }
        public event TapDelegateHolder.InertiaEventHandler Inertia {
            add { AddHandler(InertiaEvent, value); }
            remove { RemoveHandler(InertiaEvent, value); }
        }
        public event TapDelegateHolder.CompletedEventHandler Completed {
            add { AddHandler(CompletedEvent, value); }
            remove { RemoveHandler(CompletedEvent, value); }
        }

        public RoutedEvent NonStaticTapEvent { get { return TapEvent; } }
        public RoutedEvent NonStaticDoubleTapEvent { get { return DoubleTapEvent; } }
        public RoutedEvent NonStaticSwipeEvent { get { return SwipeEvent; } }
        public RoutedEvent NonStaticDoubleClickEvent { get { return DoubleClickEvent; } }
        public RoutedEvent NonStaticClickEvent { get { return ClickEvent; } }
        public RoutedEvent NonStaticInertiaEvent { get { return InertiaEvent; } }

        public SectionCollection Sections {
            get { return (SectionCollection)GetValue(SectionsProperty); }
            set { SetValue(SectionsProperty, value); }
        }

        public Section Section {
            get { return (Section)GetValue(SectionProperty); }
            set { SetValue(SectionProperty, value); }
        }

        public bool IsVertical {
            get { return (bool)GetValue(IsVerticalProperty); }
            set { SetValue(IsVerticalProperty, value); }
        }

        private void ViewerTap(object sender, TapEventArgs e) {
            OpenArticleView(e.Position);
        }

        private void ViewerSwipe(object sender, SwipeEventArgs e) {
            // Subtracts the drag's X translation from the current offset so the content follows
            // the finger: offset 1000 with a drag of +40 scrolls to 960.
            _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.ContentHorizontalOffset - e.Delta.Translation.X);
        }

        private static void ViewerDoubleTap(object sender, DoubleTapEventArgs e) {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new DoubleTapMsg(e.Position));
        }

        private void ViewerCompleted(object sender, CompletedEventArgs e) {
            // A plain end of manipulation moves to another section only when the drag exceeds a
            // third of the viewport.
            ScrollViewOffset(false, e.TotalManipulation.Translation.X);
        }

        private void ViewerInertia(object sender, InertiaEventArgs e) {
            // Inertia always moves one section in the swipe's direction, whatever the distance.
            ScrollViewOffset(true, e.TotalManipulation.Translation.X);
        }

        /// <summary>
        /// The id must equal the one carried by IndexSnapshotReadyMsg for the dictionary lookup in
        /// SectionSnapshotReady to succeed.
        /// </summary>
        private IndexSnapshotId GetUniqueId(int sectionIndex, string issueId) {
            return new IndexSnapshotId(ViewTypeId, sectionIndex, issueId);
        }

        private IndexSnapshotId GetUniqueId(Section section) {
            return GetUniqueId(section.Index, section.IssueId);
        }

        /// <summary>
        /// Clears all three collections first so no ids or images from a previous collection
        /// survive; with null Sections the panel is left empty. Dictionary.Add throws if two
        /// sections yield the same id.
        /// </summary>
        private void ResetSectionImages() {
            _snapshotDisplayControls.Clear();
            _imageControlList.Clear();
            _imagesPanel.Children.Clear();
            if (Sections != null) { 
                foreach (Section currSection in Sections) {
                    IndexSnapshotId currSectionSnapshotId = GetUniqueId(currSection);
                    var sectionContainer = new Grid();
                    // An empty BitmapImage with a fixed screen-sized width and height, so section
                    // offsets can be computed before any snapshot has loaded.
                    var imageControl = new Image {
                        Source = new System.Windows.Media.Imaging.BitmapImage(),
                        Width = GetWidth(),
                        Height = GetHeight(),
                        SnapsToDevicePixels = true,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Stretch = Stretch.None
                    };
                    // The spinner is added before the image, so the Grid draws the image on top
                    // and a loaded snapshot covers the spinner.
                    sectionContainer.Children.Add(GetSpinner());
                    sectionContainer.Children.Add(imageControl);
                    _imageControlList.Add(imageControl);
                    _snapshotDisplayControls.Add(currSectionSnapshotId, imageControl);
                    _imagesPanel.Children.Add(sectionContainer);
                }
            }
        }

        private double GetHeight() { return !IsVertical ? ScreenDimensions_.Instance.HorizontalHeight : ScreenDimensions_.Instance.VerticalHeight; }

        private double GetWidth() { return !IsVertical ? ScreenDimensions_.Instance.HorizontalWidth : ScreenDimensions_.Instance.VerticalWidth; }

        private static UIElement GetSpinner() {
            return new Spinner { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }

        private static void OnSectionsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
            ((SectionAsImageViewer)element).OnSectionsChanged(e.OldValue as SectionCollection, e.NewValue as SectionCollection);
        }

        private void OnSectionsChanged(SectionCollection oldSections, SectionCollection newSections) {
            ResetSectionImages();
        }

        private static void OnSectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((SectionAsImageViewer)d).OnSectionChanged(e.OldValue as Section, e.NewValue as Section);

        }

        private void OnSectionChanged(Section oldSection, Section newSection) {
            // A null section is ignored and the current scroll position is kept.
            if (newSection == null) return;
            _currSectionIndex = newSection.Index;
            ScrollToSection(newSection.Index);
        }

        private void SectionSnapshotReady(IndexSnapshotReadyMsg msg) {
            // The waiting indicator is cleared for section 0 before the lookup, so it is cleared
            // even when no image here matches the message.
            if (msg.IndexSnapshotId.SectionIndex == 0) {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new WaitingMsg(false, ""));
            }
            // Messages for another view type, issue or unknown section have no entry here and are
            // ignored.
            if (!_snapshotDisplayControls.ContainsKey(msg.IndexSnapshotId)) return;
            Image imageControlToLoad = _snapshotDisplayControls[msg.IndexSnapshotId];
            // Loads the snapshot file named by the message's file number into the image registered
            // for that id.
            new LocalIssueStorage(msg.IndexSnapshotId.IssueId).LoadSnapshot(imageControlToLoad, msg.IndexSnapshotId, msg.FileNumber);
            InvalidateVisual();
        }

        private void SectionAsImageViewerLoaded(object sender, RoutedEventArgs e) {
            // Loaded can fire again when the control re-enters the tree, so an existing tapper is
            // kept.
            if (_tapper != null) return;
            _tapper = new Tapper(TappingGrid, this);
            _tapper.Initialize();
        }

        /// <summary>
        /// Decides the target section from the drag: with a 900-pixel viewport the threshold is
        /// 300, so a non-inertial deltaX of 200 keeps the current index and snaps back, while -400
        /// moves to the next section. A positive deltaX means the content moved right, so the
        /// previous section is chosen.
        /// </summary>
        private void ScrollViewOffset(bool isInertia, double deltaX) {
            double viewportWidth = _scrollViewer.ViewportWidth;
            bool swipeLeft = deltaX > 0;
            int sectionIndexNew = Section.Index;
            if (isInertia || Math.Abs(deltaX) > (viewportWidth / 3)) {
                if (swipeLeft) {
                    sectionIndexNew--;
                } else {
                    sectionIndexNew++;
                }
            }
            // Clamps to the data feed's section count, not to the Sections property: with 5
            // sections, index 5 becomes 4 and -1 becomes 0.
            if (sectionIndexNew < 0) {
                sectionIndexNew = 0;
            } else if (sectionIndexNew >= ServiceProvider.ViewManager.DataFeedContent.Sections.Count) {
                sectionIndexNew = ServiceProvider.ViewManager.DataFeedContent.Sections.Count - 1;
            }
            // A different section is handed to the view manager and this method returns without
            // scrolling; otherwise the viewer snaps back to the current section's offset.
            if (sectionIndexNew != _currSectionIndex) {
                ServiceProvider.ViewManager.NavigateToSection(sectionIndexNew, ViewManager.ForceNavigate.AlwaysForce);
                return;
            }
            ScrollToSection(sectionIndexNew);
        }

        private void ScrollToSection(int sectionIndex) {
            // Scrolls to the section's offset and records it, then stores the index so later
            // manipulations compare against it.
            if (sectionIndex == 0) {
                _scrollViewer.ScrollToHorizontalOffset(0);
                _currentHorizontalOffset = 0;
            } else {
                _currentHorizontalOffset = GetSectionOffset(sectionIndex);
                _scrollViewer.ScrollToHorizontalOffset(_currentHorizontalOffset);
            }
            _currSectionIndex = sectionIndex;
        }

        private double GetSectionOffset(int sectionIndex) {
            // Sums widths of the preceding images: with 1024-pixel images, index 2 gives 2048. An
            // index past the list end sums every image.
            return _imageControlList.Take(sectionIndex).Sum(o => o.Width);
        }

        private void OpenArticleView(Point position) {
            // Resolves which story lies under the tapped point of the current section for the
            // current orientation; with no story, service windows are asked to close without
            // forcing the download dialog.
            var story = ServiceProvider.ViewManager.IssueViewingHelper.StoryPositionResolver.GetStoryByPoint(Section, position, IsVertical);
            if (story == null) {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CloseServiceWindowsMsg { CloseDownloadDialog = CloseBehaviour.NoForceClose });
                return;
            }
            // Finds the data feed section holding the story, navigates there if it is not the
            // active section, and then runs the command that opens the story.
            var secToNavigate = (from res in ServiceProvider.ViewManager.DataFeedContent.Sections where res.Index == story.Section.Index select res as NdSection).FirstOrDefault();
            if (secToNavigate != ServiceProvider.ViewManager.ActiveSection) {
                ServiceProvider.ViewManager.NavigateToSection(secToNavigate.Index, ViewManager.ForceNavigate.AlwaysForce);
            }
            ServiceProvider.ViewManager.NavigationCommands.NavigateToStoryRelativeCommand.Execute(story);
        }
    }
}
