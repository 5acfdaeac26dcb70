/*
 * Records only the length and word count of a text answer, not its content, as a TextAnswerUpdate
 * tracking event built through the static factory.
 */
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;

namespace SylaLia.Views.Classroom.Metadata
{
    public class TextAnswerEventMetadata : QuestionUpdateEventMetadataBase
    {
        private TextAnswerEventMetadata(IQuestionItem question) : base(question)
        {
        }
        
        public override EventMetadataType Type
        {
            get
            {
                return EventMetadataType.TextAnswerUpdate;
            }
        }

        public int ContentLenght { get; set; }

        public int WordsCount { get; set; }

        /// <summary>
        /// Both counts are read from the answer strategy at call time; a null question or
        /// textAnswer throws a NullReferenceException, since neither is checked.
        /// </summary>
        public static TextAnswerEventMetadata FromQuestionAndAnswer(IQuestionItem question,
            ITextAnswerStrategy textAnswer)
        {
            var metadata = new TextAnswerEventMetadata(question);
            metadata.ContentLenght = textAnswer.ContentLenght;
            metadata.WordsCount = textAnswer.WordsCount;

            return metadata;
        }
    }
}
