/*
 * Represents one system user as a node in a host-managed tree, holding login, contact, theme and
 * language settings. Messages, alerts and events all funnel into SendEvent2, which records them in
 * a capped Events list, publishes change notifications through Host and, for alerts, forwards them
 * by email, SMS and push. Client actions such as sounds, speech and panels are timestamped in
 * ClientActions so that devices can poll for anything newer than their last check. Client devices
 * register as child nodes through SetClientDevice, and server log messages are relayed to
 * administrator and super-user accounts. Init must run before any sending or polling, because it
 * creates ClientActions, loads Events and resolves the parent Users folder used for the email and
 * SMS gateways.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using MelviLix.Data;
using System.Reflection;
using MelviLix.Attributes;
using MelviLix.Plugin;
using MelviLix.ValueTypes;
using DorroFen.ClientDevices;
using MelviLix.References;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Globalization;
using MelviLix.Helpers;
using System.Web;
using NORSAVANAlexa;
using NORSAVANGoogleSmartHome;
using MelviLix.Log.Common;

namespace DorroFen
{
    [Serializable]
    [NodeInfo(DisplayName = "User", Icon = "DorroFen.Icons.User.svg", Info = "Contains informations about a system user.", Parents = "DorroFen.Users, DorroFen", NodeIcon = true)]
    public class User : NodeBase
    {
        /// <summary>
        /// Parent Users folder, resolved in Init; every email and SMS goes out through its gateway
        /// methods.
        /// </summary>
        Users mParentFolder;
        /// <summary>
        /// Path kept for use when no Host is attached, as after deserialization; Init refreshes it
        /// from Host.Path.
        /// </summary>
        string mUserPath;

        /// <summary>
        /// Most recent server log entry, already translated into this user's language, that
        /// OnServerMessageSend built for the client.
        /// </summary>
        MelviLix.Log.Data.DevicesLog mLastServerMessage;
        /// <summary>
        /// Count of non-information server messages since the log was last read or cleared.
        /// </summary>
        int mNewErrorMessages = 0;

        /// <summary>
        /// Timestamped client actions that devices poll. Init creates the list, and SetClientAction
        /// trims it to roughly the last minute.
        /// </summary>
        [Browsable(false)]
        public List<ActionAndTime> ClientActions { get; set; }

        /// <summary>
        /// Sets defaults shared by both constructors; the deserializing constructor then overwrites
        /// what it can read.
        /// </summary>
        private void Initialize()
        {
            this.Language = new CultureInfo("en");
            Theme = new ObjectReference();
            Enabled = true;
            Events = new List<Event>();
        }

        public User()
        {
            Initialize();
        }

        /// <summary>
        /// Restores a user from serialized fields. Fields are read in order, so an exception at any
        /// step leaves the earlier fields set and the later ones at their defaults, and the
        /// exception does not reach the caller.
        /// </summary>
        public User(SerializationInfo info, StreamingContext ctxt)
        {
            Initialize();
            try
            {
                // The stored code maps 0 to SuperUser, 1 to Guest and 2 to User; any other value
                // leaves Privileges at its property default, so Administrator is never assigned
                // from this field.
                int userType = (int)info.GetValue("UserType", typeof(int));
                
                if (userType == 0)
                    Privileges = UserType.SuperUser;
                else if (userType == 1)
                    Privileges = UserType.Guest;
                else if (userType == 2)
                    Privileges = UserType.User;
                                
                Theme = (ObjectReference)info.GetValue("Theme", typeof(ObjectReference));

                Language = (CultureInfo)info.GetValue("mLanguage", typeof(CultureInfo));
                
                Username = (string)info.GetValue("mUsername", typeof(string));
                mUserPath = (string)info.GetValue("mUserPath", typeof(string));
                FirstName = (string)info.GetValue("FirstName", typeof(string));
                LastName = (string)info.GetValue("LastName", typeof(string));
                EmailAddress = (string)info.GetValue("EmailAddress", typeof(string));
                GSMNumber = (string)info.GetValue("GSMNumber", typeof(string));
            }
            catch (Exception) { }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
        }

        /// <summary>
        /// Shows "First Last (path)" when a first name exists, otherwise just the path.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(FirstName))
                return DisplayName + " (" + UserPath + ")";
           
            return UserPath;
        }

        /// <summary>
        /// Falls back to the node name when no first name is set. For FirstName "Ana" and a null
        /// LastName, the concatenation yields "Ana " and TrimEnd reduces it to "Ana".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(FirstName))
                    return (FirstName + " " + LastName).TrimEnd(new char[] { ' ' });

                return Host.Name;
            }
        }

        /// <summary>
        /// Prefers the live node path; mUserPath covers a detached, deserialized user.
        /// </summary>
        public string UserPath
        {
            get 
            {
                if (Host != null)
                    return Host.Path;
                
                return mUserPath; 
            }
        }

        /// <summary>
        /// Must run before any messaging: SendEvent2 needs Events, the email and SMS paths need
        /// mParentFolder, and SetClientAction needs ClientActions.
        /// </summary>
        public override void Init()
        {
            mParentFolder = (Users)Host.GetParentObject(typeof(Users));

            ClientActions = new List<ActionAndTime>();
            
            if (string.IsNullOrEmpty(Username))
            {
                Username = Host.Name;
                // Published so the setting, which the username validator reads, holds it too.
                Host.PropertyChanged("Username", Username);
            }

            // Events come back from the host's saved values, with an empty list when nothing has
            // been saved, replacing the list from Initialize.
            Events = (List<Event>)Host.GetSavedValue("Events", new List<Event>());

            mUserPath = Host.Path;            
        }

        [SettingInfo(DisplayName = "Enabled", Category = "Authentication", Description = "User account enabled.", Validator = "DorroFen.Validators.EnabledValidator, DorroFen", DefaultValue = true)]
        public virtual bool Enabled { get; set; }

        [SettingInfo(DisplayName = "Username", Category = "Authentication", Description = "Login username.", Validator = "DorroFen.Validators.UsernameValidator, DorroFen")]
        public string Username { get; set; }
        [SettingInfo(DisplayName = "Password", Category = "Authentication", Description = "Login password. Default password is 'Pass'.", PasswordField = true, Validator = "DorroFen.Validators.PasswordValidator, DorroFen", DefaultValue = "Pass")]
        public string Password { get; set; }

        [SettingInfo(DisplayName = "Privileges", Category = "Authentication", DefaultValue = UserType.Administrator, Validator = "DorroFen.Validators.PriviligesValidator, DorroFen", Description = "Access privileges. Administrator has access to configuration. SuperUser has control over server logs and server updates. User is normal user of the system. Guest can not change authetication parameters.")]
        public virtual UserType Privileges { get; set; }

        [SettingInfo(DisplayName = "Theme", Category = "Visualization", Description = "Default visualization theme.", ObjectReferenceTypeFilter = "NORSAVANTheme.Nodes.MainNode, NORSAVANTheme")]
        public ObjectReference Theme { get; set; }

        [SettingInfo(DisplayName="Enable Devices", Category="Privileges", DefaultValue=true)]
        public bool EnableDevices { get; set; }

        [SettingInfo(DisplayName = "Image", Category = "Messaging", Description = "User's photo.")]
        public ImageReference Image { get; set; }

        [SettingInfo(DisplayName = "First Name", Category = "Messaging", Description = "User's first name.")]
        public string FirstName { get; set; }

        [SettingInfo(DisplayName = "Last Name", Category = "Messaging", Description = "User's last name.")]
        public string LastName { get; set; }

        [SettingInfo(DisplayName = "Email Address", Category = "Messaging", Description = "Email address for accepting system messages.")]
        public string EmailAddress { get; set; }

        [SettingInfo(DisplayName = "GSM Number", Category = "Messaging", Description = "GSM number for accepting system messages. Use full number format (e.g.: +38641123123).")]
        public string GSMNumber { get; set; }

        /// <summary>
        /// Alerts are emailed whenever any address is set; the address is not checked for format.
        /// </summary>
        public bool ForwardAlertsToEmailAddress
        {
            get
            {
                return !string.IsNullOrEmpty(EmailAddress);
            }
        }

        public bool ForwardAlertsToSMS
        {
            get
            {
                return !string.IsNullOrEmpty(GSMNumber);
            }
        }

        [SettingInfo(DisplayName = "Language", Category = "Language", Description = "Default language.", Editor = "DorroFen.TypeEditors.CultureInfoTypeEditor, DorroFen")]
        public CultureInfo Language { get; set; }

        /// <summary>
        /// Holds the last SMS text in lowercase; IncommingSMS is the only place that sets it.
        /// </summary>
        string mReceivedSMS = "";
        [ValueInfo(DisplayName = "Received SMS", Description = "Received SMS text notification for task trigging. Received text content is converted to lowercase string. Use lowercase string in task trigging condition.", ValueTaskReadable = true, ReadOnly = true)]
        public string ReceivedSMS
        {
            get
            {
                return mReceivedSMS;
            }
        }
        
        [ValueInfo(Hidden = true)]
        public Event LastEvent { get; set; }

        [ValueInfo(Hidden = true)]
        public List<Event> Events { get; set; }

        /// <summary>
        /// Counts unread mail by scanning Events, so the cost grows with the list, which holds at
        /// most 999 entries. A null Events yields 0.
        /// </summary>
        [ValueInfo(Hidden = true)]
        public int NewMail 
        { 
            get
            {
                int newMessages = 0;
                if (Events != null)
                    foreach (Event userEvent in Events)
                        if (userEvent.MessageType == EventType.EMail && !userEvent.Seen)
                            newMessages++;

                return newMessages;
            }
        }

        [ValueInfo(Hidden = true)]
        public int NewAlerts
        {
            get
            {
                int newAlerts = 0;
                if (Events != null)
                    foreach (Event userEvent in Events)
                        if (userEvent.MessageType == EventType.Alert && !userEvent.Seen)
                            newAlerts++;

                return newAlerts;
            }
        }

        /// <summary>
        /// The string must be a culture name that CultureInfo accepts; otherwise the constructor
        /// throws and Language keeps its old value.
        /// </summary>
        [FunctionInfo(Hidden = true)]
        public void SetLanguageFromString(string value)
        {
            Language = new CultureInfo(value);
            Host.PropertyChanged("Language", Language);
        }

        /// <summary>
        /// Lists every other user under the users host, this one excluded, for choosing message
        /// recipients; each user's Image supplies the web path.
        /// </summary>
        public List<UserPathInfo> GetAllUserPaths()
        {
            return Host.UsersHost.Nodes.ToList().Where(t => t != Host).Select(t => (User)t.NodeObject).Select(usr => new UserPathInfo() { DisplayName = usr.DisplayName, UserPath = usr.UserPath, Image = usr.Image.WebPath }).ToList();
        }

        /// <summary>
        /// Publishes the lowercase text and then an empty value, so observers see the text followed
        /// by an empty value, while the field itself keeps the text for reading.
        /// </summary>
        public void IncommingSMS(string text)
        {
            mReceivedSMS = text.ToLower();
            Host.PropertyChanged("ReceivedSMS", mReceivedSMS);
            Host.PropertyChanged("ReceivedSMS", "");
        }

        /// <summary>
        /// Bundles profile data for a client. Privileges goes out as its integer enum value, and
        /// EnablePush is filled only when the current device resolves to a ClientDevicePush node.
        /// </summary>
        [FunctionInfo(Hidden = true)]
        public UserData GetUserData()
        {
            UserData data = new UserData()
            {
                UserType = (int)Privileges,
                UserPath = UserPath,
                Username = Username,
                FirstName = FirstName,
                LastName = LastName,
                Image = Image,
                GSMNumber = GSMNumber,
                EmailAddress = EmailAddress,
                AvailableLanguages = AvailableLanguages.GetAvailableLanguagesString(),
                CurrentLanguage = Language.DisplayName
            };

            string curDevice = Host.Server.GetCurrentDeviceName();
            if (!string.IsNullOrEmpty(curDevice))
            {
                NodeHost device = Host.GetNode(curDevice);
                ClientDevicePush pushDevice = device?.NodeObject as ClientDevicePush;
                if (pushDevice != null)
                {
                    data.EnablePush = pushDevice.EnablePush;
                }
            }

            return data;
        }
        
        [FunctionInfo(Hidden = true)]
        public void SendMessage(string subject, string message, string from, object[] recipients)
        {
            // Normalises bare line feeds only when the text has no CRLF at all. "a\nb" becomes
            // "a\r\nb", while mixed text such as "a\r\nb\nc" is left unchanged.
            if (!message.Contains("\r\n") && message.Contains("\n"))
            {
                message = message.Replace("\n", "\r\n");
            }

            Event userEvent = new Event()
            {
                MessageType = EventType.EMail,
                Image = Image.WebPath,
                Subject = subject,
                Message = message,
                From = UserPath,
                FromDisplay = DisplayName,
                FromEmail = EmailAddress,
                Time = DateTime.Now
            };
            // Each recipient receives a separate copy. Setting To and Seen on userEvent below, or one
            // recipient reading theirs, leaves the others' copies unchanged.
            Event internalMail = (Event)ByteArrayUtil.GetObjectClone(userEvent);
            // Holds the recipient ids that resolved to users, so that delivery below reaches only
            // those users.
            List<string> nodeRemove = new List<string>();
           
            if (recipients.Length > 0)
            {
                string s = "";
                // Every element of recipients must be a string, or the loop's cast throws
                // InvalidCastException. Ids that resolve to nothing are skipped without error.
                foreach (string nodeid in recipients)
                {
                    User us = (User)Host.MainNode.GetObject(nodeid);
                    if(us != null)
                    {
                        nodeRemove.Add(nodeid);
                        s += us.DisplayName + "; ";                        
                    }
                }

                // Drops the trailing "; ", so "Ana; Bo; " becomes "Ana; Bo". When no id resolves,
                // s stays empty and To is empty.
                if (nodeRemove.Count >= 1)
                    s = s.Remove(s.Length - 2);
                userEvent.To = s;

                foreach (string nodeid in nodeRemove)
                {
                    User us = (User)Host.MainNode.GetObject(nodeid);
                    if(us != null)
                        us.MessageReceived(internalMail);
                }
            }
            else
            {
                // An empty recipient array broadcasts to every other user in the users host.
                userEvent.To = "Everyone";
                foreach (NodeHost host in Host.UsersHost.Nodes)
                {
                    if (host != Host)
                    {
                        User us = (User)host.NodeObject;
                        us.MessageReceived(internalMail);
                    }
                }
            }

            // The sender's own copy is stored as already read, so it never counts toward NewMail.
            userEvent.Seen = true;
            
            SendEvent2(userEvent);
        }

        /// <summary>
        /// internalMail is one shared object passed to every recipient, so cloning here gives each
        /// recipient's Events list its own instance.
        /// </summary>
        private void MessageReceived(Event internalMail)
        {
            SendEvent2((Event)ByteArrayUtil.GetObjectClone(internalMail));
        }

        [FunctionInfo(DisplayName = "Send Alert", Description = "Send alert message to user.", FunctionTaskRun = true)]
        public void SendAlert(CMString message)
        {
            Event userEvent = new Event()
            {
                Subject = Host.GetTranslation("Alert", Language),
                MessageType = EventType.Alert,
                Message = message.GetTranslatedString(Language)
            };

            SendEvent2(userEvent);
        }

        [FunctionInfo(Hidden=true, DisplayName = "Send Alert Message", Description = "Send alert message to user.", FunctionTaskRun = true)]
        public void SendAlertMessage(CMString subject, ImageReference image, CMString message, PlaySound sound, CMString ttsText, int ttsDelay)
        {            
            Event userEvent = new Event()
            {
                MessageType = EventType.Alert,
                Image = image.WebPath,
                Subject = subject.GetTranslatedString(Language),
                Message = message.GetTranslatedString(Language),
                TTSText = ttsText.GetTranslatedString(Language),
                Sound = sound.Sound,
                TTSDelay = ttsDelay
            };

            SendEvent2(userEvent);
        }

        [FunctionInfo(DisplayName = "Send Event", Description = "Send event message to user.", FunctionTaskRun = true)]
        public void SendEvent(CMString message)
        {
            Event userEvent = new Event()
            {
                Subject = Host.GetTranslation("Event", Language),
                Message = message.GetTranslatedString(Language),
                Time = DateTime.Now
            };

            SendEvent2(userEvent);
        }

        [FunctionInfo(Hidden=true, DisplayName = "Send Event Message", Description = "Send event message to user.", FunctionTaskRun = true)]
        public void SendEventMessage(EventType type, CMString subject, ImageReference image, CMString message, PlaySound sound, CMString ttsText, int ttsDelay)
        {
            Event userEvent = new Event()
            {
                MessageType = type,
                Image = image.WebPath,
                Subject = subject.GetTranslatedString(Language),
                Message = message.GetTranslatedString(Language),
                TTSText = ttsText.GetTranslatedString(Language),
                Sound = sound.Sound,
                TTSDelay = ttsDelay
            };

            SendEvent2(userEvent);
        }

        /// <summary>
        /// Common sink for all events: it records the event, publishes LastEvent and Events, and
        /// then acts by MessageType.
        /// </summary>
        private void SendEvent2(Event userEvent)
        {
            LastEvent = userEvent;
            Host.PropertyChanged("LastEvent", LastEvent);
            Events.Add(userEvent);
            // The check runs after adding, so the list is capped at 999. With 999 items, adding
            // one makes 1000, and the oldest is removed, leaving 999.
            if (Events.Count >= 1000)
                Events.RemoveAt(0);
            Host.PropertyChanged("Events", Events);

            // Only alerts are forwarded outward, to email, SMS and the push clients that are child
            // nodes. Mail only updates the NewMail count, and other types just stay in Events.
            if (userEvent.MessageType == EventType.Alert)
            {
                Host.PropertyChanged("NewAlerts", NewAlerts);
                if (ForwardAlertsToEmailAddress)
                {
                    SendEmail(userEvent.Subject, userEvent.Message);
                }

                if (ForwardAlertsToSMS && !string.IsNullOrEmpty(GSMNumber))
                    mParentFolder.SendSMSThroughGateway(GSMNumber, userEvent.Message);

                //Push notifications
                foreach (NodeHost device in Host.Nodes.Where(device => device.NodeObject is AndroidClient))
                    ((AndroidClient)device.NodeObject).SendNotification(userEvent.Message);
                // Push goes only to direct child nodes of this user that are Android or iOS
                // clients.
                foreach (NodeHost device in Host.Nodes.Where(device => device.NodeObject is iOSClient))
                    ((iOSClient)device.NodeObject).SendNotification(userEvent.Message);
            }
            else if (userEvent.MessageType == EventType.EMail)
            {
                Host.PropertyChanged("NewMail", NewMail);
            }
        }

        /// <summary>
        /// Task-callable version: it translates subject and message into the user's language first,
        /// and does nothing without an address.
        /// </summary>
        [FunctionInfo(DisplayName = "Send Email", Description = "Send email message to user.", FunctionTaskRun = true)]
        public void SendEmail(CMString subject, CMString message)
        {
            string strMessage = message.GetTranslatedString(Language);
            string strSubject = subject.GetTranslatedString(Language);

            if (!string.IsNullOrEmpty(EmailAddress))
            {
                mParentFolder.SendEmailThroughGateway(EmailAddress, strSubject, strMessage);
            }
        }

        /// <summary>
        /// Used by SendEvent2 with text that is already translated.
        /// </summary>
        private void SendEmail(string subject, string content)
        {
            if (!string.IsNullOrEmpty(EmailAddress))
            {
                mParentFolder.SendEmailThroughGateway(EmailAddress, subject, content);
            }
        }

        [FunctionInfo(DisplayName = "Send SMS", Description = "Send sms message to user.", FunctionTaskRun = true)]
        public void SendSMS(CMString message)
        {
            string strMessage = message.GetTranslatedString(Language);

            if (!string.IsNullOrEmpty(GSMNumber))
                mParentFolder.SendSMSThroughGateway(GSMNumber, strMessage);
        }

        [FunctionInfo(DisplayName = "Send Push", Description = "Send push notifiaction to user's iOS and Android devices.", FunctionTaskRun = true)]
        public void SendPush(CMString message)
        {
            string strMessage = message.GetTranslatedString(Language);

            foreach (NodeHost host in Host.Nodes)
            {
                ClientDevice device = host.NodeObject as ClientDevice;
                if (device != null)
                {
                    AndroidClient android = device as AndroidClient;
                    if (android != null)
                        android.SendNotification(strMessage);
                    iOSClient ios = device as iOSClient;
                    if (ios != null)
                        ios.SendNotification(strMessage);
                }
            }
        }
                
        [FunctionInfo(DisplayName = "Clear Events")]
        public void ClearEvents()
        {
            Events.Clear();
        }

        /// <summary>
        /// Last action handed to clients, also published as a change so that listeners get it
        /// immediately.
        /// </summary>
        public object NewActionObject { get; set; }

        [FunctionInfo(DisplayName = "Play Sound", Description = "Plays audio file on connected client devices.", FunctionTaskRun = true)]
        public void PlaySound(PlaySound sound)
        {
            SetClientAction(sound);
        }

        [FunctionInfo(DisplayName = "Speak Text", Description = "Starts text to speech on connected client devices.", FunctionTaskRun = true)]
        public void SpeakText(CMString text)
        {
            SpeakText st = new SpeakText()
            {
                Text = text.GetTranslatedString(Language)
            };
            SetClientAction(st);
        }

        [FunctionInfo(DisplayName = "Show Panel", Description = "Shows a theme panel on connected client devices.", FunctionTaskRun = true)]
        public void ShowPanel(ThemePanelReference panelPath)
        {
            ShowPanel sp = new ShowPanel()
            {
                PanelPath = panelPath.LinkString
            };
            SetClientAction(sp);
        }

        /// <summary>
        /// Shared path for all client actions. It drops entries older than one minute, appends the
        /// new action with the current time and publishes it.
        /// </summary>
        private void SetClientAction(object action)
        {
            // ToList takes a snapshot first; removing from ClientActions while enumerating it
            // directly would throw InvalidOperationException.
            foreach (ActionAndTime at in ClientActions.Where(at => at.Time < DateTime.Now.AddMinutes(-1)).ToList())
                ClientActions.Remove(at);

            ClientActions.Add(new ActionAndTime(action, DateTime.Now));
            NewActionObject = action;
            Host.PropertyChanged("NewActionObject", action);
        }

        /// <summary>
        /// After the clock moves back, entries stamped in the future would neither age out of
        /// SetClientAction's one-minute window nor stop matching polls. Clamping them to the new
        /// current time restores both.
        /// </summary>
        public override void ClockSentBackInTime(DateTime currentTime)
        {
            foreach (ActionAndTime pi in ClientActions)
            {
                if (pi.Time > currentTime)
                    pi.Time = currentTime;
            }
        }

        /// <summary>
        /// Registers or refreshes the caller's device and returns it, or returns null when devices
        /// are disabled, the name belongs to another user, the name fails the character check or
        /// the OS is not recognised.
        /// </summary>
        public ClientDevice SetClientDevice(string ip, string deviceName, string os, string pushToken)
        {
            if (!EnableDevices)
                return null;

            foreach (NodeHost host in Host.Nodes)
            {
                ClientDevice device = host.NodeObject as ClientDevice;
                // An existing child with the same DeviceName is reused. Its push token is updated
                // only when the reported OS matches its client type.
                if (device != null && device.DeviceName == deviceName)
                {
                    device.SetOnline(true, ip);
                    if (device is AndroidClient && os == "Android")
                        device.Host.SetSetting("PushToken", pushToken);
                    if (device is iOSClient && os == "iOS")
                        device.Host.SetSetting("PushToken", pushToken);

                    return device;
                }
            }

            // Searches all devices under the parent recursively; a match attached to a different
            // user blocks the name for this user.
            if (Host.Parent.GetSubobjects<ClientDevice>(true).Where(x => x.DeviceName == deviceName).Any(x => x.Host.Parent != Host))
                return null;

            // A new node is created only when CheckIfObjectContainsIllegalChars returns false for
            // the name.
            if (!ConfigurationValidators.CheckIfObjectContainsIllegalChars(deviceName))
            {
                // The device name also becomes the new node's name. OS strings other than
                // "Android", "iOS" and "Windows" leave newDev null, so null is returned.
                NodeHost newDev = null;
                if (os == "Android")
                {
                    newDev = Host.AddSubnode(deviceName, "DorroFen.ClientDevices.AndroidClient, DorroFen");
                    newDev.SetSetting("DeviceName", deviceName);
                    newDev.SetSetting("PushToken", pushToken);
                    ((ClientDevice)newDev.NodeObject).SetOnline(true, ip);
                }
                else if (os == "iOS")
                {
                    newDev = Host.AddSubnode(deviceName, "DorroFen.ClientDevices.iOSClient, DorroFen");
                    newDev.SetSetting("DeviceName", deviceName);
                    newDev.SetSetting("PushToken", pushToken);
                    ((ClientDevice)newDev.NodeObject).SetOnline(true, ip);
                }
                else if (os == "Windows")
                {
                    // Windows clients get no push token.
                    newDev = Host.AddSubnode(deviceName, "DorroFen.ClientDevices.WindowsClient, DorroFen");
                    newDev.SetSetting("DeviceName", deviceName);
                    ((ClientDevice)newDev.NodeObject).SetOnline(true, ip);
                }
                return (ClientDevice)newDev?.NodeObject;
            }
            return null;
        }

        [FunctionInfo(Hidden=true)]
        public List<ActionAndTime> GetClientActions(DateTime lastCheckTime, string deviceName)
        {
            try
            {
                List<ActionAndTime> returnList = new List<ActionAndTime>();
                foreach (ActionAndTime pi in ClientActions)
                {
                    if (pi.Time > lastCheckTime)
                        returnList.Add(pi);
                }

                if(!string.IsNullOrEmpty(deviceName))
                {
                    // Every child node is cast to ClientDevice for the name test.
                    var lst = Host.Nodes.Where(nh => ((ClientDevice)nh.NodeObject).DeviceName == deviceName).Select(nh => ((ClientDevice)nh.NodeObject).GetClientActions(lastCheckTime));
                    foreach (var l in lst)
                        returnList.AddRange(l);
                }

                return returnList;
            }
            catch (Exception)
            {
                return new List<ActionAndTime>();
            }
        }

        [Browsable(false)]
        [ValueInfo(Hidden = true)]
        public DevicesLog LastServerMessage
        {
            get { return mLastServerMessage; }
            set { mLastServerMessage = value; }
        }

        [Browsable(false)]
        [ValueInfo(Hidden = true)]
        public int NewErrorMessages
        {
            get
            {
                return mNewErrorMessages;
            }
            set
            {
                mNewErrorMessages = value;
                Host.PropertyChanged("NewErrorMessages", mNewErrorMessages);
            }
        }

        /// <summary>
        /// Relays server messages only to Administrator and SuperUser accounts; other users ignore
        /// them.
        /// </summary>
        public void OnServerMessageSend(string assembly, DevicesLog msg)
        {
            if(Privileges == UserType.Administrator || Privileges == UserType.SuperUser)
            {
                // Warnings and errors raise the unread count through the property setter, which
                // publishes it.
                if (msg.Type != MessageType.Information)
                    NewErrorMessages++;

                // Builds a new entry rather than changing msg, translating the text into this
                // user's language and keeping the sender's assembly.
                mLastServerMessage = new DevicesLog(msg.Type, assembly, msg.Device, Host.NamespaceBrowser.Translate(assembly, msg.Message, Language));
                NodeHost device = Host.MainNode.GetNode(msg.Device);
                if(device != null)
                    mLastServerMessage.Image = device.NodeTypeInfo.IconPath;
                
                Host.PropertyChanged("LastServerMessage", mLastServerMessage);
            }
        }

        /// <summary>
        /// Clears the building's shared "Devices" log, which affects every user reading it, and
        /// then resets this user's unread count.
        /// </summary>
        [FunctionInfo(Hidden=true)]
        public void ClearLog()
        {
            ((Building)Host.MainNode.NodeObject).ClearLog("Devices");

            NewErrorMessages = 0;
        }

        [FunctionInfo(Hidden=true)]
        public List<DevicesLog> GetLogMessagesJS(int offset)
        {
            List<DevicesLog> messages = new List<DevicesLog>();

            Building bld = (Building)Host.MainNode.NodeObject;
            string logName = "Devices";
            LogFilter lf = new LogFilter();
            lf.CurrentPage = offset;
            lf.Limit = mDisplayRows;
            
            List<DevicesLog> msgs = bld.GetDeviceLog(logName, lf).Cast<DevicesLog>().ToList();
            foreach (DevicesLog dev in msgs)
            {
                NodeHost device = Host.MainNode.GetNode(dev.Device);
                if (device != null)
                    dev.Image = device.NodeTypeInfo.IconPath;

                dev.Message = Host.NamespaceBrowser.Translate(dev.Assembly, dev.Message, Language);

                messages.Add(dev);
            }

            NewErrorMessages = 0;
            messages.Reverse();
            return messages;
        }

        /// <summary>
        /// Page size shared by log paging and timeline paging.
        /// </summary>
        int mDisplayRows = 50;

        [FunctionInfo(Hidden=true)]
        public List<Event> GetTimeline(int lastPosition)
        {
            List<Event> messages = new List<Event>();

            // lastPosition counts pages back from the newest event. With 120 events and
            // lastPosition 2, readFrom is 100, minPosition clamps from -30 to 0, and indexes 19
            // down to 0 return 20 events.
            int readFrom = lastPosition * mDisplayRows;
            
            // Asking past the oldest page returns an empty list, but the counts below are still
            // published.
            if(readFrom < Events.Count)
            {
                // Paging counts back from the newest event. With 120 events and lastPosition 0,
                // readFrom is 0 and minPosition is 70, so the loop below walks indexes 119 down to
                // 70. minPosition is clamped to 0 so the last page stops at the oldest event.
                int minPosition = Events.Count - readFrom - mDisplayRows;
                if (minPosition < 0)
                    minPosition = 0;

                for (int i = Events.Count - 1 - readFrom; i >= minPosition; i--)
                {
                    Events[i].Seen = true;
                    messages.Add(Events[i]);
                }
            }

            // Published after marking events as seen, so the unread counts drop for the events
            // just returned.
            Host.PropertyChanged("NewAlerts", NewAlerts);
            Host.PropertyChanged("NewMail", NewMail);

            // The loop collects events newest first; reversing puts them in chronological order.
            messages.Reverse();
            return messages;
        }
    }
}
