// Plain stand-in for the configurator program (NORSAVANConfig), which is not in the repository.
// It does the configurator's part for the FenbeTor controls and DorroFen's configuration screens
// and no more: the main form is IConfigMain and IConfig over a Building held in this process.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using FenbeTor;
using FenbeTor.Forms;
using FenbeTor.Helpers;
using FenbeTor.Interfaces;
using FenbeTor.Log;
using FenbeTor.SettingsAdapters;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Undo;
using MelviLix.NameSpace;
using MelviLix.References;
using MelviLix.Services;
using MelviLix.Services.Params;
using Newtonsoft.Json.Linq;

namespace NORSAVANConfig
{
    /// <summary>
    /// Main form: the configuration tree and the node type browser on the left; the settings grid,
    /// the node's configuration panel and the five log panels on the right. The tree shown is the
    /// configurator's copy of the Building (Config set); every edit goes to the Building in
    /// Server first and is then made on the copy, as the configurator does over the web service.
    /// The server's part for the edits is done here too: each is recorded for Undo/Redo and written
    /// to the Admin log, and the Building is saved to its file when the window closes.
    /// Arguments: [-profile:BASE64 JSON profile] [-data:FOLDER] [BUILDING FILE].
    /// </summary>
    public class ConfigForm : Form, IConfigMain, IConfig
    {
        #region Fields

        public LocalServer Server;
        public NodeTreeView Tree;
        public NamespaceTreeView TypeTree;
        public PropertyGrid Grid;
        public TabControl Pages;
        public TabPage PanelPage;
        public BaseLogPanel[] LogPanels;
        public ToolStripLabel ProfileLabel;

        private ToolStrip mToolStrip;
        private ToolStripButtonSvg mButtonBack;
        private ToolStripButtonSvg mButtonForward;
        private StatusStrip mStatusStrip;
        private ToolStripStatusLabel mStatusLabel;
        private SplitContainer mSplit;
        private TabControl mLeftPages;
        private IConfigPanel mPanel;
        private NodeHost mPrevious;
        private UndoRedo mUndoRedo;
        private string mUser;

        #endregion

        public ConfigForm(string[] args)
        {
            string dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigData");
            string buildingFile = null;
            JObject profile = null;
            foreach (string arg in args)
            {
                if (arg.StartsWith("-profile:"))
                    profile = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(arg.Substring(9))));
                else if (arg.StartsWith("-data:"))
                    dataPath = Path.GetFullPath(arg.Substring(6));
                else
                    buildingFile = arg;
            }

            Server = new LocalServer(dataPath, buildingFile ?? Path.Combine(dataPath, "Building.norsavan"));
            mUndoRedo = new UndoRedo(Server.Configuration);
            mUser = (string)profile?["UserName"] ?? Environment.UserName;
            WebService = (IWebService)new LocalWebService(this).GetTransparentProxy();
            Configuration = (NodeHost)Server.Configuration.Clone();
            Configuration.Init(this);

            InitializeComponent();
            ProfileLabel.Text = profile == null ? "No profile" : "Profile: " + profile["Name"] + " (" + profile["UserName"] + " at " + profile["ServerUrl"] + ")";
            Text = "NORSAVANConfig stand-in" + (profile == null ? "" : " - " + profile["Name"]);

