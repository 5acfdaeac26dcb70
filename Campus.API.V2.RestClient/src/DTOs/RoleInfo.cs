/*
 * Identified record naming the user a role belongs to.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class RoleInfo : IdModel
    {
        public Guid UserId
        {
            get;
            set;
        }
    }
}
