/*
 * Plain holder for an IP address, gateway and subnet as strings.
 */
using System.Management;
using System.Net.Sockets;
using MelviLix.Helpers;
using System.Net.NetworkInformation;

namespace MelviLix.Network
{
    public class NetworkData
    {
        public string IP;
        public string Gateway;
        public string Subnet;
    }
}
