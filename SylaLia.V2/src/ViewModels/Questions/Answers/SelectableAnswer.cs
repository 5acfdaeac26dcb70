/*
 * Wraps an answer item as a bindable row that copies its Value and Formulas, tracks IsSelected and
 * offers a command that emits the row itself.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using Campus.API.V2.RestClient.DTOs.Schedule;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public class SelectableAnswer<T> : ReactiveObject where T : IAnswer
    {
        public SelectableAnswer(T item)
        {
            Item = item;
            Value = item.Value;
            Formulas = item.Formulas;

            // Emitting this lets a parent merging many rows' commands know which row asked to be
            // selected.
            RequestSelectionCommand = ReactiveCommand.Create(() => this);
        }

        public T Item { get; }
        
        [Reactive]
        public string Value { get; set; }

        [Reactive]
        public bool IsSelected { get; set; }

        public IEnumerable<string> Formulas { get; }

        public ReactiveCommand<Unit, SelectableAnswer<T>> RequestSelectionCommand { get; }
    }
}
