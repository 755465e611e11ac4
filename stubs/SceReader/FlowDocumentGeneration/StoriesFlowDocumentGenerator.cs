// Stand-in for the Microsoft.SceReader framework: plain story flow documents for the article view (title, a big story's picture and text paragraphs in columns).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Helpers;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.SnapshotReadiness;
using DocumentSection = System.Windows.Documents.Section;

namespace Microsoft.SceReader.FlowDocumentGeneration
{
    /// <summary>
    /// The "StoryFlowDocumentStyleProvider" resource: the text size of the story documents.
    /// </summary>
    public class FlowDocumentStyleProvider
    {
        private const double MediumTextSize = 16;

        public FontSizes FontSize { get; set; }

        internal double TextSize
        {
            get { return MediumTextSize * FontSizeSettings.GetFontScales()[(int)FontSize]; }
        }
    }

    public class StyleProperties
    {
        /// <summary>
        /// The gap after every column, as the article view counts it.
        /// </summary>
        internal double ColumnGap
        {
            get { return 30; }
        }
    }

    public class StoriesChunkVM
    {
        public FlowDocument FlowDocument { get; private set; }

        public NdStory BigStory { get; private set; }

        public IEnumerable<NdStory> SmallStories { get; private set; }

        public void Initialize(NdStory bigStory, FlowDocument document)
        {
            BigStory = bigStory;
            FlowDocument = document;
        }

        public void Initialize(Chunk smallStories, FlowDocument document)
        {
            SmallStories = smallStories;
            FlowDocument = document;
        }
    }

    /// <summary>
    /// Documents have the orientation's column width and the gap; a page as wide as GetContentWidth and as high as
    /// the story viewer holds a page's columns. A story's columns are counted by paginating it one column to a page.
    /// A big story shows its first picture below its title, column-wide, in a frame laid out before the picture comes.
    /// </summary>
    public class StoriesFlowDocumentGenerator
    {
        private readonly StyleProperties _styleProperties;
        private readonly FlowDocumentStyleProvider _styleProvider;
        private readonly ViewType _orientation;
        private readonly Func<ArticleSnapshotId> _getSnapshotId;

        public StoriesFlowDocumentGenerator(StyleProperties styleProperties, FlowDocumentStyleProvider styleProvider, ViewType orientation,
                                            Func<ArticleSnapshotId> getSnapshotId)
        {
            _styleProperties = styleProperties;
            _styleProvider = styleProvider;
            _orientation = orientation;
            _getSnapshotId = getSnapshotId;
        }

        public double ColumnGap
        {
            get { return _styleProperties.ColumnGap; }
        }

        private double ColumnWidth
        {
            get { return ContentDimensions.Instance.ColumnWidth[_orientation]; }
        }

        private double ColumnHeight
        {
            get
            {
                return _orientation == ViewType.Vertical
                           ? ScreenDimensions_.Instance.VerticalStoryViewerHeight
                           : ScreenDimensions_.Instance.HorizontalStoryViewerHeight;
            }
        }

        /// <summary>
        /// A page's columns, each with the gap after it.
        /// </summary>
        public double GetContentWidth()
        {
            return ContentDimensions.Instance.NumberOfColumnsPerPage[_orientation] * (ColumnWidth + ColumnGap);
        }

        /// <summary>
        /// Records the story's columns in bigContext. A story with a picture keeps the snapshot being made (the viewer's
        /// current one) waiting until the picture, or word that none came, is in its document; the others are marked as
        /// not waiting for an image.
        /// </summary>
        public FlowDocument GetBigStoryFlowDocument(NdStory bigStory, BigStoriesPositioningContext bigContext)
        {
            double lastColumnAvailableSpace;
            int columns = CountColumns(CreateStoryBlock(bigStory, CreatePicture(bigStory)), out lastColumnAvailableSpace);
            bigContext.SetStory(bigStory.Index, columns, lastColumnAvailableSpace);

            var picture = CreatePicture(bigStory);
            var document = CreateDocument();
            document.Blocks.Add(CreateStoryBlock(bigStory, picture));
            var readinessEvents = ServiceProvider.ViewManager.IssueViewingHelper.ArticleViewReadinessEvents;
            var id = _getSnapshotId();
            readinessEvents.SetImagePresent(id, picture != null);
            if (picture != null)
            {
                StoryPicture.Request(bigStory, (int)picture.Width, (int)picture.Height,
                                     action => Messenger.Default.Send(new LoadImageInArticleThreadMsg(action)),
                                     source =>
                                         {
                                             picture.Source = source;
                                             picture.UpdateLayout();
                                             readinessEvents.SetImagePresent(id, false);
                                         });
            }
            return document;
        }

        /// <summary>
        /// The chunk's stories one after another, each starting a new column; records them in smallContext.
        /// </summary>
        public FlowDocument GetSmallStoriesFlowDocument(Chunk chunk, BigStoriesPositioningContext bigContext, SmallStoriesPositioningContext smallContext)
        {
            var document = CreateDocument();
            foreach (var story in chunk)
            {
                double lastColumnAvailableSpace;
                smallContext.AddStory(story.Index, CountColumns(CreateStoryBlock(story, null), out lastColumnAvailableSpace));
                var block = CreateStoryBlock(story, null);
                block.BreakColumnBefore = document.Blocks.Count > 0;
                document.Blocks.Add(block);
            }
            return document;
        }

        private int CountColumns(DocumentSection storyBlock, out double lastColumnAvailableSpace)
        {
            var document = CreateDocument();
            document.Blocks.Add(storyBlock);
            var paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            paginator.PageSize = new Size(ColumnWidth, ColumnHeight);
            paginator.ComputePageCount();
            var lastColumn = paginator.GetPage(paginator.PageCount - 1);
            lastColumnAvailableSpace = Math.Max(0, ColumnHeight - VisualTreeHelper.GetDescendantBounds(lastColumn.Visual).Bottom);
            return paginator.PageCount;
        }

        private FlowDocument CreateDocument()
        {
            return new FlowDocument
                {
                    ColumnWidth = ColumnWidth,
                    ColumnGap = ColumnGap,
                    IsColumnWidthFlexible = false,
                    PagePadding = new Thickness(0),
                    FontSize = _styleProvider.TextSize
                };
        }

        /// <summary>
        /// The frame of the story's first picture, null for a story without one.
        /// </summary>
        private Image CreatePicture(NdStory story)
        {
            var data = story.ImageReferenceCollection.Cast<ImageData>().FirstOrDefault();
            return data == null ? null : new Image { Width = ColumnWidth, Height = ColumnWidth * data.Height / data.Width, Stretch = Stretch.Uniform };
        }

        private DocumentSection CreateStoryBlock(NdStory story, Image picture)
        {
            var block = new DocumentSection();
            block.Blocks.Add(new Paragraph(new Run(story.Title)) { FontSize = 1.5 * _styleProvider.TextSize, FontWeight = FontWeights.Bold });
            if (picture != null)
            {
                block.Blocks.Add(new BlockUIContainer(picture));
            }
            foreach (var text in (story.Text ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                block.Blocks.Add(new Paragraph(new Run(text.Trim())));
            }
            return block;
        }
    }
}
