using System;
using System.Runtime.Serialization;
using MelviLix.Data;
using MelviLix.Interfaces;

namespace MelviLix.References
{
    /// <summary>
    /// Reference to a control template node of a value, under the templates node of the value's
    /// control type (General\Templates\Controls\[type]\[template]).
    /// </summary>
    [Serializable]
    public class ValueTemplateReference : ReferenceBase, ISerializable, ICloneable
    {
        #region Construction

        public ValueTemplateReference()
        {
            ObjectName = string.Empty;
        }

        public ValueTemplateReference(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }

        #endregion

        public override event CMObjectPropertyChangedDelagate PropertyChanged;

        #region Properties

        /// <summary>
        /// Name of the template (last part of the path), empty when none is set.
        /// </summary>
        public string ShortName
        {
            get
            {
                if (string.IsNullOrEmpty(ObjectName))
                    return string.Empty;
                return ObjectName.Substring(ObjectName.LastIndexOf('\\') + 1);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A template name selects the template of that TemplateName under the node of the
        /// value's control type ("Default" is that node itself); an empty name keeps the current
        /// one. Either way the reference is then resolved against the value's host.
        /// </summary>
        public void Init(ValueData valueData, string templateName)
        {
            try
            {
                if (!string.IsNullOrEmpty(templateName))
                {
                    var typeHost = valueData.Host.ControlTemplatesHost.Nodes.Find(x => (string)x.GetSetting("Type") == valueData.Controls);
                    if (templateName != "Default")
                        typeHost = typeHost.Nodes.Find(x => (string)x.GetSetting("TemplateName") == templateName);
                    // Dropped so that ObjectName yields the new path rather than the old link's.
                    ReferencedHost = null;
                    ObjectName = typeHost.Path;
                }
                Init(valueData.Host);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The template's control settings, looked up from the tree of host.
        /// </summary>
        public IThemeControl GetControl(NodeHost host)
        {
            return host.MainNode.GetNode(ObjectName)?.GetControl();
        }

        public override void ObjectValueChanged(string path, string objectProperty, object data)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(path, objectProperty, data);
            }
        }

        #endregion
    }
}
