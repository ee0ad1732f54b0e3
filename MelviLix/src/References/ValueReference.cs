using System;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace MelviLix.References
{
    /// <summary>
    /// Reference to a value of a node; Value and PropertyType come from ObjectReference.
    /// </summary>
    [Serializable]
    public class ValueReference : ObjectReference
    {
        public ValueReference()
        {
        }

        public ValueReference(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }

        /// <summary>
        /// Takes over a reference stored as a plain ObjectReference; the copy is unlinked until
        /// registered.
        /// </summary>
        public ValueReference(ObjectReference reference)
        {
            ObjectName = reference.ObjectName;
            PropertyName = reference.PropertyName;
        }

        [ScriptIgnore]
        public bool Empty
        {
            get { return string.IsNullOrEmpty(ObjectName); }
        }
    }
}
