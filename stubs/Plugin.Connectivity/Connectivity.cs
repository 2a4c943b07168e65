// Stand-in for Plugin.Connectivity (Plugin.Connectivity, Plugin.Connectivity.Abstractions): reports
// whether this machine has a network interface up.
using System;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Only IsConnected here; the library's interface also has reachability checks and change
    /// events.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly Lazy<IConnectivity> _current = new Lazy<IConnectivity>(() => new MachineConnectivity());

        public static IConnectivity Current => _current.Value;
    }

    internal class MachineConnectivity : IConnectivity
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
