/*
 * Before each request is sent, this handler may prefix the URI path with a ServicePathAttribute
 * found on the Refit interface that made the request. It then puts a Bearer token from the
 * constructor's callback into the Authorization header when the request's method carries token
 * options. Finally it sends the request and logs the request, the response, any exception and the
 * elapsed time. URI setup runs first and header setup second, and both happen before sending. The
 * logger is static, so all handlers share whichever logger the most recent constructor set.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Campus.API.V2.RestClient.Custom.Log;
using Campus.API.V2.RestClient.Token;
using Campus.Common.SharedHelpers.Extensions;

using Refit;

#nullable enable
namespace Campus.API.V2.RestClient.Custom
{
    public class RestClientHandler : HttpClientHandler
    {
        /// <summary>
        /// Callback that gets the token. Its bool argument is the method's IsTokenRefresh flag, and
        /// a null result is passed through without rejection.
        /// </summary>
        private readonly Func<bool, Task<TokenInfo?>> getAuthorizationToken;

        /// <summary>
        /// Static and shared by every instance, so each construction replaces the logger for all
        /// existing handlers.
        /// </summary>
        public static IRestLogDelegate Logger = null!;

        public RestClientHandler(Func<bool, Task<TokenInfo?>> getAuthorizationToken, IRestLogDelegate? logger = null)
        {
            this.getAuthorizationToken = getAuthorizationToken ?? throw new ArgumentNullException(nameof(getAuthorizationToken));
            // When no logger is given, a RestLogDelegate built with two nulls is used, so Logger
            // is non-null after any construction.
            Logger = logger ?? new RestLogDelegate(null, null);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // This check only writes a log line; the request still goes ahead on that thread.
            if (Thread.CurrentThread.ManagedThreadId == 1)
            {
                Logger.Log($"{Environment.NewLine}Performing request {request.RequestUri} from the main thread!{Environment.NewLine}");
            }

            // The start time is taken before URI and header setup, so the logged duration includes
            // the time spent fetching the token.
            var start = DateTime.Now;

            HttpResponseMessage? response = null;
            
            ConfigRequestUri(request);
            
            // This call is outside the try block, so a token failure propagates before sending and
            // never reaches DumpToLogger; ConfigHeaders logs it itself.
            await this.ConfigHeaders(request).ConfigureAwait(false);

            try
            {
                response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                await DumpToLogger(request, response, start);
            }
            catch (Exception ex)
            {
                // If base.SendAsync threw, response is still null here, and the log shows the
                // "default" placeholder text in place of the response.
                await DumpToLogger(request, response, start, ex);

                throw ex;
            }

            // Only the success path reaches this line, and it has already assigned response.
            return response!;
        }

        /// <summary>
        /// Builds one log entry with request, response and exception sections followed by the
        /// duration. The exception section is empty when exception is null.
        /// </summary>
        private static async Task DumpToLogger(HttpRequestMessage request, HttpResponseMessage? response, DateTime start, Exception? exception = null)
        {
            var requestMess = !request.IsDefault()
                                  ? await Logger.ConvertToString(request).ConfigureAwait(false)
                                  : "HttpRequestMessage is default";

            var responseMess = !response.IsDefault()
                                   ? await Logger.ConvertToString(response).ConfigureAwait(false)
                                   : "HttpResponseMessage is default";

            Logger?.Log(
                        $"========Request Start=========={Environment.NewLine}{requestMess}{Environment.NewLine}" +
                        $"========Response Start=========={Environment.NewLine}{responseMess}{Environment.NewLine}" +
                        $"========Exception Start==========={Environment.NewLine}{exception?.Message}{Environment.NewLine}" +
                        $"========Request End========== Duration: {DateTime.Now - start}",
                        exception);
        }

        private static void ConfigRequestUri(HttpRequestMessage request)
        {
            if (!TryGetServiceAttribute(request, out ServicePathAttribute? serviceAttribute))
            {
                return;
            }

            var uriBuilder = new UriBuilder(request.RequestUri!);

            uriBuilder.Path = serviceAttribute!.Path + uriBuilder.Path;

            request.RequestUri = uriBuilder.Uri;
        }

        /// <summary>
        /// Looks up the interface type that Refit stores in request.Properties and returns the
        /// first attribute of TAttribute declared on it. The result is false when the request is
        /// null, its properties are empty or the stored type is default.
        /// </summary>
        private static bool TryGetServiceAttribute<TAttribute>(HttpRequestMessage request, out TAttribute? attribute)
            where TAttribute : Attribute
        {
            attribute = default;

            if (request?.Properties.IsNullOrEmpty() ?? true)
            {
                return false;
            }

            var serviceType = request.Properties[HttpRequestMessageOptions.InterfaceType] as Type;
            if (serviceType.IsDefault())
            {
                return false;
            }

            attribute = serviceType?.GetCustomAttributes(typeof(TAttribute), false)?.FirstOrDefault() as TAttribute;

            return attribute != null;
        }

        /// <summary>
        /// Only requests whose method came from an OptionsHttpMethodAttribute get a token. Any
        /// exception raised here is logged; it is rethrown, so the request is not sent, unless the
        /// request takes no token (None).
        /// </summary>
        private async Task ConfigHeaders(HttpRequestMessage request)
        {
            if (request.Method is HttpMethodWithOptions method)
            {
                try
                {
                    var configuredTokenType = method.TokenType;

                    // when configured TokenType is OAuthFree no need to invoke getAuthorizationToken, just skip header setup
                    if (configuredTokenType == TokenType.OAuthFree)
                    {
                        return;
                    }

                    // The refresh flag comes from the method attribute and is passed straight to
                    // the callback, which decides what a refresh means.
                    var isRefresh = method.IsTokenRefresh;

                    var token = await getAuthorizationToken(isRefresh).ConfigureAwait(false);

                    // A null token is not rejected here. A token of the wrong type throws, and the
                    // catch below logs it and rethrows it unless the request takes no token.
                    if (token != null && !token.IsOfType(configuredTokenType))
                    {
                        // The TokenException carries status code 0 because no response exists at
                        // this point.
                        throw TokenException.Create(
                                                    $"Current token is not valid for {request.RequestUri} configured token type {configuredTokenType}!",
                                                    request);
                    }

                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)token!);
                }
                catch (Exception x)
                {
                    Logger?.Log(x.Message, x);
                    // A request that takes no token still goes out, without the header.
                    if (method.TokenType != TokenType.None)
                    {
                        throw;
                    }
                }
            }
        }
    }
}
