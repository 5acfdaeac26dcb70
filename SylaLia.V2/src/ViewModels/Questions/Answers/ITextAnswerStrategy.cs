/*
 * A text answer with its content length and word count.
 */
namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public interface ITextAnswerStrategy : IAnswerStrategy
    {
        string TextAnswer { get; }
        int ContentLenght { get; }
        int WordsCount { get; }
    }
}
