/*
 * Defines a serializable reference to a function, built on ObjectReference. It reports itself
 * empty when it holds no object name, and ScriptIgnore keeps that flag out of JavaScriptSerializer
 * output.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using MelviLix.Data;

namespace MelviLix.References
{
    [Serializable]
    [Editor("RenriLia.Tasks.TypeEditors.FunctionReferenceEditor, RenriLia.Tasks", typeof(UITypeEditor))]
    public class FunctionReference : ObjectReference 
    {
        public FunctionReference(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
        }
        public FunctionReference()
        {

        }
        [ScriptIgnore]
        public bool Empty
        {
            get { return string.IsNullOrEmpty(ObjectName); }
        }
    }
}
