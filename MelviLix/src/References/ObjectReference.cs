using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Web.Script.Serialization;
using MelviLix.Data;
using MelviLix.Helpers;

namespace MelviLix.References
{
    /// <summary>
    /// Link to the node ObjectName and, by PropertyName, to one of its values or functions. With
    /// an empty PropertyName it links to the node only.
    /// </summary>
    [Serializable]
    public class ObjectReference : ReferenceBase, ISerializable, ICloneable
    {
        #region Construction

        public ObjectReference()
        {
            ObjectName = string.Empty;
            PropertyName = string.Empty;
        }

        public ObjectReference(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
            if (SerCheck.HasValue(info, "PropertyName", typeof(string)))
                PropertyName = (string)info.GetValue("PropertyName", typeof(string));
        }

        #endregion

        #region Serialize

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("PropertyName", PropertyName);
        }

        #endregion

        public override event CMObjectPropertyChangedDelagate PropertyChanged;

        #region Properties

        /// <summary>
        /// Name of the value or function on the referenced node.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Reads and writes the referenced value through the node, so a write reaches its driver.
        /// Null while the reference is not resolved.
        /// </summary>
        [ScriptIgnore]
        public object Value
        {
            get { return ReferencedHost?.GetValue(PropertyName); }
            set { ReferencedHost?.SetValue(PropertyName, value); }
        }

        /// <summary>
        /// Runtime type of the referenced value, null while unresolved.
        /// </summary>
        [ScriptIgnore]
        public Type PropertyType
        {
            get { return ReferencedHost?.GetValueType(PropertyName); }
        }

        #endregion

        #region Methods

        public object ExecuteFunction(object[] arguments = null)
        {
            return ReferencedHost?.CallFunction(PropertyName, arguments);
        }

        /// <summary>
        /// Runs the function without waiting for it.
        /// </summary>
        public void ExecuteFunctionNewThread()
        {
            new Thread(() => ExecuteFunction()).Start();
        }

        /// <summary>
        /// Besides the node lists of the base, lists this reference on the referenced value or
        /// function, whichever carries PropertyName.
        /// </summary>
        public override void RegisterReference(NodeHost host)
        {
            base.RegisterReference(host);
            if (ReferencedHost != null && !string.IsNullOrEmpty(PropertyName))
            {
                ReferencedHost.RegisterValueReference(PropertyName, this);
                ReferencedHost.RegisterFunctionReference(PropertyName, this);
            }
        }

        /// <summary>
        /// Passes on changes of the referenced property, or of any property for a node link.
        /// </summary>
        public override void ObjectValueChanged(string path, string objectProperty, object data)
        {
            if (PropertyChanged != null && (string.IsNullOrEmpty(PropertyName) || objectProperty == PropertyName))
            {
                PropertyChanged(path, objectProperty, data);
            }
        }

        #endregion
    }
}
