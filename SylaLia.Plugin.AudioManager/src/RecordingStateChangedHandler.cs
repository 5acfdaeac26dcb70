/*
 * Handler signature for IAudioRecordingItem.StateChanged, raised when recorder state changes.
 */
namespace SylaLia.Plugin.AudioManager
{
    public delegate void RecordingStateChangedHandler(object sender, RecorderStateChangedEventArgs e);
}
