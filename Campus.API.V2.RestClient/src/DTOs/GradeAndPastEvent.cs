/*
 * Base for a grade paired with its past event; Key reads PastEvent.Id, so PastEvent must not be
 * null when Key is read.
 */
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public abstract class GradeAndPastEvent: IItemModel<Guid>
    {
        public abstract PastEvent PastEvent { get; }

        public GradeData Grade { get; set; }

        public Guid Key => PastEvent.Id;
    }
}