            Tree.EnableEdit = true;
            Tree.EnableEditMode();
            Tree.ShowConfiguration(this, Configuration);
            TypeTree.ShowConfiguration(this, false);
            Tree.SelectPath("Building");
        }

        #region Events

        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            NodeHost host = Tree.GetSelectedObject();
            if (host == null) return;
            // The same path selected again after an undo or redo is no navigation step.
            if (mPrevious?.Path != host.Path)
                Tree.RefreshNavigation(mPrevious);
            mPrevious = host;

            SettingsInfoGridAdapter adapter = new SettingsInfoGridAdapter(host, host.Settings, null);
            adapter.Refresh += () => Grid.Refresh();
            Grid.SelectedObject = adapter;

            // The node's own configuration panel, when its type names one that exists here.
            if (mPanel != null)
            {
                mPanel.SaveChanges();
                ((Control)mPanel).Dispose();
            }
            Type panelType = host.NodeTypeInfo.ConfigPanel == null ? null : Type.GetType(host.NodeTypeInfo.ConfigPanel);
            mPanel = panelType != null && typeof(IConfigPanel).IsAssignableFrom(panelType) ? (IConfigPanel)Activator.CreateInstance(panelType) : null;
            if (mPanel != null)
            {
                ((Control)mPanel).Dock = DockStyle.Fill;
                PanelPage.Controls.Add((Control)mPanel);
                mPanel.LoadPanel(host);
            }
        }

        /// <summary>
        /// A double-click on a type in the browser adds a node of that type under the selected
        /// node: the tree's Add dialog with that type chosen, refused where Add does not offer it.
        /// </summary>
        private void TypeTree_DoubleClicked(object sender, TreeNodeMouseClickEventArgs e)
        {
            NodeHost parent = Tree.GetSelectedObject();
            NodeTypeInfo type = e.Node.Tag as NodeTypeInfo;
            if (parent == null || type == null) return;
            using (AddNodeForm form = new AddNodeForm(Development.InDevelopment, Tree, parent))
            {
                ListBox types = form.Controls.OfType<ListBox>().Single();
                int index = types.Items.Cast<NodeTypeInfo>().ToList().FindIndex(t => t.Type == type.Type);
                if (index < 0)
                {
                    ErrorMessage("Node type '" + type.DisplayName + "' cannot be added below '" + parent.Path + "'.");
                    return;
                }
                types.SelectedIndex = index;
                form.ShowDialog(this);
            }
        }

        private void Pages_SelectedIndexChanged(object sender, EventArgs e)
        {
            BaseLogPanel panel = Pages.SelectedTab.Controls.OfType<BaseLogPanel>().FirstOrDefault();
            if (panel != null)
                panel.LoadPanel(Configuration);
        }

        #endregion

        #region Building

        /// <summary>
        /// The Building's node that a node of the copy stands for.
        /// </summary>
        public NodeHost ServerNode(string path)
        {
            return Server.Configuration.GetNode(path);
        }

        /// <summary>
        /// Puts a copy of a new Building node into the copy, at the same place.
        /// </summary>
        private static NodeHost Mirror(NodeHost parent, NodeHost node)
        {
            if (node == null) return null;
            NodeHost copy = (NodeHost)node.Clone();
            parent.Nodes.Insert(node.Parent.Nodes.IndexOf(node), copy);
            copy.InitConfig(parent);
            return copy;
        }

        /// <summary>
        /// Records an edit of the Building for Undo and writes it to the Admin log.
        /// </summary>
        private void Record(IAdminAction action)
        {
            mUndoRedo.ConfigurationChanged(action);
            Server.LogConfigMessage(action.LogType(), mUser, action.ToShortString());
        }

        /// <summary>
        /// Records an add of a Building node; a refused add (null) records nothing.
        /// </summary>
        private NodeHost Added(NodeHost node)
        {
            if (node != null)
                Record(new ActionAdd { Path = node.Path, ParentPath = node.Parent.Path, Name = node.Name, Object = (NodeHost)node.Clone() });
            return node;
        }

        /// <summary>
        /// After an undo or redo: logs it as type and shows a new copy of the Building, at the node selected before.
        /// </summary>
        private void Replayed(IAction action, AdminLogSourceType type)
        {
            if (action == null) return;
            Server.LogConfigMessage(type, mUser, ((IAdminAction)action).ToShortString());
            string selected = Tree.GetSelectedObject()?.Path;
            Configuration = (NodeHost)Server.Configuration.Clone();
            Configuration.Init(this);
            Tree.ShowConfiguration(this, Configuration);
            Tree.SelectPath(selected);
        }

        /// <summary>
        /// What crosses the web service: a serialized copy, so the configurator never shares an
        /// object with the Building.
        /// </summary>
        private static object Copy(object value)
        {
            if (value == null) return null;
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        #endregion

        #region IConfigMain

        public IConfig IConfigPanel
        {
            get { return this; }
        }

        #endregion

        #region IConfig (void members no job reaches do nothing; the others throw NotSupportedException)

        public NodeHost Configuration { get; set; }

        public NamespaceBrowser NameSpaceBrowser
        {
            get { return Server.NameSpaceBrowser; }
            set { Server.NameSpaceBrowser = value; }
        }

        public IWebService WebService { get; set; }

        public string ServerURL { get; set; }

        public void RefreshTreeNode(NodeHost host) { Tree.RefreshSubNodes(host); }
        public void RefreshSubnodes(NodeHost filesHost) { Tree.RefreshSubNodes(filesHost); }
        public void ErrorMessage(string message) { MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error); }
        public void SetStatusText(string toString, MessageType type) { mStatusLabel.Text = toString; }

        public object SetSetting(NodeHost target, string propertyName, object recData)
        {
            NodeHost node = ServerNode(target.Path);
            object old = Copy(node.GetSetting(propertyName));
            object value = Copy(node.SetSetting(propertyName, Copy(recData)));
            SettingData setting = target.Settings.FirstOrDefault(s => s.Name == propertyName);
            if (setting != null) setting.Value = value;
            Record(new ActionSettingChanged { Path = target.Path, OldSetting = new SettingData(propertyName, old),
                NewSetting = new SettingData(propertyName, value) { PasswordField = setting != null && setting.PasswordField } });
            return value;
        }

        public object GetProperty(string deviceName, string deviceProperty)
        {
            NodeHost node = ServerNode(deviceName);
            return Copy(node.Settings.Any(s => s.Name == deviceProperty) ? node.GetSetting(deviceProperty) : node.GetValue(deviceProperty));
        }

        public object CallFunction(string objectName, string functionName, params object[] arguments)
        {
            return Copy(ServerNode(objectName).CallFunction(functionName, (object[])Copy(arguments)));
        }

        public NodeHost AddSubnode(NodeHost path, string name, string nodeType)
        {
            return Mirror(path, Added(ServerNode(path.Path).AddSubnode(name, nodeType)));
        }

        public NodeHost AddSubnodeCopy(NodeHost path, NodeHost source, int index)
        {
            return Mirror(path, Added(ServerNode(path.Path).AddSubnodeCopy((NodeHost)source.Clone(), index)));
        }

        public bool RemoveNode(NodeHost node)
        {
            NodeHost building = ServerNode(node.Path);
            ActionDelete action = new ActionDelete { ObjectPath = node.Path, Object = (NodeHost)building.Clone(), ParentPath = building.Parent.Path, Name = node.Name, Index = building.Parent.Nodes.IndexOf(building) };
            if (!building.Remove()) return false;
            Record(action);
            node.Parent.Nodes.Remove(node);
            return true;
        }

        public bool RenameNode(NodeHost node, string newName)
        {
            ActionRename action = new ActionRename { OldName = node.Name, NewName = newName, OldPath = node.Path };
            if (!ServerNode(node.Path).Rename(newName)) return false;
            node.Name = newName;
            node.InitConfig(node.Parent);
            action.NewPath = node.Path;
            Record(action);
            return true;
        }

        /// <summary>
        /// Recorded as a move within the parent, or as a drop when the parent changes.
        /// </summary>
        public bool MoveNode(NodeHost node, string targetPath, int index)
        {
            NodeHost building = ServerNode(node.Path);
            NodeHost parent = building.Parent;
            string oldPath = node.Path;
            int oldIndex = parent.Nodes.IndexOf(building);
            if (!building.Move(targetPath, index)) return false;
            Record(building.Parent == parent ? (IAdminAction)new ActionMove { ObjectPath = oldPath, OldIndex = oldIndex, NewIndex = index }
                : new ActionDrop { OldPath = oldPath, NewPath = building.Path, OldIndex = oldIndex });
            node.Parent.Nodes.Remove(node);
            NodeHost target = Configuration.GetNode(targetPath);
            if (index < 0) target.Nodes.Add(node); else target.Nodes.Insert(index, node);
            node.InitConfig(target);
            return true;
        }

        public NodeHost GetNodeCopy(string path) { return (NodeHost)ServerNode(path).Clone(); }
        public Stream GetMediaFile(string path) { return ServerNode(path).GetMediaFile(); }
        public void SetMediaFile(string path, Stream str) { ServerNode(path).SetMediaFile(str); }
        public List<NodeFile> DownloadNodeFiles(string path) { return ServerNode(path).DownloadNodeFiles(); }
        public Bitmap GetIcon(string assembly, string icon, int size) { return BitmapGet.GetIcon(assembly, icon, size); }
        public Bitmap GetMedia(ImageReference image, int size) { return BitmapGet.GetMedia(Configuration, image, size); }
        public void ResetMedia(ImageReference image) { BitmapGet.ResetMedia(image); }
        public Bitmap GetImageFromArray(byte[] bytes, string name, int size) { return BitmapGet.GetImageFromBytes(bytes, name, size); }

        public void ShowHelp(string type) { }
        public void ShowValueSettings(NodeHost host) { }
        public void ImportNode() { }
        public void ExportNode() { }
        public void SelectNode(string linkString) { }
        public void Undo() { Replayed(mUndoRedo.Undo(), AdminLogSourceType.Undo); }
        public void Redo() { Replayed(mUndoRedo.Redo(), AdminLogSourceType.Redo); }
        public void UpdateLicenseStatus(bool licenseError) { }
        public void UpdateUpdatesStatus(bool newUpdates) { }
        public void RegisterSubnodeManager(ISubnodeManager manager) { }
        public void RegisterImagesEditor(IImagesEditor editor) { }

        public object SetValue(NodeHost host, string name, object val) { throw new NotSupportedException(); }
        public void SetValueSetting(string path, string valueName, string settingName, object value) { throw new NotSupportedException(); }
        public NodeHost ReplaceNode(NodeHost target, NodeHost source) { throw new NotSupportedException(); }
        public NodeHost ImportNode(NodeHost target, NodeHost source, bool replaceSubnodes) { throw new NotSupportedException(); }
        public Stream GetDataFile(string nodepath, string name) { throw new NotSupportedException(); }
        public void SetDataFile(string path, Stream upstream, string name) { throw new NotSupportedException(); }
        public object GetConfigNodes() { throw new NotSupportedException(); }
        public object GetNodeObject(string path) { throw new NotSupportedException(); }
        public ValueData GetValueData(string path, string valueName) { throw new NotSupportedException(); }
        public NodeHost ExportConfiguration(string path) { throw new NotSupportedException(); }
        public void ImportConfiguration(Stream stream) { throw new NotSupportedException(); }
        public void StartBackup() { throw new NotSupportedException(); }
        public ChangedValues GetChangedValues(string path, DateTime lastCheckTime) { throw new NotSupportedException(); }
        public void UploadNodeFiles(string path, List<NodeFile> nodeFiles) { throw new NotSupportedException(); }
        public void SetValueUnits(string path, string valueName, SetValueUnitsParams value) { throw new NotSupportedException(); }
        public void SetNodeNotes(string path, string text) { throw new NotSupportedException(); }

        #endregion

        /// <summary>
        /// The web service as the configurator's nodes see it, answered in this process: only
        /// FindExternalUsages (asked before a delete); other calls throw NotSupportedException.
        /// </summary>
        private class LocalWebService : RealProxy
        {
            private readonly ConfigForm mForm;

            public LocalWebService(ConfigForm form) : base(typeof(IWebService))
            {
                mForm = form;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                if (call.MethodName != "FindExternalUsages")
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                string path = ((NodePathParams)call.Args[0]).Path;
                MemoryStream stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, mForm.ServerNode(path).FindExternalUsages(path));
                stream.Position = 0;
                return new ReturnMessage(stream, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// The Building, with the open panel's changes, goes to the file it was loaded from.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (mPanel != null)
                mPanel.SaveChanges();
            Server.Save();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The log panels go with the form's controls here, before exit (Mono's finalizers
            // crash on them otherwise); then the log is closed.
            base.Dispose(disposing);
            if (disposing)
                Server.ServerLog.CloseDatabase();
        }

        private void InitializeComponent()
        {
            this.mToolStrip = new ToolStrip();
            this.mButtonBack = new ToolStripButtonSvg();
            this.mButtonForward = new ToolStripButtonSvg();
            this.ProfileLabel = new ToolStripLabel();
            this.mStatusStrip = new StatusStrip();
            this.mStatusLabel = new ToolStripStatusLabel();
            this.mSplit = new SplitContainer();
            this.mLeftPages = new TabControl();
            this.Tree = new NodeTreeView();
            this.TypeTree = new NamespaceTreeView();
            this.Pages = new TabControl();
            this.Grid = new PropertyGrid();
            this.PanelPage = new TabPage("Panel");
            this.LogPanels = new BaseLogPanel[] { new DevicesLogPanel(), new AdminLogPanel(), new UsersLogPanel(), new MonitorLogPanel(), new DebugLogPanel() };
            this.SuspendLayout();
            // 
            // mToolStrip
            // 
            this.mButtonBack.ImageSvg = "Left";
            this.mButtonBack.Text = "Back";
            this.mButtonBack.Click += (s, e) => Tree.GoBack();
            this.mButtonForward.ImageSvg = "Right";
            this.mButtonForward.Text = "Forward";
            this.mButtonForward.Click += (s, e) => Tree.GoFwd();
            this.ProfileLabel.Alignment = ToolStripItemAlignment.Right;
            this.mToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.mToolStrip.Items.AddRange(new ToolStripItem[] { this.mButtonBack, this.mButtonForward, this.ProfileLabel });
            // 
            // mStatusStrip
            // 
            this.mStatusStrip.Items.Add(this.mStatusLabel);
            // 
            // mLeftPages: the configuration tree and the node type browser
            // 
            this.Tree.Dock = DockStyle.Fill;
            this.Tree.AfterSelect += new TreeViewEventHandler(this.Tree_AfterSelect);
            this.TypeTree.Dock = DockStyle.Fill;
            this.TypeTree.OnDeviceTreeviewDoubleClicked += new EventHandler<TreeNodeMouseClickEventArgs>(this.TypeTree_DoubleClicked);
            this.mLeftPages.Dock = DockStyle.Fill;
            this.mLeftPages.TabPages.Add(new TabPage("Configuration"));
            this.mLeftPages.TabPages.Add(new TabPage("Node types"));
            this.mLeftPages.TabPages[0].Controls.Add(this.Tree);
            this.mLeftPages.TabPages[1].Controls.Add(this.TypeTree);
            // 
            // Pages: settings, the node's panel and the logs
            // 
            this.Grid.Dock = DockStyle.Fill;
            this.Grid.ToolbarVisible = false;
            this.Pages.Dock = DockStyle.Fill;
            this.Pages.TabPages.Add(new TabPage("Settings"));
            this.Pages.TabPages[0].Controls.Add(this.Grid);
            this.Pages.TabPages.Add(this.PanelPage);
            foreach (BaseLogPanel panel in this.LogPanels)
            {
                panel.Dock = DockStyle.Fill;
                TabPage page = new TabPage(panel.TableName + " log");
                page.Controls.Add(panel);
                this.Pages.TabPages.Add(page);
            }
            this.Pages.SelectedIndexChanged += new EventHandler(this.Pages_SelectedIndexChanged);
            // 
            // mSplit
            // 
            this.mSplit.Dock = DockStyle.Fill;
            this.mSplit.Panel1.Controls.Add(this.mLeftPages);
            this.mSplit.Panel2.Controls.Add(this.Pages);
            // 
            // ConfigForm
            // 
            this.ClientSize = new Size(1024, 700);
            this.Controls.Add(this.mSplit);
            this.Controls.Add(this.mToolStrip);
            this.Controls.Add(this.mStatusStrip);
            this.Name = "ConfigForm";
            this.ResumeLayout(false);
            this.PerformLayout();
            this.mSplit.SplitterDistance = 300;
        }
    }
}
