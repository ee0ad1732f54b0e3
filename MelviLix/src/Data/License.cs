using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using MelviLix.Helpers;

namespace MelviLix.Data
{
    /// <summary>
    /// Status of the license.
    /// </summary>
    public enum LicenseStatus
    {
        /// <summary>
        /// License is unregistered.
        /// </summary>
        Unregistered,
        /// <summary>
        /// License signature is not correct.
        /// </summary>
        SignatureError,
        /// <summary>
        /// License is expired.
        /// </summary>
        Expired,
        /// <summary>
        /// License is invalid on this machine.
        /// </summary>
        WrongID,
        /// <summary>
        /// License is exceeded.
        /// </summary>
        Exceeded,
        /// <summary>
        /// License is OK.
        /// </summary>
        Valid
    }

    /// <summary>
    /// License profile.
    /// </summary>
    public enum LicenseProfile
    {
        /// <summary>
        /// Demo version.
        /// </summary>
        Demo,
        /// <summary>
        /// Small norsaVan network.
        /// </summary>
        Small,
        /// <summary>
        /// Basic profile (Home).
        /// </summary>
        Basic,
        /// <summary>
        /// Medium profile (Small business).
        /// </summary>
        Medium,
        /// <summary>
        /// Large profile (Medium office network).
        /// </summary>
        Large,
        /// <summary>
        /// Unlimited profile (No restrictions).
        /// </summary>
        Unlimited
    }

