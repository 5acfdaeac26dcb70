/*
 * Keeps one SignalR connection to the test tracker hub for a schedule item and exposes the
 * server's replies as an observable. Start returns a subject at once and connects in the
 * background. Hub handlers push pong, join, warning and error replies into that subject, and an
 * abnormal close ends it with OnError. Send and Ping use the same hub, and Send is held back by a
 * semaphore that Start opens only once the connection is up. Dispose tears everything down through
 * one composite disposable, in the order the pieces were added.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.Models.Schedule;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;

namespace SylaLia.V2.Services.ClassroomTrackerClient
{
    public class ClassroomTrackerClient : IClassroomTrackerClient, IDisposable
    {
        private const string TestTrackerPath = "/api/v2/test_tracker";

        private const string PingMethodName = "Ping";
        private const string CancelLogTemplate = "{Method} operation cancelled";
        private const string LogSendTemplate = "Sending {Event} {Mess}";

        /// <summary>
        /// Current subscriber sink, set by Start and cleared during teardown; replies that arrive
        /// after that are dropped by the null checks.
        /// </summary>
        private IObserver<TrackerResponse> _observer;

        /// <summary>
        /// Starts with no free slot and a maximum of one, so every Send waits until Start releases
        /// it after the hub connects, and afterwards sends run one at a time. If the connection
        /// never starts, Send can leave the wait only through its own token.
        /// </summary>
        private readonly SemaphoreSlim _sendLock = new(0, 1);
        private readonly CancellationTokenSource _cancellationTokenSource = new();
        private readonly JsonSerializerOptions jsonOptions = BaseServiceBuilder.JsonOptions;
        private readonly CompositeDisposable _lifetime = new();

        private readonly IScheduleItem _schedule;
        private readonly ITokenProvider _tokenProvider;
        private readonly Serilog.ILogger logger;

        private HubConnection _hub;

        public ClassroomTrackerClient(IScheduleItem schedule, ITokenProvider tokenProvider)
        {
            logger = LoggerEx.Logger<ClassroomTrackerClient>(this);

            _tokenProvider = tokenProvider;

            _schedule = schedule;

            // Registered first, so disposal cancels the token before the semaphore and the hub are
            // disposed, and a pending StartAsync or Send wait ends with a cancellation.
            _lifetime.Add(Disposable.Create(() =>
            {
                if (_cancellationTokenSource is null)
                {
                    return;
                }

                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
            }));

            _lifetime.Add(_sendLock);
        }

        /// <summary>
        /// Returns the subject before connecting, so a caller can subscribe first; connection
        /// failures arrive later as OnError rather than as a thrown exception.
        /// </summary>
        public IObservable<TrackerResponse> Start()
        {
            var observer = new Subject<TrackerResponse>();
            _observer = observer;

            _ = Task.Run(async () =>
            {
                try
                {
                    _hub = CreateHub();

                    if (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        await _hub.StartAsync(_cancellationTokenSource.Token);
                    }

                    // The teardown lambda is async, so the composite runs it without waiting:
                    // Dispose returns before the hub is disposed, and the observer completes about
                    // 500 ms later. If the composite is already disposed, Rx runs this item at
                    // once when it is added.
                    _lifetime.Add(Disposable.Create(async () =>
                    {
                        if (!_hub.IsDefault())
                        {
                            _hub.Closed -= ConnectionClosedHandler;
                            await _hub.DisposeAsync();
                        }

                        await Task.Delay(500);
                        _observer?.OnCompleted();
                        _observer = null;
                    }));

                    // Opens the send slot only after the hub has connected; any exception above
                    // skips this, so the slot stays closed.
                    _sendLock.Release();
                }
                catch (OperationCanceledException)
                {
                    logger.Information(CancelLogTemplate, "Start");
                }
                catch (Exception e)
                {
                    // Errors from building or connecting reach subscribers after a 500 ms delay
                    // and are also logged.
                    await Task.Delay(500);
                    _observer?.OnError(e); 
                    logger.Error(e);
                }
            });

            return observer;
        }

        /// <summary>
        /// Fire-and-forget: the hub call is cancelled after cancelAfter, and any failure, including
        /// that timeout, is only logged; the server's answer comes back separately as a pong in the
        /// observable.
        /// </summary>
        public void Ping(TimeSpan cancelAfter)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    using var ctx = new CancellationTokenSource(cancelAfter);

                    if (_lifetime.IsDisposed)
                    {
                        return;
                    }

                    await _hub.InvokeAsync(PingMethodName, ctx.Token);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            });
        }

        /// <summary>
        /// Returns true only after the message has been handed to the hub; Unknown events, a
        /// disposed client, cancellation and hub errors all give false, the last two after logging.
        /// </summary>
        public async Task<bool> Send(TrackerEventType eventType, ITrackEventMetadata metadata = null, CancellationToken ct = default)
        {
            if (eventType == TrackerEventType.Unknown || _lifetime.IsDisposed)
            {
                return false;
            }

            var slotTaken = false;
            try
            {
                await _sendLock.WaitAsync(ct);
                slotTaken = true;

                ct.ThrowIfCancellationRequested();

                var meta = string.Empty;
                if (metadata is not null)
                {
                    // Serializes with the runtime type so that the members of the concrete
                    // metadata class are written, not just those of the interface; without
                    // metadata an empty string is sent.
                    meta = JsonSerializer.Serialize(metadata, metadata.GetType(), jsonOptions);
                }

                ct.ThrowIfCancellationRequested();

                await _hub.SendAsync("StudentAppMessage", new TrackerRequest(_schedule.Id, eventType, meta), ct);
                logger.Information(LogSendTemplate, eventType, "Completed");

                return true;
            }
            catch (OperationCanceledException)
            {
                logger.Debug(CancelLogTemplate, "Send");
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            finally
            {
                // Gives the slot back only when this send actually took it.
                if (slotTaken)
                {
                    _sendLock.Release();
                }
            }

            return false;
        }

        private Task ConnectionClosedHandler(Exception ex)
        {
            // SignalR passes a null exception when the connection closes normally, so only an
            // abnormal close is forwarded as an error.
            if (!ex.IsDefault())
            {
                _observer?.OnError(ex);
                logger.Error(ex);
            }

            return Task.CompletedTask;
        }

        private void SubscribeHub(HubConnection hub)
        {
            // Each hub method name maps to one response type; Pong carries no payload, so an empty
            // response object is created for it.
            hub.On("Pong", () =>
            {
                OnNextResponse(new TrackerPongResponse());
            });
            hub.On<TrackerJoinInfoResponse>("StudentJoinResponse", OnNextResponse);
            hub.On<TrackerWarningResponse>("StudentWarningResponse", OnNextResponse);
            hub.On<TrackerErrorResponse>("Error", OnNextResponse);

            // Unhooked by the teardown that Start registers, before the hub is disposed.
            hub.Closed += ConnectionClosedHandler;
        }

        private HubConnection CreateHub()
        {
            // This local shadows the field; Start stores the returned connection in the field.
            var _hub = new HubConnectionBuilder()
                .WithUrl(
                    $"{BaseServiceBuilder.MainBaseUrl}{TestTrackerPath}",
                    options =>
                    {
                        // SignalR calls this provider when it connects, so the token current at
                        // that moment is used.
                        options.AccessTokenProvider = async () => 
                            (string) _tokenProvider.AuthorizationToken;
                    })
                .AddJsonProtocol(options =>
                {
                    // Hub payloads use the same JSON options as the metadata serialization in
                    // Send.
                    options.PayloadSerializerOptions = jsonOptions;
                })
                .ConfigureLogging(
                    logging =>
                    {
                        logging.SetMinimumLevel(LogLevel.Trace);
                        logging.AddSerilog();
                    })
                .WithAutomaticReconnect()
                .Build();

            if (_hub.IsDefault())
                throw new ApplicationException("ClassroomTrackerClient, _hub is default after build!");

            // The handshake fails after 5 seconds, and the connection counts as lost if no server
            // message arrives within 15 seconds, which then hands over to the automatic reconnect.
            _hub.HandshakeTimeout = TimeSpan.FromSeconds(5);
            _hub.ServerTimeout = TimeSpan.FromSeconds(15);

            SubscribeHub(_hub);

            return _hub;
        }

        private void OnNextResponse(TrackerResponse response)
        {
            _observer?.OnNext(response);
        }

        /// <summary>
        /// Cancels the token, disposes the semaphore and starts the hub teardown; the observer
        /// completes asynchronously afterwards.
        /// </summary>
        public void Dispose()
        {
            _lifetime.Dispose();

            logger.Information("is disposed");
        }
    }
}
