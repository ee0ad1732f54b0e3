/*
 * Data contract listing available system updates, plugins and installers, along with HTML info and
 * counts. Only members marked DataMember take part in data-contract serialization.
 */
using System;
using MelviLix.NameSpace;
using System.Runtime.Serialization;

namespace MelviLix.Data 
{
    [Serializable]
    [DataContract]
    public class UpdateData
    {
        [DataMember]
        public InstallerData SystemUpdates { get; set; }
        [DataMember]
        public PluginData[] AvailablePlugins { get; set; }
        [DataMember]
        public InstallerData[] AvailableInstallers { get; set; }
        [DataMember]
        public string UpdateInfoHtml { get; set; }
        [DataMember]
        public int TotalCount { get; set; }
        [DataMember]
        public int AppsCount { get; set; }
        [DataMember]
        public int PluginCount { get; set; }

    }
}
