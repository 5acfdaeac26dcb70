/*
 * Uploads a picked or on-disk file through the injected file service and reduces the outcome to a
 * FileUploadStatus plus upload details. The two picker entry points show the platform picker on
 * the main thread, then pass the FileResult to a private overload that opens its stream and sends
 * it. The file-path entry point reads the whole file into memory and sends it through the public
 * StoredFileInfoStream overload. Every upload goes through apiHandlerService.TryRequestAsync. A
 * failed request, an empty response or a first item with an empty Id counts as Error, while
 * missing input maps to Canceled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models;
using SylaLia.V2.Services.DialogService;
using Refit;
using Xamarin.Essentials;
using ContentType = System.Net.Mime.ContentType;

namespace SylaLia.V2.Services.FileUpload
{
    public class FileUploadService : IFileUploadService
    {
        private readonly IFileService fileService;
        private readonly IApiHandlerService apiHandlerService;
        private readonly IDialogService dialogService;


        /// <summary>
        /// Built fresh on each access; gives the iOS type identifier and the Android MIME type for
        /// Word .docx files, and has no entry for other platforms.
        /// </summary>
        private static FilePickerFileType DocxType
        {
            get
            {
                var docx = new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    {DevicePlatform.iOS, new[] {"org.openxmlformats.wordprocessingml.document"}},
                    {DevicePlatform.Android, new[] {"application/vnd.openxmlformats-officedocument.wordprocessingml.document"}}
                };
                return new FilePickerFileType(docx);
            }
        }

        /// <summary>
        /// Merges the accepted types into one list keyed by the running platform;
        /// FilePickerFileType.Value yields each type's entries for the current platform, so on
        /// Android the PDF, JPEG, PNG and docx MIME types end up in one list. Null or empty input
        /// gives an empty list.
        /// </summary>
        private static FilePickerFileType JoinFileTypes(params FilePickerFileType[] types)
        {
            var final = new List<string>();
            if (types?.Length > 0)
            {
                final.AddRange(types.SelectMany(a => a.Value));
            }

            return new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
                {{DeviceInfo.Platform, final}});
        }

        public FileUploadService(IFileService fileService, IApiHandlerService apiHandlerService, IDialogService dialogService)
        {
            this.fileService = fileService;
            this.apiHandlerService = apiHandlerService;
            this.dialogService = dialogService;
        }

        public async Task<(FileUploadStatus status, Guid id, string fileName)> UploadFromMediaPicker(CancellationToken cancellationToken = default)
        {
            try
            {
                FileResult file = null;

                // The picker UI is shown from the main thread; the lambda stores its result in the
                // captured local, which is read only after the awaited call completes.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    file = await MediaPicker.PickPhotoAsync();
                });

                // A null file, as when nothing was picked, comes back from the overload as
                // Canceled.
                return await UploadFile(file, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return (FileUploadStatus.Canceled, default, default);
            }
            catch
            {
                return (FileUploadStatus.Error, default, default);
            }
        }

        /// <summary>
        /// Same flow as UploadFromMediaPicker but with the document picker; the third tuple item
        /// carries the picked file's name as passed on from FileResult.FileName.
        /// </summary>
        public async Task<(FileUploadStatus Status, Guid TempId, string ImagePath)> UploadFromFilePicker(CancellationToken cancellationToken = default)
        {
            try
            {
                FileResult file = null;

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Restricts the picker to PDF, JPEG, PNG and .docx files.
                    file = await FilePicker.PickAsync(new PickOptions
                    {
                        FileTypes = JoinFileTypes(FilePickerFileType.Pdf, FilePickerFileType.Jpeg, FilePickerFileType.Png, DocxType)
                    });
                });

                return await UploadFile(file, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return (FileUploadStatus.Canceled, default, default);
            }
            catch
            {
                return (FileUploadStatus.Error, default, default);
            }
        }

        public async Task<(FileUploadStatus Status, ExtendedFileInfo FileInfo)> UploadFromFilePath(string filePath, ContentType type, CancellationToken cancellationToken = default)
        {
            // A blank or nonexistent path is reported as Canceled, not Error.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return (FileUploadStatus.Canceled, null);
            }

            var name = Path.GetFileName(filePath);
            var ext = Path.GetExtension(filePath);
            // The file stream and its in-memory copy stay open until the method returns, after the
            // upload has finished.
            using var stream = File.OpenRead(filePath);
            using var ms = new MemoryStream();
            try
            {
                // Only cancellation is caught here; an I/O error while opening or copying the file
                // propagates to the caller.
                await stream.CopyToAsync(ms, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return (FileUploadStatus.Canceled, null);
            }

            // The whole file is held as a byte array; ContentType is the text form of the given
            // type, for example "application/pdf".
            var fileData = new StoredFileInfoData
            {
                OriginalFilename = name,
                OriginalExtension = ext,
                ContentType = type.ToString(),
                Bytes = ms.ToArray()
            };

            // Hands the data to the public UploadFile overload, which returns the server's
            // ExtendedFileInfo instead of just an Id.
            return await UploadFile((StoredFileInfoStream)fileData, cancellationToken);
        }

        public async Task<(FileUploadStatus Status, ExtendedFileInfo FileInfo)> UploadFile(StoredFileInfoStream fileInfoData, CancellationToken cancellationToken = default)
        {
            try
            {
                // A default input is treated as Canceled rather than Error.
                if (fileInfoData.IsDefault())
                {
                    return (FileUploadStatus.Canceled, null);
                }

                // The lambda receives a cancellation token from TryRequestAsync and forwards it to
                // Upload; the returned result reports success and carries the response items.
                var result = await apiHandlerService.TryRequestAsync(
                    async _ =>
                    {
                        // A stream is taken from the data and rewound so the upload starts at its
                        // first byte; it and its buffering wrapper are disposed when the lambda
                        // returns.
                        await using var stream = fileInfoData.Stream();
                        stream.Seek(0, SeekOrigin.Begin);
                        await using var fileStream = new BufferedStream(stream);
                        return await fileService.Upload(new StreamPart(fileStream, fileInfoData.OriginalFilename, fileInfoData.ContentType), _);
                    });

                if (!result.IsSuccessful)
                {
                    result.LogErrors();
                    return (FileUploadStatus.Error, null);
                }

                // Only the first returned item is used; a missing item or one whose Id is the
                // default Guid means there is no usable record, so the result is Error.
                var fileInfo = result.Result.FirstSafe();
                if (fileInfo.IsDefault() || fileInfo.Id.IsDefaultStruct())
                {
                    return (FileUploadStatus.Error, null);
                }

                return (FileUploadStatus.Done, fileInfo);
            }
            catch (OperationCanceledException)
            {
                return (FileUploadStatus.Canceled, null);
            }
            catch (Exception)
            {
                return (FileUploadStatus.Error, null);
            }
        }

        private async Task<(FileUploadStatus status, Guid id, string fileName)> UploadFile(FileResult file, CancellationToken cancellationToken = default)
        {
            // No picked file means Canceled.
            if (file == null)
            {
                return (FileUploadStatus.Canceled, default, default);
            }

            using var stream = await file.OpenReadAsync();
            return await UploadFile(stream, file.FileName, file.ContentType, cancellationToken);
        }

        private async Task<(FileUploadStatus status, Guid id, string fileName)> UploadFile(Stream fileStream, string fileName, string contentType, CancellationToken cancellationToken = default)
        {
            // A null stream or a blank name or content type returns Canceled; this overload
            // reports the server Id plus the local file name rather than the full file info.
            if (fileStream == null || string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(contentType))
            {
                return (FileUploadStatus.Canceled, default, default);
            }

            // Unlike the public overload, the stream is sent as given, without rewinding or
            // buffering, and its disposal is left to the caller.
            var result = await apiHandlerService.TryRequestAsync(async _ => { return await fileService.Upload(new StreamPart(fileStream, fileName, contentType), _); });
            if (!result.IsSuccessful)
            {
                result.LogErrors();
                return (FileUploadStatus.Error, default, default);
            }

            var fileInfo = result.Result.FirstSafe();
            if (fileInfo.IsDefault() || fileInfo.Id.IsDefaultStruct())
            {
                return (FileUploadStatus.Error, default, default);
            }

            return (FileUploadStatus.Done, fileInfo.Id, fileName);
        }

        private async Task<FileResult> GetFileResult()
        {
            FileResult file = null;

            var actions = new List<KeyValuePair<string, Action>>
            {
                new KeyValuePair<string, Action>(Localize.PickFromFiles, async () =>
                {
                })
            };

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                actions.Add(new KeyValuePair<string, Action>(Localize.PickFromGallery, async () =>
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        file = await MediaPicker.PickPhotoAsync();
                    });
                }));
            }

            await dialogService.DisplayActionSheet(Localize.Chose, Localize.Cancel, default, actions.ToArray());

            return file;
        }
    }
}
