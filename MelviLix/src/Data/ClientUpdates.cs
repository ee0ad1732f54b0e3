/*
 * Serializable bundle of changes that the server sends to a client: user, node and property
 * values, actions with times, license state and server time.
 */
using System;
using System.Collections.Generic;
using MelviLix.Helpers;

namespace MelviLix.Data
{
    [Serializable]
    public class ClientUpdates
    {
        public string Status { get; set; }
        public List<PropertyUpdateClass> UserData { get; set; }
        public List<ActionAndTime> ActionData { get; set; }
        public List<PropertyUpdateClass> PropertyUpdates { get; set; }
        public bool LicenseUpdated { get; set; }
        /// <summary>
        /// This is a public field, not a property, and it stays zero unless something assigns it.
        /// </summary>
        public int ServerUTCOffset = 0;
        public List<PropertyUpdateClass> NodeData { get; set; }
        public double ServerTime { get; set; }
    }
}
