/*
 * Handler signature for IAudioPlaybackItem.PositionChanged, raised as playback position moves.
 */
using Xamarin.Forms;

namespace SylaLia.Plugin.AudioManager
{
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
}
