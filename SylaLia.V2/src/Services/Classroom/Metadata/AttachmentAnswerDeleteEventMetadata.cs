/*
 * Builds event metadata recording that an attachment answer was deleted from a question. The file
 * name and file type are copied from the attachment view model, and the private constructor leaves
 * the static factory as the only way to create an instance.
 */
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.Views.Classroom.Metadata;

namespace SylaLia.V2.Services.Classroom.Metadata
{
    public class AttachmentAnswerDeleteEventMetadata : QuestionUpdateEventMetadataBase
    {
        /// <summary>
        /// A fixed type tag that marks this metadata as an attachment-answer deletion.
        /// </summary>
        public override EventMetadataType Type { get; } = EventMetadataType.AttachmentAnswerDelete;
        private AttachmentAnswerDeleteEventMetadata(IQuestionItem question) : base(question)
        {
        }
        public SubmitAttachmentState State { get; set; }
        public string FileName { get; set; }
        public FileType FileType { get; set; }

        public static AttachmentAnswerDeleteEventMetadata FromQuestionAndAttachment(IQuestionItem question, SubmitAttachmentVm attachment)
        {
            return new AttachmentAnswerDeleteEventMetadata(question)
                   {
                       FileName = attachment.FileName,
                       FileType = attachment.Type
                   };
        }
    }
}
