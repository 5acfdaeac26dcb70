/*
 * Wraps one audio file for playback as a bindable view model. Setting FileToPlay loads the file
 * through the audio manager on a background task, then mirrors the loaded item's state and
 * position events into properties. IsReady needs a file and a nonzero duration. IsBusy is true
 * while the download command runs, or while a set file is not yet ready and not in error.
 * TogglePlayCommand is enabled only when not busy, and either downloads or plays and pauses. Every
 * subscription goes into one CompositeDisposable, so Dispose ends them together and then removes
 * the loaded item from the manager.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.Plugin.AudioManager;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace SylaLia.V2.Services.Media
{
    public class AudioPlayer : ReactiveObject, IDisposable
    {
        private readonly CompositeDisposable disposable;
        private IAudioPlaybackItem playbackItem;
        private readonly Plugin.AudioManager.IAudioManager audioManager;
        /// <summary>
        /// Starts at true so the toggle command is enabled before IsBusy first emits; afterwards it
        /// carries the inverse of IsBusy.
        /// </summary>
        private readonly ISubject<bool> canToggleSubject;

        public ReactiveCommand<Unit, Unit> TogglePlayCommand { get; }
        /// <summary>
        /// Settable and reactive, so IsBusy follows whichever command is currently assigned here.
        /// </summary>
        [Reactive] public ReactiveCommand<Unit, Unit> DownloadCommand { get; set; }
        public ReactiveCommand<Unit, Unit> StopCommand { get; }

        [Reactive] public CachedFileInfo FileToPlay { get; set; }
        [Reactive] public AudioPlaybackState PlaybackState { get; private set; }

        /// <summary>
        /// Holds time remaining rather than elapsed: duration minus the reported position, or the
        /// full duration while the position is zero.
        /// </summary>
        [ObservableAsProperty] public TimeSpan Position { get; }
        [Reactive] public TimeSpan Duration { get; private set; }

        [ObservableAsProperty] public double Progress { get; }

        [ObservableAsProperty] public bool IsBusy { get; }
        [ObservableAsProperty] public bool IsReady { get; }
        [Reactive] public string FileName { get; set; }

        /// <summary>
        /// A file to play is prepared as soon as it is set. A tap plays or pauses a prepared file, and
        /// downloads one that is not there yet; it is refused while busy.
        /// </summary>
        public AudioPlayer(Plugin.AudioManager.IAudioManager audioManager)
        {
            this.audioManager = audioManager;
            disposable = new CompositeDisposable();
            canToggleSubject = new BehaviorSubject<bool>(true);

            this.WhenAnyValue(p => p.FileToPlay)
                .Where(f => f != null)
                .Subscribe(Prepare)
                .DisposeWith(disposable);

            this.WhenAnyValue(p => p.FileToPlay, p => p.Duration, (f, d) => f != null && d > TimeSpan.Zero)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, p => p.IsReady)
                .DisposeWith(disposable);

            // Switch drops the old command's IsExecuting stream when DownloadCommand is replaced,
            // and a null command counts as not downloading. The Error check keeps a failed load
            // from leaving IsBusy true forever.
            this.WhenAnyValue(p => p.DownloadCommand)
                .Select(c => c?.IsExecuting ?? Observable.Return(false))
                .Switch()
                .CombineLatest(this.WhenAnyValue(p => p.FileToPlay, p => p.IsReady, p => p.PlaybackState,
                    (f, ready, state) => f != null && !ready && state != AudioPlaybackState.Error), (downloading, preparing) => downloading || preparing)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, p => p.IsBusy)
                .DisposeWith(disposable);

            this.WhenAnyValue(p => p.IsBusy)
                .Select(busy => !busy)
                .Subscribe(canToggleSubject)
                .DisposeWith(disposable);

            TogglePlayCommand = ReactiveCommand.CreateFromObservable(() =>
            {
                // When not ready, a tap runs the download instead; with no download command it
                // completes without doing anything.
                if (!IsReady)
                    return DownloadCommand?.Execute() ?? Observable.Return(Unit.Default);

                if (PlaybackState == AudioPlaybackState.Playing)
                    audioManager.Pause();
                else
                    audioManager.Play(playbackItem);
                return Observable.Return(Unit.Default);
            }, canToggleSubject);

            StopCommand = ReactiveCommand.Create(() =>
            {
                // Stop is sent only from Playing or Paused; any other state is ignored.
                if (PlaybackState == AudioPlaybackState.Playing || PlaybackState == AudioPlaybackState.Paused)
                    audioManager.Stop();
            });
        }

        private void Prepare(CachedFileInfo fileInfo)
        {
            //set logical filename
            FileName = fileInfo.OriginalFilename;
            // The manager loads the file inside Task.Run; on success the item's values and events
            // are wired up, and on failure the error handler below runs instead.
            Observable.FromAsync(() => Task.Run(()=>audioManager.AddAudio(fileInfo.LocalPath)))
                .Subscribe((audio) =>
                {
                    // Prepare play states
                    playbackItem = audio;

                    PlaybackState = audio.State;

                    // Prepare duration
                    Duration = audio.Duration;

                    // Prepare play state change representation
                    Observable.FromEventPattern<PlayerStateChangedHandler, PlayerStateChangedEventArgs>(handler => playbackItem.StateChanged += handler, handler => playbackItem.StateChanged -= handler)
                        .Select(args => args.EventArgs.State)
                        .Do(state => Serilog.Log.Logger.Trace($"{nameof(AudioPlayer)} --> {FileName}: {state}"))
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(state => PlaybackState = state)
                        .DisposeWith(disposable);

                    // Computing progress
                    var totalChanged = this.WhenAnyValue(vm => vm.Duration)
                        .Where(x => TimeSpan.Zero != x);

                    // StartWith(TimeSpan.Zero) makes progress emit 0 before any position event,
                    // and totalChanged skips a zero duration, so the division cannot be by zero.
                    // Example: duration 60 s, position 15 s gives Position 45 s and Progress 0.25.
                    var progressCombined = Observable.FromEventPattern<PositionChangedEventHandler, PositionChangedEventArgs>(handler => playbackItem.PositionChanged += handler, handler => playbackItem.PositionChanged -= handler)
                        .Select(args => args.EventArgs.Position)
                        .StartWith(TimeSpan.Zero)
                        .CombineLatest(totalChanged, (position, duration) => position == TimeSpan.Zero ? (duration, 0.0) : (duration - position, position.TotalSeconds / duration.TotalSeconds));

                    // Both properties share the same combined stream, so each position event
                    // updates remaining time and progress together.
                    progressCombined.Select(x => x.Item1).ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, vm => vm.Position).DisposeWith(disposable);
                    progressCombined.Select(x => x.Item2).ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, vm => vm.Progress).DisposeWith(disposable);
                }, e =>
                {
                    Serilog.Log.Logger.Error(e);
                    // Setting Error ends the preparing half of IsBusy, which re-enables the toggle
                    // command.
                    PlaybackState = AudioPlaybackState.Error;
                }).DisposeWith(disposable);
        }

        public void Dispose()
        {
            // Disposing the subscriptions first detaches the state and position handlers before
            // the item is removed.
            disposable.Dispose();
            audioManager.RemoveAudio(playbackItem);
            Serilog.Log.Logger.Trace("AudioPlayer --> " + FileName + " is disposed");
        }
    }
}
