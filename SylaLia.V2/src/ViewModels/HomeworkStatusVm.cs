/*
 * Holds the observable status of one homework item for the UI, and each [Reactive] setter raises
 * change notifications through ReactiveObject. Apply maps an applied status onto SubmitState,
 * AppliedState and IsDiscarded. Reset returns those three to their intact values. ValidateWith
 * overwrites the status from a HomeworkStatusPlain snapshot unless that snapshot is default.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class HomeworkStatusVm : ReactiveObject
    {
        [Reactive] public bool IsVisited { get; set; }
        /// <summary>
        /// The setter is private, so within the shown code only Apply and Reset change this value.
        /// </summary>
        [Reactive] public bool IsDiscarded { get; private set; }

        [Reactive] public CacheState CacheState { get; set; }
        [Reactive] public SubmitState SubmitState { get; set; }
        [Reactive] public AppliedState AppliedState { get; set; }

        [ObservableAsProperty] public bool CanJoin { get; }
        [ObservableAsProperty] public bool IsError { get; }
        [ObservableAsProperty] public bool ParticipationIsCompleted { get; }


        public void Apply(AppliedHomeworkStatus status)
        {
            switch (status)
            {
                // Any status not listed below returns at once and leaves all state unchanged.
                default:
                    return;
                // No submission yet, or a cancelled one: the homework can be submitted.
                case AppliedHomeworkStatus.Unknown:
                case AppliedHomeworkStatus.Cancelled:
                    SubmitState = SubmitState.CanSubmit;
                    AppliedState = AppliedState.Intact;
                    IsDiscarded = false;
                    return;
                // Submitted leaves IsDiscarded as it was, unlike the other handled cases.
                case AppliedHomeworkStatus.Submitted:
                    SubmitState = SubmitState.Submitted;
                    AppliedState = AppliedState.Intact;
                    return;
                case AppliedHomeworkStatus.CheckedByTeacher:
                    SubmitState = SubmitState.Submitted;
                    AppliedState = AppliedState.CheckedByTeacher;
                    IsDiscarded = false;
                    return;
                case AppliedHomeworkStatus.MustReDo:
                    SubmitState = SubmitState.CanResubmit;
                    AppliedState = AppliedState.MustReDo;
                    IsDiscarded = false;
                    return;
                case AppliedHomeworkStatus.Discarded:
                    SubmitState = SubmitState.Intact;
                    AppliedState = AppliedState.Intact;
                    IsDiscarded = true;
                    return;
            }
        }

        /// <summary>
        /// Unlike ValidateWith, this leaves IsVisited and CacheState untouched.
        /// </summary>
        public void Reset()
        {
            SubmitState = SubmitState.Intact;
            AppliedState = AppliedState.Intact;
            IsDiscarded = false;
        }

        public void ValidateWith(HomeworkStatusPlain plain)
        {
            // When plain.IsDefault() reports true, nothing is copied and the current values stay.
            if (plain.IsDefault())
                return;

            // This also overwrites IsVisited and CacheState, which Apply and Reset never touch,
            // but it leaves IsDiscarded as it was.
            IsVisited = plain.IsVisited;
            CacheState = plain.CacheState;
            SubmitState = plain.SubmitState;
            AppliedState = plain.AppliedState;
        }

        /// <summary>
        /// Returns true only for NotStarted and CompletedWithError. Every other value, including
        /// one outside the named cases, falls to default and returns false.
        /// </summary>
        bool CanParticipate(ParticipateState state)
        {
            switch (state)
            {
                case ParticipateState.NotStarted:
                case ParticipateState.CompletedWithError:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Puts each value on its own line after the prefix, e.g. "StatusVm:" then a newline and
        /// "IsVisited:True". IsDiscarded is not included.
        /// </summary>
        public override string ToString()
            => "StatusVm:" +
               $"\n{nameof(IsVisited)}:{IsVisited}" +
               $"\n{nameof(CacheState)}:{CacheState}" +
               $"\n{nameof(SubmitState)}:{SubmitState}" +
               $"\n{nameof(AppliedState)}:{AppliedState}";
    }
}
