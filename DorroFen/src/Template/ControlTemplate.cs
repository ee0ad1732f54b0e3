/*
 * A tree node holding one named template of a theme control. Type names the control's class, and
 * Control holds an instance of that class. Init takes Type from a parent template node, then
 * recreates Control whenever it is missing or of another class. Each change is reported through
 * Host.PropertyChanged.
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
    [NodeInfo(DisplayName = "Control Template", Icon = "DorroFen.Icons.Template.svg", Info = "Control template.", ConfigPanel = "NORSAVANTheme.Config.ControlTemplatePanel, NORSAVANTheme", Parents = "DorroFen.Template.ControlType, DorroFen", UnsortedNode = true)]
    public class ControlTemplate : NodeBase
    {
        [SettingInfo(DisplayName = "Template Name")]
        public string TemplateName { get; set; }
        [SettingInfo(DisplayName = "Template ID", ReadOnly = true)]
        public string TemplateID { get; set; }
        [SettingInfo(DisplayName = "Control Type", ReadOnly=true)]
        public string Type { get; set; }
        [SettingInfo(DisplayName = "Control Settings")]
        public IThemeControl Control { get; set; }

        public override void Init()
        {
            // Templates nested under another template, such as a ControlType, copy the parent's
            // Type so their Control always matches it.
            if (Host.Parent.NodeObject is ControlTemplate)
            {
                Type = ((ControlTemplate)Host.Parent.NodeObject).Type;
                Host.PropertyChanged("Type", Type);
            }
            // Type must be a name that Type.GetType can resolve. An unknown name returns null, and
            // CreateInstance then throws.
            if (Control == null || (Control != null && System.Type.GetType(Type) != Control.GetType()))
            {
                Control = (IThemeControl)Activator.CreateInstance(System.Type.GetType(Type));
                Host.PropertyChanged("Control", Control);
            }
        }
    }
}
