/*
 * Enums for taking part in a test: participation progress, submission progress, and which question
 * to move to.
 */
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Blank lines group the values into not started or continuable, waiting and leaving or errors,
    /// rejection, and then progress through completion.
    /// </summary>
    public enum ParticipateState
    {
        NotStarted,
        CanContinue,

        WaitingJoin,
        LeaveByUser,
        Error,

        JoinRejected,
        
        InProgress,
        AllQuestionsAnswered,
        Completed,
        CompletedWithError,
    }

    public enum SubmitState
    {
        Intact,
        CanSubmit,
        CanResubmit,
        Submitting,
        SubmitError,
        Submitted,
    }

    public enum QuestionChangeRequest
    {
        First,
        FirstNotExecuted,
        Previous,
        Next,
        Last
    }
}
