/*
 * Keeps a tree of nodes, where each node holds a runtime node object plus the settings, values and
 * functions declared for that node's type. A tree is used in one of two modes. In server mode,
 * Init(IServer, ...) gives the root a Server, and InitServer builds each node object by
 * reflection, reloads saved values from a per-node Data.bin file and runs the
 * Init/Start/Abort/Stop lifecycle. In config mode, Init(IConfig) gives the root a Config, and most
 * public operations are forwarded to IConfig by node path instead of being done locally. The root
 * node (MainNode) shares its context with every descendant: Server or Config, NamespaceBrowser,
 * data path and a list of node IDs. Per-node change timestamps and dirty flags let callers poll
 * the whole tree for nodes, settings, values, files, icons and errors that changed after a given
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Web.Script.Serialization;
using MelviLix.Drawing;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.NameSpace;
using MelviLix.Obsolete;
using MelviLix.Plugin;
using MelviLix.References;
using MelviLix.Services;
using MelviLix.Services.Params;
using MelviLix.ValueTypes;

namespace MelviLix.Data
{
    /// <summary>
    /// One node in the tree; the root is the node that passed itself to InitMain. Only the fields
    /// written in GetObjectData are persisted. Runtime links (Server, Config, Parent, MainNode,
    /// NodeObject, NodeTypeInfo) are not stored and must be rebuilt by InitServer or InitConfig
    /// after deserializing or cloning.
    /// </summary>
    [Serializable]
    public class NodeHost : ISerializable, ICloneable
    {
        /// <summary>
        /// Signature of ConfigValueChanged, which ConfigValueUpdate raises once for each value
        /// whose name matches.
        /// </summary>
        public delegate void ConfigValueChangedDelegate(string propertyName, object value);

        /// <summary>
        /// Lifecycle states. Init, Start, Abort and Stop each act only from one state, so the only
        /// cycle is Stopped → Inited → Started → Aborted → Stopped. A call made in any other state
        /// does nothing.
        /// </summary>
        public enum NodeObjectState
        {
            Stopped = 0,
            Inited = 1,
            Started = 2,
            Aborted = 3
        }

        /// <summary>
        /// IDs of every node registered under this root. Only the root's list is created (in
        /// InitMain), and descendants reach it through MainNode. InitServer uses it to detect
        /// duplicate IDs, and CleanStateFolders uses it to find data folders that no longer have a
        /// node.
        /// </summary>
        private List<string> mIDList;
        /// <summary>
        /// Raw media bytes, filled by SetMediaUploadFile or DownloadMediaFile and sent back by
        /// UploadMediaFile. They are serialized under the key "mDataFile".
        /// </summary>
        public byte[] MediaFile;

        /// <summary>
        /// Base folder for per-node data. The root gets it from Init(IServer, ...), and each
        /// descendant copies it from its parent in InitMain.
        /// </summary>
        [ScriptIgnore]
        public string BuildingFilePath;

        /// <summary>
        /// Backslash-separated path. It is seeded by the constructors and recomputed by RefreshPath
        /// once the node has a parent. Path returns it, except for a node named "Building".
        /// </summary>
        private string mPath = "";

        /// <summary>
        /// File list reported by the node object. Init refreshes it, and the download/upload walks
        /// in config mode send or replace it.
        /// </summary>
        public List<NodeFile> NodeFiles = new List<NodeFile>();
        /// <summary>
        /// Icon reference cached by GetIcon and released through Config by ResetIcon.
        /// </summary>
        private ImageReference mIcon;
        /// <summary>
        /// Cached control. GetControl reuses it only in config mode; ResetControl clears it.
        /// </summary>
        private IThemeControl mControl;
        /// <summary>
        /// Cached color. GetColor reuses it only in config mode; ResetColor clears it.
        /// </summary>
        private Color mColor;

        /// <summary>
        /// Used by AddSubnode. Settings, Values and Functions stay null, so InitServer builds them
        /// from the type's declarations with defaults.
        /// </summary>
        public NodeHost()
        {
            Initialize();
        }

        /// <summary>
        /// A null settings list is kept as null, so InitServer later creates default settings for
        /// every declared setting.
        /// </summary>
        public NodeHost(string name, string type, List<SettingData> settings = null)
        {
            Initialize();
            Name = name;
            mPath = name;
            NodeObjectType = type;
            Settings = settings;
        }

        /// <summary>
        /// The type string has the form "FullName, AssemblyName", for example "N.Lamp, A". Every
        /// NodeObjectType comparison and the Type.GetType call in InitServer rely on this form.
        /// </summary>
        public NodeHost(string name, Type type, List<SettingData> settings = null)
        {
            Initialize();
            Name = name;
            mPath = name;
            NodeObjectType = type.FullName + ", " + type.Assembly.GetName().Name;
            Settings = settings;
        }

        /// <summary>
        /// Takes an explicit initial path instead of using the name. Settings stay null.
        /// </summary>
        public NodeHost(string name, string type, string path)
        {
            Initialize();
            Name = name;
            mPath = path;
            NodeObjectType = type;
        }

        /// <summary>
        /// Deserialization constructor. Initialize first supplies a fresh ID and empty lists, and
        /// the stored ID then replaces that ID. When the context state is Other,
        /// DeserializeConverter runs first. The stored core fields read afterwards replace its type
        /// and settings whenever the stream has them. A missing core key throws, which ends the
        /// block silently and keeps only the fields read before it.
        /// </summary>
        public NodeHost(SerializationInfo info, StreamingContext ctxt)
        {
            Initialize();
            if (ctxt.State == StreamingContextStates.Other)
            {
                DeserializeConverter(info);
            }
            try
            {
                Name = (string) info.GetValue("Name", typeof (string));
                Nodes = (List<NodeHost>) info.GetValue("Nodes", typeof (List<NodeHost>));
                Notes = (string) info.GetValue("Notes", typeof (string));
                ID = (string) info.GetValue("ID", typeof (string));
                NodeObjectType = (string) info.GetValue("NodeObjectType", typeof (string));
                Settings = (List<SettingData>) info.GetValue("Settings", typeof (List<SettingData>));
                mPath = (string) info.GetValue("Path", typeof (string));

                // The "SettingsChanged" key is treated as the marker for three fields that
                // GetObjectData always writes together. A stream without it leaves the dirty flag,
                // error list and media bytes at their defaults.
                if (SerCheck.HasValue(info, "SettingsChanged", typeof (bool)))
                {
                    SettingsChanged = (bool) info.GetValue("SettingsChanged", typeof (bool));
                    ReferencesInError = (List<ReferenceBase>) info.GetValue("ErrorList", typeof (List<ReferenceBase>));
                    MediaFile = (byte[]) info.GetValue("mDataFile", typeof (byte[]));
                }

                // Optional keys are read only when SerCheck reports them. If Values or Functions
                // stay null, InitServer or InitNodeConfig creates them from the type's
                // declarations.
                if (SerCheck.HasValue(info, "Values", typeof(List<ValueData>)))
                {
                   Values = (List<ValueData>)info.GetValue("Values", typeof(List<ValueData>));
                }

                if (SerCheck.HasValue(info, "Functions", typeof(List<FunctionData>)))
                {
                    Functions = (List<FunctionData>)info.GetValue("Functions", typeof(List<FunctionData>));
                }

                if (SerCheck.HasValue(info, "NodeFiles", typeof(List<NodeFile>)))
                {
                    NodeFiles = (List<NodeFile>)info.GetValue("NodeFiles", typeof(List<NodeFile>));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the persisted fields. Under context state Other, settings, values and functions
        /// are written as empty lists rather than real data. A node read back from such a stream
        /// therefore gets default entries for every declaration from InitObjectValues and
        /// InitObjectFunctions, and for settings too when Config is null. Any exception while
        /// writing is swallowed.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                info.AddValue("Name", Name);
                info.AddValue("Nodes", Nodes);
                info.AddValue("Notes", Notes);
                info.AddValue("ID", ID);
                info.AddValue("NodeObjectType", NodeObjectType);

                if (ctxt.State == StreamingContextStates.Other)
                {
                    info.AddValue("Settings", new List<SettingData>());
                    info.AddValue("Values", new List<ValueData>());
                    info.AddValue("Functions", new List<FunctionData>());
                }
                else
                {
                    info.AddValue("Settings", Settings);
                    info.AddValue("Values", Values);
                    info.AddValue("Functions", Functions);
                }

                info.AddValue("Path", mPath);
                info.AddValue("SettingsChanged", SettingsChanged);
                info.AddValue("ErrorList", ReferencesInError);
                info.AddValue("mDataFile", MediaFile);
                info.AddValue("NodeFiles", NodeFiles);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For example, a node at path "Floor\\Lamp" of type "N.Lamp, A" prints "Floor\\Lamp
        /// [N.Lamp, A]".
        /// </summary>
        public override string ToString()
        {
            return Path + " [" + NodeObjectType + "]";
        }

        /// <summary>
        /// Called first by every constructor, so each instance starts with a new GUID, empty child
        /// and reference lists and empty notes. Settings, Values and Functions are not touched and
        /// stay null here.
        /// </summary>
        private void Initialize()
        {
            Nodes = new List<NodeHost>();
            Usages = new List<ReferenceBase>();
            References = new List<ReferenceBase>();
            ReferencesInError = new List<ReferenceBase>();
            Notes = string.Empty;
            ID = Guid.NewGuid().ToString();
        }

        [ScriptIgnore]
        [Browsable(false)]
        public IServer Server { get; set; }

        [ScriptIgnore]
        [Browsable(false)]
        public IConfig Config { get; set; }

        [ScriptIgnore]
        [Browsable(false)]
        public NamespaceBrowser NamespaceBrowser { get; set; }

        /// <summary>
        /// Folder for this node's data files. For example, a BuildingFilePath of "root" and an ID
        /// of "x1" give "root", "Data", "x1" joined with the platform separator. LoadStateFile and
        /// SaveStateFile put Data.bin inside it.
        /// </summary>
        [ScriptIgnore]
        public string DataPath
        {
            get
            {
                return BuildingFilePath + System.IO.Path.DirectorySeparatorChar + "Data" +
                       System.IO.Path.DirectorySeparatorChar + ID;
            }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost MainNode { get; set; }

        /// <summary>
        /// First child of the root, or null when the root has no children.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost GeneralHost
        {
            get { if (MainNode.Nodes.Count > 0) return MainNode.Nodes[0]; else return null; }
        }

        /// <summary>
        /// The named hosts below take an exact-name match among direct children and return null
        /// when there is none. They dereference GeneralHost, TemplatesHost or FilesHost without a
        /// null check, so a missing link in that chain raises NullReferenceException.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost UsersHost
        {
            get { return GeneralHost.Nodes.Find(x => x.Name == "Users"); }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost MessagesHost
        {
            get
            {
                return GeneralHost.Nodes.Find(x => x.Name == "Messaging");
            }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost TranslationsHost
        {
            get
            {
                return GeneralHost.Nodes.Find(x => x.Name == "Translations");
            }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost TemplatesHost
        {
            get
            {
                return GeneralHost.Nodes.Find(x => x.Name == "Templates");
            }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost ColorsHost
        {
            get
            {
                return TemplatesHost.Nodes.Find(x => x.Name == "Colors");
            }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost ControlTemplatesHost
        {
            get
            {
                return TemplatesHost.Nodes.Find(x => x.Name == "Controls");
            }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost FilesHost
        {
            get
            {
                return GeneralHost.Nodes.Find(x => x.Name == "Files");
            }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost ImagesHost
        {
            get
            {
                return FilesHost.Nodes.Find(x => x.Name == "Images");
            }
        }

        /// <summary>
        /// These three hosts are found by position: root children 1, 2 and 3. With fewer root
        /// children, the index throws ArgumentOutOfRangeException.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost DevicesHost
        {
            get { return MainNode.Nodes[1]; }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost TasksHost
        {
            get { return MainNode.Nodes[2]; }
        }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost ThemesHost
        {
            get { return MainNode.Nodes[3]; }
        }

        /// <summary>
        /// Null only on the root. InitMain sets it, and Remove and Rename read the parent's Nodes
        /// through it.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public NodeHost Parent { get; set; }

        [ReadOnly(true)]
        public string Name { get; set; }

        [ReadOnly(true)]
        public string NodeObjectType { get; set; }

        [Browsable(false)]
        public List<NodeHost> Nodes { get; set; }

        [ReadOnly(true)]
        [ScriptIgnore]
        public string ID { get; set; }

        /// <summary>
        /// A node named "Building" always reports "Building", whatever its stored path is. GetNode
        /// maps that same string back to MainNode.
        /// </summary>
        [ReadOnly(true)]
        public string Path
        {
            get
            {
                if (Name == "Building")
                    return "Building";

                return mPath;
            }
        }

        /// <summary>
        /// Counts the steps from this node up to MainNode. For a child of the root, depth starts at
        /// 1 and the loop begins at the root and stops, so the result is 1. For a grandchild, the
        /// loop passes the child once, so the result is 2. The root returns 0.
        /// </summary>
        [ReadOnly(true)]
        public int Depth
        {
            get
            {
                var depth = 0;
                if (Parent == null)
                    return 0;
                else
                {
                    depth = 1;
                    for (var parent = Parent; parent != MainNode; parent = parent.Parent)
                    {
                        depth++;
                    }
                }
                return depth;
            }
        }

        /// <summary>
        /// Metadata looked up by type name in InitMain. It supplies the declared settings, values
        /// and functions, the assembly name and the icon information.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public NodeTypeInfo NodeTypeInfo { get; set; }

        /// <summary>
        /// Instance created by reflection in InitServer, with its Host set back to this node. It
        /// stays null in config mode and when the type cannot be resolved.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public NodeBase NodeObject { get; set; }

        [ScriptIgnore]
        [Browsable(false)]
        public NodeObjectState State { get; set; }

        [ScriptIgnore]
        [Browsable(false)]
        public string Notes { get; set; }

        [ScriptIgnore]
        [Browsable(false)]
        public List<SettingData> Settings { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public List<ValueData> Values { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public List<FunctionData> Functions { get; set; }

        /// <summary>
        /// Builds one SettingData per declared setting, loaded with its default. InitServer and
        /// InitNodeConfig call it only when Settings is null.
        /// </summary>
        private void CreateObjectSettings()
        {
            List<NodeSettingsInfo> gsis = NodeTypeInfo.NodeSettings;

            Settings = new List<SettingData>();

            foreach (NodeSettingsInfo gsi in gsis)
            {
                var settingData = new SettingData(gsi, NodeObject);
                settingData.LoadDefault();
                Settings.Add(settingData);
            }
        }

        /// <summary>
        /// Reconciles stored settings with the type's declarations. The node object may first
        /// rewrite old settings through IConvertSettings. The result follows declaration order.
        /// Each declaration takes the first stored setting with the same name, so stored duplicates
        /// and undeclared stored settings are dropped.
        /// </summary>
        private void InitObjectSettings()
        {
            List<NodeSettingsInfo> infos = NodeTypeInfo.NodeSettings;

            if (NodeObject != null && NodeObject is IConvertSettings)
                Settings = ((IConvertSettings) NodeObject).ConvertSettings(Settings);

            var settings = new List<SettingData>();

            foreach (NodeSettingsInfo info in infos)
            {
                var found = false;
                for (var i = 0; i < Settings.Count; i++)
                {
                    SettingData settingData = Settings[i];
                    if (settingData.Name == info.Name)
                    {
                        settingData.Init(info, NodeObject);

                        // Only with a live object: any registration held by the current value is
                        // cleared, the value is pushed into the object and read back, and
                        // registration is redone for what the object now holds.
                        if (NodeObject != null)
                        {
                            ClearReference(settingData);

                            try
                            {
                                settingData.SetValue();
                            }
                            catch (Exception e)
                            {
                                // A failing push is only logged. GetValue still runs, so Value
                                // reflects whatever the object actually holds.
                                Exception("Error initing setting: " + Path + "." + settingData.Name, e);
                            }
                            settingData.GetValue();
                            settingData.LastChange = DateTime.Now;

                            RegisterReference(settingData);
                        }
                        settings.Add(settingData);
                        found = true;
                        break;
                    }
                }

                // Declared settings missing from storage get a default entry only when Config is
                // null. In config mode they are left out of the list entirely.
                if (!found)
                    if (Config == null)
                    {
                        var newSet = new SettingData(info, NodeObject);
                        newSet.LoadDefault();
                        try
                        {
                            newSet.SetValue();
                        }
                        catch (Exception e)
                        {
                            Exception("Error creating setting.", e);
                        }
                        settings.Add(newSet);
                    }
            }
            Settings = settings;
        }

        /// <summary>
        /// Reconciles stored values with the declarations in the same way as settings. The
        /// difference is that a stored non-null Value is kept instead of being re-read from the
        /// object, so values restored by LoadStateFile survive. A missing declaration always gets a
        /// fresh value. Any exception leaves Values as it was before the final assignment.
        /// </summary>
        private void InitObjectValues()
        {
            try
            {
                if (NodeObject != null && NodeObject is IConvertValues)
                    Values = ((IConvertValues)NodeObject).ConvertValues(Values);

                var infos = NodeTypeInfo.NodeValues;

                var values = new List<ValueData>();

                foreach (var info in infos)
                {
                    var found = false;
                    for (var i = 0; i < Values.Count; i++)
                    {
                        var valueData = Values[i];
                        if (valueData.Name == info.Name)
                        {
                            valueData.Init(info, this, NodeObject);

                            if (NodeObject != null)
                            {
                                ClearValueReference(valueData);

                                // The object is asked for the current value only when nothing was
                                // stored or restored.
                                if (valueData.Value == null)
                                    valueData.GetValue();

                                RegisterValueReference(valueData);
                            }

                            valueData.Value = valueData.Value;

                            values.Add(valueData);
                            found = true;
                            break;
                        }
                    }

                    // Unlike settings, a value missing from storage is created in both modes and
                    // filled straight from the object.
                    if (!found)
                    {
                        var valueData = new ValueData(info, NodeObject);
                        valueData.GetValue();

                        values.Add(valueData);
                    }
                }
                Values = values;
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Returns the stored value only when its runtime type equals the type of defaultValue;
        /// otherwise the stored value is replaced by the default. For example, a stored int 5 with
        /// default 0 returns 5, while a stored string "5" with default 0 is overwritten with 0 and
        /// returns 0. A null stored value or an unknown name returns the default.
        /// </summary>
        public object GetSavedValue(string name, object defaultValue)
        {
            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.Name == name)
                {
                    if (valueData.Value != null)
                    {
                        if (defaultValue.GetType() == valueData.Value.GetType())
                            return valueData.Value;
                        else
                        {
                            valueData.Value = defaultValue;
                            return defaultValue;
                        }
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// In config mode the call is forwarded. Locally it acts on the first setting with a
        /// matching name and returns its read-back value, or null for an unknown name. Without a
        /// node object the value is not applied, and the current value is returned unchanged.
        /// </summary>
        public object SetSetting(string name, object value)
        {
            if (Config != null)
            {
                return Config.SetSetting(this, name, value);
            }

            for (var i = 0; i < Settings.Count; i++)
            {
                var settingData = Settings[i];
                if (settingData.Name == name)
                {
                    if (NodeObject != null)
                    {
                        if (Server != null)
                            if (MonitorLog.LoggingEnabled)
                            {
                                // The logged text is masked as "***" for password settings, so
                                // secret values do not reach the monitor log.
                                var s = value.ToString();
                                if (settingData.PasswordField)
                                    s = "***";
                                Server.ServerLog.LogMessage(new MonitorLog(MonitorLogSourceType.SetSetting,
                                                                           Path, name, s));
                            }

                        // References are cleared before the assignment and registered again after
                        // the object has normalized the value. This keeps registrations matched to
                        // what the setting now holds.
                        ClearReference(settingData);
                        settingData.Value = value;
                        settingData.LastChange = DateTime.Now;
                        settingData.SetValue();
                        settingData.GetValue();

                        // Image changes on icon-bearing types, and the two template type and
                        // setting-name pairs below, bump the timestamps that GetNodeIconUpdates,
                        // GetNodeColorUpdates and GetNodeControlUpdates poll.
                        if (NodeTypeInfo.NodeIcon)
                        {
                            if (name == "Image")
                                LastNodeIconChange = DateTime.Now;
                        }

                        if (NodeObjectType == "DorroFen.Template.SystemColor, DorroFen")
                        {
                            if (name == "Color")
                                LastNodeColorChange = DateTime.Now;
                        }

                        if (NodeObjectType == "DorroFen.Template.ControlTemplate, DorroFen")
                        {
                            if (name == "Control")
                                LastNodeControlChange = DateTime.Now;                            
                        }

                        RegisterReference(settingData);

                        // PropertyChanged stamps the setting through SaveSetting and notifies
                        // every usage. Because it also calls SaveValue, a value that shares this
                        // name receives the same object.
                        PropertyChanged(name, settingData.Value);

                        SettingsChanged = true;

                        // Settings flagged RequiresRestart rebuild the node through Restart, but
                        // only while it is running.
                        if (settingData.RequiresRestart && State == NodeObjectState.Started)
                        {
                            Restart();
                        }
                    }
                    return settingData.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Config mode reads the setting by path. Locally it returns the first setting with a
        /// matching name, or null.
        /// </summary>
        public object GetSetting(string name)
        {
            if (Config != null)
            {
                return Config.GetProperty(Path, name);
            }

            for (var i = 0; i < Settings.Count; i++)
            {
                var settingData = Settings[i];
                if (settingData.Name == name)
                {
                    return settingData.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects settings changed strictly after lastCheckTime. With recurse, each node's own
        /// entries come before its children's entries, depth first.
        /// </summary>
        public List<PropertyUpdateClass> GetChangedSettings(DateTime lastCheckTime, bool recurse = false) {
            var results = new List<PropertyUpdateClass>();

            for (var i = 0; i < Settings.Count; i++)
            {
                SettingData settingData = Settings[i];
                if (settingData.LastChange > lastCheckTime)
                {
                    results.Add(new PropertyUpdateClass(Path, settingData.Name,
                                                        settingData.Value));
                }
            }

            if (recurse) {
                foreach (NodeHost nh in Nodes) {
                    List<PropertyUpdateClass> subResults = nh.GetChangedSettings(lastCheckTime, true);
                    results.AddRange(subResults);
                }
            }

            return results;
        }

        /// <summary>
        /// Unlike SetSetting, this loop has no break: every setting with the name is stamped and
        /// logged, and the node-level LastSettingChange moves too.
        /// </summary>
        private void SaveSetting(string name, object value)
        {
            for (var i = 0; i < Settings.Count; i++)
            {
                var settingData = Settings[i];
                if (settingData.Name == name)
                {
                    settingData.LastChange = DateTime.Now;
                    settingData.Value = value;

                    LastSettingChange = DateTime.Now;

                    if (Server != null)
                        if (MonitorLog.LoggingEnabled)
                        {
                            var s = value.ToString();
                            if (settingData.PasswordField)
                                s = "***";
                            Server.ServerLog.LogMessage(new MonitorLog(MonitorLogSourceType.Setting, Path, name, s));
                        }
                }
            }
        }

        /// <summary>
        /// Updates the stored value and its timestamp only. The object is not pushed, nothing is
        /// logged, usages are not notified and node-level timestamps are not touched.
        /// </summary>
        public void UpdateSetting(string name, object value)
        {
            for (var i = 0; i < Settings.Count; i++)
            {
                var settingData = Settings[i];
                if (settingData.Name == name)
                {
                    settingData.LastChange = DateTime.Now;
                    settingData.Value = value;
                }
            }
        }

        /// <summary>
        /// Builds one ValueData per declared value without loading defaults. Init links each value
        /// to this node and to the object.
        /// </summary>
        private void CreateObjectValues()
        {
            var vis = NodeTypeInfo.NodeValues;

            Values = new List<ValueData>();

            foreach (var vi in vis)
            {
                var vd = new ValueData();
                vd.Init(vi, this, NodeObject);
                Values.Add(vd);
            }
        }

        /// <summary>
        /// Stamps every value with the name and sets ValuesChanged, so the next SaveChangedValues
        /// writes this node's Data.bin.
        /// </summary>
        private void SaveValue(string name, object obj)
        {
            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.Name == name)
                {
                    valueData.LastChange = DateTime.Now;
                    valueData.Value = obj;

                    LastValueChange = DateTime.Now;

                    ValuesChanged = true;

                    if (Server != null)
                        if (MonitorLog.LoggingEnabled)
                            Server.ServerLog.LogMessage(new MonitorLog(MonitorLogSourceType.Value, Path, name,
                                                                       obj.ToString()));
                }
            }
        }

        /// <summary>
        /// Returns the runtime type of the first matching value's current content. It returns null
        /// for an unknown name, for null Values, or when the content is null, because the resulting
        /// exception is swallowed.
        /// </summary>
        public Type GetValueType(string propertyName)
        {
            try
            {
                if (Values != null)
                {
                    for (var i = 0; i < Values.Count; i++)
                    {
                        var valueData = Values[i];
                        if (valueData.Name == propertyName)
                            return valueData.Value.GetType();
                    }
                }
            }
            catch (Exception)
            {}
            return null;
        }

        /// <summary>
        /// Config mode reads the value by path. Locally, values marked OnDemand are refreshed from
        /// the object on every read; the others return the last stored content.
        /// </summary>
        public object GetValue(string name)
        {
            if (Config != null)
            {
                return Config.GetProperty(Path, name);
            }

            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.Name == name)
                {
                    if (valueData.OnDemand)
                        valueData.GetValue();

                    return valueData.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// In config mode the call is forwarded and always returns true. Locally the value is
        /// pushed into the object and then read back, and the read-back content is returned. An
        /// unknown name returns null.
        /// </summary>
        public object SetValue(string name, object value)
        {
            if (Config != null)
            {
                Config.SetValue(this, name, value);
                return true;
            }

            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.Name == name)
                {
                    if (Server != null)
                        if (MonitorLog.LoggingEnabled)
                            Server.ServerLog.LogMessage(new MonitorLog(MonitorLogSourceType.SetValue, Path, name,
                                                                       value.ToString()));

                    valueData.SetValue(value);
                    valueData.GetValue();

                    return valueData.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets a display or behavior property on every ValueData whose name matches. The property
        /// is reached by reflection using settingName. Value references are cleared first and
        /// registered again last, so a changed Template or Image is tracked.
        /// </summary>
        public void SetValueSetting(string valueName, string settingName, object value)
        {
            if (Config != null)
            {
                Config.SetValueSetting(Path, valueName, settingName, value);
                return;
            }

            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.Name == valueName)
                {
                    ClearValueReference(valueData);

                    // "Reset" is a special name: it restores the declared default settings instead
                    // of setting a property called Reset.
                    if (settingName == "Reset")
                    {
                        var nvis = NodeTypeInfo.NodeValues;
                        foreach (var nvi in nvis)
                    {
                        if (nvi.Name == valueData.Name)
                            {
                                valueData.SetDefaultSettings(nvi);
                            }
                        }
                    }
                    else if (settingName == "Image")
                    {
                        // The type argument picks the ImageReference-typed property named Image
                        // when several members share that name.
                        PropertyInfo pinfo = valueData.GetType().GetProperty(settingName, typeof(ImageReference));
                        if (pinfo.CanWrite)
                            pinfo.SetValue(valueData, value, null);                        
                    }
                    else if (settingName == "Descriptions")
                    {
                        PropertyInfo pinfo = valueData.GetType().GetProperty(settingName);
                        if (pinfo.CanWrite)
                            pinfo.SetValue(valueData, value, null);
                        // Besides storing the list, the value's enumeration is rebuilt from it.
                        // The value must therefore be a List<EnumItem>, or the cast throws.
                        valueData.SetEnum((List<EnumItem>) value);
                    }
                    else
                    {
                        PropertyInfo pinfo = valueData.GetType().GetProperty(settingName);
                        if (pinfo.CanWrite)
                            pinfo.SetValue(valueData, value, null);
                    }

                    // After a template is assigned, the image, true and false texts, unit and
                    // limits are cleared. Decimal places are set back to 1, and the template is
                    // initialized against this value.
                    if (settingName == "Template")
                    {
                        valueData.Image = new ImageReference();
                        valueData.TextTrue = "";
                        valueData.TextFalse = "";
                        valueData.Unit = "";
                        valueData.DecimalPlaces = 1;
                        valueData.MaxValue = 0.0;
                        valueData.MinValue = 0.0;
                        valueData.Template.Init(valueData, "");
                    }

                    valueData.SetDescription();

                    SettingsChanged = true;

                    //If a reference is set, we need to register it
                    RegisterValueReference(valueData);
                }
            }
        }

        /// <summary>
        /// Copies all six display fields from the parameters onto every matching value, then
        /// rebuilds its description and marks the node dirty.
        /// </summary>
        public void SetValueUnits(string valueName, SetValueUnitsParams value)
        {
            if (Config != null)
            {
                Config.SetValueUnits(Path, valueName, value);
                return;
            }

            foreach (var valueData in Values.Where(si => si.Name == valueName))
            {
                valueData.TextTrue = value.TextTrue;
                valueData.TextFalse = value.TextFalse;
                valueData.Unit = value.Unit;
                valueData.DecimalPlaces = value.DecimalPlaces;
                valueData.MaxValue = value.MaxValue;
                valueData.MinValue = value.MinValue;
                valueData.SetDescription();

                SettingsChanged = true;
            }
        }

        /// <summary>
        /// Reads a property of the first matching value by reflection. There is no config-mode
        /// forwarding, and an unknown value name returns null.
        /// </summary>
        public object GetValueSetting(string valueName, string settingName)
        {
            foreach (var valueData in Values.Where(si => si.Name == valueName))
            {
                if (settingName == "Image")
                    return valueData.GetType().GetProperty(settingName, typeof (ImageReference)).GetValue(valueData);
                else
                    return valueData.GetType().GetProperty(settingName).GetValue(valueData);
            }

            return null;
        }

        /// <summary>
        /// Mirrors a value pushed from the server into this copy and raises ConfigValueChanged for
        /// each match. LastChange is not updated.
        /// </summary>
        public void ConfigValueUpdate(string name, object value)
        {
            foreach (var valueData in Values.Where(si => si.Name == name)) {
                valueData.Value = value;

                if (ConfigValueChanged != null)
                    ConfigValueChanged(name, value);
            }
        }

        /// <summary>
        /// Settings with LockConfig set ignore incoming updates.
        /// </summary>
        public void ConfigSettingUpdate(string name, object value) {
            foreach (var settingData in Settings.Where(si => si.Name == name))
            {
                if (!settingData.LockConfig)
                    settingData.Value = value;
            }
        }

        /// <summary>
        /// Returns the first matching value whose LastChange is strictly later than lastCheckTime.
        /// If that value has not changed, the loop keeps looking for another value of the same name
        /// before returning null.
        /// </summary>
        public PropertyUpdateClass GetChangedValue(string name, DateTime lastCheckTime)
        {
            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.Name == name)
                {
                    if (valueData.LastChange > lastCheckTime)
                        return new PropertyUpdateClass(Path, valueData.Name, valueData.Value);
                }
            }

            return null;
        }

        /// <summary>
        /// Same collection as GetChangedSettings, but over values. With recurse, parents come
        /// before children.
        /// </summary>
        public List<PropertyUpdateClass> GetChangedValues(DateTime lastCheckTime, bool recurse = false)
        {
            var results = new List<PropertyUpdateClass>();

            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.LastChange > lastCheckTime)
                {
                    results.Add(new PropertyUpdateClass(Path, valueData.Name,
                                                        valueData.Value));
                }
            }

            if (recurse) {
                foreach (NodeHost nh in Nodes) {
                    List<PropertyUpdateClass> subResults = nh.GetChangedValues(lastCheckTime, true);
                    results.AddRange(subResults);
                }
            }

            return results;
        }

        /// <summary>
        /// An unknown name returns a new empty ValueData rather than null, so callers can read it
        /// without a null check.
        /// </summary>
        public ValueData GetValueData(string name)
        {
            if (Config != null)
            {
                return Config.GetValueData(Path, name);
            }

            for (var i = 0; i < Values.Count; i++)
            {
                var valueData = Values[i];
                if (valueData.Name == name)
                {
                    return valueData;
                }
            }

            return new ValueData();
        }

        /// <summary>
        /// Depth-first walk that writes Data.bin for each node with unsaved values and clears the
        /// flag. SaveStateFile does nothing without a Server, but the flag is still cleared.
        /// </summary>
        public void SaveChangedValues()
        {
            if (ValuesChanged)
            {
                SaveStateFile();
                ValuesChanged = false;
            }
            foreach (var nodeHost in Nodes)
                nodeHost.SaveChangedValues();
        }

        /// <summary>
        /// Builds one FunctionData per declared function, bound to the current object.
        /// </summary>
        private void CreateObjectFunctions()
        {
            var fis = NodeTypeInfo.NodeFunctions;

            Functions = new List<FunctionData>();

            foreach (var fi in fis)
            {
                var df = new FunctionData(fi);
                df.Init(fi, NodeObject);
                Functions.Add(df);
            }
        }

        /// <summary>
        /// Same reconciliation as for settings and values: the result follows declaration order,
        /// the first stored function with a matching name is rebound, undeclared stored functions
        /// are dropped and missing ones are created.
        /// </summary>
        private void InitObjectFunctions()
        {
            var infos = NodeTypeInfo.NodeFunctions;

            var functions = new List<FunctionData>();

            foreach (var info in infos)
            {
                var found = false;
                foreach (var fi in Functions.Where(data => data.Name == info.Name))
                {
                    found = true;
                    fi.Init(info, NodeObject);

                    functions.Add(fi);
                    break;
                }

                if (!found)
                {
                    var newFunction = new FunctionData(info);
                    newFunction.Init(info, NodeObject);
                    functions.Add(newFunction);
                }
            }

            Functions = functions;
        }

        /// <summary>
        /// A matching function with null Parameters is skipped. When no parameters are found, an
        /// empty array is returned rather than null.
        /// </summary>
        public ParameterTypeInfo[] GetFunctionParameters(string functionName)
        {
            for (var i = 0; i < Functions.Count; i++)
            {
                var functionData = Functions[i];
                if (functionData.Name == functionName && functionData.Parameters != null)
                    return functionData.Parameters;
            }

            return new ParameterTypeInfo[0];
        }

        /// <summary>
        /// Null arguments become an empty array before any use. Start relies on this when it calls
        /// SetStarted with null.
        /// </summary>
        public object CallFunction(string functionName, params object[] arguments)
        {
            if (arguments == null)
                arguments = new object[] {};

            if (Config != null)
            {
                return Config.CallFunction(Path, functionName, arguments);
            }

            for (var i = 0; i < Functions.Count; i++)
            {
                var functionData = Functions[i];
                if (functionData.Name == functionName)
                {
                    // Functions marked Hidden run without a monitor log entry.
                    if (Server != null)
                        if (MonitorLog.LoggingEnabled && !functionData.Hidden)
                            Server.ServerLog.LogMessage(new MonitorLog(MonitorLogSourceType.RunFunction, Path, functionName,
                                                                       arguments.ToString()));
                    return functionData.Run(arguments);
                }
            }

            return null;
        }

        /// <summary>
        /// Central change path. The new content is stored under both the value and the setting of
        /// that name, then each reference in Usages is told about the change. The flag stops
        /// re-entry: if a usage's handler leads back into PropertyChanged on this same node, the
        /// inner call still stores the content but only logs a cyclical reference instead of
        /// notifying again.
        /// </summary>
        public void PropertyChanged(string propertyName, object value)
        {
            try
            {
                //Save the new value or setting
                SaveValue(propertyName, value);
                SaveSetting(propertyName, value);

                try
                {
                    if (!mPropertyChangedInProgress)
                    {
                        mPropertyChangedInProgress = true;

                        foreach (ReferenceBase reference in Usages)
                        {
                            reference.ObjectValueChanged(Path, propertyName, value);
                        }

                        mPropertyChangedInProgress = false;
                    }
                    else
                        Exception("Cyclical reference detected: " + Path +
                                  "." + propertyName + " = " + value + ".", null);
                }
                catch (Exception ex)
                {
                    // The flag is reset on failure as well; otherwise a single exception would
                    // block all later notifications from this node.
                    mPropertyChangedInProgress = false;
                    Exception("PropertyChanged Error References. ", ex);
                }
            }
            catch (Exception ex)
            {
                Exception("PropertyChanged Error.", ex);
            }
        }

        /// <summary>
        /// Per-node re-entry guard for PropertyChanged. Init also clears it before each run.
        /// </summary>
        private volatile bool mPropertyChangedInProgress;

        /// <summary>
        /// Logs under the node object's assembly name. Any failure is swallowed, including a null
        /// NodeObject.
        /// </summary>
        public void Message(MessageType type, string message)
        {
            try
            {
                if (Server != null)
                    Server.LogDeviceMessage(type, NodeObject.GetType().Assembly.GetName().Name,
                                                          Path, message, null);
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Does nothing without a Server, so errors raised in config mode are not recorded here.
        /// </summary>
        public void Exception(string message, Exception ex)
        {
            if (Server != null)
                Server.LogDeviceMessage(MessageType.Error, NodeTypeInfo.Assembly, Path, message, ex);
        }

        /// <summary>
        /// Server-mode entry point on the root. InitServer(this) makes this node the root and
        /// initializes the whole subtree. CleanStateFolders must come after that, because it needs
        /// the complete ID list.
        /// </summary>
        public void Init(IServer server, string dataPath)
        {
            Server = server;
            BuildingFilePath = dataPath;
            NamespaceBrowser = Server.NameSpaceBrowser;

            InitServer(this);

            CleanStateFolders();
        }

        /// <summary>
        /// Config-mode entry point on the root. No node object is created and no state file is
        /// read.
        /// </summary>
        public void Init(IConfig config)
        {
            Config = config;
            NamespaceBrowser = Config.NameSpaceBrowser;

            InitConfig(this);
        }

        /// <summary>
        /// Rebuilds the path by prefixing ancestor names up to, but excluding, the first ancestor
        /// of the building type string, or up to the root. For example, "Lamp" under "Kitchen"
        /// under a building-type node gives "Kitchen\\Lamp". The root keeps its stored path.
        /// </summary>
        private void RefreshPath(bool subnodes)
        {
            if (Parent != null)
            {
                var path = new StringBuilder(Name);
                for (var parent = Parent;
                     parent != null && parent.NodeObjectType != "DorroFen.Building, DorroFen";
                     parent = parent.Parent)
                {
                    path.Insert(0, "\\");
                    path.Insert(0, parent.Name);
                }

                mPath = path.ToString();

                if (subnodes)
                {
                    foreach (var node in Nodes)
                    {
                        node.RefreshPath(true);
                    }
                }
            }
        }

        /// <summary>
        /// Links this node to its parent and copies the shared context. The root passes itself and
        /// gets a fresh ID list. NamespaceBrowser must already be set, on the root by Init or on a
        /// child from its parent, before the type info lookup below.
        /// </summary>
        private void InitMain(NodeHost parentHolder)
        {
            if (parentHolder == this)
            {
                Parent = null;
                MainNode = this;
                MainNode.mIDList = new List<string>();
            }
            else
            {
                Parent = parentHolder;
                Server = Parent.Server;
                Config = Parent.Config;
                MainNode = Parent.MainNode;
                BuildingFilePath = Parent.BuildingFilePath;
                NamespaceBrowser = Parent.NamespaceBrowser;
            }

            RefreshPath(false);

            NodeTypeInfo = NamespaceBrowser.GetNodeTypeInfo(NodeObjectType);
            // An unknown type is replaced by the fixed empty-node type string, so the settings,
            // values and functions steps that follow still have metadata.
            if (NodeTypeInfo == null)
            {
                Console.WriteLine("Error getting nodetypeinfo for" + NodeObjectType);
                NodeObjectType = "DorroFen.EmptyNode, DorroFen";
                NodeTypeInfo = NamespaceBrowser.GetNodeTypeInfo(NodeObjectType);
            }
        }

        /// <summary>
        /// Rebuilds one node and then its subtree. All change timestamps are set to now, so pollers
        /// see everything as changed. Order matters: the parent link and type info come first, then
        /// the ID, then the object, then any missing lists. LoadStateFile runs before the three
        /// reconciliations, so restored values are kept instead of being re-read from the object.
        /// </summary>
        public void InitServer(NodeHost parentHolder, bool checkDuplicates = true)
        {
            try
            {
                LastNodeChange = DateTime.Now;
                LastReferenceChange = DateTime.Now;
                LastSettingChange = DateTime.Now;
                LastValueChange = DateTime.Now;
                LastNodeFilesChange = DateTime.Now;
                LastNodeIconChange = DateTime.Now;
                LastNodeColorChange = DateTime.Now;
                LastNodeControlChange = DateTime.Now;

                ReferencesInError = new List<ReferenceBase>();

                InitMain(parentHolder);

                if (string.IsNullOrEmpty(ID))
                    ID = Guid.NewGuid().ToString();

                // Restart and Move pass false because this node's own ID is already in the list.
                // In that case the ID is kept and not added a second time.
                if (checkDuplicates && MainNode.mIDList.Contains(ID))
                {
                    Exception("Duplicate node ID detected. Genereating new node ID.", null);
                    ID = Guid.NewGuid().ToString();
                }

                if (!MainNode.mIDList.Contains(ID))
                    MainNode.mIDList.Add(ID);

                // When the type cannot be resolved, the error is only printed. NodeObject keeps
                // its previous content, and the reconciliations skip the object calls when it is
                // null.
                var type = Type.GetType(NodeObjectType);
                if (type != null)
                {
                    NodeObject = (NodeBase) Activator.CreateInstance(type);
                    NodeObject.Host = this;
                }
                else
                {
                    Console.WriteLine("Error getting type for " + NodeObjectType);
                }

                if (Settings == null)
                    CreateObjectSettings();
                if (Values == null)
                    CreateObjectValues();
                if (Functions == null)
                    CreateObjectFunctions();

                LoadStateFile();

                InitObjectSettings();
                InitObjectValues();
                InitObjectFunctions();

                foreach (var node in Nodes)
                {
                    node.InitServer(this, checkDuplicates);
                }
            }
            catch (Exception ex)
            {
                Server.LogDeviceMessage(MessageType.Error, "MelviLix", Path, "Error creating object.", ex);
            }
        }

        /// <summary>
        /// Config-mode counterpart of InitServer: it links and reconciles each node, then its
        /// children. No object, ID checks or state file are involved.
        /// </summary>
        public void InitConfig(NodeHost parentHolder)
        {
            InitMain(parentHolder);

            InitNodeConfig();

            foreach (var node in Nodes)
            {
                node.InitConfig(this);
            }
        }

        /// <summary>
        /// Creates any missing lists from the declarations, then reconciles all three against the
        /// type.
        /// </summary>
        public void InitNodeConfig()
        {
            if (Settings == null)
                CreateObjectSettings();
            if (Values == null)
                CreateObjectValues();
            if (Functions == null)
                CreateObjectFunctions();

            if (Settings != null)
                InitObjectSettings();
            if (Values != null)
                InitObjectValues();
            if (Functions != null)
                InitObjectFunctions();
        }

        /// <summary>
        /// Runs only from Stopped. References that previously failed to resolve and name this node
        /// are retried first. An exception from the object's Init is logged and the node still
        /// becomes Inited. The parent's object is initialized before its children, and NodeFiles is
        /// refreshed at the end.
        /// </summary>
        public void Init()
        {
            if (State == NodeObjectState.Stopped)
            {
                mPropertyChangedInProgress = false;

                InitErroredReferences();

                try
                {
                    NodeObject.Init();
                }
                catch (Exception ex)
                {
                    Server.LogDeviceMessage(MessageType.Error, "MelviLix", Path, "Error initing object.", ex);
                }

                foreach (var node in Nodes)
                {
                    node.Init();
                }

                State = NodeObjectState.Inited;

                NodeFiles = NodeObject.GetNodeFiles(true);
            }
        }

        /// <summary>
        /// Runs only from Inited and starts parents before children. When the whole tree has
        /// started, the root calls its SetStarted function with null arguments, which CallFunction
        /// turns into an empty array.
        /// </summary>
        public void Start()
        {
            if (State == NodeObjectState.Inited)
            {
                InitErroredReferences();

                try
                {
                    NodeObject.Start();
                }
                catch (Exception ex)
                {
                    Server.LogDeviceMessage(MessageType.Error, "MelviLix", Path, "Error starting object.", ex);
                }

                foreach (var node in Nodes)
                {
                    node.Start();
                }

                State = NodeObjectState.Started;
                LastStartTime = DateTime.Now;

                if (this == MainNode)
                    MainNode.CallFunction("SetStarted", null);
            }
        }

        /// <summary>
        /// Runs only from Started and aborts children before the node itself, the reverse of Start.
        /// Exceptions are logged and the state still becomes Aborted.
        /// </summary>
        public void Abort()
        {
            if (State == NodeObjectState.Started)
            {
                foreach (var node in Nodes)
                {
                    node.Abort();
                }

                try
                {
                    NodeObject.Abort();
                }
                catch (Exception ex)
                {
                    Server.LogDeviceMessage(MessageType.Error, "MelviLix", Path, "Error aborting object.", ex);
                }

                State = NodeObjectState.Aborted;
            }
        }

        /// <summary>
        /// Runs only from Aborted, stopping children first, and returns the node to Stopped so Init
        /// can run again.
        /// </summary>
        public void Stop()
        {
            if (State == NodeObjectState.Aborted)
            {
                foreach (var node in Nodes)
                {
                    node.Stop();
                }

                try
                {
                    NodeObject.Stop();
                }
                catch (Exception ex)
                {
                    Server.LogDeviceMessage(MessageType.Error, "MelviLix", Path, "Error stopping object.", ex);
                }

                State = NodeObjectState.Stopped;
            }
        }

        /// <summary>
        /// Full cycle used when a RequiresRestart setting changes. The node object and lists are
        /// rebuilt under the same parent without the duplicate-ID check, and the node is then run
        /// again.
        /// </summary>
        private void Restart()
        {
            Abort();
            Stop();
            InitServer(Parent, false);
            Init();
            Start();
        }

        /// <summary>
        /// Resolves a path relative to this node. "Building" gives the root, and the node's own
        /// name or "" gives this node. A leading "Name\\" prefix is stripped, and the remaining
        /// segments are matched by exact name one level at a time. For example, from the root,
        /// "Devices\\Lamp" returns the child Lamp of child Devices. Any failure returns null.
        /// </summary>
        public NodeHost GetNode(string path)
        {
            try
            {
                if (path == "Building")
                    return MainNode;

                if (path == Name)
                    return this;

                if (path == "")
                    return this;

                if (path.StartsWith(Name + "\\"))
                    path = path.Substring(Name.Length + 1);

                return FindNextNode(this, path.Split(new[] {'\\'}), 0);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public NodeBase GetObject(string path)
        {
            try
            {
                var node = GetNode(path);
                return node != null ? node.NodeObject : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The first child whose name matches the segment is followed. If the deeper lookup fails,
        /// later siblings with the same name are not tried.
        /// </summary>
        private NodeHost FindNextNode(NodeHost parentNode, string[] pathStrings, int level)
        {
            foreach (var node in parentNode.Nodes)
            {
                if (node.Name == pathStrings[level])
                {
                    if (level == pathStrings.Length - 1)
                        return node;

                    level++;
                    return FindNextNode(node, pathStrings, level);
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the type string. It returns this node when this node matches, otherwise the
        /// nearest matching ancestor, or null when none matches.
        /// </summary>
        public NodeHost GetParentNode(Type type)
        {
            var typeName = type.FullName + ", " + type.Assembly.GetName().Name;

            if (NodeObjectType == typeName)
                return this;

            var node = this;
            while (node.Parent != null && node.Parent.NodeObjectType != typeName)
                node = node.Parent;

            return node.Parent;
        }

        /// <summary>
        /// Matches on the exact runtime type of the node object, checking this node first. The walk
        /// stops at an ancestor whose object is null and returns that null.
        /// </summary>
        public NodeBase GetParentObject(Type parentType)
        {
            if (NodeObject.GetType() == parentType)
                return NodeObject;

            var node = this;
            while (node.Parent != null && node.Parent.NodeObject != null &&
                   node.Parent.NodeObject.GetType() != parentType)
                node = node.Parent;

            if (node.Parent == null)
                return null;

            return node.Parent.NodeObject;
        }

        /// <summary>
        /// Accepts subclasses and interfaces through IsAssignableFrom. Unlike GetParentObject, it
        /// does not check this node itself.
        /// </summary>
        public NodeBase GetParentObjectInheritingFrom(Type parentType)
        {
            var node = this;
            while (node.Parent != null && node.Parent.NodeObject != null &&
                   !parentType.IsAssignableFrom(node.Parent.NodeObject.GetType()))
                node = node.Parent;

            if (node.Parent == null)
                return null;

            return node.Parent.NodeObject;
        }

        public NodeHost AddSubnode(string name, Type nodeType)
        {
            return AddSubnode(name, nodeType.FullName + ", " + nodeType.Assembly.GetName().Name);
        }

        /// <summary>
        /// Returns null when a child of that name already exists. The new node is initialized under
        /// this node and started immediately when this node is running. Both nodes are then marked
        /// dirty.
        /// </summary>
        public NodeHost AddSubnode(string name, string nodeType)
        {
            if (Config != null)
            {
                return Config.AddSubnode(this, name, nodeType);
            }

            foreach (var node in Nodes)
            {
                if (node.Name == name)
                    return null;
            }

            var newNode = new NodeHost();
            newNode.NodeObjectType = nodeType;
            newNode.Name = name;

            Nodes.Add(newNode);

            newNode.SettingsChanged = true;
            newNode.InitServer(this);

            if (State == NodeObjectState.Started)
            {
                newNode.Init();
                newNode.Start();
            }

            LastNodeChange = DateTime.Now;
            SettingsChanged = true;

            return newNode;
        }

        /// <summary>
        /// Remembers this node's position, removes it, then adds the given node to the same parent
        /// at that index. Remove does not clear Parent, so the parent is still reachable
        /// afterwards.
        /// </summary>
        public NodeHost ReplaceNode(NodeHost node)
        {
            if (Config != null)
            {
                return Config.ReplaceNode(this, node);
            }

            var index = Parent.Nodes.IndexOf(this);
            Remove();
            return Parent.AddSubnodeCopy(node, index);
        }

        /// <summary>
        /// Merges the children of the given node into this node; the given node itself is not
        /// added.
        /// </summary>
        public NodeHost ImportNode(NodeHost node, bool replaceSubnodes)
        {
            if (Config != null)
            {
                return Config.ImportNode(this, node, replaceSubnodes);
            }

            InsertLoop(node, replaceSubnodes);
            return this;
        }

        /// <summary>
        /// A child with a new name is appended. A same-named child is either merged recursively or,
        /// when replacing, removed and substituted at its old index.
        /// </summary>
        private void InsertLoop(NodeHost node, bool replace)
        {
            foreach (var nh in node.Nodes)
            {
                var existing = Nodes.FirstOrDefault(x => x.Name == nh.Name);
                if (existing != null)
                {
                    if (!replace)
                    {
                        existing.InsertLoop(nh, replace);
                    }
                    else
                    {
                        var index = Nodes.IndexOf(existing);
                        existing.Remove();
                        AddSubnodeCopy(nh, index);
                    }
                }
                else
                {
                    AddSubnodeCopy(nh, -1);
                }
            }
        }

        /// <summary>
        /// Only appends an uninitialized node. There is no InitServer, no duplicate-name check and
        /// no dirty flag.
        /// </summary>
        public NodeHost InsertNodeObject(string deviceName, Type type, List<SettingData> settings)
        {
            var node = new NodeHost(deviceName, type, settings);
            Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Inserts the given instance itself and then reinitializes it. The old path is captured
        /// first, because references are rewritten from it afterwards. An index that is negative or
        /// past the last element means append.
        /// </summary>
        public NodeHost AddSubnodeCopy(NodeHost copyNode, int index = -1)
        {
            if (Config != null)
            {
                return Config.AddSubnodeCopy(this, copyNode, index);
            }

            var oldPath = copyNode.Path;

            foreach (var node in Nodes)
            {
                if (node.Name == copyNode.Name)
                    return null;
            }

            var newNode = copyNode;
            newNode.Name = copyNode.Name;

            // For example, with three children, index 3 appends and index 1 inserts before the
            // current second child.
            if (index < 0 || index > Nodes.Count - 1)
                Nodes.Add(newNode);
            else
                Nodes.Insert(index, newNode);

            // All IDs in the copied subtree are emptied, so InitServer gives each node a new GUID.
            ResetIds(newNode);

            newNode.SettingsChanged = true;
            newNode.InitServer(this);

            if (!string.IsNullOrEmpty(oldPath))
            {
                newNode.RenameSubReferences(oldPath, newNode.Path);
                newNode.RenameParentReferences(oldPath, newNode.Path);
            }

            if (State == NodeObjectState.Started)
            {
                newNode.Init();
                newNode.Start();
            }

            LastNodeChange = DateTime.Now;
            SettingsChanged = true;

            return newNode;
        }

        /// <summary>
        /// Recursively empties the ID of the node and of every descendant.
        /// </summary>
        private void ResetIds(NodeHost host)
        {
            host.ID = "";
            foreach (var node in host.Nodes)
            {
                ResetIds(node);
            }
        }

        /// <summary>
        /// Deletes the node and its subtree. Children are removed from the last one backward,
        /// because each removal shrinks the list. The node is then taken down, its data deleted, it
        /// is detached and its IDs dropped. Usages learn it was deleted, and references hosted by
        /// it are removed throughout the tree. Any exception returns false.
        /// </summary>
        public bool Remove()
        {
            if (Config != null)
            {
                return Config.RemoveNode(this);
            }

            for (var i = Nodes.Count - 1; i >= 0; i--)
            {
                Nodes[i].Remove();
            }

            try
            {
                // Abort and Stop bring a running node down to Stopped. A node in any other state
                // stays as it is.
                Abort();
                Stop();

                if (NodeObject is IMediaFile)
                    ((IMediaFile) NodeObject).DeleteDataFile();
                else
                    NodeBaseData.DeleteDataFolder(DataPath);

                NodeObject = null;

                Parent.Nodes.Remove(this);

                RemoveID(this);

                foreach (var reference in Usages)
                {
                    reference.ObjectDeleted();
                }

                RemoveReferencesFromThis(MainNode, this);

                Parent.SettingsChanged = true;
                Parent.LastNodeChange = DateTime.Now;

                return true;
            }
            catch (Exception)
            {}

            return false;
        }

        /// <summary>
        /// Moves the node under targetPath at the given index; a negative index appends. Moving
        /// into the node's own subtree is refused. For example, moving "A" to "A\\B" returns false.
        /// </summary>
        public bool Move(string targetPath, int index)
        {
            if (Config != null)
            {
                return Config.MoveNode(this, targetPath, index);
            }

            var oldPath = Path;

            if (targetPath.StartsWith(oldPath + "\\"))
                return false;

            Parent.SettingsChanged = true;
            Parent.LastNodeChange = DateTime.Now;
            // The node leaves its old list before the target is looked up. The index is therefore
            // counted in the list as it stands after removal.
            Parent.Nodes.Remove(this);

            if (NodeObject is IMediaFile)
                ((IMediaFile) NodeObject).MoveData(targetPath);

            var target = MainNode.GetNode(targetPath);

            // Moving to a new parent stops the node, rewrites references from the old path,
            // reinitializes it under the target without the duplicate check, and runs it again if
            // the target is running. Moving within the same parent only reorders it.
            if (target != Parent)
            {
                if (index < 0)
                    target.Nodes.Add(this);
                else
                    target.Nodes.Insert(index, this);

                if (State == NodeObjectState.Started)
                {
                    Abort();
                    Stop();
                }

                if (!string.IsNullOrEmpty(oldPath))
                    RenameSubReferences(oldPath, target.Path + "\\" + Name);

                InitServer(target, false);

                if (target.State == NodeObjectState.Started)
                {
                    Init();
                    Start();
                }

                target.SettingsChanged = true;
                target.LastNodeChange = DateTime.Now;

                return true;
            }

            target.SettingsChanged = true;
            if (index < 0)
                target.Nodes.Add(this);
            else
                target.Nodes.Insert(index, this);

            return true;
        }

        /// <summary>
        /// Fails when a sibling already has the new name. After renaming, the paths of the whole
        /// subtree are recomputed, references are re-resolved and each usage applies the change.
        /// </summary>
        public bool Rename(string newName)
        {
            if (Config != null)
            {
                return Config.RenameNode(this, newName);
            }

            foreach (var node in Parent.Nodes)
            {
                if (node.Name == newName && node != this)
                    return false;
            }

            Name = newName;

            if (NodeObject is IMediaFile)
                ((IMediaFile) NodeObject).MoveData(Parent.Path);

            NodeObject.Rename();

            RefreshPath(true);
            RenameReferences();

            SettingsChanged = true;
            LastNodeChange = DateTime.Now;
            LastStartTime = DateTime.Now;

            Parent.SettingsChanged = true;
            Parent.LastNodeChange = DateTime.Now;

            foreach (var reference in Usages)
            {
                reference.ApplyChanges();
            }

            return true;
        }

        /// <summary>
        /// Retries errored references that name this node, re-resolves every usage, then repeats
        /// for each descendant, which now has a new path.
        /// </summary>
        private void RenameReferences()
        {
            InitErroredReferences();

            foreach (var reference in Usages)
            {
                reference.ReInit();
            }

            foreach (var node in Nodes)
            {
                node.RenameReferences();
            }
        }

        /// <summary>
        /// Drops the ID of the node and of every descendant from the root's list.
        /// </summary>
        private void RemoveID(NodeHost clone)
        {
            if (MainNode.mIDList.Contains(clone.ID))
                MainNode.mIDList.Remove(clone.ID);

            if (clone.Nodes != null)
            {
                foreach (var node in clone.Nodes)
                {
                    RemoveID(node);
                }
            }
        }

        /// <summary>
        /// Walks every descendant of firstNode, but not firstNode itself, and removes usages whose
        /// Host is the deleted node. The removal goes backward by index so removals do not skip
        /// entries.
        /// </summary>
        private void RemoveReferencesFromThis(NodeHost firstNode, NodeHost deletedObject)
        {
            foreach (var node in firstNode.Nodes)
            {
                for (var i = node.Usages.Count - 1; i >= 0; i--)
                {
                    if (node.Usages[i].Host == deletedObject)
                        node.Usages.RemoveAt(i);
                }

                RemoveReferencesFromThis(node, deletedObject);
            }
        }

        public event ConfigValueChangedDelegate ConfigValueChanged;

        /// <summary>
        /// Change timestamps. The Get...Updates methods compare them with a caller's last check
        /// time, and ClockSentBackInTime pulls them back.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastStartTime { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastNodeChange { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastSettingChange { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastValueChange { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastReferenceChange { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastNodeFilesChange { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastNodeIconChange { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastNodeColorChange { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public DateTime LastNodeControlChange { get; set; }
        /// <summary>
        /// Dirty flag. GetSettingsChangedCount counts it across the subtree and
        /// ResetSaveNotificationCount clears it.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public bool SettingsChanged { get; set; }
        /// <summary>
        /// Set by SaveValue and cleared by SaveChangedValues once Data.bin is written.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public bool ValuesChanged { get; set; }

        /// <summary>
        /// Server mode only. It reads Data.bin as a list of ValueData, using TypeNameConverter as
        /// the binder. Each item's content is copied onto the current value of the same name and
        /// stamped now; items with no matching name are ignored.
        /// </summary>
        private void LoadStateFile()
        {
            if (Server == null)
                return;

            string path;
            try
            {
                path = DataPath + System.IO.Path.DirectorySeparatorChar + "Data.bin";
                if (File.Exists(path))
                {
                    using (var fs = new FileStream(path, FileMode.Open))
                    {
                        var bf = new BinaryFormatter();
                        bf.Binder = new TypeNameConverter();
                        var list = (List<ValueData>) bf.Deserialize(fs);

                        foreach (var vdItem in list)
                        {
                            for (var i = 0; i < Values.Count; i++)
                            {
                                var valueData = Values[i];
                                if (valueData.Name == vdItem.Name)
                                {
                                    valueData.Value = vdItem.Value;
                                    valueData.LastChange = DateTime.Now;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be read is logged and deleted, so the next initialization
                // does not fail on it again.
                try
                {
                    path = DataPath + System.IO.Path.DirectorySeparatorChar + "Data.bin";
                    Exception("Error loading data file " + path + ".", ex);
                    File.Delete(path);
                }
                catch (Exception fileEx)
                {
                    Exception("Error deleting data file.", fileEx);
                }
            }
        }

        /// <summary>
        /// Server mode only. It creates the node's data folder if needed and overwrites Data.bin
        /// with the full Values list. Errors are logged.
        /// </summary>
        private void SaveStateFile()
        {
            if (Server == null)
                return;

            try
            {
                if (!Directory.Exists(DataPath + System.IO.Path.DirectorySeparatorChar))
                    Directory.CreateDirectory(DataPath + System.IO.Path.DirectorySeparatorChar);                

                using (var fs = File.Create(DataPath + System.IO.Path.DirectorySeparatorChar + "Data.bin"))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, this.Values);
                }
            }
            catch (Exception ex)
            {
                Exception("Error saving settings file for node " + Path + ".", ex);
            }
        }

        /// <summary>
        /// Root in server mode only. It deletes, recursively, every subfolder of the Data folder
        /// whose name is not a registered node ID. For example, a folder named x1 with no node x1
        /// is removed.
        /// </summary>
        private void CleanStateFolders()
        {
            if (Server != null && Parent == null)
            {
                var path = BuildingFilePath + System.IO.Path.DirectorySeparatorChar + "Data";

                if (Directory.Exists(path))
                {
                    var dirs = Directory.GetDirectories(path);

                    foreach (var dir in dirs)
                    {
                        var dirName = dir.Substring(dir.LastIndexOf(System.IO.Path.DirectorySeparatorChar.ToString())+1);

                        var isOrphaned = true;

                        foreach (var id in MainNode.mIDList)
                        {
                            if (id == dirName)
                                isOrphaned = false;
                        }

                        if (isOrphaned)
                        {
                            Directory.Delete(dir, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// References that point at this node. PropertyChanged notifies them, Remove tells them of
        /// deletion and Rename re-resolves them.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public List<ReferenceBase> Usages { get; set; }
        /// <summary>
        /// References whose object names RenameSubReferences and RenameParentReferences rewrite
        /// when this node is copied or moved.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public List<ReferenceBase> References { get; set; }
        /// <summary>
        /// References that failed to resolve. GetErrorNodes, the error counters and
        /// InitErroredReferences read them.
        /// </summary>
        [ScriptIgnore]
        [Browsable(false)]
        public List<ReferenceBase> ReferencesInError { get; set; }
        [ScriptIgnore]
        [Browsable(false)]
        public List<ReferenceInfoUsagesWrapper> ReferencesInfo { get; set; }

        /// <summary>
        /// Registers references held by a setting's content. The content may be a single reference,
        /// a theme control (whose own declared settings are walked) or an enumerable of either. A
        /// string also takes the enumerable branch, but its chars match neither kind. Errors are
        /// swallowed.
        /// </summary>
        private void RegisterReference(SettingData si)
        {
            try
            {
                if (si.Value is IReference)
                {
                    ((IReference) si.Value).RegisterReference(this);
                }
                else if (si.Value is IThemeControl)
                {
                    RegisterControlReference((IThemeControl) si.Value, false);
                }
                else if (si.Value is IEnumerable)
                {
                    foreach (object loopObject in (IEnumerable) si.Value)
                    {
                        if (loopObject is IReference)
                        {
                            ((IReference) loopObject).RegisterReference(this);
                        }                        
                        else if (loopObject is IThemeControl)
                        {
                            RegisterControlReference((IThemeControl) loopObject, true);
                        }
                    }
                }                
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Builds a SettingData for each setting declared by the control's type and registers the
        /// references found in each. For automatic controls, nested theme controls are skipped.
        /// </summary>
        private void RegisterControlReference(IThemeControl control, bool isControl)
        {
            var type = control.GetType();
            var nti = NamespaceBrowser.GetControlTypeInfo(type.FullName + ", " + type.Assembly.GetName().Name);

            List<NodeSettingsInfo> gsis = nti.NodeSettings;

            var isAutomatic = control is IThemeControlAutomatic;

            foreach (NodeSettingsInfo gsi in gsis)
            {
                var settingData = new SettingData(gsi, control);
                if (!isAutomatic || !(settingData.Value is IThemeControl))
                    RegisterReference(settingData);
            }
        }

        /// <summary>
        /// Clears references for each setting declared by the control's type. Unlike registration,
        /// nested controls are not skipped.
        /// </summary>
        private void ClearControlReference(IThemeControl control, bool isControl)
        {
            var type = control.GetType();
            var nti = NamespaceBrowser.GetControlTypeInfo(type.FullName + ", " + type.Assembly.GetName().Name);

            List<NodeSettingsInfo> gsis = nti.NodeSettings;

            foreach (NodeSettingsInfo gsi in gsis)
            {
                var settingData = new SettingData(gsi, control);                
                ClearReference(settingData);
            }
        }

        /// <summary>
        /// Mirror of RegisterReference, without its try block, so exceptions reach the caller.
        /// </summary>
        private void ClearReference(SettingData si)
        {
            if (si.Value is IReference)
            {
                ((IReference) si.Value).ClearReference();
            }
            else if (si.Value is IThemeControl)
            {
                ClearControlReference((IThemeControl)si.Value, false);
            }                
            else if (si.Value is IEnumerable)
            {
                foreach (object loopObject in (IEnumerable) si.Value)
                {
                    if (loopObject is IReference)
                    {
                        ((IReference) loopObject).ClearReference();
                    }                    
                    else if (loopObject is IThemeControl)
                    {
                        ClearControlReference((IThemeControl)loopObject, true);
                    }
                }
            }
        }

        /// <summary>
        /// A value's references live in its Template and Image. If either is null, the exception is
        /// swallowed.
        /// </summary>
        private void RegisterValueReference(ValueData si)
        {
            try
            {
                si.Template.RegisterReference(this);
                si.Image.RegisterReference(this);                
            }
            catch (Exception)
            {}
        }

        private void ClearValueReference(ValueData si)
        {
            try
            {
                si.Template.ClearReference();
                si.Image.ClearReference();
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Rewrites references, including errored ones, whose object name starts with oldPath, then
        /// does the same for every descendant. For example, with oldPath "A\\B", a reference to
        /// "A\\B\\X" is passed to RenameReferenceBase with "A\\B" and the new path.
        /// </summary>
        private void RenameSubReferences(string oldPath, string newPath)
        {
            var renamed = References.Where(rb => rb.ObjectName.IndexOf(oldPath) == 0).ToList();
            renamed.AddRange(ReferencesInError.Where(rb => rb.ObjectName.IndexOf(oldPath) == 0).ToList());

            foreach (var referenceBase in renamed)
            {
                referenceBase.RenameReferenceBase(oldPath, newPath);
            }

            foreach (var nodeHost in Nodes)
            {
                nodeHost.RenameSubReferences(oldPath, newPath);
            }
        }

        /// <summary>
        /// Rewrites references that point at siblings under the old parent. This happens only when
        /// the old and new parents have the same type string and the new parent is not inside the
        /// old one. For example, moving "F1\\Lamp" to "F2\\Lamp" passes a reference to "F1\\Switch"
        /// to RenameReferenceBase with "F1" and "F2". A top-level old path returns early.
        /// </summary>
        private void RenameParentReferences(string oldPath, string newPath)
        {
            var oldParentPath = "";
            string oldType = "";
            if(oldPath.Contains("\\"))
            {
                oldParentPath = oldPath.Substring(0, oldPath.LastIndexOf("\\"));
                oldType = MainNode.GetNode(oldParentPath)?.NodeObjectType;
            }

            var newParentPath = "";
            string newType = "";
            if (newPath.Contains("\\"))
            {
                newParentPath = newPath.Substring(0, newPath.LastIndexOf("\\"));
                newType = MainNode.GetNode(newParentPath)?.NodeObjectType;
            }

            if (string.IsNullOrEmpty(oldParentPath))
                return;

            var renamed = References.Where(rb => rb.ObjectName.IndexOf(oldParentPath) == 0).ToList();

            foreach (var referenceBase in renamed)
            {
                if (newType == oldType && newParentPath.IndexOf(oldParentPath + "\\") != 0)
                    referenceBase.RenameReferenceBase(oldParentPath, newParentPath);
            }
        }

        /// <summary>
        /// Gathers the errored references of every node in the tree and asks those naming this
        /// node's path to resolve again. Errors are swallowed.
        /// </summary>
        private void InitErroredReferences()
        {
            try
            {
                if (MainNode == null)
                    return;
                var refsInError = new List<ReferenceBase>();
                List<NodeHost> ehs = MainNode.GetErrorNotificationNodes();
                foreach (var errorHost in ehs)
                {
                    refsInError.AddRange(errorHost.ReferencesInError);
                }

                foreach (var referenceBase in refsInError)
                {
                    if (referenceBase.ObjectName == Path)
                        referenceBase.ReInit();
                }
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Counts which ObjectReference instances use a value. The same instance, compared by
        /// reference, increments its wrapper's Count; a new instance adds a wrapper.
        /// </summary>
        public void RegisterValueReference(string propertyname, ObjectReference objectReference)
        {
            if (Values == null)
                return;

            for(var i=0; i<Values.Count; i++)
            {
                var valueData = Values[i];
                if(valueData.Name == propertyname)
                {
                    var found = false;

                    if (valueData.References == null)
                        valueData.References = new List<ReferenceInfoUsagesWrapper>();

                    foreach (var riuw in valueData.References)
                    {
                        if (riuw.Reference == objectReference)
                        {
                            found = true;
                            riuw.Count++;
                        }
                    }

                    if(!found)
                        valueData.References.Add(new ReferenceInfoUsagesWrapper(objectReference));
                }
            }
        }

        /// <summary>
        /// Same usage counting as RegisterValueReference, but for functions.
        /// </summary>
        public void RegisterFunctionReference(string functionName, ObjectReference objectReference)
        {
            if (Functions == null)
                return;
            
            for (var i = 0; i < Functions.Count; i++)
            {
                var functionData = Functions[i];
                if (functionData.Name == functionName)
                {
                    var found = false;

                    if (functionData.References == null)
                        functionData.References = new List<ReferenceInfoUsagesWrapper>();

                    foreach (var riuw in functionData.References)
                    {
                        if (riuw.Reference == objectReference)
                        {
                            found = true;
                            riuw.Count++;
                        }
                    }

                    if (!found)
                        functionData.References.Add(new ReferenceInfoUsagesWrapper(objectReference));
                }
            }
        }

        /// <summary>
        /// Deep copy by a binary serialization round trip with the default context. Settings,
        /// values, functions, the subtree and IDs are all copied, but the runtime links are not.
        /// AddSubnodeCopy resets the IDs and runs InitServer on such a copy.
        /// </summary>
        public object Clone()
        {
            object newHost;

            using (Stream objectStream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(objectStream, this);
                objectStream.Position = 0;
                newHost = formatter.Deserialize(objectStream);
            }

            return newHost;
        }

        /// <summary>
        /// Converts a stream that carries a "CMObject" entry. An IConvertNode supplies the new type
        /// and settings; any other object supplies its own type name, and its settings are
        /// extracted by NamespaceBrowser. One fixed legacy control type string is then mapped to
        /// its node type. A missing key is swallowed.
        /// </summary>
        private void DeserializeConverter(SerializationInfo info)
        {
            try
            {
                var cmobject = info.GetValue("CMObject", typeof(object));

                if(cmobject!=null)
                {
                    if (cmobject is IConvertNode)
                    {
                        NodeObjectType = ((IConvertNode)cmobject).NewObjectType;
                        Settings = NamespaceBrowser.ConvertDictionaryToSettings(((IConvertNode)cmobject).NewSettings, NodeObjectType);
                    }
                    else
                    {
                        NodeObjectType = cmobject.GetType().FullName + ", " + cmobject.GetType().Assembly.GetName().Name;
                        Settings = NamespaceBrowser.ConvertObjectToSettings(cmobject, NodeObjectType);
                    }

                    if (NodeObjectType.Contains("NORSAVANTheme.Controls.StartProgram"))
                        NodeObjectType = "NORSAVANTheme.Nodes.StartProgram, NORSAVANTheme";
                    
                }
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Returns the latest of time and the setting or node timestamps across the subtree. For
        /// example, with time 10:00, an own LastSettingChange of 10:05 and a child's LastNodeChange
        /// of 10:07, the result is 10:07.
        /// </summary>
        public DateTime GetLastChangeTime(DateTime time)
        {
            if (LastSettingChange > time)
                time = LastSettingChange;

            if (LastNodeChange > time)
                time = LastNodeChange;

            for (var i = 0; i < Nodes.Count; i++)
            {
                time = Nodes[i].GetLastChangeTime(time);
            }

            return time;
        }

        /// <summary>
        /// Like GetLastChangeTime, but only LastNodeChange is considered.
        /// </summary>
        public DateTime GetLastNodeChangeTime(DateTime time)
        {
            if (LastNodeChange > time)
                time = LastNodeChange;

            for (var i = 0; i < Nodes.Count; i++)
            {
                time = Nodes[i].GetLastNodeChangeTime(time);
            }

            return time;
        }

        /// <summary>
        /// Reports the path of each node whose structure changed after lastCheck. Once a node is
        /// reported, its descendants are not checked.
        /// </summary>
        public List<string> GetUpdatedNodes(DateTime lastCheck)
        {
            var results = new List<string>();

            if (lastCheck < LastNodeChange)
            {
                results.Add(Path);
                return results;
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                results.AddRange(nh.GetUpdatedNodes(lastCheck));
            }

            return results;
        }

        /// <summary>
        /// Same pattern as GetUpdatedNodes, using LastNodeFilesChange.
        /// </summary>
        public List<string> GetNodeFilesUpdates(DateTime lastCheck)
        {
            var results = new List<string>();

            if (lastCheck < LastNodeFilesChange)
            {
                results.Add(Path);
                return results;
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                results.AddRange(nh.GetNodeFilesUpdates(lastCheck));
            }

            return results;
        }

        /// <summary>
        /// Same pattern, using LastNodeIconChange.
        /// </summary>
        public List<string> GetNodeIconUpdates(DateTime lastCheck)
        {
            var results = new List<string>();

            if (lastCheck < LastNodeIconChange)
            {
                results.Add(Path);
                return results;
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                results.AddRange(nh.GetNodeIconUpdates(lastCheck));
            }

            return results;
        }

        /// <summary>
        /// Same pattern, using LastNodeColorChange.
        /// </summary>
        public List<string> GetNodeColorUpdates(DateTime lastCheck)
        {
            var results = new List<string>();

            if (lastCheck < LastNodeColorChange)
            {
                results.Add(Path);
                return results;
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                results.AddRange(nh.GetNodeColorUpdates(lastCheck));
            }

            return results;
        }

        /// <summary>
        /// Same pattern, using LastNodeControlChange.
        /// </summary>
        public List<string> GetNodeControlUpdates(DateTime lastCheck)
        {
            var results = new List<string>();

            if (lastCheck < LastNodeControlChange)
            {
                results.Add(Path);
                return results;
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                results.AddRange(nh.GetNodeControlUpdates(lastCheck));
            }

            return results;
        }

        /// <summary>
        /// Unlike the path reports above, the walk continues below a reported node. Each node whose
        /// references or structure changed is listed with its current error list, which may be
        /// empty.
        /// </summary>
        public List<ErrorUpdateClass> GetErrorNodes(DateTime lastCheck)
        {
            var results = new List<ErrorUpdateClass>();

            if (lastCheck < LastReferenceChange || lastCheck < LastNodeChange)
            {
                var euc = new ErrorUpdateClass();
                euc.Path = Path;
                euc.ErrorList = ReferencesInError;

                results.Add(euc);
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                results.AddRange(nh.GetErrorNodes(lastCheck));
            }

            return results;
        }

        /// <summary>
        /// Each errored reference is stamped with its host node's path before it is collected, so
        /// the flat result still shows where each error lives.
        /// </summary>
        public List<ReferenceBase> GetErrorReferences()
        {
            var errors = new List<ReferenceBase>();

            if (ReferencesInError.Count > 0)
            {
                foreach (var referenceBase in ReferencesInError)
                {
                    referenceBase.HostPath = Path;
                }

                errors.AddRange(ReferencesInError);
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                errors.AddRange(nh.GetErrorReferences());
            }

            return errors;
        }

        /// <summary>
        /// Lists nodes with settings changed after lastCheck, using the theme-relative path from
        /// GetThemePath.
        /// </summary>
        public List<ThemeUpdateClass> GetUpdatedThemeNodes(DateTime lastCheck)
        {
            var results = new List<ThemeUpdateClass>();

            if (lastCheck < LastSettingChange)
            {
                var tuc = new ThemeUpdateClass();
                tuc.Path = GetThemePath();

                results.Add(tuc);
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                results.AddRange(nh.GetUpdatedThemeNodes(lastCheck));
            }

            return results;
        }

        /// <summary>
        /// Prefixes ancestor names up to and including the first ancestor of either stop type
        /// string; RefreshPath, by contrast, excludes the building. For example, "Btn" under "Page"
        /// under a theme main node "T" gives "T\\Page\\Btn". A direct child of "Themes" gives "",
        /// and a node without a parent gives its own name.
        /// </summary>
        private string GetThemePath()
        {
            var path = Name;
            if (Parent != null)
            {
                var parent = Parent;
                if (Parent.Name != "Themes")
                {
                    while (
                        parent != null && (parent.NodeObjectType != "DorroFen.Building, DorroFen" &&
                                           parent.NodeObjectType != "NORSAVANTheme.Nodes.MainNode, NORSAVANTheme"))
                    {
                        path = parent.Name + "\\" + path;

                        parent = parent.Parent;
                    }

                    path = parent.Name + "\\" + path;
                }
                else
                    return "";
            }
            return path;
        }

        /// <summary>
        /// Number of save notifications since last reset
        /// </summary>
        /// <returns></returns>
        public int GetSettingsChangedCount()
        {
            // Counts nodes whose flag is set, not individual changes, so two changes on one node
            // count once.
            var result = 0;
            if (SettingsChanged)
                result++;

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                result += nh.GetSettingsChangedCount();
            }

            return result;
        }

        /// <summary>
        /// Shows that a node has been saved to the disk
        /// </summary>
        /// <returns></returns>
        public void ResetSaveNotificationCount()
        {
            // Clears the flag on this node and every descendant.
            if (SettingsChanged)
                SettingsChanged = false;

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                nh.ResetSaveNotificationCount();
            }
        }

        /// <summary>
        /// Number of nodes with errors
        /// </summary>
        /// <returns></returns>
        public int GetErrorNotificationCount()
        {
            // Counts nodes, not errors. A node with three errored references adds 1.
            var result = 0;
            if (ReferencesInError.Count > 0)
                result++;

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                result += nh.GetErrorNotificationCount();
            }

            return result;
        }

        /// <summary>
        /// Returns a list of nodes with errors
        /// </summary>
        /// <returns></returns>
        public List<NodeHost> GetErrorNotificationNodes()
        {
            var nodes = new List<NodeHost>();

            if (ReferencesInError.Count > 0)
            {
                nodes.Add(this);
            }

            for (var i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                nodes.AddRange(nh.GetErrorNotificationNodes());
            }

            return nodes;
        }

        /// <summary>
        /// Get a list of subnodes with the supplied type
        /// </summary>
        /// <returns></returns>
        public List<NodeHost> GetSubnodeList(string type)
        {
            var nodes = new List<NodeHost>();

            // Compares the full type string, and this node itself is included when it matches.
            if (NodeObjectType == type)
            {
                nodes.Add(this);
            }

            for (int i = 0; i < Nodes.Count; i++)
            {
                var nh = Nodes[i];
                nodes.AddRange(nh.GetSubnodeList(type));
            }

            return nodes;
        }

        /// <summary>
        /// With all false, only this node is checked, and the result is either empty or this node.
        /// </summary>
        public List<NodeHost> GetSubnodeListWithValues(bool all)
        {
            var nodes = new List<NodeHost>();

            if (Values.Count > 0)
            {
                nodes.Add(this);
            }

            if (all)
            {
                for (int i = 0; i < Nodes.Count; i++)
                {
                    var nh = Nodes[i];
                    nodes.AddRange(nh.GetSubnodeListWithValues(all));
                }
            }

            return nodes;
        }

        /// <summary>
        /// Groups usages by ToInfoString. For example, two usages with the same info string become
        /// one wrapper with Count incremented.
        /// </summary>
        public List<ReferenceInfoUsagesWrapper> GetReferencesInfo()
        {
            var infoUsage = new List<ReferenceInfoUsagesWrapper>();

            foreach (var referenceBase in Usages)
            {
                var found = false;
                foreach (var infoUsageWrapper in infoUsage)
                {
                    if (infoUsageWrapper.Reference.ToInfoString() == referenceBase.ToInfoString())
                    {
                        found = true;
                        infoUsageWrapper.Count++;
                    }
                }

                if (!found)
                    infoUsage.Add(new ReferenceInfoUsagesWrapper(referenceBase));
            }

            return infoUsage;
        }

        /// <summary>
        /// Return the icon for the node
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Image GetIcon(int size)
        {
            System.Drawing.Bitmap image = null;
            
            if (NodeTypeInfo.NodeIcon)
            {                
                if (mIcon == null)
                    mIcon = (ImageReference) GetSetting("Image");

                image = Config.GetMedia(mIcon, size);
            }

            if (NodeObjectType == "DorroFen.Template.ControlTemplate, DorroFen")
            {
                if (mIcon == null)
                {
                    var control = (IValueDataImage)GetSetting("Control");
                    if (control != null)
                        mIcon = control.Image;
                }

                image = Config.GetMedia(mIcon, size);
            }

            if (image == null || image.Width == 1)
            {
                image = Config.GetIcon(NodeTypeInfo.Assembly, NodeTypeInfo.Icon, size);
            }

            return image;
        }

        /// <summary>
        /// Releases the cached icon media through Config, so the next GetIcon fetches it again.
        /// </summary>
        public void ResetIcon()
        {
            if (mIcon != null)
            {
                Config.ResetMedia(mIcon);
                mIcon = null;
            }
        }

        public void ResetIcons()
        {
            ResetIcon();
            foreach (var node in Nodes)
            {
                node.ResetIcons();
            }
        }

        /// <summary>
        /// Asks each node object that supports translation to register its strings. A failure is
        /// logged per node, and the walk continues to the children.
        /// </summary>
        public void RegisterTranslations()
        {
            if (NodeObject is ITranslate)
            {
                try
                {
                    ((ITranslate) NodeObject).RegisterTranslations();
                }
                catch (Exception ex)
                {
                    Exception("Transation error", ex);
                }
            }

            foreach (var node in Nodes)
            {
                node.RegisterTranslations();
            }
        }

        /// <summary>
        /// Server mode only. Empty names are ignored, and strings are registered under this node's
        /// path with the root's Translations node object.
        /// </summary>
        public void RegisterTranslationString(string name)
        {
            if (Server != null)
            {
                if (!String.IsNullOrEmpty(name))
                {
                    var translatorIf =
                        (IConfigurationTranslator)MainNode.TranslationsHost.NodeObject;

                    translatorIf.RegisterTranslationString(Path, name);
                }
            }
        }

        /// <summary>
        /// Without a Server, the name is returned untranslated.
        /// </summary>
        public string GetTranslation(string name, System.Globalization.CultureInfo culture)
        {
            if (Server != null)
            {
                var translatorIf =
                    (IConfigurationTranslator)MainNode.TranslationsHost.NodeObject;

                return translatorIf.GetTranslation(name, culture);
            }

            return name;
        }

        /// <summary>
        /// Looks the name up in the node type's assembly for the current UI culture.
        /// </summary>
        public string GetAsmTranslation(string name, string defaultName = "")
        {
            return NamespaceBrowser.Translate(NodeTypeInfo.Assembly, name, 
                System.Globalization.CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Lists usages of the subtree whose host path does not start with path, meaning references
        /// from outside the subtree. Config mode asks the web service and deserializes its binary
        /// reply.
        /// </summary>
        public List<ReferenceInfoUsagesWrapper> FindExternalUsages(string path)
        {
            List<ReferenceInfoUsagesWrapper> results;

            if (Config != null)
            {
                var ws = Config.WebService;

                var gpp = new NodePathParams
                {
                    Path = path,
                };
                using (var returnStream = ws.FindExternalUsages(gpp))
                {                    
                    var bf = new BinaryFormatter();
                    results = (List<ReferenceInfoUsagesWrapper>) bf.Deserialize(returnStream);
                }
            }            
            else
            {
                var links = new List<ReferenceInfoUsagesWrapper>();
                foreach (var referenceBase in Usages)
                {
                    if (!referenceBase.HostPath.StartsWith(path))
                    {
                        links.Add(new ReferenceInfoUsagesWrapper(referenceBase));
                    }
                }
                foreach (NodeHost nh in Nodes)
                {
                    links.AddRange(nh.FindExternalUsages(path));
                }
                results = links;
            }
            return results;
        }

        /// <summary>
        /// Server mode re-reads the Control setting on every call. Config mode reuses the cache
        /// until ResetControl.
        /// </summary>
        public IThemeControl GetControl()
        {
            if (mControl == null || Server != null)
                mControl = (IThemeControl) GetSetting("Control");

            return mControl;
        }

        public void ResetControl()
        {
            mControl = null;
            ResetIcon();
        }

        /// <summary>
        /// Same caching rule as GetControl, applied to the Color setting.
        /// </summary>
        public Color GetColor()
        {
            if (mColor == null || Server != null)
                mColor = (Color) GetSetting("Color");

            return mColor;
        }

        public void ResetColor()
        {
            mColor = null;
        }

        /// <summary>
        /// Locally, the node is taken down, the file written under its data folder, and the node
        /// run again. LastNodeFilesChange marks the new file for pollers.
        /// </summary>
        public void SetDataFile(Stream stream, string name)
        {
            if(Config != null)
            {
                Config.SetDataFile(Path, stream, name);
                return;
            }

            Abort();
            Stop();
            NodeBaseData.SetDataFile(DataPath + System.IO.Path.DirectorySeparatorChar + name, stream);

            LastNodeFilesChange = DateTime.Now;

            Init();
            Start();
        }

        /// <summary>
        /// Reads a named file from this node's data folder, or through Config by path.
        /// </summary>
        public Stream GetDataFile(string name)
        {
            if(Config != null)
            {
                return Config.GetDataFile(Path, name);
            }

            return NodeBaseData.GetDataFile(DataPath + System.IO.Path.DirectorySeparatorChar + name);
        }

        /// <summary>
        /// Returns the media stream only for node objects implementing IMediaFile; otherwise it
        /// returns null.
        /// </summary>
        public Stream GetMediaFile()
        {
            if (Config != null)
            {
                return Config.GetMediaFile(Path);
            }

            if (NodeObject is IMediaFile)
            {
                return ((IMediaFile)NodeObject).GetDataFile();
            }
            return null;
        }

        /// <summary>
        /// Only for media node objects. The node is taken down, the data replaced and the node run
        /// again. The setting and icon timestamps move, so pollers refetch the node.
        /// </summary>
        public void SetMediaFile(Stream stream)
        {
            if (Config != null)
            {
                Config.SetMediaFile(Path, stream);
                return;
            }

            if (NodeObject is IMediaFile)
            {
                Abort();
                Stop();
                ((IMediaFile)NodeObject).SetDataFile(stream);
                LastSettingChange = DateTime.Now;
                LastNodeIconChange = DateTime.Now;

                Init();
                Start();
            }
        }

        /// <summary>
        /// Config mode fetches the list by path. Locally the object is asked with false, while Init
        /// passes true.
        /// </summary>
        public List<NodeFile> DownloadNodeFiles()
        {
            if (Config != null)                        
                return Config.DownloadNodeFiles(Path);

            return NodeObject.GetNodeFiles(false);
        }

        public void UploadNodeFiles(List<NodeFile> nodeFiles)
        {
            if (Config != null)
            {
                Config.UploadNodeFiles(Path, nodeFiles);
                return;
            }

            NodeObject.UploadNodeFiles(nodeFiles);
        }

        /// <summary>
        /// An empty or null name does nothing. The file is opened read-only and closed after
        /// copying.
        /// </summary>
        public void SetMediaUploadFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    SetMediaUploadFile(fileStream);
                }
        }

        /// <summary>
        /// Copies from the stream's current position to its end into MediaFile.
        /// </summary>
        public void SetMediaUploadFile(Stream fileStream)
        {
            using (var ms = new MemoryStream())
            {
                fileStream.CopyTo(ms);
                MediaFile = ms.ToArray();
            }
        }

        /// <summary>
        /// Config-mode walk that fills each node's file list and, for the image and sound types,
        /// its media bytes. Child paths are built from path; an empty path uses the child's name
        /// alone.
        /// </summary>
        public void DownloadMediaFile(string path)
        {
            DownloadNodeFiles(path);

            if (NodeObjectType == "DorroFen.MediaFile.ImageFile, DorroFen" ||
                NodeObjectType == "DorroFen.MediaFile.SoundFile, DorroFen")
            {
                using (var st = Config.GetMediaFile(path))
                {
                    using (var msFile = new MemoryStream())
                    {
                        st.CopyTo(msFile);
                        MediaFile = msFile.ToArray();
                    }
                }
            }

            foreach (var node in Nodes)            
            {
                if (!string.IsNullOrEmpty(path))
                    node.DownloadMediaFile(path + "\\" + node.Name);
                else
                    node.DownloadMediaFile(node.Name);
            }
        }

        /// <summary>
        /// Upload a file in the node file format, replacing files with matching names to eliminate duplicates,
        /// or just appending to the end
        /// </summary>
        /// <param name="path"></param>
        /// <param name="replace"></param>
        public void UploadMediaFile(string path, NodeHost old, bool replace)
        {
            UploadNodeFiles(path, old, replace);

            // Media bytes are pushed only when replacing or when no old counterpart exists.
            // Children are matched to old children by name.
            if (NodeObjectType == "DorroFen.MediaFile.ImageFile, DorroFen" ||
                NodeObjectType == "DorroFen.MediaFile.SoundFile, DorroFen")
            {
                if (MediaFile != null)
                {
                    if (replace || old == null)
                        using(var ms = new MemoryStream(MediaFile))
                            Config.SetMediaFile(path, ms);
                }
            }

            foreach (var node in Nodes)
            {
                if (old != null)
                {
                    var oldNode = old.Nodes.FirstOrDefault(x => x.Name == node.Name);                        
                    node.UploadMediaFile(path + "\\" + node.Name, oldNode, replace);
                }
                else
                {
                    node.UploadMediaFile(path + "\\" + node.Name, null, replace);
                }
            }
        }

        /// <summary>
        /// Only nodes that already list files are refreshed from Config.
        /// </summary>
        public void DownloadNodeFiles(string path)
        {
            if (NodeFiles.Count > 0)
                NodeFiles = Config.DownloadNodeFiles(path);

            foreach (var node in Nodes)
            {
                if (!string.IsNullOrEmpty(path))
                    node.DownloadNodeFiles(path + "\\" + node.Name);
                else
                    node.DownloadNodeFiles(node.Name);
            }
        }

        /// <summary>
        /// Uploads this node's files when replacing or when there is no old counterpart, then walks
        /// the children. Child paths always join with "\\", even when path is empty.
        /// </summary>
        public void UploadNodeFiles(string path, NodeHost old, bool replace)
        {
            if (replace || old == null)
                if (NodeFiles.Count > 0)
                {
                    Config.UploadNodeFiles(path, NodeFiles);
                }

            foreach (var node in Nodes)
            {
                if (old != null)
                {
                    var oldNode = old.Nodes.FirstOrDefault(x => x.Name == node.Name);
                    node.UploadNodeFiles(path + "\\" + node.Name, oldNode, replace);
                }
                else
                {
                    node.UploadNodeFiles(path + "\\" + node.Name, null, replace);
                }
            }
        }

        /// <summary>
        /// Clamps every timestamp later than currentTime down to it, across the node, its settings,
        /// values and object, then the subtree. For example, a LastNodeChange of 12:00 with the
        /// clock set back to 11:00 becomes 11:00, so later changes still compare as newer.
        /// </summary>
        public void ClockSentBackInTime(DateTime currentTime)
        {
            if (LastStartTime > currentTime)
                LastStartTime = currentTime;

            if (LastNodeChange > currentTime)
                LastNodeChange = currentTime;

            if (LastSettingChange > currentTime)
                LastSettingChange = currentTime;

            if (LastValueChange > currentTime)
                LastValueChange = currentTime;

            if (LastReferenceChange > currentTime)
                LastReferenceChange = currentTime;

            if (LastNodeFilesChange > currentTime)
                LastNodeFilesChange = currentTime;

            if (LastNodeIconChange > currentTime)
                LastNodeIconChange = currentTime;

            if (LastNodeColorChange > currentTime)
                LastNodeColorChange = currentTime;

            if (LastNodeControlChange > currentTime)
                LastNodeControlChange = currentTime;

            foreach (var setting in Settings)
            {
                if (setting.LastChange > currentTime)
                    setting.LastChange = currentTime;
            }

            foreach (var value in Values)
            {
                if (value.LastChange > currentTime)
                    value.LastChange = currentTime;
            }

            NodeObject.ClockSentBackInTime(currentTime);

            foreach (var node in Nodes)
            {
                node.ClockSentBackInTime(currentTime);
            }
        }

        /// <summary>
        /// In config mode the notes are forwarded and also stored locally. LastSettingChange moves
        /// so pollers see the change.
        /// </summary>
        public void SetNotes(string text)
        {
            if (Config != null)
            {
                Config.SetNodeNotes(Path, text);
            }

            Notes = text;

            LastSettingChange = DateTime.Now;
        }

        /// <summary>
        /// Without recurse, returns a copy of the direct child list. With recurse, returns all
        /// descendants in pre-order, not including this node.
        /// </summary>
        public List<NodeHost> GetSubnodes(bool recurse=false)
        {
            if (!recurse)
                return Nodes.ToList();

            var nodes = new List<NodeHost>();
            foreach (var node in Nodes)
            {
                node.GetSubnodesLoop(nodes);
            }

            return nodes;
        }

        private void GetSubnodesLoop(List<NodeHost> list)
        {
            list.Add(this);

            foreach (var node in Nodes)
            {
                node.GetSubnodesLoop(list);
            }
        }

        /// <summary>
        /// Without recurse, returns the direct children's objects that are of type T. With recurse,
        /// returns every descendant's object of type T in pre-order, not including this node's own
        /// object.
        /// </summary>
        public List<T> GetSubobjects<T>(bool recurse = false) where T: NodeBase
        {
            if (!recurse)
            {
                return GetSubnodes().Where(x => x.NodeObject is T).Select(y => y.NodeObject).Cast<T>().ToList();                
            }

            var nodes = new List<T>();
            foreach (var subobject in GetSubnodes())
            {
                subobject.GetObjectLoop(nodes);
            }

            return nodes;
        }

        private void GetObjectLoop<T>(List<T> list) where T: NodeBase
        {
            if (NodeObject is T)
                list.Add((T)NodeObject);

            foreach (var node in Nodes)
            {
                node.GetObjectLoop(list);
            }
        }
    }
}
