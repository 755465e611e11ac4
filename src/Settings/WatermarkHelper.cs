/*
 * Multi-value converter for watermark visibility: values[0] is read as an editable flag and
 * values[1] as a focus flag, and the watermark collapses when the field has focus or is not
 * editable.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Wpf.Settings
{
    class WatermarkHelper : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If either value is not a bool, the watermark stays Visible.
            if (values[0] is bool && values[1] is bool)
            {
                var notEditable = ! (bool) values[0];
                var hasFocus = (bool) values[1];
                if (hasFocus || notEditable)
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
