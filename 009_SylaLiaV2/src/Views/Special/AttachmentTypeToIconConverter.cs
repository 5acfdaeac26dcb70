using System;
using System.Globalization;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.Plugin.IconFont;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    /// <summary>
    /// Maps an attachment FileType to an icon glyph; several file types share one icon.
    /// </summary>
    public class AttachmentTypeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is FileType type)
            {
                // Document, presentation and spreadsheet share one icon, and audio reuses the
                // video icon; any unlisted type falls back to the generic file icon.
                switch (type)
                {
                    case FileType.Document:
                        return CampusIcon.FileDocument;
                    case FileType.Presentation:
                        return CampusIcon.FileDocument;
                    case FileType.Spreadsheet:
                        return CampusIcon.FileDocument;
                    case FileType.Code:
                        return CampusIcon.Code;
                    case FileType.Video:
                        return CampusIcon.Video;
                    case FileType.Audio:
                        return CampusIcon.Video;
                    default:
                        return CampusIcon.File;
                }
            }

            // A null or non-FileType value also gets the generic file icon.
            return CampusIcon.File;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
