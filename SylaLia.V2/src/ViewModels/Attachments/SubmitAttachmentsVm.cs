/*
 * Gathers attachment view models for one submit unit and keeps one combined state for them. Items
 * come from two places: results pushed by an attachment creator, and attachments restored from a
 * cached answer. All additions go into a locked source list, which is mirrored onto the main
 * thread as a read-only bound list. A shared published change stream from that list removes items
 * whose delete command fires and recomputes the combined state when items leave or change state.
 * Cleanup uses the combined state stream to wait, for a bounded time, until submitting ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Test;
using SylaLia.V2.ViewModels.Questions;
using Campus.Common.SharedHelpers.Extensions;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Attachments
{
    public class SubmitAttachmentsVm : FactoryVm, ISubmitAttachments
    {
        /// <summary>
        /// The mutable backing list. Reads and writes here take its SyncRoot lock, because
        /// additions arrive on the task pool while other callers read it.
        /// </summary>
        private readonly ObservableCollectionExtended<SubmitAttachmentVm> attachmentsSource = new ObservableCollectionExtended<SubmitAttachmentVm>();
        /// <summary>
        /// Assigned by Bind in the constructor and updated on the main thread scheduler, so UI
        /// bindings see changes only after they are marshalled there.
        /// </summary>
        private readonly ReadOnlyObservableCollection<SubmitAttachmentVm> attachments;
        private readonly Func<Campus.API.V2.RestClient.DTOs.ExtendedFileInfo, SubmitAttachmentVm> cachedAttachmentVmFactory;
        private readonly Subject<SubmitAttachmentVm> onItemRemoved = new Subject<SubmitAttachmentVm>();
        /// <summary>
        /// Upper bound on how long PerformCleanup waits for submission to settle.
        /// </summary>
        private readonly TimeSpan waitSubmittingPeriod = TimeSpan.FromMilliseconds(5000);
        [Reactive] public SubmitAttachmentState State { get; set; }

        public SubmitAttachmentsVm(ISubmitUnitInfo submitUnit, ICacheItemInfo cacheItemInfo
            , Func<Campus.API.V2.RestClient.DTOs.StoredFileInfoStream, ICacheItemInfo, SubmitAttachmentVm> submitAttachmentVmFactory
            , Func<Campus.API.V2.RestClient.DTOs.ExtendedFileInfo, SubmitAttachmentVm> cachedAttachmentVmFactory
            , Func<ISubmitUnitInfo, IAttachmentCreator> attachmentCreatorFactory
            )
        {
            this.cachedAttachmentVmFactory = cachedAttachmentVmFactory;
            AttachmentCreator = attachmentCreatorFactory.Invoke(submitUnit);

            // Each created attachment is wrapped together with the cache item info and added from
            // the task pool.
            AttachmentCreator.ResultObservable
                .SubscribeOn(ReactiveUI.RxApp.TaskpoolScheduler)
                .ObserveOn(ReactiveUI.RxApp.TaskpoolScheduler)
                .Subscribe(attachment =>
                {
                    var attachmentVm = submitAttachmentVmFactory.Invoke(attachment, cacheItemInfo);
                    AddAttachment(attachmentVm);
                });

            // Published so the removal handler, delete merge and state watcher share one
            // subscription to the source list. Nothing flows until Connect is called below.
            // DisposeMany disposes each item once it leaves the list.
            var attachmentsSourceCnx =
                attachmentsSource.ToObservableChangeSet()
                    .SubscribeOn(RxApp.TaskpoolScheduler).ObserveOn(RxApp.MainThreadScheduler)
                    .Bind(out attachments).DisposeMany().Publish();

            // Recomputes without passing a state, so the Opening guard in UpdateState does not
            // apply. It then tells OnItemRemoved listeners which item left.
            attachmentsSourceCnx.OnItemRemoved(_ =>
            {
                UpdateState();
                onItemRemoved?.OnNext(_);
            }).Subscribe();
            // Merges every item's delete command. A non-default emitted item is removed under the
            // lock, and that removal then reaches the handler above.
            attachmentsSourceCnx.MergeMany(i => i.DeleteCommand)
                .Where(a => !a.IsDefault())
                .Subscribe(a =>
                {
                    lock (((ICollection)attachmentsSource).SyncRoot)
                    {
                        attachmentsSource.Remove(a);
                    }
                })
                .DisposeWith(Lifetime);

            // Only changes from real senders to a state other than Intact reach the aggregation.
            var attachmentStateCnx = attachmentsSourceCnx
                .WhenPropertyChanged(vm => vm.State)
                .Where(pv => !pv.IsDefault() && !pv.Sender.IsDefault() && pv.Value != SubmitAttachmentState.Intact)
                .Publish();

            attachmentStateCnx
                .Subscribe(pv =>
                {
                    // Passes the new item state, so a change to Opening leaves the combined state
                    // untouched.
                    UpdateState(pv.Value);
                });
            attachmentStateCnx
                .Skip(1)
                .Subscribe(async pv =>
                {
                })
                .DisposeWith(Lifetime);

            // The derived stream is connected before the source stream, so its subscription is in
            // place when the source starts emitting.
            attachmentStateCnx.Connect().DisposeWith(Lifetime);
            attachmentsSourceCnx.Connect().DisposeWith(Lifetime);

            onItemRemoved.DisposeWith(Lifetime);

            // DistinctUntilChanged keeps recomputations that produce the same combined state from
            // re-emitting.
            StateCnx = this.WhenAnyValue(p => p.State).DistinctUntilChanged();
        }

        public IDisposable Activate()
        {
            // Returns null when there is no creator.
            return AttachmentCreator?.Activate();
        }

        public IAttachmentCreator AttachmentCreator { get; }

        public IObservable<SubmitAttachmentVm> OnItemRemoved => onItemRemoved.AsObservable();
        public IObservable<SubmitAttachmentState> StateCnx { get; }

        public ReadOnlyObservableCollection<SubmitAttachmentVm> Attachments => attachments;

        public bool HasItems
        {
            get
            {
                lock (((ICollection)attachmentsSource).SyncRoot)
                {
                    return attachmentsSource.NotNullAndAny();
                }
            }
        }
        
        public IReadOnlyCollection<TProperty> SelectFromItems<TProperty>(Func<SubmitAttachmentVm, TProperty> selector) where TProperty : class
        {
            lock (((ICollection)attachmentsSource).SyncRoot)
            {
                // The projection is collected while the lock is held, not evaluated later against
                // the live list.
                return attachmentsSource.Select(selector).VerifyAndCollectToCollection();
            }
        }

        public void UpdateFromCache(AnsweredQuestionPlain cacheItem)
        {
            // A null cache item, a null list or an empty list all leave the collection unchanged.
            if (cacheItem?.SubmittedAttachments?.Any() != true)
                return;
            foreach (var submittedAttachment in cacheItem.SubmittedAttachments)
            {
                var vm = cachedAttachmentVmFactory.Invoke(submittedAttachment);
                AddAttachment(vm);
            }
        }

        public async Task PerformCleanup()
        {
            await AttachmentCreator.PerformCleanup();

            // Returns right after creator cleanup when the current state needs no waiting.
            if (!State.NeedToWaitSubmitting()) 
                return;
            // Take(1) ends the await at the first signal: either the state leaves the waiting
            // condition, or five seconds pass.
            await Observable.Merge(StateCnx.Where(s => !s.NeedToWaitSubmitting()).ToSignal(),
                Observable.Timer(waitSubmittingPeriod).ToSignal()).Take(1);
        }

        private void AddAttachment(SubmitAttachmentVm submitAttachment)
        {
            // Default items are ignored, so factories that produce nothing add nothing.
            if (submitAttachment.IsDefault())
                return;

            lock (((ICollection)attachmentsSource).SyncRoot)
            {
                attachmentsSource.Add(submitAttachment);
            }
        }

        private void UpdateState(SubmitAttachmentState? val = default)
        {
            // Opening leaves the combined state as it was.
            if (val == SubmitAttachmentState.Opening)
                return;
            lock (((ICollection)attachmentsSource).SyncRoot)
            {
                // The checks run in priority order. An empty list gives Intact. Items in Submitted
                // and SubmitError give Submitted. Items in Cached and SubmitError fail both
                // all-equal checks and fall through to Intact.
                State = attachmentsSource.IsNullOrEmpty() || attachmentsSource.All(a => a.State == SubmitAttachmentState.Intact)
                    ? SubmitAttachmentState.Intact
                    : attachmentsSource.Any(a => a.State == SubmitAttachmentState.Submitting)
                        ? SubmitAttachmentState.Submitting
                        : attachmentsSource.Any(a => a.State == SubmitAttachmentState.Saving)
                            ? SubmitAttachmentState.Saving
                            : attachmentsSource.Any(a => a.State == SubmitAttachmentState.Submitted)
                                ? SubmitAttachmentState.Submitted
                                : attachmentsSource.All(a => a.State == SubmitAttachmentState.Cached)
                                    ? SubmitAttachmentState.Cached
                                    : attachmentsSource.All(a => a.State == SubmitAttachmentState.SubmitError)
                                        ? SubmitAttachmentState.SubmitError
                                        : SubmitAttachmentState.Intact;
            } 
        }
    }
}
