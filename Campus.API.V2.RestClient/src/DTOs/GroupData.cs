/*
 * Group record whose Key returns the inherited Id, so KeyEqualityComparer and other IItemModel
 * users match groups by their identifier.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GroupData : BaseModel, IItemModel<Guid>
    {
        public int Level
        {
            get;
            set;
        }
        public string? ManagerId
        {
            get;
            set;
        }
        public string? OrganizationId
        {
            get;
            set;
        }

        public Guid Key => Id;
    }
}
