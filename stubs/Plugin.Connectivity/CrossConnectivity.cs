// Replacement of Plugin.Connectivity (not served by any registry here): the device's network
// state from System.Net, with the members the app calls.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<Connectivity> _current = new Lazy<Connectivity>(() => new Connectivity());

        public static Connectivity Current
        {
            get { return _current.Value; }
        }
    }

    public class Connectivity
    {
        /// <summary>
        /// True while any network interface, loopback included, is up.
        /// </summary>
        public bool IsConnected
        {
            get { return NetworkInterface.GetAllNetworkInterfaces().Any(x => x.OperationalStatus == OperationalStatus.Up || x.NetworkInterfaceType == NetworkInterfaceType.Loopback); }
        }

        /// <summary>
        /// True when a TCP connection to the host and port opens within the timeout.
        /// </summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(host, port);
                    if (await Task.WhenAny(connect, Task.Delay(msTimeout)).ConfigureAwait(false) != connect)
                    {
                        return false;
                    }
                    await connect.ConfigureAwait(false);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
