/*
 * Describes control types as plain serializable records. ControlTypeInfo holds a type's
 * assembly-qualified Type string, its display text, its icon, and its parent and setting lists.
 * ValueControlTypeInfo adds the node value the control is bound to and a caption for that value.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace MelviLix.NameSpace
{
    [Serializable()]
    public class ValueControlTypeInfo : ControlTypeInfo
    {
        public string ValueName { get; set; }
        public string Text { get; set; }
        public override string ToString()
        {
            // Puts the value caption before the base name. For example, Text "Brightness" with
            // DisplayName unset and Name "Slider" gives "Brightness (Slider)".
            return Text + " (" + base.ToString() + ")";
        }
    }

    [Serializable()]
    public class ControlTypeInfo
    {
        public string Assembly { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Info { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public bool InDevelopment { get; set; }

        public string IconPath
        {
            get
            {
                // Builds a relative path without URL encoding; Assembly "Foo" and Icon "img/a.png"
                // give "Images?assem=Foo&path=img/a.png".
                return "Images?assem=" + Assembly + "&path=" + Icon;
            }
        }

        public List<string> ControlParents { get; set; }
        public bool GeneralControl { get; set; }
        public List<NodeSettingsInfo> NodeSettings { get; set; }

        public bool HasTemplates { get; set; } 

        public bool Obsolete { get; set; }

        public ControlTypeInfo() { }

        public ControlTypeInfo(Type type)
        {
            // Type is the full type name plus the simple assembly name, e.g. "Foo.Bar, Foo", and
            // parent lists are compared against this exact string. Only this constructor creates
            // the two lists; the parameterless one leaves them null.
            Type = type.FullName + ", " + type.Assembly.GetName().Name;
            Assembly = type.Assembly.GetName().Name;
            ControlParents = new List<string>();
            NodeSettings = new List<NodeSettingsInfo>();
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(DisplayName))
                return DisplayName;
            else
                return Name;
        }
    }
}
