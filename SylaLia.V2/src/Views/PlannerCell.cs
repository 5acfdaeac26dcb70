/*
 * Observable holders: a generic Value and, for characters, an added Highlighted flag, both raising
 * ReactiveUI change notifications.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.Views
{
    public class ReactiveValue<T> : ReactiveObject
    {
        [Reactive]
        public T Value { get; set; }
    }

    public class CellChar : ReactiveValue<char>
	{
		[Reactive]
		public bool Highlighted { get; set; }
	}
}
