/*
 * View model exposing an audio player, which it sets up to play the given cached file, with the
 * supplied scope disposer added to its inherited Lifetime.
 */
using System;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Services.Media;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.Views.Obsolete
{
    public class AudioPlayerVm : FactoryVm
    {
        public AudioPlayer AudioItem { get; }

        public AudioPlayerVm(CachedFileInfo fileInfo,
                             AudioPlayer audioItem,
                             IScopeDisposer scopeDisposer)
        {
            AudioItem = audioItem;
            Lifetime.Add(scopeDisposer);

            AudioItem.FileToPlay = fileInfo;
        }
    }
}
