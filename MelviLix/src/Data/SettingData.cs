/*
 * Binds one node setting to a live object through the getter and setter delegates inherited from
 * NodeSettingsInfo, and holds the current value in between. Construct it with a source and an
 * object, or call Init, before GetValue or SetValue. The serialized form keeps only name, type and
 * value, so a restored instance has no bound object until Init runs again. SetValue converts
 * object references to value references when the setting expects them, then pushes the value
 * through the setter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelviLix.NameSpace;
using MelviLix.Plugin;
using System.Globalization;
using MelviLix.References;
using Ref = MelviLix.References;
using MelviLix.Interfaces;

namespace MelviLix.Data
{
    [Serializable]
    public class SettingData : NodeSettingsInfo, ISerializable
    {       
        public SettingData()
        {
        }

        /// <summary>
        /// The keys must match those GetObjectData writes exactly, because they are the stored
        /// format.
        /// </summary>
        public SettingData(SerializationInfo info, StreamingContext context)
        {
            this.Name = (String)info.GetValue("NodeSettingsInfo+<Name>k__BackingField", typeof(String));
            this.Type = (String)info.GetValue("NodeSettingsInfo+<Type>k__BackingField", typeof(String));
            this.Value = info.GetValue("<Value>k__BackingField", typeof(Object));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("NodeSettingsInfo+<Name>k__BackingField", this.Name);
            info.AddValue("NodeSettingsInfo+<Type>k__BackingField", this.Type);
            info.AddValue("<Value>k__BackingField", this.Value);
        }

        /// <summary>
        /// Any failure while binding or reading is swallowed, leaving a partly initialized setting
        /// whose Value may be null.
        /// </summary>
        public SettingData(NodeSettingsInfo source, object nodeObject)
        {
            try
            {
                this.Init(source, nodeObject);
                this.GetData();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Not serialized, so it is lost on deserialization and must be bound again with Init.
        /// </summary>
        [NonSerialized]
        [System.Web.Script.Serialization.ScriptIgnore]
        object mObject;

        public void Init(NodeSettingsInfo source, object nodeObject)
        {
            Init(source);
            this.mObject = nodeObject;
        }

        public void LoadDefault()
        {
            // A null default leaves the current value untouched.
            if (DefaultValue != null)
            {
                Value = DefaultValue;
            }
        }

        private void GetData()
        {
            this.Value = this.getterFunc(this.mObject);
          
            // A null getter result is replaced with an empty default: "" for strings, English
            // culture for CultureInfo, or a parameterless-constructed instance for other concrete
            // types. Theme controls and abstract types keep null. CreateInstance throws for types
            // without a parameterless constructor, and the constructor's catch absorbs that.
            if (this.Value == null && !(this.mObject is IThemeControl))
            {
                if (this.ValueType == typeof(String))
                {
                    this.Value = "";
                }
                else if(this.ValueType == typeof(CultureInfo))
                {
                    this.Value = new CultureInfo("en");
                }
                else if(!(this.ValueType.IsAbstract))
                {
                    this.Value = System.Activator.CreateInstance(this.ValueType);
                }
            }
        }

        public SettingData(String name, Object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public object Value { get; set; }
        public DateTime LastChange { get; set;}
        public bool LockConfig { get; set; }

        public bool CreateNew = true;

        public void SetValue()
        {
            // Example: a setting typed ValueReference that is given an ObjectReference has it
            // wrapped before the setter runs. The list case below converts element by element.
            if (Value is ObjectReference && this.ValueType == typeof(ValueReference))
            {
                Value = new ValueReference((ObjectReference)Value);
            }

            if (Value is List<ObjectReference> && this.ValueType == typeof(List<ValueReference>))
            {
                List<ObjectReference> references = (List<ObjectReference>)Value;
                Value = references.ConvertAll(x => new ValueReference(x));
            }

            // Without a setter, the converted value stays only in Value.
            if (setterFunc != null)
            {
                setterFunc(mObject, Value);
            }
        }

        public void GetValue()
        {
            // Read failures are swallowed and leave the previous Value in place.
            try
            {
                Value = getterFunc(mObject);
            }
            catch (Exception)
            {
            }
        }
    }
}
