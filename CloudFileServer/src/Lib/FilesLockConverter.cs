/*
 * Turns a bool into Visibility for binding: true shows the element and false collapses it; any
 * target type other than Visibility gets UnsetValue.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace CloudFileServer.Lib
{
    class FilesLockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                return DependencyProperty.UnsetValue;
            }
            // The value must be a boxed bool; null or any other type makes the cast throw.
            if (!(bool)value)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
