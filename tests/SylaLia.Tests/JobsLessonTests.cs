/*
 * UI tests for lessons, run on the simulated phone through the PhoneSession helpers: they open a
 * lesson from Home, tap its attachments into the file cache and open them, and drive the lesson's
 * video call page through its web view's navigation events. Other tests skip the UI and build
 * lesson and call view models with the app's own factories, to check link checks and call state
 * directly. The helpers at the end all poll. Until retries a condition, TapUntil repeats a tap
 * until the app answers, and Printout copies what the phone prints so a line can be matched.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using SylaLia.V2;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views;
using Xamarin.Forms;
using Xamarin.Essentials.Host;
using Xunit;
using Xunit.Sdk;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>Lesson details, their attachments and the lesson's video call, from Home.</summary>
    [Collection("Jobs lesson")]
    public class JobsLessonTests
    {
        /// <summary>
        /// Keys of lessons and attachments that the lesson service and the file cache are queried
        /// by; they must match the data the app loads.
        /// </summary>
        private static readonly Guid LiveCampusLesson = Guid.Parse("60000000-0000-4000-8000-000000000001");
        private static readonly Guid PendulumLab = Guid.Parse("60000000-0000-4000-8000-000000000002");
        private static readonly Guid PendulumLabPdf = Guid.Parse("50000000-0000-4000-8000-000000000004");
        private static readonly Guid PendulumGraph = Guid.Parse("50000000-0000-4000-8000-000000000009");
        private static readonly Guid LabFeedback = Guid.Parse("50000000-0000-4000-8000-000000000010");
        private static readonly Guid LiveOtherLesson = Guid.Parse("60000000-0000-4000-8000-000000000005");

        [Fact]
        public void LessonDetailsShowTheLessonItsGradeAndTheTeachersComment()
        {
            // A main thread whose UI culture has drifted from the app's gets the app's back when a list lays out its items.
            Phone.Do(() => Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("fr-FR"));
            OpenLesson("Lab: the pendulum");
            WaitFor("text \"Measuring g with a pendulum\"");
            WaitFor("text \"Pendulum lab.pdf\"");
            WaitFor("text \"92%\"");
            Assert.Equal(CompositionRoot.Resolve<ILocaleService>().AppCulture.Name, Phone.Do(() => Thread.CurrentThread.CurrentUICulture.Name));

            Tap("text \"Teacher's comment\"");
            WaitFor("text \"Accurate measurements.\"");
            // The visit is recorded asynchronously, so the visited-items cache is polled by the
            // lesson's id until an entry appears.
            Until(() => Run(CompositionRoot.Resolve<IDbCache<Guid, VisitedItem>>().GetByKeyAsync(PendulumLab)) != null, "the visit is recorded");
        }

        [Fact]
        public void AttachmentsDownloadOnTheFirstTapAndOpenOnTheNext()
        {
            OpenLesson("Lab: the pendulum");
            // The first tap only starts the download, which lands in the file cache under the
            // attachment's id.
            Tap("text \"Pendulum lab.pdf\"");
            var cache = CompositionRoot.Resolve<IFileCacheService>();
            Until(() => Run(cache.Get(PendulumLabPdf)) is { } f && File.Exists(f.LocalPath), "the PDF is in the file cache");
            // The cached file must begin with the PDF signature, which shows the PDF's contents
            // were saved.
            Assert.StartsWith("%PDF", File.ReadAllText(Run(cache.Get(PendulumLabPdf)).LocalPath));
            // Output is captured only around the second tap, so the viewer line matched belongs to
            // this open.
            using (var printed = new Printout())
            {
                TapUntil("text \"Pendulum lab.pdf\"", () => printed.Has(@"\[pdf viewer\] open .*Pendulum lab\.pdf"));
            }

            Tap("text \"Teacher's comment\"");
            Tap("text \"Pendulum graph.png\"");
            Until(() => Run(cache.Get(PendulumGraph)) != null, "the image is in the file cache");
            // A cached image opens as a full-screen popup, which back closes.
            TapUntil("text \"Pendulum graph.png\"", () => OnScreen("-- popup FullScreenImagePopup"));
            Phone.Command("back");

            Tap("text \"Lab feedback.m4a\"");
            Until(() => Run(cache.Get(LabFeedback)) != null, "the recording is in the file cache");
            TapUntil("text \"Lab feedback.m4a\"", () => OnScreen("-- popup AudioPlayerPopup"));
            // One pattern spans several lines of the screen dump: popup, player, play icon and a
            // 00:02 length, in that order.
            WaitFor("-- popup AudioPlayerPopup\\n.*tap AudioPlayerView\\n.*icon PlayCircuit\\n.*text \"00:02\"");
            Tap("tap AudioPlayerView");
            // Tapping the player starts playback, shown by the play icon turning to pause.
            WaitFor("icon PauseCircuit");
            Phone.Command("back");
        }

        [Fact]
        public void TheCampusVideoCallOpensInTheAppAndIsLeftAfterConfirmation()
        {
            OpenLesson("Algebra online: the discriminant");
            Tap("TouchableIconControl Video");
            WaitFor("^== LessonVcsPage");
            // The link gets the user's display name as a URL fragment; the trailing $ makes sure
            // nothing follows it.
            WaitFor("web https://conference.example:443/algebra-7b-discriminant#userInfo.displayName=%22Olena%20Kovalenko%22$");
            // The top page can still be another page, so the null-conditional gives null until the
            // call page is there.
            Until(() => Phone.Do(() => (Phone.Screen.TopPage as LessonVcsPage)?.ViewModel?.State) == VcsState.Connected, "the call is connected");

            // Back inside the call's web view (the Forward case is the same) is a navigation, not a failure.
            VcsState State() => Phone.Do(() => ((LessonVcsPage)Phone.Screen.TopPage).ViewModel.State);
            // Raises the controller's navigation events as a real back navigation would, with the
            // current URL; true is only a result for Phone.Do.
            void Browse(bool navigated) => Phone.Do(() =>
            {
                var web = (WebView)((LessonVcsPage)Phone.Screen.TopPage).FindByName<WebStatefulViewBase>("WebView").Content;
                var source = (UrlWebViewSource)web.Source;
                if (navigated) ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.Back, source, source.Url, WebNavigationResult.Success));
                else ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.Back, source, source.Url));
                return true;
            });
            Browse(navigated: false);
            Until(() => State() != VcsState.Connected, "the call follows the back navigation");
            // Navigating alone moves a connected call back to Connecting.
            Assert.Equal(VcsState.Connecting, State());
            Browse(navigated: true);
            Until(() => State() == VcsState.Connected, "the call is connected again");

            Tap("LeaveCircuit");
            Tap("button \"Yes\"");
            WaitFor("^== LessonDetailsPage");
        }

        [Fact]
        public void JoiningRefusesLinksWithoutARoomAndOpensOtherServicesInTheLauncher()
        {
            Home();
            var lessons = Lessons();
            // Fetches the lesson fresh and, if a link is given, overrides it before building its
            // item and details view models; null keeps the served link.
            LessonDetailsVm Details(Guid id, string link)
            {
                var data = Run(CompositionRoot.Resolve<ILessonService>().Get(id)).Data;
                if (link != null) data.Link = link;
                return lessons.details(lessons.item(data));
            }

            // No path, a root-only path, no scheme and an empty string must each be flagged
            // invalid.
            foreach (var bad in new[] { "https://meet.example", "https://meet.example/", "meet.example/room", "" })
            {
                // Each view model is disposed before the next is built.
                using var refused = Details(LiveOtherLesson, bad);
                Until(() => refused.VcsLinkIsInvalid, $"\"{bad}\" is refused");
            }

            using (var other = Details(LiveOtherLesson, null))
            using (var printed = new Printout())
            {
                // The flag is set asynchronously, so the test waits a moment before checking that
                // it stayed false.
                Thread.Sleep(500);
                Assert.False(other.VcsLinkIsInvalid);
                // CanExecute is read through ICommand; Execute only returns an observable, and the
                // join runs once it is subscribed.
                Until(() => Phone.Do(() => ((System.Windows.Input.ICommand)other.JoinCommand).CanExecute(null)), "a live lesson can be joined");
                Phone.Do(() => other.JoinCommand.Execute().Subscribe());
                // A link on another host than the campus conference opens in the external
                // launcher, seen here as a printed line.
                printed.WaitFor(@"\[launcher\] open https://meet.example/physics-7b-forces");
            }

            using (var bare = Details(LiveOtherLesson, "https://meet.example"))
            {
                // This link is flagged invalid as above, yet joining stays enabled and ends in an
                // alert instead.
                Until(() => Phone.Do(() => ((System.Windows.Input.ICommand)bare.JoinCommand).CanExecute(null)), "a live lesson can be joined");
                Phone.Do(() => bare.JoinCommand.Execute().Subscribe());
                WaitFor("alert Sorry, this link is incorrect");
                Tap("button \"Ok\"");
            }

            // None of these joins navigated away from Home.
            Assert.True(OnPage("HomePage"));
        }

        [Fact]
        public void TheCallFollowsItsWebViewAndClosesWhenTheJoinWindowEnds()
        {
            Home();
            var lessons = Lessons();
            var data = Run(CompositionRoot.Resolve<ILessonService>().Get(LiveCampusLesson)).Data;
            var call = CompositionRoot.Resolve<Func<Uri, LessonItemVm, LessonVcsVm>>();
            using (var vm = call(new Uri(data.Link), lessons.item(data)))
            {
                // The call URL keeps the port explicit and appends the display name fragment to
                // the lesson's link.
                Assert.Equal("https://conference.example:443/algebra-7b-discriminant#userInfo.displayName=%22Olena%20Kovalenko%22", vm.Url);
                // WebState maps Navigating to Connecting, Navigated to Connected and Faulted to
                // Faulted.
                vm.WebState = WebNavigationState.From(WebNavigationType.Navigating, vm.Url);
                Assert.Equal(VcsState.Connecting, vm.State);
                vm.WebState = WebNavigationState.From(WebNavigationType.Navigated, vm.Url);
                Assert.Equal(VcsState.Connected, vm.State);
                vm.WebState = WebNavigationState.From(WebNavigationType.Faulted, vm.Url);
                Assert.Equal(VcsState.Faulted, vm.State);
            }

            // A start three hours back puts the lesson past its join window, so a call made for it
            // closes itself.
            data.StartTime = DateTimeOffset.Now.AddHours(-3);
            using (var ended = call(new Uri(data.Link), lessons.item(data)))
            {
                Until(() => ended.State == VcsState.Closed, "a call whose lesson is over closes");
            }

            Assert.True(OnPage("HomePage"));
        }

        /// <summary>Goes to the lesson list from Home's Lessons widget and opens the lesson's details.</summary>
        private static void OpenLesson(string name)
        {
            Home();
            Tap("text \"Lessons\"");
            WaitFor("^== ScheduleEventsListPage");
            // Tap takes a pattern, so the lesson name is escaped to match literally.
            Tap($"text \"{Regex.Escape(name)}\"");
            WaitFor("^== LessonDetailsPage");
            WaitFor($"text \"{Regex.Escape(name)}\"");
        }

        /// <summary>The app's own factories for lesson items and their details.</summary>
        private static (Func<LessonData, LessonItemVm> item, Func<LessonItemVm, LessonDetailsVm> details) Lessons() =>
            (CompositionRoot.Resolve<Func<LessonData, LessonItemVm>>(), CompositionRoot.Resolve<Func<LessonItemVm, LessonDetailsVm>>());

        /// <summary>Taps again while the app is still busy with the tap before (an attachment just saved), until it answers.</summary>
        private static void TapUntil(string pattern, Func<bool> answered)
        {
            // Up to six taps, each followed by up to 3 s of polling every 200 ms, so about 18 s
            // before it fails with the screen dump.
            for (var tries = 0; ; tries++)
            {
                Tap(pattern);
                var watch = Stopwatch.StartNew();
                while (watch.Elapsed.TotalSeconds < 3)
                {
                    if (answered()) return;
                    Thread.Sleep(200);
                }

                if (tries == 5) throw new XunitException($"No answer to a tap on /{pattern}/:\n{Show()}");
            }
        }

        /// <summary>
        /// Multiline lets ^ and $ match at each line of the screen dump.
        /// </summary>
        private static bool OnScreen(string pattern) => Regex.IsMatch(Show(), pattern, RegexOptions.Multiline);

        /// <summary>
        /// Blocks the test thread until the task ends, rethrowing its exception unwrapped.
        /// </summary>
        private static T Run<T>(Task<T> task) => task.GetAwaiter().GetResult();

        /// <summary>
        /// Polls every 200 ms; after the timeout (20 s by default) it fails with what is wanted and
        /// the current screen.
        /// </summary>
        private static void Until(Func<bool> condition, string what, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new XunitException($"Not so: {what}\n{Show()}");
                Thread.Sleep(200);
            }
        }

        /// <summary>What the phone prints (the launcher, the PDF viewer) from now on, while it still goes where it went.</summary>
        private sealed class Printout : IDisposable
        {
            /// <summary>
            /// Receives a copy of everything printed through both writers; Has locks it while
            /// reading.
            /// </summary>
            private readonly StringBuilder copy = new StringBuilder();
            /// <summary>
            /// The writers current at construction are kept so Dispose can put them back, so nested
            /// Printouts must be disposed in reverse order.
            /// </summary>
            private readonly TextWriter console = Console.Out;
            private readonly TextWriter host = EssentialsHost.Output;

            public Printout()
            {
                // Tee passes each write to the original writer as well, so output still reaches
                // where it went.
                Console.SetOut(new CampusServer.Tee(console, copy));
                EssentialsHost.Output = new CampusServer.Tee(host, copy);
            }

            public bool Has(string pattern)
            {
                lock (copy) return Regex.IsMatch(copy.ToString(), pattern);
            }

            public void WaitFor(string pattern) => Until(() => Has(pattern), $"/{pattern}/ is printed");

            public void Dispose()
            {
                Console.SetOut(console);
                EssentialsHost.Output = host;
            }
        }
    }
}
