/*
 * Finds which local address the machine uses to reach a given host, and substitutes a local
 * address for "localhost" in service URIs. Lookup failures give loopback or an empty string
 * instead of throwing.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using MelviLix.Helpers;
using System.Net.NetworkInformation;
using System.Linq;
using MelviLix.Network;

namespace MelviLix.Network
{
    public static class NetworkAddressHelper
    {
        public static IPAddress GetLocalIPConnectedToInternet()
        {
            try
            {
                // Creating a UdpClient with a host and port connects the socket. Over UDP this
                // sends nothing but makes the OS pick a route, so LocalEndPoint holds the local
                // address of that route.
                using (UdpClient s = new UdpClient("8.8.8.8", 1))
                {
                    IPEndPoint endPoint = (IPEndPoint)s.Client.LocalEndPoint;
                    return endPoint.Address;
                }
            }
            catch (Exception)
            { }
            return IPAddress.Loopback;
        }

        public static string GetLocalIP(string target)
        {
            if (string.IsNullOrEmpty(target))
                return "";
            try
            {
                using (UdpClient s = new UdpClient(target, 1))
                {
                    IPEndPoint endPoint = (IPEndPoint)s.Client.LocalEndPoint;
                    return endPoint.Address.ToString();
                }
            }
            catch (Exception)
            { }
            return "";
        }

        /// <summary>
        /// Writes the rewritten URI as a line to file and space-separated to sbUrls. Any exception,
        /// such as a null argument, is ignored and leaves both builders unchanged.
        /// </summary>
        public static void GetServiceIPStatus(StringBuilder file, StringBuilder sbUrls, IPAddress localIP, string uri)
        {
            try
            {
                string url = uri.Replace("localhost", localIP.ToString());
                file.AppendLine(url);
                sbUrls.Append(url + " ");
            }
            catch (Exception ex)
            {
            }
        }

        public static string LocalAddressToString(IPAddress localIP, string uri)
        {
            try
            {
                // Passing the text through Uri makes it canonical; text that is not a valid URI
                // throws and yields "".
                return (new Uri(uri.Replace("localhost", localIP.ToString()))).ToString();
            }
            catch (Exception ex)
            {
            }
            return "";
        }
    }
}
