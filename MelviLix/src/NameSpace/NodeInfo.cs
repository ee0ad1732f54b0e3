/*
 * Holds per-property metadata for node types, along with the reflection hooks that read and write
 * those properties. NodeSettingsInfo describes a configuration property and NodeValueInfo a
 * runtime value. Each is filled either from a SettingInfo or ValueInfo source plus a PropertyInfo,
 * or by copying another instance through Init. The PropertyInfo and the built getter and setter
 * delegates are kept out of binary and JavaScriptSerializer output, so a deserialized instance
 * carries only the descriptive data. Small records for function-bound controls, parameters and
 * plugin listings sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using System.Drawing;
using MelviLix.Attributes;
using MelviLix.Helpers;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace MelviLix.NameSpace
{
    [Serializable()]
    public class NodeSettingsInfo
    {
        public NodeSettingsInfo() { }

        /// <summary>
        /// Copies the metadata from the source first, then binds the property. A getter delegate is
        /// always built, but setterFunc stays null for properties that cannot be written, so
        /// callers must check it before setting.
        /// </summary>
        public NodeSettingsInfo(string name, SettingInfo source, PropertyInfo propertyInfo)
        {
            Init(source);
            this.PropertyInfo = propertyInfo;
            this.Name = name;
            getterFunc = ReflectionHelper.BuildGetAccessor(PropertyInfo.GetGetMethod());
            if (PropertyInfo.CanWrite)
                setterFunc = ReflectionHelper.BuildSetAccessor(PropertyInfo.GetSetMethod());
        }

        /// <summary>
        /// Copies every field of another instance, including Name, Type, PropertyInfo and both
        /// delegates. The delegates and PropertyInfo are shared references rather than rebuilt
        /// ones, so the copy reads and writes through the same accessors.
        /// </summary>
        public void Init(NodeSettingsInfo source)
        {
            DisplayName = source.DisplayName;
            Description = source.Description;
            Category = source.Category;
            Validator = source.Validator;
            DefaultValue = source.DefaultValue;
            PasswordField = source.PasswordField;
            FilterPropertyName = source.FilterPropertyName;
            FilterPropertyValue = source.FilterPropertyValue;
            ObjectReferenceTypeFilter = source.ObjectReferenceTypeFilter;
            Editor = source.Editor;
            ConfigControl = source.ConfigControl;
            ObjectListTypeFilter = source.ObjectListTypeFilter;
            ObjectListShowFilter = source.ObjectListShowFilter;
            ReadOnly = source.ReadOnly;
            Hidden = source.Hidden;
            TemplateIgnore = source.TemplateIgnore;
            TemplateSettable = source.TemplateSettable;
            RequiresRestart = source.RequiresRestart;
            Translate = source.Translate;
            Name = source.Name;
            Type = source.Type;
            PropertyInfo = source.PropertyInfo;
            getterFunc = source.getterFunc;
            setterFunc = source.setterFunc;
        }

        /// <summary>
        /// Copies only the descriptive text and flag fields; Name, Type, PropertyInfo and the
        /// accessors keep whatever this instance already holds.
        /// </summary>
        public void Init(SettingInfo source)
        {
            DisplayName = source.DisplayName;
            Description = source.Description;
            Category = source.Category;
            Validator = source.Validator;
            DefaultValue = source.DefaultValue;
            PasswordField = source.PasswordField;
            FilterPropertyName = source.FilterPropertyName;
            FilterPropertyValue = source.FilterPropertyValue;
            ObjectReferenceTypeFilter = source.ObjectReferenceTypeFilter;
            Editor = source.Editor;
            ConfigControl = source.ConfigControl;
            ObjectListTypeFilter = source.ObjectListTypeFilter;
            ObjectListShowFilter = source.ObjectListShowFilter;
            ReadOnly = source.ReadOnly;
            Hidden = source.Hidden;
            TemplateIgnore = source.TemplateIgnore;
            TemplateSettable = source.TemplateSettable;
            RequiresRestart = source.RequiresRestart;
            Translate = source.Translate;
        }

        /// <summary>
        /// Excluded from both serializers, so it is null after deserialization and is set only by
        /// the constructor or by Init(NodeSettingsInfo).
        /// </summary>
        [NonSerialized, ScriptIgnore()]
        public PropertyInfo PropertyInfo;

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Validator { get; set; }
        public object DefaultValue { get; set; }
        public bool PasswordField { get; set; }
        public string FilterPropertyName { get; set; }
        public object FilterPropertyValue { get; set; }
        public string Editor { get; set; }
        public string ConfigControl { get; set; }
        public string ObjectListTypeFilter { get; set; }
        public ShowFilter ObjectListShowFilter { get; set; }
        public string ObjectReferenceTypeFilter { get; set; }

        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }
        public bool TemplateIgnore { get; set; }
        public bool TemplateSettable { get; set; }
        public bool RequiresRestart { get; set; }
        public bool Translate { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Resolves the Type string to a runtime Type. Six names from System.Drawing and
        /// System.IO.Ports are matched exactly and returned as compile-time types. Any other string
        /// goes to Type.GetType, which yields null when it cannot resolve the name and throws when
        /// Type itself is null.
        /// </summary>
        [ScriptIgnore()]
        public Type ValueType
        {
            get
            {
                if (Type == "System.Drawing.Color, System.Drawing")
                    return typeof(Color);
                if (Type == "System.Drawing.Point, System.Drawing")
                    return typeof(Point);
                if (Type == "System.Drawing.Size, System.Drawing")
                    return typeof(Size);
                if (Type == "System.IO.Ports.Parity, System")
                    return typeof(System.IO.Ports.Parity);
                if (Type == "System.IO.Ports.StopBits, System")
                    return typeof(System.IO.Ports.StopBits);
                if (Type == "System.IO.Ports.Handshake, System")
                    return typeof(System.IO.Ports.Handshake);
                return System.Type.GetType(Type);
            }
        }

        /// <summary>
        /// Type name string read by ValueType; the six comparisons there need the exact "Full.Name,
        /// AssemblyName" spelling with one space after the comma.
        /// </summary>
        public string Type { get; set; }

        public override string ToString()
        {
            return Type + " " + Name;
        }

        /// <summary>
        /// Splits ObjectReferenceTypeFilter on ';' and trims each part; a null or empty filter
        /// gives an empty list. Empty parts are kept, so "A; B;" gives "A", "B" and "". A new list
        /// is built on every read.
        /// </summary>
        public List<string> ObjectReferenceTypes
        {
            get
            {
                List<string> list = new List<string>();
                if (!string.IsNullOrEmpty(ObjectReferenceTypeFilter))
                {
                    foreach (string str in ObjectReferenceTypeFilter.Split(new Char[] { ';' }))
                    {
                        list.Add(str.Trim());
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Same split as ObjectReferenceTypes but without trimming, so "A; B" gives "A" and " B"
        /// with its leading space.
        /// </summary>
        public List<string> ObjectListTypes
        {
            get
            {
                List<string> list = new List<string>();
                if (!string.IsNullOrEmpty(ObjectListTypeFilter))
                {
                    foreach (string str in ObjectListTypeFilter.Split(new Char[] { ';' }))
                    {
                        list.Add(str);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Delegates built from the property's get and set methods. They are not serialized, so
        /// after deserialization both are null until Init copies them from a bound instance.
        /// </summary>
        [NonSerialized, ScriptIgnore()]
        public Func<object, object> getterFunc;

        [NonSerialized, ScriptIgnore()]
        public Action<object, object> setterFunc;
    }

    /// <summary>
    /// Runtime-value counterpart of NodeSettingsInfo. Besides display text, it carries flags for
    /// whether tasks may read, write or trigger on the value, numeric range and formatting hints,
    /// and the type name of the control that shows it.
    /// </summary>
    [Serializable()]
    public class NodeValueInfo
    {
        public NodeValueInfo() { }

        /// <summary>
        /// Follows the same order as the settings constructor: metadata first, then Name and the
        /// property binding. setterFunc is left null for read-only properties.
        /// </summary>
        public NodeValueInfo(string propertyName, ValueInfo source, PropertyInfo propertyInfo)
        {
            Init(source);
            Name = propertyName;
            this.PropertyInfo = propertyInfo;

            getterFunc = ReflectionHelper.BuildGetAccessor(PropertyInfo.GetGetMethod());

            if (PropertyInfo.CanWrite)
                setterFunc = ReflectionHelper.BuildSetAccessor(PropertyInfo.GetSetMethod());
        }

        /// <summary>
        /// Copies the metadata together with Name, Type, PropertyInfo and the shared accessor
        /// delegates, so the copy stays bound to the same property.
        /// </summary>
        public void Init(NodeValueInfo source)
        {
            DisplayName = source.DisplayName;
            Description = source.Description;
            ReadOnly = source.ReadOnly;
            Hidden = source.Hidden;
            ValueTaskReadable = source.ValueTaskReadable;
            ValueTaskWritable = source.ValueTaskWritable;
            ValueTaskTrigger = source.ValueTaskTrigger;
            DefaultValue = source.DefaultValue;
            Controls = source.Controls;
            OnDemand = source.OnDemand;
            Name = source.Name;
            Type = source.Type;
            ControlTemplate = source.ControlTemplate;
            Unit = source.Unit;
            TextTrue = source.TextTrue;
            TextFalse = source.TextFalse;
            MinValue = source.MinValue;
            MaxValue = source.MaxValue;
            DecimalPlaces = source.DecimalPlaces;
            EnumDescriptions = source.EnumDescriptions;
            MainValue = source.MainValue;
            PropertyInfo = source.PropertyInfo;
            getterFunc = source.getterFunc;
            setterFunc = source.setterFunc;
        }

        /// <summary>
        /// Fills the metadata from a ValueInfo source; the source's Template lands in
        /// ControlTemplate, while Name, Type and the property binding stay unchanged.
        /// </summary>
        public void Init(ValueInfo source)
        {
            DisplayName = source.DisplayName;
            Description = source.Description;
            ReadOnly = source.ReadOnly;
            Hidden = source.Hidden;
            ValueTaskReadable = source.ValueTaskReadable;
            ValueTaskWritable = source.ValueTaskWritable;
            ValueTaskTrigger = source.ValueTaskTrigger;
            DefaultValue = source.DefaultValue;
            Controls = source.Controls;
            OnDemand = source.OnDemand;
            ControlTemplate = source.Template;
            Image = source.Image;
            TextTrue = source.TextTrue;
            TextFalse = source.TextFalse;
            Unit = source.Unit;
            MinValue = source.MinValue;
            MaxValue = source.MaxValue;
            DecimalPlaces = source.DecimalPlaces;
            EnumDescriptions = source.EnumDescriptions;
            MainValue = source.MainValue;
        }

        [NonSerialized, ScriptIgnore()]
        public PropertyInfo PropertyInfo;

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }
        public bool ValueTaskReadable { get; set; }
        public bool ValueTaskWritable { get; set; }
        public bool ValueTaskTrigger { get; set; }
        /// <summary>
        /// Single control type name that NodeTypeInfo looks up to find the control showing this
        /// value; unlike the node-level lists, it is not split on ';'.
        /// </summary>
        public string Controls { get; set; }
        public object DefaultValue { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public bool OnDemand { get; set; }

        public string ControlTemplate { get; set; }

        public string Image { get; set; }

        public string Unit { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public string TextTrue { get; set; }

        public string TextFalse { get; set; }

        public int DecimalPlaces { get; set; }

        public string EnumDescriptions { get; set; }

        /// <summary>
        /// Marks the value GetMainValueControl prefers; when several are flagged, the first whose
        /// control resolves wins.
        /// </summary>
        public bool MainValue { get; set; }

        [NonSerialized, ScriptIgnore()]
        public Func<object, object> getterFunc;

        [NonSerialized, ScriptIgnore()]
        public Action<object, object> setterFunc;
    }

    [Serializable()]
    public class ParameterTypeInfo
    {
        public string Name;
        public string Type;
    }

    [Serializable()]
    public class FunctionControlTypeInfo : ControlTypeInfo
    {
        /// <summary>
        /// A separate property from the inherited DisplayName. ToString reads this one for the
        /// caption, while base.ToString reads the inherited one. So with only this one set, as
        /// GetFunctionControls does, a function "Switch on" on a control named "Button" prints
        /// "Switch on (Button)".
        /// </summary>
        public string FunctionName { get; set; }
        public string DisplayName { get; set; }
        public override string ToString()
        {
            return DisplayName + " (" + base.ToString() + ")";
        }
    }

    [Serializable()]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class PluginData
    {
        /// <summary>
        /// Order fixes the element sequence in XML output as Name, Assembly, Version, Status,
        /// Update.
        /// </summary>
        [XmlElement(Order = 0)]
        public string Name { get; set; }
        [XmlElement(Order = 1)]
        public string Assembly { get; set; }
        [XmlElement(Order = 2)]
        public string Version { get; set; }
        [XmlElement(Order = 3)]
        public string Status { get; set; }
        [XmlElement(Order = 4)]
        public bool Update { get; set; }
        public override string ToString()
        {
            // Name, then the version in parentheses, then the status, separated by spaces; a null
            // part becomes empty text.
            return Name + " (" + Version + ") " + Status;
        }
    }
}
