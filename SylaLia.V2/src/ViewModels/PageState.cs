/*
 * General page states, with a Custom value beyond the standard ones.
 */
namespace SylaLia.V2.ViewModels
{
    public enum PageState
    {
        None,
        Loading,
        Saving,
        Success,
        Error,
        Empty,
        Custom
    }
}
