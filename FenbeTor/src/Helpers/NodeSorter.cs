using System;
using System.Collections;
using System.Windows.Forms;
using MelviLix.Data;
using MelviLix.NameSpace;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// Orders the configuration tree: under a parent whose type is an UnsortedNode the children
    /// keep their order in the configuration (so Move Up/Down shows), and so do system nodes
    /// (General before Devices, Tasks, Themes), which come first; then folder nodes, then names
    /// alphabetically, ignoring case.
    /// </summary>
    public class NodeSorter : IComparer
    {
        public NamespaceBrowser NameSpaceBrowser { get; set; }

        public int Compare(object x, object y)
        {
            var hostX = ((TreeNode)x).Tag as NodeHost;
            var hostY = ((TreeNode)y).Tag as NodeHost;
            if (hostX == null || hostY == null) return string.Compare(((TreeNode)x).Text, ((TreeNode)y).Text, StringComparison.OrdinalIgnoreCase);

            var parent = hostX.Parent;
            bool systemX = TypeInfo(hostX) != null && TypeInfo(hostX).SystemNode;
            bool systemY = TypeInfo(hostY) != null && TypeInfo(hostY).SystemNode;
            if (parent != null && parent == hostY.Parent && ((systemX && systemY) || (TypeInfo(parent) != null && TypeInfo(parent).UnsortedNode)))
                return parent.Nodes.IndexOf(hostX).CompareTo(parent.Nodes.IndexOf(hostY));
            if (systemX != systemY) return systemX ? -1 : 1;

            bool folderX = TypeInfo(hostX) != null && TypeInfo(hostX).FolderNode;
            bool folderY = TypeInfo(hostY) != null && TypeInfo(hostY).FolderNode;
            if (folderX != folderY) return folderX ? -1 : 1;
            return string.Compare(hostX.Name, hostY.Name, StringComparison.OrdinalIgnoreCase);
        }

        private NodeTypeInfo TypeInfo(NodeHost host)
        {
            return NameSpaceBrowser != null ? NameSpaceBrowser.GetNodeTypeInfo(host.NodeObjectType) : host.NodeTypeInfo;
        }
    }
}
