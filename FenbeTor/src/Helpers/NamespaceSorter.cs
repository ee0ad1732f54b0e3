using System;
using System.Collections;
using System.Windows.Forms;
using MelviLix.NameSpace;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// Orders the node type browser: system types first, in the order the browser gives them
    /// (General before Devices, Tasks, Themes), then folder types, other node types and control
    /// types, each by display name alphabetically, ignoring case.
    /// </summary>
    public class NamespaceSorter : IComparer
    {
        public NamespaceBrowser NameSpaceBrowser { get; set; }

        public int Compare(object x, object y)
        {
            var nodeX = (TreeNode)x;
            var nodeY = (TreeNode)y;
            int rankX = Rank(nodeX.Tag), rankY = Rank(nodeY.Tag);
            if (rankX != rankY) return rankX.CompareTo(rankY);
            var parent = nodeX.Parent != null ? nodeX.Parent.Tag as NodeTypeInfo : null;
            if (rankX == 0 && parent != null && NameSpaceBrowser != null)
            {
                var order = NameSpaceBrowser.GetAvailableSubObjectsWithFirstType(parent.Type);
                return order.IndexOf((NodeTypeInfo)nodeX.Tag).CompareTo(order.IndexOf((NodeTypeInfo)nodeY.Tag));
            }
            return string.Compare(nodeX.Text, nodeY.Text, StringComparison.OrdinalIgnoreCase);
        }

        private static int Rank(object tag)
        {
            var nti = tag as NodeTypeInfo;
            if (nti != null) return nti.SystemNode ? 0 : nti.FolderNode ? 1 : 2;
            return 3;
        }
    }
}
