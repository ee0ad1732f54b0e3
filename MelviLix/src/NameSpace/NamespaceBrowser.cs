/*
 * Builds a catalog of plugin node types, theme controls and translation tables by loading
 * assemblies from disk and reflecting over their types and attributes, then answers tree and UI
 * questions from that catalog. LoadPluginsServer or LoadPluginsConfig must run first: each resets
 * every list and the assembly dictionary, reads the available languages, and passes each file to
 * OpenFile. OpenFile keeps only assemblies that PluginInfo reports as plugins, then hands them to
 * LoadAssembly for translations and to LoadPlugin for type metadata. The query methods (sub-object
 * lookups, compatibility checks, control support, Translate, GetTranslations) all read the Nodes,
 * Controls and Translations lists filled during loading. The two static Convert methods stand
 * apart, reflecting on a type named by an assembly-qualified string to build SettingData lists.
 */
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using System.Threading;
using MelviLix.Helpers;
using System.Resources;
using System.Web.Script.Serialization;

using System.Globalization;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;


namespace MelviLix.NameSpace{
    [Serializable]
    public class NamespaceBrowser
    {
        /// <summary>
        /// JavaScriptSerializer skips members marked ScriptIgnore, so Plugins, Assemblies and
        /// GeneralControls stay out of serialized output while Nodes, Controls and Translations are
        /// included.
        /// </summary>
        [ScriptIgnore]
        public List<PluginInfo> Plugins { get; set; }
        /// <summary>
        /// LoadPlugin adds one entry for each non-obsolete NodeBase subclass. Every lookup by type
        /// string below scans this list in order and takes the first match.
        /// </summary>
        public List<NodeTypeInfo> Nodes { get; set; }
        public List<ControlTypeInfo> Controls { get; set; }

        /// <summary>
        /// Passed to each AssemblyTranslations. Both loaders assign it before loading any assembly,
        /// so LoadAssembly depends on one of them having run first.
        /// </summary>
        List<CultureInfo> Languages { get; set; }
        public List<AssemblyTranslations> Translations { get; set; }

        /// <summary>
        /// Keyed by simple assembly name. Add throws on a second assembly with the same name, the
        /// catch in LoadAssembly swallows it, and that assembly then adds no translation table.
        /// </summary>
        [ScriptIgnore]
        public Dictionary<string, Assembly> Assemblies { get; set; }

        [ScriptIgnore]
        public List<ControlTypeInfo> GeneralControls
        {
            // Builds a new list on every read. It keeps the controls that LoadPlugin flagged as
            // general, meaning types that also implement IThemeControlOther.
            get
            {
                List<ControlTypeInfo> ret = new List<ControlTypeInfo>();
                foreach (var c in Controls)
                    if (c.GeneralControl)
                        ret.Add(c);
                return ret;
            }
        }
        /// <summary>
        /// Any exception from loading the file or building PluginInfo is swallowed, so an
        /// unreadable or non-.NET DLL is skipped silently and the directory scan carries on.
        /// </summary>
        void OpenFile(string path)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(path);
                PluginInfo pi = new PluginInfo(assembly);

                // Assemblies that are not plugins return here and add neither translations nor
                // types.
                if (!pi.IsPlugin)
                    return;

