/*
 * Handler signature for IAudioPlaybackItem.StateChanged, raised when playback state changes.
 */
namespace SylaLia.Plugin.AudioManager
{
    public delegate void PlayerStateChangedHandler(object sender, PlayerStateChangedEventArgs e);
}
