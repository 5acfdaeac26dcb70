/*
 * Backs an overlay in which the user submits one homework item with a comment and attachments. The
 * attachments helper is built from the item. A published stream over attachment state and comment
 * gates SubmitCommand. The command sends a SubmitHomeworkRequest through the homework service via
 * RequestAsync. While the view is active, a non-default result from the command hides the overlay,
 * and Dispose ends the shared stream held in lifetime.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;

namespace SylaLia.V2.ViewModels
{
    public class SubmitHomeworkOverlayVm : BaseOverlayVm, IDisposable
    {
        /// <summary>
        /// Holds the connection of the published isCompleted stream until Dispose.
        /// </summary>
        readonly CompositeDisposable lifetime = new CompositeDisposable();

        public SubmitHomeworkOverlayVm(HomeworkItemVm item,
                                       Func<ISubmitUnitInfo, ICacheItemInfo, ISubmitAttachments> submitAttachments,
                                       IHomeworkService                                          homeworkService,
                                       IDialogService                                            dialogService)
        {
            // The item is passed twice, once as the submit-unit info and once as the cache-item
            // info.
            SubmitAttachments = submitAttachments(item, item);

            // Sets Comment to an empty string when it is null, so the check and the request below
            // start from an empty string. The ??= operator keeps any value already set.
            Comment ??= string.Empty;

            // Submission is allowed once the attachments reach at least Submitted or the comment is
            // non-empty. Publish shares one subscription between the command's can-execute and any
            // other subscriber; it stays cold until Connect.
            var isCompleted = this
                .WhenAnyValue(p => p.SubmitAttachments.State, p => p.Comment)
                .Select(t => t.Item1 >= SubmitAttachmentState.Submitted || 
                             !String.IsNullOrEmpty(t.Item2))
                .Publish();

            // Runs on the main thread scheduler. Comment and the attachment ids are read when the
            // command executes, not when it is created. The error handler given to RequestAsync
            // logs the codes and shows an alert.
            SubmitCommand = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    var request = new SubmitHomeworkRequest(item.Id,
                                                            Comment,
                                                            SubmitAttachments.Attachments
                                                                             .Select(a =>
                                                                                         a.RemoteFileInfo.Id)
                                                                             .ToArray());
                    return await RequestAsync<AppliedHomework>(
                        () => homeworkService.Submit(request),
                        async codes =>
                        {
                            Logger.Information("Error on homework submit: {Codes}", codes);
                            await dialogService.DisplayAlert(Localize.CanNotSubmit, "", Localize.Ok);
                        });
                }, isCompleted.ObserveOn(RxApp.MainThreadScheduler), RxApp.MainThreadScheduler);

            // Connecting only after SubmitCommand exists means the command is already subscribed
            // when WhenAnyValue emits its first value, since Publish does not replay values to
            // later subscribers.
            isCompleted.Connect().DisposeWith(lifetime);

            // Hides the overlay only for results where IsDefault is false. The subscription is
            // added to the activation disposables, so it ends on deactivation.
            this.WhenActivated(d => { d.Add(this.HideWith(SubmitCommand.Where(x=>!x.IsDefault()).Select(_ => Unit.Default))); });
        }


        public ISubmitAttachments SubmitAttachments { get; }

        [Reactive]
        public string Comment { get; set; }
 
        public ReactiveCommand<Unit, AppliedHomework> SubmitCommand { get; }

        /// <summary>
        /// Disposing lifetime disconnects isCompleted, after which SubmitCommand's can-execute gets
        /// no new values.
        /// </summary>
        public void Dispose() => lifetime?.Dispose();
    }
}
