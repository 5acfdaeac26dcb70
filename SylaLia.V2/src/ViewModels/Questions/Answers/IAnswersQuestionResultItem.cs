/*
 * A question result item that also lists its selectable text answers.
 */
using System.Collections.Generic;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public interface IAnswersQuestionResultItem : IQuestionResultItem
    {
        IReadOnlyCollection<SelectableTextAnswer> Answers { get; }
    }
}
