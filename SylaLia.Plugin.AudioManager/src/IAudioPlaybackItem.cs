using System;

namespace SylaLia.Plugin.AudioManager
{
    /// <summary>
    /// Represents Recording or remote audio that can be played
    /// <see cref="IDisposable"/>
    /// </summary>
    public interface IAudioPlaybackItem : IDisposable
    {
        /// <summary>
        /// Start/Resume status
        /// </summary>
        internal void Play();

        /// <summary>
        /// Pause playing item if it was playing bofore
        /// </summary>
        internal void Pause();

        /// <summary>
        /// Stop playing
        /// </summary>
        internal void Stop();

        /// <summary>
        /// Duration of playing item
        /// </summary>
        TimeSpan Duration { get; }

        /// <summary>
        /// Playback state
        /// </summary>
        AudioPlaybackState State { get; }

        /// <summary>
        /// Playback state changed event handler
        /// </summary>
        event PlayerStateChangedHandler StateChanged;

        /// <summary>
        /// Position changed event handler
        /// </summary>
        event PositionChangedEventHandler PositionChanged;
    }
}
