/*
 * Two system folder nodes used for theming. On Init, ThemeControls keeps one ControlType child for
 * every control type the namespace browser reports as taking templates. It renames existing
 * children to match, adds missing ones, and removes children whose type is gone or no longer takes
 * templates. SystemColors lists its Color children with their paths and sets a color by one of
 * those paths. GetControlTemplates maps a control type to the path of its ControlType node.
 */
using System;
using System.Collections.Generic;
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
using System.IO;
using System.ComponentModel;
using Microsoft.Win32;
using Ionic.Zip;

namespace DorroFen.Template
{
    [Serializable]
    [NodeInfo(DisplayName = "Theme", Icon = "DorroFen.Icons.Template.svg", Info = "Theme control templates.", FolderNode = true, SystemNode = true)]
    public class ThemeControls : NodeBase
    {
        public override void Init()
        {
            InitTemplates();
        }

        void InitTemplates()
        {
            List<NodeHost> currentList = Host.Nodes;

            foreach (MelviLix.NameSpace.ControlTypeInfo cti in Host.NamespaceBrowser.Controls)
            {
                if (cti.HasTemplates)
                {
                    bool exists = false;
                    foreach (NodeHost nh in currentList)
                    {
                        // Children are matched on their "Type" setting; every matching child is
                        // renamed, so duplicates all take the display name.
                        if ((string)nh.GetSetting("Type") == cti.Type)
                        {
                            exists = true;
                            nh.Name = cti.DisplayName;
                        }
                    }
                    if (exists == false)
                    {
                        // New nodes start with only the Type setting, from which
                        // ControlTemplate.Init later builds their Control.
                        NodeHost newNH = new NodeHost(cti.DisplayName, "DorroFen.Template.ControlType, DorroFen", new List<SettingData> { new SettingData("Type", cti.Type) });
                        Host.AddSubnodeCopy(newNH, -1);
                    }
                }
            }
            // item in our current list that no longer supports templates are removed.
            List<NodeHost> toRemove = new List<NodeHost>();
            // Removals are gathered in toRemove and applied after this scan, so currentList is not
            // iterated while nodes are being removed.
            foreach (NodeHost nh in currentList)
            {
                bool exists = false;
                foreach (MelviLix.NameSpace.ControlTypeInfo cti in Host.NamespaceBrowser.Controls)
                {
                    // A child is kept only if some control type has the same Type and also has
                    // HasTemplates set.
                    if ((string)nh.GetSetting("Type") == cti.Type && cti.HasTemplates)
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    toRemove.Add(nh);
                }
            }
            foreach (NodeHost nh in toRemove)
            {
                nh.Remove();
            }
        }

        [FunctionInfo(Hidden = true)]
        public string GetControlTemplates(string type)
        {
            foreach (NodeHost nh in Host.Nodes)
            {
                // Each child is cast to ControlType. The path of the first child with the
                // requested type is returned, or null if there is none.
                ControlType ct = (ControlType)nh.NodeObject;
                if (ct.Type == type)
                {
                    return nh.Path;
                }
            }
            return null;
        }
    }

    [Serializable]
    [NodeInfo(DisplayName = "Colors", Icon = "DorroFen.Icons.Template.svg", Info = "Default system colors.", FolderNode = true, SystemNode = true, Movable = true, UnsortedNode = true)]
    public class SystemColors : NodeBase
    {
        [FunctionInfo(Hidden = true)]
        public List<MelviLix.Drawing.SystemColor> GetSystemColors()
        {
            List<MelviLix.Drawing.SystemColor> colors = new List<MelviLix.Drawing.SystemColor>();
            foreach (NodeHost nh in Host.Nodes)
            {
                // The list follows child node order, and every child's "Color" setting is cast to
                // a Color.
                colors.Add(new MelviLix.Drawing.SystemColor(nh.Name, (MelviLix.Drawing.Color)nh.GetSetting("Color"), nh.Path));
            }
            return colors;
        }

        [FunctionInfo(Hidden = true)]
        public void SetSystemColor(string path, MelviLix.Drawing.Color value)
        {
            // An unknown path is ignored without error. The path is the full one GetSystemColors gives.
            NodeHost colorNode = Host.MainNode.GetNode(path);
            if (colorNode != null)
            {
                colorNode.SetSetting("Color", value);
            }
        }
    }

}
