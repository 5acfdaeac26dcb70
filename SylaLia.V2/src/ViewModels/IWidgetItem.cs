/*
 * A widget item that can be marked visited, raises property changes and emits refresh signals.
 */
using System;
using System.ComponentModel;
using System.Reactive;

namespace SylaLia.V2.ViewModels
{
    public interface IWidgetItem : IVisitUpdatableItem, INotifyPropertyChanged
    {
        WidgetType WidgetType { get; }
        IObservable<Unit> Refresh { get; }
    }
}
