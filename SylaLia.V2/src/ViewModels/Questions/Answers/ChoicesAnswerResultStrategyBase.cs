/*
 * Builds the list of choices for a finished question, with one SelectableTextAnswer per answer
 * option. Options that also appear among the applied options are marked selected and take their
 * validity from the applied entry.
 */
using System.Collections.Generic;
using System.Linq;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public class ChoicesAnswerResultStrategyBase : AnswerStrategyBase, IChoicesAnswerStrategy
    {
        public ChoicesAnswerResultStrategyBase(IQuestionResultItem questionResult)
        {
            ValidateWith(questionResult);
        }

        public IReadOnlyCollection<SelectableTextAnswer> Answers { get; private set; }   

        void ValidateWith(IQuestionResultItem questionResult)
        {
            // With no result or no applied question, Answers stays null rather than empty.
            if (questionResult.IsDefault() ||
                questionResult.AppliedQuestion.IsDefault())
                return;

            Answers = questionResult
                .AppliedQuestion
                .Question
                .TestAnswerOptions
                .Select(a =>
                {
                    var item = new SelectableTextAnswer(a);
                    // Matching is by Id; for example, options with ids 1, 2 and 3 and one applied
                    // option with id 2 give only the second item selected, with IsValid copied
                    // from that applied entry.
                    var existingAnswer = questionResult
                        .AppliedQuestion
                        .AppliedTestAnswerOptions
                        .FirstOrDefault(aa => aa.Id == a.Id);

                    if (!existingAnswer.IsDefault())
                    {
                        item.IsSelected = true;
                        item.Item.IsValid = existingAnswer.IsValid;
                    }

                    return item;
                })
                .VerifyAndCollectToCollection();
        }        
    }
}
