/*
 * Wraps an int value as a selectable item, passing it unchanged to the SelectableItem base
 * constructor.
 */
using ReactiveUI;
using System.Reactive.Disposables;
using Xamarin.Forms;

using SylaLia.V2.Services;

namespace SylaLia.V2.ViewModels
{
	public class SelectableSemesterItem : SelectableItem<int>
	{
		public SelectableSemesterItem(int item) : base(item) { }
	}
}