                LoadAssembly(assembly);   
                LoadPlugin(assembly, pi, path);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads the resource base name "&lt;AssemblyName&gt;.Properties.Localization", so for an
        /// assembly named Foo it looks for "Foo.Properties.Localization". The table is kept only if
        /// it yields at least one item, so an assembly without those resources leaves Translations
        /// unchanged.
        /// </summary>
        void LoadAssembly(Assembly asm)
        {
            try { 
            Assemblies.Add(asm.GetName().Name, asm);

                // The ResourceManager constructor does not look up any resources. A missing
                // resource shows up only when AssemblyTranslations reads from it, and the catch
                // below swallows any failure there.
                ResourceManager Resources = new ResourceManager(asm.GetName().Name + ".Properties.Localization", asm);
                AssemblyTranslations a = new AssemblyTranslations(asm.GetName().Name, Resources, Languages);
                if (a.Items.Count > 0) Translations.Add(a);

            
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Records the plugin, then scans its types. NodeBase subclasses become NodeTypeInfo
        /// entries with their settings, values and functions. Concrete IThemeControl types become
        /// ControlTypeInfo entries.
        /// </summary>
        void LoadPlugin(Assembly asm,PluginInfo ai, string path)
        {
            try {

                // FileName holds only the file-name part, while ServerPath keeps the full path as
                // given.
                ai.FileName = System.IO.Path.GetFileName(path);
                ai.ServerPath = path;

            FileInfo fi = new FileInfo(path);
            // CreationTime receives the file's last write time in UTC, not its creation time.
            ai.CreationTime = fi.LastWriteTimeUtc;

                // The plugin is listed before its types are scanned, so it stays listed even if
                // every type fails.
                Plugins.Add(ai);

                Type[] asmTypes = new Type[0];
                try
                {
                    // If some types cannot be loaded, GetTypes throws ReflectionTypeLoadException.
                    // Its Types array holds the loaded types and null where loading failed, and
                    // the null check below skips those slots.
                    asmTypes = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    asmTypes = ex.Types;
                }

                foreach (Type t in asmTypes)
                {
                    // The try wraps each type separately, so a failing type is logged and the
                    // remaining types are still scanned.
                    try {
                        if (t == null) continue;

                    // IsSubclassOf matches direct and indirect subclasses but not NodeBase itself.
                    if (t.IsSubclassOf(typeof(MelviLix.Plugin.NodeBase)))
                    {
                        // A default entry is built first. Each NodeInfo attribute found replaces
                        // it, so with several NodeInfo attributes the last one in the array wins.
                        NodeTypeInfo eti = new NodeTypeInfo(t, this);
                        var atti = t.GetCustomAttributes(true);
                        var obsolete = false;
                        for (int m = 0; m < atti.Length; m++)
                        {
                            if (atti[m] is MelviLix.Attributes.NodeInfo)
                            {
                                MelviLix.Attributes.NodeInfo ni = (MelviLix.Attributes.NodeInfo)atti[m];
                                obsolete = ni.IsObsolete;
                                eti = new NodeTypeInfo(t, this, ni);
                            }
                        }
                        if (obsolete)
                        {
                            // continue goes to the next type, so an obsolete node type is never
                            // added and is also never tested as a theme control below.
                            continue;
                        }
                        // Base-class properties come first, so settings and values are listed from
                        // the parent down to the child.
                        var properties = GetOrderedProperties(t);

                        foreach (PropertyInfo pi in properties)
                        {
                            NodeSettingsInfo pv = new NodeSettingsInfo();
                            var atts = pi.GetCustomAttributes(true);
                            var settings = false;
                            foreach (var att in atts)
                            {
                                if (att is MelviLix.Attributes.SettingInfo)
                                {
                                    // A property yields at most one setting. With several
                                    // SettingInfo attributes, each replaces pv and the last one is
                                    // kept.
                                    pv = new NodeSettingsInfo(pi.Name, (MelviLix.Attributes.SettingInfo)att, pi);
                                    if (string.IsNullOrEmpty(pv.DisplayName))
                                        pv.DisplayName = pi.Name;

                                    // Stored as "FullName, AssemblyName", the assembly-qualified
                                    // form Type.GetType accepts. For example, an int property
                                    // gives "System.Int32, mscorlib" on .NET Framework.
                                    pv.Type = pi.PropertyType.FullName + ", " + pi.PropertyType.Assembly.GetName().Name;
                                    settings = true;
                                }
                            }
                            if (settings)
                                eti.NodeSettings.Add(pv);
                        }


                        // Unlike settings, each ValueInfo attribute on a property adds its own
                        // entry. A missing DisplayName is filled in on the attribute before
                        // NodeValueInfo is built from it.
                        foreach (PropertyInfo pi in properties)
                        {
                                var atts = pi.GetCustomAttributes(true);
                                for (int m = 0; m < atts.Length; m++)
                                {
                                    if (atts[m] is MelviLix.Attributes.ValueInfo)
                                    {
                                        MelviLix.Attributes.ValueInfo vi = (MelviLix.Attributes.ValueInfo)atts[m];
                                        if (string.IsNullOrEmpty(vi.DisplayName))
                                            vi.DisplayName = pi.Name;
                                        NodeValueInfo pv = new NodeValueInfo(pi.Name, vi, pi);

                                        pv.Type = pi.PropertyType.FullName + ", " + pi.PropertyType.Assembly.GetName().Name;
                                        eti.NodeValues.Add(pv);
                                    }
                                }
                        }

                        // GetMethods returns public instance and static methods, including
                        // inherited ones, so functions marked in a base class also appear on every
                        // subclass.
                        MethodInfo[] methodinfos = t.GetMethods();
                        foreach (MethodInfo mi in methodinfos)
                        {
                            var atts = mi.GetCustomAttributes(true);
                            foreach (var att in atts)
                            {
                                // The try wraps each attribute, so a failure while describing one
                                // function is logged and that function is dropped without losing
                                // the node type.
                                try { 
                                if (att is MelviLix.Attributes.FunctionInfo)
                                {
                                    MelviLix.Attributes.FunctionInfo vi = (MelviLix.Attributes.FunctionInfo)att;
                                    if (string.IsNullOrEmpty(vi.DisplayName))
                                        vi.DisplayName = mi.Name;
                                    NodeFunctionInfo pv = new NodeFunctionInfo(mi.Name, vi, mi);                                  

                                    ParameterInfo[] pis = mi.GetParameters();
                                    ParameterTypeInfo[] pts = new ParameterTypeInfo[pis.Length];
                                    for (int x = 0; x < pis.Length; x++)
                                    {
                                        ParameterTypeInfo pti = new ParameterTypeInfo();
                                        pti.Name = pis[x].Name;
                                        // Each parameter type uses the same "FullName,
                                        // AssemblyName" format as settings and values.
                                        pti.Type = pis[x].ParameterType.FullName + ", " + pis[x].ParameterType.Assembly.GetName().Name;

                                        pts[x] = pti;
                                    }
                                    pv.Parameters = pts;
                                    eti.NodeFunctions.Add(pv);
                                }
                            }
                            catch (Exception ex)
                            {
                                    Console.WriteLine("Error browsing type:" + t+". "+ex);
                                }
                            }
                        }

                        // Reached only if nothing above threw. An exception partway through drops
                        // the whole node type at the outer catch.
                        Nodes.Add(eti);
                    
                    }
                    
                    // This is a separate if, not an else, so a NodeBase subclass that also
                    // implements IThemeControl goes into both lists. The IsAbstract test also
                    // excludes the interface itself, which IsAssignableFrom would otherwise
                    // accept.
                    if (typeof(MelviLix.Interfaces.IThemeControl).IsAssignableFrom(t) && !t.IsAbstract)
                    {

                        ControlTypeInfo eti = new ControlTypeInfo(t);
                        if (typeof(MelviLix.Interfaces.IThemeControlOther).IsAssignableFrom(t))
                        {
                            eti.GeneralControl = true;
                        }
                            // Name is the short type name without namespace. The attribute fields
                            // below may stay unset when neither attribute is present.
                            eti.Name = t.Name;

                        var atti = t.GetCustomAttributes(true);
                        for (int m = 0; m < atti.Length; m++)
                        {
                            // ControlInfo and NodeInfo write the same fields, so whichever comes
                            // later in the attribute array wins. Only ControlInfo sets Obsolete
                            // and HasTemplates.
                            if (atti[m] is MelviLix.Attributes.ControlInfo)
                            {
                                MelviLix.Attributes.ControlInfo ni = (MelviLix.Attributes.ControlInfo)atti[m];
                                eti.DisplayName = ni.DisplayName;
                                eti.Info = ni.Info;
                                eti.Description = ni.Description;
                                eti.Obsolete = ni.Obsolete;
                                eti.InDevelopment = ni.InDevelopment;
                                eti.Icon = ni.Icon;
                                eti.ControlParents = ni.NodeParents;
                                eti.HasTemplates = ni.HasTemplates;
                            }
                            else if (atti[m] is MelviLix.Attributes.NodeInfo)
                            {
                                MelviLix.Attributes.NodeInfo ni = (MelviLix.Attributes.NodeInfo)atti[m];
                                eti.DisplayName = ni.DisplayName;
                                eti.Info = ni.Info;
                                eti.Description = ni.Description;
                                eti.InDevelopment = ni.InDevelopment;
                                // No obsolete for control but useing same attribute
                                eti.Icon = ni.Icon;
                                eti.ControlParents = ni.NodeParents;
                            }
                        }

                        // Here each SettingInfo attribute adds its own entry. In the node loop,
                        // several SettingInfo attributes on one property collapse to the last one.
                        var properties = GetOrderedProperties(t);
                        foreach (PropertyInfo pi in properties)
                        {
                            var atts = pi.GetCustomAttributes(true);
                            for (int m = 0; m < atts.Length; m++)
                            {
                                if (atts[m] is MelviLix.Attributes.SettingInfo)
                                {
                                    NodeSettingsInfo pv = new NodeSettingsInfo(pi.Name, (MelviLix.Attributes.SettingInfo)atts[m], pi);
                                    pv.Type = pi.PropertyType.FullName + ", " + pi.PropertyType.Assembly.GetName().Name;
                                    if (string.IsNullOrEmpty(pv.DisplayName))
                                        pv.DisplayName = pi.Name;
                                    eti.NodeSettings.Add(pv);
                                }
                            }
                        }

                        // Obsolete controls are fully built and then dropped, so only non-obsolete
                        // controls reach Controls.
                        if (!eti.Obsolete)
                            Controls.Add(eti);
                    }
                }
                    catch (Exception ex)
                    {
                        // Logs the type and exception, then moves on to the next type.
                        Console.WriteLine("Error browsing type:" + t + ". " + ex);
                    }
                }
            }

           
            
            catch (Exception)
            {
            }

         }


        // Order properties from the parents to the children
        public static IEnumerable<PropertyInfo> GetOrderedProperties(Type type)
        {
            // Maps each type in the inheritance chain to its depth: the type itself is 0, its base
            // 1, and so on up to System.Object. For C : B : A, that gives C=0, B=1, A=2, object=3.
            var lookup = new Dictionary<Type, int>();
            int i = 0;
            lookup[type] = i++;
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                lookup[t] = i;
                ++i;
            }

            // Sorting by descending depth puts A's properties before B's, and B's before C's.
            // OrderByDescending is stable, so properties with the same declaring type keep their
            // GetProperties order.
            return type.GetProperties()
                .OrderByDescending(prop => lookup[prop.DeclaringType]);
        }
        

        /// <summary>
        /// Rebuilds the whole catalog from every DLL in one directory. The calls are not wrapped
        /// here, so if either named base assembly cannot be resolved, the exception reaches the
        /// caller.
        /// </summary>
        public void LoadPluginsServer(string path)
        {
            Plugins = new List<PluginInfo>();
            Nodes = new List<NodeTypeInfo>();
            Controls = new List<ControlTypeInfo>();

            Translations = new List<AssemblyTranslations>();
            Assemblies = new Dictionary<string, Assembly>();

            Languages = AvailableLanguages.GetAvailableLanguages();

            // The two named assemblies go through LoadAssembly only. Their translation tables are
            // registered, but their types are not scanned into Nodes or Controls.
            LoadAssembly(Assembly.Load("NORSAVANWeb"));
            LoadAssembly(Assembly.Load("NORSAVANImages"));

            List<string> myList = new List<string>();
            // GetFiles searches only the top directory and does not guarantee any order, so plugin
            // order in the lists follows the file system.
            string[] a = Directory.GetFiles(path, "*.dll");
            myList.AddRange(a);
            for (int i = 0; i < myList.Count;i++)
            {
                // The two DLLs are excluded by substring match on the full path, so any path
                // containing either name is never opened.
                if (!myList[i].Contains("Knx.Falcon.dll") && !myList[i].Contains("Knx.Falcon.UsbAccessWindows.dll")) // Fix for running nodes from source.
                    OpenFile(myList[i]);
            }
        }

        /// <summary>
        /// Rebuilds the catalog from only the files named by serverPlugins, looked up by FileName
        /// under path. The two base assemblies are not loaded here, and a missing file is skipped
        /// silently by OpenFile.
        /// </summary>
        public void LoadPluginsConfig(string path, List<PluginInfo> serverPlugins)
        {
            Plugins = new List<PluginInfo>();
            Nodes = new List<NodeTypeInfo>();
            Controls = new List<ControlTypeInfo>();

            Translations = new List<AssemblyTranslations>();
            Assemblies = new Dictionary<string, Assembly>();

            Languages = AvailableLanguages.GetAvailableLanguages();

            foreach (PluginInfo row in serverPlugins)
            {
                OpenFile(path + Path.DirectorySeparatorChar + row.FileName); 
            }          
        }




        /// <summary>
        /// Returns true when GetAvailableSubObjects finds at least one allowed child type for the
        /// node.
        /// </summary>
        public bool CheckIfObjectCanBeAddedToTree(NodeHost node)
        {
            if (GetAvailableSubObjects(node).Count > 0) return true;
            return false;
        }
        

        public List<NodeTypeInfo> GetAvailableSubObjects(NodeHost node)
        {
            // Direct matches are node types that list this node's type among their parents. A type
            // that lists the same parent twice appears twice.
            var retList = Nodes.SelectMany(current => current.NodeParents, (current, parent) => new {current,parent})
                                          .Where(a => a.parent == node.NodeObjectType)
                                          .Select(a => a.current)
                                          .ToList();

            // Suffix tests on the node's type string. Any type ending in none of the three
            // suffixes counts as a plugin type (add).
            bool dev = node.NodeObjectType.EndsWith("RenriLia.Tasks");
            bool theme = node.NodeObjectType.EndsWith("NORSAVANTheme");            
            bool general = node.NodeObjectType.EndsWith("DorroFen");
            bool add = (!dev && !theme && !general);

            // Device folders accept device types, task types and the two theme nodes. Task folders
            // accept tasks and the two theme nodes. Other types ending in "DorroFen" or
            // "NORSAVANTheme" get only their direct matches, while plugin types and types ending
            // in "RenriLia.Tasks" also get tasks and the theme nodes.
            if (node.NodeObjectType == "DorroFen.DevicesFolder, DorroFen" || node.NodeObjectType == "DorroFen.Devices, DorroFen")
            {
                GetAllDevices(retList);
                GetAllTasks(retList);
                GetAllControls(retList);
                return retList;
            }
            else if (node.NodeObjectType == "DorroFen.TasksFolder, DorroFen" || node.NodeObjectType == "DorroFen.Tasks, DorroFen")
            {
                GetAllTasks(retList);
                GetAllControls(retList);          
                return retList;
            }
            else if (add)
            {
                GetAllTasks(retList);
                GetAllControls(retList);
            }
            else if (dev)
            {
                GetAllTasks(retList);
                GetAllControls(retList);
            }
            return retList;
        }

        /// <summary>
        /// Appends every node type that lists the Tasks folder among its parents, skipping entries
        /// already in the list.
        /// </summary>
        void GetAllTasks(List<NodeTypeInfo> retList)
        {
            foreach(var c in Nodes)
            {
                foreach(var t in c.NodeParents)
                {
                    if (t == "DorroFen.Tasks, DorroFen")
                    {
                        if (!retList.Contains(c))
                            retList.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Same as GetAllTasks, but for node types whose parents include the Devices folder.
        /// </summary>
        void GetAllDevices(List<NodeTypeInfo> retList)
        {
            foreach (var c in Nodes)
            {
                foreach (var t in c.NodeParents)
                {
                    if (t == "DorroFen.Devices, DorroFen")
                    {
                        if (!retList.Contains(c))
                            retList.Add(c);
                    }
                }
            }
        }

        void GetAllControls(List<NodeTypeInfo> retList)
        {
            // GetNodeTypeInfo returns null when the type is not loaded, and such entries are not
            // added to the list.
            var panelNode = GetNodeTypeInfo("NORSAVANTheme.Nodes.PanelNode, NORSAVANTheme");
            if (panelNode != null) retList.Add(panelNode);
            var controlNode = GetNodeTypeInfo("NORSAVANTheme.Nodes.NodeControlNode, NORSAVANTheme");
            if (controlNode != null) retList.Add(controlNode);
        }
                
        /// <summary>
        /// Unlike the NodeHost overload, this one adds only direct parent matches and skips the
        /// folder-based extras. A type listing the parent twice is added twice.
        /// </summary>
        public List<NodeTypeInfo> GetAvailableSubObjects(string parentType)
        {
            var retList = new List<NodeTypeInfo>();
            foreach(var c in Nodes)
            {
                foreach(var t in c.NodeParents)
                {
                    if (t == parentType)
                        retList.Add(c);
                }
            }
            return retList;
        }

        /// <summary>
        /// Matches only on the first declared parent, and skips types that name themselves as their
        /// first parent or are marked InDevelopment.
        /// </summary>
        public List<NodeTypeInfo> GetAvailableSubObjectsWithFirstType(string type)
        {
            var retList = new List<NodeTypeInfo>();
            foreach (var c in Nodes)
            {
                if (c.NodeParents.Count > 0)
                { 
                    var fType = c.NodeParents.First();
                    if (fType == type && fType!=c.Type && !c.InDevelopment)
                        retList.Add(c);
                }
            }

            // Fix for Core Folder. The first entry in a folder must be the first folder shown. Created in Core
            // so the Icon is set correctly in client and server

            if ("DorroFen.Building, DorroFen" == type)
            {
                // For these two folder types, the computed list is discarded and a fixed ordered
                // list is returned instead. Each entry is whatever GetNodeTypeInfo returns, which
                // is null for a type not in Nodes.
                return new List<NodeTypeInfo>()
               {
                  GetNodeTypeInfo("DorroFen.General, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Devices, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Tasks, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Themes, DorroFen"),
               };
            }
            else if ("DorroFen.General, DorroFen" == type)
            {
                return new List<NodeTypeInfo>()
               {
                  GetNodeTypeInfo("DorroFen.Users, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Messaging, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Translations, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Templates, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Media, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Time, DorroFen"),
                  GetNodeTypeInfo("DorroFen.Sun, DorroFen"),
                   GetNodeTypeInfo("DorroFen.Sources, DorroFen")
               };
            }

            return retList;
        }

        /// <summary>
        /// Applies the template rule first, then accepts the child only if its type is among the
        /// types GetAvailableSubObjects allows under the parent.
        /// </summary>
        public bool CheckObjectCompatibility(NodeHost subNode, NodeHost parentNode)
        {
            // Only allow Control template folders in same type folders
            if (subNode.NodeObjectType == "DorroFen.Template.ControlTemplate, DorroFen" && 
                parentNode.NodeObjectType == "DorroFen.Template.ControlType, DorroFen")
            {
                // Both settings are cast to string and compared by value, so two null settings
                // count as equal and the check passes.
                var templateType = subNode.GetSetting("Type");
                var parentType = parentNode.GetSetting("Type");
                if ((string)templateType != (string)parentType)                  
                return false;
            }
                                
            var types = GetAvailableSubObjects(parentNode);
            foreach (var t in types)
            {
                if (t.Type == subNode.NodeObjectType)
                    return true;
            }
            return false;
        }

        public bool ObjectSupportsControls(string objectType)
        {
            // objectType must be a loaded node type: GetNodeTypeInfo returns null otherwise and
            // the next line throws.
            var nti = GetNodeTypeInfo(objectType);
            if (nti.NodeControls.Count > 0) return true;
            foreach(var c in nti.NodeValues)
            {
                if (!string.IsNullOrEmpty(c.Controls)) return true;
            }
            // Any node with at least one function returns true here, whether or not any function
            // names controls.
            if (nti.NodeFunctions.Count > 0)
            {
                foreach (var c in nti.NodeFunctions)
                {
                    if (!string.IsNullOrEmpty(c.Controls)) return true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares uiType for exact string equality against the type's control list and against
        /// each value's and function's Controls string, taken as a whole. Like
        /// ObjectSupportsControls, it throws for a type not in Nodes.
        /// </summary>
        public bool ObjectSupportsControlType(string objectType, string uiType)
        {
            var ret = GetNodeTypeInfo(objectType);
            if (ret.NodeControls.Count>0)
            {
                foreach (var c in ret.NodeControls)
                {
                    if (c == uiType) return true;
                }
            }

            foreach (var c in ret.NodeValues)
            {
                if (c.Controls == uiType) return true;               
            }
            foreach(var c in ret.NodeFunctions)
            {
                if (c.Controls == uiType) return true;
            }
            return false;
        }

        /// <summary>
        /// Linear scan returning the first control with this exact type string, or null.
        /// </summary>
        public ControlTypeInfo GetControlTypeInfo(string type)
        {
            foreach (ControlTypeInfo c in Controls)
            {
                if (c.Type == type)
                    return c;             
            }
            return null;
        }

        /// <summary>
        /// Linear scan returning the first node type with this exact type string, or null.
        /// </summary>
        public NodeTypeInfo GetNodeTypeInfo(string type)
        {
            foreach (NodeTypeInfo c in Nodes)
            {
                if (c.Type == type)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Describes each attributed property of the named type as a SettingData bound to
        /// nodeObject. Properties keep GetProperties order, not the base-first order
        /// GetOrderedProperties gives.
        /// </summary>
        public static List<SettingData> ConvertObjectToSettings(object nodeObject, string nodeObjectType)
        {
            // Type.GetType needs the assembly-qualified form "Namespace.Type, Assembly". It
            // returns null for an unresolvable name, and the next line then throws.
            var t = Type.GetType(nodeObjectType);
            var properties = t.GetProperties();

            List<SettingData> ret = new List<SettingData>();

            foreach (PropertyInfo pi in properties)
            {
                NodeSettingsInfo pv = new NodeSettingsInfo();
                var atts = pi.GetCustomAttributes(true);
                bool add = false;
                for (int m = 0; m < atts.Length; m++)
                {
                    if (atts[m] is MelviLix.Attributes.SettingInfo)
                    {
                        add = true;
                        // SettingInfo replaces pv entirely, so Category, Description or
                        // DefaultValue taken from attributes earlier in the array are lost. Only
                        // attributes after it add to the new descriptor.
                        pv = new NodeSettingsInfo(pi.Name, (MelviLix.Attributes.SettingInfo)atts[m], pi);
                        if (string.IsNullOrEmpty(pv.DisplayName))
                            pv.DisplayName = pi.Name;
                    }
                    else if (atts[m] is CategoryAttribute)
                    {
                        add = true;
                        var cat = (CategoryAttribute)atts[m];
                        pv.Category = cat.Category;
                    }
                    else if (atts[m] is DescriptionAttribute)
                    {
                        add = true;
                        var cat = (DescriptionAttribute)atts[m];
                        pv.Description = cat.Description;
                    }
                    else if (atts[m] is MelviLix.Validators.IValidationAttribute)
                    {                      
                        // A validator or editor attribute alone does not set add, so a property
                        // carrying only those is left out.
                        pv.Validator = atts[m].GetType().FullName + ", "+ atts[m].GetType().Assembly.GetName().Name;
                    }
                    else if (atts[m] is System.ComponentModel.EditorAttribute)
                    {                      
                        pv.Editor = (((EditorAttribute)atts[m])).EditorTypeName;
                    }
                    else if (atts[m] is DefaultValueAttribute)
                    {
                        add = true;
                        var cat = (DefaultValueAttribute)atts[m];
                        pv.DefaultValue = cat.Value;
                    }
                }

                if (add)
                {
                    // Name is set again here because pv may still be the empty descriptor when
                    // only Category, Description or DefaultValue attributes were found.
                    pv.Name = pi.Name;
                    pv.Type = pi.PropertyType.FullName + ", " + pi.PropertyType.Assembly.GetName().Name;
                    SettingData s = new SettingData(pv, nodeObject);
                    ret.Add(s);
                }
            }
            return ret;
        }

        /// <summary>
        /// Same attribute handling as ConvertObjectToSettings, but each SettingData is bound to a
        /// fresh instance of the type and then given the matching value from newSettings. Keys that
        /// match no attributed property are ignored.
        /// </summary>
        public static List<SettingData> ConvertDictionaryToSettings(Dictionary<string,object> newSettings, string nodeObjectType)
        {
            var t = Type.GetType(nodeObjectType);
            var properties = t.GetProperties();

            List<SettingData> ret = new List<SettingData>();

            foreach (PropertyInfo pi in properties)
            {
                NodeSettingsInfo pv = new NodeSettingsInfo();
                var atts = pi.GetCustomAttributes(true);
                bool add = false;
                for (int m = 0; m < atts.Length; m++)
                {
                    if (atts[m] is MelviLix.Attributes.SettingInfo)
                    {
                        add = true;
                        pv = new NodeSettingsInfo(pi.Name, (MelviLix.Attributes.SettingInfo)atts[m], pi);
                        if (string.IsNullOrEmpty(pv.DisplayName))
                            pv.DisplayName = pi.Name;
                    }
                    else if (atts[m] is CategoryAttribute)
                    {
                        add = true;
                        var cat = (CategoryAttribute)atts[m];
                        pv.Category = cat.Category;
                    }
                    else if (atts[m] is DescriptionAttribute)
                    {
                        add = true;
                        var cat = (DescriptionAttribute)atts[m];
                        pv.Description = cat.Description;
                    }
                    else if (atts[m] is MelviLix.Validators.IValidationAttribute)
                    {
                        pv.Validator = atts[m].GetType().FullName + ", " + atts[m].GetType().Assembly.GetName().Name;
                    }
                    else if (atts[m] is System.ComponentModel.EditorAttribute)
                    {
                        pv.Editor = (((EditorAttribute)atts[m])).EditorTypeName;
                    }
                    else if (atts[m] is DefaultValueAttribute)
                    {
                        add = true;
                        var cat = (DefaultValueAttribute)atts[m];
                        pv.DefaultValue = cat.Value;
                    }
                }

                if (add)
                {                   

                    // The type must derive from NodeBase and have a public parameterless
                    // constructor, otherwise the cast or CreateInstance throws. A new instance is
                    // created for each attributed property.
                    NodeBase ni = (NodeBase)Activator.CreateInstance(Type.GetType(nodeObjectType)); 

                    pv.Name = pi.Name;
                    pv.Type = pi.PropertyType.FullName + ", " + pi.PropertyType.Assembly.GetName().Name;

                    SettingData s = new SettingData(pv, ni);
                    // Key matching is exact and case-sensitive. A property with no entry keeps the
                    // Value that SettingData took from the fresh instance.
                    foreach (var c in newSettings.Keys)
                    {
                        if (c == pi.Name) s.Value = newSettings[c];
                    }
                    ret.Add(s);

                }
            }
            return ret;
        }

        /// <summary>
        /// Sets the Status of each available plugin by matching its Assembly against the loaded
        /// plugins: "Update" with Update set when VersionComparer.ServerVersionNewer returns true
        /// for the two versions, "OK" otherwise, and "New" when nothing matches. If several loaded
        /// plugins match, the last one decides Status, but an Update flag set earlier stays true.
        /// </summary>
        public void SetPluginStatus(PluginData[] availablePlugins)
        {
            foreach (var ap in availablePlugins)
            {
                bool fo = false;
                foreach (PluginInfo cp in Plugins)
                {
                    if (cp.Assembly == ap.Assembly)
                    {
                        fo = true;

                        if (VersionComparer.ServerVersionNewer(cp.Version, ap.Version))
                        {
                            ap.Status = "Update";
                            ap.Update = true;
                        }
                        else
                        {
                            ap.Status = "OK";
                        }
                    }
                }
                if (fo == false) ap.Status = "New";
            }
        }

        public string Translate(string assembly, string message)
        {
            // Uses the calling thread's UI culture, so the result depends on which thread calls.
            return Translate(assembly, message, Thread.CurrentThread.CurrentUICulture);
        }

        public string Translate(string assembly, string message, CultureInfo language)
        {
            AssemblyTranslations defAssy = null;
            foreach (AssemblyTranslations a in Translations)
            {
                // MelviLix is the fallback table; an entry for the requested assembly replaces it
                // when one exists.
                if (a.Assembly == "MelviLix") defAssy = a; // Common items are tableviewers
            }
            // An exact match on the requested assembly overrides the MelviLix table. For example,
            // Translate("Foo", "Save") uses Foo's table if one exists, otherwise the MelviLix
            // table, and with neither it returns "Save" unchanged.
            foreach (AssemblyTranslations a in Translations)
            {
                if (a.Assembly == assembly) defAssy = a;
            }
            if (defAssy != null)
            {
                return defAssy.Translate(message, language);
            }
            else
                return message;
        }

        /// <summary>
        /// Builds a map from assembly name to (item name → text). Keys come from the English table
        /// and values use the current UI language where that language has a table. Assemblies
        /// without an "en" table are left out.
        /// </summary>
        public Stream GetTranslations()
        {
            Dictionary<string, Dictionary<string, string>> AssemblyTranslations = new Dictionary<string, Dictionary<string, string>>();

            foreach(var assy in Translations)
            {
                // SingleOrDefault throws if one assembly has two tables for the same language, and
                // ToDictionary below throws on duplicate item names.
                TranslationTable defLang = assy.Items.SingleOrDefault(x => x.Language == "en");
                // Compares two-letter codes, so a UI culture of "de-DE" selects the "de" table.
                // Under an English UI culture this finds the same table as defLang.
                TranslationTable lang = assy.Items.SingleOrDefault(x => x.Language == Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);

                if (defLang != null)
                {
                    if (lang != null)
                    {
                        var dict = defLang.Items.ToDictionary(item => item.Name, item => lang.Translate(item.Name, defLang));
                        AssemblyTranslations.Add(assy.Assembly, dict);
                    }
                    else {
                        var dict = defLang.Items.ToDictionary(item => item.Name, item => item.Text);
                        AssemblyTranslations.Add(assy.Assembly, dict);
                    }
                }                               
            }
            // Passes the nested dictionary to JSSer.SerializeStreamJ and returns the stream it
            // produces.
            return JSSer.SerializeStreamJ( AssemblyTranslations);
        }
    }    
}
