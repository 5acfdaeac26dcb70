namespace SylaLia.Plugin.AudioManager
{
    /// <summary>
    /// Recording states reported by a recording item through its StateChanged event.
    /// </summary>
    public enum AudioRecordingState
    {
        Prepared,
        Recording,
        Recorded,
        Error,
    }
}
