/*
 * Wraps System.IO file checks, writes, deletes and moves for the file cache. Empty paths, empty
 * input and missing files return false instead of throwing. Each write, delete and move reports
 * success by checking on disk afterwards whether the target exists.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SylaLia.V2.Services.FileCache
{
    public class LocalFileService : ILocalFileService
    {
        public bool Exists(ILocalFileInfo file)
        {
            if (file.IsDefault() || string.IsNullOrEmpty(file.LocalPath))
                return false;

            return Exists(file.LocalPath);
        }

        public bool Exists(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            return File.Exists(path);
        }

        /// <summary>
        /// An empty byte array returns false without creating a file. When a write is cancelled,
        /// the partial file is deleted.
        /// </summary>
        public async Task<bool> OpenWrite(string path, byte[] fileBytes, CancellationToken ct = default)
        {
            if (string.IsNullOrEmpty(path) || fileBytes.IsNullOrEmpty())
                return false;


            try
            {
                await File.WriteAllBytesAsync(path, fileBytes, ct);
            }
            catch (OperationCanceledException)
            {
                File.Delete(path);
                return false;
            }

            return Exists(path);
        }

        /// <summary>
        /// FileMode.Create truncates any existing file at path. On cancellation, the partial file
        /// is deleted, so the final check returns false. Other I/O exceptions reach the caller.
        /// </summary>
        public async Task<bool> OpenWrite(string path, Stream contentStream, CancellationToken ct = default)
        {
            if (string.IsNullOrEmpty(path) || contentStream.IsDefault() || !contentStream.CanRead)
                return false;

            try
            {
                await using (FileStream cachefile = File.Open(path, FileMode.Create))
                    await contentStream.CopyToAsync(cachefile,ct);
            }
            catch(OperationCanceledException)
            {
                File.Delete(path);
            }
            
            return Exists(path);
        }

        /// <summary>
        /// Returns false both when the file was not there to begin with and when it still exists
        /// after deletion.
        /// </summary>
        public bool Delete(ILocalFileInfo file)
        {
            if (!Exists(file))
                return false;

            File.Delete(file.LocalPath);
            return !Exists(file);
        }

        public bool Move(string filePath, string newPath)
        {
            if (!Exists(filePath) || string.IsNullOrEmpty(newPath))
                return false;

            // File.Move throws IOException when newPath already exists. This call does not
            // overwrite.
            File.Move(filePath, newPath);
            return (!Exists(filePath) && Exists(newPath));
        }
    }
}
