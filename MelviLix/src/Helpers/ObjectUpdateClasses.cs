using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.References;

namespace MelviLix.Helpers
{
    /// <summary>
    ///     Helper class for making properties and their updates portable.
    /// </summary>
    [Serializable]
    public class PropertyUpdateClass
    {
        /// <summary>
        ///     The name of the device.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        ///     The name of the property.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        ///     The updated value.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Lets serializers create an empty instance and fill the properties afterwards.
        /// </summary>
        public PropertyUpdateClass() { }

        /// <summary>
        ///     Construct an update message.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public PropertyUpdateClass(string deviceName, string propertyName, object value)
        {
            DeviceName = deviceName;
            PropertyName = propertyName;
            Value = value;
        }

        /// <summary>
        /// DeviceName stays null with this constructor.
        /// </summary>
        public PropertyUpdateClass(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }
    }

    /// <summary>
    ///     Util class for updating and retrieving device data.
    /// </summary>
    [Serializable]
    public class NodeDataClass
    {
        public bool RestartRequired;
        /// <summary>
        ///     Path of the node.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        ///     Path of the parent node.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// The time of the last change.
        /// </summary>
        public DateTime LastSubnodeChange { get; set; }

        /// <summary>
        ///     Settings to sync.
        /// </summary>
        public List<SettingData> Settings { get; set; }

        /// <summary>
        ///     Values to sync.
        /// </summary>
        public List<ValueData> Values { get; set; }

        /// <summary>
        ///     ReferenceInfo list to sync.
        /// </summary>
        public List<ReferenceInfoUsagesWrapper> ReferencesInfo { get; set; }

        /// <summary>
        /// Controls that should be visible
        /// </summary>
        public List<IThemeControl> Controls { get; set; }

        /// <summary>
        ///     Override values on destination node.
        /// </summary>
        /// <param name="nh">Node to update.</param>
        public void SetData(NodeHost nh)
        {
            // Update general information
            nh.ReferencesInfo = ReferencesInfo;

            // Update settings and values
            nh.Settings = Settings;
            // The lists are assigned, not copied, so this object and nh share the same SettingData
            // and ValueData items. The conversions below change those shared items.
            nh.Values = Values;

            // Convert all values from Json
            var serializer = new JavaScriptSerializer {MaxJsonLength = 10000000};

            // After JSON deserialization, an object-typed value arrives as a dictionary, array or
            // primitive rather than its declared type. Each such setting is converted back to
            // ValueType in place.
            foreach (var sd in nh.Settings)
            {
                // Null values are skipped, as are values that already have the declared type.
                if (sd.Value != null && sd.Value.GetType() != sd.ValueType)
                {
                    try
                    {
                        // A failed conversion is ignored and the deserialized value is kept.
                        sd.Value = serializer.ConvertToType(sd.Value, sd.ValueType);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            foreach (var vd in nh.Values)
            {
                // vd.Type is a type name for Type.GetType. If the name cannot be resolved, the
                // conversion fails and the value is left as it is.
                if (vd.Value != null && vd.Value.GetType() != Type.GetType(vd.Type))
                {
                    try
                    {
                        vd.Value = serializer.ConvertToType(vd.Value, Type.GetType(vd.Type));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        ///     Get the data from the node.
        /// </summary>
        /// <param name="dev"></param>
        public void GetData(NodeHost dev)
        {
            // Settings and Values below are shared with dev by reference, not copied.
            Path = dev.Path;
            if (dev.Parent != null)
            {
                Parent = dev.Parent.Path;
            }
            else
            {
                // An empty string marks a node without a parent.
                Parent = "";
            }
            ReferencesInfo = dev.GetReferencesInfo();
            Settings = dev.Settings;
            Values = dev.Values;
        }
    }

    /// <summary>
    ///     Error update class.
    /// </summary>
    [Serializable]
    public class ErrorUpdateClass
    {
        /// <summary>
        ///     Path of the node to update.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        ///     Error list to sync.
        /// </summary>
        public List<ReferenceBase> ErrorList { get; set; }
    }

    /// <summary>
    ///     Theme update class.
    /// </summary>
    [Serializable]
    public class ThemeUpdateClass
    {
        /// <summary>
        ///     Path of the node to update.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        ///     Theme information to sync.
        /// </summary>
        public IThemePanel ThemeObject { get; set; }
    }

    /// <summary>
    ///     Helper class for the theme and translations.
    /// </summary>
    [Serializable]
    public class GetThemeClass
    {
        /// <summary>
        ///     The hosts that need to be created.
        /// </summary>
        public ThemeNodeHostWeb Host { get; set; }

        /// <summary>
        ///     The translations of the content.
        /// </summary>
        public Dictionary<string, string> Translations { get; set; }
    }

    /// <summary>
    ///     Class for updating the theme.
    /// </summary>
    [Serializable]
    public class ThemeNodeHostWeb
    {
        /// <summary>
        ///     Path of the node.
        /// </summary>
        public string Path;

        /// <summary>
        ///     Nodes that are below this node.
        /// </summary>
        public List<ThemeNodeHostWeb> Nodes = new List<ThemeNodeHostWeb>();

        /// <summary>
        ///     The text of the node.
        /// </summary>
        public string Text;

        /// <summary>
        ///     Is the node hidden?
        /// </summary>
        public bool Hidden;

        /// <summary>
        ///     Image of the node.
        /// </summary>
        public ImageReference Image;

        /// <summary>
        ///     The object type of the object.
        /// </summary>
        public string NodeObjectType;

        /// <summary>
        ///     Information about the theme.
        /// </summary>
        public object ThemeObject;

        /// <summary>
        ///     This user has admin privillages to this node.
        /// </summary>
        public bool Admin;
    }

    /// <summary>
    ///     Class for sending changed values to the web.
    /// </summary>
    [Serializable]
    public class ChangedValues
    {
        /// <summary>
        ///     Time of last change.
        /// </summary>
        public DateTime LastTime;

        /// <summary>
        ///     List of changed values
        /// </summary>
        public List<PropertyUpdateClass> Values = new List<PropertyUpdateClass>();
    }

    /// <summary>
    ///     Class for send changed values to the web.
    /// </summary>
    [Serializable]
    public class ChangedValuesRequest
    {
        /// <summary>
        ///     Path of the node.
        /// </summary>
        public string Path;

        /// <summary>
        ///     Time of last change.
        /// </summary>
        public DateTime LastTime;
    }
}
