namespace Wpf.Reading
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using GalaSoft.MvvmLight.Messaging;
    using Microsoft.SceReader;
    using Microsoft.SceReader.Controls;
    using Microsoft.SceReader.Data;
    using Microsoft.SceReader.FlowDocumentGeneration;
    using Microsoft.SceReader.Messages;
    using Microsoft.SceReader.SnapshotReadiness;
    using Microsoft.SceReader.View;

    /// <summary>
    /// Article view rasterizer
    /// </summary>
    public class ArticleViewRasterizer : AbstractViewRasterizer
    {
        /// <summary>
        /// The main thread runner
        /// </summary>
        private readonly MainThreadRunner _runner;

        /// <summary>
        /// The article rasterizer thread
        /// </summary>
        private readonly Thread _thread;

        /// <summary>
        /// The story viewer
        /// </summary>
        private StoryViewer _storyViewer;

        /// <summary>
        /// Records timeouts from snapshot generation
        /// </summary>
        private readonly HashSet<ArticleSnapshotId> _timedOutSnapshots = new HashSet<ArticleSnapshotId>();

        #region Article Generation Logic
        /// <summary>
        /// The big positioning context
        /// </summary>
        private BigStoriesPositioningContext _bigPosContext;

        /// <summary>
        /// The small positioning context
        /// </summary>
        private SmallStoriesPositioningContext _smallPosContext;

        /// <summary>
        /// The story flow document generator
        /// </summary>
        private StoriesFlowDocumentGenerator _storyFlowDocumentGenerator;

        /// <summary>
        /// The page no
        /// </summary>
        private int _pageNo;

        /// <summary>
        /// The chunk queues
        /// </summary>
        private readonly Dictionary<ViewType, Queue<Chunk>> _chunkQueues = new Dictionary<ViewType, Queue<Chunk>>
            {
                {ViewType.Horizontal, new Queue<Chunk>()},
                {ViewType.Vertical, new Queue<Chunk>()}
            };

        /// <summary>
        /// The current chunk
        /// </summary>
        private Chunk _currentChunk;

        /// <summary>
        /// The display contexts
        /// </summary>
        public readonly Dictionary<ViewType, StoriesDisplayContext> DisplayContexts = new Dictionary<ViewType, StoriesDisplayContext>
        {
            {
                ViewType.Horizontal,
                null
            },
            {
                ViewType.Vertical,
                null
            }
        };

        /// <summary>
        /// The is story viewer set
        /// </summary>
        private bool _isStoryViewerSet;

        /// <summary>
        /// Is processing of chunks already on?
        /// </summary>
        private bool _isProcessingInProgress;

        /// <summary>
        /// Clears the display contexts.
        /// </summary>
        private void ClearDisplayContexts()
        {
            DisplayContexts[ViewType.Horizontal] = new StoriesDisplayContext();
            DisplayContexts[ViewType.Vertical] = new StoriesDisplayContext();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleViewRasterizer"/> class.
        /// </summary>
        public ArticleViewRasterizer()
        {
            // Replaces the null placeholders, so every DisplayContexts entry holds a context
            // before the first chunk is processed.
            ClearDisplayContexts();

            // These handlers run on the sending thread and only queue work, so chunk and viewer
            // state changes only on the article thread.
            Messenger.Default.Register<StartArticleSnapshotGenerationMsg>(this, msg => StartSnapshottingInArticleThread(msg.HorizontalChunks, msg.VerticalChunks));
            Messenger.Default.Register<StoptArticleSnapshotGenerationMsg>(this, msg => StopSnapshottingInArticleThread());
            Messenger.Default.Register<LoadImageInArticleThreadMsg>(this, LoadImageInThread);

            _runner = new MainThreadRunner();
            _runner.SetTimer();
            _thread = new Thread(Go) { Name = "ArticleViewThread", IsBackground = true };
            // WPF elements need an STA thread, and the story viewer is created and rendered on
            // this thread.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();}

        /// <summary>
        /// Goes this instance.
        /// </summary>
        private void Go()
        {
            // Created here rather than in the constructor, so the viewer belongs to the article
            // thread's dispatcher; the CheckAccess tests in OnReadyToTakeSnapshot and SaveSnapshot
            // depend on this.
            _storyViewer = new StoryViewer();                        

            while (true)
            {
                Thread.Sleep(10);  // keep thread happy reponsive by cutting back on CPU
                // Queued actions run before chunk work, so a break clears state before the next
                // page or chunk starts, and chunks added in this pass can be taken at once.
                WorkQueue.ProcessWorkQueue();
                ProcessChunkQueues();
            }
        }

        /// <summary>
        /// Processes the chunk queues.
        /// </summary>
        private void ProcessChunkQueues()
        {
            // Set while a page waits for ReadyToTakeSnapshot; only FinishSnapshot and
            // ClearEverything reset it, so only one page is rendered at a time.
            if(_isProcessingInProgress)
            {
                return;
            }
            // A non-zero page number means the current chunk still has pages left, and they are
            // finished even when both queues are empty.
            var shouldProceed = _pageNo != 0 || !(ChunkQueuesEmpty());
            if(!shouldProceed)
            {
                return;
            }
            _isProcessingInProgress = true;
            ProcessChunk();            
        }

        /// <summary>
        /// Chunks the queues empty.
        /// </summary>
        /// <returns><c>True</c> if empty, false otherwise</returns>
        private bool ChunkQueuesEmpty()
        {
            return _chunkQueues[ViewType.Vertical].Count == 0 && _chunkQueues[ViewType.Horizontal].Count == 0;            
        }

        /// <summary>
        /// Sets the index of the current chunk.
        /// </summary>
        /// <param name="currentOrientation">The current orientation.</param>
        private void SetCurrentChunk(ViewType currentOrientation)
        {
            // The queue must not be empty; GetOrientationToProcess only returns an orientation
            // whose queue holds a chunk.
            lock(_chunkQueues[currentOrientation])
            {
                _currentChunk = _chunkQueues[currentOrientation].Dequeue();
            }
        }

        /// <summary>
        /// Processes the chunk depending on whether article has been generated before or not.
        /// </summary>
        private void ProcessChunk()
        {
            // Later pages keep the chunk and orientation chosen on page 0; only page 0 takes a new
            // chunk.
            if (_pageNo > 0)
            {
                TakePageSnapshot(_pageNo, _currentOrientation, _currentChunk);
            }
            else
            {
                SnapshotNextChunk();
            }
           
        }

        /// <summary>
        /// Snapshots the next chunk by generating article, also managing orientation
        /// </summary>
        private void SnapshotNextChunk()
        {
            _currentOrientation = GetOrientationToProcess();
            SetCurrentChunk(_currentOrientation);
            TakeChunkSnapshot(_currentOrientation, _currentChunk);
        }

        /// <summary>
        /// Processes the action.
        /// </summary>
        /// <param name="actionToProcess">The action to process.</param>
        public override void ProcessAction(ThreadActions actionToProcess)
        {
            switch (actionToProcess.ActionType)
            {
                case DoActionType.BreakArticleGeneration:
                    // This also resets the in-progress flag, so a page that never reached
                    // FinishSnapshot does not block the loop.
                    ClearEverything();
                    break;
                case DoActionType.CreateHorizontalArticles:
                    AddChunkToQueue(actionToProcess.Chunk, ViewType.Horizontal);
                    break;
                case DoActionType.CreateVerticalArticles:
                    AddChunkToQueue(actionToProcess.Chunk, ViewType.Vertical);
                    break;
                case DoActionType.InsertImage:
                    actionToProcess.Action();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears everything.
        /// </summary>
        private void ClearEverything()
        {
            _isProcessingInProgress = false;
            // The page number must go back to 0, or ProcessChunkQueues would resume the dropped
            // chunk.
            ClearAllSnapshotData();
            ClearQueues();
            // The helper may not be set yet when a stop arrives.
            if(ServiceProvider.ViewManager.IssueViewingHelper != null)
            {
                ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents.Clear();    
            }
            _runner.Clear();
        }

        /// <summary>
        /// Clears the queues.
        /// </summary>
        private void ClearQueues()
        {
            // Timed-out ids belong to the current run and are dropped along with the queued
            // chunks.
            _timedOutSnapshots.Clear();
            _chunkQueues[ViewType.Horizontal].Clear();
            _chunkQueues[ViewType.Vertical].Clear();
        }

        /// <summary>
        /// Adds the chunk to queue.
        /// </summary>
        /// <param name="chunk">The chunk.</param>
        /// <param name="view">The view.</param>
        private void AddChunkToQueue(Chunk chunk, ViewType view)
        {
            // A chunk already waiting in this orientation is not queued twice; Contains uses the
            // chunk's equality and scans the whole queue.
            if (!_chunkQueues[view].Contains(chunk))
            {
                _chunkQueues[view].Enqueue(chunk);
            }
        }

        /// <summary>
        /// Gets the orientation to process.
        /// </summary>
        /// <returns></returns>
        private ViewType GetOrientationToProcess()
        {
            ScreenOrientation orientation = ContentDimensions.Instance.ScreenOrientation;

            // When both queues hold chunks, the orientation that matches the screen goes first;
            // for example, a vertical screen drains vertical chunks before horizontal ones. When
            // only one queue is non-empty, it is used whatever the screen.
            if (_chunkQueues[ViewType.Horizontal].Count > 0)
            {
                if (_chunkQueues[ViewType.Vertical].Count == 0 ||
                    orientation == ScreenOrientation.Horizontal)
                {
                    return ViewType.Horizontal;
                }
            }

            if (_chunkQueues[ViewType.Vertical].Count > 0)
            {
                if (_chunkQueues[ViewType.Horizontal].Count == 0 ||
                    orientation == ScreenOrientation.Vertical)
                {
                    return ViewType.Vertical;
                }
            }

            // Reached when both queues are empty.
            throw new Exception("No chunks to process");
        }

        #region Snapshotting
        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        private void SetSize(ViewType viewType)
        {
            // Only the height is final here; GenerateSnapshot replaces the width with the
            // generator's content width.
            bool isVertical = viewType == ViewType.Vertical;
            if (isVertical)
            {
                _storyViewer.Width = ScreenDimensions_.Instance.VerticalStoryViewerWidthPlusOneGap;
                _storyViewer.Height = ScreenDimensions_.Instance.VerticalStoryViewerHeight;
            }
            else
            {
                _storyViewer.Width = ScreenDimensions_.Instance.HorizontalStoryViewerWidthPlusOneGap;
                _storyViewer.Height = ScreenDimensions_.Instance.HorizontalStoryViewerHeight;
            }
        }

        /// <summary>
        /// Prepares for snapshotting.
        /// </summary>
        /// <param name="chunk">The chunk.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="resetPositioningContexts">if set to <c>true</c> [reset positioning contexts].</param>
        private void PrepareForSnapshotting(Chunk chunk, ViewType viewType, bool resetPositioningContexts)
        {
            // Resources are loaded once per viewer, and the style provider lookup below depends on
            // them.
            if (!_isStoryViewerSet)
            {
                _storyViewer.Resources = GetResource();
                _isStoryViewerSet = true;
            }
            
            // The merged dictionaries must define this key as a FlowDocumentStyleProvider, or
            // styleProvider is null and the next line throws.
            var styleProvider = _storyViewer.TryFindResource("StoryFlowDocumentStyleProvider") as FlowDocumentStyleProvider;
            // The provider is shared across chunks, so each chunk's font size overwrites the
            // previous one.
            styleProvider.FontSize = chunk.FontSize;

            // Rebuilt on every call so the generator uses this orientation and font size.
            _storyFlowDocumentGenerator = GetStoriesFlowDocumentGenerator(styleProvider, viewType);
            _storyViewer.IssueId = chunk.IssueId;

            // Only page 0 resets the contexts; later pages need the column layout computed when
            // page 0's document was built.
            if (resetPositioningContexts)
            {
                int storyColumnLimit = ContentDimensions.Instance.NumberOfColumnsPerPage[viewType];
                _bigPosContext = new BigStoriesPositioningContext(storyColumnLimit);
                _smallPosContext = new SmallStoriesPositioningContext(storyColumnLimit);
            }
        }

        /// <summary>
        /// Gets the resource.
        /// </summary>
        /// <returns>The resource dictionary</returns>
        private static ResourceDictionary GetResource()
        {
            var resourceDictionary = new ResourceDictionary();

            // WPF searches merged dictionaries from the last added to the first, so for a
            // duplicate key a later file wins.
            resourceDictionary.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Wpf;component/Reading/Resources/ColorResources.xaml", UriKind.RelativeOrAbsolute) });
            resourceDictionary.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Wpf;component/Reading/Resources/ArticleResources.xaml", UriKind.RelativeOrAbsolute) });
            resourceDictionary.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Wpf;component/Reading/Resources/DefaultSectionFrontResourcesFirstPart.xaml", UriKind.RelativeOrAbsolute) });
            resourceDictionary.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Wpf;component/Reading/Resources/DefaultSectionFrontResourcesSecondPart.xaml", UriKind.RelativeOrAbsolute) });
            resourceDictionary.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Wpf;component/Reading/Resources/StoryViewerResources.xaml", UriKind.RelativeOrAbsolute) });

            return resourceDictionary;
        }

        /// <summary>
        /// Gets the stories flow document generator.
        /// </summary>
        /// <param name="styleProvider">The style provider.</param>
        /// <param name="currentOrientation">The current orientation.</param>
        /// <returns>The StoriesFlowDocumentGenerator</returns>
        private StoriesFlowDocumentGenerator GetStoriesFlowDocumentGenerator(FlowDocumentStyleProvider styleProvider,
                                                                             ViewType currentOrientation)
        {
            var styleProperties = new StyleProperties();
            // A delegate, so the generator reads the viewer's snapshot id at the moment it needs
            // it, not the id at construction.
            Func<ArticleSnapshotId> getSnapShotId = () => _storyViewer.SnapshotId;

            return new StoriesFlowDocumentGenerator(styleProperties, styleProvider, currentOrientation, getSnapShotId);
        }

        /// <summary>
        /// Starts the snapshotting in article thread for vertical articles.
        /// </summary>
        /// <param name="horizontalChunks">The vertical chunks.</param>
        /// <param name="verticalChunks">The vertical chunks</param>
        private void StartSnapshottingInArticleThread(IEnumerable<Chunk> horizontalChunks, IEnumerable<Chunk> verticalChunks)
        {
            // The break is queued ahead of the new chunks, and the work queue is first in, first
            // out, so the previous run is cleared before these chunks are added.
            StopSnapshottingInArticleThread();

            foreach (var chunk in horizontalChunks)
            {
                WorkQueue.DoWork(new ThreadActions(DoActionType.CreateHorizontalArticles, chunk));
            }
            foreach (var chunk in verticalChunks)
            {
                WorkQueue.DoWork(new ThreadActions(DoActionType.CreateVerticalArticles, chunk));
            }

        }

        /// <summary>
        /// Stops the snapshotting in article thread.
        /// </summary>
        private void StopSnapshottingInArticleThread()
        {
            WorkQueue.DoWork(new ThreadActions(DoActionType.BreakArticleGeneration));
        }

        /// <summary>
        /// Ready to take snapshot event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnReadyToTakeSnapshot(object sender, EventArgs eventArgs)
        {
            // The event can arrive on another thread; such calls are ignored, not marshalled.
            if(!_storyViewer.Dispatcher.CheckAccess())
            {
                return;
            }

            if (!_storyViewer.IsActive)
            {
                return;
            }

            // Page 0 is the only page whose positioning contexts were just filled by document
            // generation, so the chunk's layout is recorded here, once.
            if (_storyViewer.PageNo == 0)
            {
                FillDisplayContext(_storyViewer.Orientation);
            }
            
            // The chunk's column total comes from the display context, so FillDisplayContext must
            // have run for this chunk first.
            SaveSnapshot(_storyViewer.SnapshotId, DisplayContexts[_storyViewer.Orientation].GetChunkColumns(_currentChunk));
        }

        /// <summary>
        /// Fills the display context.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        private void FillDisplayContext(ViewType viewType)
        {
            if(_currentChunk.Size == StorySize.Big)
            {
                DisplayContexts[viewType].AddBigStory(_currentChunk.Index, _currentChunk.Title,
                                                      _bigPosContext.GetStoryColumns(_currentChunk.Index), 
                                                      _bigPosContext.GetStoryLastColumnAvailableSpace(_currentChunk.Index), 
                                                      _currentChunk.FontSize);
            }
            else
            {
                // Adds one entry per small story, keyed by the indexes the positioning context
                // placed, then one entry for the whole chunk with its total columns.
                foreach(var index in _smallPosContext.GetStoryColumnMap().Keys)
                {
                    DisplayContexts[viewType].AddSmallStory(index, _currentChunk.FirstAndOnly(story => story.Index == index).Title,
                        _smallPosContext.GetOffsetWithinChunk(index), _currentChunk.FontSize);
                }
                DisplayContexts[viewType].AddSmallStoriesChunk(_currentChunk.Index, _currentChunk.Title, _smallPosContext.GetTotalColumns(), _currentChunk.FontSize);
            }
        }

        /// <summary>
        /// Finishes the snapshot.
        /// </summary>
        /// <param name="viewType">The view type.</param>
        private void FinishSnapshot(ViewType viewType)
        {
            // Example: a 3-page chunk advances 0 → 1 → 2; after page 2 the test 3 < 3 fails and
            // the state is cleared, so the next pass takes a new chunk.
            double numberOfPagesForTheChunk =
                GetPagesForChunkFromDisplayContext(_currentChunk, viewType);

            if (_pageNo + 1 < numberOfPagesForTheChunk)
            {
                _pageNo++;
            }
            else
            {
                ClearAllSnapshotData();
            }

            // Lets ProcessChunkQueues start the next page or chunk.
            _isProcessingInProgress = false;
        }

        /// <summary>
        /// Clears all snapshot data.
        /// </summary>
        private void ClearAllSnapshotData()
        {
            _pageNo = 0;
            _currentChunk = null;
            _storyFlowDocumentGenerator = null;
            _storyViewer.ClearAll();
        }

        /// <summary>
        /// Saves the snapshot.
        /// </summary>
        /// <param name="snapshotId">The snapshot id.</param>
        /// <param name="totalChunkColumns"></param>
        private void SaveSnapshot(ArticleSnapshotId snapshotId, int totalChunkColumns)
        {
            if(!_storyViewer.Dispatcher.CheckAccess())
            {
                return;
            }

            var viewType = snapshotId.ViewType;
            // Layout must be current before the columns for this page are computed.
            _storyViewer.UpdateLayout();


            int numberOfColumns = GetColumnsFromFlowDocument(_storyViewer.PageNo, snapshotId.StoryIndex, snapshotId.ViewType);
            double columnGap = _storyFlowDocumentGenerator.ColumnGap;
            int columnLimit = ContentDimensions.Instance.NumberOfColumnsPerPage[snapshotId.ViewType];

            // Any size other than Big is saved as Small.
            var size = _currentChunk.Size == StorySize.Big ? StorySize.Big : StorySize.Small;

            var saver = new ArticleSnapshotSaver(snapshotId, _storyViewer, viewType == ViewType.Vertical);
            // Measures and arranges the viewer at its own size so the saver renders a laid-out
            // element.
            PreProcessStoryViewer();
            var isFirstPage = _storyViewer.PageNo == 0;
            saver.SaveSnapshot(numberOfColumns, columnGap, columnLimit, size, DisplayContexts[snapshotId.ViewType], _runner.CallMethodInMainThread, _currentChunk, isFirstPage);

            var snapshotFileManager = new SnapshotFileManager(snapshotId.StoryIndex, snapshotId.Page, snapshotId.ViewType == ViewType.Vertical, snapshotId.IssueId);

            var msg = new CroppedArticleImageReadyMsg(snapshotFileManager.CroppedPath, _currentChunk, snapshotFileManager.PageNo, totalChunkColumns);

            // Pages for the other orientation are still saved to disk but not announced;
            // FinishSnapshot runs in both cases so paging continues.
            if (DimensionsMatchCurrentOrientation(snapshotId.ViewType))
            {
                _runner.CallMethodInMainThread(() => Messenger.Default.Send(msg));    
            }
            FinishSnapshot(snapshotId.ViewType);
        }

        /// <summary>
        /// Dimensionses the match current orientation.
        /// </summary>
        /// <param name="orientation">The orientation.</param>
        /// <returns><c>True</c> if matches, false otherwise</returns>
        private static bool DimensionsMatchCurrentOrientation(ViewType orientation)
        {
            // True when a vertical view type meets vertical mode, or a horizontal one meets
            // horizontal mode.
            return ContentDimensions.Instance.IsVerticalMode == (orientation == ViewType.Vertical);
        }

        /// <summary>
        /// Preprocesses the story viewer.
        /// </summary>
        private void PreProcessStoryViewer()
        {
            var size = new Size(_storyViewer.Width, _storyViewer.Height);
            _storyViewer.Measure(size);
            _storyViewer.Arrange(new Rect(size));
        }

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <param name="pageNo">The page no.</param>
        /// <param name="storyIndex">Index of the story.</param>
        /// <param name="orientation">The orientation.</param>
        /// <returns>The columns</returns>
        private int GetColumnsFromFlowDocument(int pageNo, int storyIndex, ViewType orientation)
        {
            int pagesForElementFromFlowDocument = GetPagesForElementFromFlowDocument();
            int columnLimit = ContentDimensions.Instance.NumberOfColumnsPerPage[orientation];
            int columns;
            // Every page except the last is full. Example: 7 story columns with a limit of 3 give
            // 3 pages; pages 0 and 1 get 3 columns each, and the last gets 7 − 2 × 3 = 1.
            if (pageNo < pagesForElementFromFlowDocument - 1)
            {
                columns = columnLimit;
            }
            else
            {
                int totalStoryColumns = _currentChunk.Size == StorySize.Big ?  _bigPosContext.GetStoryColumns(storyIndex) : 
                    _smallPosContext.GetTotalColumns();
                columns = totalStoryColumns - ((pagesForElementFromFlowDocument - 1) * columnLimit);
            }
            return columns;
        }

        /// <summary>
        /// Gets the pages for element from flow document.
        /// </summary>
        /// <returns></returns>
        private int GetPagesForElementFromFlowDocument()
        {
            // Takes the page count from the positioning contexts, unlike
            // GetPagesForChunkFromDisplayContext, which reads the display context and so also
            // covers layouts loaded from XML.
            return _currentChunk.Size !=  StorySize.Big ? _smallPosContext.GetTotalPages() : 
                _bigPosContext.GetStoryPages(_currentChunk.Index);
        }

        /// <summary>
        /// Gets the pages for chunk from display context.
        /// </summary>
        /// <param name="chunk">The chunk.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <returns>The pages</returns>
        private int GetPagesForChunkFromDisplayContext(Chunk chunk, ViewType viewType)
        {
            return DisplayContexts[viewType].GetChunkPages(chunk, viewType);
        }

        /// <summary>
        /// Takes the page snapshot.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="currentChunk">The current chunk.</param>
        private void TakePageSnapshot(int page, ViewType viewType, Chunk currentChunk)
        {
            // A chunk's snapshot files are keyed by its first story's index and issue, plus the
            // page and orientation.
            var story = currentChunk.First();
            bool isVertical = viewType == ViewType.Vertical;
            var fileManager = new SnapshotFileManager(story.Index, page, isVertical, story.IssueId);
            // An existing cropped image is announced and the page finished without rendering;
            // unlike SaveSnapshot, this path does not check the screen orientation.
            if (System.IO.File.Exists(fileManager.CroppedPath))
            {
                int chunkColumns = DisplayContexts[viewType].GetChunkColumns(currentChunk);
                _runner.CallMethodInMainThread(() => Messenger.Default.Send(new CroppedArticleImageReadyMsg(fileManager.CroppedPath, currentChunk, fileManager.PageNo, chunkColumns)));
                FinishSnapshot(viewType);
            }
            else
            {
                // Positioning contexts are kept so this page uses the layout from page 0.
                PrepareForSnapshotting(currentChunk, viewType, false);
                _storyViewer.PageNo = _pageNo;
                _storyViewer.NextPage();

                #region Timeout handling
                // The page is saved later, from OnReadyToTakeSnapshot; until FinishSnapshot runs
                // there, _isProcessingInProgress stays true.
                var id = new ArticleSnapshotId(viewType, story.IssueId, story.Index, _pageNo);
                ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents.SetImagePresent(id, false);
                ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents.FireContentFinishedLoading(id);
                #endregion
            }
        }

        /// <summary>
        /// Takes the chunk snapshot.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="currentChunk">The current chunk.</param>
        private void TakeChunkSnapshot(ViewType viewType, Chunk currentChunk)
        {
            var isVertical = viewType == ViewType.Vertical;
            var story = currentChunk.First();
            // Page 0's cropped image decides whether the cached layout is tried at all.
            var fileManager = new SnapshotFileManager(story.Index, 0, isVertical, story.IssueId);
            var croppedArticleExists = System.IO.File.Exists(fileManager.CroppedPath);
            if (croppedArticleExists)
            {
                // Loading the saved layout gives the page count without rebuilding the document.
                DisplayContexts[viewType].LoadXml(fileManager.XmlPath, currentChunk.FontSize); // To get the column count etc.
                var pages = DisplayContexts[viewType].GetChunkPages(currentChunk, viewType);
                // The cache is reused only if every page exists; a single missing page regenerates
                // the whole chunk from page 0.
                var completeChunkExists = AllFilesForCurrentChunkExist(pages, story.Index, isVertical, story.IssueId);
                if (completeChunkExists)
                {
                    // Sets the viewer and readiness data the same way GenerateSnapshot does, but
                    // without building a document.
                    if (currentChunk.Size == StorySize.Big)
                    {
                        SetBigStory(currentChunk.First(), viewType);
                    }
                    else
                    {
                        SetSmallStories(currentChunk, viewType);
                    }
                    int chunkColumns = DisplayContexts[viewType].GetChunkColumns(currentChunk);

                    // This path is a result of timeout issues with snapshot generation, so the 
                    // code is a modified version of TakePageSnapshot
                    _runner.CallMethodInMainThread(() => Messenger.Default.Send(new CroppedArticleImageReadyMsg(fileManager.CroppedPath, currentChunk, fileManager.PageNo, chunkColumns)));
                    // With more than one page this moves on to page 1, and later pages go through
                    // TakePageSnapshot, which finds their files.
                    FinishSnapshot(viewType);
                }
                else 
                {
                    #region previous files don't exist
                    GenerateSnapshot(viewType, currentChunk);
                    #endregion
                }
            }
            else
            {
                GenerateSnapshot(viewType, currentChunk);
            }
        }

        /// <summary>
        /// All the files for the current chunk exists?
        /// </summary>
        /// <param name="storyPages">The story pages.</param>
        /// <param name="index">The index.</param>
        /// <param name="isVertical">if set to <c>true</c> [is vertical].</param>
        /// <param name="issueId">The issue id.</param>
        /// <returns><c>True</c> if exists, <c>false</c> otherwise</returns>
        private static bool AllFilesForCurrentChunkExist(int storyPages, int index, bool isVertical, string issueId)
        {
            // A page count of 0 returns true without checking any file.
            for (int i = 0; i < storyPages; i++)
            {
                var fileManager = new SnapshotFileManager(index, i, isVertical, issueId);
                if (!System.IO.File.Exists(fileManager.CroppedPath))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Generates the snapshot.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="currentChunk">The current chunk.</param>
        private void GenerateSnapshot(ViewType viewType, Chunk currentChunk)
        {
            // Sizes are set before the generator is built; the reset gives fresh positioning
            // contexts for document generation to fill in.
            SetSize(viewType);
            PrepareForSnapshotting(currentChunk, viewType, true);
            // Overrides the width from SetSize; the height stays.
            _storyViewer.Width = _storyFlowDocumentGenerator.GetContentWidth();

            var vm = new StoriesChunkVM();


            // Every generated chunk starts from page 0.
            _pageNo = 0;
            _storyViewer.PageNo = 0;
            _storyViewer.Orientation = viewType;

            if (currentChunk.Size == StorySize.Big)
            {
                SetBigStory(currentChunk.First(), viewType);
                var bigStory = currentChunk.First();
                var bigStoryFlowDocument = _storyFlowDocumentGenerator.GetBigStoryFlowDocument(bigStory, _bigPosContext);
                vm.Initialize(bigStory, bigStoryFlowDocument);
            }
            else
            {
                SetSmallStories(currentChunk, viewType);
                // The small stories document also receives the big positioning context.
                var storiesFlowDocument =
                    _storyFlowDocumentGenerator.GetSmallStoriesFlowDocument(currentChunk, _bigPosContext,
                                                                            _smallPosContext);
                vm.Initialize(currentChunk, storiesFlowDocument);
            }

            _storyViewer.Document = vm.FlowDocument;
            // The readiness id uses the big story or, for a small chunk, the first small story.
            var story = vm.BigStory ?? vm.SmallStories.First();

            #region Timeout handling
            var id = new ArticleSnapshotId(viewType, story.IssueId, story.Index, _pageNo);
            ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents.FireContentFinishedLoading(id);
            #endregion
        }

        /// <summary>
        /// Sets the big story.
        /// </summary>
        /// <param name="bigStory">The big story.</param>
        /// <param name="currentOrientation">The current orientation.</param>
        private void SetBigStory(NdStory bigStory, ViewType currentOrientation)
        {
            var id = new ArticleSnapshotId(currentOrientation, bigStory.IssueId, bigStory.Index, _pageNo);
            // A big story is marked as having an image only when it references one; small stories
            // are always marked without an image.
            bool imagePresent = bigStory.ImageReferenceCollection.Count > 0;
            ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents.SetImagePresent(id, imagePresent);
            _storyViewer.BigStory = bigStory;
        }

        /// <summary>
        /// Sets the small stories.
        /// </summary>
        /// <param name="smallStoriesChunk">The small stories chunk.</param>
        /// <param name="currentOrientation">The current orientation.</param>
        private void SetSmallStories(Chunk smallStoriesChunk, ViewType currentOrientation)
        {
            var id = new ArticleSnapshotId(currentOrientation, smallStoriesChunk.IssueId, smallStoriesChunk.Index, _pageNo);
            ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents.SetImagePresent(id, false);
            _storyViewer.SmallStories = smallStoriesChunk;
        }
        #endregion
        #endregion

        /// <summary>
        /// Loads the image in thread.
        /// </summary>
        /// <param name="msg">The message.</param>
        private void LoadImageInThread(LoadImageInArticleThreadMsg msg)
        {
            // Image actions run on the article thread, which owns the viewer's elements.
            WorkQueue.DoWork(new ThreadActions(DoActionType.InsertImage, msg.Action));
        }

        /// <summary>
        /// Called when [issue viewing helper changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void OnIssueViewingHelperChanged(object sender, EventArgs e)
        {
            // Each call adds another handler, so it should run once per helper, and
            // IssueViewingHelper must already be set.
            ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents.ReadyToTakeSnapshot +=
                OnReadyToTakeSnapshot;
        }

        /// <summary>
        /// The current orientation
        /// </summary>
        private ViewType _currentOrientation;
    }
}
