// Stand-in for the Microsoft.SceReader framework: screen orientation and the story column layout per view type.
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.SceReader.Messages;

namespace Microsoft.SceReader
{
    public enum ScreenOrientation
    {
        Landscape = 0,
        Horizontal = Landscape,
        Portrait = 1,
        Vertical = Portrait
    }

    public class ContentDimensions
    {
        // A page holds as many columns of about this width, each followed by the gap, as fit.
        private const double PreferredColumnWidth = 300;
        private const double ColumnGap = 30;

        public static ContentDimensions Instance { get; } = new ContentDimensions();

        public string BasePath { get; set; }

        public ScreenOrientation ScreenOrientation { get; private set; }

        public bool IsVerticalMode
        {
            get { return ScreenOrientation == ScreenOrientation.Vertical; }
        }

        public Dictionary<ViewType, int> NumberOfColumnsPerPage { get; } = new Dictionary<ViewType, int>();

        public Dictionary<ViewType, double> ColumnWidth { get; } = new Dictionary<ViewType, double>();

        public void SetContentDimensions()
        {
            ScreenOrientation = SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
            SetColumns(ViewType.Horizontal, ScreenDimensions_.Instance.HorizontalStoryViewerWidthPlusOneGap);
            SetColumns(ViewType.Vertical, ScreenDimensions_.Instance.VerticalStoryViewerWidthPlusOneGap);
        }

        private void SetColumns(ViewType viewType, double widthPlusOneGap)
        {
            int columns = Math.Max(1, (int)(widthPlusOneGap / (PreferredColumnWidth + ColumnGap)));
            NumberOfColumnsPerPage[viewType] = columns;
            ColumnWidth[viewType] = widthPlusOneGap / columns - ColumnGap;
        }
    }
}
