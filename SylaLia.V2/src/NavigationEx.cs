/*
 * Builds ReactiveUI commands that push a view model through INavigationService. A command can
 * prepare the view model before navigation and run an async step on it afterwards. Every public
 * overload forwards to one of two private builders. The single-type builder navigates the view
 * model as its own type. The alias builder resolves an implementation from CompositionRoot but
 * navigates under the alias type. In both, exceptions in the command body are logged and not
 * rethrown.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SylaLia.V2;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using Serilog;

// ReSharper disable once CheckNamespace
namespace SylaLia.V2
{
    public static class NavigationEx
    {
        public static ReactiveCommand<Unit, Unit> CreatePushCommand<TVm>(
            this INavigationService service)
            where TVm : class, IBaseVm
            => service.CreatePushCommandInner<TVm>();

        public static ReactiveCommand<Unit, Unit> CreatePushCommand<TVmAlias, TVmImpl>(
            this INavigationService service,
            Action<TVmImpl> vmSetup = null,
            Func<TVmImpl, Task> afterNavigationSetup = null,
            IObservable<bool> canExecute = null)
            where TVmAlias : class, IBaseVm
            where TVmImpl : class, TVmAlias
            => service.CreatePushCommandInner<TVmAlias, TVmImpl>(
                () =>
                {
                    // vmSetup runs on the resolved instance before it is handed to navigation,
                    // while afterNavigationSetup runs only once navigation has returned.
                    var vm = CompositionRoot.Resolve<TVmImpl>();
                    vmSetup?.Invoke(vm);
                    return Task.FromResult(vm);
                }, afterNavigationSetup, canExecute);

        public static ReactiveCommand<Unit, Unit> CreatePushCommand<TVm>(
            this INavigationService service,
            Func<Task<TVm>> vmFactory)
            where TVm : class, IBaseVm
            => service.CreatePushCommandInner(vmFactory);

        public static ReactiveCommand<Unit, Unit> CreatePushCommand<TVm>(
            this INavigationService service,
            Func<TVm, Task> afterNavigationSetup)
            where TVm : class, IBaseVm
            => service.CreatePushCommandInner<TVm>(afterNavigationSetup: afterNavigationSetup);

        public static ReactiveCommand<Unit, Unit> CreatePushCommand<TVm>(
            this INavigationService service,
            IObservable<bool> canExecute)
            where TVm : class, IBaseVm
            => service.CreatePushCommandInner<TVm>(canExecute: canExecute);

        public static ReactiveCommand<Unit, Unit> CreatePushCommand<TVm>(
            this INavigationService service,
            Func<Task<TVm>> vmFactory,
            Func<TVm, Task> afterNavigationSetup)
            where TVm : class, IBaseVm
            => service.CreatePushCommandInner(vmFactory, afterNavigationSetup);

        public static ReactiveCommand<Unit, Unit> CreatePushCommand<TVm>(
            this INavigationService service,
            Func<Task<TVm>> vmFactory,
            IObservable<bool> canExecute)
            where TVm : class, IBaseVm
            => service.CreatePushCommandInner(vmFactory, canExecute: canExecute);

        private static ReactiveCommand<Unit, Unit> CreatePushCommandInner<TVm>(
            this INavigationService service,
            Func<Task<TVm>> vmFactory = null,
            Func<TVm, Task> afterNavigationSetup = null,
            IObservable<bool> canExecute = null)
            where TVm : class, IBaseVm
            => ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    // Navigate yields an awaitable whose result is itself awaited to get the view
                    // model. When vmFactory.IsDefault() holds, the parameterless Push request is
                    // sent instead of one carrying the factory.
                    var vm = await (await service.Navigate<TVm>(vmFactory.IsDefault() ? NavigationRequest<TVm>.Push() : NavigationRequest<TVm>.Push(vmFactory)));

                    // Receives the view model that navigation returned, not one built separately.
                    if (afterNavigationSetup != null)
                        await afterNavigationSetup(vm);

                }
                catch (Exception ex)
                {
                    // The LoggerEx Error overload fills in caller info here. The logged member is
                    // therefore this method, not the code that executed the command.
                    Log.Logger.Error(ex);
                }
            }, canExecute?.ObserveOn(RxApp.MainThreadScheduler) ?? Observable.Return(true));

        private static ReactiveCommand<Unit, Unit> CreatePushCommandInner<TVmAlias, TVmImpl>(
            this INavigationService service,
            Func<Task<TVmImpl>> vmFactory = null,
            Func<TVmImpl, Task> afterNavigationSetup = null,
            IObservable<bool> canExecute = null)
            where TVmAlias : class, IBaseVm
            where TVmImpl : TVmAlias
            => ReactiveCommand.CreateFromTask(async () =>
            {
                try
                {
                    // The factory is always wrapped here, so this builder needs vmFactory to be
                    // supplied, which the public alias overload always does.
                    var vm = await (await service.Navigate<TVmAlias>(NavigationRequest<TVmAlias>.Push(async () => await vmFactory())));

                    if (afterNavigationSetup != null)
                        await afterNavigationSetup((TVmImpl) vm);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error(ex);
                }
            }, canExecute?.ObserveOn(RxApp.MainThreadScheduler) ?? Observable.Return(true));
    }
}
