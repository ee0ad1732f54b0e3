/*
 * Holds a controller's license record, serializes it field by field and decides its status.
 * VerifyLicense refreshes user and node counts from the configuration tree. It then runs its
 * checks in a fixed order (registration ID, signature presence, RSA signature over selected
 * fields, machine ID, user limit) and stops at the first failure. The resulting status drives the
 * display text, the user messages and the property-grid view. A private timestamp, set when
 * verification reaches the user-count check, lets callers ask whether the license was re-verified
 * since a given time.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Cryptography;

using MelviLix.Helpers;

namespace MelviLix.Data
{
	/// <summary>
	/// Outcomes of VerifyLicense. Valid and Exceeded are reached only after the registration,
	/// signature and machine checks all pass.
	/// </summary>
	public enum License2Status {NotRegistered, Valid, Exceeded, SignatureError, WrongID, Revoked};

	[Serializable]
	public class License2: ISerializable
	{
		/// <summary>
		/// Time of the last verification that reached the user-count check. It stays
		/// DateTime.MinValue until then.
		/// </summary>
		DateTime mLastTime;

		/// <summary>
		/// Resets to an unregistered state: ID -1 is the value VerifyLicense treats as not
		/// registered, with one licensed user and no signature. Fields not listed here, such as
		/// MachineID and AccessID, stay null on a fresh object.
		/// </summary>
		public void Initialize(){
			this.ID = -1;
			this.Username = String.Empty;
			this.ServerName = String.Empty;
			this.ServerName = String.Empty;
			this.LicensedUsers = 1;
			this.Signature = null;

			this.FreeLicense = false;
			this.LicenseStatus = License2Status.NotRegistered;
			this.PublicAddress = String.Empty;
			this.LocalAddress = String.Empty;
			this.GatewayAddress = String.Empty;
			this.GatewayServer = String.Empty;
			this.InstallerAccount = String.Empty;
			this.InstallerName = String.Empty;

			this.Rebranding = String.Empty;
			this.Distributor = String.Empty;
			this.ControllerType = String.Empty;
			this.ControllerSerial = String.Empty;
		}

		public License2(){
			this.Initialize();
		}

		/// <summary>
		/// Deserialization goes through DeSerialize, which starts from the Initialize defaults.
		/// </summary>
		public License2(SerializationInfo info, StreamingContext ctxt){
			this.DeSerialize(info, ctxt);
		}

		public void DeSerialize(SerializationInfo info, StreamingContext ctxt){
			this.Initialize();

			// Reads run in order and any exception is swallowed, so a record missing a key keeps
			// everything read before it and the defaults for the rest. PublicKey is optional and
			// is checked for first, so its absence does not cut the read short.
			try{
				this.ID = info.GetInt32("ID");
				this.UserAccount = info.GetString("UserAccount");
				this.Username = info.GetString("Username");
				this.ServerName = info.GetString("ServerName");
				this.AccessID = info.GetString("AccessID");
				this.MachineID = info.GetString("MachineID");
				this.ServerVersion = info.GetString("ServerVersion");
				this.NodeCount = info.GetInt32("NodeCount"); 
				this.UserCount = info.GetInt32("UserCount");
				this.LicensedUsers = info.GetInt32("LicensedUsers");
				this.LicensedMachineID = info.GetString("LicensedMachineID");

				this.FreeLicense = info.GetBoolean("FreeLicense");
				this.LicenseStatus = (License2Status)info.GetValue("LicenseStatus", typeof(License2Status));
				this.LocalAddress = info.GetString("LocalAddress");
				this.PublicAddress = info.GetString("PublicAddress");
				this.DynamicIP = info.GetBoolean("DynamicIP");
				this.GatewayAddress = info.GetString("GatewayAddress");
				this.GatewayServer = info.GetString("GatewayServer");
				this.RemotePort = info.GetInt32("RemotePort");

				this.InstallerAccount = info.GetString("InstallerAccount");
				this.SupportActive = info.GetBoolean("SupportActive");
				this.InstallerName = info.GetString("InstallerName");
				this.Signature = (byte[])info.GetValue("Signature", typeof(byte[]));

				this.Rebranding = info.GetString("Rebranding");
				this.Distributor = info.GetString("Distributor");
				this.ControllerType = info.GetString("ControllerType");
				this.ControllerSerial = info.GetString("ControllerSerial");
				if(SerCheck.HasValue(info, "PublicKey", typeof(string))){
					this.PublicKey = info.GetString("PublicKey");
				}
				
			}catch(Exception){}

		}

		/// <summary>
		/// Writes every field under the same key DeSerialize reads, including PublicKey even when
		/// it is null. The key names are the stored format, so renaming one stops existing records
		/// from loading that field.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context){
			info.AddValue("ID", this.ID);
			info.AddValue("UserAccount", this.UserAccount);
			info.AddValue("Username", this.Username);
			info.AddValue("ServerName", this.ServerName);
			info.AddValue("MachineID", this.MachineID);
			info.AddValue("AccessID", this.AccessID);
			info.AddValue("ServerVersion", this.ServerVersion);
			info.AddValue("NodeCount", this.NodeCount);
			info.AddValue("UserCount", this.UserCount);
			info.AddValue("LicensedUsers", this.LicensedUsers);
			info.AddValue("LicensedMachineID", this.LicensedMachineID);

			info.AddValue("FreeLicense", this.FreeLicense);
			info.AddValue("LicenseStatus", this.LicenseStatus);
			info.AddValue("LocalAddress", this.LocalAddress);
			info.AddValue("PublicAddress", this.PublicAddress);
			info.AddValue("DynamicIP", this.DynamicIP);
			info.AddValue("GatewayAddress", this.GatewayAddress);
			info.AddValue("GatewayServer", this.GatewayServer);
			info.AddValue("RemotePort", this.RemotePort);

			info.AddValue("InstallerAccount", this.InstallerAccount);
			info.AddValue("InstallerName", this.InstallerName);
			info.AddValue("SupportActive", this.SupportActive);
			info.AddValue("Signature", this.Signature);

			info.AddValue("Rebranding", this.Rebranding);
			info.AddValue("Distributor", this.Distributor);
			info.AddValue("ControllerType", this.ControllerType);
			info.AddValue("ControllerSerial", this.ControllerSerial);
			info.AddValue("PublicKey", this.PublicKey);
		}

		public override string ToString(){
			// Returns the enum member name, for example "Valid" or "Revoked".
			return Enum.GetName(this.LicenseStatus.GetType(), this.LicenseStatus);
		}

		//Info Attributes
		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("License"), Description("Current license status.")]
		public string LicenseStatusText{
			get{
				
				// Example: 3 users against 5 licensed gives " (3/5 Users)". This suffix is
				// appended only in the Valid, NotRegistered and Exceeded cases.
				string countString = " (" + this.UserCount + "/" + this.LicensedUsers + " Users)";

				switch(LicenseStatus){
					case License2Status.Valid:
						if(this.FreeLicense){
							return "FREE" + countString;
						}else{
							return "Valid" + countString;
						}
					case License2Status.NotRegistered:
						return "Not Registered" + countString;
					case License2Status.Exceeded:
						return "Exceeded" + countString;
					case License2Status.SignatureError:
						return "Signature Error";
					case License2Status.WrongID:
						return "Wrong ID";
					case License2Status.Revoked:
						return "Revoked";
					default:
						return "";
				}
			}
		}


		/// <summary>
		/// Leading tab characters sort before letters when a property grid orders categories by
		/// name. Info (three tabs) therefore shows above Access (two), and Access above Support
		/// (one).
		/// </summary>
		[Category("\t\t\tInfo"), ReadOnly(true), Description("License ID.")]
		public int ID{get; set;}

		[Browsable(false)]
		public string UserAccount{get; set;}

		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("Username"), Description("License owner.")]
		public string Username{get; set;}

		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("Server Name"), Description("Name of the norsaVan Server (name of the building).")]
		public string ServerName{get; set;}

		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("Access ID"), Description("Access ID string for connecting to the server.")]
		public string AccessID{get; set;}

		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("Machine ID"), Description("Current machine ID.")]
		public string MachineID{get; set;}

		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("Server Version"), Description("Current server version.")]
		public string ServerVersion{get; set;}

		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("Node Count"), Description("Total node count.")]
		public int NodeCount{get; set;}

		[Category("\t\t\tInfo"), ReadOnly(true), DisplayName("User Count"), Description("User count.")]
		public int UserCount{get; set;}

		/// <summary>
		/// Maximum number of users allowed. It is part of the signed data and is compared with
		/// UserCount in VerifyLicense.
		/// </summary>
		[Browsable(false)]
		public int LicensedUsers{get; set;}

		/// <summary>
		/// Machine ID the license was issued for. It is signed and must equal MachineID exactly.
		/// </summary>
		[Browsable(false)]
		public string LicensedMachineID{get; set;}

		/// <summary>
		/// Signed flag that changes only the display text and messages, not the status.
		/// </summary>
		[Browsable(false)]
		public bool FreeLicense{get; set;}

		[Browsable(false)]
		public License2Status LicenseStatus{get; set;}

		[Category("\t\tAccess"), ReadOnly(true), DisplayName("Public Address"), Description("Server address accessable from internet.")]
		public string PublicAddress{get; set;}

		[Browsable(false)]
		public bool DynamicIP{get; set;}

		[Category("\t\tAccess"), ReadOnly(true), DisplayName("Local Address"), Description("Server address on the local network (optional).")]
		public string LocalAddress{get; set;}

		[Browsable(false), Category("\t\tAccess"), ReadOnly(true), DisplayName("Gateway Address"), Description("Access for servers behing NAT.")]
		public string GatewayAddress{get; set;}

		[Browsable(false)]
		public string GatewayServer{get; set;}

		[Browsable(false)]
		public int RemotePort{get; set;}

		[Browsable(false)]
		public string InstallerAccount{get; set;}

		[Browsable(false), Category("\tSupport"), ReadOnly(true), DisplayName("Installer Name"), Description("The name of the installer providing the remote support for this configuration.")]
		public string InstallerName{get; set;}

		[Browsable(false), Category("\tSupport"), ReadOnly(true), DisplayName("Activated"), Description("Remote support status.")]
		public bool SupportActive{get; set;}

		/// <summary>
		/// RSA signature over the bytes from ComputeHash; null makes VerifyLicense report Revoked.
		/// ScriptIgnore keeps it out of JavaScriptSerializer output.
		/// </summary>
		[Browsable(false), System.Web.Script.Serialization.ScriptIgnore]
		public byte[] Signature{get; set;}

		[Browsable(false)]
		public string Rebranding{get; set;}

		[Browsable(false)]
		public string Distributor{get; set;}

		[Browsable(false)]
		public string ControllerType{get; set;}

		[Browsable(false)]
		public string ControllerSerial{get; set;}



		/// <summary>
		/// The order of checks matters. An unregistered ID wins over every other check, and a
		/// missing signature is reported before the signature's content is checked. Only a
		/// correctly signed license for this machine gets a user-count verdict. Counts are
		/// refreshed only when a configuration is passed; otherwise the stored counts are used.
		/// </summary>
		public void VerifyLicense(NodeHost configuration){
			if(configuration != null){
				UserCount = configuration.UsersHost.Nodes.Count;
				NodeCount = CountNodes(configuration);
			}


			if(ID == -1){
				LicenseStatus = License2Status.NotRegistered;
				return;
			}

			if(this.Signature == null){
				LicenseStatus = License2Status.Revoked;
				return;
			}

			if(!this.CheckSignature()){
				LicenseStatus = License2Status.SignatureError;
				return;
			}

			// MachineID is dereferenced here, so it must be set before verification reaches this
			// check.
			if(!MachineID.Equals(LicensedMachineID)){
				LicenseStatus = License2Status.WrongID;
				return;
			}

			// Example: 5 users with 5 licensed is Valid, and 6 users is Exceeded.
			if(UserCount <= LicensedUsers){
				LicenseStatus = License2Status.Valid;
			}else{
				LicenseStatus = License2Status.Exceeded;
			}

			// Only the Valid and Exceeded paths stamp the time, so WasUpdated ignores runs that
			// stopped at an earlier check.
			mLastTime = DateTime.Now;
		}


		/// <summary>
		/// Verifies Signature against the UTF-8 bytes from ComputeHash, using SHA-1 and the
		/// embedded public key blob. It returns false rather than throwing when the blob cannot be
		/// imported or no signature is set.
		/// </summary>
		public bool CheckSignature(){

			// RSA public key blob placeholder
			byte[] key = new byte[]{0x0};
			

			using(RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()){
				// A key that cannot be read verifies nothing.
				try{
					rsa.ImportCspBlob(key);
				}catch(Exception){
					return false;
				}

				using(SHA1 sha = SHA1.Create()){
					if(this.Signature == null){
						return false;
					}else{
						return rsa.VerifyData(this.ComputeHash(), sha, this.Signature);
					}
				}
			}
		}

		/// <summary>
		/// Concatenates the signed fields in this exact order with no separators and encodes the
		/// result as UTF-8; the signer must build the identical string. Example: Username "u",
		/// ServerName "s", AccessID "a", FreeLicense false, LicensedUsers 5 and LicensedMachineID
		/// "m" give "usaFalse5m". Null strings add nothing, and MachineID, the counts and the
		/// status are not covered by the signature.
		/// </summary>
		public byte[] ComputeHash(){
			string sign = "";

			sign += Username;
			sign += ServerName;
			sign += AccessID;
			sign += FreeLicense.ToString();
			sign += LicensedUsers;
			sign += LicensedMachineID;

			return (new UTF8Encoding()).GetBytes(sign);
		}

		/// <summary>
		/// Counts every descendant of startNode but not startNode itself. Example: a root with two
		/// children, one of which has three children of its own, gives 2 + 3 = 5.
		/// </summary>
		public static int CountNodes(NodeHost startNode){
			int count = 0;
			foreach(NodeHost node in startNode.Nodes){
				count++;
				count += CountNodes(node);
			}
			return count;
		}

		[Browsable(false)]
		public string LicenseRequestLink{
			get{
				// Appends a path to BridgeUrl.Url, carrying ID as controllerID and MachineID as
				// hardwareID. The other three links below are built the same way and differ only
				// in the path.
				return BridgeUrl.Url + "Account/LicenseUpgrade?controllerID=" + ID + "&hardwareID=" + MachineID;
			}
		}

		[Browsable(false)]
		public string LicenseErrorReportLink{
			get{
				int tempId = ID;
				return BridgeUrl.Url + "Account/LicenseErrorReport?controllerID=" + tempId + "&hardwareID=" + MachineID;
			}
		}

		[Browsable(false)]
		public string RegisterControllerLink{
			get{
				return BridgeUrl.Url + "Account/RegisterController?controllerID=" + ID + "&hardwareID=" + MachineID;
			}
		}

		[Browsable(false)]
		public string UpdateControllerLink{
			get{
				return BridgeUrl.Url + "Account/UpdateController?controllerID=" + ID + "&hardwareID=" + MachineID;
			}
		}

		[Browsable(false)]
		public string LicenseMessage{
			get{
				switch(LicenseStatus){
					case License2Status.Valid:
						if(FreeLicense){
							return "Thank you for using FREE norsaVan License. To remove this message please buy the license.";
						}else{
							return "Valid";
						}
					case License2Status.NotRegistered:
						return "Please register the controller and receive a FREE license.";
					case License2Status.Exceeded:
						return "The number of licensed users is exceeded. Please buy more users or remove additional users to remove this message.";
					case License2Status.SignatureError:
						// LicenseBrand is read at call time from BridgeUrl.Brand, so the party
						// named in these messages follows that setting.
						return "The license contains a signature error. Please report the error to " + LicenseBrand + " to remove this message.";
					case License2Status.WrongID:
						return "The hardware for the license has changed. Please report the error to " + LicenseBrand + " to remove this message.";
					case License2Status.Revoked:
						return "The license for this controller was revoked.";
					default:
						return "";
				}
			}
		}

		[Browsable(false)]
		public string LicenseBrand{ 
			get{ 
				return BridgeUrl.Brand;
			}
		}

		[Browsable(false)]
		public string PublicKey{get; set;}

		/// <summary>
		/// True only when the stamp is strictly later than lastTime; equal times count as not
		/// updated.
		/// </summary>
		public bool WasUpdated(DateTime lastTime){
			if(mLastTime > lastTime){
				return true;
			}else{
				return false;
			}
		}

		/// <summary>
		/// Pulls a stamp that lies ahead of currentTime back to currentTime. Otherwise, after the
		/// clock moves backwards, WasUpdated would keep answering true for any earlier time.
		/// </summary>
		public void ClockSentBackInTime(DateTime currentTime){
			if(mLastTime > currentTime){
				mLastTime = currentTime;
			}
		}

		/// <summary>
		/// Compares all fields, including the computed status and counts. Strings use ordinal
		/// equality and the signature bytes go through ByteArrayUtil.Compare. This overload does
		/// not override object.Equals, and the argument must not be null.
		/// </summary>
		public bool Equals(License2 license){
			if(this.ID != license.ID){return false;}
			if(this.UserAccount != license.UserAccount){return false;}
			if(this.Username != license.Username){return false;}
			if(this.ServerName != license.ServerName){return false;}
			if(this.AccessID != license.AccessID){return false;}
			if(this.MachineID != license.MachineID){return false;}
			if(this.ServerVersion != license.ServerVersion){return false;}
			if(this.NodeCount != license.NodeCount){return false;}
			if(this.UserCount != license.UserCount){return false;}
			if(this.LicensedUsers != license.LicensedUsers){return false;}
			if(this.LicensedMachineID != license.LicensedMachineID){return false;}
			if(this.FreeLicense != license.FreeLicense){return false;}
			if(this.LicenseStatus != license.LicenseStatus){return false;}
			if(this.LocalAddress != license.LocalAddress){return false;}
			if(this.PublicAddress != license.PublicAddress){return false;}
			if(this.DynamicIP != license.DynamicIP){return false;}
			if(this.GatewayAddress != license.GatewayAddress){return false;}
			if(this.GatewayServer != license.GatewayServer){return false;}
			if(this.RemotePort != license.RemotePort){return false;}
			if(this.InstallerAccount != license.InstallerAccount){return false;}
			if(this.SupportActive != license.SupportActive){return false;}
			if(this.InstallerName != license.InstallerName){return false;}
			if(this.Rebranding != license.Rebranding){return false;}
			if(this.Distributor != license.Distributor){return false;}
			if(this.ControllerType != license.ControllerType){return false;}
			if(this.ControllerSerial != license.ControllerSerial){return false;}
			if(this.PublicKey != license.PublicKey){return false;}
			if(!ByteArrayUtil.Compare(this.Signature, license.Signature)){return false;}
			return true;
		}
	}
}
