using System.IO;
using System.Threading.Tasks;

namespace SylaLia.V2.Services.Media
{
    /// <summary>
    /// Image operations that return encoded bytes ready to store or upload.
    /// </summary>
    public interface IImageHelper
    {
        /// <param name="maxSize">maximum possible length for width or height</param>
        /// <param name="quality">From 0.0 to 1.0, 1.0 is best</param>
        Task<byte[]> CropToSquareAndResize(Stream imageStream, int maxSize, double quality = 0.6f);

        /// <param name="maxSize">maximum possible length for width or height</param>
        /// <param name="quality">From 0.0 to 1.0, 1.0 is best</param>
        Task<byte[]> CompressToJpgAndResize(Stream imageStream, int maxSize, double quality = 0.9f);

        /// <summary>
        /// Reads the ratio from a file path without loading the image into a stream.
        /// </summary>
        double GetAspectRatio(string filePath);
    }
}
