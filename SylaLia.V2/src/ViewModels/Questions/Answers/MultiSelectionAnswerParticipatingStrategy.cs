/*
 * Multiple-choice strategy: each request toggles only the tapped answer, and the question stays
 * answered while any answer is selected.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Services.ClassroomTrackerClient;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public class MultiSelectionAnswerParticipatingStrategy : ChoicesAnswerParticipatingStrategyBase, IMultiSelectionAnswerStrategy
    {
        public MultiSelectionAnswerParticipatingStrategy(
            IQuestionItem question,
            IClassroomTrackerClient classroomTrackerClient) : base(question, classroomTrackerClient)
        {
        }

        /// <summary>
        /// Example: A selected, tap B gives A and B; tap A again leaves B, Answered still true.
        /// </summary>
        protected override void ProcessSelection(SelectableAnswer<TestAnswerItem> answer)
        {
            answer.IsSelected = !answer.IsSelected;

            Answered = HasSelected();

            base.ProcessSelection(answer);
        }
    }
}
