/*
 * Wraps an audio manager so UI code can start, stop and cancel one recording at a time and receive
 * the finished file. Toggling starts a session built by StartRecord, which subscribes to the
 * recording's time and state events and returns one disposable that cancels the recording, resets
 * the reactive properties and drops those subscriptions. When the recording reports Stopped, its
 * result is published on RecordedObservable and the session is disposed. Cancel and Dispose tear
 * down the current session the same way.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.Plugin.AudioManager;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.Services.Media
{
    public class AudioRecorder : ReactiveObject, IDisposable
    {
        private readonly CompositeDisposable disposable;
        private readonly IAudioManager audioManager;

        /// <summary>
        /// Holds the disposable returned by StartRecord for the active session; disposing it calls
        /// CancelRecording, clears TimeElapsed and IsRecording, and unsubscribes the event
        /// handlers.
        /// </summary>
        private IDisposable sessionLifetime;
        /// <summary>
        /// Guard flag for ToggleRecordingCommand: 1 while a toggle runs, 0 otherwise, changed only
        /// through Interlocked.Exchange.
        /// </summary>
        private int isRecordCommandExecuting = 0;

        [Reactive]
        public bool IsRecording { get; set; }

        [Reactive]
        public TimeSpan TimeElapsed { get; private set; }

        private string FolderPath { get; }

        private string FileName { get; }

        private ISubject<StoredFileInfoStream> RecordedSubject { get; } = new Subject<StoredFileInfoStream>();

        public ReactiveCommand<Unit, Unit> ToggleRecordingCommand { get; }

        public ReactiveCommand<Unit, Unit> CancelCommand { get; }

        public IObservable<StoredFileInfoStream> RecordedObservable => RecordedSubject.AsObservable();

        private ILogger Logger { get; }

        public AudioRecorder(string fileNameWithoutExtension, IAudioManager audioManager)
        {
            this.audioManager = audioManager;

            Logger = this.Logger<AudioRecorder>();

            FolderPath = Constants.Paths.RecordsFolder;
            FileName = fileNameWithoutExtension;

            disposable = new CompositeDisposable();

            ToggleRecordingCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var executingValue = 0;

                // Exchange sets the flag and returns its old value, so a toggle that arrives while
                // another is running sees 1 and returns without touching the recorder.
                if (Interlocked.Exchange(ref isRecordCommandExecuting, 1) == 1)
                {
                    // pseudo mutex
                    return;
                }

                Logger.Debug("{Command} started", nameof(ToggleRecordingCommand));

                try
                {
                    if (!IsRecording)
                    {
                        // Any earlier session is disposed first so its subscriptions stop updating
                        // the properties alongside the new one.
                        sessionLifetime?.Dispose();
                        sessionLifetime = await StartRecord();
                    }
                    else
                    {
                        // Stopping leaves the session alone here; the Stopped state event handled
                        // in StartRecord publishes the result and then disposes the session.
                        audioManager.StopRecording();
                    }

                    // The flag stays set during this 250 ms delay after the start or stop call, so
                    // repeated taps within that window are ignored.
                    await System.Threading.Tasks.Task.Delay(250);

                    return;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                finally
                {
                    // Resets the flag to 0 whether the toggle finished or threw; if it stayed at
                    // 1, every later toggle would return early.
                    Interlocked.Exchange(ref isRecordCommandExecuting, executingValue);

                    Logger.Debug("{Command} finished", nameof(ToggleRecordingCommand));
                }
            }, null, RxApp.TaskpoolScheduler).DisposeWith(disposable);

            // Disposes the session, which cancels the recording and resets state; nothing is
            // published on RecordedObservable.
            CancelCommand = ReactiveCommand.Create(() =>
            {
                sessionLifetime?.Dispose();
                return;
            });
        }

        private async System.Threading.Tasks.Task<IDisposable> StartRecord()
        {
            var sessionDisposable = new CompositeDisposable();

            var record = await audioManager.CreateRecording(FolderPath, FileName + "_{0}");

            sessionDisposable.Add(Disposable.Create(() =>
            {
                audioManager.CancelRecording();
            }));

            sessionDisposable.Add(Disposable.Create(() =>
            {
                TimeElapsed = TimeSpan.Zero;
                IsRecording = false;
            }));

            // Tick times are moved onto the main thread scheduler before being assigned to
            // TimeElapsed.
            Observable.FromEventPattern<RecordingTimeChangedHandler, RecordingTimeChangedEventArgs>(h => record.TimeTick += h, h => record.TimeTick -= h)
                .Select(a => a.EventArgs.Time)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x => TimeElapsed = x)
                .DisposeWith(sessionDisposable);

            Observable.FromEventPattern<RecordingStateChangedHandler, RecorderStateChangedEventArgs>(h => record.StateChanged += h, h => record.StateChanged -= h)
                .Do(x => Logger.Debug("{FileName}: {State}", FileName, x.EventArgs.State))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    switch (x.EventArgs.State)
                    {
                        case AudioRecordingState.Stopped:
                            // Only an AudioRecordingItem sender gives access to Result; any other
                            // sender returns early and IsRecording is left unchanged.
                            if (!(x.Sender is AudioRecordingItem audioWrapper))
                            {
                                return;
                            }

                            var result = audioWrapper.Result;
                            var info = new StoredFileInfoStream
                            {
                                OriginalFilename = Path.GetFileName(result.Path) ?? "",
                                OriginalExtension = result.Extension,
                                ContentType = result.MimeType,
                                Stream = () => result.Stream
                            };
                            RecordedSubject.OnNext(info);
                            // Disposing the session here calls CancelRecording and resets
                            // TimeElapsed and IsRecording; the handler then still runs the
                            // assignment below.
                            sessionLifetime?.Dispose();
                            break;

                        case AudioRecordingState.Recording:
                            break;

                        // Any state other than Stopped or Recording zeroes the elapsed time.
                        default:
                            TimeElapsed = TimeSpan.Zero;
                            break;
                    }

                    // For example, Recording gives true, while Stopped or any other state gives
                    // false.
                    IsRecording = x.EventArgs.State == AudioRecordingState.Recording;
                })
                .DisposeWith(sessionDisposable);

            // The subscriptions above are attached before recording starts, so its first tick and
            // state events reach them.
            audioManager.StartRecording(record);

            return sessionDisposable;
        }

        /// <summary>
        /// Disposes the active session first, then the composite that holds the toggle command.
        /// </summary>
        public void Dispose()
        {
            Logger.Debug("{Tag} --> {FileName}: Dispose has stared", nameof(AudioRecorder), FileName);

            sessionLifetime?.Dispose();
            disposable?.Dispose();

            Logger.Debug("{Tag} --> {FileName}: Dispose has finished", nameof(AudioRecorder), FileName);
        }
    }
}
