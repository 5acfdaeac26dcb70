using ReactiveUI;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    /// <summary>
    /// Common base for all answer strategies.
    /// </summary>
    public abstract class AnswerStrategyBase : ReactiveObject, IAnswerStrategy
    {
    }
}
