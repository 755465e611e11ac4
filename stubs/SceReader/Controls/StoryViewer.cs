// Stand-in for the Microsoft.SceReader framework: the story viewer, which shows one page of a chunk's flow document and saves it as an image.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.SnapshotReadiness;

namespace Microsoft.SceReader.Controls
{
    /// <summary>
    /// A page is as wide and as high as the viewer; the document's column width divides it into columns. The page
    /// shown is the one PageNo names, drawn on white.
    /// </summary>
    public class StoryViewer : FrameworkElement
    {
        private readonly ContainerVisual _page = new ContainerVisual();
        private FlowDocument _document;

        public StoryViewer()
        {
            AddVisualChild(_page);
        }

        public string IssueId { get; set; }

        public int PageNo { get; set; }

        public ViewType Orientation { get; set; }

        public NdStory BigStory { get; set; }

        public Chunk SmallStories { get; set; }

        public FlowDocument Document
        {
            get { return _document; }
            set
            {
                _document = value;
                ShowPage();
            }
        }

        /// <summary>
        /// True while a big story or small stories are set.
        /// </summary>
        public bool IsActive
        {
            get { return BigStory != null || SmallStories != null; }
        }

        /// <summary>
        /// The page shown, named by the big story or the first small story.
        /// </summary>
        public ArticleSnapshotId SnapshotId
        {
            get { return new ArticleSnapshotId(Orientation, IssueId, (BigStory ?? SmallStories.First()).Index, PageNo); }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Turns to the page that PageNo names; the caller sets PageNo first.
        /// </summary>
        public void NextPage()
        {
            ShowPage();
        }

        public void ClearAll()
        {
            BigStory = null;
            SmallStories = null;
            PageNo = 0;
            Document = null;
        }

        /// <summary>
        /// Saves the laid-out viewer, a whole page of numberOfColumnsPerPage columns, as PNG.
        /// </summary>
        public void SaveImageOfControl(string fileName, int numberOfColumnsPerPage)
        {
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(ActualWidth), (int)Math.Ceiling(ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _page;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
        }

        private void ShowPage()
        {
            _page.Children.Clear();
            if (_document == null)
            {
                return;
            }
            var paginator = ((IDocumentPaginatorSource)_document).DocumentPaginator;
            paginator.PageSize = new Size(Width, Height);
            _page.Children.Add(paginator.GetPage(PageNo).Visual);
        }
    }
}
