/*
 * User profile with value equality over its profile fields, plus a role record that ties a role
 * type to an organization. Equals and GetHashCode use the same fields, so equal users hash alike
 * and can serve as dictionary or set keys.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class User : BaseModel, IEquatable<User>
    {
        public string? FirstName
        {
            get;
            set;
        }
        public string? LastName
        {
            get;
            set;
        }

        /// <summary>
        /// Built on every read, and a null part becomes empty. A last name of "Doe" alone gives "
        /// Doe", and two nulls give a single space.
        /// </summary>
        public override string? Name => FirstName + " " + LastName;

        public bool IsActive
        {
            get;
            set;
        }
        public DateTimeOffset? PasswordChangeTime
        {
            get;
            set;
        }
        public DateTimeOffset? BirthDate
        {
            get;
            set;
        }
        public Gender? Gender
        {
            get;
            set;
        }
        public string? Email
        {
            get;
            set;
        }
        public string? Phone
        {
            get;
            set;
        }
        public ExtendedFileInfo? Avatar
        {
            get;
            set;
        }
        public bool Equals(User? other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Id and IsActive are not compared, and the avatar counts only by its Id. As a result,
            // two records with different ids but the same profile are equal.
            return FirstName == other.FirstName
                && LastName == other.LastName
                && PasswordChangeTime == other.PasswordChangeTime
                && BirthDate == other.BirthDate
                && Gender == other.Gender
                && Email == other.Email
                && Phone == other.Phone
                && Avatar?.Id == other.Avatar?.Id;
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so through this overload a User never equals a
            // ParticipantData with the same fields.
            return obj.GetType() == GetType() && Equals((User)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares, so equal users land in the same bucket.
            return HashCode.Combine(FirstName, LastName, PasswordChangeTime, BirthDate, Gender, Email, Phone, Avatar?.Id);
        }
    }

    /// <summary>
    /// Role entry adding the role type and the owning organization id to the user id from RoleInfo.
    /// </summary>
    public class UserOrganizationRole : RoleInfo
    {
        public UserRoleType RoleType
        {
            get;
            set;
        }
        public Guid OrganizationId
        {
            get;
            set;
        }
    }
}
