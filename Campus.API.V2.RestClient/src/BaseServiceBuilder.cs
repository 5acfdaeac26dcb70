/*
 * Builds Refit clients for REST service interfaces on top of a caller's HttpClient, and every
 * client shares one lazily created JSON configuration. Get<T> puts that configuration into the
 * Refit settings and sends each unsuccessful response through RestException, so failed HTTP calls
 * surface as exceptions built from the response.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Refit;
using Campus.API.V2.RestClient.Custom;

namespace Campus.API.V2.RestClient
{
    public class BaseServiceBuilder
    {
        private static JsonSerializerOptions jsonOptions;

        /// <summary>
        /// The options are created on the first read and reused after that, so every client, and
        /// any code that changes these options, works with the same instance.
        /// </summary>
        public static JsonSerializerOptions JsonOptions { get => jsonOptions ??= GetDefaultOptions(); }

        /// <summary>
        /// The API host (scheme, host and port, no trailing slash) that the app's HttpClient and the
        /// test tracker connect to; the start sets it.
        /// </summary>
        public static string MainBaseUrl { get; set; }

        public T Get<T>(HttpClient client) where T : IRestService
        {
            // A null client and a client without a base address both reach this throw, because the
            // null-conditional chain yields null in either case.
            if (string.IsNullOrWhiteSpace(client?.BaseAddress?.ToString()))
            {
                throw new ArgumentException("client.BaseAddress can`t return Default value");
            }

            var settings = new RefitSettings()
            {
                ContentSerializer = new SystemTextJsonContentSerializer(JsonOptions),
                UrlParameterFormatter = new UrlParameterFormatter(),
            };
            // This is set after construction because the lambda captures settings. Refit treats a
            // null exception as success, so only non-2xx responses become errors.
            settings.ExceptionFactory = message => (message.IsSuccessStatusCode) ? new ValueTask<Exception>((Exception)null) : new ValueTask<Exception>(CreateExceptionAsync(message, settings));

            return RestService.For<T>(client, settings);
        }

        private static JsonSerializerOptions GetDefaultOptions()
        {
            var options = new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true,
                IgnoreNullValues = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            };

            options.AddDefaultConverters();
            return options;
        }

        private static async Task<Exception> CreateExceptionAsync(HttpResponseMessage message, RefitSettings settings)
            => await RestException.CreateAsync(message, settings).ConfigureAwait(false);
    }
}
