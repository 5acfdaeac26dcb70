/*
 * Supplies image bytes to Xamarin.Forms for an ExtendedFileInfo, either straight from the file Web
 * API or through the local file cache. The image loader calls GetStreamAsync, which reads the
 * bindable ExtendedFile and CachingEnabled properties to pick the path. With caching, the file is
 * saved to the cache first and then opened from its local path. Changing ExtendedFile raises
 * OnSourceChanged so bound images reload.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using Xamarin.Forms;
using Campus.API.V2.RestClient.Services;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Services;
using Serilog;

namespace SylaLia.V2.Views
{
    public class ExtendedFileImageSource : ImageSource, IStreamImageSource
    {
        public static readonly BindableProperty ExtendedFileProperty =
            BindableProperty.Create(nameof(ExtendedFile), typeof(ExtendedFileInfo), typeof(ExtendedFileImageSource), null, BindingMode.OneWay);

        /// <summary>
        /// Defaults to false, so a new source downloads directly from the Web API unless caching is
        /// switched on.
        /// </summary>
        public static readonly BindableProperty CachingEnabledProperty =
            BindableProperty.Create(nameof(CachingEnabled), typeof(bool), typeof(ExtendedFileImageSource), false, BindingMode.OneWay);

        public ExtendedFileInfo ExtendedFile
        {
            get => (ExtendedFileInfo)GetValue(ExtendedFileProperty);
            set => SetValue(ExtendedFileProperty, value);
        }

        public bool CachingEnabled
        {
            get => (bool)GetValue(CachingEnabledProperty);
            set => SetValue(CachingEnabledProperty, value);
        }

        /// <summary>
        /// Delegates to the IsDefault extension on the current ExtendedFile value.
        /// </summary>
        public override bool IsEmpty => ExtendedFile.IsDefault();

        private readonly IFileCacheService cacheService;

        public ExtendedFileImageSource()
        {
            cacheService = CompositionRoot.Resolve<IFileCacheService>();
        }

        public async Task<Stream> GetStreamAsync(CancellationToken userToken = default)
        {
            OnLoadingStarted();

            // Links the caller's token to the base class's CancellationTokenSource, whose token is
            // passed to both the download and the cache save.
            userToken.Register(CancellationTokenSource.Cancel);

            try
            {
                if (!CachingEnabled)
                {
                    // download from Web API because we want to bypass the caching system
                    var apiService = CompositionRoot.Resolve<IApiHandlerService>();
                    var fileService = CompositionRoot.Resolve<IFileService>();
                    var response = await apiService.TryRequestAsync(ct =>
                        fileService.Get(ExtendedFile.Id, CancellationTokenSource.Token)
                    );

                    // On failure the error is logged and null is returned instead of an exception
                    // being thrown.
                    if (response.IsSuccessful)
                    {
                        return await response.Result.Content.ReadAsStreamAsync();
                    }

                    Log.Logger.Warning("ExtendedFileImageSource: Can't load image. {Error}", response.Error.ToString());

                    return null;
                }

                // SaveAsync reports an outcome status, and the switch below maps it to a stream or
                // an exception.
                var result = await cacheService.SaveAsync(ExtendedFile, null,
                    ct: CancellationTokenSource.Token);

                switch (result)
                {
                    case FileCacheStatus.Cancelled:
                        OnLoadingCompleted(true);
                        throw new OperationCanceledException();
                    case FileCacheStatus.Done:
                    case FileCacheStatus.AlreadyExists:
                        var file = await cacheService.Get(ExtendedFile.Id);
                        // The stream is opened from the cache entry's LocalPath and handed to the
                        // caller open.
                        var stream = File.OpenRead(file.LocalPath);

                        OnLoadingCompleted(false);

                        return stream;
                    case FileCacheStatus.Error:
                        // This message is logged by the general catch below and then rethrown.
                        throw new Exception("Cannot cache image");
                }
            }
            catch (OperationCanceledException)
            {
                OnLoadingCompleted(true);
                throw;
            }
            catch (Exception ex)
            {
                Log.Logger.Warning("Image Loading: Error getting stream for {@Uri}: {Exception} ",
                    ExtendedFile, ex.ToString());

                throw;
            }

            // Reached only when SaveAsync returns a status the switch does not handle.
            return null;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == ExtendedFileProperty.PropertyName)
            {
                OnSourceChanged();
            }
            base.OnPropertyChanged(propertyName);
        }
        
        public static ExtendedFileImageSource FromExtendedFile(ExtendedFileInfo file) =>
            new ExtendedFileImageSource { ExtendedFile = file };

        /// <summary>
        /// Lets an ExtendedFileInfo be assigned wherever an ExtendedFileImageSource is expected.
        /// </summary>
        public static implicit operator ExtendedFileImageSource(ExtendedFileInfo file) => FromExtendedFile(file);
    }
}
