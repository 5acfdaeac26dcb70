/*
 * Maps device network access to a connection status: only full Internet access counts as Stable,
 * and every other level counts as NoInternet.
 */
namespace SylaLia.V2.Services
{
    public static class NetworkExtensions
    {
        public static ConnectionStatus ToConnectionStatus(this Xamarin.Essentials.NetworkAccess networkAccess)
        {
            return networkAccess switch
            {
                Xamarin.Essentials.NetworkAccess.Internet => ConnectionStatus.Stable,
                _ => ConnectionStatus.NoInternet,
            };
        }
    }
}
