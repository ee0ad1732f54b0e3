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
    /// <summary>
    /// Root template node for one control type. ThemeControls creates it with only its Type setting
    /// filled in.
    /// </summary>
    [Serializable]
    [NodeInfo(DisplayName = "Control Template", Icon = "DorroFen.Icons.Template.svg", Info = "Default control template.", ConfigPanel = "NORSAVANTheme.Config.ControlTemplatePanel, NORSAVANTheme", FolderNode = true, SystemNode = true, Movable = true, UnsortedNode = true)]
    public class ControlType : ControlTemplate
    {
        /// <summary>
        /// "Default" returns this node's own Control. Any other name is looked up among the child
        /// templates by TemplateName, and null comes back when none matches.
        /// </summary>
        public IThemeControl GetControl(string templateName)
        {
            if (templateName == "Default") return Control;
            foreach (NodeHost nh in Host.Nodes)
            {
                if (((ControlTemplate)nh.NodeObject).TemplateName == templateName)
                    return ((ControlTemplate)nh.NodeObject).Control;
            }
            return null;
        }
    }
}
