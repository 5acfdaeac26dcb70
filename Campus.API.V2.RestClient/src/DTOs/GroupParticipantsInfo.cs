/*
 * Participants of one group: a manager, the students and the teachers. The arrays have no
 * initializer, so they stay null until deserialization or a caller assigns them.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GroupParticipantsInfo
    {
        public Guid GroupId
        {
            get;
            set;
        }
        public TeacherParticipantData Manager
        {
            get;
            set;
        }

        public ParticipantData[] Students
        {
            get;
            set;
        }
        public TeacherParticipantData[] Teachers
        {
            get;
            set;
        }
    }
}
