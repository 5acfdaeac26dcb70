/*
 * Connection lifecycle states, from intact through connecting to connected, closed or faulted.
 */
namespace SylaLia.V2.ViewModels
{
    public enum VcsState
    {
        Intact,
        Connecting,
        Connected,
        Closed,
        Faulted
    }
}
