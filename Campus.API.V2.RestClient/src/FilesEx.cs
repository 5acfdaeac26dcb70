/*
 * Converts between the FileType enum and file extensions or MIME types, and tells whether a type
 * or extension is an image or audio. The mappings from FileType throw ArgumentException for
 * Unknown or any unlisted value. The mappings from strings fall back to FileType.Unknown instead.
 */
using System;
using Campus.API.V2.RestClient.DTOs;

namespace Campus.API.V2.RestClient
{
    public static class FilesEx
    {
        public static string GetExtension(this FileType type)
        {
            return type switch
            {
                FileType.Jpg => ".jpg",
                FileType.Png => ".png",
                FileType.Gif => ".gif",
                FileType.Pdf => ".pdf",
                FileType.AudioMP3 => ".mp3",
                FileType.AudioM4A => ".m4a",
                _ => throw FileTypeUnknown,
            };
        }

        public static string GetContentType(this FileType type)
        {
            // Jpg maps to image/jpg, not image/jpeg; ToFileType accepts both, so each listed type
            // still round-trips.
            return type switch
            {
                FileType.Jpg => "image/jpg",
                FileType.Png => "image/png",
                FileType.Gif => "image/gif",
                FileType.Pdf => "application/pdf",
                FileType.AudioMP3 => "audio/mpeg",
                FileType.AudioM4A => "audio/mp4",
                _ => throw FileTypeUnknown,
            };
        }

        public static FileType ToFileType( this string contentType)
        {
            // Null becomes an empty string and lower-casing makes the match case-insensitive, so
            // "Image/PNG" gives Png and null gives Unknown.
            return (contentType ?? string.Empty).ToLower() switch
            {
                "image/jpg" => FileType.Jpg,
                "image/jpeg" => FileType.Jpg,
                "image/png" => FileType.Png,
                "image/gif" => FileType.Gif,
                "application/pdf" => FileType.Pdf,
                "audio/mpeg" => FileType.AudioMP3,
                "audio/mp4" => FileType.AudioM4A,
                _ => FileType.Unknown
            };
        }

        public static FileType GetFileTypeByExtension(string ext)
        {
            // Every dot is removed, not only a leading one: ".JPEG" gives Jpg, but "tar.gz"
            // becomes "targz" and gives Unknown.
            return (ext ?? string.Empty).ToLower().Replace(".", "") switch
            {
                "jpg" => FileType.Jpg,
                "jpeg" => FileType.Jpg,
                "png" => FileType.Png,
                "gif" => FileType.Gif,
                "pdf" => FileType.Pdf,
                "mp3" => FileType.AudioMP3,
                "m4a" => FileType.AudioM4A,
                _ => FileType.Unknown
            };
        }

        public static bool IsImageType(this FileType type)
            => type == FileType.Jpg || type == FileType.Png || type == FileType.Gif;

        public static bool IsAudioType(this FileType type)
            => type == FileType.AudioMP3 || type == FileType.AudioM4A;

        public static bool IsImageExtension(this string extension)
        {
            extension = extension?.ToLower();
            // Unlike GetFileTypeByExtension, this check needs the leading dot: ".JPG" is true, but
            // "jpg" is false.
            return !string.IsNullOrEmpty(extension) 
                && (extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".gif");
        }

        public static string GetFileNameWithExtension(this StoredFileInfo fileInfo)
        {
            // Returning early for Unknown keeps GetExtension from throwing below.
            if(string.IsNullOrWhiteSpace(fileInfo?.OriginalFilename) || fileInfo.Type == FileType.Unknown)
            {
                return string.Empty;
            }

            // The stored Type decides the extension and replaces the original one:
            // "scan.final.PNG" with type Pdf gives "scan.final.pdf".
            return $"{System.IO.Path.GetFileNameWithoutExtension(fileInfo.OriginalFilename)}{fileInfo.Type.GetExtension()}";
        }

        /// <summary>
        /// A new exception is built on every read, so each throw gets its own instance.
        /// </summary>
        private static Exception FileTypeUnknown => new ArgumentException("Unknown File Type", nameof(FileType));
    }
}
