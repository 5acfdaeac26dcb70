/*
 * Contract for getting media bytes from the device by picking images or files, taking photos, or
 * using an in-app camera, each returning raw data with its FileType.
 */
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Xamarin.Essentials;

namespace SylaLia.V2.Services.Media
{
    public interface IMediaService
    {
        Task<(byte[] Data, FileType Type)> PickImage(CancellationToken ct = default);
        Task<(byte[] Data, FileType Type)> PickJpgAvatar(CancellationToken ct = default);
        Task<(byte[] Data, FileType Type)> TakeImage();

        Task<(byte[] Data, FileType Type)> GetJpgFromInAppCamera(CancellationToken ct = default);

        Task<(byte[] Data, FileType Type)> PickFile(FilePickerFileType[] types, CancellationToken ct = default);
    }
}
