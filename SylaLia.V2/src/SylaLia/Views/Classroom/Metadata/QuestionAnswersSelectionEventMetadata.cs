/*
 * Turns a choice-type answer into tracking metadata. The factory builds the question snapshot
 * through the base constructor, then maps each answer through the explicit conversion below into
 * an id and a selected flag. The constructor is private, so the factory is the only way to create
 * this type.
 */
using System.Linq;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;

namespace SylaLia.Views.Classroom.Metadata
{

    public class QuestionAnswersSelectionEventMetadata : QuestionUpdateEventMetadataBase
    {
        public override EventMetadataType Type { get; }
            = EventMetadataType.AnswersSelectionUpdate;

        private QuestionAnswersSelectionEventMetadata(IQuestionItem question) : base(question)
        {
        }

        public AnswerSelectionMetadata[] AnswersSelection { get; set; }

        public static QuestionAnswersSelectionEventMetadata FromQuestionAndAnswer(IQuestionItem question,
            IChoicesAnswerStrategy answer)
        {
            var metadata = new QuestionAnswersSelectionEventMetadata(question);
            // If Answers is null, the ?. short-circuits the whole chain, so AnswersSelection
            // becomes null rather than an empty array.
            metadata.AnswersSelection = answer.Answers?.ToList()
                .Select(a => (AnswerSelectionMetadata)a).ToArray();

            return metadata;
        }
    }

    public class AnswerSelectionMetadata
    {
        public string Id { get; set; }

        public int Number { get; set; }

        public bool Selected { get; set; }

        /// <summary>
        /// Copies the answer item's id as a string and its IsSelected state at the moment of
        /// conversion.
        /// </summary>
        public static explicit operator AnswerSelectionMetadata(SelectableTextAnswer answer)
        {
            return new AnswerSelectionMetadata()
            {
                Id = answer.Item.Id.ToString(),
                Selected = answer.IsSelected
            };
        }
    }
    
}
