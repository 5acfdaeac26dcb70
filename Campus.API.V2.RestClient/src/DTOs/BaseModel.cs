/*
 * Shared DTO bases: IdModel supplies a virtual Guid Id, and BaseModel adds a virtual Name.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class IdModel
    {
        public virtual Guid Id { get; set; }
    }

    public class BaseModel: IdModel
    {
        public virtual string Name { get; set; }
    }
}
