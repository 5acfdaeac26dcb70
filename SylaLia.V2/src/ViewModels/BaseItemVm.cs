using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services;
using ReactiveUI;
using Refit;
using System;
using System.Reactive;
using System.Threading.Tasks;
using Serilog;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Base class for item in list
    /// </summary>
    public abstract class BaseItemVm : ReactiveObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseItemVm"/> class.
        /// </summary>
        protected BaseItemVm()
        {
            // Lazy so that GetType() is read on first use, giving the concrete subclass name as
            // the log tag.
            LoggerLazy = new Lazy<ILogger>(() => Log.Logger.WithTag(GetType().Name + ":"));
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// A helper for a api calls
        /// </summary>
        /// <value>
        /// The API handler.
        /// </value>
        private IApiHandlerService ApiHandler => apiHandlerLazy.Value;

        /// <summary>
        /// A helper for a navigation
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
        /// Gets the logger lazy.
        /// </summary>
        /// <value>
        /// The logger lazy.
        /// </value>
        private Lazy<ILogger> LoggerLazy { get; }

        /// <summary>
        /// Requests the asynchronous.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request">The request.</param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        protected async Task<T> RequestAsync<T>(Func<Task<DefaultResponse<T>>> request, Func<ErrorCodes, Task> errorHandler = null)
        {
            // The cancellation token from the handler is ignored; the request cannot be cancelled
            // through it.
            var response = await ApiHandler.TryRequestAsync<T>(ct => request());

            if (response.IsSuccessful)
            {
                return response.Result;
            }

            // The handler runs only when both a handler and an error body exist; otherwise
            // execution falls through to plain logging.
            if (errorHandler.IsDefault() == false && response.Error.IsDefault() == false)
            {
                response.LogErrors();
                await errorHandler(response.Error.Code);
                // A failure returns default(T), so callers cannot tell it apart from a successful
                // default result.
                return default;
            }

            // Always true here, since the success path has already returned.
            if (!response.IsSuccessful)
            {
                response.LogErrors();
            }

            return default;
        }

        /// <summary>
        /// Requests the asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        protected async Task<bool> RequestAsync(Func<Task> request, Func<ErrorCodes, Task> errorHandler = null)
        {
            // Unlike the generic overload, this one never logs errors.
            var response = await ApiHandler.TryRequestAsync(ct => request());

            if (response.IsSuccessful)
            {
                return true;
            }

            // With no handler or no error body, the failure is reported only through the false
            // result.
            if (errorHandler.IsDefault() == false && response.Error.IsDefault() == false)
            {
                await errorHandler(response.Error.Code);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Opens the details command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> OpenDetailsCommand { get; protected set; }
    }
}
