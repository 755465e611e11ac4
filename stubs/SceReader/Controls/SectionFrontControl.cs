// Stand-in for the Microsoft.SceReader framework: a section's front for the section view, drawn plainly: the section title and its stories' titles in a grid, with the lead story's picture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Helpers;
using Microsoft.SceReader.Messages;
using Microsoft.SceReader.SnapshotReadiness;

namespace Microsoft.SceReader.Controls
{
    /// <summary>
    /// After SetSection, the next completed layout pass tells the issue's IndexViewReadinessEvents that the control
    /// can be saved; when pictures are requested and the lead (first) story has one, only once the picture, or word that
    /// none came, is in. CalculateStoriesPosition hands the stories' cells to the issue's StoryPositionResolver.
    /// </summary>
    public class SectionFrontControl : FrameworkElement
    {
        private const double HeaderHeight = 60;
        private const double CellPadding = 10;
        private const double PreferredCellWidth = 300;

        public bool IsVertical { get; set; }

        public bool IsVertical_ { get; set; }

        /// <summary>
        /// A Wpf.UI.ImageRequestBehaviour: whether pictures are requested, Off (0) or Enqueue.
        /// </summary>
        public object ImageRequestBehaviour { get; set; }

        /// <summary>
        /// The control set up last; a picture that comes for an earlier one, since dropped, starts no snapshot.
        /// </summary>
        private static SectionFrontControl _current;

        private ImageSource _leadPicture;
        private bool _waitingForPicture;
        private bool _laidOut;

        public ViewType ViewType
        {
            get { return IsVertical ? ViewType.Landscape : ViewType.Portrait; }
        }

        public IndexSnapshotId IndexSnapshotId
        {
            get { return new IndexSnapshotId(ViewType, Section.Index, Section.IssueId); }
        }

        public Section Section { get; private set; }

        public void SetSection(Section section)
        {
            Section = section;
            LayoutUpdated += OnLayoutUpdated;
            _current = this;
            NdStory lead;
            lock (section.Stories)
            {
                lead = section.Stories.FirstOrDefault();
            }
            if (Convert.ToInt32(ImageRequestBehaviour) != 0 && lead != null && lead.ImageReferenceCollection.Count > 0)
            {
                _waitingForPicture = true;
                StoryPicture.Request(lead, 0, 0, action => Messenger.Default.Send(new LoadImageInIndexThreadMsg(action)), ShowLeadPicture);
            }
        }

        private void ShowLeadPicture(ImageSource picture)
        {
            _leadPicture = picture;
            _waitingForPicture = false;
            if (_laidOut && _current == this)
            {
                InvalidateVisual();
                UpdateLayout();
                ServiceProvider.ViewManager.IssueViewingHelper.IndexViewReadinessEvents.FireReadyToTakeSnapshot();
            }
        }

        /// <summary>
        /// The cells are given in snapshot coordinates, that is with the control's margin added.
        /// </summary>
        public void CalculateStoriesPosition()
        {
            var margin = new Vector(Margin.Left, Margin.Top);
            ServiceProvider.ViewManager.IssueViewingHelper.StoryPositionResolver.SetStoryPositions(
                IndexSnapshotId, GetStoryCells().ToDictionary(cell => cell.Key.Index, cell => Rect.Offset(cell.Value, margin)));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
            if (Section == null)
            {
                return;
            }
            drawingContext.DrawText(CreateText(Section.Title, 32, RenderSize.Width - 2 * CellPadding, HeaderHeight - CellPadding),
                                    new Point(CellPadding, CellPadding));
            var border = new Pen(Brushes.LightGray, 1);
            var cells = GetStoryCells();
            if (_leadPicture != null && cells.Count > 0)
            {
                // Below the lead story's title, in the lower half of its cell, its shape kept.
                var area = cells[0].Value;
                double scale = Math.Min((area.Width - 2 * CellPadding) / _leadPicture.Width, (area.Height / 2 - CellPadding) / _leadPicture.Height);
                drawingContext.DrawImage(_leadPicture, new Rect(area.Left + CellPadding, area.Top + area.Height / 2,
                                                                _leadPicture.Width * scale, _leadPicture.Height * scale));
            }
            foreach (var cell in cells)
            {
                drawingContext.DrawRectangle(null, border, cell.Value);
                drawingContext.DrawText(CreateText(cell.Key.Title, 20, cell.Value.Width - 2 * CellPadding, cell.Value.Height - 2 * CellPadding),
                                        cell.Value.TopLeft + new Vector(CellPadding, CellPadding));
            }
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            LayoutUpdated -= OnLayoutUpdated;
            _laidOut = true;
            if (_waitingForPicture)
            {
                return;
            }
            ServiceProvider.ViewManager.IssueViewingHelper.IndexViewReadinessEvents.FireReadyToTakeSnapshot();
        }

        /// <summary>
        /// The stories in order, in rows of equal cells below the header, as many to a row as PreferredCellWidth allows.
        /// </summary>
        private List<KeyValuePair<NdStory, Rect>> GetStoryCells()
        {
            List<NdStory> stories;
            lock (Section.Stories)
            {
                stories = Section.Stories.ToList();
            }
            int columns = Math.Max(1, (int)(RenderSize.Width / PreferredCellWidth));
            int rows = Math.Max(1, (stories.Count + columns - 1) / columns);
            double width = RenderSize.Width / columns;
            double height = (RenderSize.Height - HeaderHeight) / rows;
            return stories.Select((story, i) => new KeyValuePair<NdStory, Rect>(
                                      story, new Rect(i % columns * width, HeaderHeight + i / columns * height, width, height)))
                          .ToList();
        }

        private FormattedText CreateText(string text, double size, double maxWidth, double maxHeight)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"),
                                     size, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip)
                {
                    MaxTextWidth = maxWidth,
                    MaxTextHeight = maxHeight,
                    Trimming = TextTrimming.WordEllipsis
                };
        }
    }
}
