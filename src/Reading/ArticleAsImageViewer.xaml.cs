/*
 * Shows a story as a horizontal strip of page snapshot images laid out on a canvas by column
 * number, and pans the strip by moving the canvas's TranslateTransform. Snapshots arrive as
 * CroppedArticleImageReadyMsg messages; LoadSnapShot filters them by orientation, generation and
 * file name, places each page at a column left or right of what is already loaded, and
 * SyncVisibleImages attaches or detaches the visuals near the visible window. Swipes move the
 * transform directly, while completed or inertia gestures snap _currentPosition to whole columns
 * within the loaded range. Setting Articles clears all state and records the story to show, which
 * is scrolled to once its chunk's snapshot arrives. Taps hit-test stored top-story button
 * rectangles to open an issue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Events;
using Microsoft.SceReader.FlowDocumentGeneration;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.View;
using Microsoft.SceReader.Newspapers;
using ScreenDimensions_ = Microsoft.SceReader.ScreenDimensions_;
using Utility = Microsoft.SceReader.Utility;
using Wpf.Reading.Controls;
using Wpf.ViewModels;

namespace Wpf.Reading
{
    /// <summary>
    ///     Interaction logic for ArticleAsImageViewer.xaml
    /// </summary>
    public partial class ArticleAsImageViewer : ITappable
    {
        /// <summary>
        /// Extra columns kept attached to the canvas beyond the right edge of the visible page; see
        /// ElementWithinVisibleRange.
        /// </summary>
        private const int RIGHT_COLUMN_PADDING = 1;
        /// <summary>
        /// Extra columns kept attached to the left of the visible page, so panning back finds those
        /// images already in place.
        /// </summary>
        private const int LEFT_COLUMN_PADDING = 5;
        /// <summary>
        /// Height of a top-story button in pixels; a big story's last column needs at least this
        /// much free space for the button to fit below the text, otherwise an extra column is added
        /// for it.
        /// </summary>
        private const int BUTTON_HEIGHT = 74;

        /// <summary>
        /// Setting this property runs OnArticlesChanged, which resets the viewer and waits for the
        /// new story's snapshots.
        /// </summary>
        public static readonly DependencyProperty ArticlesProperty = DependencyProperty.Register("Articles",
            typeof(ArticlesVM),
            typeof(ArticleAsImageViewer),
            new FrameworkPropertyMetadata(null, OnArticlesChanged));

        /// <summary>
        /// Bubbling gesture events; the NonStatic properties in the ITappable region expose them to
        /// callers holding an instance.
        /// </summary>
        private static readonly RoutedEvent TapEvent = EventManager.RegisterRoutedEvent("Tap",
            RoutingStrategy.Bubble, typeof(TapDelegateHolder.TapEventHandler), typeof(ArticleAsImageViewer));

        private static readonly RoutedEvent DoubleTapEvent = EventManager.RegisterRoutedEvent("DoubleTap",
            RoutingStrategy.Bubble, typeof(TapDelegateHolder.DoubleTapEventHandler), typeof(ArticleAsImageViewer));

        private static readonly RoutedEvent SwipeEvent = EventManager.RegisterRoutedEvent("Swipe",
            RoutingStrategy.Bubble, typeof(TapDelegateHolder.SwipeEventHandler), typeof(ArticleAsImageViewer));

        private static readonly RoutedEvent DoubleClickEvent = EventManager.RegisterRoutedEvent("DoubleClick",
            RoutingStrategy.Bubble, typeof(TapDelegateHolder.DoubleClickEventHandler), typeof(ArticleAsImageViewer));

        private static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click",
            RoutingStrategy.Bubble, typeof(TapDelegateHolder.ClickEventHandler), typeof(ArticleAsImageViewer));

        private static readonly RoutedEvent InertiaEvent = EventManager.RegisterRoutedEvent("Inertia",
            RoutingStrategy.Bubble, typeof(TapDelegateHolder.InertiaEventHandler), typeof(ArticleAsImageViewer));

        private static readonly RoutedEvent CompletedEvent = EventManager.RegisterRoutedEvent("Completed",
            RoutingStrategy.Bubble, typeof(TapDelegateHolder.CompletedEventHandler), typeof(ArticleAsImageViewer));

        /// <summary>
        /// Created once in SetClip over TappingGrid; the null check there stops repeated Loaded or
        /// visibility changes from creating a second one.
        /// </summary>
        private Tapper _tapper;

        /// <summary>
        /// Resting X offset of the canvas in pixels; column n sits at the left edge when this is -n
        /// times ActualColumnWidthWithGap. Swipes move the transform without touching it, and
        /// snapping adds the gesture's total translation to it.
        /// </summary>
        private double _currentPosition;

        /// <summary>
        /// Every page element received for the current articles; it supplies the first free column
        /// on each side, which bounds both scrolling and new placements.
        /// </summary>
        private readonly ElementPositionResolver _loadedElements;

        /// <summary>
        /// Snapshot paths already placed, so a repeated ready message for the same file is ignored
        /// until ClearData.
        /// </summary>
        private readonly HashSet<string> _generatedSnapshotFileNames;

        /// <summary>
        /// Button hit areas in canvas coordinates (before the transform), looked up by ViewerTap.
        /// </summary>
        private readonly Dictionary<Rect, TopStoryArticleIssueButton> _buttonRectsMap;

        /// <summary>
        /// Story to scroll to once a snapshot of the chunk holding its Index arrives; cleared after
        /// use so later snapshots don't move the view.
        /// </summary>
        private NdStory _requestedStory;

        /// <summary>
        /// Set the first time an element becomes visible so the viewer width is fixed only once.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Side of the loaded strip a new chunk's pages go to, chosen from the chunk order by
        /// GetDirection.
        /// </summary>
        private enum AddingBufferDirection
        {
            Left,
            Right,
            None
        }

        /// <summary>
        /// The Messenger registration uses this viewer as recipient, so every cropped image message
        /// reaches LoadSnapShot, which drops those for the other orientation or an old generation.
        /// </summary>
        public ArticleAsImageViewer()
        {
            _loadedElements = new ElementPositionResolver();
            _generatedSnapshotFileNames = new HashSet<string>();
            _buttonRectsMap = new Dictionary<Rect, TopStoryArticleIssueButton>();
            InitializeComponent();

            DoubleTap += ViewerDoubleTap;
            Tap += ViewerTap;
            Swipe += ViewerSwipe;
            Completed += ViewerCompleted;
            Inertia += ViewerInertia;

            Loaded += ArticleAsImageViewerLoaded;
            Messenger.Default.Register<CroppedArticleImageReadyMsg>(this, msg =>
                {
                    LoadSnapShot(msg.CroppedPath, msg.Chunk, msg.PageIndex, msg.TotalColumns);
                });
            // Re-applying the clip on visibility changes keeps it matched to the orientation's
            // dimensions; SetClip also creates the Tapper the first time.
            IsVisibleChanged += (a, b) => SetClip();
        }

        /// <summary>
        /// Orientation is decided by the element's Name alone, and this drives the view type,
        /// column sizes and which snapshot files are accepted.
        /// </summary>
        public bool IsVertical()
        {
            return Name == "_storyViewAsImageVertical";
        }

        /// <summary>
        /// Needs an IssueViewer among the logical parents; see FindAncestorByType.
        /// </summary>
        public StoriesDisplayContext GetDisplayContext(ViewType viewType)
        {
            return FindAncestorByType<IssueViewer>(this).GetDisplayContext(viewType);
        }

        /// <summary>
        /// Climbs Parent links until the runtime type equals TAncestor exactly, so a derived type
        /// does not match; the caller must sit under such an ancestor.
        /// </summary>
        public static TAncestor FindAncestorByType<TAncestor>(FrameworkElement elem)
            where TAncestor : FrameworkElement
        {
            if (elem.GetType() == typeof(TAncestor))
            {
                return (TAncestor)elem;
            }

            return FindAncestorByType<TAncestor>((FrameworkElement)elem.Parent);
        }

        public ArticlesVM Articles
        {
            get { return (ArticlesVM)GetValue(ArticlesProperty); }
            set { SetValue(ArticlesProperty, value); }
        }

        /// <summary>
        /// Returns the button whose stored rectangle contains the point, or null: with no match
        /// FirstOrDefault yields a default key/value pair whose Value is null. Overlapping
        /// rectangles resolve to the first in dictionary enumeration.
        /// </summary>
        private TopStoryArticleIssueButton GetButtonFromPosition(Point position)
        {
            TopStoryArticleIssueButton button = null;

            if (_buttonRectsMap.Keys.Count > 0)
            {
                button = _buttonRectsMap.Where(buttonRect => buttonRect.Key.Contains(position))
                    .FirstOrDefault()
                    .Value;
            }

            return button;
        }

        /// <summary>
        /// Opens the button's issue by id: the story's Cid if it has one, otherwise the Cid of the
        /// registered newspaper whose Title equals the button's issue title. Nothing is sent when
        /// the resolved id is null or empty.
        /// </summary>
        private static void ButtonExecute(TopStoryArticleIssueButton button)
        {
            if (button == null)
            {
                return;
            }

            string issueId;

            if (!string.IsNullOrEmpty(button.Story.Cid))
            {
                issueId = button.Story.Cid;
            }
            else 
            {
                issueId =
                    VMLocator.Instance.NdRegistry.GetAll()
                        .FirstAndOnly(newspaper => newspaper.Title == button.IssueData.Title).Cid;
            }

            if (!string.IsNullOrEmpty(issueId))
            {
                Messenger.Default.Send(new OpenIssueMsg(issueId));
            }
        }

        /// <summary>
        /// Clamps a canvas offset to the loaded columns: lowerLimit puts the column right of the
        /// first free left column at the left edge, upperLimit puts the last loaded page against
        /// the right edge. E.g. width 330, 3 columns per page, first free left column -1 and first
        /// free right column 9 give lowerLimit 0 and upperLimit -1980.
        /// </summary>
        private double GetLimitedPosition(double position)
        {
            double limitedPosition;

            var upperLimit = -(this._loadedElements.GetFirstAvailableRightColumn() - this.NumberOfColumnsPerPage) *
                             this.ActualColumnWidthWithGap;
            var lowerLimit = -(this._loadedElements.GetFirstAvailableLeftColumn() + 1) * this.ActualColumnWidthWithGap;

            if (position > lowerLimit)
            {
                limitedPosition = lowerLimit;
            }
            else if (position < upperLimit)
            {
                limitedPosition = upperLimit;
            }
            else
            {
                limitedPosition = position;
            }

            return limitedPosition;
        }

        /// <summary>
        /// Rounds a horizontal drag to whole columns and adds it to _currentPosition. E.g. deltaX
        /// -500 with width 330: -1.52 rounds to -2, so the position moves by -660; Math.Round sends
        /// halves to the even number. With no elements loaded the position is kept, yet the
        /// transform is still reset to it, discarding any swipe offset.
        /// </summary>
        private void SnapToNearColumn(double deltaX, bool byPassCheckLimit = false)
        {
            if (!_loadedElements.IsEmpty)
            {
                var snappedDistance = (int)Math.Round(deltaX / ActualColumnWidthWithGap);
                var positionDelta = snappedDistance * ActualColumnWidthWithGap;
                double limitedPosition = _currentPosition + positionDelta;

                if (!byPassCheckLimit)
                {
                    limitedPosition = GetLimitedPosition(limitedPosition);
                }

                _currentPosition = limitedPosition;
            }

            SetRenderTransform(_currentPosition);
            SyncVisibleImages();
        }

        /// <summary>
        /// The offset goes through ScreenDPIResolver.RoundToPixels before being applied;
        /// _currentPosition keeps the unrounded value.
        /// </summary>
        private void SetRenderTransform(double position)
        {
            ((TranslateTransform) this._imagesCanvas.RenderTransform).X = ScreenDPIResolver.RoundToPixels(position);
        }

        /// <summary>
        /// Attaches elements that entered the window around the visible page and detaches those
        /// that left it, so only a bounded set of images is on the canvas at once.
        /// </summary>
        private void SyncVisibleImages()
        {
            foreach (var element in _loadedElements)
            {
                var shouldElementBeVisible = ElementWithinVisibleRange(element);
                var elementIsVisible = _imagesCanvas.Contains(element);
                if (shouldElementBeVisible && !elementIsVisible)
                {
                    MakeElementVisible(element);
                }
                else if (!shouldElementBeVisible)
                {
                    if (elementIsVisible)
                    {
                        MakeElementInvisible(element);
                    }
                }
            }
        }

        private void MakeElementVisible(PageDisplayElement element)
        {
            // A new visual is built each time, so an element scrolled back into view reloads its
            // snapshot and, for button pages, recreates its button.
            FrameworkElement visualElement = CreateVisualElement(element);
            _imagesCanvas.AddElement(element, visualElement);
            this.InvalidateVisual();
            // The first element made visible fixes the viewer width.
            if (!_initialized)
            {
                InitializeColumnWidth();
            }
        }

        private void MakeElementInvisible(PageDisplayElement element)
        {
            this._imagesCanvas.RemoveElement(element);
        }

        /// <summary>
        /// Works in column numbers. E.g. position -660 with width 330 gives leftmost column 2; with
        /// 3 columns per page the kept range is columns -3 to 6, both ends included. Only the
        /// element's starting ColumnNumber is tested, not its span.
        /// </summary>
        private bool ElementWithinVisibleRange(PageDisplayElement element)
        {
            var leftMostColumn = -Math.Round(this._currentPosition / this.ActualColumnWidthWithGap);

            var rightMostColumn = leftMostColumn + NumberOfColumnsPerPage + RIGHT_COLUMN_PADDING;
            var leftColumn = leftMostColumn - LEFT_COLUMN_PADDING;

            return element.ColumnNumber >= leftColumn && element.ColumnNumber <= rightMostColumn;
        }

        /// <summary>
        /// At gesture end the total translation, which Swipe already applied to the transform, is
        /// snapped and applied to the resting position instead.
        /// </summary>
        private void ViewerCompleted(object sender, CompletedEventArgs e)
        {
            SnapToNearColumn(e.TotalManipulation.Translation.X);
        }

        /// <summary>
        /// Clips the canvas to the story viewer size for the current orientation, truncated to
        /// whole pixels; the width includes one gap.
        /// </summary>
        private void SetClip()
        {
            double width, height;
            if (IsVertical())
            {
                width = ScreenDimensions_.Instance.VerticalStoryViewerWidthPlusOneGap;
                height = ScreenDimensions_.Instance.VerticalStoryViewerHeight;
            }
            else
            {
                width = ScreenDimensions_.Instance.HorizontalStoryViewerWidthPlusOneGap;
                height = ScreenDimensions_.Instance.HorizontalStoryViewerHeight;
            }
            _clippedCanvas.Clip = new RectangleGeometry(
                new Rect(
                    0, 0,
                    (int)width,
                    (int)height
                    ));
            // Later calls only refresh the clip.
            if (_tapper != null)
            {
                return;
            }

            _tapper = new Tapper(TappingGrid, this);
            _tapper.Initialize();
        }

        private void ArticleAsImageViewerLoaded(object sender, RoutedEventArgs e)
        {
            SetClip();
        }

        /// <summary>
        /// Routes the dependency-property callback to the instance method.
        /// </summary>
        private static void OnArticlesChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ((ArticleAsImageViewer)element).OnArticlesChanged(e.OldValue as ArticlesVM, e.NewValue as ArticlesVM);
        }

        /// <summary>
        /// Handles each cropped snapshot. It is dropped when its file name names the other
        /// orientation, when its chunk is from a generation other than the view manager's current
        /// one, or when the file was already placed; otherwise a page element is created, given a
        /// column, added, and the visible set refreshed.
        /// </summary>
        private void LoadSnapShot(string imageFileName, Chunk chunk, int pageIndex, int totalChunkColumns)
        {
            if (!OrientationsMatch(imageFileName))
            {
                return;
            }

            if (ServiceProvider.ViewManager.ArticleGenerationGuid != chunk.GenerationGuid)
            {
                return;
            }

            if (_generatedSnapshotFileNames.Contains(imageFileName))
            {
                return;
            }

            _generatedSnapshotFileNames.Add(imageFileName);

            var element = CreatePageDisplayElement(imageFileName, chunk, pageIndex, totalChunkColumns);

            // Chunk column count including any column added for a top-story button, used for left
            // placement; e.g. 7 chunk columns plus an added column give 8.
            int totalColumnsWithAdditionalColumn = totalChunkColumns + (element.AddAdditionalColumn ? 1 : 0);

            Chunk.ChunkOrder order = chunk.Order;
            AddingBufferDirection direction = GetDirection(order);

            // Right-growing chunks start at the first free column on the right; direction None
            // leaves ColumnNumber unassigned here.
            if (direction == AddingBufferDirection.Right)
            {
                element.ColumnNumber = this._loadedElements.GetFirstAvailableRightColumn();
            }
            else if (direction == AddingBufferDirection.Left)
            {
                // Later pages of a left-growing chunk whose first element is loaded are placed
                // from that element's column; a chunk seen first is placed so its last column
                // lands on the first free left column.
                if (_loadedElements.ContainsFirstElementOfChunk(chunk))
                {
                    var firstColumnOfChunk = _loadedElements.GetFirstColumnOfChunk(chunk);
                    element.ColumnNumber = CalculateAdditionalLeftElementPosition(firstColumnOfChunk, pageIndex,
                        totalColumnsWithAdditionalColumn);
                }
                else
                {
                    var firstAvailableLeftColumn = _loadedElements.GetFirstAvailableLeftColumn();
                    element.ColumnNumber = CalculateNewLeftElementPosition(firstAvailableLeftColumn, pageIndex,
                        totalColumnsWithAdditionalColumn);
                }
            }


            // The span uses the count without the added column; CalculateElementColumns adds it
            // back itself for the last page.
            element.Columns = CalculateElementColumns(element, pageIndex, totalChunkColumns);



            this._loadedElements.Add(element);

            this.SyncVisibleImages();

            // When the requested story's Index is in this chunk the view jumps to it once;
            // clearing _requestedStory first stops later pages of the chunk from jumping again.
            if (this._requestedStory != null)
            {
                if (chunk.Count(o => o.Index == _requestedStory.Index) > 0)
                {
                    var requestedIndex = this._requestedStory.Index;
                    _requestedStory = null;
                    DisplayStory(element, chunk, requestedIndex);
                }
            }
        }

        /// <summary>
        /// Every page but the last spans a full page of columns; the last spans the remainder, or a
        /// full page when columns divide evenly, plus one when it carries the added button column.
        /// E.g. with 3 per page, 7 columns leave 1 on the last page and 6 leave 3.
        /// </summary>
        private int CalculateElementColumns(PageDisplayElement element, int pageIndex, int totalColumns)
        {
            bool isLastPageForChunk = IsLastPage(pageIndex, totalColumns);

            if (!isLastPageForChunk)
            {
                return NumberOfColumnsPerPage;
            }

            int totalColumnsModulo = totalColumns % NumberOfColumnsPerPage;
            int remainingColumnsInChunk = totalColumnsModulo == 0 ? NumberOfColumnsPerPage : totalColumnsModulo;
            int additionalColumn = element.IsLastPage && element.AddAdditionalColumn ? 1 : 0;
            return remainingColumnsInChunk + additionalColumn;
        }

        /// <summary>
        /// Places page pageIndex so the whole chunk ends on firstAvailableLeftColumn. E.g. first
        /// free left column -1, 8 columns, 3 per page: the chunk starts at -8 and page 1 at -5.
        /// </summary>
        private int CalculateNewLeftElementPosition(int firstAvailableLeftColumn, int pageIndex, int totalChunkColumns)
        {
            int pagePosition = firstAvailableLeftColumn - totalChunkColumns + 1;
            return pagePosition + NumberOfColumnsPerPage * pageIndex;
        }

        /// <summary>
        /// Offsets page pageIndex from the chunk's first column by whole pages.
        /// </summary>
        private int CalculateAdditionalLeftElementPosition(int firstColumnOfChunk, int pageIndex, int totalChunkColumns)
        {
            return firstColumnOfChunk + NumberOfColumnsPerPage * pageIndex;
        }

        /// <summary>
        /// Only big stories in a top-stories feed get a button: if the last column's free space,
        /// rounded up, is below BUTTON_HEIGHT, an extra column is requested. E.g. 73.2 rounds to 74
        /// and fits; 72.9 rounds to 73 and does not. Only the chunk's last page carries the button.
        /// </summary>
        private PageDisplayElement CreatePageDisplayElement(string imageFileName, Chunk chunk, int pageIndex,
            int totalChunkColumns)
        {
            var newColumnNeeded = false;
            var size = chunk.Size;
            var chunkStartingIndex = chunk.Index;
            // View type follows the same rule as the Orientation property.
            var viewType = IsVertical() ? ViewType.GridView : ViewType.ListView;
            DataFeedVM dataFeedVm = DataContext as DataFeedVM;

            bool isElementContainingTopStoryButton = false;
            bool isEnoughSpaceForButton = true;
            var isLastPage = IsLastPage(pageIndex, totalChunkColumns);
            BigStoryInfo bigStoryInfo;

            if (size == StorySize.Big)
            {
                bigStoryInfo = GetDisplayContext(viewType).GetBigStoryInfo(chunkStartingIndex, chunk.FontSize);

                if (dataFeedVm != null && dataFeedVm.IsTopStoriesFeed)
                {
                    double availableSpace = bigStoryInfo.LastColumnAvailableSpace;
                    isEnoughSpaceForButton = Math.Ceiling(availableSpace) >= BUTTON_HEIGHT;
                    if (!isEnoughSpaceForButton)
                    {
                        newColumnNeeded = true;
                    }

                    isElementContainingTopStoryButton = true;
                }
            }

            var displayElement = new PageDisplayElement()
            {
                Size = size,
                ImageFilePath = imageFileName,
                IsLastPage = isLastPage,
                PageIndex = pageIndex,
                Title = chunk.Title,
                AddAdditionalColumn = newColumnNeeded,
                Id = chunk.Index
            };

            if (isElementContainingTopStoryButton)
            {
                if (isLastPage)
                {
                    displayElement.HasTopStoryButton = true;
                    displayElement.ButtonInfo = new TopStoryButtonInfo
                    {
                        Story = chunk.First(),
                        IsEnoughSpaceForButton = isEnoughSpaceForButton
                    };

                    // The last column's free space is read again to place the button vertically in
                    // CreateGridWithImageAndButton.
                    bigStoryInfo = GetDisplayContext(viewType).GetBigStoryInfo(chunkStartingIndex, chunk.FontSize);
                    displayElement.ButtonInfo.LastColumnSpace = bigStoryInfo.LastColumnAvailableSpace;
                }
            }

            return displayElement;
        }

        /// <summary>
        /// FromCenter and FromEnd grow the strip to the right, FromStart to the left; any other
        /// order gives None.
        /// </summary>
        private static AddingBufferDirection GetDirection(Chunk.ChunkOrder order)
        {
            if (order == Chunk.ChunkOrder.FromCenter || order == Chunk.ChunkOrder.FromEnd)
            {
                return AddingBufferDirection.Right;
            }
            if (order == Chunk.ChunkOrder.FromStart)
            {
                return AddingBufferDirection.Left;
            }

            return AddingBufferDirection.None;
        }

        /// <summary>
        /// Orientation is read from the file name, case-sensitively: it must contain "vertical" for
        /// the vertical viewer or "horizontal" otherwise; a name with neither is rejected.
        /// </summary>
        private bool OrientationsMatch(string imageFileName)
        {
            return (IsVertical() && imageFileName.Contains("vertical")) ||
                   (!IsVertical() && imageFileName.Contains("horizontal"));
        }

        /// <summary>
        /// pageindex is zero-based, so the last page is index totalPages - 1, with the page count
        /// from Utility.PagesFromColumns for the current orientation.
        /// </summary>
        private bool IsLastPage(int pageindex, int totalcolumns)
        {
            var totalPages = Utility.PagesFromColumns(totalcolumns, Orientation);
            return totalPages == (pageindex + 1);
        }

        /// <summary>
        /// Plain pages are the image alone; pages with a top-story button wrap image and button in
        /// a grid.
        /// </summary>
        private FrameworkElement CreateVisualElement(PageDisplayElement element)
        {
            Image pageImage =
                LocalIssueStorage.LoadSnapshot(
                    element.ImageFilePath);

            if (!element.HasTopStoryButton)
            {
                return pageImage;
            }

            return CreateGridWithImageAndButton(element, pageImage);
        }

        /// <summary>
        /// Puts the button in the page's last column: at the top when an extra column was added for
        /// it, otherwise just below the text at image height minus the free space. Its rectangle is
        /// stored in canvas coordinates by shifting it by the element's column; e.g. 2 columns,
        /// width 330, column 4 give X 330 in the grid and 1650 stored.
        /// </summary>
        private Grid CreateGridWithImageAndButton(PageDisplayElement element, Image pageImage)
        {
            var grid = new Grid();

            double offsetY = element.AddAdditionalColumn ? 0 : pageImage.Height - element.ButtonInfo.LastColumnSpace;
            double afterButtonColumnSpace = element.Columns * ActualColumnWidthWithGap;
            double lastColumnOffsetX = (element.Columns - 1) * ActualColumnWidthWithGap;
            TopStoryArticleIssueButton button = CreateNavigateToIssueButton(element.ButtonInfo.Story, lastColumnOffsetX,
                offsetY);

            grid.Children.Add(pageImage);
            grid.Children.Add(button);

            var buttonRect = new Rect(lastColumnOffsetX, offsetY, button.Width, button.Height);
            grid.Width = afterButtonColumnSpace;

            var positionDelta = element.ColumnNumber * ActualColumnWidthWithGap;

            buttonRect.Offset(positionDelta, 0);

            // A page that scrolls back into view yields an equal rectangle, so the first button
            // stays mapped and the new one is not added.
            if (!_buttonRectsMap.ContainsKey(buttonRect))
            {
                _buttonRectsMap.Add(buttonRect, button);
            }


            return grid;
        }

        /// <summary>
        /// Reveals the canvas and moves to the requested story: offset 0 for big stories, left by
        /// the story's column offset within the chunk for small ones. The offset is added to the
        /// current position without the limit check.
        /// </summary>
        private void DisplayStory(PageDisplayElement element, Chunk chunk, int requestIndex)
        {
            _spinner.Visibility = Visibility.Collapsed;
            _imagesCanvas.Visibility = Visibility.Visible;
            double xPosition;
            var viewType = this.Orientation;
            if (element.Size == StorySize.Big)
            {
                xPosition = 0;
            }
            else
            {               
                SmallStoryInfo smallStoryInfo = this.GetDisplayContext(viewType).GetSmallStoryChunkMap(chunk)[requestIndex];
                xPosition = -smallStoryInfo.OffsetWithinChunk * ActualColumnWidthWithGap;
            }
            SnapToNearColumn(xPosition, true);
        }

        /// <summary>
        /// GridView for the vertical viewer, ListView otherwise; it keys the column width and page
        /// size lookups.
        /// </summary>
        protected ViewType Orientation
        {
            get
            {
                return IsVertical() ? ViewType.GridView : ViewType.ListView;
            }
        }

        /// <summary>
        /// Sets the control width to one page of columns without the trailing 30-pixel gap, plus 3.
        /// E.g. column width 300 (330 with gap) and 3 columns give 990 - 30 + 3 = 963.
        /// </summary>
        private void InitializeColumnWidth()
        {
            if (!this._initialized)
            {
                double width = this.ActualColumnWidthWithGap * this.NumberOfColumnsPerPage - 30 + 3;
                this._initialized = true;
                Width = width;
            }
        }

        /// <summary>
        /// Button width is one column without its gap; the margin places it inside the grid.
        /// </summary>
        private TopStoryArticleIssueButton CreateNavigateToIssueButton(NdStory story, double offsetX, double offsetY)
        {
            return new TopStoryArticleIssueButton()
            {
                Story = story,
                Width = this.ActualColumnWidthWithGap - 30,
                Height = BUTTON_HEIGHT,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(offsetX, offsetY, 0, 0)
            };
        }

        /// <summary>
        /// Hides the canvas after clearing the old articles; for new articles the spinner shows
        /// until DisplayStory reveals the canvas.
        /// </summary>
        private void OnArticlesChanged(ArticlesVM oldArticles, ArticlesVM newArticles)
        {
            ClearData();

            _imagesCanvas.Visibility = Visibility.Collapsed;

            if (newArticles == null)
            {
                return;
            }

            this._spinner.Visibility = Visibility.Visible;
            ScrollToStory(newArticles.Story);
        }

        /// <summary>
        /// Moves the resting offset by one page of columns in the positive direction, toward lower
        /// column numbers, clamped to the loaded range; nothing happens before any element is
        /// loaded.
        /// </summary>
        public void ScrollToNextScreen()
        {
            if (this._loadedElements.IsEmpty)
            {
                return;
            }
            double positionDelta = NumberOfColumnsPerPage * ActualColumnWidthWithGap;

            double limitedPosition = _currentPosition + positionDelta;
            limitedPosition = GetLimitedPosition(limitedPosition);

            _currentPosition = limitedPosition;

            SetRenderTransform(_currentPosition);
            SyncVisibleImages();
        }

        /// <summary>
        /// Same as ScrollToNextScreen in the negative direction, toward higher column numbers.
        /// </summary>
        public void ScrollToPreviousScreen()
        {
            if (this._loadedElements.IsEmpty)
            {
                return;
            }
            double positionDelta = -NumberOfColumnsPerPage * ActualColumnWidthWithGap;

            double limitedPosition = _currentPosition + positionDelta;
            limitedPosition = GetLimitedPosition(limitedPosition);

            _currentPosition = limitedPosition;

            SetRenderTransform(_currentPosition);
            SyncVisibleImages();
        }

        /// <summary>
        /// Resets the strip to empty at offset 0; the transform itself only changes on the next
        /// snap or scroll.
        /// </summary>
        private void ClearData()
        {
            this._imagesCanvas.Clear();
            this._loadedElements.Clear();
            this._generatedSnapshotFileNames.Clear();
            this._currentPosition = 0;

            _buttonRectsMap.Clear();
        }

        /// <summary>
        /// Only records the story; the jump happens in LoadSnapShot when the matching chunk
        /// arrives.
        /// </summary>
        private void ScrollToStory(NdStory story)
        {
            this._requestedStory = story;
        }

        /// <summary>
        /// Column pitch: the orientation's column width plus a 30-pixel gap; all offsets and column
        /// positions are multiples of it.
        /// </summary>
        public double ActualColumnWidthWithGap
        {
            get
            {
                return ContentDimensions.Instance.ColumnWidth[this.Orientation] + 30;
            }
        }

        /// <summary>
        /// Columns per screen page for the current orientation.
        /// </summary>
        private int NumberOfColumnsPerPage
        {
            get
            {
                return ContentDimensions.Instance.NumberOfColumnsPerPage[this.Orientation];
            }
        }

        /// <summary>
        /// Same snapping as ViewerCompleted, for gestures that end with inertia.
        /// </summary>
        private void ViewerInertia(object sender, InertiaEventArgs e)
        {
            SnapToNearColumn(e.TotalManipulation.Translation.X);
        }

        #region ITappable implementation

        /// <summary>
        /// Converts the tap into canvas coordinates by subtracting the current transform X,
        /// matching the rectangles stored in CreateGridWithImageAndButton. A tap outside every
        /// button sends a message asking service windows, including the download dialog, to close.
        /// </summary>
        private void ViewerTap(object sender, TapEventArgs e)
        {
            var position = e.Position;
            var xOffset = -((TranslateTransform) this._imagesCanvas.RenderTransform).X;
            var offsettedPoint = new Point(position.X, position.Y);
            offsettedPoint.Offset(xOffset, 0);
            TopStoryArticleIssueButton button = GetButtonFromPosition(offsettedPoint);

            if (button != null)
            {
                ButtonExecute(button);
                return;
            }

            Messenger.Default.Send(new CloseServiceWindowsMsg { CloseDownloadDialog = CloseBehaviour.Close });            
        }

        /// <summary>
        /// Moves the canvas live during a drag without changing _currentPosition; the snap at
        /// gesture end resets the transform.
        /// </summary>
        private void ViewerSwipe(object sender, SwipeEventArgs e)
        {
            ((TranslateTransform) this._imagesCanvas.RenderTransform).X += e.Delta.Translation.X;
        }

        /// <summary>
        /// Forwards the position through the messenger; the viewer does nothing else with double
        /// taps.
        /// </summary>
        private static void ViewerDoubleTap(object sender, DoubleTapEventArgs e)
        {
            Messenger.Default.Send(new DoubleTapMsg(e.Position));
        }

        /// <summary>
        /// CLR wrappers that add and remove handlers on the static routed events.
        /// </summary>
        public event TapDelegateHolder.TapEventHandler Tap
        {
            add { AddHandler(TapEvent, value); }
            remove { RemoveHandler(TapEvent, value); }
        }

        public event TapDelegateHolder.SwipeEventHandler Swipe
        {
            add { AddHandler(SwipeEvent, value); }
            remove { RemoveHandler(SwipeEvent, value); }
        }

        public event TapDelegateHolder.DoubleClickEventHandler DoubleClick
        {
            add { AddHandler(DoubleClickEvent, value); }
            remove { RemoveHandler(DoubleClickEvent, value); }
        }


        public event TapDelegateHolder.ClickEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Exposes the static routed event through the instance for ITappable callers.
        /// </summary>
        public RoutedEvent NonStaticCompletedEvent
        {
            get { return CompletedEvent; }
        }

        public event TapDelegateHolder.DoubleTapEventHandler DoubleTap
        {
            add { AddHandler(DoubleTapEvent, value); }
            remove { RemoveHandler(DoubleTapEvent, value); }
        }

        public event TapDelegateHolder.InertiaEventHandler Inertia
        {
            add { AddHandler(InertiaEvent, value); }
            remove { RemoveHandler(InertiaEvent, value); }
        }

        public event TapDelegateHolder.CompletedEventHandler Completed
        {
            add { AddHandler(CompletedEvent, value); }
            remove { RemoveHandler(CompletedEvent, value); }
        }

        public RoutedEvent NonStaticTapEvent
        {
            get { return TapEvent; }
        }

        public RoutedEvent NonStaticDoubleTapEvent
        {
            get { return DoubleTapEvent; }
        }

        public RoutedEvent NonStaticSwipeEvent
        {
            get { return SwipeEvent; }
        }

        public RoutedEvent NonStaticDoubleClickEvent
        {
            get { return DoubleClickEvent; }
        }

        public RoutedEvent NonStaticClickEvent
        {
            get { return ClickEvent; }
        }

        public RoutedEvent NonStaticInertiaEvent
        {
            get { return InertiaEvent; }
        }

        #endregion
    }
}
