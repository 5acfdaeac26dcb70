/*
 * Runs API calls through Polly timeout and optional retry policies, turns every outcome into a
 * ResponseInfo instead of letting exceptions escape, and feeds a live connection status. Each
 * TryRequestAsync overload builds a policy with GetPolicy, runs the caller's delegate under it,
 * and maps success or the caught exception into a result. It then asks the token provider to
 * handle a 401 and pushes a success flag into successSubject. The retry callback in GetPolicy
 * pushes false into the same subject on every retry. Connectivity merges those flags with the
 * device's network-access events into one status stream.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Token;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.Common.SharedHelpers.Extensions;
using Polly;
using Campus.API.V2.RestClient;
using Polly.Retry;
using Polly.Timeout;
using Polly.Wrap;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Refit;

namespace SylaLia.V2.Services
{
    public class ApiHandlerService : IApiHandlerService
    {
        private ILogger logger;
        /// <summary>
        /// Shared timeout policy for the default 10-second case, created on first use by GetPolicy.
        /// </summary>
        private AsyncTimeoutPolicy timeOutPolicy;
        /// <summary>
        /// Retry policy cached for the default four-attempt case, built once and reused by later
        /// calls.
        /// </summary>
        private AsyncRetryPolicy retryPolicy;
        private readonly ITokenProvider tokenProvider;
        /// <summary>
        /// Outcome flags: true when a request ended without a connection-related exception, false
        /// after such a failure or on each retry. Being a BehaviorSubject, it hands its latest flag
        /// to the Buffer subscription when that subscription starts.
        /// </summary>
        private ISubject<bool> successSubject = new BehaviorSubject<bool>(true);
        private IDisposable clearTokensDelay;
        public IObservable<ConnectionStatus> Connectivity { get; }

        public ApiHandlerService(ITokenProvider tokenProvider)
        {
            logger = this.Logger();
            this.tokenProvider = tokenProvider;
            // Device network-access changes, passed on only after a value has stayed unchanged for
            // 1.2 s, and prefixed with the access level read at construction.
            var simpleConnectivityObservable = Observable
                .FromEventPattern<ConnectivityChangedEventArgs>(x => Xamarin.Essentials.Connectivity.ConnectivityChanged += x,
                    x => Xamarin.Essentials.Connectivity.ConnectivityChanged -= x)
                .Select(x => x.EventArgs.NetworkAccess).Throttle(TimeSpan.FromSeconds(1.2))
                .StartWith(Xamarin.Essentials.Connectivity.NetworkAccess);

            // Collects outcome flags in 2-second windows. Windows that fail NotNullAndAny are
            // dropped, so CombineLatest keeps using the last window that passed until a later one
            // replaces it. The empty start list lets the first status come from network access
            // alone.
            var recentRequestsObservable = successSubject.Buffer(TimeSpan.FromSeconds(2))
                .Where(x => x.NotNullAndAny())
                .StartWith(new List<bool>());

            // Replay(1).RefCount shares one subscription to the sources among all subscribers and
            // gives a late subscriber the latest status. The pipeline is torn down when the last
            // subscriber leaves, and repeated statuses are suppressed.
            Connectivity = simpleConnectivityObservable
                .CombineLatest(recentRequestsObservable,
                    (connectivity, recentRequests) =>
                    {
                        // With no request outcomes yet, status follows network access only:
                        // Internet gives Stable, anything else NoInternet.
                        if (recentRequests.IsNullOrEmpty())
                        {
                            return connectivity.ToConnectionStatus();
                        }

                        // Lost network access outranks any request outcomes in the window.
                        if (connectivity != NetworkAccess.Internet)
                        {
                            return ConnectionStatus.NoInternet;
                        }

                        // One failure in the window is enough: outcomes true, false, true with
                        // Internet access give Unstable.
                        var failedRequestsCount = recentRequests.Count(x => x == false);
                        return failedRequestsCount > 0 ? ConnectionStatus.Unstable : ConnectionStatus.Stable;
                    })
                .DistinctUntilChanged()
                .Do(x => logger.Information("Internet connection changed: {Status}", x))
                .Replay(1).RefCount();
        }

        public async Task<ResponseInfo<TResult>> TryRequestAsync<TResult>(Func<CancellationToken, Task<DefaultResponse<TResult>>> unsafeRequest,
            bool needRetry = true, int timeoutSeconds = 10, bool autoRefreshTokens = true, CancellationToken cancellationToken = default, int maxAttempts = 4)
        {
            var policy = GetPolicy(needRetry, autoRefreshTokens, timeoutSeconds, maxAttempts);
            ResponseInfo<TResult> result;
            try
            {
                // The token handed to the delegate comes from the policy, so the timeout can
                // cancel it as well as the caller's token. The check stops an already cancelled
                // call before the request starts.
                var resp = await policy.ExecuteAsync(async ct =>
                {
                    ct.ThrowIfCancellationRequested();
                    return await unsafeRequest(ct);
                }, cancellationToken: cancellationToken);

                // Only the Data payload of the DefaultResponse is kept, and success is reported as
                // 200 OK.
                result = new ResponseInfo<TResult>(resp.Data, statusCode: HttpStatusCode.OK);
            }
            catch (RestException ex)
            {
                // RestException carries an ErrorInfo as well as URI and status code, so all three
                // are copied into the result.
                result = new ResponseInfo<TResult>(error: ex.Error, uri: ex.Uri, statusCode: ex.StatusCode, exception: ex);
            }
            catch (ApiException ex)
            {
                result = new ResponseInfo<TResult>(uri: ex.Uri, statusCode: ex.StatusCode, exception: ex);
            }
            catch (Exception e)
            {
                // Any other failure, including cancellation, a timeout after the last retry and
                // network errors, yields a result holding only the exception, so StatusCode stays
                // null.
                result = new ResponseInfo<TResult>(exception: e);
            }
            
            // A 401 result makes the token provider process the unauthorized state; other failures
            // leave tokens alone.
            LogoutIfNeeded(result);
            // Server errors such as 401 or 500 still count as a working connection; only
            // HttpRequestException and TimeoutRejectedException push false.
            successSubject.OnNext(!IsConnectionRelatedException(result.Exception)); //don't automatically retry -> let user make decision
            return result;
        }

        private bool IsConnectionRelatedException(Exception ex)
        {
            if (!ex.IsDefault())
            {
                LoggerEx.Logger(this).Debug("Exception type: {Exception}", ex?.GetType().Name);
            }

            // Only the outer exception type decides the result; the inner exceptions of an
            // AggregateException are logged but not tested.
            if (ex is AggregateException aEx)
            {
                aEx.InnerExceptions.ForEach(inner =>
                {
                    LoggerEx.Logger(this).Debug("Exception type: {Exception}", inner.GetType().Name);
                });
            }

            return ex is HttpRequestException || ex is TimeoutRejectedException;
        }

        public async Task<ResponseInfo<TResult>> TryRequestAsync<TResult>(Func<CancellationToken, Task<TResult>> unsafeRequest,
            bool needRetry = true, int timeoutSeconds = 10, bool autoRefreshTokens = true, CancellationToken cancellationToken = default, int maxAttempts = 4)
        {
            var policy = GetPolicy(needRetry, autoRefreshTokens, timeoutSeconds, maxAttempts);
            ResponseInfo<TResult> result;
            try
            {
                var resp = await policy.ExecuteAsync(async ct =>
                {
                    ct.ThrowIfCancellationRequested();
                    return await unsafeRequest(ct);
                }, cancellationToken: cancellationToken);

                // Same flow as the DefaultResponse overload, but the delegate's whole return value
                // becomes Result.
                result = new ResponseInfo<TResult>(resp, statusCode: HttpStatusCode.OK);
            }
            catch (RestException ex)
            {
                result = new ResponseInfo<TResult>(uri: ex.Uri, error: ex.Error, statusCode: ex.StatusCode, exception: ex);
            }
            catch (ApiException ex)
            {
                result = new ResponseInfo<TResult>(uri: ex.Uri, statusCode: ex.StatusCode, exception: ex);
            }
            catch (Exception e)
            {
                result = new ResponseInfo<TResult>(exception: e);
            }
            
            LogoutIfNeeded(result);
            successSubject.OnNext(!IsConnectionRelatedException(result.Exception)); //don't automatically retry -> let user make decision
            return result;
        }

        /// <summary>
        /// Same flow for calls with no payload, so a successful result carries only a status code.
        /// </summary>
        public async Task<ResponseInfo> TryRequestAsync(Func<CancellationToken, Task> unsafeRequest,
            bool needRetry = true, int timeoutSeconds = 10, bool autoRefreshTokens = true, CancellationToken cancellationToken = default, int maxAttempts = 4)
        {
            var policy = GetPolicy(needRetry, autoRefreshTokens, timeoutSeconds, maxAttempts);
            ResponseInfo result;
            try
            {
                await policy.ExecuteAsync(async ct =>
                {
                    ct.ThrowIfCancellationRequested();
                    await unsafeRequest(ct);
                }, cancellationToken: cancellationToken);
                
                result = new ResponseInfo(statusCode: HttpStatusCode.NoContent); //NoContent to detect OK
            }
            catch (RestException ex)
            {
                result = new ResponseInfo(error: ex.Error, uri: ex.Uri, statusCode: ex.StatusCode, exception: ex);
            }
            catch (ApiException ex)
            {
                result = new ResponseInfo(uri: ex.Uri, statusCode: ex.StatusCode, exception: ex);
            }
            catch (Exception e)
            {
                result = new ResponseInfo(exception: e);
            }
            
            LogoutIfNeeded(result);
            successSubject.OnNext(!IsConnectionRelatedException(result.Exception)); //don't automatically retry -> let user make decision
            return result;
        }

        /// <summary>
        /// Non-positive timeouts are clamped to 0. The 10-second timeout and the 4-attempt retry
        /// policy are cached in fields and shared; any other timeout or attempt count builds a new
        /// policy per call.
        /// </summary>
        private AsyncPolicy GetPolicy(bool needRetry = false, bool handleUnauthorizedCode = true, int timeoutSeconds = 10, int maxAttempts = 4)
        {
            timeoutSeconds = timeoutSeconds <= 0 ? 0 : timeoutSeconds;
            // Only exactly 10 seconds uses the cached field; every other value builds a new
            // policy. The pessimistic strategy stops waiting when time is up even if the delegate
            // ignores its token.
            var timeoutPolicy =
                timeoutSeconds != 10
                    ? Policy.TimeoutAsync(timeoutSeconds, TimeoutStrategy.Pessimistic)
                    : timeOutPolicy ?? (timeOutPolicy = Policy.TimeoutAsync(timeoutSeconds, TimeoutStrategy.Pessimistic));

            //Refit ApiException containts StatusCode with Gateway or Request timeout 
            var retry = maxAttempts == 4 && retryPolicy != null ? retryPolicy : Policy
                .Handle<ApiException>(ex => ex.StatusCode == HttpStatusCode.GatewayTimeout || ex.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<TimeoutException>()
                .Or<TimeoutRejectedException>()
                .WaitAndRetryAsync(
                    // The waits are 1 s, 2 s and then 4 s for every later retry.
                    maxAttempts - 1, attempt => TimeSpan.FromSeconds(Math.Pow(2, Math.Min(attempt, 3) - 1)),
                    (ex, span) =>
                    {
                        // Each retry pushes a failure flag, so Connectivity can show Unstable
                        // while retries are still running.
                        successSubject.OnNext(false);
                    });
            // A maxAttempts other than 4 never touches the cache, so a custom call does not change
            // the default policy.
            if (maxAttempts == 4) retryPolicy = retry;

            
            // The retry wraps the timeout, so each attempt gets its own time limit and a
            // TimeoutRejectedException from one attempt triggers the next. With maxAttempts 4 that
            // is up to four attempts in all. Without retry, the bare timeout runs once.
            return needRetry ? Policy.WrapAsync(retry, timeoutPolicy) : (AsyncPolicy)timeoutPolicy;
        }

        private void LogoutIfNeeded(ResponseInfo resp)
        {
            // A null response is ignored.
            if (resp?.IsUnauthorized == true)
            {
                tokenProvider.ProcessUnauthorized();
            }
        }
    }
}
