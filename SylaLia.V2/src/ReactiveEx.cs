/*
 * Extension helpers for Rx and ReactiveUI pipelines: filtering nullable streams, turning streams
 * into Unit signals, detecting when a ReactiveCommand starts or finishes, subscribing with Serilog
 * error logging, transforming DynamicData change sets in place, and binding sorted change sets to
 * a read-only collection. Invoked builds on Completed, which builds on WhereLastTwo and ToSignal.
 * The SubscribeWithErrorLogging overloads share the Nop completion handler. ObservableState wraps
 * a BehaviorSubject that holds a current value.
 */
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;
using System.Reactive.Disposables;
using DynamicData.Binding;

namespace SylaLia.V2
{
	public static class ReactiveEx
	{
		public static IObservable<T> NullableNotNull<T>(this IObservable<T?> observable)
			where T : struct
		{
			return observable
				.Where(x => x.HasValue)
				.Select(x => x.Value);
		}

		public static IObservable<Unit> ToSignal<T>(this IObservable<T> observable)
		{
			return observable.Select(_ => Unit.Default);
		}

		/// <summary>
		/// Subscribes with empty handlers so a failing execution is swallowed instead of reaching
		/// the default Rx error path; the caller owns the returned subscription.
		/// </summary>
		public static IDisposable ExecuteSafe<TIn, TOut>(this ReactiveCommand<TIn, TOut> command, TIn commandParameter = default)
		{
			return command
				.Execute(commandParameter)
				.Subscribe(
					_ => { },
					_ => { });
		}

		/// <summary>
		/// Merges the start of a run (IsExecuting turning true) with Completed, so one run gives a
		/// start signal followed by whatever Completed emits.
		/// </summary>
		public static IObservable<Unit> Invoked<TIn, TOut>(this ReactiveCommand<TIn, TOut> command)
		{
			return Observable.Merge(
				command.IsExecuting.Where(b => b).ToSignal(),
				command.Completed()
			);
		}

		/// <summary>
		/// Signals a finished run three ways: a true-to-false edge of IsExecuting, any result or
		/// caught error from the command itself, and ThrownExceptions. A single run can therefore
		/// emit more than one signal.
		/// </summary>
		public static IObservable<Unit> Completed<TIn, TOut>(this ReactiveCommand<TIn, TOut> command)
		{
			return Observable.Merge(
				command.IsExecuting
					.DistinctUntilChanged()
					.WhereLastTwo(t => t.Item1 && !t.Item2)
					.ToSignal(),
				// Workaround for ReactiveCommand IsExecuting issue.
				// IsExecuting not False if Execute exception.
				command
					.Catch(new Func<Exception, IObservable<TOut>>(ex => Observable.Return<TOut>(default(TOut))))
					.ToSignal(),
				// Additionally subscribe ThrownExceptions,
				// because Catch not handle async non-awaited exceptions
				command.ThrownExceptions.ToSignal()
			);
		}

		// source.Scan((prev, current) => (prev, current)) not works as expected
		public static IObservable<T> WhereLastTwo<T>(this IObservable<T> source, Predicate<(T, T)> predicate)
		{
			// Scan seeds the pair with two defaults and shifts the window on each item, so the
			// first item is paired with default(T). For the bools false, true, false the pairs are
			// (false,false), (false,true) and (true,false), and the predicate in Completed passes
			// only the last pair.
			return source
				.Scan((default(T), default(T)), (acc, current) => (acc.Item2, current))
				.Where(t => predicate(t))
				.Select(t => t.Item2);
		}

		public static IDisposable SubscribeWithErrorLogging<T>(this IObservable<T> source)
		{
			return source.SubscribeWithErrorLogging(_ => { });
		}

		public static IDisposable SubscribeWithErrorLogging<T>(this IObservable<T> source, Serilog.ILogger logger)
		{
			// Unlike the other overloads, this one logs through the given logger and does no null
			// checks.
			return source.Subscribe(new AnonymousObserver<T>(_ => { }, ex => logger.Error(ex, "Observable<{ObservableType}> error", typeof(T).Name), Nop));
		}

		static readonly Action Nop = () => { };

		public static IDisposable SubscribeWithErrorLogging<T>(this IObservable<T> source, Action<T> onNext)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			if (onNext == null)
				throw new ArgumentNullException(nameof(onNext));

			return source.Subscribe(new AnonymousObserver<T>(onNext, OnError<T>, Nop));
		}

