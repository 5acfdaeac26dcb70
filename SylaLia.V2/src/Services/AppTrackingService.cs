/*
 * Relays app lifecycle states as an observable that can be paused, and exposes the latest one as
 * CurrentState. Values pushed through OnNext or OnNextWithLog go to a plain subject, so
 * subscribers receive only the states reported after they subscribe.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using SylaLia.V2.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.Services
{
    public class AppTrackingService : ReactiveObject, IAppTrackingService
    {
        private const string logTag = "Application state changed: ";
        private readonly Subject<AppState> appStateSubject;
        private bool suspendTracking;

        public AppTrackingService()
        {    
            appStateSubject = new Subject<AppState>();

            // CurrentState follows every forwarded state; while tracking is suspended it keeps the
            // last value.
            appStateSubject.ToPropertyEx(this, x => x.CurrentState);
        }

        public AppState CurrentState { [ObservableAsProperty] get; }
        
        /// <summary>
        /// Logging happens before the suspend check, so a dropped state is still logged.
        /// </summary>
        public void OnNextWithLog(AppState value, [CallerMemberName] string memberName = default)
        {
            LoggerEx.WithTag(Serilog.Log.Logger, logTag).Information("{Method} - {AppState}", memberName, value.ToString());
            OnNext(value);
        }

        public void OnNext(AppState value)
        {
            // States arriving while suspended are discarded rather than queued, and Resume does
            // not replay them.
            if (suspendTracking)
            {
                return;
            }
            appStateSubject.OnNext(value);
        }
        
        public void OnError(Exception error)
        {
            appStateSubject.OnError(error);
        }
        
        public void OnCompleted()
        {
            appStateSubject.OnCompleted();
        }

        public void Suspend() => suspendTracking = true;
        public void Resume() => suspendTracking = false;

        public IDisposable Subscribe(IObserver<AppState> observer)
        {
            return appStateSubject.Subscribe(observer);
        }
    }
}
