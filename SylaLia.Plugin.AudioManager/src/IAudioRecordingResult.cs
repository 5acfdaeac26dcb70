using System.IO;

namespace SylaLia.Plugin.AudioManager
{
    /// <summary>
    /// Recording result
    /// </summary>
    public interface IAudioRecordingResult
    {
        /// <summary>
        /// Path to recording
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Mime-Type of file
        /// </summary>
        string MimeType { get; }

        /// <summary>
        /// Extension of file
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// Recording result stream
        /// </summary>
        Stream Stream { get; }
    }
}
