using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using SylaLia.V2;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ExpiredUploader;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.ItemTemplates.Attachments;
using Xamarin.Forms;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>Tests: details, join, answer, finish, results and the upload of unsent tests, and the rules under them.</summary>
    [Collection("Tests")]
    public class JobsTestTests
    {
        private static readonly Guid Quiz = Guid.Parse("70000000-0000-4000-8000-000000000001");
        private static readonly Guid Practice = Guid.Parse("70000000-0000-4000-8000-000000000002");
        private static readonly Guid Essay = Guid.Parse("70000000-0000-4000-8000-000000000003");
        private static readonly Guid VocabularyQuiz = Guid.Parse("70000000-0000-4000-8000-000000000008");

        /// <summary>A numbered line of the screen whose text is exactly this.</summary>
        private static string Text(string text) => $"^\\s*\\d+\\.\\s+text \"{Regex.Escape(text)}\"$";

        /// <summary>
        /// Home, then the test's details from the Tests list, where it stands whatever else is live at the hour
        /// (the list polls, so the tap is checked).
        /// </summary>
        private static void OpenDetails(string test = "Quadratic equations: quiz")
        {
            Home();
            OpenFromHome(Text("Tests"), "ScheduleEventsListPage");
            for (var tries = 0; !OnPage("TestDetailsPage") && tries < 5; tries++)
            {
                TapRow("EventsItemView", Text(test));
                System.Threading.Thread.Sleep(500);
            }

            WaitFor("^== TestDetailsPage");
        }

        /// <summary>The quiz's files, once: the download button goes and Join comes when every file is cached.</summary>
        private static string DownloadQuizFiles()
        {
            var screen = WaitFor("button \"Join\"|TouchableIconControl Download");
            if (!screen.Contains("button \"Join\"")) Tap("TouchableIconControl Download");
            return WaitFor("button \"Join\"");
        }

        /// <summary>Next (or Back), until that question shows: a move within the input throttle of the last one is dropped.</summary>
        private static void Next(string question, string button = "Next")
        {
            for (var tries = 0; ; tries++)
            {
                Tap($"button \"{button}\"");
                try
                {
                    WaitFor(Text(question), 3);
                    return;
                }
                catch (Xunit.Sdk.XunitException) when (tries < 5)
                {
                }
            }
        }

        [Fact]
        public void DetailsShowTheTestAndDownloadItsFilesBeforeJoin()
        {
            OpenDetails();
            var screen = WaitFor(Text("Five questions, 40 minutes"));
            Assert.Matches(new Regex(Text("Formula sheet.pdf"), RegexOptions.Multiline), screen);
            Assert.DoesNotMatch("button \"Join\"", screen);

            DownloadQuizFiles();
            WaitFor("\\A(?![\\s\\S]*TouchableIconControl Download)[\\s\\S]*button \"Join\"");
            Phone.Command("back");
        }

        [Fact]
        public void QuizIsJoinedAnsweredInEveryKindFinishedAndItsResultsShown()
        {
            OpenDetails();
            DownloadQuizFiles();
            Tap("button \"Join\"");
            // Joined through the tracker hub: the first question and the time left.
            WaitFor("^== ParticipateTestPage");
            WaitFor(Text("Question 1"));
            Assert.Matches("text \"\\d\\d:\\d\\d:\\d\\d\"", Show());

            Tap(Text("1"));
            Next("Question 2");
            Tap(Text("2"));
            Tap(Text("3"));
            Next("Question 3");
            Tap(Text("None"));
            Next("Question 4");
            Next("Question 5");
            Tap(Text("Add attachment"));
            Tap("button \"Camera\"");
            Tap("tap BoxView");
            Tap(Text("Use Photo"));
            WaitFor("text \"Q5_A1_.*\\.jpg\"");
            // The photo uploads itself; give it the moment a user would before finishing.
            System.Threading.Thread.Sleep(3000);
            // The text answer last: every question is answered, but no finish comes by itself while the text is being typed.
            Next("Question 4", "Back");
            Type("editor", "When the discriminant is zero.");
            WaitFor("Symbols 30 / Words 5");
            System.Threading.Thread.Sleep(1500);
            Assert.DoesNotMatch("Are you sure you want to finish", Show());

            // Finish from the header, with confirmation.
            Tap("ChevronRightCircle");
            WaitFor(Text("You have time left. Are you sure you want to finish the test now?"));
            Tap("button \"Yes\"");

            // Results: three choice answers right (5 of the 10 points), the text and the photo wait for the teacher.
            var screen = WaitFor("^== TestResultsLightPage", 60);
            screen = WaitFor(Text("5/10"));
            Assert.Matches("text \"Scored 2 of 2 ?\"", screen);
            Assert.Equal(2, Regex.Matches(screen, Text("In review"), RegexOptions.Multiline).Count);
            // What the server stored.
            var tests = CompositionRoot.Resolve<ITestService>();
            var result = tests.ListTestResultsForSelf(Quiz).Result.Data.Single();
            var applied = tests.GetTestResults(result.Id).Result.Data;
            Assert.Equal("When the discriminant is zero.", applied.AppliedTestQuestions[3].Text);
            Assert.Single(applied.AppliedTestQuestions[4].SubmittedAttachments);
            Assert.Equal(5, applied.AppliedTestQuestions.Sum(q => q.Points));
            // The server's tracker heard the successful submit as completed, not as an error.
            var store = CampusApi.Store.Current;
            Until(() => store.Locked(() => store.TrackerEvents.Any(e => e.TestId == Quiz && e.EventType == (int)TrackerEventType.Completed)));
            Assert.DoesNotContain(store.Locked(() => store.TrackerEvents.ToArray()), e => e.TestId == Quiz && e.EventType == (int)TrackerEventType.SubmitError);

            // The full results come with a finger drawn up their panel; Share hands them on as an image.
            Phone.Command($"swipe {Line("pan ContentView")} up");
            var shared = Printed(() => Tap("TouchableIconControl Share"), "\\[share\\] file .*\\.png");
            using (var image = SkiaSharp.SKBitmap.Decode(Regex.Match(shared, "\\[share\\] file (.*\\.png) \\(").Groups[1].Value))
            {
                Assert.True(image.Width > 0);
            }

            // The touch layer just above the question's name opens its answer.
            Phone.Command($"tap {Line(Text("Question 5")) - 1}");
            WaitFor("text \"Q5_A1_.*\\.jpg\"");
            Phone.Command("back");
        }

        [Fact]
        public void PracticeIsLeftWithConfirmationAndFinishesItselfOnceAllIsAnswered()
        {
            OpenDetails("Practice: Newton's laws");
            Tap("button \"Join\"");
            // Its own 20 minutes from the moment it is joined, not the days it stays open.
            WaitFor("text \"00:(19|20):\\d\\d\"");

            Phone.Command("back");
            WaitFor(Text("Results will NOT be saved!"));
            Tap("button \"Yes\"");
            WaitFor("^== TestDetailsPage");

            Tap("button \"Join\"");
            WaitFor(Text("Question 1"));
            Tap(Text("Second law"));
            Next("Question 2");
            Tap(Text("newton"));
            Tap(Text("kg*m/s^2"));
            Next("Question 3");
            Tap(Text("Measure the mass"));
            // All answered: the finish asks by itself; a practice can be taken again, so no only-once notice.
            var screen = WaitFor(Text("You have time left. Are you sure you want to finish the test now?"));
            Assert.Matches(new Regex(Text("Results will be uploaded. Continue?"), RegexOptions.Multiline), screen);
            Tap("button \"Yes\"");

            WaitFor("^== TestResultsLightPage", 60);
            WaitFor(Text("3/5"));
            var tests = CompositionRoot.Resolve<ITestService>();
            Assert.NotEmpty(tests.ListTestResultsForSelf(Practice).Result.Data);
            Phone.Command("back");
        }

        [Fact]
        public void PracticeFinishesWhenItsTimeRunsOut()
        {
            var test = CampusApi.Store.Current.Tests[Practice];
            var duration = test.Duration;
            test.Duration = TimeSpan.FromSeconds(15);
            try
            {
                OpenDetails("Practice: Newton's laws");
                Tap("button \"Join\"");
                WaitFor(Text("Question 1"));
                Tap(Text("Second law"));
                WaitFor("alert Test is ended! Sorry! You have no more time to complete the test.", 60);
                Tap("button \"Ok\"");
                WaitFor("^== TestResultsLightPage", 60);
                WaitFor(Text("1/5"));
                Phone.Command("back");
            }
            finally
            {
                test.Duration = duration;
            }
        }

        [Fact]
        public void EssayTakesTextAndVoiceOnItsOwnPageIsRetriedAfterAFailedSubmitAndReturnsToItsDetails()
        {
            OpenDetails("Essay: my favourite book");
            Tap("button \"Join\"");
            // The homework-like test's own page: paging waits while the submit is possible, so the question's tile opens the next.
            WaitFor("^== ParticipateSubmittableTestPage");
            Type("editor", "My favourite book is about a town.");
            TapRow("BaseGrid", Text("02"));
            WaitFor(Text("Reading"));
            TapRow("Frame", "icon Microphone");
            WaitFor(Text("TAP TO STOP"));
            System.Threading.Thread.Sleep(2000);
            TapRow("Frame", "icon StopFilled");
            WaitFor("text \"recordQ2_.*\\.m4a\"");

            // The server is down when the finish (asked by itself, all being answered) submits.
            CampusApi.Store.Current.FailingPath = "/api/v2/test/submitTest";
            try
            {
                WaitFor(Text("You have time left. Are you sure you want to finish the test now?"));
                Tap("button \"Yes\"");
                WaitFor("alert ", 60);
                Tap("button \"Ok\"");
                CampusApi.Store.Current.FailingPath = null;
                Tap("button \"Retry\"");
            }
            finally
            {
                CampusApi.Store.Current.FailingPath = null;
            }

            // Submitted, it goes back to where it was opened from: its details, with no Join.
            WaitFor("^== TestDetailsPage", 60);
            var screen = WaitFor(Text("Essay: my favourite book"));
            Assert.DoesNotMatch("button \"Join\"", screen);
            var tests = CompositionRoot.Resolve<ITestService>();
            var result = tests.ListTestResultsForSelf(Essay).Result.Data.Single();
            var applied = tests.GetTestResults(result.Id).Result.Data;
            Assert.Equal("My favourite book is about a town.", applied.AppliedTestQuestions[0].Text);
            Assert.Single(applied.AppliedTestQuestions[1].SubmittedAttachments);
            Phone.Command("back");
        }

        [Fact]
        public async Task UnsentTestsAreSubmittedOrReopenedOnHome()
        {
            Home();
            var cache = CompositionRoot.Resolve<IDbCache<Guid, ParticipateTestPlain>>();
            // Finished offline: submitted (the server already has it, a known error, so it leaves the cache too).
            await cache.AddOrUpdate(new ParticipateTestPlain
            {
                Id = VocabularyQuiz, TestType = TestType.Online, Name = "Vocabulary quiz: the town",
                JoinedAt = DateTimeOffset.Now.AddDays(-3), CompletedAt = DateTimeOffset.Now.AddDays(-3).AddMinutes(10),
                СanRejoinUntil = DateTimeOffset.Now.AddDays(-3).AddMinutes(30),
            });
            // Unfinished and still open: reopened, left in the cache.
            await cache.AddOrUpdate(new ParticipateTestPlain
            {
                Id = Quiz, TestType = TestType.Online, Name = "Quadratic equations: quiz",
                JoinedAt = DateTimeOffset.Now, СanRejoinUntil = DateTimeOffset.Now.AddMinutes(20),
            });

            // The alert at the end waits for its Ok.
            var run = CompositionRoot.Resolve<IExpiredUploader>().CheckAndLoad();

            WaitFor("^== TestDetailsPage");
            WaitFor(Text("Quadratic equations: quiz"));
            WaitFor("alert Your Test Results will be automatically uploaded");
            Tap("button \"Ok\"");
            await run;
            Assert.Null(await cache.GetByKeyAsync(VocabularyQuiz));
            Assert.NotNull(await cache.GetByKeyAsync(Quiz));
            await cache.Remove(Quiz);
            Phone.Command("back");
        }

        [Fact]
        public void AQuestionsImageCarouselTakesTheHeightOfTheImagesItIsGivenNow()
        {
            Home();
            // An image is in the file cache once its ratio is known.
            var ratios = new System.Collections.Concurrent.ConcurrentDictionary<Guid, double>();
            var cache = Fake<IFileCacheService>.Of((m, a) => m.Name switch
            {
                nameof(IFileCacheService.CheckIfCachedAndValid) => Task.FromResult(ratios.ContainsKey(((ExtendedFileInfo)a[0]).Id)),
                nameof(IFileCacheService.SaveAsync) => Task.FromResult(FileCacheStatus.Done),
                nameof(IFileCacheService.Get) => Task.FromResult(new CachedFileInfo { Id = (Guid)a[0], AspectRatio = ratios[(Guid)a[0]] }),
                _ => Fake<object>.Default(m),
            });
            AttachmentVm Image(double? ratio)
            {
                var id = Guid.NewGuid();
                if (ratio != null) ratios[id] = ratio.Value;
                var image = Phone.Do(() => new AttachmentVm(new ExtendedFileInfo { Id = id }, null, cache));
                Until(() => ratio == null || image.FileInfo?.AspectRatio == ratio);
                return image;
            }

            System.Collections.Generic.ICollection<AttachmentVm> Images(params AttachmentVm[] images) => images.ToList().AsReadOnly();
            double HeightFor(double ratio) => LayoutEx.QuestionImageWidth / ratio;
            var tall = Image(0.5);
            var wide = Image(2);
            var loading = Image(null);

            // Images whose sizes are known already set the height, and the carousel follows.
            var view = Phone.Do(() => new ImagesCarouselDelayedView { Images = Images(tall, loading) });
            Until(() => view.HeightRequest == HeightFor(0.5));
            Until(() => view.Content is ImagesCarouselView);

            // Other images take over the height; an image of the ones before that loads later no longer moves it.
            Phone.Do(() => view.Images = Images(wide));
            Until(() => view.HeightRequest == HeightFor(2));
            ratios[loading.Id] = 0.25;
            Phone.Do(() => loading.SaveCommand.Execute().Subscribe());
            Until(() => loading.FileInfo?.AspectRatio == 0.25);

            // Emptied before its carousel came: the spinner stays.
            Phone.Do(() =>
            {
                view.Images = Images(tall);
                return view.Images = Images();
            });
            System.Threading.Thread.Sleep(2000);
            Assert.True(Phone.Do(() => view.Content is ActivityIndicator));
            Assert.Equal(HeightFor(2), Phone.Do(() => view.HeightRequest));
        }

        [Fact]
        public void ALoadingDialogHiddenAfterTwoDelayedShowsStaysHidden()
        {
            // As the results page shows it: delayed, around a request; asked twice before the delay runs out, then hidden.
            var dialog = Phone.Do(() => CompositionRoot.Resolve<ILoadingDialog>());
            try
            {
                Phone.Do(() => { dialog.Show(100); dialog.Show(100); dialog.Hide(); return 0; });
                // Well past both delays, the dialog has not come up.
                var watch = System.Diagnostics.Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 600 && !Phone.Do(() => dialog.IsShowing)) System.Threading.Thread.Sleep(50);
                Assert.False(Phone.Do(() => dialog.IsShowing));
            }
            finally
            {
                Phone.Do(() => { dialog.Hide(); return 0; });
            }
        }

        [Fact]
        public void JoinWindowQuestionStatusAndFinishRules()
        {
            // Joining: from CanJoin until the test is ending.
            Assert.False(ScheduleTimeState.Upcoming.IsInCanJoinPeriod());
            Assert.True(ScheduleTimeState.CanJoin.IsInCanJoinPeriod());
            Assert.True(ScheduleTimeState.Started.IsInCanJoinPeriod());
            Assert.False(ScheduleTimeState.IsEnding.IsInCanJoinPeriod());
            Assert.False(ScheduleTimeState.HasPassed.IsInCanJoinPeriod());
            // Only a cached (or file-less) test can be joined.
            Assert.False(CacheState.Pending.IsReady());
            Assert.True(CacheState.Cached.IsReady());
            Assert.True(CacheState.NoFiles.IsReady());

            // A question counts as done once answered; visiting it is not enough.
            Assert.False(QuestionStatus.Visited.IsExecuted());
            Assert.False(QuestionStatus.Active.IsExecuted());
            Assert.True(QuestionStatus.Answered.IsExecuted());
            Assert.True(QuestionStatus.AutoCheckNotValid.IsExecuted());

            // Finishing: a completed test is taken again only when it is a practice (mock) one; leaving or an error allows a new attempt.
            Assert.True(ParticipateState.Completed.IsCompletedOrError());
            Assert.True(ParticipateState.LeaveByUser.IsCompletedOrError());
            Assert.False(ParticipateState.AllQuestionsAnswered.IsCompletedOrError());
            Assert.False(ParticipateState.InProgress.IsCompletedOrError());
            Assert.False(ParticipateState.Completed.CanParticipate());
            Assert.True(ParticipateState.Completed.CanParticipate(isMock: true));
            Assert.True(ParticipateState.LeaveByUser.CanParticipate());
            Assert.False(ParticipateState.InProgress.CanParticipate());
        }
    }
}
