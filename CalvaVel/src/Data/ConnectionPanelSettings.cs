/*
 * Holds the saved connection profiles and the one currently chosen, and writes them to and reads
 * them from standard .NET serialization under the keys CurrentProfile and ProfileList. Each
 * ConnectionProfile in the list serializes itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelviLix.Data;

namespace CalvaVel.Data
{
    [Serializable]
    public class ConnectionPanelSettings : ISerializable
    {
        public ConnectionProfile CurrentProfile { get; set; }
        public List<ConnectionProfile> ProfileList { get; set; }

        public ConnectionPanelSettings()
        {
            this.ProfileList = new List<ConnectionProfile>();
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public ConnectionPanelSettings(SerializationInfo info, StreamingContext ctxt)
        {
            // Only the parameterless constructor creates the list. If either read here throws, the
            // exception is swallowed and ProfileList can stay null.
            try
            {
                CurrentProfile = (ConnectionProfile)info.GetValue("CurrentProfile",
                    typeof(ConnectionProfile));
                ProfileList = (List<ConnectionProfile>)info.GetValue("ProfileList",
                    typeof(List<ConnectionProfile>));
            }
            catch (Exception) { }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("CurrentProfile", CurrentProfile);
            info.AddValue("ProfileList", ProfileList);
        }
    }
}
