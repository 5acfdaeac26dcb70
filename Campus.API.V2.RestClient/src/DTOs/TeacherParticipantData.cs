/*
 * Participant whose Key is RoleId, so keyed comparison distinguishes teachers by role.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class TeacherParticipantData : ParticipantData, IItemModel<Guid>
    {
        public new Guid Key => RoleId;
    }
}
