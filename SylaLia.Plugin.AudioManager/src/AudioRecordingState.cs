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
        // The app (SylaLia.V2 AudioRecorder) names the finished state Stopped: the same state as Recorded.
        Stopped = Recorded,
    }
}
