/*
 * Snapshots a selectable question's identity and its Selected flag as a QuestionSelect tracking
 * event.
 */
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.ViewModels.Questions;

namespace SylaLia.Views.Classroom.Metadata
{
    public class QuestionSelectEventMetadata : QuestionUpdateEventMetadataBase
    {
        public override EventMetadataType Type { get; }
            = EventMetadataType.QuestionSelect;

        private QuestionSelectEventMetadata(IQuestionItem question) : base(question)
        {
        }

        public bool Selected { get; set; }

        /// <summary>
        /// This cast is the only way to build the type, since the constructor is private; the base
        /// constructor copies id, number and types before Selected is set.
        /// </summary>
        public static explicit operator QuestionSelectEventMetadata(SelectableQuestionItemBase question)
        {
            var metadata = new QuestionSelectEventMetadata(question)
            {
                Selected = question.Selected
            };
            return metadata;
        }
    }
}
