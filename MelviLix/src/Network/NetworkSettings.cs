/*
 * Reads and changes the settings of the network adapter that carries the machine's outbound
 * address. The constructor finds that address through NetworkAddressHelper, then GetAdapter fills
 * Adapter. When OS.Mono is false it uses WMI Win32_NetworkAdapterConfiguration; otherwise it
 * parses ifconfig and route output, /etc/resolv.conf and the systemd eth0.network file.
 * SetNetworkSettings applies a NetworkAdapterSettings either through the WMI methods, then Init
 * and the NetworkSettingsChanged event, or by rewriting eth0.network and rebooting. CheckMac
 * compares a licence id with adapter MACs, and the subnet helpers convert between dotted masks and
 * prefix lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Management;
using System.Net.Sockets;
using MelviLix.Helpers;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.ComponentModel;
using System.IO;

namespace MelviLix.Network
{
    /// <summary>
    /// Values of one adapter, shown in a property grid. Browsable(false) hides name, default flag
    /// and MAC, and Category groups the DHCP and static IP values. ToString adds " (Default)" when
    /// Default is set.
    /// </summary>
    [Serializable()]
    public class NetworkAdapterSettings
    {
        [Browsable(false)]
        public string Name { get; set; }
        [Browsable(false)]
        public bool Default { get; set; }
        [Browsable(false)]
        public string MAC;

        public override string ToString()
        {
            if (Default)
                return Name + " (Default)";
            return Name;
        }

        [Category("DHCP")]
        public bool DHCPEnabled { get; set; }

        [Category("Static IP")]
        public string ServerIP { get; set; }

        [Category("Static IP")]
        public string Subnet { get; set; }

        [Category("Static IP")]
        public string Gateway { get; set; }

        [Category("Static IP")]
        public string PrimaryDNS { get; set; }

        [Category("Static IP")]
        public string SecondaryDNS { get; set; }
    }

    [Serializable()]
    public class NetworkSettings
    {
        public NetworkAdapterSettings Adapter;

        /// <summary>
        /// Holds IPAddress.Loopback when no outbound address could be found, and GetAdapter then
        /// leaves Adapter as it is.
        /// </summary>
        public IPAddress LocalIP { get; set; }

        /// <summary>
        /// The event accessors write to this field, which is marked NonSerialized, so subscribers
        /// are not serialized and the field is null after deserialization until someone subscribes
        /// again.
        /// </summary>
        [NonSerialized]
        private Action mNetworkSettingsChanged;
        public event Action NetworkSettingsChanged
        {
            add
            {
                mNetworkSettingsChanged += value;
            }
            remove
            {
                mNetworkSettingsChanged -= value;
            }
        }

        public NetworkSettings()
        {
            Adapter = new NetworkAdapterSettings();
            // LocalIP must be set before GetAdapter, which looks up the adapter holding that
            // address.
            LocalIP = NetworkAddressHelper.GetLocalIPConnectedToInternet();
            GetAdapter();
        }

        /// <summary>
        /// Adapter is read again only when the outbound address has changed. With the same address,
        /// Adapter keeps the values read earlier, even if the adapter's other settings changed.
        /// </summary>
        public void Init()
        {
            IPAddress ip = NetworkAddressHelper.GetLocalIPConnectedToInternet();
            if (!ip.Equals(LocalIP))
            {
                LocalIP = ip;
                GetAdapter();
            }
        }

        /// <summary>
        /// On the WMI path, each adapter MAC has its colons removed and is upper-cased before an
        /// exact, case-sensitive comparison, so licenseId must be in that form, for example
        /// "001A2B3C4D5E". A WMI failure gives false.
        /// </summary>
        public bool CheckMac(string licenseId)
        {
            if (!OS.Mono)
            {
                try
                {
                    using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                    {
                        if (mc.GetInstances().Cast<ManagementObject>()
                            .Where(objMO => objMO["MacAddress"] != null)
                            .Select(objMO => ((string)objMO["MacAddress"]).Replace(":", "").ToUpper())
                            .Any(mac => licenseId == mac))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Adapter.MAC))
                {
                    return true;
                }
                if (Adapter.MAC == licenseId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Loopback means there is no outbound address, so Adapter stays unchanged. A WMI exception
        /// is swallowed and leaves the Adapter from before.
        /// </summary>
        private void GetAdapter()
        {
            if (IPAddress.IsLoopback(LocalIP))
                return;
            if (!OS.Mono)
            {
                try
                {
                    using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                    {
                        foreach (ManagementObject objMO in mc.GetInstances())
                        {
                            // An IPAddress value of null is skipped. If several configurations
                            // list LocalIP, the last one found becomes Adapter.
                            string[] addresses = (string[])objMO["IPAddress"];

                            if (addresses != null && addresses.Contains(LocalIP.ToString()))
                            {
                                Adapter = GetNetworkAdapterSettings(objMO);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                Adapter = GetNetworkAdapterSettingsM();
            }
        }

        /// <summary>
        /// ServiceName becomes Name, and setIP, setGateway, setDNS and SwitchToDHCP later match
        /// adapters by that same value. Only the first address and subnet are kept. Gateway and DNS
        /// arrays can be null, so each is checked before use.
        /// </summary>
        private NetworkAdapterSettings GetNetworkAdapterSettings(ManagementObject objMO)
        {
            NetworkAdapterSettings ns = new NetworkAdapterSettings();

            string[] addresses = (string[])objMO["IPAddress"];
            string[] subnets = (string[])objMO["IPSubnet"];
            string[] gateways = (string[])objMO["DefaultIPGateway"];
            string[] dnses = (string[])objMO["DNSServerSearchOrder"];
            bool DHCP = Convert.ToBoolean(objMO["DHCPEnabled"]);

            ns.DHCPEnabled = DHCP;
            ns.Name = (string)objMO["ServiceName"];
            ns.MAC = ((string)objMO["MacAddress"]).Replace(":", "").ToUpper(); 
            
            if (addresses.Length > 0)
                ns.ServerIP = addresses[0];
            if (subnets.Length > 0)
                ns.Subnet = subnets[0];
            if (gateways != null)
            {
                if (gateways.Length > 0)
                    ns.Gateway = gateways[0];
            }
            if (dnses != null)
            {
                if (dnses.Length > 0)
                    ns.PrimaryDNS = dnses[0];
                if (dnses.Length > 1)
                    ns.SecondaryDNS = dnses[1];
            }
            return ns;
        }

        /// <summary>
        /// Each value is filled only while still empty, so the first match wins. A failure in one
        /// source is swallowed and leaves only its fields empty. Without an eth0.network file, Name
        /// stays null and DHCPEnabled stays false.
        /// </summary>
        private NetworkAdapterSettings GetNetworkAdapterSettingsM()
        {
            NetworkAdapterSettings ns = new NetworkAdapterSettings();
            try
            {
                bool foundEth = false;
                foreach (string line in OS.StartProcessLines("ifconfig", "-a", ""))
                {
                    if (line == null)
                    { break; }
                    // Collection starts at the line beginning with "eth0" and ends at the next
                    // empty line, which closes that interface's block in the ifconfig output.
                    if (line.StartsWith("eth0") && foundEth == false)
                    {
                        foundEth = true;
                    }
                    if (foundEth)
                    {
                        if (line == "")
                        { break; }
                        if (line.Contains("inet") && string.IsNullOrEmpty(ns.ServerIP))
                        {
                            // The +5 skips "inet" and its following space. In "inet A  netmask M",
                            // the address runs to the next space and gives A; netmask uses +8 the
                            // same way.
                            int addrStartPos = line.IndexOf("inet") + 5;
                            int addrEndPos = line.IndexOf(" ", addrStartPos);
                            ns.ServerIP = line.Substring(addrStartPos, addrEndPos - addrStartPos);
                        }
                        if (line.Contains("netmask") && string.IsNullOrEmpty(ns.Subnet))
                        {
                            int subStartPos = line.IndexOf("netmask") + 8;
                            int subEndPos = line.IndexOf(" ", subStartPos);
                            ns.Subnet = line.Substring(subStartPos, subEndPos - subStartPos);
                        }
                        if (line.Contains("ether") && string.IsNullOrEmpty(ns.MAC))
                        {
                            // +6 skips "ether " and 17 characters is a colon-separated MAC. The
                            // HWaddr branch uses +7 for "HWaddr " and then ends the scan, because
                            // that line comes after the address lines in the block.
                            string mac = line.Substring(line.IndexOf("ether") + 6, 17).Replace(":", "").ToUpper();
                            ns.MAC = mac;
                        }
                        if (line.Contains("HWaddr") && string.IsNullOrEmpty(ns.MAC))
                        {
                            string mac = line.Substring(line.IndexOf("HWaddr") + 7, 17).Replace(":", "").ToUpper();
                            ns.MAC = mac;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            { }

            try
            {
                foreach (string line in OS.StartProcessLines("route", "-n", ""))
                {
                    if (line == null)
                    { break; }
                    if (line.Contains("0.0.0.0") && string.IsNullOrEmpty(ns.Gateway))
                    {
                        int gwStartPos = 16;
                        int gwEndPos = line.IndexOf(" ", gwStartPos);
                        ns.Gateway = line.Substring(gwStartPos, gwEndPos - gwStartPos);
                    }
                }
            }
            catch (Exception ex)
            { }
            try
            {
                using (StreamReader sr = new StreamReader("/etc/resolv.conf"))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Contains("nameserver ") && string.IsNullOrEmpty(ns.PrimaryDNS))
                        {
                            // 11 is the length of "nameserver ", so the rest of the line is the
                            // server. The first matching line becomes PrimaryDNS and the second
                            // becomes SecondaryDNS; later ones are ignored.
                            int dnsStartPos = 11;
                            ns.PrimaryDNS = line.Substring(dnsStartPos);
                        }
                        else if (line.Contains("nameserver ") && string.IsNullOrEmpty(ns.SecondaryDNS))
                        {
                            int dnsStartPos = 11;
                            ns.SecondaryDNS = line.Substring(dnsStartPos);
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            try
            {
                using (StreamReader sr = new StreamReader("/etc/systemd/network/eth0.network"))
                {
                    ns.Name = "eth0";
                    ns.DHCPEnabled = false;
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Either spelling of the DHCP key counts. Without one, a readable file
                        // means a static configuration.
                        if (line.Contains("DHCP=ipv4") || line.Contains("DHCP=yes"))
                        {
                            ns.DHCPEnabled = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return ns;
        }

        /// <summary>
        /// On Windows the order is address mode, gateway, DNS, then Init, so LocalIP and Adapter
        /// reflect the change before subscribers are notified; a step that fails ends it there,
        /// without the event. On Mono the eth0 file is rewritten and the machine rebooted so the
        /// new settings take effect; no event fires there.
        /// </summary>
        public void SetNetworkSettings(NetworkAdapterSettings ns)
        {
            if (!OS.Mono)
            {
                try
                {
                    if (ns.DHCPEnabled)
                    {
                        SwitchToDHCP(ns);
                    }
                    else
                    {
                        setIP(ns);
                    }
                    setGateway(ns);
                    setDNS(ns);
                }
                catch (Exception)
                {
                    Init();
                    return;
                }
                Init();
                if (mNetworkSettingsChanged != null)
                    mNetworkSettingsChanged();
            }
            else
            {
                if (ns.DHCPEnabled)
                {
                    using (StreamWriter sw = new StreamWriter("/etc/systemd/network/eth0.network"))
                    {
                        sw.WriteLine("[Match]");
                        sw.WriteLine("Name=eth0");
                        sw.WriteLine("[Network]");
                        sw.WriteLine("DHCP=ipv4");
                    }
                }
                else
                {
                    using (StreamWriter sw = new StreamWriter("/etc/systemd/network/eth0.network"))
                    {
                        sw.WriteLine("[Match]");
                        sw.WriteLine("Name=eth0");
                        sw.WriteLine("[Network]");
                        int cidr = 24;
                        try
                        {
                            cidr = DECIMAL2CIDR(ns.Subnet);
                        }
                        catch (Exception ex)
                        {
                        }
                        // For a static setup, this writes Address as ServerIP with the prefix
                        // length, for example "Address=" + ServerIP + "/24".
                        sw.WriteLine("Address=" + ns.ServerIP + "/" + cidr);
                        sw.WriteLine("Gateway=" + ns.Gateway);
                        if (!string.IsNullOrEmpty(ns.PrimaryDNS))
                            sw.WriteLine("DNS=" + ns.PrimaryDNS);
                        if (!string.IsNullOrEmpty(ns.SecondaryDNS))
                            sw.WriteLine("DNS=" + ns.SecondaryDNS);
                    }
                }
                // The reboot is started without waiting, so this method returns before the new
                // file takes effect.
                OS.StartProcessAsync("reboot", "", "");
            }
        }

        #region WMI

        public void setIP(NetworkAdapterSettings adapter)
        {
            using (ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                foreach (ManagementObject objMO in objMC.GetInstances())
                {
                    // Adapters are matched by ServiceName, the value GetNetworkAdapterSettings
                    // stores in Name, so every enabled adapter with that name is changed. Errors
                    // and failing return codes are raised to the caller.
                    if ((bool)objMO["IPEnabled"] && (string)objMO["ServiceName"] == adapter.Name)
                    {
                        //set and register new static IP address
                        ManagementBaseObject setIP;
                        ManagementBaseObject newIP =
                            objMO.GetMethodParameters("EnableStatic");

                        // The WMI EnableStatic call takes arrays, here holding a single address
                        // and mask.
                        newIP["IPAddress"] = new string[] { adapter.ServerIP };
                        newIP["SubnetMask"] = new string[] { adapter.Subnet };

                        setIP = objMO.InvokeMethod("EnableStatic", newIP, null);
                        // 0 is done, 1 is done after a reboot; any other code is a failure.
                        uint ret = Convert.ToUInt32(setIP["ReturnValue"]);
                        if (ret != 0 && ret != 1)
                            throw new Exception("EnableStatic failed with code " + ret + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Matches adapters the same way as setIP. Errors are swallowed for each adapter and the
        /// WMI return code is not read, so SetNetworkSettings continues with DNS whatever happens
        /// here.
        /// </summary>
        public void setGateway(NetworkAdapterSettings adapter)
        {
            using (ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                foreach (ManagementObject objMO in objMC.GetInstances())
                {
                    if ((bool)objMO["IPEnabled"] && (string)objMO["ServiceName"] == adapter.Name)
                    {
                        try
                        {
                            //set gateway
                            ManagementBaseObject setGateway;
                            ManagementBaseObject newGateway =
                                objMO.GetMethodParameters("SetGateways");

                            //Define the values of the query parameters
                            newGateway["DefaultIPGateway"] = new string[] { adapter.Gateway };
                            // The gateway is given a metric of 1, with one entry matching the one
                            // gateway address.
                            newGateway["GatewayCostMetric"] = new int[] { 1 };

                            setGateway = objMO.InvokeMethod("SetGateways", newGateway, null);
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
        }

        public void setDNS(NetworkAdapterSettings adapter)
        {
            using (ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                foreach (ManagementObject objMO in objMC.GetInstances())
                {
                    if ((bool)objMO["IPEnabled"] && (string)objMO["ServiceName"] == adapter.Name)
                    {
                        try
                        {
                            // Empty DNS values are left out, so the array can hold zero, one or
                            // two servers, in primary then secondary order.
                            List<string> dnsParts = new List<string>();
                            if (!string.IsNullOrEmpty(adapter.PrimaryDNS))
                                dnsParts.Add(adapter.PrimaryDNS);
                            if (!string.IsNullOrEmpty(adapter.SecondaryDNS))
                                dnsParts.Add(adapter.SecondaryDNS);
                            
                            ManagementBaseObject setDNSResult;
                            ManagementBaseObject newDNS =
                                objMO.GetMethodParameters("SetDNSServerSearchOrder");

                            //Define the values of the query parameters
                            newDNS["DNSServerSearchOrder"] = dnsParts.ToArray();

                            setDNSResult = objMO.InvokeMethod("SetDNSServerSearchOrder", newDNS, null);
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one matches the adapter by Caption rather than
        /// ServiceName, and swallows errors for each adapter.
        /// </summary>
        public void setWINS(string NIC, string priWINS, string secWINS)
        {
            using (ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                foreach (ManagementObject objMO in objMC.GetInstances())
                {
                    if ((bool)objMO["IPEnabled"] && objMO["Caption"].Equals(NIC))
                    {
                        try
                        {
                            ManagementBaseObject setWINS;
                            ManagementBaseObject wins =
                                objMO.GetMethodParameters("SetWINSServer");

                            wins.SetPropertyValue("WINSPrimaryServer", priWINS);
                            wins.SetPropertyValue("WINSSecondaryServer", secWINS);

                            setWINS = objMO.InvokeMethod("SetWINSServer", wins, null);
                        }
                        catch (Exception ex)
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first enabled adapter with a matching ServiceName is switched, and the WMI
        /// return code is not read. WMI exceptions propagate, so SetNetworkSettings reruns Init and
        /// returns without raising the event.
        /// </summary>
        public void SwitchToDHCP(NetworkAdapterSettings adapter)
        {
            ManagementBaseObject enableDHCP = null;
            using (ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                foreach (ManagementObject objMO in objMC.GetInstances())
                {
                    if ((bool)objMO["IPEnabled"] && (string)objMO["ServiceName"] == adapter.Name)
                    {
                        enableDHCP = objMO.GetMethodParameters("EnableDHCP");
                        objMO.InvokeMethod("EnableDHCP", enableDHCP, null);
                        return;
                    }
                }
        }
        #endregion

        #region Subnet Convertions
        public string CIDR2DECIMAL(int cidr)
        {
            string[] quads = new string[4];
            for (int p = 0; p < 4; p++)
            {
                if (cidr > 8)
                {
                    quads[p] = "255";
                    cidr -= 8;
                }
                else
                {
                    int bintodec = 0;
                    int position = 7;
                    while (cidr > 0)
                    {
                        bintodec += (int)Math.Pow(2, position);
                        position--;
                        cidr -= 1;
                    }
                    quads[p] = bintodec.ToString();
                }
            }
            return quads[0] + "." + quads[1] + "." + quads[2] + "." + quads[3];
        }

        public int DECIMAL2CIDR(string decim)
        {
            int cidr = 0;
            string[] quads = decim.Split('.');
            bool partialbit = false;

            if (quads.Length != 4)
                throw new Exception(@"Input must be in the form z.x.y.w");

            foreach (String quad in quads)
            {
                int quadi;

                Boolean result = Int32.TryParse(quad, out quadi);
                if (!result || quadi > 255 || quadi < 0)
                    throw new Exception(quad + " is not a valid octet.");

                if (quadi == 255)
                {
                    if (partialbit == true)
                        throw new Exception("This is not a valid netmask.");
                    cidr += 8;
                }
                else
                {
                    if (partialbit == true && quad != "0")
                        throw new Exception("This is not a valid netmask.");
                    partialbit = true;
                    int bintodec = 0;
                    int position = 7;
                    while (bintodec != quadi)
                    {
                        if (position < 0)
                            throw new Exception("This is not a valid netmask.");
                        bintodec += (int)Math.Pow(2, position);
                        position--;
                        cidr += 1;

                    }

                }
            }
            return cidr;
        }
        #endregion
    }
}
