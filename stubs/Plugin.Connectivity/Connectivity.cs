// Stand-in for Plugin.Connectivity: whether the device is online, as the host sets it (online at start).
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; set; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected { get; set; } = true;
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}
