/*
 * Adds and removes inbound Windows firewall rules by running netsh synchronously, and does nothing
 * when OS.Mono is true. AddPort calls RemovePort for the same protocol and port first, so calling
 * it again leaves one rule instead of a duplicate. Every exception is swallowed, so callers get no
 * sign that a rule failed.
 */
using System;

namespace MelviLix.Helpers
{
    public static class Firewall
    {
        public enum PortType
        {
            TCP,
            UDP
        }

        public static void AddPort(string name, PortType type, int port)
        {
            try
            {
                if (!OS.Mono)
                {
                    // The delete below uses name=all, so it removes every rule on this protocol
                    // and port whatever its name, not only rules that AddPort created.
                    RemovePort(type, port);
                    string typeSerialized = "TCP";
                    if (type == PortType.UDP)
                    {
                        typeSerialized = "UDP";
                    }
                    // Quotes are removed so the name cannot close the quoted netsh argument. For
                    // example, "Web" gives the rule "norsaVan - Web".
                    string safeName = (name ?? "").Replace("\"", "");
                    string args = "advfirewall firewall add rule name=\"norsaVan - " + safeName + "\" dir=in action=allow protocol=" + typeSerialized + " localport=" + port;
                    OS.StartProcessSync("netsh", args, "");
                }
            }
            catch (Exception)
            {

            }
        }

        public static void RemovePort(PortType type, int port)
        {
            try
            {
                if (!OS.Mono)
                {
                    string typeSerialized = "TCP";
                    if (type == PortType.UDP)
                    {
                        typeSerialized = "UDP";
                    }
                    string args = "advfirewall firewall delete rule name=all protocol=" + typeSerialized + " localport=" + port;
                    OS.StartProcessSync("netsh", args, "");
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
