/*
 * Serializable theme data. ControlTemplate wraps one named IThemeControl with a generated ID and a
 * list of property names. ControlTemplates groups templates for one control type, which is stored
 * as an assembly-qualified name string. ThemeTemplate holds the list of groups, and SkinData pairs
 * a ThemeTemplate with a colour list. Each deserialization constructor first sets defaults through
 * Initialize and then overwrites them with whatever keys are present, so missing data leaves the
 * defaults in place.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Data;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Design;

namespace MelviLix.Templates
{
    #region ControlTemplate
    [Serializable]
    public class ControlTemplate : ISerializable
    {
        public override string ToString()
        {
            return TemplateName;
        }

        /// <summary>
        /// Called before reading serialized data, so any value that fails to load keeps these
        /// defaults, including a fresh GUID.
        /// </summary>
        private void Initialize()
        {
            TemplateName = "Default";

            ChangeableProperties = new List<string>();

            TemplateID = Guid.NewGuid().ToString();
        }

        public ControlTemplate(string name, MelviLix.Interfaces.IThemeControl obj)
        {
            Initialize();
            this.TemplateName = name;
            Control = obj;
        }

        #region Serializable
        public ControlTemplate(SerializationInfo info, StreamingContext ctxt)
        {
            Initialize();
            // If "Control" is missing, TemplateID is never read and keeps the GUID that Initialize
            // just created.
            try
            {
                TemplateName = (string)info.GetValue("TemplateName", typeof(string));
                Control = (MelviLix.Interfaces.IThemeControl)info.GetValue("Control", typeof(MelviLix.Interfaces.IThemeControl));
                TemplateID = (string)info.GetValue("TemplateID", typeof(string));
            }
            catch (System.Exception)
            {
            }
            // Read in a separate block so that data without this key keeps the empty list while
            // the values above still load.
            try
            {
                ChangeableProperties = (List<string>)info.GetValue("ChangeableProperties", typeof(List<string>));
            }
            catch (System.Exception) { } 

        }

        public void GetObjectData(
            SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Control", Control);
            info.AddValue("TemplateName", TemplateName);
            info.AddValue("ChangeableProperties", ChangeableProperties);
            info.AddValue("TemplateID", TemplateID);
        }
        #endregion

        public string TemplateName
        {
            get;
            set;
        }

        public string TemplateID
        {
            get;
            set;
        }

        public MelviLix.Interfaces.IThemeControl Control { get; set; }
        public List<string> ChangeableProperties { get; set; }
    }
    #endregion

    #region ControlTemplates
    [Serializable]
    public class ControlTemplates : ISerializable
    {
        public override string ToString()
        {
            if (ControlType != null)
                return ControlType.Name;
            else
                return "Error";
        }

        /// <summary>
        /// Resolved on every access; returns null when the type cannot be loaded, and ToString then
        /// shows "Error".
        /// </summary>
        public Type ControlType
        {
            get
            {
                return (Type.GetType(ControlTypeStr));
            }
        }

        public string ControlTypeStr { get; set; }

        public List<ControlTemplate> Templates { get; set; }

        private void Initialize()
        {
            this.Templates = new List<ControlTemplate>();
        }

        public ControlTemplates(string templateName, MelviLix.Interfaces.IThemeControl obj)
        {
            Initialize();
            // Saves the full assembly-qualified name so that Type.GetType in ControlType can load
            // the type from other assemblies.
            ControlTypeStr = obj.GetType().AssemblyQualifiedName;
            this.Templates.Add(new ControlTemplate(templateName, obj));
        }

        #region Serialization
        public ControlTemplates(SerializationInfo info, StreamingContext ctxt)
        {
            Initialize();
            try
            {
                // The templates are stored under the key "Controls", not under the property name.
                Templates = (List<ControlTemplate>)info.GetValue("Controls", 
                    typeof(List<ControlTemplate>));
                ControlTypeStr = (string)info.GetValue("ControlTypeStr",
                    typeof(string));

                // update assembly to exe version
                MelviLix.Helpers.TypeNameConverter tnc = new Helpers.TypeNameConverter();
                string sAss = ControlTypeStr.Substring(ControlTypeStr.IndexOf(",") + 2);
                string sType = ControlTypeStr.Replace(", " + sAss, "");
                // When the converter returns a type, the stored name is rebuilt from that type and
                // its loaded assembly; when it returns null, the saved string stays as it was.
                Type type = tnc.BindToType(sAss, sType);
                if (type != null)
                    ControlTypeStr = type.FullName + ", " + type.Assembly.GetName().FullName;

            }
            catch (System.Exception)
            {
                // Fallback for data that stored a Type object under "ControlType" instead of a
                // string; if this read also fails, the exception leaves the constructor.
                ControlTypeStr =  ((Type)info.GetValue("ControlType", 
                    typeof(Type))).AssemblyQualifiedName;
            }
        }
              public void GetObjectData(
            SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("ControlTypeStr", ControlTypeStr);
            info.AddValue("Controls", Templates);
        }
        #endregion
    }
    #endregion

   

    [Serializable]
    public class SkinData : ISerializable
    {
        public ThemeTemplate Templates{ get; set; }

        public List<Color> Colors { get; set; }

        private void Initialize()
        {
        }

        public SkinData()
        {
            Initialize();
        }

        #region Serialization
        public SkinData(SerializationInfo info, StreamingContext ctxt)
        {
            Initialize();
            try
            {
                // If "Templates" fails, Colors is not read either, and both stay null because
                // Initialize sets nothing.
                this.Templates        = (ThemeTemplate)info.GetValue("Templates",
                    typeof(ThemeTemplate));
                Colors                = (List<Color>)info.GetValue("Colors",
                    typeof(List<Color>));
            }
            catch (System.Exception)
            {
            }
        }

        public void GetObjectData(
            SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Templates", this.Templates);
            info.AddValue("Colors", Colors);
       }
    
        #endregion
    }

    #region ThemeTemplate
    [Serializable]
    public class ThemeTemplate : ISerializable
    {
        public override string ToString()
        {
            return ("Templates");
        }

        /// <summary>
        /// Gives a name and an empty control list before deserialization, so a failed read leaves
        /// the object usable.
        /// </summary>
        private void Initialize()
        {
            this.Name = "Default";
            this.Controls = new List<ControlTemplates>();
        }

        public ThemeTemplate()
        {
            Initialize();
        }

        #region Serialization
        public ThemeTemplate(SerializationInfo info, StreamingContext ctxt)
        {
            Initialize();
            try
            {
                Name = (string)info.GetValue("Name",
                    typeof(string));
                this.Controls = (List<ControlTemplates>)info.GetValue("Controls",
                    typeof(List<ControlTemplates>));
            }
            catch (System.Exception)
            {
            }
        }
        #region ISerializable Members
              public void GetObjectData(
            SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Name", Name);
            info.AddValue("Controls", this.Controls);
        }
        #endregion
        #endregion

        private NodeHost mThemeFolder;

        public string Name { get; set; }

        /// <summary>
        /// JavaScriptSerializer skips this list, so script serialization outputs only the name.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public List<ControlTemplates> Controls { get; set; }
    }
    #endregion
}
