using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// File type
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Unknown file type
        /// </summary>
        Unknown,

        /// <summary>
        /// JPG file type
        /// </summary>
        Jpg,

        /// <summary>
        /// PNG file type
        /// </summary>
        Png,

        /// <summary>
        /// PDF file type
        /// </summary>
        Pdf,

        /// <summary>
        /// MP3 file type (Audio) <br/> MP3 is a digitally compressed format of audio
        /// </summary>
        AudioMP3,

        /// <summary>
        /// M4A file type (Audio) <br/> M4A can be compressed as lossless or lossy audio
        /// </summary>
        AudioM4A,

        /// <summary>
        /// File type GIF
        /// </summary>
        Gif,

        /// <summary>
        /// A stored file that is not shown as an attachment
        /// </summary>
        StoredFile,
    }
}
