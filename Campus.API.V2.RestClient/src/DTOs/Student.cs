/*
 * Student role record with an optional organization, groups, courses and parent role entries; each
 * of these is null when not supplied.
 */
namespace Campus.API.V2.RestClient.DTOs
{
    public class Student : UserOrganizationRole
    {
        public Organization? Organization
        {
            get;
            set;
        }
        public GroupData[]? Groups
        {
            get;
            set;
        }
        public Course[]? Courses
        {
            get;
            set;
        }
        public RoleInfo[]? Parents
        {
            get;
            set;
        }
    }
}
