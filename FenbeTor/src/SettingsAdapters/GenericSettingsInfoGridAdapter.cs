/*
 * Turns an arbitrary object into a property list for a grid: each public property carrying a
 * SettingInfo attribute becomes a NodeSettingsInfo and then a SettingData bound to that object.
 * The adapter implements ICustomTypeDescriptor with one nested descriptor per setting, and those
 * descriptors read and write SettingData.Value. GetProperties first reloads every setting's value,
 * then chooses visible settings by filter rules, counts visible rows and distinct categories, and
 * reports a height through HeightChanged. A write through a descriptor raises Refresh when any
 * setting has a filter, so the consumer can query the list again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.NameSpace;
using MelviLix.Validators;
using System.Reflection;
using System.Windows.Forms;
using MelviLix.Attributes;

namespace FenbeTor.SettingsAdapters
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GenericSettingsInfoGridAdapter : ICustomTypeDescriptor
    {
        public object SelectedObject { get; set; }
        public override string ToString()
        {
            return "";
        }

        public List<SettingData> SettingList;
        /// <summary>
        /// Set by GetProperties to the number of properties returned.
        /// </summary>
        private int mVisibleCount;
        /// <summary>
        /// Set by GetProperties to the number of distinct categories across all settings, including
        /// hidden ones.
        /// </summary>
        private int mCategoryCount;
        /// <summary>
        /// Raised by a descriptor write when filtered settings may need to appear or disappear.
        /// </summary>
        public event RefreshDelegate Refresh;
        public event HeightChangedDelegate HeightChanged;

        /// <summary>
        /// Maps one SettingData onto a grid property and ignores the component argument the grid
        /// passes.
        /// </summary>
        private class DictionaryPropertyDescriptor : PropertyDescriptor
        {
            private readonly SettingData mSettingInfo;
            private readonly List<SettingData> mList;
            private readonly GenericSettingsInfoGridAdapter mParent;
            internal DictionaryPropertyDescriptor(SettingData d, object key, GenericSettingsInfoGridAdapter parent, List<SettingData> dictionary, Attribute[] attributes)
                : base(key.ToString(), attributes)
            {
                mSettingInfo = d;
                mList = dictionary;
                mParent = parent;
            }

            public override string DisplayName
            {
                get
                {
                    if (!string.IsNullOrEmpty(mSettingInfo.DisplayName))
                        return mSettingInfo.DisplayName;
                    else
                        return mSettingInfo.Name;
                }
            }

            /// <summary>
            /// The type comes from SettingData.ValueType rather than from parsing the type string.
            /// </summary>
            public override Type PropertyType
            {
                get
                {
                    return mSettingInfo.ValueType;
                }
            }

            /// <summary>
            /// A validator type that cannot be resolved is skipped. Auto-correction and validation
            /// exclude each other: an object implementing IAutoCorrectAttribute is never validated,
            /// and validation gets null for both the object and the configuration.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                if (!string.IsNullOrEmpty(mSettingInfo.Validator))
                {
                    Type type = Type.GetType(mSettingInfo.Validator);
                    if (type != null)
                    {
                        object obj = Activator.CreateInstance(type);

                        IAutoCorrectAttribute ac = obj as IAutoCorrectAttribute;
                        if (ac != null)
                            value = ac.GetCorrectedValue(value);
                        else
                        {
                            var validation = obj as IValidationAttribute;
                            if (validation != null && !validation.Validate(null, value, null))
                            {
                                MessageBox.Show(validation.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }
                    }
                }
                // Unlike a failed validation, a null value is stored here.
                mSettingInfo.Value = value;
                mSettingInfo.SetValue();

                // Stops after the first filtered setting, so Refresh fires at most once for each
                // write.
                foreach (SettingData v in mList)
                {
                    if (!string.IsNullOrEmpty(v.FilterPropertyName))
                    {
                        mParent.Refresh?.Invoke();
                        return;
                    }
                }
            }

            public override object GetValue(object component)
            {
                return mSettingInfo.Value;
            }

            public override string Description
            {
                get
                {
                    return mSettingInfo.Description;
                }
            }

            public override string Category
            {
                get
                {
                    return mSettingInfo.Category;
                }
            }

            /// <summary>
            /// A named editor type that cannot be resolved gives null; only a null Editor name uses
            /// the default lookup.
            /// </summary>
            public override object GetEditor(Type editorBaseType)
            {
                if (mSettingInfo.Editor != null)
                {
                    Type type = Type.GetType(mSettingInfo.Editor);
                    if (type != null)
                    {
                        return Activator.CreateInstance(type);
                    }
                }
                else
                    return base.GetEditor(editorBaseType);
                return null;
            }

            public override bool IsReadOnly
            {
                get
                {
                    if (mSettingInfo.ReadOnly)
                        return true;
                    return false;
                }
            }

            public override Type ComponentType => null;

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            /// <summary>
            /// Returning true makes the grid treat every value as changed from its default.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }
        }

        /// <summary>
        /// Walks the public properties of the object's runtime type and keeps those carrying a
        /// SettingInfo attribute.
        /// </summary>
        public GenericSettingsInfoGridAdapter(object selectedObject)
        {
            Type selectedObjectType = selectedObject.GetType();

            List<NodeSettingsInfo> listNSI = new List<NodeSettingsInfo>();

            foreach (PropertyInfo pinfo in selectedObjectType.GetProperties())
            {
                foreach (Attribute attr in pinfo.GetCustomAttributes(true))
                {
                    if (attr is SettingInfo)
                    {
                        // The type string is "FullName, AssemblyName"; for example, a property of
                        // type Foo.Bar from assembly Foo gets "Foo.Bar, Foo".
                        NodeSettingsInfo nsi = new NodeSettingsInfo(pinfo.Name, (SettingInfo)attr, pinfo)
                        {

                            Type = pinfo.PropertyType.FullName + ", " +
                                    pinfo.PropertyType.Assembly.GetName().Name
                        };


                        if (string.IsNullOrEmpty(nsi.DisplayName))
                            nsi.DisplayName = pinfo.Name; // default display name to property name

                        listNSI.Add(nsi);
                    }
                }
            }

            // Settings keep the order reflection returned, and each one is bound to
            // selectedObject.
            var list = listNSI.Select(nsi => new SettingData(nsi, selectedObject)).ToList();

            SettingList = list;
            SelectedObject = selectedObject;
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Returns the setting list instead of this adapter.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return SettingList;
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
        }

        /// <summary>
        /// Builds the visible property list on every call, so changed filter values take effect the
        /// next time it is queried.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            ArrayList props = new ArrayList();
            List<string> categories = new List<string>();
            mVisibleCount = 0;
            // read the value of all properties in SettingList so that we can compare them to their FilterProperty's value later
            foreach (var setting in SettingList)
                setting.GetValue();

            foreach (var d in SettingList)
            {
                // AddAttribute returns a resized copy, so the shared attributes array stays
                // unchanged for the next settings.
                Attribute[] a = attributes;
                if (d.PasswordField)
                {
                    a = AddAttribute(attributes, new PasswordPropertyTextAttribute(true));
                }

                DictionaryPropertyDescriptor dp = new DictionaryPropertyDescriptor(d, d.Name, this, SettingList, a);
                // A filtered setting is judged only by its filter and never checks Hidden or
                // ConfigControl.
                if (!string.IsNullOrEmpty(d.FilterPropertyName))
                {
                    // get the setting data for the property by filtername
                    SettingData filterData = GetSettingData(d.FilterPropertyName);
                    // A missing filter setting or a null value hides the dependent setting.
                    if (filterData?.Value != null)
                    {
                        // handle enums diff
                        if (filterData.Value is Enum)
                        {
                            // Both values must be boxed int or int-backed enum values, because
                            // unboxing any other type to int throws InvalidCastException. For
                            // example, a stored Mode.Advanced equal to 2 matches a filter value of
                            // 2.
                            if ((int)filterData.Value == (int)d.FilterPropertyValue)
                            {
                                // not hidden if enum int value == enum int
                                props.Add(dp);
                            }
                        }
                        // display value is the same as its filter value
                        else if (filterData.Value.ToString() == d.FilterPropertyValue.ToString())
                        {
                            props.Add(dp);
                        }
                    }
                }
                else if (!d.Hidden && string.IsNullOrEmpty(d.ConfigControl))
                {
                    props.Add(dp);                    
                }
                // Categories are counted for every setting, including those left out of props.
                if (!categories.Contains(d.Category))
                    categories.Add(d.Category);
            }
            mVisibleCount = props.Count;
            mCategoryCount = categories.Count;
            // For example, 3 categories and 10 visible rows give (3 + 10) * 16 = 208.
            HeightChanged?.Invoke((mCategoryCount + mVisibleCount) * 16);
            return new PropertyDescriptorCollection((PropertyDescriptor[])props.ToArray(typeof(PropertyDescriptor)));

        }

        /// <summary>
        /// Returns the first setting with an exactly matching name, or null when none matches.
        /// </summary>
        public SettingData GetSettingData(string name)
        {
            var d = SettingList.FirstOrDefault(si => si.Name == name);
            return d;
        }

        /// <summary>
        /// Returns a copy one element longer with attrObj placed last.
        /// </summary>
        private static Attribute[] AddAttribute(Attribute[] attributes, Attribute attrObj)
        {
            Array.Resize(ref attributes, attributes.Length + 1);
            attributes[attributes.Length - 1] = attrObj;
            return attributes;
        }

        /// <summary>
        /// Receives the height value computed at the end of GetProperties.
        /// </summary>
        public delegate void HeightChangedDelegate(int size);
        public delegate void RefreshDelegate();
    }
}
