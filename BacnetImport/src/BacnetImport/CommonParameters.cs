using System.Collections.Generic;
using System.IO.BACnet;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace BacnetImport
{
    /// <summary>
    /// An IPv4 interface of this computer.
    /// </summary>
    public class NetworkProperty
    {
        public IPAddress IP;
        public IPAddress Mask;
    }

    /// <summary>
    /// Settings shared by the windows: the parameter file the server wrote and what it asks for.
    /// </summary>
    public static class CommonParameters
    {
        public static JsonInput Input;

        /// <summary>
        /// Set when the import window is to open after a device has been chosen in the search.
        /// </summary>
        public static bool StartWithImportTag;

        public static string GetPrfPath()
        {
            return "c:\\ProgramData\\AlvaVio\\Multi-Protocol MasterOPC Server\\SERVEREXPORT\\mpsparameters.prf";
        }

        /// <summary>
        /// The network number of a routed device, "0" for a device on the local network.
        /// </summary>
        public static string GetNetwork(BacnetAddress address)
        {
            return (address.RoutedSource?.net ?? 0).ToString();
        }

        /// <summary>
        /// The device's own address, "ip port" for BACnet/IP, the router's for a local device.
        /// </summary>
        public static string GetMAC(BacnetAddress address)
        {
            var mac = (address.RoutedSource ?? address).adr;
            if (mac.Length != 6)
                return string.Join(" ", mac.Select(b => b.ToString("X2")));
            return string.Join(".", mac.Take(4)) + " " + ((mac[4] << 8) | mac[5]);
        }

        public static void GetNetworks(out List<NetworkProperty> networks)
        {
            networks = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus != OperationalStatus.Down)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => new NetworkProperty { IP = a.Address, Mask = a.IPv4Mask })
                .ToList();
        }

        /// <summary>
        /// Finds the local interface whose subnet holds the router.
        /// </summary>
        public static bool FindNetwork(string routerIp, out IPAddress localIp)
        {
            localIp = null;
            if (!IPAddress.TryParse(routerIp, out IPAddress router))
                return false;
            GetNetworks(out List<NetworkProperty> networks);
            foreach (var network in networks)
            {
                var ip = network.IP.GetAddressBytes();
                var mask = network.Mask.GetAddressBytes();
                var other = router.GetAddressBytes();
                if (Enumerable.Range(0, 4).All(i => (ip[i] & mask[i]) == (other[i] & mask[i])))
                {
                    localIp = network.IP;
                    return true;
                }
            }
            return false;
        }

        public static void ShowHelp(string topic)
        {
            if (!HelpApplication.HELP.ShowHelp(topic))
                Logger.SendMessage("Help not found: " + topic, TypeMessage.Error, true);
        }
    }
}
