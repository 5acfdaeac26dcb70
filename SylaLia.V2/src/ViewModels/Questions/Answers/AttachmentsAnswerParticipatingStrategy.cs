/*
 * Wraps an ISubmitAttachments, built by the injected factory for one question, and turns its
 * submission state into this strategy's Answered flag and change notifications. The state stream
 * is published once and shared, so the Answered setter and the change notifier see the same
 * distinct values. Item removal also raises onChanged. Becoming answered raises onChanged too and
 * can promote a visited question's status.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Attachments;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public class AttachmentsAnswerParticipatingStrategy : AnswerParticipatingStrategyBase,
        IAttachmentsAnswerParticipatingStrategy
    {
        public AttachmentsAnswerParticipatingStrategy(
            IQuestionItem question,
            ICacheItemInfo cacheItemInfo,
            System.Func<ISubmitUnitInfo, ICacheItemInfo, ISubmitAttachments> submitAttachments)
        {
            SubmitAttachments = submitAttachments(question, cacheItemInfo);

            // Collapses every state to "cached or not" and drops repeats, so a second Cached right
            // after Cached fires nothing.
            var stateCnx = SubmitAttachments
                .StateCnx
                .Select(state => state == SubmitAttachmentState.Cached)
                .DistinctUntilChanged()
                .Publish();

            stateCnx
                .Where(a => a)
                .Subscribe(_ => onChanged?.OnNext(this));

            stateCnx.Subscribe(val => Answered = val);
            // Connect comes after both subscriptions above so the first values reach them;
            // disposing Lifetime disconnects the shared source.
            stateCnx.Connect().DisposeWith(Lifetime);

            SubmitAttachments
                .OnItemRemoved
                .Subscribe(_ => onChanged?.OnNext(this))
                .DisposeWith(Lifetime);

            this
                .WhenAnyValue(p => p.Answered)
                .Where(b => b)
                .Subscribe(a =>
                {
                    // Only a Visited question is promoted, and only when it is a QuestionItemBase.
                    if (question.Status == QuestionStatus.Visited)
                    {
                        (question as QuestionItemBase)?.CheckIfHigherAndSet(QuestionStatus.Answered);
                    }

                    onChanged?.OnNext(this);
                })
                .DisposeWith(Lifetime);
        }

        public ISubmitAttachments SubmitAttachments { get; }

        public override IDisposable Activate()
        {
            return SubmitAttachments?.Activate();
        }

        public override void UpdateFromCache(SylaLia.V2.Models.Test.AnsweredQuestionPlain cacheItem)
        {
            SubmitAttachments.UpdateFromCache(cacheItem);
        }
    }
}
