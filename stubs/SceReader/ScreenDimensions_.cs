// Stand-in for the Microsoft.SceReader framework: landscape and portrait content sizes from the primary screen's work area.
using System;
using System.Windows;

namespace Microsoft.SceReader
{
    public class ScreenDimensions_
    {
        public static ScreenDimensions_ Instance { get; } = new ScreenDimensions_();

        public double HorizontalWidth { get; private set; }
        public double HorizontalHeight { get; private set; }
        public double VerticalWidth { get; private set; }
        public double VerticalHeight { get; private set; }
        public double HorizontalStoryViewerWidthPlusOneGap { get; private set; }
        public double HorizontalStoryViewerHeight { get; private set; }
        public double VerticalStoryViewerWidthPlusOneGap { get; private set; }
        public double VerticalStoryViewerHeight { get; private set; }

        /// <summary>
        /// Landscape takes the longer side of the work area as its width, portrait the shorter;
        /// the story viewer fills the same area.
        /// </summary>
        public void CalculateDimensions()
        {
            var area = SystemParameters.WorkArea;
            double longSide = ScreenDPIResolver.RoundToPixels(Math.Max(area.Width, area.Height));
            double shortSide = ScreenDPIResolver.RoundToPixels(Math.Min(area.Width, area.Height));
            HorizontalWidth = HorizontalStoryViewerWidthPlusOneGap = longSide;
            HorizontalHeight = HorizontalStoryViewerHeight = shortSide;
            VerticalWidth = VerticalStoryViewerWidthPlusOneGap = shortSide;
            VerticalHeight = VerticalStoryViewerHeight = longSide;
        }
    }
}