		private static void OnError<T>(Exception ex)
		{
			Serilog.Log.Logger.Error(ex, "Observable<{ObservableType}> error", typeof(T).Name);
		}

		public static IObservable<IChangeSet<TDestination, TKey>> TransformWithInlineUpdate<TObject, TKey, TDestination>(
			this IObservable<IChangeSet<TObject, TKey>> source,
			Func<TObject, TDestination> transformFactory,
			Action<TDestination, TObject> updateAction = null,
			Action<TDestination, TObject> refreshAction = null)
		{
			// Scan keeps one ChangeAwareCache per subscription. The cache is created on the first
			// change set, using that set's count as its capacity. After each batch, CaptureChanges
			// emits only the changes recorded since the last capture.
			return source.Scan((ChangeAwareCache<TDestination, TKey>)null, (cache, changes) =>
			{
				if (cache == null)
				{
					cache = new ChangeAwareCache<TDestination, TKey>(changes.Count);
				}

				foreach (var change in changes)
				{
					switch (change.Reason)
					{
						case ChangeReason.Add:
							{
								var destination = transformFactory(change.Current);
								cache.AddOrUpdate(destination, change.Key);
								break;
							}

						// An update mutates the existing destination in place and goes downstream
						// as a Refresh. Without updateAction the update is dropped and the
						// destination keeps its old state.
						case ChangeReason.Update:
							{
								if (updateAction != null)
								{
									var previous = cache.Lookup(change.Key).ValueOrDefault();
									if (previous != null)
										updateAction(previous, change.Current);
									else
										Log.Warning("TransformWithInlineUpdate(ChangeReason.Update): Previous not found!");
									cache.Refresh(change.Key);
								}
								break;
							}

						case ChangeReason.Remove:
							cache.Remove(change.Key);
							break;

						case ChangeReason.Refresh:
							{
								if (refreshAction != null)
								{
									var previous = cache.Lookup(change.Key).ValueOrDefault();

									if (previous != null)
										refreshAction(previous, change.Current);
									else
										Log.Warning("TransformWithInlineUpdate(ChangeReason.Refresh): Previous not found!");

									cache.Refresh(change.Key);
								}
								break;
							}
						case ChangeReason.Moved:
							// ignore it!
							break;
					}
				}

				return cache;
			}).Select(cache => cache.CaptureChanges());
		}

		/// <summary>
		/// The collection is handed out through the out parameter at once, but it fills only after
		/// the returned observable is subscribed. resetThreshold matters only when no adaptor is
		/// given.
		/// </summary>
		public static IObservable<IChangeSet<TObject, TKey>> Bind<TObject, TKey>(
			this IObservable<ISortedChangeSet<TObject, TKey>> source,
			out ReadOnlyObservableCollection<TObject> readOnlyObservableCollection,
			int resetThreshold = 25,
			ISortedObservableCollectionAdaptor<TObject, TKey> adaptor = null)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			var target = new ObservableCollectionExtended<TObject>();
			var returnResult = new ReadOnlyObservableCollection<TObject>(target);
			ISortedObservableCollectionAdaptor<TObject, TKey> result = adaptor ?? new SortedObservableCollectionAdaptor<TObject, TKey>(resetThreshold);
			readOnlyObservableCollection = returnResult;
			return source.Bind(target, result);
		}

		public static IObservable<T> WhenViewModelSet<TSender, T>(this TSender sender)
			where TSender : IViewFor<T>
			where T : class
		{
			return sender.WhenAny(
					x => x.ViewModel,
					change => change.Value)
				.Where(x => x != null);
		}

		/// <summary>
		/// State reads the latest value synchronously, and each new subscriber first receives that
		/// value. After Dispose, Subscribe returns an empty disposable instead of touching the
		/// disposed subject.
		/// </summary>
		public class ObservableState<T> : IObservable<T>, IDisposable
		{
			private readonly BehaviorSubject<T> stateSubject;

			public T State => stateSubject.Value;

			public ObservableState(T initialState = default)
			{
				stateSubject = new BehaviorSubject<T>(initialState);
			}

			public void ToState(T state) => stateSubject.OnNext(state);

			public void Dispose() { stateSubject?.Dispose(); }

			public IDisposable Subscribe(IObserver<T> observer)
			{
				if (stateSubject.IsDisposed) return Disposable.Empty;

				return stateSubject.Subscribe(observer);
			}
		}
	}
}
