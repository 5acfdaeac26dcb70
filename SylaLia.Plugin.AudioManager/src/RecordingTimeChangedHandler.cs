/*
 * Handler signature for IAudioRecordingItem.TimeTick, raised as recording time advances.
 */
namespace SylaLia.Plugin.AudioManager
{
    public delegate void RecordingTimeChangedHandler(object sender, RecordingTimeChangedEventArgs e);
}
