/*
 * File metadata that holds the whole content in memory as Bytes, with an implicit conversion to
 * the stream-based form.
 */
using System.IO;

namespace Campus.API.V2.RestClient.DTOs
{
    public class StoredFileInfoData : StoredFileInfo
    {
        public byte[] Bytes { get; set; }

        public static implicit operator StoredFileInfoStream(StoredFileInfoData infoData)
        {
            // Copies all seven settable metadata properties. The Stream factory wraps the same
            // Bytes array in a new MemoryStream on each call, so every reader starts at position
            // 0; a null Bytes throws only when the factory is invoked.
            return new()
            {
                Id               = infoData.Id,
                Hash             = infoData.Hash,
                ContentType      = infoData.ContentType,
                FileSize         = infoData.FileSize,
                OriginalExtension = infoData.OriginalExtension,
                OriginalFilename  = infoData.OriginalFilename,
                OwnerId          = infoData.OwnerId,
                Stream           = () => new MemoryStream(infoData.Bytes)
            };
        }
    }
}
