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
                // A PDF gets the document icon, and audio reuses the video icon; any unlisted type
                // falls back to the generic file icon.
                switch (type)
                {
                    case FileType.Pdf:
                        return CampusIcon.FileDocument;
                    case FileType.AudioMP3:
                    case FileType.AudioM4A:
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
