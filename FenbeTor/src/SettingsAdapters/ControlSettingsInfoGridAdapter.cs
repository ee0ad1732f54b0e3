/*
 * Presents a list of SettingData entries to a property-grid consumer through
 * ICustomTypeDescriptor, so that each entry shows up as one property. GetProperties wraps each
 * setting in a nested descriptor and leaves out settings hidden by the host's node type, by
 * auto-style templates, by filter rules or by a ConfigControl. The descriptors read and write
 * SettingData.Value directly rather than the component object. On a write, SetValue runs an
 * optional validator type, stores the value and raises ValueChanged when any setting has a filter,
 * so the consumer can query the property list again. One constructor takes a ready list from a
 * NodeHost, and the other builds the list from the config's namespace browser for a theme control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.NameSpace;
using MelviLix.Validators;
using System.Reflection;
using System.Drawing.Design;
using System.Windows.Forms;
using MelviLix.Attributes;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Collections;
using System.Windows.Forms.Design;

namespace FenbeTor.SettingsAdapters
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ControlSettingsInfoGridAdapter : ICustomTypeDescriptor
    {
        public delegate void ValueChangedDelegate();

        public Type ObjectType;
        public IConfig Config { get; set; }
        public NodeHost Host { get; set; }
        public bool UpdateHost;
        public object Object { get; set; }
        public List<SettingData> SettingList;
        public IThemePanel ThemePanel { get; set; }
        /// <summary>
        /// Returns an empty string, so a row showing this adapter as an expandable value shows no
        /// text beside it.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        public event ValueChangedDelegate ValueChanged;

        /// <summary>
        /// Maps one SettingData onto a grid property; the component argument passed by the grid is
        /// ignored, and every read and write goes to the held SettingData.
        /// </summary>
        private class DictionaryPropertyDescriptor : PropertyDescriptor
        {
            private SettingData mSettingInfo;
            private List<SettingData> mList;
            private ControlSettingsInfoGridAdapter mParent;

            internal DictionaryPropertyDescriptor(SettingData d, object key, ControlSettingsInfoGridAdapter parent, List<SettingData> dictionary, Attribute[] attributes)
                : base(key.ToString(), attributes)
            {
                mSettingInfo = d;
                mList = dictionary;
                mParent = parent;
            }

            /// <summary>
            /// Falls back to the setting's Name when DisplayName is null or empty.
            /// </summary>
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

            public override Type PropertyType
            {
                get
                {
                    Type type;
                    if (mSettingInfo != null)
                    {
                        // These three drawing types are matched by their exact type string and
                        // returned without calling Type.GetType.
                        if (mSettingInfo.Type == "System.Drawing.Color, System.Drawing")
                            return typeof(System.Drawing.Color);
                        else if (mSettingInfo.Type == "System.Drawing.Point, System.Drawing")
                            return typeof(System.Drawing.Point);
                        else if (mSettingInfo.Type == "System.Drawing.Size, System.Drawing")
                            return typeof(System.Drawing.Size);
                        // Any other type string goes to Type.GetType, which yields null for an
                        // unknown name; an exception thrown while resolving is also turned into
                        // null.
                        try
                        {
                            type = Type.GetType(mSettingInfo.Type);
                        }
                        catch (Exception)
                        {
                            type = null;
                        }
                    }
                    else
                        return null;
                    return type;
                }
            }

            /// <summary>
            /// Auto-correction runs first, and validation then sees the corrected value together
            /// with the parent's Object and Config.Configuration. A failed validation shows the
            /// validator's message and returns, so the stored value stays unchanged.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                if (!string.IsNullOrEmpty(mSettingInfo.Validator))
                {
                    object obj = Activator.CreateInstance(Type.GetType(mSettingInfo.Validator));

                    if (obj is IAutoCorrectAttribute)
                        value = ((IAutoCorrectAttribute)obj).GetCorrectedValue(value);

                    if (obj is IValidationAttribute)
                    {
                        IValidationAttribute v = (IValidationAttribute)obj;
                        if (!v.Validate(mParent.Object, value, mParent.Config.Configuration))
                        {
                            MessageBox.Show(v.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
                // A null value is never stored, and the previous value is kept.
                if (value != null)
                {
                    mSettingInfo.Value = value;
                    mSettingInfo.SetValue();
                }

                // Because other settings' visibility can depend on this value, the whole list is
                // rebuilt once if any setting has a filter; the return makes the event fire at
                // most once.
                foreach (SettingData v in mList)
                {
                    if (!string.IsNullOrEmpty(v.FilterPropertyName))
                    {
                        mParent.Refresh();
                        return;
                    }
                }
            }

            /// <summary>
            /// Returns the cached SettingData value and does not read from the component.
            /// </summary>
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
            /// A named editor type that cannot be resolved gives null, meaning no editor; only a
            /// null Editor name falls back to the default lookup.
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

            public override Type ComponentType
            {
                get { return null; }
            }

            /// <summary>
            /// Reset is not supported, so ResetValue below does nothing.
            /// </summary>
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
        /// Config is taken from host, so host must not be null.
        /// </summary>
        public ControlSettingsInfoGridAdapter(NodeHost host, List<SettingData> d, Type type, object themeObject, IThemePanel panel)
        {            
            Config = host.Config;
            Host = host;
            ObjectType = type;
            SettingList = d;
            Object = themeObject;
            ThemePanel = panel;
        }

        /// <summary>
        /// Builds the lookup key as "FullName, AssemblyName"; for example, a control type Foo.Bar
        /// in assembly Foo gives "Foo.Bar, Foo". Host and ObjectType stay null, so GetProperties
        /// skips the node-type check.
        /// </summary>
        public ControlSettingsInfoGridAdapter(IConfig config, IThemeControl themeObject)
        {
            Config = config;

            string key = themeObject.GetType().FullName + ", " + themeObject.GetType().Assembly.GetName().Name;
            var list = config.NameSpaceBrowser.GetControlTypeInfo(key).NodeSettings;

            List<SettingData> sData = new List<SettingData>();
            foreach (var settingInfo in list)
            {
                // Each setting info is bound to themeObject through its own SettingData.
                SettingData d = new SettingData(settingInfo, themeObject);
                sData.Add(d);
            }

            SettingList = sData;
            Object = themeObject;
        }

        /// <summary>
        /// The TypeDescriptor calls below pass noCustomTypeDesc as true, so they use default
        /// reflection and do not call back into this object's ICustomTypeDescriptor members.
        /// </summary>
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
        /// Returns the setting list rather than this adapter; the descriptors ignore the component
        /// in any case.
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

        /// <summary>
        /// The parameterless overload forwards an empty attribute filter.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            bool themeBrowser = false;
            // The theme-browser view applies only when the host's node type string equals one of
            // these two exact values.
            if (Host != null)
                themeBrowser = Host.NodeObjectType == "DorroFen.Template.ControlTemplate, DorroFen" || Host.NodeObjectType == "DorroFen.Template.ControlType, DorroFen";
            ArrayList props = new ArrayList();
            foreach (var d in SettingList)
            {
                // Array.Resize in AddAttribute allocates a new array, so the caller's attributes
                // are not changed and later settings do not inherit the password attribute.
                Attribute[] a = attributes;
                if (d.PasswordField)
                {
                    a = AddAttribute(attributes, new PasswordPropertyTextAttribute(true));
                }

                DictionaryPropertyDescriptor dp = new DictionaryPropertyDescriptor(d, d.Name, this, SettingList, a);
                // hide private fields
                if (themeBrowser)
                {
                    // In the theme browser, only template-settable settings plus the one named
                    // "Image" are listed.
                    if (!d.TemplateSettable && d.Name != "Image")
                        continue;
                }
                // hide template settable fields if using auto style
                else if (Object is IValueDataControl &&
                    ((IValueDataControl)Object).AutoStyle &&
                    d.TemplateSettable &&
                    ((IValueDataControl)Object).HasTemplate)
                    continue;
                // A filtered setting is shown only when the object's property with that name, read
                // by reflection, has the same string form as FilterPropertyValue. For example,
                // Mode equal to Text and a filter value of Text both give "Text". A missing
                // property or a null value hides it.
                if (!string.IsNullOrEmpty(d.FilterPropertyName) && !d.Hidden)
                {
                    PropertyInfo pinfo = Object.GetType().GetProperty(d.FilterPropertyName);
                    if (pinfo != null && pinfo.GetValue(Object, null)?.ToString() == d.FilterPropertyValue.ToString())
                        props.Add(dp);
                }
                else if (!d.Hidden && string.IsNullOrEmpty(d.ConfigControl))
                    props.Add(dp);
            }            
            // Copies the ArrayList into a typed PropertyDescriptor array for the collection.
            return new PropertyDescriptorCollection((PropertyDescriptor[])props.ToArray(typeof(PropertyDescriptor)));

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
        /// Raises ValueChanged only when there is a subscriber.
        /// </summary>
        private void Refresh()
        {
            if (ValueChanged != null)
                ValueChanged();
        }
    }
}
