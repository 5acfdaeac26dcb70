using System;
using System.Linq;
using System.Text.RegularExpressions;
using CampusApi;
using SylaLia.V2;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>The country dial code, role selection, and Home, its widgets, header and menu.</summary>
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

        /// <summary>The seeded student with two student roles: in 7-B, then in the Robotics club.</summary>
        private const string TwoRoles = "380931112244";

        /// <summary>The homework widget counts the role's homework: its items have come through the widgets' batches.</summary>
        private const string HomeworksCounted = "text \"Homeworks\"\\s*\\n\\s*\\d+\\.\\s+text \"\\+\\d+\"";

        /// <summary>Home's events, below the widgets (a widget can keep an item of the role before for a while).</summary>
        private const string Events = "text \"Upcoming Events\"";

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
        public void AStudentWithTwoRolesChoosesOneAtTheStartAndSwitchesFromTheHeader()
        {
            Home();
            CompositionRoot.Resolve<ITokenProvider>().ProcessUnauthorized();
            WaitFor("^== AuthorizationPage");
            try
            {
                SignIn(TwoRoles);
                // Home offers the roles in the server's order: 7-B (taken for now, checked), then the Robotics club
                // (a passing sync error at the start can hide that offer: then the header's list offers them).
                try
                {
                    WaitFor("(?s)icon PrimaryCircularCheck.*tap Grid", 15);
                }
                catch (Xunit.Sdk.XunitException)
                {
                    Tap("tap UserPictureView");
                    WaitFor("(?s)icon PrimaryCircularCheck.*tap Grid");
                }

                TapBelow("tap Grid$", "tap Grid$", skip: 1);
                // The club's lesson and homework among the events, nothing of 7-B's (its Algebra).
                WaitFor($"(?s){HomeworksCounted}.*{Events}(?=.*text \"Robotics: the line follower\")(?!.*Algebra)", 90);

                // The header's list puts the current role first; the other one brings 7-B's schedule back.
                Tap("tap UserPictureView");
                WaitFor("(?s)icon PrimaryCircularCheck.*tap Grid");
                TapBelow("tap Grid$", "tap Grid$", skip: 1);
                WaitFor($"(?s){HomeworksCounted}.*{Events}(?=.*tap EventsItemView)(?!.*Robotics)", 90);
            }
            finally
            {
                CompositionRoot.Resolve<ITokenProvider>().ProcessUnauthorized();
                WaitFor("^== AuthorizationPage");
                Home();
                // The seeded student's Home has synced, as the next tests expect.
                WaitFor("tap EventsItemView", 90);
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
        public void HomesLoadingViewLaysOutInASpaceShorterThanItsFixedRows()
        {
            // As Home declares it, squeezed (by the keyboard, say) under the 146 its fixed rows take.
            Assert.Null(Phone.Do(() => Record.Exception(() =>
                new LoadingView { Size = 256, AnimationSource = typeof(CombinedLoadingAnimation) }.Layout(new Rectangle(0, 0, 300, 100)))));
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
