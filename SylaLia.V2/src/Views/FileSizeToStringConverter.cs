using System;
using System.Globalization;
using Campus.Common.SharedHelpers.Resources;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Turns a size in bytes into "{0}Kb" below one megabyte and "{0}Mb" from it; a missing or
    /// zero size shows NoFileSize.
    /// </summary>
    public class FileSizeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int bytes) || bytes <= 0)
                return Localize.NoFileSize;

            if (bytes < 1024 * 1024)
                return string.Format(Localize.FileSizeKbFormat, Math.Max(1, bytes / 1024));

            return string.Format(Localize.FileSizeMbFormat, Math.Round(bytes / 1024d / 1024d, 1));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
