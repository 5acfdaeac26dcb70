/*
 * Tests push notifications end to end through the shared phone session. A push command injects a
 * notification's additional data the way the push service hands it in. The tests then watch the
 * overlay, the bell badge, the local notification cache and the pages an opened push leads to. The
 * helpers poll the screen, or a condition, every 200 ms with a 30 s limit, and fail with the
 * screen or a message. Two tests run without the UI: one converts notification objects to
 * PushNotificationData directly, the other runs IntentManager over stub strategies and checks
 * which strategies claim which notification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using SylaLia.V2;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms;
using Xunit;
using Xunit.Sdk;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>Push notifications and the notifications list.</summary>
    public class JobsNotificationTests
    {
        /// <summary>
        /// The signed-in user's expected id at the push service, checked both as the external id
        /// and as the userId tag.
        /// </summary>
        private const string UserId = "10000000-0000-4000-8000-000000000001";
        /// <summary>
        /// Used with Multiline, so the $ ends at the overlay header's own line.
        /// </summary>
        private const string Overlay = "text \"Notification\"$";
        /// <summary>
        /// With a badge the bell's line ends in " (badge)"; without one it ends right after this
        /// text.
        /// </summary>
        private const string Bell = "TouchableIconControlLight Notifications";

        /// <summary>A push as the service hands it in (additional data), with its own id and title.</summary>
        private static Guid Push(string title, string scheduleType, string eventId, bool opened = false)
        {
            // A new id for each push, so the stored copy can be found by it even when titles
            // repeat.
            var id = Guid.NewGuid();
            // The doubled braces are literal JSON braces; opened true makes the push act as tapped
            // in the system tray, and eventTime is the current UTC time in round-trip format.
            Phone.Command($"push {{\"opened\":{(opened ? "true" : "false")},\"messageId\":\"{id}\",\"notifyEventType\":\"Upcoming\",\"scheduleType\":\"{scheduleType}\","
                          + $"\"scheduleSubType\":1,\"eventId\":\"{eventId}\",\"eventName\":\"{title}\",\"eventTime\":\"{DateTime.UtcNow:O}\",\"body\":\"{title} body\"}}");
            return id;
        }

        /// <summary>
        /// Unlike WaitFor, this fails if the pattern is still on the screen after the limit, and
        /// reports that screen.
        /// </summary>
        private static void Gone(string pattern, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            // Multiline lets ^ and $ match at each line of the screen dump.
            while (Regex.IsMatch(Show(), pattern, RegexOptions.Multiline))
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new XunitException($"/{pattern}/ stays on the screen:\n{Show()}");
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Waits until the top page's overlays have slid in or out, as a user sees them: each is shown, or hidden for good
        /// (an overlay that leaves on hide is gone from the page).
        /// </summary>
        private static void Settled() => Until(() => Phone.Do(() => Descendants(((NavigationPage)Application.Current.MainPage).CurrentPage).OfType<IBaseOverlay>()
            .All(o => o.ViewModel is BaseOverlayVm { OverlayState: OverlayState.Shown } || !o.RemoveOnHide && !o.View.IsVisible)), "the overlays keep moving");

        /// <summary>
        /// A depth-first walk over logical children, the element itself first, so overlays nested
        /// anywhere under the page are found.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        private static void Until(Func<bool> condition, string what)
        {
            // The condition is checked before the first sleep, so one that already holds returns
            // at once.
            for (var watch = Stopwatch.StartNew(); !condition(); Thread.Sleep(200))
            {
                if (watch.Elapsed.TotalSeconds > 30) throw new XunitException(what);
            }
        }

        [Fact]
        public void SigningInRegistersTheUserAtThePushServiceAndLogoutRemovesIt()
        {
            Home();
            // Registration at the push service follows sign-in without being awaited here, so it
            // is polled.
            Until(() => OneSignal.Current.ExternalUserId == UserId, "no external user id at the push service");
            // GetValueOrDefault gives null for a missing tag, so an absent tag just keeps the poll
            // going.
            Until(() => OneSignal.Current.Tags.GetValueOrDefault("userId") == UserId && OneSignal.Current.Tags.GetValueOrDefault("group_user") == "true", "no user tags");

            Tap("TouchableIconControlLight Menu");
            Tap("text \"Settings\"");
            Tap("text \"Logout\"");
            Tap("button \"Confirm\"");
            WaitFor("^== AuthorizationPage");
            // Logout must clear the external id and every tag, not just one of them.
            Until(() => OneSignal.Current.ExternalUserId == null && OneSignal.Current.Tags.Count == 0, "the push service still links the user");
        }

        [Fact]
        public void AnIncomingPushShowsForItsTimeThenIsStoredAndTheBellShowsIt()
        {
            Home();
            var id = Push("Lab starts soon", "Lesson", "60000000-0000-4000-8000-000000000002");
            var overlay = WaitFor("text \"Lab starts soon\"");
            Assert.Matches(new Regex(Overlay, RegexOptions.Multiline), overlay);
            Assert.Contains("text \"Lab starts soon body\"", overlay);
            // The lesson type shows as "Online lesson" in the overlay.
            Assert.Contains("text \"Online lesson\"", overlay);

            // The overlay leaves by itself after its display time; only then does the bell get its
            // badge.
            Gone(Overlay);
            WaitFor($"{Bell} \\(badge\\)$");
            var cache = CompositionRoot.Resolve<ITemporalDbCache<Guid, PushNotificationData>>();
            PushNotificationData stored = null;
            // The push is looked up by its own id and polled, because the cache write may come
            // after the overlay.
            Until(() => (stored = cache.GetByKeyAsync(id).GetAwaiter().GetResult()) != null, "the notification is not in the local store");
            Assert.Equal("Lab starts soon", stored.EventName);
            // The stored time must be under a minute old but more than two seconds old, now that
            // the overlay has shown and left.
            Assert.True(DateTimeOffset.UtcNow - stored.ReceiveTimestamp < TimeSpan.FromMinutes(1) && stored.ReceiveTimestamp < DateTimeOffset.UtcNow - TimeSpan.FromSeconds(2));
        }

        [Fact]
        public void OpeningAPushOpensTheHomeworkOrTestItNames()
        {
            Home();
            // A push the user taps in the system tray.
            Push("New homework", "Homework", "80000000-0000-4000-8000-000000000001", opened: true);
            // A push opened from the tray goes straight to its homework and shows no overlay,
            // which the next assert checks.
            WaitFor("^== HomeworkProcessingPage");
            WaitFor("text \"Exercises 214-220\"");
            Assert.DoesNotContain("New homework", Show());
            Phone.Command("back");
            WaitFor("^== HomePage");

            // A push the user taps while it shows in the app.
            Push("Quiz is on", "Test", "70000000-0000-4000-8000-000000000001");
            // Tapping the in-app overlay opens the test the push names.
            Tap("text \"Quiz is on\"");
            WaitFor("^== TestDetailsPage");
            WaitFor("text \"Quadratic equations: quiz\"");
            Phone.Command("back");
            WaitFor("^== HomePage");
            // The tapped overlay has left Home (while it is there, it holds back new pushes).
            Settled();
        }

        [Fact]
        public void TheListOpensDismissesAndClearsItsNotificationsAndTheBadgeFollows()
        {
            Home();
            // The first is shown; the others arrive while it shows, so they go to the list at once.
            Push("Pendulum lab today", "Lesson", "60000000-0000-4000-8000-000000000002");
            WaitFor("text \"Pendulum lab today\"");
            // These arrive while the first push shows, so they go straight to the list with no
            // overlay of their own.
            Push("Second note", "Lesson", "60000000-0000-4000-8000-000000000002");
            Push("Third note", "Lesson", "60000000-0000-4000-8000-000000000002");
            Gone(Overlay);

            Tap(Bell);
            WaitFor("text \"Third note\"");
            // Settled makes sure the list has finished sliding in before the screen is read.
            Settled();
            var list = Show();
            Assert.Contains("text \"Pendulum lab today\"", list);
            Assert.Contains("text \"Second note\"", list);
            // Opening an item from the list also removes it, as the second visit shows.
            Tap("text \"Pendulum lab today\"");
            WaitFor("^== LessonDetailsPage");
            WaitFor("text \"Lab: the pendulum\"");
            Phone.Command("back");
            WaitFor("^== HomePage");
            Settled();

            Tap(Bell);
            WaitFor("text \"Third note\"");
            Settled();
            Assert.DoesNotContain("Pendulum lab today", Show());
            // The swipe command takes the line's number, and its reply starts with "swiped up"
            // when the gesture was made.
            Assert.StartsWith("swiped up", Phone.Command($"swipe {Line("text \"Second note\"")} up"));
            Gone("text \"Second note\"");
            Assert.Contains("text \"Third note\"", Show());

            // Trash clears the whole list; the bell's line then ends with no badge.
            Tap("TouchableIconControl Trash");
            WaitFor("text \"There are no notifications to show.\"");
            WaitFor($"{Bell}$");
            Phone.Command("back");
            Gone("text \"Notifications\"$");
        }

        [Fact]
        public void APushIsReadFromItsDataWithAnyKeyCaseAndEmptyValuesAndUnreadableOnesAreDropped()
        {
            // Wraps the data as the SDK delivers it, with body "Body" and an optional notification
            // id.
            static OSNotification Of(Dictionary<string, object> data, string notificationId = null) =>
                new OSNotification { payload = new OSNotificationPayload { notificationID = notificationId, body = "Body", additionalData = data } };

            var eventId = Guid.NewGuid();
            // The keys are in mixed case and the values of mixed kinds: scheduleType "2" reads as
            // Test, the subtype is a long, and the strings "null" and "<null>" read as missing.
            var read = (PushNotificationData)Of(new Dictionary<string, object>
            {
                { "MessageId", "null" }, { "NOTIFYEVENTTYPE", "GradePublished" }, { "scheduleType", "2" }, { "scheduleSubType", 1L },
                { "eventId", eventId.ToString() }, { "eventName", "Quiz" }, { "eventTime", "2026-01-02T10:00:00" }, { "message", "<null>" },
                { "groupId", "" },
            }, "a0000000-0000-4000-8000-00000000000a");
            // With messageId "null", the id comes from the notification's own id.
            Assert.Equal(Guid.Parse("a0000000-0000-4000-8000-00000000000a"), read.Id);
            Assert.Equal(NotifyEventType.GradePublished, read.EventType);
            Assert.Equal(ScheduleEventType.Test, read.ScheduleEventType);
            Assert.Equal(((TestType)1).Localized(), read.ScheduleSubTypeStr);
            Assert.Equal(eventId, read.EventId);
            // An eventTime with no zone is read as UTC, so 10:00 stays 10:00 UTC.
            Assert.Equal(new DateTime(2026, 1, 2, 10, 0, 0, DateTimeKind.Utc), read.EventTime.ToUniversalTime());
            Assert.Equal("Body", read.Body);
            Assert.Equal(string.Empty, read.OptionalMessage);
            Assert.Equal(string.Empty, read.GroupId);

            // With neither a messageId nor a notification id, a new non-empty id is made; with no
            // subtype its text is empty.
            var withoutIds = (PushNotificationData)Of(new Dictionary<string, object> { { "notifyEventType", "New" }, { "scheduleType", "Lesson" }, { "eventTime", "2026-01-02T10:00:00Z" } });
            Assert.NotEqual(Guid.Empty, withoutIds.Id);
            Assert.Equal(string.Empty, withoutIds.ScheduleSubTypeStr);

            // Missing notifyEventType or eventTime makes the data unreadable, so the conversion
            // gives null, as it does for empty data and a null notification.
            Assert.Null((PushNotificationData)Of(new Dictionary<string, object> { { "scheduleType", "Lesson" }, { "eventTime", "2026-01-02T10:00:00Z" } }));
            Assert.Null((PushNotificationData)Of(new Dictionary<string, object> { { "notifyEventType", "New" }, { "scheduleType", "Lesson" } }));
            Assert.Null((PushNotificationData)Of(new Dictionary<string, object>()));
            Assert.Null((PushNotificationData)(OSNotification)null);
        }

        [Fact]
        public async Task AnIntentGoesToTheFirstStrategyThatClaimsItAndOnlyAStrategyOfItsTypeClaimsIt()
        {
            var handled = new List<string>();
            var manager = new IntentManager(new IIntentStrategy[]
            {
                new Strategy("lesson", i => i.ScheduleEventType == ScheduleEventType.Lesson, handled),
                new Strategy("any", _ => true, handled),
                new Strategy("also any", _ => true, handled),
            });

            // Lesson goes to the first strategy and Test to "any", so "also any" never handles
            // anything; null goes to none of them.
            await manager.Perform(PushNotificationData.Stub(scheduleEventType: ScheduleEventType.Lesson));
            await manager.Perform(PushNotificationData.Stub(scheduleEventType: ScheduleEventType.Test));
            await manager.Perform(null);
            Assert.Equal(new[] { "lesson", "any" }, handled);
            // With no strategies at all, Perform must still complete without throwing.
            await new IntentManager(Array.Empty<IIntentStrategy>()).Perform(PushNotificationData.Stub());

            var test = PushNotificationData.Stub(scheduleEventType: ScheduleEventType.Test);
            var testWithoutEvent = PushNotificationData.Stub(scheduleEventType: ScheduleEventType.Test);
            // Without an event id, the test strategy must decline the intent.
            testWithoutEvent.EventId = Guid.Empty;
            // The nulls are enough here because only IsApplicableFor runs, and it decides from the
            // intent alone.
            Assert.True(new OpenTestStrategy(null, null, null).IsApplicableFor(test));
            Assert.False(new OpenTestStrategy(null, null, null).IsApplicableFor(testWithoutEvent));
            Assert.False(new OpenLessonStrategy(null, null, null).IsApplicableFor(test));
            Assert.False(new OpenHomeworkStrategy(null, null, null).IsApplicableFor(test));
        }

        /// <summary>
        /// Claims intents through the given predicate and records its name when it handles one, so
        /// the order of handling can be asserted.
        /// </summary>
        private sealed class Strategy : IIntentStrategy
        {
            private readonly string name;
            private readonly Func<IIntentInfo, bool> claims;
            private readonly List<string> handled;

            public Strategy(string name, Func<IIntentInfo, bool> claims, List<string> handled)
            {
                this.name = name;
                this.claims = claims;
                this.handled = handled;
            }

            public bool IsApplicableFor(IIntentInfo info) => claims(info);

            public Task Handle(IIntentInfo info)
            {
                handled.Add(name);
                return Task.CompletedTask;
            }
        }
    }
}
