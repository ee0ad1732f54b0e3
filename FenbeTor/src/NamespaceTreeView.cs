/*
 * A tree view that builds a hierarchy of node types from a configuration's namespace browser. It
 * starts at one fixed root type, recursively adds the allowed subtypes and, under panel-type
 * nodes, the allowed controls. ShowConfiguration must run first: it stores the config that icon
 * drawing reads, installs a sorter, rebuilds the tree and only then switches on owner drawing.
 * Each node's Tag holds a NodeTypeInfo or a ControlTypeInfo, which both drawing and the type
 * search read. Double clicks reach subscribers through a separate event.
 */
namespace FenbeTor {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using MelviLix.NameSpace;

    public class NamespaceTreeView : TreeView
    {
        private ImageList imageList1;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Replaced by the config's browser in ShowConfiguration, so tree building uses that
        /// browser rather than this fresh instance.
        /// </summary>
        private NamespaceBrowser mNamespaceBrowser = new NamespaceBrowser();
        /// <summary>
        /// When true, subtypes and controls flagged InDevelopment are shown as well.
        /// </summary>
        private bool mInDevelopment = false;
        private MelviLix.Interfaces.IConfig mConfig;

        public event NodeDeletedEventHandler NodeDeleted;

        public delegate void NodeDeletedEventHandler(object sender);

        public event EventHandler<TreeNodeMouseClickEventArgs> OnDeviceTreeviewDoubleClicked;

        public bool EnableEdit { get; set; }

        public NamespaceTreeView() {
            InitializeComponent();
            NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(DeviceTreeView_DoubleClick);
        }

        void DeviceTreeView_DoubleClick(object sender, TreeNodeMouseClickEventArgs e) {
            // Raised only when someone subscribes, with the sender and arguments passed on
            // unchanged.
            if (OnDeviceTreeviewDoubleClicked != null) OnDeviceTreeviewDoubleClicked(sender, e);
        }

