/*
 * Records a participating question's status together with its base identity fields as a
 * QuestionStatus tracking event.
 */
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.ViewModels.Questions;

namespace SylaLia.Views.Classroom.Metadata
{
    public class QuestionStatusUpdateEventMetadata : QuestionUpdateEventMetadataBase
    {
        public override SylaLia.V2.Models.Classroom.EventMetadataType Type { get; }
            = SylaLia.V2.Models.Classroom.EventMetadataType.QuestionStatus;

        private QuestionStatusUpdateEventMetadata(IQuestionItem question) : base(question)
        {
        }

        public QuestionStatus Status { get; set; }

        /// <summary>
        /// The constructor is private, so objects are built only through this explicit cast; Status
        /// is read at conversion time, and later reassignments of the question's Status do not
        /// change this object.
        /// </summary>
        public static explicit operator QuestionStatusUpdateEventMetadata(ParticipatingQuestionItemBase question)
        {
            var metadata = new QuestionStatusUpdateEventMetadata(question)
            {
                Status = question.Status
            };
            return metadata;
        }
    }
}
