using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using SylaLia.V2;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.FileUpload;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views;
using Xamarin.Forms;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>Homework details, submit, resubmit and the offline submit, and the rules under them.</summary>
    [Collection("Homework")]
    public class JobsHomeworkTests
    {
        private static readonly Guid Exercises = Guid.Parse("80000000-0000-4000-8000-000000000001");
        private static readonly Guid Stage2 = Guid.Parse("80000000-0000-4000-8000-000000000022");
        private static readonly Guid Tangram = Guid.Parse("80000000-0000-4000-8000-000000000005");
        private static readonly Guid WaterRocket = Guid.Parse("80000000-0000-4000-8000-000000000004");

        [Fact]
        public void DetailsShowStagesEachWithItsGradeCommentAndAttachmentsAndTheLessonLink()
        {
            OpenHomework("Project: a guide to my town");
            // Each stage's grade comes with its submissions, after the stages show.
            var screen = WaitFor("text \"Stage 1: choose three places\"\\s*\\n(.*\\n)*?.*text \"90%\"(.*\\n)*?.*text \"Stage 2: write the descriptions\"");
            Assert.Matches("text \"Stage 3: make the guide\"", screen);

            // A stage opens its own details: its grade, the teacher's comment, the student's comment and file
            // (past the 1.5 s in which the app takes a second push of the same page for a double tap).
            Thread.Sleep(1600);
            Tap("text \"Stage 1: choose three places\"");
            WaitFor("text \"The city park, the local museum and the river port.\"");
            WaitFor("text \"Stage 1: choose three places\"\\s*\\n(.*\\n)*?.*text \"90%\"(.*\\n)*?.*text \"Online\"", 5);
            // The submitted file: the first touch downloads it, the next opens it.
            for (var i = 0; i < 20 && !Regex.IsMatch(Show(), "popup FullScreenImagePopup"); i++)
            {
                Tap("text \"my-places.png\"");
                Thread.Sleep(500);
            }

            WaitFor("popup FullScreenImagePopup");
            Phone.Command("back");
            Gone("popup");
            Tap("text \"Teacher's comment\"");
            WaitFor("text \"Good choice! Add the opening hours.\"");
            Phone.Command("back");
            WaitFor("text \"Stages\"");
            Phone.Command("back");

            // A homework with the teacher's file and its lesson, which the link opens.
            OpenHomework("Exercises 214-220");
            WaitFor("text \"Quadratic equations worksheet.pdf\"");
            Tap("text \"Algebra online: the discriminant\"");
            WaitFor("^== LessonDetailsPage");
            Phone.Command("back");
            WaitFor("^== HomeworkProcessingPage");
            Phone.Command("back");
        }

        [Fact]
        public void SubmitAPhotoFromTheGalleryOneFromTheCameraAndAPdfDeletingThePhotoShowsTheRestAsEvaluating()
        {
            OpenHomework("Exercises 214-220");
            Tap("tap TouchableIconControl Attach");
            WaitFor("button \"Submit\" \\(disabled\\)");

            AddAttachment("Gallery", "_A1_.*\\.jpg");
            AddAttachment("Camera", "_A2_.*\\.jpg");
            AddAttachment("Pick from files", "_A3_.*\\.pdf");
            TapAfter("_A1_", "icon CancelCircle");
            Gone("_A1_");
            Tap("button \"Submit\"$");

            WaitFor("icon ClockCircuit");
            var screen = Gone("button \"Submit\"|TouchableIconControl Attach\\s");
            Assert.Matches("text \"Your attachments\"(.*\\n)*.*_A2_.*\\.jpg(.*\\n)*.*_A3_.*\\.pdf", screen);
            Assert.DoesNotMatch("_A1_|TouchableIconControl Attach\\s|button \"Submit\"", screen);

            var stored = Applied(Exercises).Single();
            Assert.Equal(AppliedHomeworkStatus.Submitted, stored.CheckStatus);
            Assert.Equal(new[] { "A2.jpg", "A3.pdf" }, stored.SubmittedAttachments.Select(x => Regex.Replace(x.OriginalFilename, "^hw.*_(A\\d)_.*(\\.\\w+)$", "$1$2")).OrderBy(x => x));
            Phone.Command("back");
        }

        [Fact]
        public void AHomeworkToRedoIsResubmittedAndThenEvaluated()
        {
            OpenHomework("Stage 2: write the descriptions");
            WaitFor("text \"Remake\"");
            // The page takes the submit's result once the overlay has opened, as a user sees it settle.
            var opened = Phone.Do(() => ((HomeworkProcessingPage)((NavigationPage)Application.Current.MainPage).CurrentPage).ViewModel
                .ShowResubmitHomeworkOverlayCommand.FirstAsync().ToTask());
            Tap("button \"Resubmit\"");
            Assert.True(opened.Wait(TimeSpan.FromSeconds(30)));
            WaitFor("button \"Submit\" \\(disabled\\)");
            AddAttachment("Gallery", "_A1_.*\\.jpg");
            Tap("button \"Submit\"$");

            WaitFor("icon ClockCircuit");
            Gone("Remake|Resubmit|A draft of two descriptions");
            var stored = Applied(Stage2);
            Assert.Equal(new[] { AppliedHomeworkStatus.Submitted, AppliedHomeworkStatus.MustReDo }, stored.Select(x => x.CheckStatus));
            Assert.Single(stored[0].SubmittedAttachments);
            Phone.Command("back");
        }

        [Fact]
        public void AnOfflineHomeworkIsMarkedDoneWithoutTheOverlay()
        {
            OpenHomework("Extra: tangram puzzles");
            Assert.DoesNotMatch("TouchableIconControl Attach\\s", WaitFor("tap TouchableIconControl CheckCircuit"));
            Tap("tap TouchableIconControl CheckCircuit");

            WaitFor("icon ClockCircuit");
            Gone("CheckCircuit");
            Assert.Equal(AppliedHomeworkStatus.Submitted, Applied(Tangram).Single().CheckStatus);
            Phone.Command("back");
        }

        [Fact]
        public void TheSubmissionStatusDecidesWhatCanBeSubmitted()
        {
            var status = new HomeworkStatusVm();
            (SubmitState, AppliedState, bool) After(AppliedHomeworkStatus applied)
            {
                status.Apply(applied);
                return (status.SubmitState, status.AppliedState, status.IsDiscarded);
            }

            Assert.Equal((SubmitState.Intact, AppliedState.Intact, true), After(AppliedHomeworkStatus.Discarded));
            // No submission yet: it can be submitted (and a discarded one starts over).
            Assert.Equal((SubmitState.CanSubmit, AppliedState.Intact, false), After(AppliedHomeworkStatus.Unknown));
            // Submitted and not yet checked: evaluating, nothing more to submit.
            Assert.Equal((SubmitState.Submitted, AppliedState.Intact, false), After(AppliedHomeworkStatus.Submitted));
            // A cancelled submission can be submitted again.
            Assert.Equal((SubmitState.CanSubmit, AppliedState.Intact, false), After(AppliedHomeworkStatus.Cancelled));
            Assert.Equal((SubmitState.CanResubmit, AppliedState.MustReDo, false), After(AppliedHomeworkStatus.MustReDo));
            Assert.Equal((SubmitState.Submitted, AppliedState.CheckedByTeacher, false), After(AppliedHomeworkStatus.CheckedByTeacher));
        }

        [Fact]
        public async Task ASubmitTheServerRefusesShowsCanNotSubmitAndStoresNothing()
        {
            Home();
            // An online homework needs a comment or a file: the server refuses an empty one.
            var data = (await CompositionRoot.Resolve<IHomeworkService>().Get(WaterRocket)).Data;
            var overlay = Phone.Do(() => CompositionRoot.Resolve<Func<HomeworkItemVm, SubmitHomeworkOverlayVm>>()(
                (HomeworkItemVm)CompositionRoot.Resolve<Func<ScheduleEventData, IScheduleTimeItem>>()(data)));

            // As the offline submit runs it: the command itself, which waits for the alert's answer.
            var result = overlay.SubmitCommand.Execute().Timeout(TimeSpan.FromSeconds(60)).ToTask();
            WaitFor("alert CAN'T SUBMIT");
            Tap("button \"Ok\"");

            Assert.Null(await result);
            Assert.Empty(Applied(WaterRocket));
        }

        [Fact]
        public void ACommentAloneIsSubmittedAndTheServerStoresIt()
        {
            Home();
            // A homework like the exercises, for this test alone.
            var store = CampusApi.Store.Current;
            var id = Guid.NewGuid();
            store.Locked(() =>
            {
                var exercises = store.Homeworks[Exercises];
                return store.Homeworks[id] = new CampusApi.Store.HomeworkRec
                {
                    Id = id, SubjectId = exercises.SubjectId, GroupId = exercises.GroupId, TeacherRoleId = exercises.TeacherRoleId, Title = "Learn a poem by heart",
                    Details = exercises.Details, Type = exercises.Type, Start = exercises.Start, Deadline = exercises.Deadline,
                };
            });
            try
            {
                OpenHomework("Learn a poem by heart");
                Tap("tap TouchableIconControl Attach");
                WaitFor("text \"Type optional comment here\\.\\.\\.\"");
                WaitFor("button \"Submit\" \\(disabled\\)");
                Type("editor \\[", "I learned it by heart");
                WaitFor("button \"Submit\"$");
                Tap("button \"Submit\"$");

                // The overlay hides after the submit.
                Gone("button \"Submit\"|editor \\[");
                Assert.Equal("I learned it by heart", Applied(id).Single().StudentComment);
                Phone.Command("back");
            }
            finally
            {
                store.Locked(() => store.Homeworks.Remove(id) | store.AppliedHomeworks.RemoveAll(x => x.HomeworkId == id) > 0);
            }
        }

        /// <summary>Opens a homework from Home's upcoming events.</summary>
        private static void OpenHomework(string name)
        {
            Home();
            TapAfter("tap EventsItemView", $"text \"{Regex.Escape(name)}\"$", before: true);
            WaitFor("^== HomeworkProcessingPage");
            WaitFor($"^\\s*\\d+\\.\\s+text \"{Regex.Escape(name)}\"$");
        }

        /// <summary>Waits until no line of the screen matches the pattern, and returns the screen.</summary>
        private static string Gone(string pattern)
        {
            var screen = Show();
            for (var i = 0; i < 50 && Regex.IsMatch(screen, pattern); i++, screen = Show()) Thread.Sleep(200);
            Assert.DoesNotMatch(pattern, screen);
            return screen;
        }

        [Fact]
        public void AnUploadedAttachmentWhoseSaveFailedIsSavedOnTapAndCountsBesideAFailedOne()
        {
            Home();
            var saves = 0;
            var cache = Fake<IFileCacheService>.Of((m, a) => m.Name == nameof(IFileCacheService.SaveLocalAsync)
                ? Task.FromResult(++saves == 1 ? FileCacheStatus.Cancelled : FileCacheStatus.Done)
                : Fake<object>.Default(m));
            // A file named "fails" is refused by the upload; any other is stored under a new id.
            var upload = Fake<IFileUploadService>.Of((m, a) => ((StoredFileInfo)a[0]).OriginalFilename == "fails"
                ? Task.FromResult((FileUploadStatus.Error, (ExtendedFileInfo)null))
                : Task.FromResult((FileUploadStatus.Done, new ExtendedFileInfo { Id = Guid.NewGuid() })));
            var picked = new ReplaySubject<StoredFileInfoStream>();
            var creator = Fake<IAttachmentCreator>.Of((m, _) => m.Name == "get_ResultObservable" ? picked : Fake<object>.Default(m));
            var attachments = Phone.Do(() => new SubmitAttachmentsVm(null, null,
                (stream, info) => new SubmitAttachmentVm(stream, info, upload, cache), null, _ => creator));

            // Uploaded, but its local save is cancelled: a tap saves it again.
            picked.OnNext(new StoredFileInfoStream { OriginalFilename = "saved" });
            Until(() => attachments.Attachments.SingleOrDefault()?.State == SubmitAttachmentState.Submitted);
            var saved = attachments.Attachments.Single();
            Phone.Do(() => saved.ItemTappedCommand.Execute().Subscribe());
            Until(() => saved.State == SubmitAttachmentState.Cached);

            // Beside one whose upload failed, the whole reads as Intact, yet the list still has items.
            picked.OnNext(new StoredFileInfoStream { OriginalFilename = "fails" });
            Until(() => attachments.Attachments.Count == 2 && attachments.Attachments[1].State == SubmitAttachmentState.SubmitError);
            Until(() => attachments.State == SubmitAttachmentState.Intact);
            Assert.True(attachments.HasItems);
        }

        /// <summary>Adds an attachment the given way and waits until it is uploaded (its size shows).</summary>
        private static void AddAttachment(string way, string name)
        {
            Tap("tap FileAttachmentCreatorView");
            Tap($"button \"{way}\"");
            if (way == "Camera")
            {
                Tap("tap BoxView");
                Tap("text \"Use Photo\"");
            }

            WaitFor($"{name}\"\\s*\\n.*text \"\\d+Kb\"");
        }

        /// <summary>Taps the first line matching then that follows (or, with before, precedes) a line matching pattern.</summary>
        private static void TapAfter(string pattern, string then, bool before = false)
        {
            var lines = WaitFor(before ? then : pattern).Split('\n');
            var at = Array.FindIndex(lines, x => Regex.IsMatch(x, before ? then : pattern));
            var line = before
                ? lines.Take(at).Last(x => Regex.IsMatch(x, pattern))
                : lines.Skip(at).First(x => Regex.IsMatch(x, then));
            Phone.Command($"tap {line.Trim().Split('.')[0]}");
        }

        /// <summary>What the server holds of the student's submissions of a homework, newest first, read as the app reads them.</summary>
        private static AppliedHomework[] Applied(Guid homework) =>
            CompositionRoot.Resolve<IHomeworkService>().GetAppliedHomeworks(homework).GetAwaiter().GetResult().Data?.ToArray() ?? Array.Empty<AppliedHomework>();
    }
}
