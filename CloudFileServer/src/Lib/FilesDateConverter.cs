/*
 * One-way WPF converter that shows a stored date as text, blank for null or DateTime.MinValue,
 * plus a helper that shifts a time by nine hours before it is stored.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace CloudFileServer.Lib
{
    class FilesDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(string))
            {
                return DependencyProperty.UnsetValue;
            }
            if (value == null)
            {
                return null;
            }

            // データベースの日時を画面へ返す
            DateTime dateTime = (DateTime)value;
            if (dateTime == DateTime.MinValue)
            {
                return null;
            }

            string format = parameter as string;
            if (format == null)
            {
                // "g" is the short date and time pattern of the current thread culture, not of the
                // culture argument.
                return dateTime.ToString("g");
            }
            else
            {
                // The inner call builds a composite format in which "{{" and "}}" are escaped
                // braces, so the parameter "yyyy/MM/dd" yields "{0:yyyy/MM/dd}".
                return String.Format(
                    DateTimeFormatInfo.InvariantInfo, 
                    String.Format(DateTimeFormatInfo.InvariantInfo, "{{0:{0}}}", format),
                    value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        // 画面入力された日時を、データベースへ登録する前に実行される。ここで、画面の入力時刻をDB登録用時刻に変換
        public static DateTime ToJstDateTime(DateTime utcDateTime)
        {
            // Subtracts nine hours; for example, 18:00 becomes 09:00 the same day.
            return utcDateTime.AddHours(-9);
        }
    }
}
