/*
 * Read-only text answer for a finished question that copies the applied question's text and
 * derives its character count and word count.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels.Questions.Answers;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace SylaLia.V2.ViewModels.Questions
{
    public class TextAnswerResultStrategy : AnswerStrategyBase, ITextAnswerStrategy
    {
        public TextAnswerResultStrategy(IQuestionResultItem questionResult)
        {            
            ValidateWith(questionResult);            
        }

        public string TextAnswer { get; private set; }

        public int ContentLenght { get; private set; }

        public int WordsCount { get; private set; }

        /// <summary>
        /// Without a result or an applied question, the text stays null and both counts stay zero.
        /// </summary>
        void ValidateWith(IQuestionResultItem questionResult)
        {
            if (questionResult.IsDefault() ||
                questionResult.AppliedQuestion.IsDefault())
                return;

            TextAnswer = questionResult.AppliedQuestion.Text;
            ContentLenght = TextAnswer?.Length ?? 0;
            var delimiters = StringEx.Delimiters;
            // Words are the non-empty pieces between StringEx.Delimiters; if space is among them,
            // "  two  words " trims and splits to 2. Null text gives 0.
            WordsCount = TextAnswer?.Trim().Split(delimiters, StringSplitOptions.RemoveEmptyEntries).Length ?? 0;
        }
    }
}
