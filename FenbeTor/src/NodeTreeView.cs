/*
 * Shows a hierarchy of NodeHost objects in a WinForms TreeView, where each TreeNode's Tag holds
 * its NodeHost, and lets the user edit it through a context menu, drag and drop and label editing
 * once EnableEditMode has been called. The Show and Update methods set the shared mConfiguration
 * and Config. They then rebuild Nodes, either from the NodeHost children or by cloning the nodes
 * of the tree returned by Config.GetConfigNodes, and switch to owner drawing. OnDrawNode then
 * paints each label plus a swatch, image or icon, and warning badges, in the square to its left.
 * Add, move, delete and paste change the NodeHost model first, then RefreshSubNodes rebuilds only
 * the affected branch and SelectPath reselects by path. OnAfterSelect recomputes the Add, Paste,
 * Rename, Delete and Move flags and menu states on each selection, and those flags gate the edit
 * actions. A separate UndoBuffer keeps selection history for GoBack and GoFwd.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FenbeTor.Forms;
using FenbeTor.Helpers;

namespace FenbeTor
{
    /// <summary>
    /// Tree view showing the nodes of a configuration.
    /// </summary>
    public class NodeTreeView : TreeView
    {
        /// <summary>
        /// Configuration from which objects are created in TreeView.
        /// </summary>
        private MelviLix.Data.NodeHost mConfiguration;

        /// <summary>
        /// Filter that decides which member kind a node type must offer to survive
        /// HideUnsupportedNodes; set by UpdateDevicesStyle and read by
        /// TreeNodeContainsCompatibleType.
        /// </summary>
        private MelviLix.Helpers.ShowFilter mShowTaskInputProperties;
        /// <summary>
        /// Set by GoBack and GoFwd just before they reselect, so the next RefreshNavigation call
        /// does not record that jump as a new history entry; RefreshNavigation clears it again.
        /// </summary>
        private bool mNavigating = false;

        /// <summary>
        /// Source of the name-space browser, images, node copies, undo and redo, and dialogs; it
        /// must be assigned by one of the Show or Update methods before selection, painting or any
        /// menu action uses it.
        /// </summary>
        private MelviLix.Interfaces.IConfig Config { get; set; }

        /// <summary>
        /// Computed in OnAfterSelect from the node type's PreventRename flag and IsSystemNode;
        /// RenameNode and OnAfterLabelEdit refuse to rename while it is false.
        /// </summary>
        private bool EditEnabled; //rename node
        /// <summary>
        /// These public flags are recomputed in OnAfterSelect for the selected node and copied onto
        /// the context menu items; PasteEnabled keeps its previous value when the clipboard holds
        /// no copied node.
        /// </summary>
        public bool AddEnabled;
        public bool PasteEnabled;
        /// <summary>
        /// Also enables the Copy and Cut menu items; DeleteNode returns at once while it is false.
        /// </summary>
        public bool DeleteEnabled;
        /// <summary>
        /// Only updated when the selected host has a parent, so selecting a root keeps whatever
        /// value the last selection left.
        /// </summary>
        public bool MoveEnabled;
        /// <summary>
        /// Set by EnableEditMode; ShowConfiguration copies it into LabelEdit, and OnDrawNode draws
        /// error badges only while it is true.
        /// </summary>
        public bool EnableEdit { get; set; }

        /// <summary>
        /// When greater than zero, ConstructTreeFromDeviceHolderLoop adds no children below nodes
        /// whose Level equals it. For example, MaxDepth 2 shows the root (level 0), its children
        /// (1) and grandchildren (2), but nothing deeper. Zero or less means no limit.
        /// </summary>
        public int MaxDepth;

        /// <summary>
        /// When either this or NewUpdates is true, OnDrawNode puts a yellow badge on nodes of the
        /// building type.
        /// </summary>
        public bool LicenseError { get; set; }
        public bool NewUpdates { get; set; }

        public delegate void NodeDeletedEventHandler(object sender);

        public event NodeDeletedEventHandler NodeDeleted;

        private System.Windows.Forms.ContextMenuStrip toolStripRightClickTree;
        private ToolStripMenuItemSvg toolStripMenuAdd;
        private ToolStripMenuItemSvg toolStripMenuDelete;
        private ToolStripMenuItemSvg toolStripMenuRename;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItemSvg toolStripMenuCopy;
        private ToolStripMenuItemSvg toolStripMenuPaste;
        private ToolStripMenuItemSvg toolStripMenuCut;
        private ToolStripMenuItemSvg toolStripMenuMoveUp;
        private ToolStripMenuItemSvg toolStripMenuMoveDown;
        private ImageList imageList1;
        private IContainer components;
        private ToolStripMenuItemSvg toolStripMenuItemEditValues;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItemSvg toolStripMenuItemExport;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItemSvg toolStripMenuItemImport;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItemSvg toolStripMenuItemUndo;
        private ToolStripMenuItemSvg toolStripMenuItemRedo;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItemSvg toolStripMenuItemSvgHelp;
        /// <summary>
        /// Selection history of NavigationData entries; it is separate from the configuration's own
        /// undo and redo reached through Config.Undo and Config.Redo.
        /// </summary>
        private MelviLix.Log.Undo.UndoBuffer mNavigation;

        /// <summary>
        /// Builds the context menu and image list; edit handlers, label editing and the menu itself
        /// stay off until EnableEditMode is called.
        /// </summary>
        public NodeTreeView()
        {
            InitializeComponent();
            this.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(DeviceTreeView_DoubleClick);
            mNavigation = new MelviLix.Log.Undo.UndoBuffer();
        }

        /// <summary>
        /// Raised on a node double click with the original sender and arguments; nothing happens
        /// when no handler is attached.
        /// </summary>
        public event EventHandler<TreeNodeMouseClickEventArgs> OnDeviceTreeviewDoubleClicked;

        void DeviceTreeView_DoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (OnDeviceTreeviewDoubleClicked != null)
            {
                OnDeviceTreeviewDoubleClicked(sender, e);
            }
        }

        /// <summary>
        /// Native call used by DragScroll to post scroll messages to the tree's own window handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, int
            wParam, int lParam);

        /// <summary>
        /// Scrolls one line while a drag is near the top or bottom edge. For example, with Height
        /// 300 and a client Y of 290, 290 + 20 &gt; 300, so the view scrolls down. The upper test
        /// compares against Top + 20, and Top is the control's offset inside its parent, not zero.
        /// </summary>
        private void DragScroll(object sender, DragEventArgs e)
        {
            const int WM_VSCROLL = 0x115;
            const int SB_LINEDOWN = 0x1;
            const int SB_LINEUP = 0x0;

            // Cursor.Position is in screen coordinates; converting makes Y relative to the tree's
            // client area.
            Point position = PointToClient(Cursor.Position);

            if (position.Y + 20 > Height)//cursor on or around the control
            {
                SendMessage(Handle, WM_VSCROLL, SB_LINEDOWN, 0);
            }
            else if (position.Y < Top + 20)
            {
                SendMessage(Handle, WM_VSCROLL, SB_LINEUP, 0);
            }
        }

        /// <summary>
        /// Only called once a Show or Update method has set DrawMode to OwnerDrawText. It paints
        /// the background and text inside e.Bounds, then fills the square of row height just left
        /// of the text with a colour swatch, media image or type icon, then overlays any badges. An
        /// exception ends drawing of that node and is swallowed by the catch.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            try
            {

                // Skips nodes that are not currently shown, for example children of a collapsed
                // parent.
                if (e.Node.IsVisible)
                {
                    // A node without its own font or fore colour falls back to the tree's font and
                    // colour.
                    Font nodeFont = e.Node.NodeFont ?? e.Node.TreeView.Font;

                    Color fore = e.Node.ForeColor;
                    if (fore == Color.Empty) fore = e.Node.TreeView.ForeColor;

                    TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;
                    string text = e.Node.Text;

                    //Nodes are selected, colour their bounds
                    if (e.Node == e.Node.TreeView.SelectedNode)
                    {
                        fore = SystemColors.HighlightText;
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                        TextRenderer.DrawText(e.Graphics, text, nodeFont, e.Bounds, fore, flags);
                    }
                    else //Node is not selected, keep as is
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                        TextRenderer.DrawText(e.Graphics, text, nodeFont, e.Bounds, fore, flags);
                    }
                    // Clears the icon square, which is Height wide and ends one pixel before the
                    // text. With Left 40 and Height 18 it starts at x = 21 and covers x 21 to 38;
                    // the swatch, image or icon is drawn into the same square.
                    e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);//white space

                    if (e.Node.Tag is MelviLix.Data.NodeHost)
                    {
                        MelviLix.Data.NodeHost dh = (MelviLix.Data.NodeHost)e.Node.Tag;
                        if (dh != null)
                        {
                            // Nodes of the system colour template type show their colour as a
                            // filled square instead of an icon; no square is painted when GetColor
                            // returns null.
                            if (dh.NodeObjectType == "DorroFen.Template.SystemColor, DorroFen")
                            {//paint color
                                MelviLix.Drawing.Color color = dh.GetColor();
                                if (color != null)
                                {
                                    System.Drawing.Color colorWindows = color.ToWindowsColor();
                                    e.Graphics.FillRectangle(new SolidBrush(colorWindows), e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                                }
                            }
                            else if (dh.MediaFile != null)
                            {
                                // Nodes with a media file show that file's image, fetched from
                                // Config at row height; all other nodes show their type icon.
                                Image imageTop = Config.GetImageFromArray(dh.MediaFile, dh.Name, e.Bounds.Height);
                                e.Graphics.DrawImage(imageTop, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                            }
                            else
                            {
                                Image imageGeneral = dh.GetIcon(e.Bounds.Height);
                                e.Graphics.DrawImage(imageGeneral, e.Bounds.Left - e.Bounds.Height - 1, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);
                            }

                            if (this.LicenseError || this.NewUpdates)
                            {
                                if (dh.NodeObjectType == "DorroFen.Building, DorroFen")
                                {
                                    this.DrawNotificationCircle(e);
                                }
                            }

                            // Red badge, drawn only in edit mode for nodes with errors. A
                            // collapsed node shows it for any error count; an expanded node shows
                            // it only when its own ReferencesInError is non-empty. With Left 40,
                            // Top 0 and Height 18, the circle is 12 by 12 at (19, 6), and the "!"
                            // rectangle is shifted 2 pixels right.
                            if (EnableEdit && dh.GetErrorNotificationCount() > 0)
                            {
                                if (!e.Node.IsExpanded || dh.ReferencesInError.Count > 0)
                                {
                                    Rectangle r = new Rectangle(e.Bounds.Left - e.Bounds.Height - 3, e.Bounds.Top + 6, e.Bounds.Height - 6, e.Bounds.Height - 6);
                                    e.Graphics.FillEllipse(new SolidBrush(Color.Red), r);
                                    TextFormatFlags flagText = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                                    StringFormat sf = new StringFormat();
                                    sf.Alignment = StringAlignment.Center;
                                    r.X = r.Left + 2;
                                    TextRenderer.DrawText(e.Graphics, "!", new Font("Arial", 8), r, Color.White, flagText);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Property is set to true when showing local devices tree.
        /// </summary>
        public bool Local { get; set; }

        /// <summary>
        /// Yellow version of the error badge, with a black "!", using the same geometry as the red
        /// one in OnDrawNode.
        /// </summary>
        private void DrawNotificationCircle(DrawTreeNodeEventArgs e)
        {
            Rectangle r = new Rectangle(e.Bounds.Left - e.Bounds.Height - 3, e.Bounds.Top + 6, e.Bounds.Height - 6, e.Bounds.Height - 6);
            e.Graphics.FillEllipse(new SolidBrush(Color.Yellow), r);
            TextFormatFlags flag = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            r.X = r.Left + 2;
            TextRenderer.DrawText(e.Graphics, "!", new Font("Arial", 8), r, Color.Black, flag);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NodeTreeView));
            toolStripRightClickTree = new System.Windows.Forms.ContextMenuStrip(components);
            toolStripMenuAdd = new ToolStripMenuItemSvg();
            toolStripMenuDelete = new ToolStripMenuItemSvg();
            toolStripMenuRename = new ToolStripMenuItemSvg();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuCopy = new ToolStripMenuItemSvg();
            toolStripMenuPaste = new ToolStripMenuItemSvg();
            toolStripMenuCut = new ToolStripMenuItemSvg();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuMoveUp = new ToolStripMenuItemSvg();
            toolStripMenuMoveDown = new ToolStripMenuItemSvg();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuItemUndo = new ToolStripMenuItemSvg();
            toolStripMenuItemRedo = new ToolStripMenuItemSvg();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuItemExport = new ToolStripMenuItemSvg();
            toolStripMenuItemImport = new ToolStripMenuItemSvg();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuItemEditValues = new ToolStripMenuItemSvg();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            toolStripMenuItemSvgHelp = new ToolStripMenuItemSvg();
            imageList1 = new System.Windows.Forms.ImageList(components);
            toolStripRightClickTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripRightClickTree
            // 
            toolStripRightClickTree.ImageScalingSize = new System.Drawing.Size(24, 24);
            toolStripRightClickTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuAdd, toolStripMenuDelete, toolStripMenuRename, toolStripSeparator1, toolStripMenuCopy, toolStripMenuPaste, toolStripMenuCut, toolStripSeparator6, toolStripMenuMoveUp, toolStripMenuMoveDown, toolStripSeparator4, toolStripMenuItemUndo, toolStripMenuItemRedo, toolStripSeparator2, toolStripMenuItemExport, toolStripMenuItemImport, toolStripSeparator3, toolStripMenuItemEditValues, toolStripSeparator5, toolStripMenuItemSvgHelp });
            toolStripRightClickTree.Name = "contextMenuStrip1";
            toolStripRightClickTree.Size = new System.Drawing.Size(212, 460);
            toolStripRightClickTree.Text = "Cut";
            // 
            // toolStripMenuAdd
            // 
            toolStripMenuAdd.ImageSvg = "Add";
            toolStripMenuAdd.Name = "toolStripMenuAdd";
            toolStripMenuAdd.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            toolStripMenuAdd.Size = new System.Drawing.Size(211, 30);
            toolStripMenuAdd.Text = "Add";
            toolStripMenuAdd.Click += new System.EventHandler(this.toolStripButtonAddDevice_Click);
            // 
            // toolStripMenuDelete
            // 
            toolStripMenuDelete.ImageSvg = "Delete";
            toolStripMenuDelete.Name = "toolStripMenuDelete";
            toolStripMenuDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            toolStripMenuDelete.Size = new System.Drawing.Size(211, 30);
            toolStripMenuDelete.Text = "Delete";
            toolStripMenuDelete.Click += new System.EventHandler(this.toolStripButtonDeleteDevice_Click);
            // 
            // toolStripMenuRename
            // 
            toolStripMenuRename.ImageSvg = "Edit";
            toolStripMenuRename.Name = "toolStripMenuRename";
            toolStripMenuRename.ShortcutKeys = System.Windows.Forms.Keys.F2;
            toolStripMenuRename.Size = new System.Drawing.Size(211, 30);
            toolStripMenuRename.Text = "Rename";
            toolStripMenuRename.Click += new System.EventHandler(this.toolStripButtonRenameDevice_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripMenuCopy
            // 
            toolStripMenuCopy.ImageSvg = "Copy";
            toolStripMenuCopy.Name = "toolStripMenuCopy";
            toolStripMenuCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            toolStripMenuCopy.Size = new System.Drawing.Size(211, 30);
            toolStripMenuCopy.Text = "Copy";
            toolStripMenuCopy.Click += new System.EventHandler(this.toolStripButtonCopyDevice_Click);
            // 
            // toolStripMenuPaste
            // 
            toolStripMenuPaste.ImageSvg = "Paste";
            toolStripMenuPaste.Name = "toolStripMenuPaste";
            toolStripMenuPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            toolStripMenuPaste.Size = new System.Drawing.Size(211, 30);
            toolStripMenuPaste.Text = "Paste";
            toolStripMenuPaste.Click += new System.EventHandler(this.toolStripButtonPasteDevice_Click);
            // 
            // toolStripMenuCut
            // 
            toolStripMenuCut.ImageSvg = "Cut";
            toolStripMenuCut.Name = "toolStripMenuCut";
            toolStripMenuCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            toolStripMenuCut.Size = new System.Drawing.Size(211, 30);
            toolStripMenuCut.Text = "Cut";
            toolStripMenuCut.Click += new System.EventHandler(this.toolStripButtonCutDevice_Click);
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripMenuMoveUp
            // 
            toolStripMenuMoveUp.ImageSvg = "Up";
            toolStripMenuMoveUp.Name = "toolStripMenuMoveUp";
            toolStripMenuMoveUp.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) | System.Windows.Forms.Keys.Space) | System.Windows.Forms.Keys.Control)));
            toolStripMenuMoveUp.Size = new System.Drawing.Size(211, 30);
            toolStripMenuMoveUp.Text = "Move Up";
            toolStripMenuMoveUp.Click += new System.EventHandler(this.toolStripMenuMoveUp_Click);
            // 
            // toolStripMenuMoveDown
            // 
            toolStripMenuMoveDown.ImageSvg = "Down";
            toolStripMenuMoveDown.Name = "toolStripMenuMoveDown";
            toolStripMenuMoveDown.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Back | System.Windows.Forms.Keys.Space) | System.Windows.Forms.Keys.Control)));
            toolStripMenuMoveDown.Size = new System.Drawing.Size(211, 30);
            toolStripMenuMoveDown.Text = "Move Down";
            toolStripMenuMoveDown.Click += new System.EventHandler(this.toolStripMenuMoveDown_Click);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripMenuItemUndo
            // 
            toolStripMenuItemUndo.ImageSvg = "Undo";
            toolStripMenuItemUndo.Name = "toolStripMenuItemUndo";
            toolStripMenuItemUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            toolStripMenuItemUndo.Size = new System.Drawing.Size(211, 30);
            toolStripMenuItemUndo.Text = "Undo";
            toolStripMenuItemUndo.Click += new System.EventHandler(this.toolStripButtonUndo_Click);
            // 
            // toolStripMenuItemRedo
            // 
            toolStripMenuItemRedo.ImageSvg = "Redo";
            toolStripMenuItemRedo.Name = "toolStripMenuItemRedo";
            toolStripMenuItemRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            toolStripMenuItemRedo.Size = new System.Drawing.Size(211, 30);
            toolStripMenuItemRedo.Text = "Redo";
            toolStripMenuItemRedo.Click += new System.EventHandler(this.toolStripButtonRedo_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripMenuItemExport
            // 
            toolStripMenuItemExport.ImageSvg = "Export";
            toolStripMenuItemExport.Name = "toolStripMenuItemExport";
            toolStripMenuItemExport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            toolStripMenuItemExport.Size = new System.Drawing.Size(211, 30);
            toolStripMenuItemExport.Text = "Export";
            toolStripMenuItemExport.Click += new System.EventHandler(this.toolStripMenuItemExport_Click);
            // 
            // toolStripMenuItemImport
            // 
            toolStripMenuItemImport.ImageSvg = "Import";
            toolStripMenuItemImport.Name = "toolStripMenuItemImport";
            toolStripMenuItemImport.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            toolStripMenuItemImport.Size = new System.Drawing.Size(211, 30);
            toolStripMenuItemImport.Text = "Import";
            toolStripMenuItemImport.Click += new System.EventHandler(this.toolStripMenuItemImport_Click);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripMenuItemEditValues
            // 
            toolStripMenuItemEditValues.ImageSvg = "More";
            toolStripMenuItemEditValues.Name = "toolStripMenuItemEditValues";
            toolStripMenuItemEditValues.ShortcutKeys = System.Windows.Forms.Keys.F3;
            toolStripMenuItemEditValues.Size = new System.Drawing.Size(211, 30);
            toolStripMenuItemEditValues.Text = "Values";
            toolStripMenuItemEditValues.Click += new System.EventHandler(this.toolStripButtonEditValues_Click);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new System.Drawing.Size(208, 6);
            // 
            // toolStripMenuItemSvgHelp
            // 
            toolStripMenuItemSvgHelp.ImageSvg = "Info";
            toolStripMenuItemSvgHelp.Name = "toolStripMenuItemSvgHelp";
            toolStripMenuItemSvgHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
            toolStripMenuItemSvgHelp.Size = new System.Drawing.Size(211, 30);
            toolStripMenuItemSvgHelp.Text = "Help";
            toolStripMenuItemSvgHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
            // 
            // imageList1
            // 
            imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "Blank.png");
            // 
            // DeviceTreeView
            // 
            this.AllowDrop = true;
            this.HideSelection = false;
            this.ImageIndex = 0;
            this.ImageList = imageList1;
            this.ItemHeight = 18;
            this.LineColor = Color.Black;
            this.SelectedImageIndex = 0;
            this.AfterSelect += new TreeViewEventHandler(this.OnAfterSelect);
            this.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.treeViewDevices_NodeMouseClick);
            toolStripRightClickTree.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Toggle edit mode of tree view.
        /// </summary>
        public void EnableEditMode()
        {
            // Must run before ShowConfiguration for label editing to be turned on, because
            // LabelEdit is copied from EnableEdit there; it also attaches the context menu and the
            // rename and drag handlers.
            this.EnableEdit = true;
            this.ContextMenuStrip = toolStripRightClickTree;
            this.AfterLabelEdit += new NodeLabelEditEventHandler(this.OnAfterLabelEdit);
            this.ItemDrag += new ItemDragEventHandler(this.OnItemDrag);
            this.DragDrop += new DragEventHandler(this.OnDragDrop);
            this.DragEnter += new DragEventHandler(this.OnDragEnter);
            this.DragOver += new DragEventHandler(this.OnDragOver);
        }

        /// <summary>
        /// Shows configuration in TreeView.
        /// </summary>
        /// <param name="config">Configuration for which tree should be created.</param>
        /// <param name="configuration">Configuration that should be shown in Treeview.</param>
        public void ShowConfiguration(MelviLix.Interfaces.IConfig config, MelviLix.Data.NodeHost configuration)
        {
            // Any exception ends the method silently. If configuration is null no root is added,
            // and Nodes[0] throws into the empty catch, so DrawMode is left as it was.
            try
            {
                this.mConfiguration = configuration;
                this.Config = config;
                // Label editing follows edit mode; OnAfterLabelEdit still checks EditEnabled for
                // each node.
                this.LabelEdit = this.EnableEdit;//editing labels only allowed with edit mode on

                // Clearing first means each call fully replaces the previous tree, starting from a
                // single root built from the configuration.
                this.Nodes.Clear();

                if (this.mConfiguration != null)
                {
                    ConstructTreeFromDeviceHolder(this.mConfiguration, null);
                }

                // The NodeSorter uses the name-space browser to order nodes; setting Sorted makes
                // the TreeView apply it to the whole tree.
                NodeSorter mySorter = new NodeSorter();
                mySorter.NameSpaceBrowser = config.NameSpaceBrowser;
                this.TreeViewNodeSorter = mySorter;
                this.Sorted = true;


                // Only the root is expanded, so the first level of children is visible.
                this.Nodes[0].Expand();

                this.DrawMode = TreeViewDrawMode.OwnerDrawText;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows configuration in TreeView.
        /// </summary>
        /// <param name="config">Configuration for which tree should be created.</param>
        public void ShowConfigurationClone(MelviLix.Interfaces.IConfig config)
        {
            // Copies the nodes of the tree returned by Config.GetConfigNodes instead of rebuilding
            // from the model. Sorted is turned off so the clones keep that tree's order. The cast
            // requires GetConfigNodes to return a NodeTreeView.
            this.mConfiguration = config.Configuration;
            this.Config = config;

            this.Sorted = false;

            this.Nodes.Clear();

            NodeTreeView clone = (NodeTreeView)config.GetConfigNodes();
            foreach (TreeNode node in clone.Nodes)
            {
                this.Nodes.Add((TreeNode)node.Clone());
            }
            this.DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        /// <summary>
        /// Shows configuration in TreeView and hides the unsupported nodes.
        /// </summary>
        /// <param name="config">Configuration inside which host is.</param>
        /// <param name="host">Node which should be shown in Treeview.</param>
        public void UpdateDevicesStyle(MelviLix.Interfaces.IConfig config, MelviLix.Data.NodeHost host, MelviLix.References.ObjectReference pRef, MelviLix.Helpers.ShowFilter showTaskInputProperties, List<string> compatibleTypes)
        {
            // Builds a cloned, pruned view for choosing a target. Nodes whose types offer nothing
            // matching showTaskInputProperties are removed unless they still lead to matching
            // nodes, and then the node named by pRef is selected.
            this.mConfiguration = config.Configuration;
            this.Config = config;
            this.mShowTaskInputProperties = showTaskInputProperties;

            this.Sorted = false;

            //Construct the tree
            this.Nodes.Clear();//reset node

            NodeTreeView node = (NodeTreeView)config.GetConfigNodes();
            foreach (TreeNode node1 in node.Nodes)
            {
                this.Nodes.Add((TreeNode)node1.Clone());
            }

            if (this.Nodes.Count > 0)
            {
                // Only the first root is pruned; on an empty clone the pruning and path search do
                // nothing.
                this.HideUnsupportedNodes(this.Nodes[0], compatibleTypes);
            }

            this.DrawMode = TreeViewDrawMode.OwnerDrawText;

            // Walks pRef's backslash-separated name below the first root, as done by FindNextNode.
            this.SelectPath(pRef);
        }

        /// <summary>
        /// Works post-order and from the last child to the first, so removing a child never shifts
        /// the indices still to be visited. A node is removed only when it is incompatible and has
        /// no children left. For example, with incompatible A holding compatible B, B stays and A
        /// stays as its path.
        /// </summary>
        private void HideUnsupportedNodes(TreeNode treeNode, List<string> compatibleTypes)
        {
            for (int k = treeNode.Nodes.Count - 1; k >= 0; k--)
            {
                TreeNode subNode = treeNode.Nodes[k];
                this.HideUnsupportedNodes(subNode, compatibleTypes);
            }
            if (!this.TreeNodeContainsCompatibleType((MelviLix.Data.NodeHost)treeNode.Tag, compatibleTypes))
            {
                if (treeNode.Nodes.Count == 0) { treeNode.Remove(); }
            }
        }

        /// <summary>
        /// Removes, with their whole subtrees, nodes whose FullPath ends in a Control, Button or
        /// Icon segment. FullPath joins node texts with the tree's PathSeparator. Children are
        /// visited last to first so removals do not disturb the loop.
        /// </summary>
        public void HideControlStyles(TreeNode treeNode)
        {
            for (int k = treeNode.Nodes.Count - 1; k >= 0; k--)
            {
                TreeNode subNode = treeNode.Nodes[k];
                this.HideControlStyles(subNode);
            }
            if (treeNode.FullPath.EndsWith("\\Control") || treeNode.FullPath.EndsWith("\\Button") || treeNode.FullPath.EndsWith("\\Icon"))
            {
                treeNode.Remove();
            }
        }

        /// <summary>
        /// Same pruning as HideUnsupportedNodes, but a node counts as supported only when its exact
        /// NodeObjectType is in compatibleTypes.
        /// </summary>
        public void HideUnsupportedTypes(TreeNode treeNode, List<string> compatibleTypes)
        {
            for (int k = treeNode.Nodes.Count - 1; k >= 0; k--)
            {
                TreeNode subNode = treeNode.Nodes[k];
                this.HideUnsupportedTypes(subNode, compatibleTypes);
            }
            if (!compatibleTypes.Contains(((MelviLix.Data.NodeHost)treeNode.Tag).NodeObjectType))
            {
                if (treeNode.Nodes.Count == 0) { treeNode.Remove(); }
            }
        }

        /// <summary>
        /// Does nothing when ObjectName is null or the tree is empty. Otherwise the
        /// backslash-separated segments are matched from the first root's children downwards, so
        /// the path does not name the root itself.
        /// </summary>
        public void SelectPath(MelviLix.References.ObjectReference path)
        {
            if (path.ObjectName != null && this.Nodes.Count > 0)
            {
                this.SelectedNode = FindNextNode(this.Nodes[0], path.ObjectName.Split('\\'), 0);
            }
        }
        
        /// <summary>
        /// Matches pathStrings[level] against the child texts, taking the first child with equal
        /// text. The last segment selects that child and returns it; any earlier segment recurses
        /// one level down. When a segment has no match, the deepest node reached so far is
        /// returned. For example, A\B\X with X missing returns B.
        /// </summary>
        private TreeNode FindNextNode(TreeNode dhMain, string[] pathStrings, int level)
        {
            foreach (TreeNode dh1 in dhMain.Nodes)
            {
                if (dh1.Text == pathStrings[level])
                {
                    if (level == pathStrings.Length - 1 && dh1.Text == pathStrings[level])
                    {
                        this.SelectedNode = dh1;
                        return dh1;
                    }
                    else
                    {
                        level++;
                        return this.FindNextNode(dh1, pathStrings, level);
                    }
                }
            }

            return dhMain;
        }

        /// <summary>
        /// Rebuilds baseNode's subtree from dh recursively, with no MaxDepth limit; a null baseNode
        /// becomes a new root appended to Nodes. Each child's text and tag are set here and then
        /// again by the recursive call.
        /// </summary>
        public void TreeNodeFromDeviceHolder(MelviLix.Data.NodeHost dh, TreeNode baseNode)
        {
            if (baseNode == null)//baseNode is null
            {

                baseNode = new TreeNode();
                this.Nodes.Add(baseNode);
            }

            baseNode.ImageIndex = 0;
            baseNode.Text = dh.Name;
            baseNode.Tag = dh;

            baseNode.Nodes.Clear();

            foreach (MelviLix.Data.NodeHost host in dh.Nodes)
            {
                TreeNode t = new TreeNode();
                t.ImageIndex = 0;
                t.Text = host.Name;
                t.Tag = host;
                baseNode.Nodes.Add(t);

                TreeNodeFromDeviceHolder(host, t);
            }
        }

        /// <summary>
        /// Looks up the node type's task functions and readable, writable and read-write property
        /// lists, then returns true when the list chosen by mShowTaskInputProperties is non-empty.
        /// FunctionsAndWritableProperties accepts either functions or writable properties. Any
        /// other filter value returns false.
        /// </summary>
        public bool TreeNodeContainsCompatibleType(MelviLix.Data.NodeHost cmoh, List<string> compatibleTypes)
        {
            MelviLix.NameSpace.NodeTypeInfo nodeType = this.Config.NameSpaceBrowser.GetNodeTypeInfo(cmoh.NodeObjectType);

            List<MelviLix.NameSpace.NodeFunctionInfo> taskFunctions = nodeType.GetTaskFunctions();
            List<MelviLix.NameSpace.NodeValueInfo> taskReadableProperties = nodeType.GetTaskReadableProperties(compatibleTypes);
            List<MelviLix.NameSpace.NodeValueInfo> taskWrittableProperties = nodeType.GetTaskWritableProperties(compatibleTypes);
            List<MelviLix.NameSpace.NodeValueInfo> taskReadableAndWritableProperties = nodeType.GetTaskReadableAndWritableProperties(compatibleTypes);

            if (this.mShowTaskInputProperties == MelviLix.Helpers.ShowFilter.Functions)
            {
                if (taskFunctions.Count > 0) { return true; }
            }
            else if (this.mShowTaskInputProperties == MelviLix.Helpers.ShowFilter.ReadableProperties)
            {
                if (taskReadableProperties.Count > 0) { return true; }
            }
            else if (this.mShowTaskInputProperties == MelviLix.Helpers.ShowFilter.WritableProperties)
            {
                if (taskWrittableProperties.Count > 0) { return true; }
            }
            else if (this.mShowTaskInputProperties == MelviLix.Helpers.ShowFilter.ReadableAndWritableProperties)
            {
                if (taskReadableAndWritableProperties.Count > 0) { return true; }
            }
            else if (this.mShowTaskInputProperties == MelviLix.Helpers.ShowFilter.FunctionsAndWritableProperties)
            {
                if (taskWrittableProperties.Count > 0) { return true; }
                if (taskFunctions.Count > 0) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Shows part of configuration in TreeView.
        /// </summary>
        /// <param name="config">Configuration for which tree should be created.</param>
        /// <param name="subHost">Sub node of configuration which should be shown in Treeview.</param>
        public void ShowConfigurationSubNodes(MelviLix.Interfaces.IConfig config, MelviLix.Data.NodeHost subHost)
        {
            // Like ShowConfiguration, but the root is subHost, and the sorter is installed before
            // the nodes are built. Without a try block, a null subHost leaves Nodes empty and the
            // Nodes[0] access throws.
            NodeSorter mySorter = new NodeSorter();
            mySorter.NameSpaceBrowser = config.NameSpaceBrowser;
            this.TreeViewNodeSorter = mySorter;
            this.Sorted = true;

            this.mConfiguration = subHost;
            this.Config = config;

            this.Nodes.Clear();

            if (this.mConfiguration != null)
            {
                ConstructTreeFromDeviceHolder(this.mConfiguration, null);
            }

            this.Nodes[0].Expand();
            this.DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        /// <summary>
        /// Construct new nodes from DeviceHolder
        /// </summary>
        public void ConstructTreeFromDeviceHolder(MelviLix.Data.NodeHost dh, TreeNode baseNode)
        {
            // Three cases: a null baseNode becomes a new root; a node with a parent is replaced by
            // a freshly built node; a root passed in is filled in place.
            if (baseNode == null)//baseNode is null
            {
                baseNode = new TreeNode();
                baseNode.ImageIndex = 0;

                ConstructTreeFromDeviceHolderLoop(dh, baseNode);

                // The new root is added after it is filled; an unattached node has Level 0, so the
                // MaxDepth count starts at this root either way.
                Nodes.Add(baseNode);

            }
            else if (baseNode != null && baseNode.Parent != null)
            {
                //keep track of parent node
                TreeNode parentTreeNode = baseNode.Parent;

                // The old TreeNode is detached and a fresh one is appended to the parent, so any
                // TreeNode references held elsewhere no longer belong to the tree.
                baseNode.Parent.Nodes.Remove(baseNode);
                baseNode = new TreeNode();
                baseNode.ImageIndex = 0;

                ConstructTreeFromDeviceHolderLoop(dh, baseNode);

                //Add clean node to parent node
                parentTreeNode.Nodes.Add(baseNode);

            }
            else //when rebuilding from a selected node and selecting second child node for second time, nothing updates
            {
                // Here baseNode is not cleared, so the new children are appended after any it
                // already has.
                ConstructTreeFromDeviceHolderLoop(dh, baseNode);
            }
        }

        /// <summary>
        /// Gives baseNode the host's name and tag, stops if MaxDepth has been reached, and
        /// otherwise adds one TreeNode per child host in dh.Nodes order, recursing into each.
        /// </summary>
        private void ConstructTreeFromDeviceHolderLoop(MelviLix.Data.NodeHost dh, TreeNode baseNode)
        {
            TreeNode currentNode = baseNode;
            currentNode.Text = dh.Name;
            currentNode.Tag = dh;

            if (MaxDepth > 0)
            {
                // Level is the number of TreeNode ancestors, so for an attached node passed in by
                // RefreshSubNodes it is the real depth in this tree.
                if (currentNode.Level == MaxDepth)
                {
                    return;
                }
            }

            foreach (MelviLix.Data.NodeHost subDeviceHolder in dh.Nodes)
            {
                TreeNode tempTreeNode = new TreeNode();
                tempTreeNode.ImageIndex = 0;
                tempTreeNode.Text = subDeviceHolder.Name;
                tempTreeNode.Tag = subDeviceHolder;

                baseNode.Nodes.Add(tempTreeNode);

                ConstructTreeFromDeviceHolderLoop(subDeviceHolder, tempTreeNode);
            }
        }

        /// <summary>
        /// Called after each model change to rebuild one branch. It finds the TreeNode by
        /// host.Path, clears its children and rebuilds them, and does nothing when the path is not
        /// in the tree. BeginUpdate and EndUpdate suppress repainting during the rebuild.
        /// </summary>
        public void RefreshSubNodes(MelviLix.Data.NodeHost host)
        {
            this.BeginUpdate();
            TreeNode node = GetNodeWithPath(host.Path);
            if (node != null)
            {
                node.Nodes.Clear();
                ConstructTreeFromDeviceHolderLoop(host, node);
            }
            this.EndUpdate();
        }

        /// <summary>
        /// Go back to previous selected node which have been selected.
        /// </summary>
        public void GoBack()
        {
            // Undo hands back the last recorded NavigationData, and its PreviousPath is selected;
            // mNavigating keeps that selection out of the history.
            if (this.mNavigation.CanUndo)
            {
                NavigationData navData = (NavigationData)this.mNavigation.Undo();
                if (navData != null)
                {
                    this.mNavigating = true;
                    this.SelectPath(navData.PreviousPath);
                }
            }
        }

        /// <summary>
        /// Go forward to next node if a previous selected node was used to navigate backwards.
        /// </summary>
        public void GoFwd()
        {
            // Redo hands back the next NavigationData, and its CurrentPath is selected, again with
            // mNavigating set.
            if (this.mNavigation.CanRedo)
            {
                NavigationData navData = (NavigationData)this.mNavigation.Redo();
                if (navData != null)
                {
                    this.mNavigating = true;
                    this.SelectPath(navData.CurrentPath);
                }
            }
        }

        /// <summary>
        /// Refreshes the navigation buffer.
        /// </summary>
        public MelviLix.Log.Undo.UndoBuffer RefreshNavigation(MelviLix.Data.NodeHost currentNode)
        {
            // Unless a GoBack or GoFwd jump is in progress, records a NavigationData built from
            // currentNode's path and the selected node's path; a selected node is required when
            // recording. The buffer is returned so callers can query CanUndo and CanRedo.
            if (!this.mNavigating)
            {
                if (currentNode != null)
                {
                    NavigationData navData = new NavigationData(currentNode.Path, ((MelviLix.Data.NodeHost)this.SelectedNode.Tag).Path);
                    this.mNavigation.Do(navData);
                }
            }
            // Cleared on every call, so only the one selection caused by a jump is skipped.
            this.mNavigating = false;
            return this.mNavigation;
        }

        /// <summary>
        /// CancelEdit starts as true, so every early return makes the TreeView keep the old text;
        /// it becomes false only after host.Rename succeeds. The checks run in this order: null
        /// label (edit cancelled), empty or illegal name, EditEnabled, duplicate sibling name, file
        /// extension, then Rename.
        /// </summary>
        private void OnAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            e.CancelEdit = true;

            if (e.Label == null)
            {
                return; //edit has been cancelled
            }

            string newName = e.Label;
            if (newName == String.Empty || MelviLix.Helpers.ConfigurationValidators.CheckIfObjectContainsIllegalChars(newName))
            {
                this.ShowError("Name cannot be empty and cannot contain character '\\' or '~'.");
                return;
            }

            if (!EditEnabled)
            {
                this.ShowError("This object can not be renamed!");
                return;
            }

            MelviLix.Data.NodeHost host = ((MelviLix.Data.NodeHost)this.SelectedNode.Tag);
            // When the parent's tag is null no check runs, nothing is renamed and the edit stays
            // cancelled.
            MelviLix.Data.NodeHost parent = ((MelviLix.Data.NodeHost)this.SelectedNode.Parent.Tag);

            if (parent != null)
            {
                if (MelviLix.Helpers.ConfigurationValidators.CheckIfObjectAlreadyExists(parent, newName))
                {
                    ShowError("Node with same name already exists.");
                    return;
                }

                // Image and sound file nodes must keep the same extension. The comparison is
                // ordinal, so "a.png" renamed to "b.PNG" is rejected.
                if (host.NodeObjectType.Contains("ImageFile") || host.NodeObjectType.Contains("SoundFile"))
                {
                    if (System.IO.Path.GetExtension(host.Name) != System.IO.Path.GetExtension(newName))
                    {
                        ShowError("File extensions can not be changed.");
                        return;
                    }
                }

                if (host.Rename(newName))
                {
                    // The text is set explicitly, and CancelEdit false lets the TreeView commit
                    // the typed label as well.
                    this.SelectedNode.Text = e.Label;

                    e.CancelEdit = false;
                }
                else
                {
                    e.CancelEdit = true; //keep old label because there was a validate error
                }


            }

        }

        /// <summary>
        /// The loop returns during its first pass, so only the first root and its descendants are
        /// searched. The root is matched by its own tag path and descendants through
        /// SearchNodeWithObjectPath; an empty tree gives null.
        /// </summary>
        public TreeNode GetNodeWithPath(string path)
        {
            foreach (TreeNode node in this.Nodes)
            {
                if (((MelviLix.Data.NodeHost)node.Tag).Path == path)
                {
                    return node;
                }
                return this.SearchNodeWithObjectPath(node, path);
            }

            return null;
        }

        /// <summary>
        /// Searches below the first root, without comparing the root itself. If the found node is
        /// already selected, the selection is cleared first so AfterSelect fires again and the menu
        /// states refresh. If nothing is found, the root is selected instead.
        /// </summary>
        public void SelectPath(string path)
        {
            if (this.Nodes.Count == 0)
            {
                return;
            }

            TreeNode tn = SearchNodeWithObjectPath(this.Nodes[0], path);
            if (tn != null)
            {
                if (this.SelectedNode == tn)//already selected, select other node in order to trigger a selected node change event
                {
                    this.SelectedNode = null;
                }
                this.SelectedNode = tn;
                return;
            }
            else
            {
                //node could not be found
                if (Nodes.Count > 0)
                    this.SelectedNode = Nodes[0];
            }
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant whose NodeHost.Path
        /// equals path, or null; every Tag it meets must be a NodeHost.
        /// </summary>
        private TreeNode SearchNodeWithObjectPath(TreeNode node, string path)
        {
            foreach (TreeNode t in node.Nodes)
            {
                if (((MelviLix.Data.NodeHost)t.Tag).Path == path)
                {
                    return t;
                }
                else
                {
                    TreeNode childResult = SearchNodeWithObjectPath(t, path);
                    if (childResult != null)
                    {
                        return childResult;
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Opens a modal AddNodeForm with the development flag, this tree and the selected host; a
        /// selected node is required, which the menu handler checks.
        /// </summary>
        public void AddNode()
        {
            MelviLix.Data.NodeHost mHost = ((MelviLix.Data.NodeHost)this.SelectedNode.Tag);

            bool isDevelopment = MelviLix.Helpers.Development.InDevelopment;
            AddNodeForm addNodeForm = new AddNodeForm(isDevelopment, this, mHost);
            addNodeForm.ShowDialog(this);
        }

        /// <summary>
        /// Adds the child to the model first; a null result returns false and leaves the tree
        /// untouched. Otherwise a non-empty image argument is opened as a file path and stored as
        /// the media file, the parent's branch is rebuilt and the new node is selected.
        /// </summary>
        public bool AddSubnode(MelviLix.Data.NodeHost mHost, string name, string type, string image)
        {
            MelviLix.Data.NodeHost host = mHost.AddSubnode(name, type);

            if (host != null)
            {
                if (!String.IsNullOrEmpty(image))
                {
                    using (System.IO.Stream stream = System.IO.File.OpenRead(image))
                    {
                        host.SetMediaFile(stream);
                    }
                }
                RefreshSubNodes(host.Parent);
                SelectPath(host.Path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Renames newHost to deviceName before inserting it under mHost at index i; ImportNodeAdd
        /// passes -1 to append. It returns false without refreshing when the model rejects the
        /// copy.
        /// </summary>
        public bool AddSubnodeCopy(MelviLix.Data.NodeHost mHost, MelviLix.Data.NodeHost newHost, string deviceName, int i)
        {
            newHost.Name = deviceName;
            MelviLix.Data.NodeHost host = mHost.AddSubnodeCopy(newHost, i);

            if (host != null)
            {
                RefreshSubNodes(host.Parent);
                SelectPath(host.Path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Places a copy of the selected node on the clipboard under the "CMTreeNode" format,
        /// without automatic conversion. The copy comes from Config.GetNodeCopy, is initialised
        /// against the original parent and has its media downloaded before it is stored. Errors are
        /// shown to the user.
        /// </summary>
        public void CopyNode()
        {
            try
            {
                if (this.SelectedNode == null || !(SelectedNode.Tag is MelviLix.Data.NodeHost))
                {
                    return;
                }

                MelviLix.Data.NodeHost node = ((MelviLix.Data.NodeHost)this.SelectedNode.Tag);

                DataObject o = new DataObject();

                MelviLix.Data.NodeHost host1 = this.Config.GetNodeCopy(node.Path);
                host1.InitConfig(node.Parent);
                host1.DownloadMediaFile(host1.Path);

                o.SetData("CMTreeNode", false, host1);//store the node copy in the clipboard object

                Clipboard.SetDataObject(o);
            }
            catch (Exception eCopy)
            {
                ShowError("Error copying data from clipboard. Error message:" + Environment.NewLine + eCopy.Message);
            }
        }

        /// <summary>
        /// Reads a "CMTreeNode" object back from the clipboard, initialises it with this Config and
        /// imports it under the selected node; other clipboard contents are ignored.
        /// </summary>
        public void PasteNode()
        {
            try
            {
                if (this.SelectedNode == null || !(SelectedNode.Tag is MelviLix.Data.NodeHost))
                {
                    return;
                }

                MelviLix.Data.NodeHost target = (MelviLix.Data.NodeHost)this.SelectedNode.Tag;

                IDataObject o;
                o = Clipboard.GetDataObject();

                if (o != null && (o.GetDataPresent("CMTreeNode")))
                {
                    MelviLix.Data.NodeHost source = (MelviLix.Data.NodeHost)o.GetData("CMTreeNode");//re-create the object from clipboard
                    source.Init(this.Config);
                    ImportNodeAdd(source, target);
                }
            }
            catch (Exception ePaste)
            {
                ShowError("Error pasting data from clipboard." + Environment.NewLine + ePaste.Message);
            }
        }

        /// <summary>
        /// Rejects sources the name-space browser says cannot live under target. The source is then
        /// renamed with GetUniqueName so it does not collide with target's children, appended, and
        /// selected after its new parent's branch is rebuilt.
        /// </summary>
        public void ImportNodeAdd(MelviLix.Data.NodeHost source, MelviLix.Data.NodeHost target)
        {
            //validate that origin can be placed at destination
            if (!Config.NameSpaceBrowser.CheckObjectCompatibility(source, target))
            {
                ShowError("Node '" + source.Path + "' cannot be added below '" + target.Path + "'.");
                return;
            }

            string uniqueName = MelviLix.Helpers.ConfigurationValidators.GetUniqueName(target, source.Name);
            source.Name = uniqueName;

            MelviLix.Data.NodeHost host = target.AddSubnodeCopy(source, -1);//append to the end

            if (host != null)
            {
                RefreshSubNodes(host.Parent);
                SelectPath(host.Path);
            }
        }

        /// <summary>
        /// Returns without action when deletion is disabled, nothing is selected, the selection is
        /// a root, or a tag is not a NodeHost. The variable named parent holds the selected node's
        /// own host and is passed on as holder.
        /// </summary>
        public void DeleteNode()
        {
            //check if private object
            if (!DeleteEnabled)
            {
                return;
            }

            if (this.SelectedNode == null || SelectedNode.Parent == null)//can't remove the root object
            {
                return;
            }
            if (!(SelectedNode.Tag is MelviLix.Data.NodeHost))
            {
                return;
            }

            if (this.SelectedNode.Parent.Tag is MelviLix.Data.NodeHost)
            {
                MelviLix.Data.NodeHost parent = (MelviLix.Data.NodeHost)SelectedNode.Tag;
                MelviLix.Data.NodeHost host = parent;


                // A user node may only be deleted while another enabled administrator exists among
                // the configuration's users.
                if (host.NodeObjectType == "DorroFen.User, DorroFen" && !AdministratorExistsEnabledValidator(this.mConfiguration.UsersHost, host))
                {
                    ShowError("The only user with Administrator privileges can not be deleted.");
                    return;
                }

                // If other objects refer to this node, they are listed in a warning dialog, and
                // deletion happens only when the user answers Yes.
                List<MelviLix.References.ReferenceInfoUsagesWrapper> usageRefs = host.FindExternalUsages(host.Path);
                if (usageRefs.Count > 0)
                {
                    string objectsAffected = string.Empty;
                    foreach (MelviLix.References.ReferenceInfoUsagesWrapper riu in usageRefs)
                    {
                        objectsAffected += riu + Environment.NewLine;
                    }
                    AdvancedMessageBox amb = new AdvancedMessageBox(CMMsgBoxStyle.Warning, "Are you sure you want to delete this object? This object is linked with other objects. If you delete it the following objects will be affected:", "", objectsAffected, MessageBoxIcon.Warning);
                    DialogResult res = amb.ShowDialog(this);

                    if (res == DialogResult.Yes)
                    {
                        DeleteNode(SelectedNode, parent);
                    }
                    return;
                }
                else
                {
                    DeleteNode(SelectedNode, parent);
                }
            }
        }

        /// <summary>
        /// Chooses the next selection before removing the node: the next sibling, else the previous
        /// one, else holder.Parent's path. For example, deleting C from A, B, C selects B. If
        /// Remove fails, the tree and selection stay unchanged.
        /// </summary>
        public void DeleteNode(TreeNode selectedNode, MelviLix.Data.NodeHost holder)
        {
            string newNode = "";

            TreeNode currentNode = selectedNode;
            int countChildNodes = currentNode.Parent.Nodes.Count;
            int currentNodeIndex = currentNode.Parent.Nodes.IndexOf(currentNode);
            if (currentNodeIndex < countChildNodes - 1)
            {
                newNode = ((MelviLix.Data.NodeHost)currentNode.Parent.Nodes[currentNodeIndex + 1].Tag).Path;
            }
            else if (currentNodeIndex > 0)
            {
                newNode = ((MelviLix.Data.NodeHost)currentNode.Parent.Nodes[currentNodeIndex - 1].Tag).Path;
            }
            else
            {
                newNode = holder.Parent.Path;
            }

            if (holder.Remove())
            {
                RefreshSubNodes(holder.Parent);
                SelectPath(newNode);
            }
        }

        public void RenameNode()
        {
            // Label editing starts only for nodes whose rename flag OnAfterSelect allowed;
            // OnAfterLabelEdit validates the result.
            if (EditEnabled)
            {
                this.SelectedNode.BeginEdit();
            }
        }

        /// <summary>Move Node up 1 index</summary>
        public void MoveNodeUp()
        {
            // Moves the host one place earlier among its model siblings, then rebuilds the parent
            // branch and reselects; index 0 does nothing.
            if (!(SelectedNode.Tag is MelviLix.Data.NodeHost)) { return; }

            MelviLix.Data.NodeHost host = (MelviLix.Data.NodeHost)this.SelectedNode.Tag;
            int index = host.Parent.Nodes.IndexOf(host);

            if (index > 0)
            {
                if (host.Move(host.Parent.Path, index - 1))
                {
                    RefreshSubNodes(host.Parent);
                    SelectPath(host.Path);
                }
            }
        }

        /// <summary>Move Node down 1 index</summary>
        public void MoveNodeDown()
        {
            // The bound stops the last child. With three children, index 2 fails 2 < 2 and nothing
            // moves.
            if (!(SelectedNode.Tag is MelviLix.Data.NodeHost)) { return; }

            MelviLix.Data.NodeHost host = (MelviLix.Data.NodeHost)this.SelectedNode.Tag;
            int index = host.Parent.Nodes.IndexOf(host);

            if (index < host.Parent.Nodes.Count - 1)
            {
                if (host.Move(host.Parent.Path, index + 1))
                {
                    RefreshSubNodes(host.Parent);
                    SelectPath(host.Path);
                }
            }
        }

        /// <summary>
        /// Returns null rather than throwing when nothing is selected or the tag is not a NodeHost.
        /// </summary>
        public MelviLix.Data.NodeHost GetSelectedObject()
        {
            if (this.SelectedNode == null || !(this.SelectedNode.Tag is MelviLix.Data.NodeHost))
            {
                return null;
            }

            return ((MelviLix.Data.NodeHost)SelectedNode.Tag);
        }

        #region validate methods

        /// <summary>
        /// Validate if there is another enabled Administrator.
        /// </summary>
        /// <param name="users">All users.</param>
        /// <returns>True if there is another enabled administrator.</returns>
        private static bool AdministratorExistsEnabledValidator(MelviLix.Data.NodeHost users, MelviLix.Data.NodeHost component)
        {
            // Skips remote-support users and the user being deleted, and returns true on the first
            // other user whose Privileges setting is Administrator and whose Enabled setting is
            // true.
            foreach (MelviLix.Data.NodeHost comp in users.Nodes)
            {
                if (comp.NodeObjectType != "DorroFen.UserRemoteSupport, DorroFen")
                {
                    //if not the current node
                    if (comp != component)
                    {
                        if (((MelviLix.Data.UserType)comp.GetSetting("Privileges")) == MelviLix.Data.UserType.Administrator)
                        {
                            if (((bool)comp.GetSetting("Enabled")) == true)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }


        #endregion

        /// <summary>
        /// Right-clicking selects the node so the context menu acts on it, and the resulting
        /// AfterSelect refreshes the menu states first.
        /// </summary>
        private void treeViewDevices_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// While a label is being edited, returning false skips the command-key processing, so menu
        /// shortcuts such as Delete, Ctrl+C or F2 do not fire and the keys reach the edit box.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.SelectedNode != null)
            {
                if (this.SelectedNode.IsEditing)
                {
                    return false;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Expects a selected node whose tag is a NodeHost. Clipboard read failures are swallowed
        /// and PasteEnabled keeps its old value. System nodes can never be renamed, deleted or
        /// moved, whatever their type flags say.
        /// </summary>
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Set enable setting of options depending on the NORSAVAN item.
            this.AddEnabled = this.Config.NameSpaceBrowser.CheckIfObjectCanBeAddedToTree((MelviLix.Data.NodeHost)this.SelectedNode.Tag);

            try
            {
                IDataObject o;
                o = Clipboard.GetDataObject();

                if (o != null && (o.GetDataPresent("CMTreeNode")))
                {
                    MelviLix.Data.NodeHost source = (MelviLix.Data.NodeHost)o.GetData("CMTreeNode");
                    this.PasteEnabled = this.Config.NameSpaceBrowser.CheckObjectCompatibility(source, (MelviLix.Data.NodeHost)this.SelectedNode.Tag);
                }

            }
            catch (Exception eCopy)
            {
            }

            //check if private object
            bool isPrivateObject = !this.IsSystemNode((MelviLix.Data.NodeHost)this.SelectedNode.Tag);

            // Both flags need the type to allow the action and the node not to be a system node;
            // for example, PreventRename false on a non-system node gives EditEnabled true.
            this.EditEnabled = !((MelviLix.Data.NodeHost)this.SelectedNode.Tag).NodeTypeInfo.PreventRename & isPrivateObject;
            this.DeleteEnabled = !((MelviLix.Data.NodeHost)this.SelectedNode.Tag).NodeTypeInfo.PreventDelete & isPrivateObject;
            if (((MelviLix.Data.NodeHost)this.SelectedNode.Tag).Parent != null)
            {
                // Moving depends on whether the parent's type is Movable, since moving reorders
                // the parent's children.
                this.MoveEnabled = ((MelviLix.Data.NodeHost)this.SelectedNode.Tag).Parent.NodeTypeInfo.Movable & isPrivateObject;
            }

            this.toolStripMenuAdd.Enabled = this.AddEnabled;
            this.toolStripMenuPaste.Enabled = this.PasteEnabled;
            this.toolStripMenuDelete.Enabled = this.DeleteEnabled;
            // Copy and Cut follow the delete flag, and Cut also deletes the node.
            this.toolStripMenuCopy.Enabled = this.DeleteEnabled;
            this.toolStripMenuCut.Enabled = this.DeleteEnabled;
            this.toolStripMenuRename.Enabled = this.EditEnabled;
            this.toolStripMenuMoveUp.Enabled = this.MoveEnabled;
            this.toolStripMenuMoveDown.Enabled = this.MoveEnabled;
            // Values is always available for any selected node.
            this.toolStripMenuItemEditValues.Enabled = true;

        }

        /// <summary>
        /// Rename, move and delete not allowed for system objects.
        /// </summary>
        /// <param name="nodeHost"></param>
        /// <returns></returns>
        private bool IsSystemNode(MelviLix.Data.NodeHost nodeHost)
        {
            // A node is a system node if its type says so, or if it sits at one of three fixed
            // configuration paths.
            if (nodeHost.NodeTypeInfo.SystemNode) { return true; }
            return
                nodeHost.Path == "General\\Files\\Images" ||
                nodeHost.Path == "General\\Files\\Sounds" ||
                nodeHost.Path == "Areas";
        }

        private void toolStripButtonAddDevice_Click(object sender, EventArgs e)
        {
            // Adding needs a selected NodeHost, because AddNode reads it without checking.
            if (SelectedNode == null || !(SelectedNode.Tag is MelviLix.Data.NodeHost))
            {
                return;
            }

            this.AddNode();
        }

        private void toolStripButtonCopyDevice_Click(object sender, EventArgs e)
        {
            this.CopyNode();
        }

        private void toolStripButtonRenameDevice_Click(object sender, EventArgs e)
        {
            this.RenameNode();
        }

        private void toolStripButtonPasteDevice_Click(object sender, EventArgs e)
        {
            this.PasteNode();
        }

        private void toolStripButtonDeleteDevice_Click(object sender, EventArgs e)
        {
            this.DeleteNode();
        }

        private void toolStripButtonCutDevice_Click(object sender, EventArgs e)
        {
            // Cut is copy followed by delete. If the delete is blocked or declined, the node stays
            // in place while its copy remains on the clipboard.
            this.CopyNode();
            this.DeleteNode();
        }

        private void toolStripMenuMoveUp_Click(object sender, EventArgs e)
        {
            this.MoveNodeUp();
        }

        private void toolStripMenuMoveDown_Click(object sender, EventArgs e)
        {
            this.MoveNodeDown();
        }

        private void toolStripButtonEditValues_Click(object sender, EventArgs e)
        {
            // Opens the value settings of the selected node's host through Config.
            this.Config.ShowValueSettings((MelviLix.Data.NodeHost)this.SelectedNode.Tag);
        }

        private void toolStripMenuItemImport_Click(object sender, EventArgs e)
        {
            this.Config.ImportNode();
        }

        private void toolStripMenuItemExport_Click(object sender, EventArgs e)
        {
            this.Config.ExportNode();
        }
        /// <summary>
        /// Undo and redo here act on the configuration through Config, not on the selection history
        /// in mNavigation.
        /// </summary>
        private void toolStripButtonUndo_Click(object sender, EventArgs e)
        {
            this.Config.Undo();
        }

        private void toolStripButtonRedo_Click(object sender, EventArgs e)
        {
            this.Config.Redo();
        }

        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            // Help is looked up by the selected node's full type name.
            string fullName = ((MelviLix.Data.NodeHost)this.SelectedNode.Tag).NodeObjectType;
            this.Config.ShowHelp(fullName);
        }

        /// <summary>
        /// DragEnter sets Move, but each DragOver then sets Copy; OnDragDrop does not read the
        /// effect.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        // Initialize drag & drop operation
        private void OnItemDrag(System.Object sender, ItemDragEventArgs e)
        {
            // Set the drag node and initiate the DragDrop
            DoDragDrop(e.Item, DragDropEffects.All);
        }

        /// <summary>
        /// Only TreeNode drags are handled. The screen drop point is converted to client
        /// coordinates and the node under it is found, so a drop on empty space does nothing.
        /// System nodes and drops onto the node itself are ignored, and compatibility and duplicate
        /// names are checked before the host is appended under the target.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
            {
                // Retrieve the client coordinates of the drop location.
                Point targetPoint = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));

                // Retrieve the node at the drop location.
                TreeNode targetNode = ((TreeView)sender).GetNodeAt(targetPoint);
                if (targetNode == null)
                {
                    return;
                }

                // Retrieve the node that was dragged.
                TreeNode draggedNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

                MelviLix.Data.NodeHost target = (MelviLix.Data.NodeHost)targetNode.Tag;
                MelviLix.Data.NodeHost source = (MelviLix.Data.NodeHost)draggedNode.Tag;

                //check if private object
                bool systemObject = this.IsSystemNode(source);

                if (!systemObject && target != source)
                {
                    if (!Config.NameSpaceBrowser.CheckObjectCompatibility(source, target))
                    {
                        this.ShowError("Node '" + source.Path + "' cannot be added below '" + target.Path + "'.");
                        return;
                    }

                    if (MelviLix.Helpers.ConfigurationValidators.CheckIfObjectAlreadyExists(target, source.Name))
                    {
                        ShowError("Node with same name already exists.");
                        return;
                    }

                    // The old parent is captured before Move, because source.Parent points to the
                    // new parent afterwards.
                    MelviLix.Data.NodeHost sourceParent = source.Parent;
                    if (source.Move(target.Path, -1))//append to the end
                    {
                        this.RefreshSubNodes(sourceParent);
                        // Both the old and the new parent branches are rebuilt, then the moved
                        // node is selected at its new path.
                        this.RefreshSubNodes(source.Parent);
                        SelectPath(source.Path);
                    }
                }
            }
        }

        // Set the target drop effect and scroll while dragging.
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Called repeatedly during a drag, so the edge scrolling in DragScroll keeps running
            // while the cursor stays near an edge.
            e.Effect = DragDropEffects.Copy;

            this.DragScroll(sender, e);
        }

        /// <summary>
        /// Shows a modal warning owned by this tree, with an empty caption and an OK button.
        /// </summary>
        private void ShowError(string message)
        {
            MessageBox.Show(this, message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
