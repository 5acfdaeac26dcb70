/*
 * Keeps a local cached copy of a test in progress so that its answers survive the app going to the
 * background or being restarted. Init either loads the cached test or creates a new record, and it
 * stores the question list that later writes read. Track and StartSync then feed answer changes
 * and the app going inactive into a sampled stream that rewrites the cache. StopSync stamps the
 * completion time, ends both subscriptions and makes one final write. Clear removes the entry. The
 * question list and the test record are shared state, and Init must run before any other member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.Views;
using Campus.Common.SharedHelpers.Extensions;
using Serilog;

namespace SylaLia.V2.ViewModels
{
    public class ParticipateTestCacheSync : IDisposable
    {
        private readonly Serilog.ILogger logger;
        private readonly IDbCache<Guid, ParticipateTestPlain> testCache;
        private readonly ISubject<Unit> updateRequestSubject = new Subject<Unit>();
        private readonly IAppTrackingService appTrackingService;

        private IEnumerable<IParticipatingQuestionItem> questions;
        private ParticipateTestPlain test;
        private IDisposable onUpdatedDisposable;
        private IDisposable trackingSubscription;

        public ParticipateTestCacheSync(IDbCache<Guid, ParticipateTestPlain> testCache, IAppTrackingService appTrackingService)
        {
            logger = LoggerEx.Logger<ParticipateTestCacheSync>(this);
            this.testCache = testCache;
            this.appTrackingService = appTrackingService;
        }

        /// <summary>
        /// The tuple's flag tells the caller whether the record came from the cache or was just
        /// created. A record created here is not written until UpdateCache runs.
        /// </summary>
        public async Task<(bool isFromCache, ParticipateTestPlain test)> Init(TestItemVm item, IEnumerable<IParticipatingQuestionItem> items, DateTimeOffset joinedAt)
        {
            // A second call returns the record it already holds and does not replace the stored
            // question list.
            if (!test.IsDefault())
                return (true, test);

            this.questions = items;

            test = await testCache.GetByKeyAsync(item.Id);

            if (!test.IsDefault())
                return (true, test);

            test = new ParticipateTestPlain
            {
                Id = item.Id,
                TestType = (TestType) item.Type,
                Name = item.Name,

                JoinedAt = joinedAt,
                СanRejoinUntil = item.EndTime
            };

            return (false, test);
        }


        public void Track(IAnswerParticipatingStrategy answer)
        {
            // Only one answer feeds updates at a time; passing null just stops tracking the
            // current one.
            trackingSubscription?.Dispose();

            if (answer == null)
                return;

            trackingSubscription = answer.OnChanged
                .Do(a => logger.Information("{AnswerType} - Updated; Answered: {Value}", a.GetType().Name, a.Answered))
                .Select(_ => Unit.Default)
                .Subscribe(updateRequestSubject);
        }

        public void StartSync(bool immediate)
        {
            // The interval in seconds grows with the question count and is clamped to between 1
            // and 5. For example, 100 questions give 2 s on high performance and 4 s otherwise;
            // 300 questions would give 12 and are clamped to 5; 10 questions would give 0.2 and
            // are raised to 1.
            var syncInterval = immediate ? 1 : Math.Clamp((PerformanceEx.IsHigh ? 1 : 2) * questions.Count() / 50.0, 1, 5);

            onUpdatedDisposable?.Dispose();
            // Sample emits at most one signal per interval, so a burst of answer changes leads to
            // a single cache write.
            onUpdatedDisposable = Observable
                .Merge(
                    updateRequestSubject,
                    appTrackingService
                        .Where(s => s == AppState.Inactive)
                        .Select(_ => Unit.Default))
                .Sample(TimeSpan.FromSeconds(syncInterval))
                .SelectMany(_ => Observable.FromAsync(UpdateCache))
                .Subscribe();
        }

        /// <summary>
        /// Subscriptions end before the last write, so the sampled stream starts no further writes
        /// after it.
        /// </summary>
        public async Task<ParticipateTestPlain> StopSync(DateTimeOffset? completedAt = null)
        {
            test.CompletedAt = completedAt;
            DisposeSubject();

            await UpdateCache().ConfigureAwait(false);

            return test;
        }

        public async Task Clear()
        {
            await testCache
                .Remove(test.Id);
        }


        private async Task UpdateCache()
        {
            // The whole dictionary is rebuilt on each write. ToDictionary throws if two questions
            // share an Id.
            test.AnsweredQuestions = questions
                .Where(q => !q.IsDefault())
                .Select(ToPlain)
                .ToDictionary(q => q.Id);

            var updated = await testCache.AddOrUpdate(test).ConfigureAwait(false);

            logger.Debug("Cache {0}", updated ? "updated" : "update failed");
        }

        /// <summary>
        /// Unlike UpdateQuestionsFromCache, this applies the cached entry whatever its status.
        /// </summary>
        public void UpdateQuestionFromCache(IParticipatingQuestionItem question)
        {
            var items = test.AnsweredQuestions;

            if (items.ContainsKey(question.Id))
                question.UpdateFromCache(items[question.Id]);
        }

        public void UpdateQuestionsFromCache()
        {
            var items = test.AnsweredQuestions;

            foreach (var question in questions)
            {
                if (!items.ContainsKey(question.Id))
                    continue;

                var cached = items[question.Id];

                // The bulk restore skips cached entries whose status fails IsExecuted.
                if (cached.Status.IsExecuted())
                    question.UpdateFromCache(cached);
            }
        }


        /// <summary>
        /// The case is chosen by the answer's runtime type. A null answer or an unlisted answer
        /// type falls through to the empty-answer form.
        /// </summary>
        private AnsweredQuestionPlain ToPlain(IAnswerParticipatingStrategyQuestionItem question)
        {
            return question.Answer switch
            {
                IChoicesAnswerStrategy choicesAnswer => AnsweredQuestionPlain.FromAnswers(question, choicesAnswer),
                TextAnswerParticipatingStrategy textAnswer => AnsweredQuestionPlain.FromAnswers(question, textAnswer),
                AttachmentsAnswerParticipatingStrategy attachmentsAnswer => AnsweredQuestionPlain.FromAnswers(question, attachmentsAnswer),
                _ => AnsweredQuestionPlain.FromEmptyAnswer(question)
            };
        }

        private void DisposeSubject()
        {
            onUpdatedDisposable?.Dispose();
            trackingSubscription?.Dispose();
            // Clearing the fields keeps the later ?.Dispose calls in Track, StartSync and Dispose
            // from disposing the same subscriptions twice.
            onUpdatedDisposable = null;
            trackingSubscription = null;
        }

        public void Dispose() => DisposeSubject();
    }
}
