/*
 * Maps a bool to Visibility for binding, where true makes the element visible and false collapses
 * it; a target type other than Visibility gets UnsetValue.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;


namespace CloudFileServer.Lib
{
    class FilesSnapshotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                return DependencyProperty.UnsetValue;
            }
            // A null or non-bool value makes this unboxing cast throw.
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
