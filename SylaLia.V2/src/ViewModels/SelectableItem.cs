/*
 * Wraps an item with its display text, a reactive selection flag, and a command that announces a
 * selection request.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;

namespace SylaLia.V2.ViewModels
{
    public class SelectableItem<T> : ReactiveObject
    {
        public SelectableItem(T item)
        {
            this.Item = item;
            // Requires a non-null item.
            this.Value = item.ToString();
            // Emits this wrapper itself; it does not set Selected, leaving that to subscribers.
            this.RequestSelectionCommand = ReactiveCommand.Create<Unit, SelectableItem<T>>(_ => { return this; });
        }

        public T Item { get; }
        public string Value { get; }
        [Reactive] public bool Selected { get; set; }
        public ReactiveCommand<Unit, SelectableItem<T>> RequestSelectionCommand { get; }
    }
}
