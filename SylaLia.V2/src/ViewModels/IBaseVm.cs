/*
 * Base view model contract: property-change notification, a connection stream, and hooks for being
 * pushed, popped, made top or suspended in the stack.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Threading.Tasks;
using Splat;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
	public interface IBaseVm : INotifyPropertyChanged
	{
		IObservable<bool> Connection { get; }

		Task OnPushedToStack();
		Task OnPoppedFromStack();
		Task OnBecomeTopInStack();
		Task OnSuspendedInStack();
	}
}
