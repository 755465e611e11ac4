// Stand-in for the Microsoft.SceReader framework: renders an element to the custom splash image in the base folder.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Microsoft.SceReader.Helpers
{
    public static class ImageHelper
    {
        private const string SplashFileName = "CustomSplash.png";

        public static void GenerateCustomSplashImage(FrameworkElement source, string basePath)
        {
            source.UpdateLayout();
            int width = (int)ScreenDPIResolver.DevIndPixToPix(source.ActualWidth);
            int height = (int)ScreenDPIResolver.DevIndPixToPix(source.ActualHeight);
            if (width == 0 || height == 0)
            {
                return;
            }
            int dpi = ScreenDPIResolver.GetDpi();
            var bitmap = new RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(source);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(Path.Combine(basePath, SplashFileName)))
            {
                encoder.Save(stream);
            }
        }
    }
}
