/*
 * Holds a serializable snapshot of a test's status flags, keyed by the test id, that can be
 * restored through JSON or taken from a TestItemVm with an explicit cast. After restoring,
 * ValidateStatus adjusts states that cannot be trusted as they were stored. ParticipateState and
 * SubmitState are the only properties that change after construction, and only through
 * ValidateStatus.
 */
using System;
using System.Text.Json.Serialization;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Test;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.ViewModels
{

    public class TestStatusPlain : IItemModel<Guid>
    {
        /// <summary>
        /// Used by System.Text.Json to rebuild a stored status; parameter names must match the
        /// property names.
        /// </summary>
        [JsonConstructor]
        public TestStatusPlain(
            Guid key, 
            bool isVisited, 
            bool invalidData,
            ParticipateState participateState,
            CacheState cacheState,
            SubmitState submitState)
        {
            Key = key;
            IsVisited = isVisited;
            InvalidData = invalidData;
            ParticipateState = participateState;
            CacheState = cacheState;
            SubmitState = submitState;
        }

        /// <summary>
        /// Reachable only through the explicit cast below; it copies the item's current Status
        /// values.
        /// </summary>
        TestStatusPlain(TestItemVm testItem)
        {
            Key = testItem.Id;
            IsVisited = testItem.Status.IsVisited;
            InvalidData = testItem.Status.InvalidData;
            ParticipateState = testItem.Status.ParticipateState;
            CacheState = testItem.Status.CacheState;
            SubmitState = testItem.Status.SubmitState;
        }

        public Guid Key { get; }
        
        public bool IsVisited { get; }

        public bool InvalidData { get; }

        public ParticipateState ParticipateState { get; private set; }

        public CacheState CacheState { get; }

        public SubmitState SubmitState { get; private set; }

        /// <summary>
        /// Repairs a restored status: a state at or below Completed becomes NotStarted when there is no
        /// participation data or it has a completion time, otherwise InProgress, and resets
        /// submission to Intact.
        /// </summary>
        public void ValidateStatus(ParticipateTestPlain participateTestData = default)
        {
            // Relies on the enum's declared order: every ParticipateState declared at or before
            // Completed is reset here.
            if (ParticipateState <= ParticipateState.Completed)
            {
                // No participation data, or data with a completion time, means the test restarts
                // from NotStarted; unfinished data resumes as InProgress.
                ParticipateState = participateTestData.IsDefault() || participateTestData.CompletedAt != null ?
                    ParticipateState.NotStarted : 
                    ParticipateState.InProgress;
                SubmitState = SubmitState.Intact;
            }

            // Only reached with Submitting when the first branch didn't run, since that branch
            // already sets Intact; a submission caught mid-flight is marked SubmitError.
            if (SubmitState == SubmitState.Submitting)
            {
                SubmitState = SubmitState.SubmitError;
            }
        }

        public static explicit operator TestStatusPlain(TestItemVm testItem) => new TestStatusPlain(testItem);
    }
}
