/*
 * A folder node holding a single Color setting, placed only under a SystemColors node.
 * SystemColors.GetSystemColors reads that setting by its name "Color" and passes along the node's
 * name and path.
 */
using System;
using MelviLix.Attributes;
using MelviLix.Data;
using System.Windows.Forms;
using MelviLix;
using MelviLix.Plugin;
using MelviLix.Interfaces;
using MelviLix.NameSpace;
using MelviLix.Helpers;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using Microsoft.Win32;
using Ionic.Zip;

namespace DorroFen.Template
{
    [Serializable]
    [NodeInfo(DisplayName = "Color", Icon = "DorroFen.Icons.Template.svg", Info="System color.", Parents = "DorroFen.Template.SystemColors, DorroFen", FolderNode = true)]
    public class SystemColor : NodeBase
    {
        [SettingInfo(DisplayName = "Color")]
        public MelviLix.Drawing.Color Color { get; set; }
    }
}
