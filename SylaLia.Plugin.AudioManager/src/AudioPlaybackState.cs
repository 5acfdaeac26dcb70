/*
 * The states an IAudioPlaybackItem reports through its State property.
 */
namespace SylaLia.Plugin.AudioManager
{
    public enum AudioPlaybackState
    {
        Stopped,
        Playing,
        Paused,
        Error,
    }
}
