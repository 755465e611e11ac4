/*
 * Holds one shared set of font sizes, each a base size multiplied by the scale for the current
 * font-size preference and converted to device-independent pixels. The constructor subscribes to
 * SetFontSizeMsg and computes all sizes once. Each message stores the new preference, recomputes
 * every size, then re-navigates to the current story or section.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;

namespace Wpf.Reading.Resources
{
    public class FontSize
    {
        /// <summary>
        /// This array is indexed by the integer value of the FontSizes preference, so each enum
        /// value needs a matching entry.
        /// </summary>
        private static readonly double[] FontScales = FontSizeSettings.GetFontScales();
        public static readonly FontSize Instance = new FontSize();

        public double Size10 { get; private set; }
        public double Size10_67 { get; private set; }
        public double Size12 { get; private set; }
        public double Size13_33 { get; private set; }
        public double Size16 { get; private set; }
        public double Size17 { get; private set; }
        public double Size18 { get; private set; }
        public double Size18_67 { get; private set; }
        public double Size21 { get; private set; }
        public double Size24 { get; private set; }
        public double Size26_67 { get; private set; }

        private FontSize()
        {
            Messenger.Default.Register<SetFontSizeMsg>(this, msg => SetFontSize(msg.FontSize));
            UpdateFonts();
        }

        private void UpdateFonts()
        {
            Size10 = GetFontSize(10);
            Size10_67 = GetFontSize(10.67);
            Size12 = GetFontSize(12);
            Size13_33 = GetFontSize(13.33);
            Size16 = GetFontSize(16);
            Size17 = GetFontSize(17);
            Size18 = GetFontSize(18);
            Size18_67 = GetFontSize(18.67);
            Size21 = GetFontSize(21);
            Size24 = GetFontSize(24);
            Size26_67 = GetFontSize(26.67);
        }

        private static double GetFontSize(double medium)
        {
            // For example, with a scale of 1.25 a medium size of 16 becomes 20 pixels before the
            // DPI conversion.
            return ScreenDPIResolver.PixToDevIndPix(medium * FontScales[(int)Preferences.Instance.FontSize]);
        }

        public void SetFontSize(FontSizes size)
        {
            Preferences.Instance.SetFontSize(size);
            UpdateFonts();
            // The properties raise no change notification, so re-navigating is what makes the
            // visible view use the new sizes.
            if (Wpf.ViewModels.VMLocator.Instance.DataFeedVM.ArticleViewVisibility == System.Windows.Visibility.Visible)
            {
                ServiceProvider.ViewManager.ReNavigateToCurrentStory();
            }
            else
            {
                ServiceProvider.ViewManager.ReNavigateToSection();
            }
        }
    }
}
