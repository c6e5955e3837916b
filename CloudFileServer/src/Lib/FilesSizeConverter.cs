/*
 * Shows a byte count as whole kilobytes rounded up, for example 1500 bytes as "2 KB" and 1048576
 * as "1,024 KB"; negative sizes show nothing.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace CloudFileServer.Lib
{
    class FilesSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(string))
            {
                return DependencyProperty.UnsetValue;
            }
            // The value must be a boxed long; any other type makes the cast throw.
            if ((long)value < 0)
            {
                return null;
            }
            else
            {
                decimal size = new decimal((long)value);
                decimal kb = System.Math.Ceiling(size / new decimal(1024));
                // "#,##0" adds group separators from the current culture and prints zero as "0".
                return String.Format("{0} KB", kb.ToString("#,##0"));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
