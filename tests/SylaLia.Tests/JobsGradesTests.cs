/*
 * Tests the grades screens through PhoneSession, which taps numbered lines of a text dump of the
 * screen and waits for regex matches in it. Each UI test presses back until it returns to where it
 * started. Other tests build view models and selectors directly, some inside Phone.Do and with
 * Fake proxies that record calls or return fixed values. The tests rely on the seeded server data:
 * English, Algebra, History, its teachers and marks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.Schedule;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>Grades: the course averages, a subject's grades, a graded event, and the grade rules under them.</summary>
    [Collection("Grades")]
    public class JobsGradesTests
    {
        /// <summary>The Grades widget on Home, then a course row by its name.</summary>
        private static void OpenCourse(string name)
        {
            // Every navigation step waits for its page header before the next tap. The last wait
            // makes sure the course's rows have loaded, not just the page.
            Home();
            Tap("^\\s*\\d+\\.\\s+text \"Grades\"$");
            WaitFor("^== AverageGradesPage");
            TapRow("DefaultCourseGradeItemView", $"text \"{name}\"$");
            WaitFor("^== SubjectGradesPage");
            WaitFor($"^\\s*\\d+\\.\\s+text \"{name}\"$");
        }

        [Fact]
        public void AverageGradesShowEachCourseWithItsAverageAndPerKindGrades()
        {
            Home();
            Tap("^\\s*\\d+\\.\\s+text \"Grades\"$");
            WaitFor("^== AverageGradesPage");
            // English (seeded): a 100% test, an 83% lesson and a 90% homework; the course average is theirs.
            var screen = WaitFor("text \"91%\"\\s*\\n.*text \"English\"");
            Assert.Matches("text \"English\"\\s*\\n.*text \"100%\"\\s*\\n.*text \"Tests\"\\s*\\n.*text \"83%\"\\s*\\n.*text \"Lessons\"\\s*\\n.*text \"90%\"\\s*\\n.*text \"Homework\"", screen);
            // History has only a homework grade: the other kinds show a dash.
            Assert.Matches("text \"History of Ukraine\"\\s*\\n.*text \"-\"\\s*\\n.*text \"Tests\"\\s*\\n.*text \"-\"\\s*\\n.*text \"Lessons\"\\s*\\n.*text \"75%\"", screen);
            // One back leaves the averages page for Home.
            Phone.Command("back");
        }

        [Fact]
        public void SubjectGradesShowTheLastKindWithGradesThenTheTabTapped()
        {
            OpenCourse("English");
            // Opens on the last tab that has grades: the homework, under its day, with its teacher.
            var screen = WaitFor("text \"Stage 1: choose three places\"");
            // The date is computed from today because the homework is seeded six days back. The
            // lazy (?:.*\n)*? lets any lines sit between the date, the grade row and its mark.
            Assert.Matches($"text \"{DateTimeOffset.Now.AddDays(-6).ToString("dd MMM yyyy", CultureInfo.InvariantCulture)}\"\\s*\\n(?:.*\\n)*?.*tap ScheduleItemGradeView\\s*\\n(?:.*\\n)*?.*text \"90%\"", screen);
            Assert.Matches("text \"Stage 1: choose three places\"(?:.*\\n)*?.*text \"Oksana Shevchuk\"", screen);
            Assert.DoesNotMatch("Vocabulary quiz", screen);

            // The $ anchor matches the tab labelled exactly "Test", not the "Tests" text.
            Tap("text \"Test\"$");
            screen = WaitFor("text \"Vocabulary quiz: the town\"");
            Assert.DoesNotMatch("Stage 1", screen);
            Tap("text \"Lesson\"$");
            screen = WaitFor("text \"Speaking club\"");
            Assert.Matches("text \"Speaking club\"(?:.*\\n)*?.*text \"Oksana Shevchuk\"", screen);
            Assert.DoesNotMatch("Vocabulary quiz", screen);
            // The two backs go from the subject page to the averages page and then to Home.
            Phone.Command("back");
            Phone.Command("back");
        }

        [Fact]
        public void TheTabSelectorShowsATabChosenBeforeLayoutAndKeepsItWhenTappedAgain()
        {
            // As SubjectGradesPage does: the last tab is chosen before the selector has its size.
            var selector = Phone.Do(() => new Selector { Padding = 0, Items = new object[] { "A", "B", "C" }, SelectedIndex = 2, SelectedTitleColor = Color.Red, UnselectedTitleColor = Color.Gray });
            // Index 3 of the content grid is the label this test treats as the third tab's title.
            Label Third() => (Label)((Grid)selector.Content).Children[3];
            Phone.Do(() =>
            {
                // As the platform does: the selector builds its tabs once it has its size, then its renderers lay them out.
                selector.Layout(new Rectangle(0, 0, 300, 40));
                // Marking the selector, its grid and every child as platform-enabled stands in for
                // attached renderers, so that ForceLayout actually positions the tabs.
                foreach (var view in new VisualElement[] { selector, (Grid)selector.Content }.Concat(((Grid)selector.Content).Children)) view.IsPlatformEnabled = true;
                selector.ForceLayout();
                return true;
            });
            // Red before any tap shows that the SelectedIndex set in the initializer survived the
            // tabs being built later.
            Assert.Equal(Color.Red, Phone.Do(() => Third().TextColor));
            // A positive TranslationX on the first child shows that the layout pass has moved the
            // tabs.
            Until(() => ((Grid)selector.Content).Children[0].TranslationX > 0);

            // Runs the tap command of the already-selected tab. The colour must stay red rather
            // than toggle off.
            Phone.Do(() => { ((TapGestureRecognizer)Third().GestureRecognizers[0]).Command.Execute(null); return true; });
            Assert.Equal(Color.Red, Phone.Do(() => Third().TextColor));
        }

        [Fact]
        public void AGradedTestOpensItsResultsAndAGradedHomeworkItsDetails()
        {
            OpenCourse("Algebra");
            TapRow("ScheduleItemGradeView", "text \"Linear equations: test\"");
            WaitFor("^== TestResultsLightPage");
            // Each back is checked against the expected page, so the next TapRow acts on the
            // averages list.
            Phone.Command("back");
            WaitFor("^== SubjectGradesPage");
            Phone.Command("back");
            WaitFor("^== AverageGradesPage");

            TapRow("DefaultCourseGradeItemView", "text \"English\"$");
            WaitFor("^== SubjectGradesPage");
            TapRow("ScheduleItemGradeView", "text \"Stage 1: choose three places\"");
            WaitFor("^== HomeworkProcessingPage");
            WaitFor("text \"Stage 1: choose three places\"");
            Phone.Command("back");
            Phone.Command("back");
            // Three backs: homework details, then subject grades, then averages, ending on Home.
            Phone.Command("back");
        }

        [Fact]
        public void FractionsFollowTheGradeTypeAndAveragesShowAsWholePercents()
        {
            // A mark is a percentage except for the unknown and comment-only types, where it is the fraction itself.
            Assert.Equal(0.75, new GradeData { Type = GradeType.Percent, Mark = 75 }.Fraction);
            Assert.Equal(0.75, new GradeData { Type = GradeType.Ipgs, Mark = 75 }.Fraction);
            Assert.Equal(0.75, new GradeData { Type = GradeType.Unknown, Mark = 0.75 }.Fraction);
            Assert.Equal(0.5, new GradeData { Type = GradeType.CommentOnly, Mark = 0.5 }.Fraction);

            // An event's score bar drops the mark's fraction.
            var graded = new EventGradeData { Mark = 73.6, EventType = ScheduleEventType.Lesson, Grade = "74%" };
            // The mark 73.6 gives the fraction 0.736, and the bar shows 0.73, not 0.74. The null
            // arguments are not used to build the bar.
            Assert.Equal(0.73, Phone.Do(() => new EventGradeItemVm(graded, null, null, Visits(new List<string>()), null, null)).ScoreProgress);

            // A course: its average and its kinds' averages round, a kind without grades has none.
            var info = new AverageGradesInfo
            {
                Id = Guid.NewGuid(), Name = "Algebra", Grade = 87.5,
                EventAverages = new[] { new EventTypeGrade { Type = ScheduleEventType.Test, Grade = 87.5 }, new EventTypeGrade { Type = ScheduleEventType.Lesson } },
            };
            // The average 87.5 is shown as "88" and its progress as 0.875, compared to 9 decimal
            // places. The Lesson kind has no grade, so its Grade is null rather than "0%".
            var course = new AverageCourseGradesItemVm((AverageGradesItemModel)info, null);
            Assert.Equal((info.Id, "88"), (course.CourseId, course.AverageGrade));
            Assert.Equal(0.875, course.AverageGradeProgress, 9);
            Assert.Equal(new[] { (ScheduleEventType.Test, "88%"), (ScheduleEventType.Lesson, (string)null) }, course.Grades.Select(x => (x.ScheduleEventType, x.Grade)));
        }

        [Fact]
        public void ASemesterChipSelectsAloneFiltersTheCoursesAndTappedAgainFallsBackToTheFirst()
        {
            Home();
            // The list view model is resolved here and disposed in the finally block, even when an
            // Until times out.
            var list = CompositionRoot.Resolve<AverageGradesListVm>();
            try
            {
                // Waits for all four semester chips and for the courses, since both load
                // asynchronously after Home.
                Until(() => list.Semesters?.Count == 4 && list.Courses.Count > 0);
                Assert.Equal(new[] { 1, 2, 3, 4 }, list.Semesters.Select(x => x.Item));

                // The server's averages carry no semester, so a chosen semester leaves no course.
                list.Semesters[2].RequestSelectionCommand.Execute().Subscribe();
                Until(() => list.SelectedSemester == 3 && list.Courses.Count == 0);
                list.Semesters[1].RequestSelectionCommand.Execute().Subscribe();
                Until(() => list.SelectedSemester == 2);
                // Choosing semester 2 deselects 3: only one chip is selected at a time.
                Assert.Equal(new[] { 2 }, list.Semesters.Where(x => x.Selected).Select(x => x.Item));

                // Tapping the selected chip again clears the choice (SelectedSemester 0). The
                // first chip then shows as selected, and the full course list returns.
                list.Semesters[1].RequestSelectionCommand.Execute().Subscribe();
                Until(() => list.SelectedSemester == 0 && list.Courses.Count > 0);
                Assert.Equal(new[] { 1 }, list.Semesters.Where(x => x.Selected).Select(x => x.Item));
            }
            finally
            {
                list.Dispose();
            }
        }

        [Fact]
        public async Task AZeroMarkOnAMissedEventOnlyWarnsOfTheAbsence()
        {
            var alerts = new List<string>();
            var visits = new List<string>();
            // The handler gets the called method and its arguments. Only the WasAbsent getter
            // returns true; every other member gets Fake's default.
            var missed = Fake<ISchedulePresenceItem>.Of((m, _) => m.Name == "get_WasAbsent" ? true : Fake<object>.Default(m));
            var schedule = Fake<IUserScheduleSource>.Of((m, _) => m.Name == nameof(IUserScheduleSource.FindByKeyAsync) ? Task.FromResult<IScheduleTimeItem>(missed) : Fake<object>.Default(m));
            // Records the first argument of every dialog call as the alert text and answers true.
            var dialogs = Fake<IDialogService>.Of((m, a) =>
            {
                alerts.Add((string)a[0]);
                return Task.FromResult(true);
            });

            EventGradeItemVm Graded(double mark) => Phone.Do(() => new EventGradeItemVm(
                new EventGradeData { Id = Guid.NewGuid(), EventId = Guid.NewGuid(), Mark = mark, EventType = ScheduleEventType.Lesson },
                null, null, Visits(visits), schedule, dialogs));

            // A zero mark on a missed event gives exactly one alert, the absence warning, and no
            // Visit call.
            await Graded(0).OpenDetailsCommand.Execute();
            Assert.Equal(new[] { Localize.YouAbsentedTest }, alerts);
            Assert.DoesNotContain("Visit", visits);

            // With a mark, the missed event opens as any other (a lesson grade opens nothing more) and counts as visited.
            await Graded(40).OpenDetailsCommand.Execute();
            // A nonzero mark adds no alert, so the list still holds just the earlier one, and the
            // visit is recorded.
            Assert.Single(alerts);
            Assert.Contains("Visit", visits);
        }

        /// <summary>
        /// Logs the name of every method called on the updater into calls, and answers null.
        /// </summary>
        private static IVisitUpdater Visits(List<string> calls) => Fake<IVisitUpdater>.Of((m, _) =>
        {
            calls.Add(m.Name);
            return null;
        });
    }
}