        /// <summary>
        /// Fills the text bounds with the highlight or window colour, draws the text, then paints
        /// an icon in a square to the left of the text. Exceptions are caught and ignored, so a
        /// failed draw leaves the node partly painted instead of throwing.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e) {
            try {
                if (e.Node.IsVisible) {
                    // The node's own font and colour win; Color.Empty means none was set, so the
                    // tree's colour is used.
                    var normalFont = e.Node.NodeFont ?? e.Node.TreeView.Font;
                    var nodeForeColor = e.Node.ForeColor;

                    if (nodeForeColor == Color.Empty) nodeForeColor = e.Node.TreeView.ForeColor;

                    var formatFlags = (TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);

                    if (e.Node == e.Node.TreeView.SelectedNode) {
                        nodeForeColor = SystemColors.HighlightText;
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                        TextRenderer.DrawText(
                            e.Graphics,
                            e.Node.Text,
                            normalFont,
                            e.Bounds,
                            nodeForeColor,
                            formatFlags);
                    } else {
                        e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                        TextRenderer.DrawText(
                            e.Graphics,
                            e.Node.Text,
                            normalFont,
                            e.Bounds,
                            nodeForeColor,
                            formatFlags);
                    }

                    try {
                        Image img = null;
                        if (e.Node.Tag is NodeTypeInfo) {
                            var nti = (NodeTypeInfo)e.Node.Tag;
                            // The icon is requested at the row height, so it fits the square drawn
                            // below.
                            img = mConfig.GetIcon(nti.Assembly, nti.Icon, e.Bounds.Height);
                        }
                        if (e.Node.Tag is ControlTypeInfo) {
                            var nti = (ControlTypeInfo)e.Node.Tag;
                            img = mConfig.GetIcon(nti.Assembly, nti.Icon, e.Bounds.Height);
                        }
                        // With Left 40 and Height 18, the square covers x 21 to 38, leaving a
                        // 1-pixel gap before the text. If the Tag is neither type, img stays null
                        // and the inner catch swallows the DrawImage failure after the square is
                        // filled.
                        e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                        e.Graphics.DrawImage(img, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                    } catch (Exception) { }
                }
            } catch (Exception) {
            }
        }


        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NamespaceTreeView));
            imageList1 = new ImageList(components);
            SuspendLayout();
            // imageList1
            imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "Blank.png");
            // this
            this.AllowDrop = true;
            HideSelection = false;
            ImageIndex = 0;
            ImageList = imageList1;
            ItemHeight = 18;
            LineColor = System.Drawing.Color.Black;
            SelectedImageIndex = 0;
            ResumeLayout(false);
        }

        public void ShowConfiguration(MelviLix.Interfaces.IConfig nb, bool inDevelopment) {
            mInDevelopment = inDevelopment;
            mConfig = nb;
            var sorter = new Helpers.NamespaceSorter();
            mNamespaceBrowser = nb.NameSpaceBrowser;
            sorter.NameSpaceBrowser = nb.NameSpaceBrowser;
            this.TreeViewNodeSorter = sorter;
            // Children are sorted by the NamespaceSorter, which shares the same browser.
            this.Sorted = true;
            this.Nodes.Clear();
            var treeNode = new TreeNode();
            ConstructTreeFromDeviceHolder("DorroFen.Building, DorroFen", treeNode);
            this.Nodes.Add(treeNode);
            this.Nodes[0].Expand();
            // Set after the rebuild, because drawing needs mConfig to be assigned.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        /// <summary>
        /// Fills in the given node's Tag and Text, then adds each allowed subtype and recurses into
        /// it depth first. Each child is attached before its own subtree is built.
        /// </summary>
        public void ConstructTreeFromDeviceHolder(string type, TreeNode parentNode) {
            var nti = mNamespaceBrowser.GetNodeTypeInfo(type);
            parentNode.Tag = nti;
            parentNode.Text = nti.DisplayName;
            foreach (NodeTypeInfo subclass in mNamespaceBrowser.GetAvailableSubObjectsWithFirstType(type)) {
                if (mInDevelopment || !subclass.InDevelopment) {
                    var subNode = new TreeNode();
                    parentNode.Nodes.Add(subNode);
                    ConstructTreeFromDeviceHolder(subclass.Type, subNode);
                }
            }
            // This is a substring test, so any type name containing PanelNode also receives the
            // control leaves.
            if (nti.Type.Contains("PanelNode")) {
                foreach (ControlTypeInfo control in mNamespaceBrowser.Controls) {
                    if (mInDevelopment || !control.InDevelopment) {
                        var ctnode = new TreeNode();
                        ctnode.Tag = control;
                        ctnode.Text = control.DisplayName;
                        parentNode.Nodes.Add(ctnode);
                    }
                }
            }
        }

        public void SelectNodeWithType(string type) {
            // Cleared first so that, with no match, nothing stays selected.
            this.SelectedNode = null;
            foreach (TreeNode node in this.Nodes) {
                // Root tags are cast directly, which assumes root nodes always hold a
                // NodeTypeInfo.
                if (((NodeTypeInfo)node.Tag).Type == type) {
                    this.SelectedNode = node;
                    this.SelectedNode.Expand();
                    break;
                }
                SelectSubNodeWithObject(node, type);
            }
        }

        /// <summary>
        /// A match stops only the loop at its own level; a match found deeper does not end the
        /// search, so a later sibling's match can replace the selection.
        /// </summary>
        public void SelectSubNodeWithObject(TreeNode node, string type) {
            foreach (TreeNode tn in node.Nodes) {
                if (tn.Tag is NodeTypeInfo && ((NodeTypeInfo)tn.Tag).Type == type) {
                    this.SelectedNode = tn;
                    this.SelectedNode.Expand();
                    break;
                } else if (tn.Tag is ControlTypeInfo && ((ControlTypeInfo)tn.Tag).Type == type) {
                    this.SelectedNode = tn;
                    this.SelectedNode.Expand();
                    break;
                }
                this.SelectSubNodeWithObject(tn, type);
            }
        }
    }
}
