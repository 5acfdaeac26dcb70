/*
 * Single-choice strategy: a request selects the tapped answer and clears the others, or clears the
 * tapped answer if it was already selected.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Services.ClassroomTrackerClient;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public class SingleSelectionAnswerParticipatingStrategy : ChoicesAnswerParticipatingStrategyBase, ISingleSelectionAnswerStrategy
    {
        public SingleSelectionAnswerParticipatingStrategy(
            IQuestionItem question,
            IClassroomTrackerClient classroomTrackerClient) : base(question, classroomTrackerClient)
        {
        }
        
        protected override void ProcessSelection(SelectableAnswer<TestAnswerItem> answer)
        {
            ProcessSelectionInternal(answer);

            base.ProcessSelection(answer);
        }

        /// <summary>
        /// Example: A selected, tap B clears A, selects B, Answered true; tap B again clears it,
        /// Answered false. With nothing selected, the tapped row is just selected, skipping the
        /// clearing pass.
        /// </summary>
        private void ProcessSelectionInternal(SelectableAnswer<TestAnswerItem> answer)
        {
            if (!HasSelected())
            {
                answer.IsSelected = true;

                Answered = true;

                return;
            }

            if (answer.IsSelected)
            {
                // Deselect
                answer.IsSelected = false;

                Answered = false;

                return;
            }

            UnselectRemain(answer);

            answer.IsSelected = true;

            Answered = true;

            SetAnsweredAndVerifyIfValid(answer);
        }

        private void SetAnsweredAndVerifyIfValid(SelectableAnswer<TestAnswerItem> answer)
        {
        }
    }
}
