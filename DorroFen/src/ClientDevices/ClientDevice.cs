/*
 * Base node for client devices, which hands commands to a device through a timestamped action
 * list. PlaySound, SpeakText and ShowPanel each build a message and pass it to SetClientAction,
 * which stores it in ClientActions, publishes it as NewActionObject and raises a change through
 * Host. GetClientActions returns the stored actions newer than a given time, for clients that
 * poll. SetOnline records the connection state and whether the caller's address falls in the
 * server's classful network. Both constructors run Initialize first, so Theme and ClientActions
 * start out non-null.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using MelviLix.References;
using MelviLix.ValueTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;

namespace DorroFen.ClientDevices
{
    [Serializable]
    public class ClientDevice : NodeBase
    {
        #region Serialization

        public ClientDevice()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize runs before anything is read, so the action list exists even if loading
        /// fails. A missing Theme entry throws inside the try and leaves the empty ObjectReference
        /// from Initialize in place.
        /// </summary>
        public ClientDevice(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            Initialize();

            //Load values
            try
            {
                Theme = (ObjectReference)info.GetValue("Theme", typeof(ObjectReference));
            }
            catch (Exception) { }
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
        }

        #endregion Serialization

        #region Properties

        /// <summary>
        /// Yields null when Host is null.
        /// </summary>
        public string DeviceName { get { return Host?.Name; } }

        [SettingInfo(
            DisplayName = "Theme",
            Category = "Visualization",
            Description = "Default visualization theme.",
            ObjectReferenceTypeFilter = "NORSAVANTheme.Nodes.MainNode, NORSAVANTheme"
        )]
        public ObjectReference Theme { get; set; }

        /// <summary>
        /// Common Properties
        /// </summary>
        [BrowsableAttribute(false)]
        public List<ActionAndTime> ClientActions { get; set; }

        [ValueInfo(
            DisplayName = "Online",
            Description = "Connection state of the device.",
            ValueTaskReadable = true,
            Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme",
            Template = "Label",
            ReadOnly = true
        )]
        public bool Online { get; set; }

        /// <summary>
        /// Is the client device on local network.
        /// </summary>
        [ValueInfo(
                  DisplayName = "On Local Network",
                  Description = "Device is connected from local network.",
                  ValueTaskReadable = true,
                  Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme",
                  Template = "Label",
                  ReadOnly = true
        )]
        public bool OnLocalNetwork
        {
            get { return mOnLocalNetwork; }
        }

        /// <summary>
        /// Backing field for OnLocalNetwork, which has no setter. Only SetOnline writes it, raising
        /// a change event each time it flips.
        /// </summary>
        private bool mOnLocalNetwork;

        #endregion Properties

        #region Functions

        [FunctionInfo(
            DisplayName = "Play Sound",
            Description = "Plays audio file on connected client devices.",
            FunctionTaskRun = true
        )]
        public void PlaySound(PlaySound sound)
        {
            //Send
            SetClientAction(sound);
        }

        [FunctionInfo(
            DisplayName = "Speak Text",
            Description = "Starts text to speech on connected client devices.",
            FunctionTaskRun = true
        )]
        public void SpeakText(CMString text)
        {
            //Prepare sound message
            MelviLix.Data.SpeakText sound = new MelviLix.Data.SpeakText();
            sound.Text = text.ToString();

            //Send
            SetClientAction(sound);
        }

        [FunctionInfo(
            DisplayName = "Show Panel",
            Description = "Shows a theme panel on connected client devices.",
            FunctionTaskRun = true
            )]
        public void ShowPanel(string panelPath)
        {
            //Prepare panel message
            MelviLix.Data.ShowPanel panel = new MelviLix.Data.ShowPanel();
            panel.PanelPath = panelPath;

            //Send
            SetClientAction(panel);
        }

        /// <summary>
        /// Holds the most recent action passed to SetClientAction. Its change is announced by name
        /// through Host.PropertyChanged, so listeners receive each new action.
        /// </summary>
        public object NewActionObject { get; set; }

        /// <summary>
        /// First prunes, then appends: entries stamped more than one minute before now are removed,
        /// and the new action is added with the current local time. Pruning happens only here, so
        /// stale entries stay until the next action is set. Every call adds a new entry and fires a
        /// change, even for a duplicate action.
        /// </summary>
        public void SetClientAction(object action)
        {
            //Remote old actions older than minute.
            List<ActionAndTime> delete = new List<ActionAndTime>();
            // Old entries are gathered first and removed in a second loop, because removing from a
            // List while enumerating it with foreach throws InvalidOperationException.
            foreach (ActionAndTime item in ClientActions)
            {
                if (item.Time < DateTime.Now.AddMinutes(-1))
                    delete.Add(item);
            }
            foreach (ActionAndTime item in delete)
            {
                ClientActions.Remove(item);
            }

            //Add action
            ClientActions.Add(new ActionAndTime(action, DateTime.Now));

            //Send event to client
            NewActionObject = action;
            Host.PropertyChanged("NewActionObject", action);
        }

        /// <summary>
        /// Returns the entries whose Time is strictly later than lastCheckTime, in insertion order.
        /// For example, with actions at 10:00:05 and 10:00:20 and a lastCheckTime of 10:00:05, only
        /// the 10:00:20 one is returned. Any exception, such as the list changing during
        /// enumeration, yields an empty list.
        /// </summary>
        [FunctionInfo(
            Hidden = true
            )]
        public List<ActionAndTime> GetClientActions(DateTime lastCheckTime)
        {
            try
            {
                List<ActionAndTime> result = new List<ActionAndTime>();
                //Add new actions for client
                foreach (ActionAndTime item in ClientActions)
                {
                    if (item.Time > lastCheckTime)
                    {
                        result.Add(item);
                    }
                }

                return result;
            }
            catch (Exception)
            {
                return new List<ActionAndTime>();
            }
        }

        /// <summary>
        /// Online fires a change event only when the flag actually changes. The local-network flag
        /// is re-checked on every call, whatever value is passed, and also fires only on change. A
        /// null, empty or unparseable ip counts as not local.
        /// </summary>
        public void SetOnline(bool value, string ip)
        {
            if (Online != value)
            {
                Online = value;
                Host.PropertyChanged("Online", Online);
            }

            if (IsLocalIpAddress(ip))
            {
                if (mOnLocalNetwork == false)
                {
                    mOnLocalNetwork = true;
                    Host.PropertyChanged("OnLocalNetwork", mOnLocalNetwork);
                }
            }
            else
            {
                if (mOnLocalNetwork == true)
                {
                    mOnLocalNetwork = false;
                    Host.PropertyChanged("OnLocalNetwork", mOnLocalNetwork);
                }
            }
        }

        public bool IsLocalIpAddress(string callingAddress)
        {
            try
            {
                if (string.IsNullOrEmpty(callingAddress))
                    return false;

                IPAddress clientIp = IPAddress.Parse(callingAddress);

                bool ipInSameSubnet = false;
                IPAddress serverIp = Host.Server.NetworkSettings.LocalIP;

                //Compare bytes
                byte[] clientBytes = clientIp.GetAddressBytes();
                byte[] serverBytes = serverIp.GetAddressBytes();
                uint firstByte = clientBytes[0];
                if (firstByte <= 127)
                {
                    //Full 8 bits, class A block
                    ipInSameSubnet = clientBytes[0] == serverBytes[0];
                }
                else if (firstByte >= 128 && firstByte <= 191)
                {
                    //First 16 bits (class B block)
                    ipInSameSubnet = clientBytes[0] == serverBytes[0] && clientBytes[1] == serverBytes[1];
                }
                else if (firstByte >= 192 && firstByte <= 223)
                {
                    //First 24 bits (class C block)
                    ipInSameSubnet = clientBytes[0] == serverBytes[0] && clientBytes[1] == serverBytes[1] && clientBytes[2] == serverBytes[2];
                }

                //Result
                if (ipInSameSubnet)
                    return true;
                else
                    return false;
            }
            catch (Exception) { }
            // Reached only after an exception, such as a parse failure, was caught.
            return false;
        }

        #endregion Functions

        #region InternalMethods
        /// <summary>
        /// Shared by both constructors; SetClientAction and GetClientActions enumerate
        /// ClientActions and rely on it existing.
        /// </summary>
        private void Initialize()
        {
            Theme = new ObjectReference();
            ClientActions = new List<ActionAndTime>();
        }

        #endregion
    }
}
