/*
 * Parent role record carrying role entries for linked students, possibly null.
 */
namespace Campus.API.V2.RestClient.DTOs
{
    public class Parent : UserOrganizationRole
    {
        public RoleInfo[]? Students
        {
            get;
            set;
        }
    };
}
