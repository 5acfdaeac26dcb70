using System;
using System.Linq;
using System.Text.RegularExpressions;
using CampusApi;
using SylaLia.V2;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views;
using Xamarin.Forms;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>The country dial code, role selection (issue 11), and Home, its widgets, header and menu (issue 12).</summary>
    [Collection("2 Jobs home")]
    public class JobsHomeTests
    {
        /// <summary>Taps the first line matching the pattern below the first line matching the anchor.</summary>
        private static void TapBelow(string anchor, string pattern, int skip = 0)
        {
            var lines = WaitFor(anchor).Split('\n');
            var start = Array.FindIndex(lines, x => Regex.IsMatch(x, anchor));
            var line = lines.Skip(start).Where(x => Regex.IsMatch(x, pattern) && Regex.IsMatch(x, @"^\s*\d+\.")).Skip(skip).First();
            Phone.Command($"tap {int.Parse(line.Trim().Split('.')[0])}");
        }

        private static Store.RoleRec SeededStudentRole() => Store.Current.Locked(() =>
            Store.Current.Roles.Values.First(r => r.Type == RoleType.Student && r.UserId == Store.Current.UserByPhone(CampusServer.Phone).Id));

        [Fact]
        public void SignedOutTheCountryIsPickedFromTheSearchedList()
        {
            Home();
            CompositionRoot.Resolve<ITokenProvider>().ProcessUnauthorized();
            WaitFor("^== AuthorizationPage");
            Tap("tap country");
            WaitFor("^== CodeSelectionModalPage");
            Type("search \\[", "ukr");
            // The list filters shortly after typing: one country is left.
            WaitFor(@"(?s)= ""ukr""\s*\n\s*\d+\. item\s*\n.*text ""Ukraine""(?!.*item)");
            Tap("text \"Ukraine\"");
            WaitFor("^== AuthorizationPage");
            WaitFor("phone \\[.*\\] = \"\\+380");
            WaitFor("tap country 🇺🇦");
            Home();
        }

        [Fact]
        public void AnotherRoleIsChosenFromTheHeaderAndItsScheduleLoads()
        {
            Home();
            WaitFor("EventsItemView");
            var seeded = SeededStudentRole();
            var other = new Store.RoleRec { Id = Guid.NewGuid(), UserId = seeded.UserId, Type = RoleType.Student };
            Store.Current.Locked(() => Store.Current.Roles[other.Id] = other);
            try
            {
                Tap("tap UserPictureView");
                WaitFor("(?s)tap Grid.*tap Grid");
                // The roles come in the server's order: the seeded one, then the new one.
                TapBelow("tap Grid$", "tap Grid$", skip: 1);
                var account = CompositionRoot.Resolve<IAccountService>();
                for (var i = 0; i < 50 && account.CurrentRole?.Id != other.Id; i++) System.Threading.Thread.Sleep(200);
                Assert.Equal(other.Id, account.CurrentRole?.Id);
                // The new role is in no class: its schedule is empty.
                for (var i = 0; i < 50 && Regex.IsMatch(Show(), "EventsItemView"); i++) System.Threading.Thread.Sleep(200);
                Assert.DoesNotMatch("EventsItemView", Show());

                Tap("tap UserPictureView");
                WaitFor("(?s)tap Grid.*tap Grid");
                Tap("tap Grid");
                WaitFor("EventsItemView", 90);
                Assert.Equal(seeded.Id, account.CurrentRole?.Id);
                // Home leaves "Loading.." once the role's schedule is polled again.
                for (var i = 0; i < 150 && Regex.IsMatch(Show(), "Loading\\.\\."); i++) System.Threading.Thread.Sleep(200);
                Assert.DoesNotMatch("Loading\\.\\.", Show());
            }
            finally
            {
                Store.Current.Locked(() => Store.Current.Roles.Remove(other.Id));
            }
        }

        [Fact]
        public void HomeShowsTodaysEventsThatOpenTheirDetails()
        {
            Home();
            var screen = WaitFor("EventsItemView");
            Assert.Contains("Upcoming Events", screen);
            Tap("tap EventsItemView");
            WaitFor("^== (LessonDetailsPage|TestDetailsPage|HomeworkProcessingPage)");
            Phone.Command("back");
            WaitFor("^== HomePage");
        }

        [Fact]
        public void WidgetsShowUpToThreeItemsAndOpenTheirList()
        {
            Home();
            // "Show all" works once the events have loaded (it is dimmed until then).
            WaitFor("EventsItemView");
            for (var i = 0; i < 20 && OnPage("HomePage"); i++)
            {
                Tap("text \"Show all\"");
                System.Threading.Thread.Sleep(500);
            }

            var screen = WaitFor("^== WidgetsPage");
            screen = WaitFor("(?s)text \"Tests\"\\s*\\n\\s*\\d+\\.\\s+text \"\\+\\d+\".*text \"Grades\"");
            var tests = Regex.Match(screen, "(?s)text \"Tests\"(.*?)tap WidgetView").Groups[1].Value;
            Assert.InRange(Regex.Matches(tests, "text \"•\"").Count, 1, 3);
            Tap("text \"Tests\"");
            WaitFor("^== ScheduleEventsListPage");
            WaitFor("text \"Tests\"");
            Phone.Command("back");
            WaitFor("^== WidgetsPage");
            Phone.Command("back");
            WaitFor("^== HomePage");
        }

        [Fact]
        public void HeaderShowsTheStudentAndItsMenuOpensLessons()
        {
            Home();
            var screen = WaitFor("text \"Olena Kovalenko\"");
            Assert.Contains("text \"Lyceum No. 1\"", screen);
            Tap("TouchableIconControlLight Menu");
            WaitFor("text \"\\d+\\.\\d+\\.\\d+ \\(\\d+\\)\"");
            TapBelow("tap HomeMenuItemView", "text \"Lessons\"");
            WaitFor("^== ScheduleEventsListPage");
            WaitFor("text \"Lessons\"");
            Assert.DoesNotMatch("HomeMenuItemView", Show());
            Phone.Command("back");
            WaitFor("^== HomePage");
        }

        [Fact]
        public void AFailedSyncShowsAccountIsNotReadyAndRefreshLoadsHomeOnceTheServerIsBack()
        {
            Home();
            CompositionRoot.Resolve<ITokenProvider>().ProcessUnauthorized();
            WaitFor("^== AuthorizationPage");
            // The subjects, which the role's sync loads, fail while the test holds the server down.
            Store.Current.FailingPath = "/api/v2/subject";
            try
            {
                SignIn();
                WaitFor("text \"Sorry, your account is not ready", 60);
                Store.Current.FailingPath = null;
                Tap("button \"Refresh\"");
                for (var i = 0; i < 150 && Regex.IsMatch(Show(), "account is not ready"); i++) System.Threading.Thread.Sleep(200);
                Assert.DoesNotMatch("account is not ready", Show());
                WaitFor("EventsItemView", 60);
            }
            finally
            {
                Store.Current.FailingPath = null;
            }
        }

        [Fact]
        public void WidgetItemsGetTheTemplateOfTheirKind()
        {
            var selector = new WidgetsTemplateSelector
            {
                TestWidgetTemplate = new DataTemplate(), LessonWidgetTemplate = new DataTemplate(), HomeworkWidgetTemplate = new DataTemplate(),
                GradeWidgetTemplate = new DataTemplate(), DefaultTemplate = new DataTemplate(),
            };
            Assert.Same(selector.TestWidgetTemplate, selector.SelectTemplate(WidgetGroupInitializer.Test, null));
            Assert.Same(selector.LessonWidgetTemplate, selector.SelectTemplate(WidgetGroupInitializer.Lesson, null));
            Assert.Same(selector.HomeworkWidgetTemplate, selector.SelectTemplate(WidgetGroupInitializer.Homework, null));
            Assert.Same(selector.GradeWidgetTemplate, selector.SelectTemplate(WidgetGroupInitializer.Grade, null));
            Assert.Throws<ArgumentOutOfRangeException>(() => selector.SelectTemplate("not a widget item", null));
        }
    }
}
