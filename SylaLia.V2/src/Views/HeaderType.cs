/*
 * Header layouts: none, user info, back, or back with an interval.
 */
namespace SylaLia.V2.Views
{
    public enum HeaderType
    {
        None,
        UserInfo,
        Back,
        BackWithInterval
    }
}
