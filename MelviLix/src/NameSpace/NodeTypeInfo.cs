/*
 * Describes a node type found by reflection and answers, through a shared NamespaceBrowser, which
 * controls, parent types, child types, task-usable values and templates belong to it. The
 * constructors record the assembly-qualified type name and the simple assembly name, and create
 * empty setting, value and function lists. Relations are stored as ';'-separated type-name strings
 * and matched by exact comparison against the browser's registered node and control types.
 * Templates are NodeHost objects read with BinaryFormatter from manifest resources of the node's
 * own assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Drawing;
using System.Web.Script.Serialization;

using MelviLix.Attributes;
using MelviLix.Helpers;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MelviLix.Data;

namespace MelviLix.NameSpace
{
    [Serializable()]
    public class NodeTypeInfo
    {
        /// <summary>
        /// Set only by the type-based constructors; the parameterless one leaves it null, so every
        /// lookup method below needs an instance built with one of those. ScriptIgnore keeps it out
        /// of JSON output.
        /// </summary>
        [ScriptIgnore()]
        private NamespaceBrowser mNameSpaceBrowser;

        public List<NodeSettingsInfo> NodeSettings { get; set; }
        public List<NodeValueInfo> NodeValues { get; set; }
        public List<NodeFunctionInfo> NodeFunctions { get; set; }

        public string NodeConfigPanel { get; set; }

        public NodeTypeInfo() { }

        /// <summary>
        /// Init runs first, then Name, Type and Assembly come from the reflected type. Type takes
        /// the form "Full.Name, AssemblyName", the same spelling that parent lists are matched
        /// against.
        /// </summary>
        public NodeTypeInfo(Type type, NamespaceBrowser nameSpaceBrowser, NodeInfo ni)
        {
            Init(ni);
            Name = type.Name;
            Type = type.FullName + ", " + type.Assembly.GetName().Name;
            Assembly = type.Assembly.GetName().Name;

            mNameSpaceBrowser = nameSpaceBrowser;
            NodeSettings = new List<NodeSettingsInfo>();
            NodeValues = new List<NodeValueInfo>();
            NodeFunctions = new List<NodeFunctionInfo>();
        }

        /// <summary>
        /// Skips Init, so every attribute-sourced field stays at its default, including
        /// DisplayName, which ToString returns.
        /// </summary>
        public NodeTypeInfo(Type type, NamespaceBrowser nameSpaceBrowser)
        {
            Name = type.Name;
            Type = type.FullName + ", " + type.Assembly.GetName().Name;
            Assembly = type.Assembly.GetName().Name;

            mNameSpaceBrowser = nameSpaceBrowser;
            NodeSettings = new List<NodeSettingsInfo>();
            NodeValues = new List<NodeValueInfo>();
            NodeFunctions = new List<NodeFunctionInfo>();
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Copies the node attribute's descriptive fields and flags. Name, Type, Assembly, the
        /// browser and the setting, value and function lists are not touched.
        /// </summary>
        public void Init(NodeInfo ni)
        {
            this.InDevelopment = ni.InDevelopment;
            this.DisplayName = ni.DisplayName;
            this.Info = ni.Info;
            this.Icon = ni.Icon;
            this.Description = ni.Description;
            this.Parents = ni.Parents;
            this.Controls = ni.Controls;
            this.UnsortedNode = ni.UnsortedNode;
            this.Movable = ni.Movable;
            this.IsObsolete = ni.IsObsolete;
            this.ConfigPanel = ni.ConfigPanel;
            this.ConfigStrip = ni.ConfigStrip;
            this.PreventDelete = ni.PreventDelete;
            this.PreventRename = ni.PreventRename;
            this.NodeIcon = ni.NodeIcon;
            this.FolderNode = ni.FolderNode;
            this.FileNode = ni.FileNode;
            this.FileTypeFilter = ni.FileTypeFilter;
            this.FileLoadOnAdd = ni.FileLoadOnAdd;
            this.Catergory = ni.Catergory;
            this.Templates = ni.Templates;
            this.DefaultTemplate = ni.DefaultTemplate;
            this.SystemNode = ni.SystemNode;
            this.AddWizard = ni.AddWizard;
        }

        public bool InDevelopment { get; set; }
        public bool IsObsolete { get; set; }
        public string DisplayName { get; set; }
        public string Info { get; set; }
        public string Icon { get; set; }
        public string Description { get; set; }
        public string Catergory { get; set; }
        public string Parents { get; set; }
        public bool UnsortedNode { get; set; }
        public bool Movable { get; set; }
        public bool PreventDelete { get; set; }
        public bool PreventRename { get; set; }
        public bool FolderNode { get; set; }
        public string ConfigPanel { get; set; }
        public string ConfigStrip { get; set; }
        public string AddWizard { get; set; }

        /// <summary>
        /// Splits Parents on ';' and trims each part; null or empty gives an empty list, and a
        /// trailing ';' adds an empty entry. A new list is built on every read.
        /// </summary>
        public List<string> NodeParents
        {
            get
            {
                List<string> list = new List<string>();
                if (!string.IsNullOrEmpty(Parents))
                {
                    foreach (string str in Parents.Split(new Char[] { ';' }))
                    {
                        list.Add(str.Trim());
                    }
                }
                return list;
            }
        }

        public string Controls { get; set; }

        /// <summary>
        /// Same parsing as NodeParents, applied to Controls; "A; B" gives "A" and "B".
        /// </summary>
        public List<string> NodeControls
        {
            get
            {
                List<string> list = new List<string>();
                if (!string.IsNullOrEmpty(Controls))
                {
                    foreach (string str in Controls.Split(new Char[] { ';' }))
                    {
                        list.Add(str.Trim());
                    }
                }
                return list;
            }
        }

        public bool NodeIcon { get; set; }
        public bool FileNode { get; set; }
        public string FileTypeFilter { get; set; }
        public bool FileLoadOnAdd { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Assembly { get; set; }

        public string IconPath
        {
            get
            {
                return "Images?assem=" + Assembly + "&path=" + Icon;
            }
        }

        public string Templates { get; set; }
        public string DefaultTemplate { get; set; }
        public bool SystemNode { get; set; }

        /// <summary>
        /// Looks up each entry of NodeControls in the browser and returns the results in that
        /// order.
        /// </summary>
        public List<ControlTypeInfo> GetAvailableControls()
        {
            List<ControlTypeInfo> list = new List<ControlTypeInfo>();
            foreach (string controlType in NodeControls)
            {
                list.Add((mNameSpaceBrowser.GetControlTypeInfo(controlType)));
            }
            return list;
        }

        /// <summary>
        /// For each value, resolves its single control type name; values whose control the browser
        /// does not know are left out. Text takes the value's caption while Name comes from the
        /// control. The ControlParents and NodeSettings lists are the control's own instances, not
        /// copies.
        /// </summary>
        public List<ValueControlTypeInfo> GetValueControls()
        {
            List<ValueControlTypeInfo> list = new List<ValueControlTypeInfo>();
            foreach (NodeValueInfo nvi in NodeValues)
            {
                ValueControlTypeInfo cti = new ValueControlTypeInfo();
                cti.ValueName = nvi.Name;
                ControlTypeInfo nti = mNameSpaceBrowser.GetControlTypeInfo(nvi.Controls);
                if (nti != null)
                {
                    cti.ControlParents = nti.ControlParents;
                    cti.Description = nti.Description;
                    cti.GeneralControl = nti.GeneralControl;
                    cti.Icon = nti.Icon;
                    cti.InDevelopment = nti.InDevelopment;
                    cti.Info = nti.Info;
                    cti.Name = nti.Name;
                    cti.Text = nvi.DisplayName;
                    cti.NodeSettings = nti.NodeSettings;
                    cti.Type = nti.Type;
                    list.Add(cti);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first MainValue-flagged value whose control resolves, passing over a flagged
        /// value with an unknown control. Failing that, it falls back to NodeValues[0]. For
        /// example, values A (flagged, unknown control) then B (flagged, known) give B.
        /// </summary>
        public ValueControlTypeInfo GetMainValueControl()
        {
            foreach (NodeValueInfo nvi in NodeValues)
            {
                if (nvi.MainValue)
                {
                    ValueControlTypeInfo cti = new ValueControlTypeInfo();
                    cti.ValueName = nvi.Name;
                    ControlTypeInfo nti = mNameSpaceBrowser.GetControlTypeInfo(nvi.Controls);
                    if (nti != null)
                    {
                        cti.ControlParents = nti.ControlParents;
                        cti.Description = nti.Description;
                        cti.GeneralControl = nti.GeneralControl;
                        cti.Icon = nti.Icon;
                        cti.InDevelopment = nti.InDevelopment;
                        cti.Info = nti.Info;
                        cti.Name = nti.Name;
                        cti.Text = nvi.DisplayName;
                        cti.NodeSettings = nti.NodeSettings;
                        cti.Type = nti.Type;
                        return cti;
                    }
                }
            }
            // The fallback takes the first value even if it was flagged and already failed above.
            // In that case, or when its control is unknown, the method returns null.
            if (this.NodeValues.Count > 0)
            {
                ValueControlTypeInfo cti = new ValueControlTypeInfo();
                cti.ValueName = NodeValues[0].Name;
                ControlTypeInfo nti = mNameSpaceBrowser.GetControlTypeInfo(NodeValues[0].Controls);
                if (nti == null) return null;

                cti.ControlParents = nti.ControlParents;
                cti.Description = nti.Description;
                cti.GeneralControl = nti.GeneralControl;
                cti.Icon = nti.Icon;
                cti.InDevelopment = nti.InDevelopment;
                cti.Info = nti.Info;
                cti.Name = nti.Name;
                cti.Text = NodeValues[0].DisplayName;
                cti.NodeSettings = nti.NodeSettings;
                cti.Type = nti.Type;
                return cti;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works like GetValueControls but over functions: the icon comes from the function's Image
        /// instead of the control's, and the caption goes into the derived DisplayName.
        /// </summary>
        public List<FunctionControlTypeInfo> GetFunctionControls()
        {
            List<FunctionControlTypeInfo> list = new List<FunctionControlTypeInfo>();
            foreach (NodeFunctionInfo nfi in NodeFunctions)
            {
                FunctionControlTypeInfo cti = new FunctionControlTypeInfo();
                cti.FunctionName = nfi.Name;
                ControlTypeInfo nti = mNameSpaceBrowser.GetControlTypeInfo(nfi.Controls);
                if (nti != null)
                {
                    cti.ControlParents = nti.ControlParents;
                    cti.Description = nti.Description;
                    cti.GeneralControl = nti.GeneralControl;
                    cti.Icon = nfi.Image;
                    cti.InDevelopment = nti.InDevelopment;
                    cti.Info = nti.Info;
                    cti.Name = nti.Name;
                    cti.NodeSettings = nti.NodeSettings;
                    cti.Type = nti.Type;
                    cti.DisplayName = nfi.DisplayName;
                    list.Add(cti);
                }
            }
            return list;
        }

        /// <summary>
        /// Resolves each parent name through the browser and drops the ones it does not know.
        /// </summary>
        public List<NodeTypeInfo> GetAvailableParents()
        {
            List<NodeTypeInfo> list = new List<NodeTypeInfo>();
            foreach (string controlType in NodeParents)
            {
                NodeTypeInfo nti = (mNameSpaceBrowser.GetNodeTypeInfo(controlType));
                if (nti != null)
                {
                    list.Add(nti);
                }
            }
            return list;
        }

        /// <summary>
        /// Scans every node type the browser holds and keeps those whose NodeParents contain this
        /// Type exactly, with case counting. A node that lists this type twice is added twice.
        /// </summary>
        public List<NodeTypeInfo> GetAvailableSubObjects()
        {
            List<NodeTypeInfo> list = new List<NodeTypeInfo>();
            foreach (NodeTypeInfo nti in mNameSpaceBrowser.Nodes)
            {
                foreach (string parent in nti.NodeParents)
                {
                    if (parent == Type)
                        list.Add(nti);
                }
            }
            return list;
        }

        /// <summary>
        /// Functions whose FunctionTaskRun flag is set, kept in list order.
        /// </summary>
        public List<NodeFunctionInfo> GetTaskFunctions()
        {
            List<NodeFunctionInfo> list = new List<NodeFunctionInfo>();
            foreach (NodeFunctionInfo vi in NodeFunctions)
            {
                if (vi.FunctionTaskRun)
                    list.Add(vi);
            }
            return list;
        }

        /// <summary>
        /// Values tasks may read, narrowed to the given type names; PropertyContainsCompatibleType
        /// decides how null and empty lists behave.
        /// </summary>
        public List<NodeValueInfo> GetTaskReadableProperties(List<string> supportedTypes)
        {
            List<NodeValueInfo> list = new List<NodeValueInfo>();
            foreach (NodeValueInfo vi in NodeValues)
            {
                if (vi.ValueTaskReadable &&
                    PropertyContainsCompatibleType(vi, supportedTypes))
                    list.Add(vi);
            }
            return list;
        }

        public List<NodeValueInfo> GetTaskWritableProperties(List<string> supportedTypes)
        {
            List<NodeValueInfo> list = new List<NodeValueInfo>();
            foreach (NodeValueInfo vi in NodeValues)
            {
                if (vi.ValueTaskWritable &&
                    PropertyContainsCompatibleType(vi, supportedTypes))
                    list.Add(vi);
            }
            return list;
        }

        /// <summary>
        /// A value must carry both task flags and a compatible type to be included.
        /// </summary>
        public List<NodeValueInfo> GetTaskReadableAndWritableProperties(List<string> supportedTypes)
        {
            List<NodeValueInfo> list = new List<NodeValueInfo>();
            foreach (NodeValueInfo vi in NodeValues)
            {
                if (vi.ValueTaskWritable && vi.ValueTaskReadable && 
                    PropertyContainsCompatibleType(vi, supportedTypes))
                    list.Add(vi);
            }
            return list;
        }

        /// <summary>
        /// A null list accepts every value and an empty list accepts none. Matching is exact on the
        /// Type string, so a name with an assembly suffix does not match the bare name.
        /// </summary>
        private bool PropertyContainsCompatibleType(NodeValueInfo propertyInfo, List<string> compatibleTypes)
        {
            if (compatibleTypes == null) return true;
            foreach (string s in compatibleTypes)
            {
                if (propertyInfo.Type == s)
                    return true;
            }
            return false;
        }
         
        /// <summary>
        /// Control counterpart of GetAvailableSubObjects: keeps each registered control whose
        /// ControlParents contains this Type, once per matching entry. Each control's
        /// ControlParents must be non-null, which the type-based ControlTypeInfo constructor
        /// ensures.
        /// </summary>
        public List<ControlTypeInfo> GetControlSubControls()
        {
            List<ControlTypeInfo> list = new List<ControlTypeInfo>();
            foreach (ControlTypeInfo nti in mNameSpaceBrowser.Controls)
            {
                foreach (string parent in nti.ControlParents)
                {
                    if (parent == Type)
                        list.Add(nti);
                }
            }
            return list;
        }

        /// <summary>
        /// Null when no default template is named. The resource name is
        /// "&lt;Assembly&gt;.Templates.&lt;name&gt;.norsavan", for example
        /// "MyPlugin.Templates.Basic.norsavan".
        /// </summary>
        public NodeHost GetDefaultTemplate()
        {
            if (string.IsNullOrEmpty(DefaultTemplate)) return null;
            // Assemblies is indexed by the same simple assembly name stored in Assembly, which
            // also prefixes the resource name. The binder is set before Deserialize so type
            // resolution goes through it, and the result is cast to NodeHost.
            using (Stream fs = mNameSpaceBrowser.Assemblies[Assembly].GetManifestResourceStream(Assembly + ".Templates." + DefaultTemplate + ".norsavan"))
            {
                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new TypeNameConverter();
                return (NodeHost)bFormatter.Deserialize(fs);
            }
        }

        /// <summary>
        /// Templates holds one name, or several separated by ';'. With a ';', names are trimmed and
        /// empty ones dropped, so "Basic; Extra;" loads Basic and Extra. Without one, the whole
        /// string is a single name, and null or empty gives an empty list. Each name maps to a
        /// resource as in GetDefaultTemplate.
        /// </summary>
        public List<NodeHost> GetNodeTemplates()
        {
            List<NodeHost> templates = new List<NodeHost>();
            Assembly assembly = mNameSpaceBrowser.Assemblies[Assembly];

            if (Templates == null) return templates;

            if (Templates.Contains(";"))
            {
                foreach (string templateName in Templates.Split(';').Select(t => t.Trim()).Where(t => t.Length > 0))
                {
                    using (Stream fs = assembly.GetManifestResourceStream(Assembly + ".Templates." + templateName + ".norsavan"))
                    {
                        BinaryFormatter bFormatter = new BinaryFormatter();
                        bFormatter.Binder = new TypeNameConverter();
                        NodeHost template = (NodeHost)bFormatter.Deserialize(fs);
                        templates.Add(template);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Templates))
            {
                // In the single-name case the string is used as written, with no trimming, unlike
                // the split branch.
                using (Stream fs = assembly.GetManifestResourceStream(Assembly + ".Templates." + Templates + ".norsavan"))
                {
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    bFormatter.Binder = new TypeNameConverter();
                    NodeHost template = (NodeHost)bFormatter.Deserialize(fs);
                    templates.Add(template);
                }
            }

            return templates;
        }
    }
}
