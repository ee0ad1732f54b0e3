/*
 * Text that holds numbered placeholders (%0, %1, …), which are filled from the matching entries of
 * References whenever the string is built. ToString fills in the base text. GetTranslatedString
 * first gets a translation from the NodeHost set by Init and then fills that in. Init,
 * RegisterReference and ClearReference pass the host along to each reference.
 * CMStringTypeConverter moves between a CMString and its plain Text, with no references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Globalization;

namespace MelviLix.ValueTypes
{
    /// <summary>
    /// Text with references whose values are filled into the %n placeholders.
    /// The text can be translated through the host.
    /// </summary>
    [Serializable]
    [Editor("RenriLia.Tasks.TypeEditors.CMStringTypeEditor, RenriLia.Tasks", typeof(UITypeEditor))]
    [TypeConverterAttribute(typeof(CMStringTypeConverter))]
    public class CMString : ISerializable, MelviLix.References.IReference
    {
        [Browsable(false)]
        public List<MelviLix.References.ObjectReference> References { get; set; }

        /// <summary>
        /// Base text in default language
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Not serialized and hidden from the property grid and from JavaScriptSerializer, so after
        /// deserialization it stays null until Init is called.
        /// </summary>
        [Browsable(false)]
        [System.Web.Script.Serialization.ScriptIgnore]
        public MelviLix.Data.NodeHost Host;

        public CMString()
        {
            this.References = new List<MelviLix.References.ObjectReference>();
            Text = "";
        }

        public CMString(string text)
        {
            this.References = new List<MelviLix.References.ObjectReference>();
            Text = text;
        }

        public CMString(string text, List<MelviLix.References.ObjectReference> list)
        {
            this.References = list;
            Text = text;
        }

        /// <summary>
        /// If "References" cannot be read, both properties stay null; placeholder filling then
        /// throws for text that contains "%".
        /// </summary>
        public CMString(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                References = (List<MelviLix.References.ObjectReference>)info.GetValue("References", typeof(List<MelviLix.References.ObjectReference>));
                Text = (string)info.GetValue("Text", typeof(string));
            }
            catch (System.Exception)
            {
            }
        }

        public void GetObjectData(
            SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("References", this.References);
            info.AddValue("Text", Text);
        }

        public bool IsEmpty
        {
            get { return (string.IsNullOrEmpty(Text)); }
        }

        /// <summary>
        /// Must run after loading so that translation works and each reference is linked to the
        /// host.
        /// </summary>
        public void Init(MelviLix.Data.NodeHost host)
        {
            Host = host;
            foreach (MelviLix.References.ObjectReference objRef in References)
            {
                objRef.Init(host);
            }
        }

        public void RegisterReference(MelviLix.Data.NodeHost host)
        {
            foreach (MelviLix.References.ObjectReference objRef in References)
            {
                objRef.RegisterReference(host);
            }
        }

        public override string ToString()
        {
            return (BuildString(Text));
        }

        /// <summary>
        /// Text that is null or has no "%" is returned unchanged, and so is text when there are no
        /// references. A reference whose Value is null leaves its placeholder in place.
        /// </summary>
        private string BuildString(string text)
        {
            if (((text != null)) && (text.Contains("%")))
            {
                // search for % and replace it for Valuecontainer with key
                if ((References.Count <= 0))
                {
                    return (text);
                }
                else
                {
                    // Runs from the highest index down so that longer placeholders are replaced
                    // first: with eleven references and "%10 and %1", i=10 replaces "%10" before
                    // i=1 replaces "%1". Counting up would turn "%10" into the value of %1
                    // followed by "0".
                    for (int i = References.Count - 1; i >= 0; i--)
                    {
                        if (((text.Contains("%" + i.ToString()))) && (References[i].Value != null))
                        {
                            string value = References[i].Value.ToString();
                            var valueObj = References[i].Value;
                            if (valueObj is bool)
                            {
                                // Gives lowercase "true"/"false" instead of the "True"/"False"
                                // that bool.ToString returns.
                                if ((bool)valueObj) value = "true"; else value = "false";
                            }
                            if (valueObj is double)
                            {
                                // Uses the invariant culture so that 2.5 becomes "2.5" in every
                                // locale, never "2,5".
                                value = ((double)valueObj).ToString(System.Globalization.CultureInfo.InvariantCulture);
                            }
                            text = text.Replace("%" + i.ToString(), value);
                        }
                    }
                }
            }
            return (text);
        }

        /// <summary>
        /// Without a host, the raw Text comes back with its placeholders unfilled, unlike ToString,
        /// which fills them.
        /// </summary>
        public string GetTranslatedString(CultureInfo cultureInfo)
        {
            if(Host != null)
                return (BuildString(Host.GetTranslation(this.Text, cultureInfo)));
            return (Text);
        }

        public void ClearReference()
        {
            foreach (MelviLix.References.ObjectReference objRef in this.References)
            {
                objRef.ClearReference();
            }
        }
    }

    public class CMStringTypeConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context,
           System.Globalization.CultureInfo culture, object value)
        {
            // Builds a new CMString with an empty reference list, so any references held by the
            // edited value are not carried over.
            return new CMString(System.Convert.ToString(value));
        }

        public override object ConvertTo(ITypeDescriptorContext context,
           System.Globalization.CultureInfo culture, object value, Type destinationType)
        {

            // Returns the base text for any destination type, with unfilled placeholders, and
            // returns "" for null.
            if (value != null)
                return ((CMString)value).Text;
            else
                return ("");
        }

        // Overrides the CanConvertFrom method of TypeConverter.
        // The ITypeDescriptorContext interface provides the context for the
        // conversion. Typically, this interface is used at design time to 
        // provide information about the design-time container.
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return false;
        }

        // Override the CanConvertTo method of TypeConverter.
        // The ITypeDescriptorContext interface provides the context for the
        // conversion. Typically, this interface is used at design time to 
        // provide information about the design-time container.
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return false;
        }


        /// <summary>
        /// Changes the text of the existing instance and keeps its references and host, unlike
        /// ConvertFrom.
        /// </summary>
        public object ConvertCMString(CMString original, System.Globalization.CultureInfo currentCulture, string text)
        {
            original.Text = text;
            return original;
        }
    }
}
