/*
 * Maps a bound value to an image path under the content base path, as
 * BasePath/Images/Flags/<value>.png; only one-way binding works, because converting back always
 * throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Microsoft.SceReader;

namespace Wpf.ImageWall.Converters
{
    internal class IsoCodeToFlagLocationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value of "fr" gives BasePath\Images\Flags\fr.png; a null value formats as an empty
            // string and gives ".png".
            return Path.Combine(ContentDimensions.Instance.BasePath, "Images", "Flags", string.Format("{0}.png", value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("Nope.");
        }
    }
}
