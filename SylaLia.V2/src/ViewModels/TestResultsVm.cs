/*
 * Builds a read-only summary of a finished test from an AppliedTest: grade, score, time spent, a
 * points total, numbered result items for each question it can show, and the teacher's comment
 * attachments. Each view-model piece comes from an injected factory. The Lifetime entries stop
 * audio playback and drop the question list when the view model is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers;
using SylaLia.Plugin.AudioManager;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions;

namespace SylaLia.V2.ViewModels
{
    public class TestResultsVm : FactoryVm, IGradeSummary
    {
        public TestResultsVm(IScheduleTimeItem schedule,
            AppliedTest appliedTest,
            Func<int, AppliedTestQuestion, IQuestionResultItem> appliedTestQuestionItemFactory,
            Func<ICommentAttachmentInfo, ICommentAttachments> commentAttachmentsFactory,
            IAudioManager audioManager)
        {
            Lifetime.Add(Disposable.Create(audioManager.Stop));
            Lifetime.Add(Disposable.Create(() => Questions = null));
            
            Schedule = schedule;
            TimeSpent = appliedTest.TimeSpent;

            // A result still waiting for the teacher has no grade yet: the grade shows "-" and the
            // score 0.
            Grade = appliedTest.Grade?.Grade;
            // A missing grade gives a score of 0 rather than null.
            Score = (int) (appliedTest.Grade?.Mark ?? 0);

            (int totalPoints, int totalMaxPoints) =
                appliedTest.AppliedTestQuestions.Aggregate((0, 0), (c, question) =>
                    (c.Item1 + question.Points, c.Item2 += question.Question.MaxPoints));

            Points = $"{totalPoints}/{totalMaxPoints}";
            
            var measurer1 = new SimpleMeasure(null);
            // Numbering runs over the filtered sequence, so shown questions are numbered 1, 2, 3…
            // with no gaps where questions were skipped.
            Questions = appliedTest.AppliedTestQuestions
                .Where(q => !q.IsUnknown() && !q.IsUnsupported())
                .Select((q, i) => appliedTestQuestionItemFactory(i + 1, q)).VerifyAndCollectToCollection();
            // Logs the time spent building the question items, then restarts the measure so the
            // next dump covers only the teacher attachments.
            measurer1.Dump("Questions resolved")
                .Restart();
            TeacherAttachments = commentAttachmentsFactory(appliedTest.TeacherComment);
            measurer1.Dump("TeacherAttachments resolved");
        }

        /// <summary>
        /// True when the schedule item is a MockTestItemVm.
        /// </summary>
        public bool IsMock => Schedule is MockTestItemVm;

        public IReadOnlyCollection<IQuestionResultItem> Questions { get; private set; }

        public double Score { get; }

        public string Grade { get; }

        public TimeSpan TimeSpent { get; }
        
        public string Points { get; }

        public IScheduleTimeItem Schedule { get; }

        public ICommentAttachments TeacherAttachments { get; }
    }
}
