/*
 * Common base for question tracking metadata: it copies a question's id, number, question type and
 * answer type, while each subclass adds its own fields and fixes the event type.
 */
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.ViewModels.Questions;

namespace SylaLia.Views.Classroom.Metadata
{
    public abstract class QuestionUpdateEventMetadataBase : ITrackEventMetadata
    {
        /// <summary>
        /// Values are copied once here, so the metadata keeps the question's identity as it was
        /// when the event was created.
        /// </summary>
        protected QuestionUpdateEventMetadataBase(IQuestionItem question)
        {
            Id = question.Id;
            Number = question.Number;
            QuestionType = question.QuestionType;
            AnswerType = question.AnswerType;
        }

        public Guid Id { get; set; }

        public int Number { get; set; }

        public TestQuestionType QuestionType { get; set; }

        public TestAnswerType AnswerType { get; set; }

        public abstract EventMetadataType Type { get; }
    }
}
