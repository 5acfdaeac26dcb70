namespace SylaLia.V2.Views.Questions.Answers
{
    /// <summary>
    /// Marks the views that show a question's answer.
    /// </summary>
    public interface IAnswerView
    {
    }
}
