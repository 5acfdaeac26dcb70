/*
 * Voice attachment creator that builds an AudioRecorder named after the submit unit's prefix and
 * exposes its recordings as the result stream. Activate and PerformCleanup each stop a recording
 * still in progress by toggling the recorder.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Services.Media;
using SylaLia.V2.ViewModels.Questions;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Attachments
{
    public class VoiceAttachmentCreator : ReactiveObject, IAttachmentCreator
    {
        public VoiceAttachmentCreator(ISubmitUnitInfo submitUnit,
            Func<string, AudioRecorder> recordItemVmFactory)
        {
            // Example: prefix "Q1" gives the name "recordQ1".
            AudioRecorder = recordItemVmFactory.Invoke("record" + submitUnit.FilePrefix);
            ResultObservable = AudioRecorder.RecordedObservable;
        }

        public AudioRecorder AudioRecorder { get; }

        public IDisposable Activate()
        {
            // Disposing the returned handle stops an active recording without waiting for it.
            return Disposable.Create(() =>
            {
                if (!AudioRecorder.IsRecording) return;
                AudioRecorder.ToggleRecordingCommand.ExecuteSafe();
            });
        }

        public IObservable<StoredFileInfoStream> ResultObservable { get; }

        public async Task PerformCleanup()
        {
            if (AudioRecorder.IsRecording)
            {
                // Awaits the stop and then pauses 500 ms before the cleanup counts as done.
                await AudioRecorder.ToggleRecordingCommand.Execute();
                await Task.Delay(TimeSpan.FromMilliseconds(500));
            }
        }

        public void Dispose()
        {
            AudioRecorder?.Dispose();
        }
    }
}
