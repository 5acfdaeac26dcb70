/*
 * Organization record with an address, an email and an optional parent organization id; Key
 * returns Id so organizations compare by identifier.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class Organization : BaseModel, IItemModel<Guid>
    {
        public string? Address
        {
            get;
            set;
        }
        public Guid? ParentOrganization
        {
            get;
            set;
        }
        public Guid Key => Id;
        public string? Email
        {
            get;
            set;
        }
    }
}
