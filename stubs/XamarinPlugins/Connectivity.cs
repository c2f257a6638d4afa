// Stand-in for Xam.Plugin.Connectivity (Plugin.Connectivity): IsConnected from this machine's network
// state. An interface that is up counts, the loopback included, since the hub replacement the app
// talks to listens on 127.0.0.1.
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : IConnectivity
    {
        /// <summary>Stand-in: false plays the device without network; null (default) follows this machine.</summary>
        public static bool? Conectado { get; set; }

        public bool IsConnected
        {
            get
            {
                return Conectado ?? (NetworkInterface.GetIsNetworkAvailable()
                    || NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up
                        || (i.NetworkInterfaceType == NetworkInterfaceType.Loopback && i.OperationalStatus != OperationalStatus.Down)));
            }
        }
    }

    public static class CrossConnectivity
    {
        private static readonly IConnectivity Implementation = new ConnectivityImplementation();

        public static IConnectivity Current
        {
            get { return Implementation; }
        }
    }
}
