/*
 * Overlay showing one question result. While the overlay is active, the first hiding signal stops
 * audio through the audio manager on the main thread, and this subscription ends when the overlay
 * deactivates.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.Plugin.AudioManager;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Questions.Results
{
    public class QuestionResultOverlayVm : BaseOverlayVm
    {
        public QuestionResultOverlayVm(IQuestionResultItem questionResult, IAudioManager audioManager)
        {
            QuestionResult = questionResult;

            this.WhenActivated(d =>
            {
                HidingSignal
                    .Take(1)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ => { audioManager.Stop(); })
                    .DisposeWith(d);
            });
        }

        public IQuestionResultItem QuestionResult { get; }
    }
}
