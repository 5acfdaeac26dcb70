/*
 * Profile view model split into photo data, service identifiers (role, organization and group) and
 * display data, and refreshed from a User through Update; Email and PhoneNumber are optional.
 */
using Campus.API.V2.RestClient.DTOs;
using System;

namespace SylaLia.V2.ViewModels
{
    public interface IProfilePhoto
    {
        string Photo { get; }
        ExtendedFileInfo Avatar { get; }
        bool HasPhoto { get; }
    }

    public interface IProfileServiceData
    {
        Guid RoleId { get; }
        Guid OrganizationId { get; }
        GroupData Group { get; }
    }

    public interface IProfileVm : IProfilePhoto, IProfileServiceData
    {
        string FullName { get; }
        string ChosenSchool { get; }
        Guid UserId { get; }
        UserRoleType RoleType { get; }

        void Update(User user);

        //Optional
        string Email { get; }
        string PhoneNumber { get; }
    }
}
