/*
 * Exposes the schedule item being worked on, its participating questions and the current question.
 */
using System.Collections.Generic;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.ViewModels.Questions;

namespace SylaLia.V2.ViewModels
{
    public interface IQuestionsProcessing
    {
        IScheduleStatusItem Item { get; }
        IReadOnlyCollection<IParticipatingQuestionItem> Questions { get; }
        IParticipatingQuestionItem CurrentQuestion { get; }
    }
}