    /// <summary>
    /// Type of the license.
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// Versiona before 1.4.5.
        /// </summary>
        OldLicensing,
        /// <summary>
        /// Versiona later than 1.4.5.
        /// </summary>
        NewLicensing
    }

    /// <summary>
    /// norsaVanLicensing license class.
    /// </summary>
    [Serializable(), XmlType(Namespace = "http://tempuri.org/")]
    public class License : ISerializable
    {
        #region Initialization
        /// <summary>
        /// Initialize variables with default values.
        /// </summary>
        public void Initialize()
        {
            // -1 marks a license that has no ID yet.
            ID = -1;
            MachineID = String.Empty;
            Location = String.Empty;
            Owner = String.Empty;
            Username = String.Empty;
            LicenseProfile = LicenseProfile.Small;
            // With no signature, VerifyLicense reports Unregistered.
            Signature = null;
            LicenseStatus = Data.LicenseStatus.Unregistered;
            LicenseType = Data.LicenseType.OldLicensing;
        }
        /// <summary>
        /// Default license constructor.
        /// </summary>
        public License()
        {
            Initialize();
        }

        /// <summary>
        /// Serializable constructor.
        /// </summary>
        /// <param name="info">Serialzation info</param>
        /// <param name="ctxt">Streaming context</param>
        public License(SerializationInfo info, StreamingContext ctxt)
        {
            DeSerialize(info, ctxt);
        }
        /// <summary>
        /// Deserialize License class.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="ctxt">Streaming context.</param>
        public void DeSerialize(SerializationInfo info, StreamingContext ctxt)
        {
            // Defaults are set first. A missing or mistyped key stops reading at that point:
            // fields read before it keep their values and the rest stay at their defaults.
            Initialize();
            try
            {
                Username = info.GetString("Username");
                Location = info.GetString("Location");
                MachineID = info.GetString("MachineID");
                LicenseExpires = info.GetBoolean("LicenseExpires");
                ExpirationDate = info.GetDateTime("ExpirationDate");
                LicenseProfile = (LicenseProfile)info.GetValue("LicenseProfile", typeof(LicenseProfile));
                Signature = (byte[])info.GetValue("Signature", typeof(byte[]));
                CurrentMachineID = info.GetString("CurrentMachineID");
                LicenseStatus = (LicenseStatus)info.GetValue("LicenseStatus", typeof(LicenseStatus));
                DeviceCount = info.GetInt32("DeviceCount");
                TaskCount = info.GetInt32("TaskCount");
                ThemeCount = info.GetInt32("ThemeCount");
                AdditionalUsers = info.GetInt32("AdditionalUsers");
                UserCount = info.GetInt32("UserCount");
                LicenseType = (LicenseType)info.GetValue("LicenseType", typeof(LicenseType));
                ID = info.GetInt32("ID");
                Endpoints = info.GetString("Endpoints");
                Owner = info.GetString("Owner");
                NodeCount = info.GetInt32("NodeCount");
                ServerVersion = info.GetString("ServerVersion");

                // The address fields are read only when present, so streams written without them
                // still load everything else.
                if(SerCheck.HasValue(info, "PublicAddress", typeof(String)))
                {
                    PublicAddress = info.GetString("PublicAddress");
                    LocalAddress = info.GetString("LocalAddress");
                    DynamicIP = info.GetBoolean("DynamicIP");
                    AccessID = info.GetString("AccessID");
                }   
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Serialize License class.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names must stay identical to those read in DeSerialize; a renamed key stops
            // reading there and leaves the later fields at their defaults.
            info.AddValue("Username", Username);
            info.AddValue("Location", Location);
            info.AddValue("MachineID", MachineID);
            info.AddValue("LicenseExpires", LicenseExpires);
            info.AddValue("ExpirationDate", ExpirationDate);
            info.AddValue("LicenseProfile", LicenseProfile);
            info.AddValue("Signature", Signature);
            info.AddValue("CurrentMachineID", CurrentMachineID);
            info.AddValue("LicenseStatus", LicenseStatus);
            info.AddValue("DeviceCount", DeviceCount);
            info.AddValue("TaskCount", TaskCount);
            info.AddValue("ThemeCount", ThemeCount);
            info.AddValue("AdditionalUsers", AdditionalUsers);
            info.AddValue("UserCount", UserCount);
            info.AddValue("LicenseType", LicenseType);
            info.AddValue("ID", ID);
            info.AddValue("Endpoints", Endpoints);
            info.AddValue("Owner", Owner);
            info.AddValue("NodeCount", NodeCount);
            info.AddValue("ServerVersion", ServerVersion);
            info.AddValue("PublicAddress", PublicAddress);
            info.AddValue("LocalAddress", LocalAddress);
            info.AddValue("DynamicIP", DynamicIP);
            info.AddValue("AccessID", AccessID);
        }
        /// <summary>
        /// Conver to string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Gives the status name, such as "Valid"; an undefined status value gives null.
            return Enum.GetName(LicenseStatus.GetType(), LicenseStatus);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Getter and seter for version type before 1.4.5.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 1)]
        public LicenseType LicenseType { get; set; }
        /// <summary>
        /// Getter and seter for License ID.
        /// </summary>
        [Category("\t\t\tInfo")]
        [Description("License ID.")]
        [ReadOnly(true)]
        [XmlElement(Order = 0)]
        public int ID { get; set; }
        /// <summary>
        /// Getter and seter for user's name.
        /// </summary>
        [Category("\t\t\tInfo")]
        [Description("License owner.")]
        [XmlElement(Order = 2)]
        [ReadOnly(true)]
        public string Username { get; set; }
        /// <summary>
        /// Getter and seter for location.
        /// </summary>
        [Category("\t\t\tInfo"), DisplayName("Server Name")]
        [Description("Name of the norsaVan Server (name of the building).")]
        [ReadOnly(true)]
        [XmlElement(Order = 3)]
        public string Location { get; set; }
        /// <summary>
        /// Getter and seter for machine ID.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 4)]
        public string MachineID { get; set; }
        /// <summary>
        /// Getter and seter for current machine ID.
        /// </summary>
        [Category("\t\t\tInfo"), DisplayName("Machine ID")]
        [Description("Current machine ID..")]
        [XmlElement(Order = 11)]
        [ReadOnly(true)]
        public string CurrentMachineID { get; set; }
        /// <summary>
        /// Getter for license info.
        /// </summary>
        [Category("\t\t\tInfo"), DisplayName("License Type")]
        [Description("License type.")]
        [ReadOnly(true)]
        public string LicenseInfo
        {
            get
            {
                // Without a signature this shows "Empty" whatever the other fields hold.
                if (Signature != null)
                {
                    if (LicenseExpires)
                    {
                        // The expiry date here is formatted with the current culture, unlike the
                        // signed text in ComputeHash.
                        return LicenseProfile.ToString() + " (Users: " + MaxUsersCount + ", Expires: " + ExpirationDate + ")";
                    }
                    else
                    {
                        return LicenseProfile.ToString() + " (Users: " + MaxUsersCount + ")";
                    }
                }
                else
                {
                    return "Empty";
                }
            }
        }
        /// <summary>
        /// Getter and seter for license status.
        /// </summary>
        [Category("\t\t\tInfo"), DisplayName("License Status")]
        [Description("Current license status.")]
        [ReadOnly(true)]
        [XmlElement(Order = 16)]
        public LicenseStatus LicenseStatus { get; set; }
        /// <summary>
        /// Getter and seter for license profile.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 5)]
        public LicenseProfile LicenseProfile { get; set; }
        /// <summary>
        /// Getter and seter for license expiration.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 6)]
        public bool LicenseExpires { get; set; }
        /// <summary>
        /// Getter and seter for expiration date.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 7)]
        public DateTime ExpirationDate { get; set; }
        /// <summary>
        /// Getter and seter for additional users.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 8)]
        public int AdditionalUsers { get; set; }
        /// <summary>
        /// Getter for max users count.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 9)]
        public int MaxUsersCount
        {
            get
            {
                // Small has no branch and always allows 1 user, ignoring AdditionalUsers. Large
                // and Unlimited both start at 10. Medium with 2 additional users allows 7.
                if (LicenseProfile == LicenseProfile.Demo) return 1 + AdditionalUsers;
                if (LicenseProfile == LicenseProfile.Basic) return 3 + AdditionalUsers;
                if (LicenseProfile == LicenseProfile.Medium) return 5 + AdditionalUsers;
                if (LicenseProfile == LicenseProfile.Large) return 10 + AdditionalUsers;
                if (LicenseProfile == LicenseProfile.Unlimited) return 10 + AdditionalUsers;
                return 1;
            }
        }
        /// <summary>
        /// Getter and seter for signature.
        /// </summary>
        [Browsable(false)]
        [ScriptIgnore]
        [XmlElement(Order = 10)]
        public byte[] Signature { get; set; }
        /// <summary>
        /// Getter and seter for node count.
        /// </summary>
        [Category("\t\tConfiguration"), DisplayName("Node Count")]
        [Description("Total node count.")]
        [ReadOnly(true)]
        [XmlElement(Order = 19)]
        public int NodeCount { get; set; }
        /// <summary>
        /// Getter and seter for device count.
        /// </summary>
        [Category("\t\tConfiguration"), DisplayName("Device Count")]
        [Description("Device node count.")]
        [ReadOnly(true)]
        [XmlElement(Order = 12)]
        public int DeviceCount { get; set; }
        /// <summary>
        /// Getter and seter for task count.
        /// </summary>
        [Category("\t\tConfiguration"), DisplayName("Task Count")]
        [Description("Task node count.")]
        [ReadOnly(true)]
        [XmlElement(Order = 13)]
        public int TaskCount { get; set; }
        /// <summary>
        /// Getter and seter for theme count.
        /// </summary>
        [Category("\t\tConfiguration"), DisplayName("Theme Count")]
        [Description("Theme node count.")]
        [ReadOnly(true)]
        [XmlElement(Order = 14)]
        public int ThemeCount { get; set; }
        /// <summary>
        /// Getter and seter for user count.
        /// </summary>
        [Category("\t\tConfiguration"), DisplayName("User Count")]
        [Description("User count.")]
        [ReadOnly(true)]
        [XmlElement(Order = 15)]
        public int UserCount { get; set; }
        /// <summary>
        /// Getter and seter for endpoints.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 17)]
        public string Endpoints { get; set; }
        /// <summary>
        /// Getter and seter for license owner.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 18)]
        public string Owner { get; set; }
        /// <summary>
        /// Getter and seter for server version.
        /// </summary>
        [Browsable(false)]
        [XmlElement(Order = 20)]
        public string ServerVersion { get; set; }
        /// <summary>
        /// Getter and seter for server access ID.
        /// </summary>
        [Category("\tServer Access"), DisplayName("Access ID")]
        [Description("Access ID string for connecting to the server.")]
        [ReadOnly(true)]
        [XmlElement(Order = 24)]
        public string AccessID { get; set; }
        /// <summary>
        /// Getter and seter for server public IP address.
        /// </summary>
        [Category("\tServer Access"), DisplayName("Server Address")]
        [Description("Server address accessable from internet.")]
        [ReadOnly(true)]
        [XmlElement(Order = 21)]
        public string PublicAddress { get; set; }
        /// <summary>
        /// Getter and seter for server uses dynamic IP.
        /// </summary>
        [Category("\tServer Access"), DisplayName("Uses Dynamic IP")]
        [Description("Server uses dynamic IP internet connection.")]
        [ReadOnly(true)]
        [XmlElement(Order = 23)]
        public bool DynamicIP { get; set; }
        /// <summary>
        /// Getter and seter for server local address.
        /// </summary>
        [Category("\tServer Access"), DisplayName("Local Address")]
        [Description("Server address on the local network (optional).")]
        [ReadOnly(true)]
        [XmlElement(Order = 22)]
        public string LocalAddress { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Recursive method for node counting.
        /// </summary>
        /// <param name="startNode">Start node.</param>
        /// <returns>Number of nodes.</returns>
        public static int CountEndNodes(NodeHost startNode)
        {
            // Only leaves are counted; inner nodes add nothing. A folder with 3 devices beside one
            // lone device gives 4, and a start node with no children gives 0. startNode must not
            // be null, since its Nodes are read at once.
            int counter = 0;
            foreach (NodeHost node in startNode.Nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    counter++;
                }
                else
                {
                    counter += CountEndNodes(node);
                }
            }
            return counter;
        }
        /// <summary>
        /// Verify license with norsaVanNetwork configuration.
        /// </summary>
        /// <param name="configuration">norsaVanNetwork configuration.</param>
        public void VerifyLicense(NodeHost configuration)
        {
            // With a null configuration the counts keep their earlier values, from deserialization
            // or a previous call.
            if (configuration != null)
            {
                // Users are counted as direct children only, while devices, tasks and themes count
                // leaves at any depth.
                UserCount = configuration.UsersHost.Nodes.Count;
                DeviceCount = CountEndNodes(configuration.DevicesHost);
                TaskCount = CountEndNodes(configuration.TasksHost);
                ThemeCount = CountEndNodes(configuration.ThemesHost);
                NodeCount = DeviceCount + TaskCount + ThemeCount;
            }

            // The checks run in a fixed order and only the first failure is reported: no
            // signature, bad signature, expired, wrong machine, then limits. Expiry and machine ID
            // are looked at only after the signed text matches.
            if (Signature == null)
            {
                LicenseStatus = LicenseStatus.Unregistered;
            }
            else
            {
                if (!CheckSignature())
                {
                    LicenseStatus = LicenseStatus.SignatureError;
                }
                else
                {
                    // Compared with local time to the second; an expiry equal to the current time
                    // is still valid.
                    if (LicenseExpires && ExpirationDate < DateTime.Now)
                    {
                        LicenseStatus = LicenseStatus.Expired;
                    }
                    else
                    {
                        // Exact, case-sensitive comparison of the licensed machine with the
                        // current one.
                        if (!MachineID.Equals(CurrentMachineID))
                        {
                            LicenseStatus = LicenseStatus.WrongID;
                        }
                        else
                        {
                            // Node limits are inclusive and match GetRequiredLicense: 100, 250,
                            // 500, 750. Demo checks neither nodes nor users, and Unlimited checks
                            // users only. An undefined profile value leaves the status unchanged.
                            switch (LicenseProfile)
                            {
                                case LicenseProfile.Demo:
                                    LicenseStatus = LicenseStatus.Valid;
                                    break;
                                case LicenseProfile.Small:
                                    // 100 nodes pass, 101 give Exceeded.
                                    if ((DeviceCount + TaskCount + ThemeCount <= 100) && UserCount <= MaxUsersCount)
                                    {
                                        LicenseStatus = LicenseStatus.Valid;
                                    }
                                    else
                                    {
                                        LicenseStatus = LicenseStatus.Exceeded;
                                    }
                                    break;
                                case LicenseProfile.Basic:
                                    if ((DeviceCount + TaskCount + ThemeCount <= 250) && UserCount <= MaxUsersCount)
                                    {
                                        LicenseStatus = LicenseStatus.Valid;
                                    }
                                    else
                                    {
                                        LicenseStatus = LicenseStatus.Exceeded;
                                    }
                                    break;
                                case LicenseProfile.Medium:
                                    if ((DeviceCount + TaskCount + ThemeCount <= 500) && UserCount <= MaxUsersCount)
                                    {
                                        LicenseStatus = LicenseStatus.Valid;
                                    }
                                    else
                                    {
                                        LicenseStatus = LicenseStatus.Exceeded;
                                    }
                                    break;
                                case LicenseProfile.Large:
                                    if ((DeviceCount + TaskCount + ThemeCount <= 750) && UserCount <= MaxUsersCount)
                                    {
                                        LicenseStatus = LicenseStatus.Valid;
                                    }
                                    else
                                    {
                                        LicenseStatus = LicenseStatus.Exceeded;
                                    }
                                    break;
                                case LicenseProfile.Unlimited:
                                    if (UserCount <= MaxUsersCount)
                                    {
                                        LicenseStatus = LicenseStatus.Valid;
                                    }
                                    else
                                    {
                                        LicenseStatus = LicenseStatus.Exceeded;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Check license signature.
        /// </summary>
        /// <returns>True of signature is OK, other false.</returns>
        public bool CheckSignature()
        {
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                byte[] key = new byte[] { /* RSA public key blob placeholder */ };
                // The blob must be in the key-blob format ImportCspBlob reads; a key that cannot be
                // read verifies nothing.
                try
                {
                    provider.ImportCspBlob(key);
                }
                catch (Exception)
                {
                    return false;
                }

                using (SHA1 sha1 = SHA1.Create())
                {
                    if (Signature != null)
                    {
                        // VerifyData hashes the data with SHA-1 and checks the RSA signature over
                        // that digest (PKCS#1 v1.5).
                        return provider.VerifyData(ComputeHash(), sha1, Signature);
                    }
                }
                // A null signature gives false without calling VerifyData.
                return false;
            }
        }
        /// <summary>
        /// Compute license hash.
        /// </summary>
        public byte[] ComputeHash()
        {
            // These names are part of the signed text and differ from the enum names: Basic signs
            // as "Home" and Large as "Professional". Undefined profile values sign as "Small".
            string licenseName = "";
            switch (LicenseProfile)
            {
                case LicenseProfile.Small:
                    licenseName = "Small";
                    break;
                case LicenseProfile.Basic:
                    licenseName = "Home";
                    break;
                case LicenseProfile.Large:
                    licenseName = "Professional";
                    break;
                case LicenseProfile.Unlimited:
                    licenseName = "Unlimited";
                    break;
                case LicenseProfile.Medium:
                    licenseName = "Medium";
                    break;
                case LicenseProfile.Demo:
                    licenseName = "Demo";
                    break;
                default:
                    licenseName = "Small";
                    break;
            }

            // Day, month and hour are not zero-padded, and the text does not depend on culture, so
            // it matches the signed text on any machine. Day 5, month 3, hour 9, minute 7 and
            // second 3 give "5.3.yyyy 9:07:03".
            string expDate = ExpirationDate.Day + "." + ExpirationDate.Month + "." + ExpirationDate.Year + " " + ExpirationDate.Hour + ":" + ExpirationDate.Minute.ToString("00") + ":" + ExpirationDate.Second.ToString("00");

            // The signed text joins the fields in exactly this order with no separators;
            // LicenseExpires adds "True" or "False". Changing the order, the format or a field
            // makes every issued signature fail.
            string info = Username + MachineID + expDate + LicenseExpires.ToString() + Location + licenseName;

            //If additional users, additional users are concerned to license
            if (AdditionalUsers > 0)
            {
                // Extra users are appended only when positive, so a license with zero extra users
                // signs the same text as one that never had them.
                info += AdditionalUsers;
            }
            // Returns the UTF-8 bytes of the text itself; the SHA-1 digest is taken inside
            // VerifyData.
            return new UTF8Encoding().GetBytes(info);
        }
        /// <summary>
        /// Gets required license profile based on current number of devices, tasks and themes.
        /// </summary>
        /// <param name="devices">Devices count.</param>
        /// <param name="tasks">Tasks count.</param>
        /// <param name="themes">Themes count.</param>
        /// <returns>License profile.</returns>
        public static LicenseProfile GetRequiredLicense(int devices, int tasks, int themes)
        {
            // The sum of all three counts picks the smallest profile whose inclusive limit it
            // fits; Demo is never returned. 60 devices, 30 tasks and 20 themes give 110, which is
            // Basic.
            LicenseProfile profile = Data.LicenseProfile.Unlimited;
            if (devices + tasks + themes <= 100) profile = Data.LicenseProfile.Small;
            else if (devices + tasks + themes <= 250) profile = Data.LicenseProfile.Basic;
            else if (devices + tasks + themes <= 500) profile = Data.LicenseProfile.Medium;
            else if (devices + tasks + themes <= 750) profile = Data.LicenseProfile.Large;
            else profile = Data.LicenseProfile.Unlimited;
            return profile;
        }
        #endregion
    }
}
