/*
 * Adds selection to a question item. Selecting raises the status to at least Active, releasing
 * turns any status below Answered into Visited, and both notify OnSelectionChanged. The first time
 * Selected becomes true, Activate runs.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels.Questions
{
    public abstract class SelectableQuestionItemBase : QuestionItemBase, ISelectableQuestionItem
    {
        readonly IDisposable activationSubscription;

        protected SelectableQuestionItemBase(int number, TestQuestion question) : base(number, question)
        {
            // SkipWhile and Take(1) let only the first true value through, so Activate runs at
            // most once from here.
            activationSubscription = this
                .WhenAnyValue(x => x.Selected)
                .SkipWhile(x => !x)
                .Take(1)
                .Subscribe(_ => Activate())
                .DisposeWith(Lifetime);
        }

        protected virtual void Activate()
        {
            activationSubscription.Dispose();
        }

        [Reactive]
        public bool Selected { get; private set; }

        public virtual void ReleaseSelected()
        {
            Selected = false;
            // Relies on the status order: for example, Active becomes Visited, while Answered or
            // higher is kept.
            if (Status < QuestionStatus.Answered)
                Status = QuestionStatus.Visited;

            OnSelectionChanged(false);          
        }

        public virtual void SetSelected()
        {
            Selected = true;
            if (Status < QuestionStatus.Active)
                Status = QuestionStatus.Active;
            
            OnSelectionChanged(true);            
        }

        protected virtual void OnSelectionChanged(bool selected) { }
    }
}
