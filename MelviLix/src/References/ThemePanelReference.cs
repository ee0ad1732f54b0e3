/*
 * Holds a serializable reference to a theme panel by its object name and turns that name into
 * display text. LinkString strips the path of the enclosing themes node from the name when a
 * referenced host and such a node exist. ShortLinkString then drops the first backslash-separated
 * segment. ToString shows that short form, prefixing it with an error marker when no host is
 * resolved. Property change notifications received through ObjectValueChanged are passed on to
 * PropertyChanged subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using MelviLix;

using MelviLix.Data;

namespace MelviLix.References
{
    [Serializable]
    [Editor("DorroFen.TypeEditors.ObjectReferenceTypeEditor, DorroFen", typeof(UITypeEditor))]
    public class ThemePanelReference : ReferenceBase,ISerializable, ICloneable
    {
        public void Initialize()
        {
            ObjectName = string.Empty;
        }
        public ThemePanelReference()
        {
            this.Initialize();
        }
        public ThemePanelReference(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }
        public override event CMObjectPropertyChangedDelagate PropertyChanged;
        [Browsable(true)]
        public string LinkString
        {
            get
            {
				if (ReferencedHost != null) 
                {
                    var wmNode = ReferencedHost.GetParentNode(Type.GetType("DorroFen.Themes, DorroFen"));
                    if (wmNode == null)
                        return ObjectName;
                    string wmNodePath = wmNode.Path;
                    string linkString = ObjectName;
                    // Example: with node path "A\B" and name "A\B\C\D", the prefix "A\B\" is
                    // removed, giving "C\D"; a name outside that node keeps its full path.
                    if (ObjectName.StartsWith(wmNodePath + "\\"))
                        linkString = ObjectName.Replace(wmNodePath + "\\", "");
                    return linkString;
				} 
                else
					return ObjectName;
            }
        }
        string ShortLinkString
        {
            get
            {
                string link = LinkString;
                // Continuing the example, "C\D" becomes "D"; a link with no backslash is returned
                // unchanged.
                if (link.Contains("\\"))
                    return link.Substring(link.IndexOf("\\") + 1);
                return link;
            }
        }
        public override void ObjectValueChanged(string path, string objectProperty, object data)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(path, objectProperty, data);
            }
        }
        public override string ToString()
        {
            if (ReferencedHost != null)
                return ShortLinkString;
            else if (!string.IsNullOrEmpty(ShortLinkString))
                return "[Error]" + ShortLinkString;
            else
                return "[Empty]";
        }
        /// <summary>
        /// Host is assigned before base.Init runs, so it is already set during the base
        /// initialization.
        /// </summary>
        public override void Init(NodeHost host)
        {
            Host = host;
            base.Init(host);
        }
    }
}
