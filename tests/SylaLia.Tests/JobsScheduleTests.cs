/*
 * Checks the schedule screens on the phone from end to end, and tests the filter, interval and
 * time-state rules beneath them directly. The screen tests open a list from Home, match seeded
 * titles in the screen's text dump and step back with "back" commands. The direct tests build view
 * models and repositories through Phone.Do. They feed them fakes made with Fake<T>.Of, whose
 * handler answers each call by member name, and they poll with Until for results that arrive
 * asynchronously. The private helpers at the end locate rows in the dump: a filter option, a
 * calendar day, and a list that has finished narrowing.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using DynamicData;
using SylaLia.V2;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>The schedule, lessons, tests and homework lists, their filter and calendar, and the rules under them.</summary>
    [Collection("Schedule")]
    public class JobsScheduleTests
    {
        /// <summary>
        /// Matches the start of a numbered dump row: leading spaces, the row number, a dot and
        /// spaces.
        /// </summary>
        private const string Row = "^\\s*\\d+\\.\\s+";

        [Fact]
        public void TheScheduleGroupsByDayLoadsEarlierAndLaterItemsAndOpensOne()
        {
            Home();
            // OpenFromHome takes the row to tap and the page expected after the tap.
            OpenFromHome(Row + "text \"Schedule\"$", "ScheduleEventsListPage");
            // Lessons, tests and homework of this week under their days.
            var screen = WaitFor("text \"today, ");
            Assert.Matches("text \"Vocabulary quiz: the town\"", screen);
            Assert.Matches("text \"Read paragraph 12, answer questions 1-5\"", screen);
            // Items outside this week are not loaded yet, so neither the excursion nor the
            // olympiad may appear until the list is pulled down or extended.
            Assert.DoesNotMatch("Excursion|Olympiad", screen);

            // Pulled down at the top: the museum excursion three weeks ago, under its day (the day the server placed it on).
            Phone.Command($"swipe {Line("tap EventsItemView")} down");
            WaitFor("text \"Excursion: the history museum\"");
            // The expected heading comes from the seeded lesson's start in CampusApi.Store,
            // converted to local time, so the day follows the phone's time zone.
            var excursion = CampusApi.Store.Current.Lessons[Guid.Parse("60000000-0000-4000-8000-000000000130")].Start.ToLocalTime();
            // The date heading must come one to three lines above the title, so the item sits
            // under its own day and is not merely somewhere on the screen.
            WaitFor($"text \"{excursion:dd MMM yyyy}\"\\s*\\n(.*\\n){{1,3}}.*text \"Excursion: the history museum\"", 5);

            // "Load more" at the bottom: the olympiad practice in forty days.
            Tap("text \"Load more\"");
            WaitFor("text \"Olympiad practice\"");
            // TapRow taps the EventsItemView row whose text matches the title.
            TapRow("EventsItemView", "text \"Olympiad practice\"");
            WaitFor("^== LessonDetailsPage");
            WaitFor("text \"Olympiad practice\"");
            Phone.Command("back");
            WaitFor("^== ScheduleEventsListPage");
            Phone.Command("back");
        }

        [Fact]
        public void TheLessonsAndTestsListsShowOnlyTheirKind()
        {
            Home();
            OpenFromHome(Row + "text \"Lessons\"$", "ScheduleEventsListPage");
            var screen = WaitFor("text \"Algebra online: the discriminant\"");
            // The same list page serves several kinds; its title row says which kind it shows.
            Assert.Matches(new Regex(Row + "text \"Lessons\"$", RegexOptions.Multiline), screen);
            // Tests and homework must be absent from the lessons list.
            Assert.DoesNotMatch("Vocabulary quiz|Read paragraph 12", screen);
            Phone.Command("back");

            // Waiting for Home before opening the next list keeps the tap from landing on the page
            // that is leaving.
            WaitFor("^== HomePage");
            OpenFromHome(Row + "text \"Tests\"$", "ScheduleEventsListPage");
            screen = WaitFor("text \"Vocabulary quiz: the town\"");
            Assert.DoesNotMatch("Algebra online|Read paragraph 12", screen);
            Phone.Command("back");
        }

        [Fact]
        public void HomeworksOpenThePastAndTheExtraHomeworkLists()
        {
            Home();
            OpenFromHome(Row + "text \"Homeworks\"$", "HomeworksPage");
            var screen = WaitFor("text \"Stage 3: make the guide\"");
            Assert.DoesNotMatch("Vocabulary quiz|Algebra online", screen);

            // The History icon opens the past homework list, where only earlier stages appear.
            Tap("TouchableIconControl History");
            WaitFor("text \"Past homeworks\"");
            screen = WaitFor("text \"Stage 1: choose three places\"");
            Assert.DoesNotMatch("Stage 3: make the guide|Extra: build a water rocket", screen);
            Phone.Command("back");

            WaitFor("^== HomeworksPage");
            // The Star icon opens the extra homework list.
            Tap("TouchableIconControl Star");
            WaitFor("text \"Extra homeworks\"");
            screen = WaitFor("text \"Extra: build a water rocket\"");
            Assert.Matches("text \"Extra: tangram puzzles\"", screen);
            Assert.DoesNotMatch("Stage 3: make the guide|Read paragraph 12", screen);
            Phone.Command("back");
            WaitFor("^== HomeworksPage");
            Phone.Command("back");
        }

        [Fact]
        public void TheFilterNarrowsTheListToTestsThenTheCalendarToADayAndResetRestoresIt()
        {
            Home();
            OpenFromHome(Row + "text \"Schedule\"$", "ScheduleEventsListPage");
            WaitFor("text \"Algebra online: the discriminant\"");

            Tap("TouchableIconControl Filter");
            Tap("text \"Choose a type..\"");
            // TapOption taps the option row by its text, since every option shares one control
            // type.
            TapOption("Test");
            Tap("button \"Apply\"");
            // The filter's home shows the chosen type under its picker before the overlay is
            // applied.
            WaitFor("text \"Choose a type..\"\\s*\\n.*text \"Test\"");
            // The second Apply closes the overlay and applies the filter to the list.
            Tap("button \"Apply\"");
            // WaitFor is not enough here, since the wider list shows the quiz too. The test must
            // wait until lessons, homework and the overlay's picker are all gone.
            WaitWithout("text \"Vocabulary quiz: the town\"", "Algebra online|Read paragraph 12|Choose a type");

            // The calendar picks today: today's tests only.
            Tap("TouchableIconControl Filter");
            Tap("text \"Choose a date...\"");
            // The month title and the Back button bound the dump passed to CalendarDay, which
            // returns the number of today's row to tap.
            Phone.Command($"tap {CalendarDay(WaitFor($"text \"{DateTime.Today:MMMM yyyy}\"[\\s\\S]*button \"Back\""), DateTime.Today)}");
            Tap("button \"Apply\"");
            // The date picker now shows today's short date.
            WaitFor($"text \"Choose a date...\"\\s*\\n.*text \"{DateTime.Today:d MMM}\"");
            Tap("button \"Apply\"");
            // Only today's test remains; the online lesson and the vocabulary quiz must be gone.
            WaitWithout("text \"Quadratic equations: quiz\"", "Algebra online|Vocabulary quiz|Choose a type");

            Tap("TouchableIconControl Filter");
            // The $ keeps the pattern off the "(disabled)" Reset row.
            Tap("button \"Reset\"$");
            // Reset puts the overlay back to the default, so Reset itself becomes disabled.
            WaitFor("button \"Reset\" \\(disabled\\)");
            Tap("button \"Apply\"");
            // With the default restored, the online lesson and the quiz both show again.
            WaitWithout("text \"Algebra online: the discriminant\"", "Choose a type");
            Assert.Matches("text \"Vocabulary quiz: the town\"", Show());
            Phone.Command("back");
        }

        [Fact]
        public void TheFilterOpenedAgainWhileItSlidesOutStaysOpen()
        {
            Home();
            OpenFromHome(Row + "text \"Schedule\"$", "ScheduleEventsListPage");
            Tap("TouchableIconControl Filter");
            WaitFor("button \"Reset\"");
            Tap("button \"Apply\"");
            // Opened again at once, while it still slides out: the list shows the same overlay again.
            Phone.Do(() => ((ScheduleEventsListPage)Phone.Screen.TopPage).ViewModel.ShowFilterCommand.Execute().Subscribe());
            WaitFor("button \"Reset\"");
            // The hide before it ends after its slide, and must not take the overlay away.
            for (var i = 0; i < 10; i++, Thread.Sleep(100)) Assert.Matches("button \"Reset\"", Show());
            Tap("button \"Apply\"");
            Phone.Command("back");
        }

        [Fact]
        public void TheFilterOverlayBuildsTheFilterFromItsChoices()
        {
            Home();
            var algebra = Guid.NewGuid();
            var melnyk = Guid.NewGuid();
            // The subjects fake returns one subject from GetAll and GetByKey and null from any
            // other member.
            var subjects = Fake<ICachedItemsProvider<Guid, SubjectData>>.Of((m, a) => m.Name switch
            {
                "GetAll" => new[] { new SubjectData { Id = algebra, Name = "Algebra" } },
                "GetByKey" => new SubjectData { Id = algebra, Name = "Algebra" },
                _ => null,
            });
            // The teachers fake returns null from every member.
            var teachers = Fake<ICachedItemsProvider<Guid, TeacherParticipantData>>.Of((m, a) => null);
            // The homework list's default filter is passed both as the default and as the current
            // filter, so the overlay starts unchanged.
            var homework = ScheduleFilter.Default.WithSubtype(CommonScheduleType.Homework);

            // A homework list: its event type is fixed, its subtype, state and subject are offered.
            var vm = Phone.Do(() => new ScheduleFilterOverlayVm(homework, homework, subjects, teachers));
            // Tuple order: event type, subtype, state, subject.
            Assert.Equal((false, true, true, true), (vm.ShowEventTypeOptions, vm.ShowEventSubTypeOptions, vm.ShowStateOptions, vm.ShowSubjectOptions));
            Assert.False(vm.CanReset);
            // ChangedFilter stays a default struct until a choice is applied.
            Assert.True(vm.ChangedFilter.IsDefaultStruct());

            // Several subtypes: "All" unchecks, and Apply keeps the event type.
            Phone.Do(() => vm.SelectSubtypeCommand.Execute().Subscribe());
            // Opening a choice switches the overlay to its list mode; ApplySelection returns it to
            // Home.
            Assert.Equal(FilterPageMode.List, vm.FilterMode);
            // Items[0] is the "All" option, selected while no subtype is chosen.
            Assert.True(vm.Items[0].IsSelected);
            Phone.Do(() => Option(vm, CommonScheduleSubtype.Online).SelectCommand.Execute().Subscribe());
            Phone.Do(() => Option(vm, CommonScheduleSubtype.Extra).SelectCommand.Execute().Subscribe());
            // The selection updates asynchronously, so the test polls until exactly two options
            // are selected.
            Until(() => vm.Items.Count(x => x.IsSelected) == 2);
            Assert.False(vm.Items[0].IsSelected);
            Phone.Do(() => vm.ApplySelectionCommand.Execute().Subscribe());
            Assert.Equal(FilterPageMode.Home, vm.FilterMode);
            // Subtypes are flags combined with the fixed Homework type into one Type value.
            Assert.Equal(CommonScheduleType.Homework | CommonScheduleType.Online | CommonScheduleType.Extra, vm.ChangedFilter.Type);
            Assert.True(vm.CanReset);

            // "All" clears the subtypes again; Back leaves a list without taking its choice.
            Phone.Do(() => vm.SelectSubtypeCommand.Execute().Subscribe());
            Phone.Do(() => vm.Items[0].SelectCommand.Execute().Subscribe());
            Until(() => vm.Items[0].IsSelected);
            // Picking "All" leaves it as the only selected option.
            Assert.Single(vm.Items, x => x.IsSelected);
            Phone.Do(() => vm.ApplySelectionCommand.Execute().Subscribe());
            Assert.Equal(CommonScheduleType.Homework, vm.ChangedFilter.Type);
            Phone.Do(() => vm.SelectStateCommand.Execute().Subscribe());
            Phone.Do(() => Option(vm, FilterTimeState.Past).SelectCommand.Execute().Subscribe());
            Until(() => Option(vm, FilterTimeState.Past).IsSelected);
            Phone.Do(() => vm.BackCommand.Execute().Subscribe());
            Phone.Do(() => vm.SelectSubjectCommand.Execute().Subscribe());
            Phone.Do(() => Option(vm, algebra).SelectCommand.Execute().Subscribe());
            Until(() => Option(vm, algebra).IsSelected);
            Phone.Do(() => vm.ApplySelectionCommand.Execute().Subscribe());
            // The Past choice was dropped by Back, while the apply after the subject choice kept
            // the subject.
            Assert.Equal(FilterTimeState.None, vm.ChangedFilter.State);
            Assert.Equal(new[] { algebra }, vm.ChangedFilter.SubjectIds);

            // A date is that whole day; no date, no interval.
            var day = new DateTime(2026, 3, 9, 15, 30, 0);
            Phone.Do(() => vm.SelectDateCommand.Execute().Subscribe());
            Assert.Equal(FilterPageMode.Calendar, vm.FilterMode);
            // The time of day is ignored: 9 March 15:30 gives an interval from 9 March 00:00 to 10
            // March 00:00.
            Phone.Do(() => vm.SelectedDate = day);
            Phone.Do(() => vm.ApplySelectionCommand.Execute().Subscribe());
            Assert.Equal(new DateTimeInterval(day.Date, day.Date.AddDays(1)), vm.ChangedFilter.Interval);
            Phone.Do(() => vm.SelectDateCommand.Execute().Subscribe());
            // Applying with no date removes the interval; the previous day is not kept.
            Phone.Do(() => vm.SelectedDate = null);
            Phone.Do(() => vm.ApplySelectionCommand.Execute().Subscribe());
            Assert.Null(vm.ChangedFilter.Interval);

            // Reset returns to the list's default filter.
            Phone.Do(() => vm.ResetCommand.Execute().Subscribe());
            // Reset brings back a filter equal to the one passed in.
            Assert.Equal(homework, vm.ChangedFilter);
            Assert.False(vm.CanReset);
        }

        [Fact]
        public void TimeStatesScopeItemsAsTheFilterSays()
        {
            // FilterTimeState.None scopes in every time state.
            Assert.All(Enum.GetValues<ScheduleTimeState>(), x => Assert.True(x.IsScopedIn(FilterTimeState.None)));
            Assert.True(ScheduleTimeState.Tomorrow.IsScopedIn(FilterTimeState.Upcoming));
            Assert.False(ScheduleTimeState.Tomorrow.IsScopedIn(FilterTimeState.Past));
            Assert.True(ScheduleTimeState.WasYesterday.IsScopedIn(FilterTimeState.Past));
            // Two flags combined still leave a passed item out, since HasPassed is in neither the
            // upcoming nor the live state.
            Assert.False(ScheduleTimeState.HasPassed.IsScopedIn(FilterTimeState.Upcoming | FilterTimeState.Live));

            // Filters compare their id lists as the same lists, not by their contents.
            var id = Guid.NewGuid();
            // WithSubtype sets the type even after a subject id was set first.
            Assert.Equal(CommonScheduleType.Test, ScheduleFilter.Default.WithSubjectId(id).WithSubtype(CommonScheduleType.Test).Type);
            Assert.NotEqual(ScheduleFilter.Default.WithSubjectId(id), ScheduleFilter.Default.WithSubjectId(id));
            var filter = ScheduleFilter.Default.WithSubjectId(id);
            // WithTimeState(None) keeps the same id list, so the copy equals the original.
            Assert.Equal(filter, filter.WithTimeState(FilterTimeState.None));
        }

        [Fact]
        public void AListThatFailsWithNothingShownOffersRetryWhichRefreshesItsSource()
        {
            Home();
            // The subject starts in Loading, the state the fake source reports until the test
            // pushes Error.
            var state = new BehaviorSubject<IntervalLoadingState>(IntervalLoadingState.Loading);
            // The cache is empty, so the list has nothing to show when the error comes.
            var cache = new SourceCache<IScheduleTimeItem, Guid>(x => x.Id);
            var refreshes = 0;
            DateTimeInterval interval = null;
            // The fake answers by member name, with property getters and setters seen as get_ and
            // set_ methods. Subscribe never emits, so no interval arrives by itself, and Refresh
            // counts its calls with Interlocked.
            var source = Fake<IScheduleIntervalSource>.Of((m, a) => m.Name switch
            {
                "get_Source" => cache.AsObservableCache(),
                "get_StateCnx" => state,
                "get_State" => state.Value,
                "get_HasItems" => Observable.Return(false),
                "get_Interval" => interval,
                "set_Interval" => interval = (DateTimeInterval)a[0],
                "Subscribe" => Observable.Never<DateTimeInterval>().Subscribe((IObserver<DateTimeInterval>)a[0]),
                "Refresh" => Task.FromResult(Interlocked.Increment(ref refreshes)),
                _ => null,
            });

            // ScheduleVm takes a factory that returns the fake source; its other three arguments
            // are passed as null.
            var list = Phone.Do(() => new ScheduleVm(_ => source, null, null, null));
            try
            {
                // Error with no items shown must put the list into its error state.
                state.OnNext(IntervalLoadingState.Error);
                Until(() => list.LoadingDataState == LoadingDataState.Error);
                // Retry must call the source's Refresh exactly once.
                Phone.Do(() => list.RetryCommand.Execute().Subscribe());
                Until(() => refreshes == 1);
            }
            finally
            {
                // Disposal runs in finally, so it happens even when a check fails; the lambda
                // returns a dummy 0.
                Phone.Do(() => { list.Dispose(); return 0; });
            }
        }

        [Fact]
        public void AnIntervalSourceThatCompletesLeavesLaterIntervalsReportingTheirLoading()
        {
            Home();
            // The app's schedule events repository, taken from the composition root.
            var repository = CompositionRoot.Resolve<IItemsRepository<Guid, ScheduleEventData>>();
            // A concurrent queue, because reports may be enqueued while the test reads them.
            var reports = new System.Collections.Concurrent.ConcurrentQueue<IntervalLoadingStateChangedArgs>();
            // Two one-day intervals, far in the past and apart from each other.
            var first = new DateTimeInterval(new DateTimeOffset(2001, 3, 5, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2001, 3, 6, 0, 0, 0, TimeSpan.Zero));
            var second = new DateTimeInterval(new DateTimeOffset(2001, 4, 9, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2001, 4, 10, 0, 0, 0, TimeSpan.Zero));
            // An interval counts as loaded once any report for it has a state other than Loading.
            bool Loaded(DateTimeInterval interval) => reports.Any(x => interval.Equals(x.Interval) && x.State != IntervalLoadingState.Loading);

            // Subscribing before the first interval is added catches all of its reports.
            using (repository.IntervalLoadingStateChanged.Subscribe(reports.Enqueue))
            using (repository.AddInterval(Observable.Return(first)))
            {
                // The first source completes at once; once its loading ends, another interval still gets its states.
                Until(() => Loaded(first));
                // The second interval is added only after the first source has completed and its
                // loading has ended.
                using (repository.AddInterval(Observable.Return(second)))
                {
                    Until(() => Loaded(second));
                }
            }
        }

        [Fact]
        public void RemovingTheLastIntervalSourceLeavesNoIntervals()
        {
            // The collection tracks intervals from its added observable sources; Current lists
            // them.
            var intervals = new IntervalCollection();
            var source = Observable.Return(new DateTimeInterval(new DateTimeOffset(2001, 3, 5, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2001, 3, 6, 0, 0, 0, TimeSpan.Zero)));
            intervals.Add(source);
            Until(() => intervals.Current.Count() == 1);
            // Removal is by the very observable instance that was added.
            intervals.Remove(source);
            Until(() => !intervals.Current.Any());
        }

        /// <summary>Taps the option of the filter's open list that has this name.</summary>
        private static void TapOption(string name)
        {
            // Waits for the option to show, then splits the dump into lines.
            var lines = WaitFor($"text \"{name}\"$").Split('\n');
            // An option is a SingleSelectItemView line directly followed by its text line; the
            // range stops one short of the end because the last line cannot start such a pair.
            var at = Enumerable.Range(0, lines.Length - 1).First(i => lines[i].Contains("tap SingleSelectItemView") && lines[i + 1].EndsWith($"text \"{name}\""));
            // The row number before the dot is what the tap command takes.
            Phone.Command($"tap {lines[at].Trim().Split('.')[0]}");
        }

        /// <summary>
        /// Finds the option whose context object equals the value: a subtype, a time state or a
        /// subject id.
        /// </summary>
        private static SingleSelectOption Option(ScheduleFilterOverlayVm vm, object value) => vm.Items.Single(x => Equals(x.ContextObject, value));

        /// <summary>The line of a day in the calendar on the screen: its grid starts with the week holding the month's first day.</summary>
        private static int CalendarDay(string screen, DateTime date)
        {
            var lines = screen.Split('\n');
            var month = Array.FindIndex(lines, x => x.Contains($"text \"{date:MMMM yyyy}\""));
            // The month's title, its two arrows and the seven weekday titles come before the days.
            var first = lines[month + 10];
            // The first grid cell's day number is 1 when the month starts the grid, otherwise a
            // day of the previous month.
            var number = int.Parse(Regex.Match(first, "text \"(\\d+)\"").Groups[1].Value);
            // For example, if the first cell reads 27 and the month is April, the grid starts at 1
            // March plus 26 days, which is 27 March.
            var start = number == 1 ? new DateTime(date.Year, date.Month, 1) : new DateTime(date.Year, date.Month, 1).AddMonths(-1).AddDays(number - 1);
            // Each day takes one line, so the day's line is its offset from the grid's start; from
            // 27 March, 2 April is 6 lines after the first cell.
            var line = lines[month + 10 + (date.Date - start).Days];
            // The line found must show the day's own number, which checks the arithmetic above.
            Assert.Matches($"text \"{date.Day}\"", line);
            return int.Parse(line.Trim().Split('.')[0]);
        }

        /// <summary>Waits until the screen shows the first pattern and not the second (a list done narrowing).</summary>
        private static void WaitWithout(string present, string absent, int seconds = 30)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Takes a fresh dump on each pass and stops only when the first pattern is on it and
            // the second is not.
            for (var screen = Show(); !Regex.IsMatch(screen, present) || Regex.IsMatch(screen, absent); screen = Show())
            {
                // On timeout the last dump goes into the exception, so the failure shows what the
                // screen held.
                if (watch.Elapsed.TotalSeconds > seconds) throw new Xunit.Sdk.XunitException($"No /{present}/ without /{absent}/ on the screen:\n{screen}");
                Thread.Sleep(200);
            }
        }
    }
}
