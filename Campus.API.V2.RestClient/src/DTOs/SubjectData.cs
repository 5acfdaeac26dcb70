/*
 * Subject record listing the group and teacher ids it covers, either of which may be null; Key
 * returns Id for key-based comparison.
 */
using System;
using System.Collections.Generic;

namespace Campus.API.V2.RestClient.DTOs
{
    public class SubjectData : BaseModel, IItemModel<Guid>
    {
        public int Level
        {
            get;
            set;
        }
        public IEnumerable<Guid>? GroupIds
        {
            get;
            set;
        }
        public IEnumerable<Guid>? TeacherIds
        {
            get;
            set;
        }

        public Guid Key => Id;
    }
}
