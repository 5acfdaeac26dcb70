// This machine's stand-in for the Android half of FileViewer (FileViewer.cs's Android parts and
// src/Android/PdfViewerActivity.cs): there is no screen to show the PDF on, so opening prints the file it opens, as if
// the viewer showed it and the user closed it again; the returned handle has nothing left to close.
using System;
using System.IO;
using System.Text;

namespace SylaLia.Plugin.InAppFileViewer
{
    public static partial class FileViewer
    {
        private static IDisposable PlatformOpenPdf(string filePath, string fileName)
        {
            // As on the phone, an empty or missing path is refused before any viewer starts.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                throw new ArgumentException(nameof(filePath));
            }

            var info = new FileInfo(filePath);
            var header = new byte[5];
            int read;
            using (var stream = info.OpenRead())
            {
                read = stream.Read(header, 0, header.Length);
            }

            var isPdf = read == 5 && Encoding.ASCII.GetString(header) == "%PDF-";
            Console.WriteLine($"[pdf viewer] open {info.FullName} as \"{fileName}\" ({info.Length} bytes{(isPdf ? "" : ", not a PDF")})");
            return new FileViewerDispose(null);
        }
    }
}
