/*
 * Holds a read-only snapshot of one homework item's status, keyed by the item's id. It is built
 * either from JSON through the annotated constructor or from a HomeworkItemVm through the explicit
 * cast. HomeworkStatusVm.ValidateWith copies these values back into a live status.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using System;
using System.Text.Json.Serialization;

namespace SylaLia.V2.ViewModels
{
    public class HomeworkStatusPlain : IItemModel<Guid>
    {
        [JsonConstructor]
        public HomeworkStatusPlain(Guid          key,
                                   bool          isVisited,
                                   ParticipateState participateState,
                                   CacheState    cacheState,
                                   SubmitState   submitState,
                                   AppliedState  appliedState)
        {
            Key = key;
            IsVisited = isVisited;
            CacheState = cacheState;
            SubmitState = submitState;
            AppliedState = appliedState;
        }

        /// <summary>
        /// This constructor is private, so outside code gets this copy only through the explicit
        /// cast below. It reads the four values from testItem.Status at the moment of the cast, and
        /// later changes to the item do not show up here.
        /// </summary>
        HomeworkStatusPlain(HomeworkItemVm testItem)
        {
            Key = testItem.Id;
            IsVisited = testItem.Status.IsVisited;
            CacheState = testItem.Status.CacheState;
            SubmitState = testItem.Status.SubmitState;
            AppliedState = testItem.Status.AppliedState;
        }

        public Guid Key { get; }

        public bool IsVisited { get; }
        public CacheState CacheState { get; }
        public SubmitState SubmitState { get; }
        public AppliedState AppliedState { get; }

        public static explicit operator HomeworkStatusPlain(HomeworkItemVm testItem) => new HomeworkStatusPlain(testItem);
    }
}
