/*
 * Extension helpers that map a test answer type to its upload type, and that decide from an
 * attachment's submit state whether a caller still has to wait for a submission to finish.
 */
using System;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Questions;

namespace SylaLia.V2
{
    public static class AttachmentEx
    {
        /// <summary>
        /// Only Attachment, Voice and Photo map to an upload type; any new answer type throws until
        /// given a mapping here.
        /// </summary>
        public static SubmitType ToSubmitType(this TestAnswerType answerType)
        {
            switch (answerType)
            {
                case TestAnswerType.Attachment: return SubmitType.Attachment;
                case TestAnswerType.Voice: return SubmitType.Voice;
                // Photo answers map to SubmitType.Image, not to a member with the same name.
                case TestAnswerType.Photo: return SubmitType.Image;
                default:
                    throw new ArgumentOutOfRangeException(
                        $"Implement special submit type and attachment creator for type {answerType}!");
            }
        }

        /// <summary>
        /// Returns false for Intact, Opening, Cached and SubmitError; every other state falls to
        /// the default and returns true, so the caller keeps waiting.
        /// </summary>
        public static bool NeedToWaitSubmitting(this SubmitAttachmentState state)
        {
            switch (state)
            {
                case SubmitAttachmentState.Intact:
                case SubmitAttachmentState.Opening:
                case SubmitAttachmentState.Cached:
                case SubmitAttachmentState.SubmitError:
                    return false;
                default: return true;
            }
        }
    }
}
