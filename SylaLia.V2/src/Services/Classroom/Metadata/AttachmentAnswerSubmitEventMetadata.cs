/*
 * Builds event metadata recording that an attachment answer was submitted for a question. The
 * static factory, the only way past the private constructor, takes the attachment's state, file
 * name and file type at the moment it is called.
 */
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.Views.Classroom.Metadata;

namespace SylaLia.V2.Services.Classroom.Metadata
{
    public class AttachmentAnswerSubmitEventMetadata: QuestionUpdateEventMetadataBase
    {
        public override EventMetadataType Type { get; } = EventMetadataType.AttachmentAnswerSubmit;
        
        private AttachmentAnswerSubmitEventMetadata(IQuestionItem question): base(question)
        {
        }
        
        public SubmitAttachmentState State { get; set; }
        public string FileName { get; set; }
        public FileType FileType { get; set; }

        public static AttachmentAnswerSubmitEventMetadata FromQuestionAndAttachment(IQuestionItem question, SubmitAttachmentVm attachment)
        {
            return new AttachmentAnswerSubmitEventMetadata(question)
                   {
                       State = attachment.State,
                       FileName = attachment.FileName,
                       FileType = attachment.Type
                   };
        }
    }
}
