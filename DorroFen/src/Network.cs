/*
 * Network node that reads and changes the host server's network adapter settings.
 * GetNetworkSettings returns the server's settings object, and SetNetworkSettings stores the new
 * adapter settings in a field and applies them on a new thread so the caller does not wait.
 */
using System;
using MelviLix.Attributes;
using MelviLix.Network;
using MelviLix.Plugin;
using System.Runtime.Serialization;

namespace DorroFen
{
    [Serializable, NodeInfo(DisplayName = "Network", Icon = "DorroFen.Icons.Network.svg", Info = "Node for setting the network adapters.", ConfigPanel = "DorroFen.Config.NetworkPanel, DorroFen")]
    public class Network : NodeBase
    {
        /// <summary>
        /// Carries the settings from SetNetworkSettings to ChangeNetworkSettings, which reads it
        /// when the thread runs.
        /// </summary>
        private NetworkAdapterSettings mNs;

        public Network()
        {
        }
        public Network(SerializationInfo info, StreamingContext ctxt) : base()
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public override void Init()
        {
        }

        [FunctionInfo(Hidden = true)]
        public NetworkSettings GetNetworkSettings()
        {
            return Host.Server.NetworkSettings;
        }

        [FunctionInfo(Hidden = true)]
        public void SetNetworkSettings(NetworkAdapterSettings ns)
        {
            mNs = ns;
            System.Threading.Thread tr = new System.Threading.Thread(new System.Threading.ThreadStart(ChangeNetworkSettings));
            tr.Start();
        }

        private void ChangeNetworkSettings()
        {
            Host.Server.NetworkSettings.SetNetworkSettings(mNs);
        }
    }
}
