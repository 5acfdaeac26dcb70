/*
 * Drives a lesson detail screen. The constructor applies the item's lesson data through
 * ValidateWith, which fills Data, VcsUri and TeacherAttachments. OnPushedToStack runs ValidateWith
 * again with a freshly fetched lesson. Each activation requests the lesson results: the first
 * result supplies Grades and, when it has a comment, GradesTeacherComment. VcsLinkIsInvalid and
 * ShowGradesBlock follow VcsUri and Grades. JoinCommand can run only for items of Lesson type
 * whose TimeState is in the can-join period. Subscriptions and attachment objects are added to
 * Lifetime.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.ViewModels.Attachments;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace SylaLia.V2.ViewModels
{
    public class LessonDetailsVm : FactoryVm
    {
        /// <summary>
        /// Builds an attachments object from a comment source and the cache item; used both for the
        /// lesson's teacher attachments and for the grade comment.
        /// </summary>
        private readonly Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory;
        private readonly ILessonService lessonService;

        public LessonDetailsVm(
            LessonItemVm item,
            Func<Uri, LessonItemVm, LessonVcsVm> vcsVmFactory,
            Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
            ILessonService lessonService,
            IDialogService dialogService,
            InitHelper initHelper,
            IScopeDisposer scopeDisposer)
        {
            Item = item;
            this.commentAttachmentsFactory = commentAttachmentsFactory;
            this.lessonService = lessonService;

            // Item must be assigned above before this call, because ValidateWith returns at once
            // when Item is null.
            ValidateWith(item.Data);

            // Adds the scope disposer to Lifetime, so it is released together with the
            // subscriptions attached there.
            Lifetime.Add(scopeDisposer);

            // Join command
            JoinCommand = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    // A link that ValidateWith rejected leaves VcsUri null, so the user gets an
                    // alert instead of navigation.
                    if (VcsUri.IsDefault())
                    {
                        await dialogService.DisplayAlert(Localize.VcsLinkIsIncorrect, "", Localize.Ok);
                        return;
                    }

                    // Задание axUp для ЦДО
                    if (Data?.VcsType == VcsType.Campus)
                    {
                        // The Campus link opens inside the app on a pushed page. Every other link
                        // goes to the system launcher.
                        await NavigationService.Navigate(NavigationRequest<LessonVcsVm>.Push(() => Task.FromResult(vcsVmFactory(VcsUri, Item))));
                    }
                    else
                    {
                        // Hands the absolute URI to the platform launcher; the boolean result is
                        // not examined.
                        await Xamarin.Essentials.Launcher.TryOpenAsync(VcsUri);
                    }
                },
                Item.Type.Is(CommonScheduleType.Lesson)
                    ? this.WhenAnyValue(p => p.Item.TimeState)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Select(state => state.IsInCanJoinPeriod())
                    : Observable.Return(false));

            // Until the main-thread scheduler delivers the first value, VcsLinkIsInvalid reads as
            // the initial false.
            this.WhenAnyValue(p => p.VcsUri)
                .Select(u => u.IsDefault())
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.VcsLinkIsInvalid, initialValue: false)
                .DisposeWith(Lifetime);

            // ShowGradesBlock is derived from Grades through NotNullAndAny and stays false until
            // the first value arrives.
            this.WhenAnyValue(p => p.Grades)
                .Select(u => u.NotNullAndAny())
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.ShowGradesBlock, initialValue: false)
                .DisposeWith(Lifetime);

            // Passes initHelper four things: the lesson-results request, a handler for the
            // response, an empty third callback and the task pool scheduler.
            this.WhenActivated((CompositeDisposable d) => initHelper.Setup(
                () => RequestAsync(() => lessonService.GetLessonResults(item.Id)),
                response =>
                {
                    // Only the first result is used, and the null-conditional accesses below cover
                    // a missing one.
                    var gradesResult = response.FirstSafe();
                    Grades = gradesResult?.Grades;
                    
                    // Grades is updated even when there is no comment. An empty comment keeps any
                    // earlier GradesTeacherComment.
                    if (string.IsNullOrEmpty(gradesResult?.Comment)) return;

                    // Activation can repeat, so the previous comment object is disposed before it
                    // is replaced.
                    GradesTeacherComment?.Dispose();
                    GradesTeacherComment = commentAttachmentsFactory(gradesResult, Item);

                    // Also tied to Lifetime, so the last comment object is released with the view
                    // model.
                    GradesTeacherComment.DisposeWith(Lifetime);
                },
                () => { },
                RxApp.TaskpoolScheduler
                ));
        }


        /// <summary>
        /// Applies lesson data to this view model and to Item. It returns without changes when Item
        /// is null, and it logs and returns when data is null.
        /// </summary>
        private void ValidateWith(LessonData data)
        {
            if (Item == null)
                return;

            if (data == null)
            {
                Logger.Error("{Entity} is null in ValidateWith!", nameof(LessonData));
                return;
            }

            Data = data;

            // Keeps the list item in step with the same data shown here.
            Item.ValidateWith(data);

            VcsUri = Uri.TryCreate(data.Link, UriKind.Absolute, out var url) 
                     && url.Segments.Length >= 2
                ? url
                : null;

            // Disposes old attachments before rebuilding them. The property is null when the data
            // has no attachments.
            TeacherAttachments?.Dispose();
            TeacherAttachments = data.Attachments.NotNullAndAny()
                ? commentAttachmentsFactory(data, Item)
                : null;
        }


        public LessonItemVm Item { get; }

        /// <summary>
        /// Read by JoinCommand to choose between in-app navigation and the launcher.
        /// </summary>
        [Reactive] private LessonData Data { get; set; }

        [Reactive] public Uri VcsUri { get; set; }
        [ObservableAsProperty] public bool VcsLinkIsInvalid { get; }

        [Reactive] public ICommentAttachments TeacherAttachments { get; private set; }
        

        [Reactive] public IReadOnlyCollection<GradeData> Grades { get; private set; }

        [ObservableAsProperty] public bool ShowGradesBlock { get; }

        [Reactive] public ICommentAttachments GradesTeacherComment { get; private set; }


        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> JoinCommand { get; }


        /// <summary>
        /// Fetches the lesson again each time the page is pushed. A default result leaves the data
        /// from the constructor in place.
        /// </summary>
        public override async Task OnPushedToStack()
        {
            var lesson = await RequestAsync(() => lessonService.Get(Item.Id));
            if(!lesson.IsDefault())
                ValidateWith(lesson);
        }
    }
}
