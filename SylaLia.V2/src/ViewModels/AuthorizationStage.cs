/*
 * Enums for the sign-in stage and for the validation result of the user's code.
 */
namespace SylaLia.V2.ViewModels
{
    public enum AuthorizationStage
    {
        None,
        Phone,
        Code
    }

    public enum UserCodeValidationStatus
    {
        None,
        NotValid,
        Valid
    }
}
