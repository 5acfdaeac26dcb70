/*
 * Contract for uploading files, either chosen through a picker or given as a stored-file stream,
 * each reporting a FileUploadStatus with its result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;

namespace SylaLia.V2.Services.FileUpload
{
    public interface IFileUploadService
    {
        Task<(FileUploadStatus Status, Guid TempId, string ImagePath)> UploadFromFilePicker(CancellationToken cancellationToken = default);
        Task<(FileUploadStatus Status, ExtendedFileInfo FileInfo)> UploadFile(
            StoredFileInfoStream fileInfoData, CancellationToken cancellationToken = default);
    }
}
