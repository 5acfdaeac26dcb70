/*
 * Text answer row that adds a rule for whether the row should be displayed.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public class SelectableTextAnswer : SelectableAnswer<TestAnswerItem>
    {
        public SelectableTextAnswer(TestAnswerItem item) : base(item)
        {
        }

        /// <summary>
        /// Shown when selected, or when Item exists with IsValid true; otherwise hidden.
        /// </summary>
        public bool NeedShow
        {
            get
            {
                if (IsSelected)
                    return true;

                return Item?.IsValid == true;
            }
        }
    }
}
