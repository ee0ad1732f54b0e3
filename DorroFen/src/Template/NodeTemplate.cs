/*
 * Builds and searches a tree of template nodes that mirrors the node types the namespace browser
 * reports under a root type. NodeTemplates, on a node named Devices or Tasks, records that root
 * type and syncs its children. It keeps one NodeTemplate per available type, tagged with a Type
 * setting, recurses into new ones and removes children whose type is no longer offered.
 * GetTemplates and SearchTemplates then find the node for a given type by depth-first search.
 */
using MelviLix;
using MelviLix.NameSpace;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DorroFen.Template
{
    [NodeInfo(DisplayName = "Node Template", Icon = "DorroFen.Icons.Template.svg",
    Info = "Default control template.",
    ConfigPanel = "DorroFen.Config.Templates.NodeTemplatePanel, DorroFen",
    FolderNode = true,
    SystemNode = true)]
    [Serializable]
    public class NodeTemplate : NodeBase
    {
        [SettingInfo(DisplayName = "Node Type", ReadOnly = true)]
        public string Type { get; set; }
        
        /// <summary>
        /// Checks this node first, then each NodeTemplate child in order, returning the first match
        /// found depth-first; returns null when no node in the subtree has that Type.
        /// </summary>
        public NodeHost SearchTemplates(string type)
        {
            if (Type == type)
            {
                return Host;
            }
            foreach(NodeHost child in Host.Nodes)
            {
                if(child.NodeObject is NodeTemplate)
                {
                    NodeHost h = ((NodeTemplate)child.NodeObject).SearchTemplates(type);
                    if (h != null)
                        return h;
                }
            }
            return null;
        }
    }

    [NodeInfo(DisplayName = "Nodes", Icon = "DorroFen.Icons.Template.svg",
    Info = "Node templates.",
    FolderNode = true,
    PreventDelete = true,
    PreventRename = true)]
    [Serializable]
    public class NodeTemplates : NodeBase
    {
        [SettingInfo(DisplayName = "Node Type", ReadOnly = true)]
        public string Type { get; set; }

        public override void Init()
        {
            InitTemplates();
        }
        private void InitTemplates()
        {
            // Only these two names build a tree; any other name leaves the node as it is.
            if (Host.Name == "Devices")
            {
                ConstructTreeFromDeviceHolder(Host, "DorroFen.Devices, DorroFen");
                Type = "DorroFen.Devices, DorroFen";
                Host.PropertyChanged(nameof(Type), Type);

            }
            if (Host.Name == "Tasks")
            {
                ConstructTreeFromDeviceHolder(Host, "DorroFen.Tasks, DorroFen");
                Type = "DorroFen.Tasks, DorroFen";
                Host.PropertyChanged(nameof(Type), Type);
            }
        }



        public void ConstructTreeFromDeviceHolder(NodeHost host, string nodeType)
        {
            List<NodeHost> current = host.Nodes;
            // Each entry supplies the Type string that keys a child and the DisplayName the child
            // is shown with.
            List<NodeTypeInfo> types = host.NamespaceBrowser.GetAvailableSubObjectsWithFirstType(nodeType);

            foreach (NodeTypeInfo t in types)
            {
                bool exists = false;
                foreach (NodeHost current_node in current)
                {
                    // A child is matched by its stored Type setting, not by its name, so a matched
                    // child is renamed to the current DisplayName.
                    if ((string)current_node.GetSetting("Type") == t.Type)
                    {
                        exists = true;
                        current_node.Name = t.DisplayName;
                    }
                }
                if (!exists)
                {
                    // The template host is built standalone, carrying only the Type setting, and
                    // added through AddSubnodeCopy; the node it returns is the one recursed into.
                    NodeHost copy_host = new NodeHost(t.DisplayName, "DorroFen.Template.NodeTemplate, DorroFen", new List<SettingData>() {
                        new SettingData("Type", t.Type)});
                    NodeHost h = host.AddSubnodeCopy(copy_host, -1);
                    // Only newly added children are filled recursively; existing children keep
                    // their subtrees as they are.
                    ConstructTreeFromDeviceHolder(h, t.Type);
                    
                }
            }
            // Children whose Type matches none of the offered types are collected and removed
            // after the scan, so the list is not changed while it is being enumerated.
            List<NodeHost> removable = new List<NodeHost>();
            foreach (NodeHost current_node in current)
            {
                bool exists = false;
                foreach (NodeTypeInfo t in types)
                {
                    if ((string)current_node.GetSetting("Type") == t.Type)
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    removable.Add(current_node);
                }
            }
            foreach (NodeHost child_host in removable)
            {
                child_host.Remove();
            }
        }
        /// <summary>
        /// Runs the same search as SearchTemplates but from this root; its own Type is the root
        /// type set in InitTemplates, so asking for that type returns this node.
        /// </summary>
        [FunctionInfo(Hidden = true)]
        public NodeHost GetTemplates(string type)
        {
            if (Type == type)
            {
                return Host;
            }
            foreach (NodeHost child in Host.Nodes)
            {
                if (child.NodeObject is NodeTemplate)
                {
                    NodeHost h = ((NodeTemplate)child.NodeObject).SearchTemplates(type);
                    if (h != null)
                        return h;
                }
            }
            return null;
        }
    }
}
