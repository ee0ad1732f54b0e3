/*
 * Describes one server that a client can connect to and works out which address to use for it. A
 * manual profile uses its stored ServerUrl. Any other profile, in GetServerAddress, asks the
 * NORSAVAN web service for the server address, local address and public key that belong to its
 * AccessID. It then prefers the local address when that address lies on this machine's network and
 * answers with the same AccessID. Profiles come from defaults, from Controllers2 data or from
 * serialization, and GetServerAddress leaves its result in CurrentUrl.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using MelviLix;
using MelviLix.NORSAVANService;
using MelviLix.Data;
using MelviLix.Helpers;
using CalvaVel.Properties;
using CalvaVel.Helpers;
using MelviLix.Services;

namespace CalvaVel.Data
{
    /*
     * CalvaVel+ConnectionProfile
     * 
     * ConnectionProfile is the participant who lays into memory to provide necessary information to about the options 
     * to help the CalvaVel.exe to create proper connection to the NORSAVANCommunication.  
     */
    [Serializable]
    public class ConnectionProfile : ISerializable
    {
        public DateTime LastTime { get; set; }
        public bool Manual { get; set; }
        public string AccessID { get; set; }
        public string Name { get; set; }
        public string ServerUrl { get; set; }
        public bool DynamicIP { get; set; }
        public string LocalAddress { get; set; }

        public string Password { get; set; }
        public string UserName { get; set; }
        public string PublicKey { get; set; }

        public string CurrentUrl { get; set; } // is not saved
        public bool RememberMe { get; set; }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// First item in the list (to be edited)
        /// </summary>
        public ConnectionProfile(bool manual)
        {
            // Defaults for a new entry. Setting LastTime to now places the entry last when
            // ProfileListBox sorts by LastTime.
            this.Manual = manual;
            this.Name = "Local";
            this.ServerUrl = "https://127.0.0.1/";
            this.LocalAddress = "";
            this.UserName = "User";
            this.Password = "Pass";
            this.LastTime = DateTime.Now;
            this.RememberMe = true;
        }

        /// <summary>
        /// Constructor from the controller
        /// </summary>
        /// <param name="con"></param>
        public ConnectionProfile(Controllers2 con)
        {
            // Manual stays false here, so GetServerAddress resolves this profile by AccessID.
            // UserName and Password are left null.
            AccessID = con.AccessID;
            Name = con.ServerName;
            ServerUrl = con.PublicAddress;
            DynamicIP = con.DynamicIP;
            LocalAddress = con.LocalAddress;

            LastTime = DateTime.Now;
            PublicKey = con.PublicKey;
            this.RememberMe = true;
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public ConnectionProfile(SerializationInfo info, StreamingContext ctxt)
        {
            // Entries are read in order inside one try. A missing entry stops the reads and leaves
            // every later property at its default.
            try
            {
                LastTime = (DateTime)info.GetValue("LastTime", typeof(DateTime));
                Manual = (bool)info.GetValue("Manual", typeof(bool));
                AccessID = (String)info.GetValue("AccessID", typeof(String));
                Name = (String)info.GetValue("Name", typeof(String));
                ServerUrl = (String)info.GetValue("ServerUrl", typeof(String));
                DynamicIP = (bool)info.GetValue("DynamicIP", typeof(bool));
                LocalAddress = (String)info.GetValue("LocalAddress", typeof(String));
                Password = (String)info.GetValue("Password", typeof(String));
                UserName = (String)info.GetValue("UserName", typeof(String));
                // PublicKey and RememberMe are read only when SerCheck.HasValue passes. Without a
                // RememberMe entry, the profile keeps the same true default that the other
                // constructors set.
                if (SerCheck.HasValue(info, "PublicKey", typeof(String)))
                    PublicKey = (String)info.GetValue("PublicKey", typeof(String));
                if (SerCheck.HasValue(info, "RememberMe", typeof(bool)))
                    RememberMe = (bool)info.GetValue("RememberMe", typeof(bool));
                else
                    RememberMe = true;
            }
            catch (Exception) { }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("LastTime", LastTime);
            info.AddValue("Manual", Manual);
            info.AddValue("AccessID", AccessID);
            info.AddValue("Name", Name);
            info.AddValue("ServerUrl", ServerUrl);
            info.AddValue("DynamicIP", DynamicIP);
            info.AddValue("LocalAddress", LocalAddress);
            // With RememberMe false the password is written as an empty string, so a reloaded
            // profile carries no password. CurrentUrl is never written.
            info.AddValue("Password", RememberMe ? Password : "");
            info.AddValue("UserName", UserName);
            info.AddValue("PublicKey", PublicKey);
            info.AddValue("RememberMe", RememberMe);
        }

        public string GetInfoText()
        {
            // Manual profiles show their URL in the list; others show their AccessID.
            return Manual ? ServerUrl : AccessID;
        }

        /* Data from Controllers2 is added */
        public void Update(Controllers2 con)
        {
            // Unlike the Controllers2 constructor, this leaves AccessID, Manual and RememberMe
            // untouched.
            this.Name = con.ServerName;
            this.DynamicIP = con.DynamicIP;
            this.ServerUrl = con.PublicAddress;
            this.LocalAddress = con.LocalAddress;
            this.LastTime = DateTime.Now;
            this.PublicKey = con.PublicKey;
        }

        public string GetServerAddress()
        {
            if (Manual)
            {
                CurrentUrl = ServerUrl;
                return this.ServerUrl;
            }

            CurrentUrl = ConnectAutomatic();
            return CurrentUrl;
        }

        private string ConnectAutomatic()
        {
            try
            {
                // The web service lookup. On any failure, including an unreachable service, the
                // earlier ServerUrl, LocalAddress and PublicKey stay as they were.
                var url = BridgeUrl.Url;

                using (var client = new MelviLix.NORSAVANService.NORSAVANServiceSoapClient(
                                        BridgeUrl.GetBinding(3), new EndpointAddress(url + "WebService/NORSAVANService.asmx")))
                {
                    var addresses = client.GetServerAddresses(this.AccessID);
                    this.ServerUrl = addresses.ServerAddress;
                    this.LocalAddress = addresses.LocalAddress;
                    this.PublicKey = addresses.PublicKey;
                }
            }
            catch (Exception) { }

            // The local address wins only if it shares a network with this machine and the server
            // there reports this profile's AccessID. Otherwise the public ServerUrl is returned.
            if (IsLocalIpAddress(this.LocalAddress) && CheckAccessID())
            {
                return this.LocalAddress;
            }
            else
            {
                return this.ServerUrl;
            }
        }

        public bool CheckAccessID()
        {
            try
            {
                // Mono's WCF web client cannot read a raw Stream reply: plain HTTP (WebClient) asks.
                var client = new WebClient(new ConnectionProfile(true) { CurrentUrl = LocalAddress });
                // The reply stream is deserialized as a single string and must equal this
                // profile's AccessID exactly. Any exception, including an unreachable local
                // address, yields false.
                using (var stream = client.GetAccessID())
                {
                    var accessID = (string)JSSer.DeserializeStream(stream, typeof(string));
                    if (accessID == this.AccessID)
                        return true;
                }
            }
            catch (Exception) { }

            return false;
        }

        internal bool IsLocalIpAddress(string targetAddress)
        {
            if (string.IsNullOrEmpty(LocalAddress)) return false;
            try
            {
                Uri result;
                // If targetAddress is not an absolute URI, or its host is a name rather than an IP
                // literal, the next lines throw and the method returns false.
                Uri.TryCreate(targetAddress, UriKind.Absolute,out result);
                
                var provAddress = IPAddress.Parse(result.Host);
                bool isLocal = false;

                // Compares against every address of this host and returns on the first match.
                // isLocal is recomputed for each address.
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    var prov = provAddress.GetAddressBytes();
                    var comp = address.GetAddressBytes();

                    switch (prov[0])
                    {
                        case byte x when (x >= 0 && x <= 127):
                            isLocal = prov[0] == comp[0];
                            break;
                        case byte x when (x >= 128 && x <= 191):
                            isLocal = prov[0] == comp[0] && prov[1] == comp[1];
                            break;
                        case byte x when (x >= 192 && x <= 223):
                            isLocal = prov[0] == comp[0] && prov[1] == comp[1] && prov[2] == comp[2];
                            break;
                        default:
                            break;
                    }

                    if(isLocal)
                        return true;
                }
            }
            catch (Exception) { }
            return false;
        }
    }
}
