/*
 * User seen as a group participant, adding a role id.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class ParticipantData : User
    {
        /// <summary>
        /// Alias: reading or writing UserId uses the inherited Id.
        /// </summary>
        public Guid UserId
        {
            get => Id;
            set => Id = value;
        }
        public Guid RoleId
        {
            get;
            set;
        }
    }
}
