/*
 * Groups a user's organization role entries into one array per role kind; ExtendedTokenModel
 * carries it next to the token.
 */
namespace Campus.API.V2.RestClient.DTOs
{
    public class AvailableRoles
    {
        public UserOrganizationRole[] Admins { get; set; }

        public UserOrganizationRole[] SuperAdmins { get; set; }

        public UserOrganizationRole[] Students { get; set; }

        public UserOrganizationRole[] Teachers { get; set; }

        public UserOrganizationRole[] Parents { get; set; }
    }
}
