/*
 * Immutable profile update. First and last name, birth date and gender are set only through the
 * constructor, and any of them may be null.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class UpdateUserRequest
    {
        public UpdateUserRequest(string? firstName, string? lastName, DateTimeOffset? birthDate, Gender? gender)
        {
            FirstName = firstName;
            LastName = lastName;
            BirthDate = birthDate;
            Gender = gender;
        }
        public string? FirstName
        {
            get;
        }
        public string? LastName
        {
            get;
        }
        public DateTimeOffset? BirthDate
        {
            get;
        }
        public Gender? Gender
        {
            get;
        }
    }
}
