using System;
using System.Collections;
using System.Windows.Forms;
using MelviLix.NameSpace;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// Orders the node type browser: node types before control types, folder types first, then
    /// display names alphabetically, ignoring case.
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
            return string.Compare(nodeX.Text, nodeY.Text, StringComparison.OrdinalIgnoreCase);
        }

        private static int Rank(object tag)
        {
            var nti = tag as NodeTypeInfo;
            if (nti != null) return nti.FolderNode ? 0 : 1;
            return 2;
        }
    }
}
