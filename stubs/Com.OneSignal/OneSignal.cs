// Stand-in for the OneSignal push service (Com.OneSignal.OneSignal.Current): init, handlers, registration, the
// external user id and tags are recorded (and printed); pushes come from the start (`push JSON`) or a test through
// Deliver/DeliverJson and reach the app's received or opened handler as the service would deliver them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal
{
    public static class OneSignal
    {
        private static readonly Lazy<OneSignalService> current = new Lazy<OneSignalService>(() => new OneSignalService());

        public static OneSignalService Current => current.Value;
    }

    /// <summary>The builder that StartInit returns; EndInit hands the settings and handlers to the service.</summary>
    public class OneSignalBuilder
    {
        private readonly OneSignalService service;

        internal OneSignalBuilder(OneSignalService service, string appId)
        {
            this.service = service;
            AppId = appId;
        }

        internal string AppId { get; }
        internal Dictionary<string, bool> SettingsValues { get; private set; } = new Dictionary<string, bool>();
        internal Action<OSNotification> Received { get; private set; }
        internal Action<OSNotificationOpenedResult> Opened { get; private set; }
        internal OSInFocusDisplayOption InFocusDisplay { get; private set; } = OSInFocusDisplayOption.InAppAlert;

        public OneSignalBuilder Settings(Dictionary<string, bool> settings)
        {
            SettingsValues = new Dictionary<string, bool>(settings ?? new Dictionary<string, bool>());
            return this;
        }

        public OneSignalBuilder HandleNotificationReceived(Action<OSNotification> handler)
        {
            Received = handler;
            return this;
        }

        public OneSignalBuilder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
        {
            Opened = handler;
            return this;
        }

        public OneSignalBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            InFocusDisplay = display;
            return this;
        }

        public void EndInit() => service.EndInit(this);
    }

    public class OneSignalService
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, string> tags = new Dictionary<string, string>();
        private readonly List<(OSNotification notification, bool opened)> pending = new List<(OSNotification, bool)>();
        private readonly List<Action<string, string>> idsCallbacks = new List<Action<string, string>>();
        private OneSignalBuilder init;

        internal OneSignalService()
        {
        }

        /// <summary>Where the service prints what the app told it; the console unless set.</summary>
        public System.IO.TextWriter Output { get; set; } = Console.Out;

        public string AppId => init?.AppId;

        public bool IsInitialized => init != null;

        public IReadOnlyDictionary<string, bool> InitSettings => init?.SettingsValues;

        public OSInFocusDisplayOption? InFocusDisplay => init?.InFocusDisplay;

        public bool IsRegisteredForPush { get; private set; }

        /// <summary>This install's id at the service, made when the app registers for pushes.</summary>
        public string PlayerId { get; private set; }

        /// <summary>The device's push token, made when the app registers for pushes.</summary>
        public string PushToken { get; private set; }

        public string ExternalUserId { get; private set; }

        public IReadOnlyDictionary<string, string> Tags
        {
            get
            {
                lock (sync)
                {
                    return new Dictionary<string, string>(tags);
                }
            }
        }

        public OneSignalBuilder StartInit(string appId)
        {
            if (string.IsNullOrWhiteSpace(appId))
            {
                throw new ArgumentException("The OneSignal app id is empty", nameof(appId));
            }

            return new OneSignalBuilder(this, appId);
        }

        internal void EndInit(OneSignalBuilder builder)
        {
            List<(OSNotification notification, bool opened)> queued;
            lock (sync)
            {
                init = builder;
                queued = pending.ToList();
                pending.Clear();
            }

            Print($"init app {builder.AppId}, in-focus display {builder.InFocusDisplay}, settings {string.Join(", ", builder.SettingsValues.Select(s => $"{s.Key}={s.Value}"))}");
            // Pushes that came before the app set its handlers reach them now, as on a start from a tapped push.
            foreach (var (notification, opened) in queued)
            {
                _ = Dispatch(builder, notification, opened);
            }
        }

        public void RegisterForPushNotifications()
        {
            List<Action<string, string>> callbacks;
            lock (sync)
            {
                if (!IsRegisteredForPush)
                {
                    IsRegisteredForPush = true;
                    PlayerId = Guid.NewGuid().ToString();
                    PushToken = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant()
                                + Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
                }

                callbacks = idsCallbacks.ToList();
                idsCallbacks.Clear();
            }

            Print($"registered for pushes: player {PlayerId}");
            foreach (var callback in callbacks)
            {
                CallIds(callback);
            }
        }

        /// <summary>The callback gets the player id and push token once the install is registered.</summary>
        public void IdsAvailable(Action<string, string> callback)
        {
            if (callback == null)
            {
                return;
            }

            lock (sync)
            {
                if (!IsRegisteredForPush)
                {
                    idsCallbacks.Add(callback);
                    return;
                }
            }

            CallIds(callback);
        }

        public void SetExternalUserId(string externalId)
        {
            ExternalUserId = externalId;
            Print($"external user id {externalId}");
        }

        /// <summary>The callback gets whether the id was removed.</summary>
        public void RemoveExternalUserId(Action<bool> completion)
        {
            var had = ExternalUserId != null;
            ExternalUserId = null;
            Print("external user id removed");
            completion?.Invoke(had);
        }

        public void SendTags(Dictionary<string, string> newTags)
        {
            if (newTags == null)
            {
                return;
            }

            lock (sync)
            {
                foreach (var tag in newTags)
                {
                    tags[tag.Key] = tag.Value;
                }
            }

            Print($"tags sent: {string.Join(", ", newTags.Select(t => $"{t.Key}={t.Value}"))}");
        }

        public void DeleteTags(IList<string> keys)
        {
            if (keys == null)
            {
                return;
            }

            lock (sync)
            {
                foreach (var key in keys)
                {
                    tags.Remove(key);
                }
            }

            Print($"tags deleted: {string.Join(", ", keys)}");
        }

        /// <summary>
        /// Hands in a push. Not opened: the app's received handler gets it (the app is running when a push
        /// arrives). Opened: the user tapped it in the tray, and the opened handler gets it. Before the app has
        /// set its handlers, it waits for EndInit. The task ends when the handler has been called.
        /// </summary>
        public Task Deliver(OSNotification notification, bool opened = false)
        {
            if (notification?.payload == null)
            {
                throw new ArgumentException("A push needs a payload", nameof(notification));
            }

            OneSignalBuilder handlers;
            lock (sync)
            {
                handlers = init;
                if (handlers == null)
                {
                    pending.Add((notification, opened));
                }
            }

            if (handlers == null)
            {
                Print($"push {notification.payload.notificationID} waits for the app to init");
                return Task.CompletedTask;
            }

            return Dispatch(handlers, notification, opened);
        }

        /// <summary>
        /// Hands in a push written as JSON (the start's `push JSON`): either the payload's own fields
        /// ({"notificationID", "title", "body", "additionalData": {...}}) or just the additional data, whose "body"
        /// and "title" then also give the payload's. A top-level "opened": true delivers it as tapped.
        /// </summary>
        public Task DeliverJson(string json)
        {
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("A push is a JSON object", nameof(json));
            }

            var opened = root.TryGetProperty("opened", out var openedElement) && openedElement.ValueKind == JsonValueKind.True;
            JsonElement data;
            var hasData = root.TryGetProperty("additionalData", out data) && data.ValueKind == JsonValueKind.Object;
            var additional = new Dictionary<string, object>();
            foreach (var property in (hasData ? data : root).EnumerateObject())
            {
                if (!hasData && property.NameEquals("opened"))
                {
                    continue;
                }

                additional[property.Name] = ToValue(property.Value);
            }

            string Text(string name) => root.TryGetProperty(name, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;

            var payload = new OSNotificationPayload
            {
                notificationID = Text("notificationID") ?? Guid.NewGuid().ToString(),
                title = Text("title"),
                body = Text("body"),
                additionalData = additional,
            };
            return Deliver(new OSNotification { payload = payload }, opened);
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out var whole) ? whole : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                default:
                    return element.GetRawText();
            }
        }

        private Task Dispatch(OneSignalBuilder handlers, OSNotification notification, bool opened)
        {
            Print($"push {notification.payload.notificationID} {(opened ? "opened" : "received")}");
            // The service calls the app from its own thread, not the UI thread.
            return Task.Run(() =>
            {
                if (opened)
                {
                    notification.shown = true;
                    handlers.Opened?.Invoke(new OSNotificationOpenedResult { notification = notification });
                }
                else
                {
                    notification.isAppInFocus = true;
                    notification.shown = handlers.InFocusDisplay != OSInFocusDisplayOption.None;
                    handlers.Received?.Invoke(notification);
                }
            });
        }

        private void CallIds(Action<string, string> callback)
        {
            var playerId = PlayerId;
            var token = PushToken;
            Task.Run(() => callback(playerId, token));
        }

        private void Print(string line)
        {
            var output = Output ?? Console.Out;
            lock (sync)
            {
                output.WriteLine("[onesignal] " + line);
                output.Flush();
            }
        }
    }
}
