/*
 * Plain, serializable snapshot of the answer to one test question. It is built from the question's
 * Id and Status plus one answer strategy through the FromAnswers overloads, and it converts
 * implicitly into SubmitTestQuestionAnswer. Each factory fills only the field for its own kind of
 * answer, so Text stays empty and the other arrays stay null.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;

namespace SylaLia.V2.Models.Test
{
    public class AnsweredQuestionPlain
    {
        public AnsweredQuestionPlain(IQuestionItem question) : this()
        {
            Id = question.Id;
            Status = question.Status;
        }

        public string Text { get; set; } = "";

        /// <summary>
        /// Marked for System.Text.Json, so deserialization uses this constructor and then sets the
        /// public properties.
        /// </summary>
        [JsonConstructor]
        public AnsweredQuestionPlain()
        {
        }

        public Guid Id { get; set; }

        public QuestionStatus Status { get; set; }


        public Guid[] SelectedAnswersIds { get; set; }

        public ExtendedFileInfo[] SubmittedAttachments { get; set; }

        public static AnsweredQuestionPlain FromAnswers(IQuestionItem question, TextAnswerParticipatingStrategy answer)
        {
            // A text answer flagged IsInvalid is sent as an empty string instead of its current
            // Value.
            return new AnsweredQuestionPlain(question) {Text = answer.EditableTextAnswer.IsInvalid ? string.Empty : answer.EditableTextAnswer.Value};
        }

        public static AnsweredQuestionPlain FromAnswers(IQuestionItem question, AttachmentsAnswerParticipatingStrategy answer)
        {
            // With no items the attachments become an empty array, so this overload never leaves
            // SubmittedAttachments null.
            return new AnsweredQuestionPlain(question)
                   {
                       SubmittedAttachments = answer.SubmitAttachments.HasItems
                                                  ? answer.SubmitAttachments.SelectFromItems(a => a.RemoteFileInfo).ToArray()
                                                  : Array.Empty<ExtendedFileInfo>()
                   };
        }

        public static AnsweredQuestionPlain FromAnswers(IQuestionItem question, IChoicesAnswerStrategy answer)
        {
            // Only answers with IsSelected are kept. For example, three options with only the
            // second one selected give a one-element array holding that option's Item.Id.
            return new AnsweredQuestionPlain(question)
                   {
                       SelectedAnswersIds = answer.Answers.NotNullAndAny()
                                                ? answer.Answers
                                                        .Where(a => a.IsSelected)
                                                        .Select(a => a.Item.Id)
                                                        .ToArray()
                                                : Array.Empty<Guid>()
                   };
        }

        public static AnsweredQuestionPlain FromEmptyAnswer(IQuestionItem question)
        {
            return new AnsweredQuestionPlain(question);
        }

        public static implicit operator SubmitTestQuestionAnswer(AnsweredQuestionPlain x)
        {
            return new SubmitTestQuestionAnswer(x.Id, x.Status, x.Text, x.SubmittedAttachments, x.SelectedAnswersIds);
        }
    }
}
