/*
 * Choice answers expose selectable text answers, and the single and multi selection interfaces are
 * markers with no extra members.
 */
using System.Collections.Generic;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public interface IChoicesAnswerStrategy : IAnswerStrategy
    {
        IReadOnlyCollection<SelectableTextAnswer> Answers { get; }
    }

    public interface ISingleSelectionAnswerStrategy : IChoicesAnswerStrategy
    {
    }

    public interface IMultiSelectionAnswerStrategy : IChoicesAnswerStrategy
    {
    }
}
