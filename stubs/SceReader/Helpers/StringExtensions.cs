// Stand-in for the Microsoft.SceReader framework: path and text helpers for article snapshots (cropping, XML escaping).
using System;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Microsoft.SceReader.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// The image at imagePath holds numberOfColumnsPerPage columns, each followed by a gap.
        /// The first columns of it, without the gap after the last, are saved as PNG to croppedPath.
        /// </summary>
        public static void CropImage(this string imagePath, int columns, double columnGap, int numberOfColumnsPerPage, string croppedPath)
        {
            BitmapSource image;
            using (var stream = File.OpenRead(imagePath))
            {
                image = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            double columnStep = (double)image.PixelWidth / numberOfColumnsPerPage;
            double gapPixels = columnGap * image.PixelWidth / image.Width;
            int width = Math.Min(image.PixelWidth, (int)Math.Round(columns * columnStep - gapPixels));
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new CroppedBitmap(image, new Int32Rect(0, 0, width, image.PixelHeight))));
            using (var stream = File.Create(croppedPath))
            {
                encoder.Save(stream);
            }
        }

        public static string EncodeXml(this string text)
        {
            return SecurityElement.Escape(text);
        }
    }
}
