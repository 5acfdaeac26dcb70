using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Services;
using ReactiveUI;
using Refit;
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Splat;
using Serilog;
using ILogger = Serilog.ILogger;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Base POCO for all VMs
    /// </summary>
    public abstract class BaseVm : ReactiveObject, IBaseVm, INotifyPropertyChanged, IHeaderContextVm, IActivatableViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseVm"/> class.
        /// </summary>
        protected BaseVm()
        {
            // Lazy so the tag uses the concrete subclass name, which is read on first use, not at
            // construction.
            LoggerLazy = new Lazy<ILogger>(() => Log.Logger.WithTag(GetType().Name + ":"));
            // Emits true for any status except NoInternet, and only when the value changes;
            // resolving ApiHandler here forces the service to resolve during construction.
            Connection = ApiHandler.Connectivity
                .Select(x => x != ConnectionStatus.NoInternet)
                .DistinctUntilChanged();
        }

        /// <summary>
        /// Gets the activator.
        /// </summary>
        /// <value>
        /// The activator.
        /// </value>
        public ViewModelActivator Activator { get; } = new ViewModelActivator();

        /// <summary>
        /// Network helper
        /// </summary>
        /// <value>
        /// The API handler.
        /// </value>
        protected IApiHandlerService ApiHandler => apiHandlerLazy.Value;

        /// <summary>
        /// Navigation helper
        /// </summary>
        /// <value>
        /// The navigation service.
        /// </value>
        protected INavigationService NavigationService => navigationServiceLazy.Value;

        /// <summary>
        /// A logger
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        protected ILogger Logger => LoggerLazy.Value;

        /// <summary>
        /// Gets the header vm.
        /// </summary>
        /// <value>
        /// The header vm.
        /// </value>
        public IHeaderVm HeaderVm => headerVmLazy.Value;

        /// <summary>
        /// Resolves the service.
        /// </summary>
        /// <typeparam name="TService">The type of the t service.</typeparam>
        /// <returns></returns>
        protected static TService ResolveService<TService>() where TService : class => CompositionRoot.Resolve<TService>();

        /// <summary>
        /// The ap handler lazy
        /// </summary>
        private readonly Lazy<IApiHandlerService> apiHandlerLazy = new Lazy<IApiHandlerService>(ResolveService<IApiHandlerService>);

        /// <summary>
        /// The navigation service lazy
        /// </summary>
        private readonly Lazy<INavigationService> navigationServiceLazy = new Lazy<INavigationService>(ResolveService<INavigationService>);

        /// <summary>
        /// The header vm lazy
        /// </summary>
        private readonly Lazy<IHeaderVm> headerVmLazy = new Lazy<IHeaderVm>(ResolveService<IHeaderVm>);

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>
        /// The connection.
        /// </value>
        public IObservable<bool> Connection { get; }

        /// <summary>
        /// Gets the logger lazy.
        /// </summary>
        /// <value>
        /// The logger lazy.
        /// </value>
        private Lazy<ILogger> LoggerLazy { get; }

        /// <summary>
        /// API result handling
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request">The request.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <returns></returns>
        /// <value>
        /// The request asynchronous.
        /// </value>
        protected async Task<T> RequestAsync<T>(Func<Task<DefaultResponse<T>>> request, Func<ErrorCodes, Task> errorHandler = null)
        {
            // Task.Run starts the call on a thread-pool thread, so the UI thread does not run the
            // handler's synchronous start.
            var response = await Task.Run(() => ApiHandler.TryRequestAsync<T>(ct => request()));

            if (response.IsSuccessful)
            {
                return response.Result;
            }

            // Every failure is logged before the handler runs.
            response.LogErrors();

            if (errorHandler != null)
            {
                // A missing error body still invokes the handler, with default(ErrorCodes);
                // handlers must accept that value.
                await errorHandler(response.Error?.Code ?? default(ErrorCodes));
            }

            // A failure yields default(T), so a null or zero result can mean an error.
            return default;
        }

        /// <summary>
        /// API result handling
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <returns></returns>
        /// <value>
        /// The request asynchronous.
        /// </value>
        protected async Task<bool> RequestAsync(Func<Task> request, Func<ErrorCodes, Task> errorHandler = null)
        {
            // Same thread-pool offload as the generic overload.
            var response = await Task.Run(() => ApiHandler.TryRequestAsync(ct => request()));

            if (response.IsSuccessful)
            {
                return true;
            }

            response.LogErrors();

            // Unlike the generic overload, the handler is skipped when there is no error body.
            if (errorHandler != null && response.Error != null)
            {
                await errorHandler(response.Error.Code);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Call after page navigation
        /// </summary>
        public virtual Task OnPushedToStack() => Task.CompletedTask;

        /// <summary>
        /// Call after page is removed from navigation stack, but before disposing
        /// </summary>
        public virtual Task OnPoppedFromStack() => Task.CompletedTask;

        /// <summary>
        /// Calls after pop 
        /// </summary>
        /// <returns></returns>
        public virtual Task OnBecomeTopInStack() => Task.CompletedTask;

        /// <summary>
        /// Calls after push
        /// </summary>
        /// <returns></returns>
        public virtual Task OnSuspendedInStack() => Task.CompletedTask;
    }
}
