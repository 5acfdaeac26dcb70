/*
 * A cached-file record: server-side file metadata together with where the file sits locally and
 * when it was cached. The two factory methods build it from an already-fetched metadata object,
 * and AspectRatio falls back to a fixed default until a real ratio is assigned.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class CachedFileInfo : ExtendedFileInfo, ILocalFileInfo
    {
        /// <summary>
        /// Reported by AspectRatio whenever no ratio has been stored.
        /// </summary>
        public const double DefaultAspectRatio = 1.3333333333333333;
        /// <summary>
        /// Zero means unset, which is the field's initial value.
        /// </summary>
        private double _aspectRatio;

        public string LocalPath { get; set; }

        public DateTime CachedAt { get; set; }

        public double AspectRatio 
        {
            get 
            {
                // An exact zero check: any assigned non-zero value, even a tiny or negative one,
                // is returned as it is.
                if (_aspectRatio == 0.0)
                    return DefaultAspectRatio;
                else 
                    return _aspectRatio;
            }
            set 
            {
                _aspectRatio = value;
            }
        }

        public static CachedFileInfo FromExtendedFileInfo(ExtendedFileInfo info, string localPath, DateTime cachedAt)
        {
            // Neither factory copies AspectRatio, so a new instance reports DefaultAspectRatio
            // until the ratio is set.
            return new CachedFileInfo
            {
                Id = info.Id,
                OriginalFilename = info.OriginalFilename,
                OwnerId = info.OwnerId,
                OriginalExtension = info.OriginalExtension,
                ContentType = info.ContentType,
                StoragePath = info.StoragePath,
                UploadUtc = info.UploadUtc,
                LocalPath = localPath,
                CachedAt = cachedAt,
                FileSize = info.FileSize
            };
        }
        
        public static CachedFileInfo FromStoredFileInfo(StoredFileInfo info, string localPath, DateTime cachedAt)
        {
            return new CachedFileInfo
            {
                Id = info.Id,
                OriginalFilename = info.OriginalFilename,
                OwnerId = info.OwnerId,
                OriginalExtension = info.OriginalExtension,
                ContentType = info.ContentType,
                StoragePath = string.Empty,
                UploadUtc = DateTime.UtcNow,
                LocalPath = localPath,
                CachedAt = cachedAt,
                FileSize = info.FileSize
            };
        }
    }
}
