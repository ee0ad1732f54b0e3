/*
 * Wraps a plugin function's metadata so it can be serialized by its name alone and invoked by
 * reflection once bound to a node object. Init must supply the target node before Run; otherwise
 * Run returns null without invoking anything.
 */
using System;
using System.Collections.Generic;
using MelviLix.NameSpace;
using MelviLix.Plugin;
using MelviLix.References;
using System.Runtime.Serialization;

namespace MelviLix.Data
{
    [Serializable]
    public class FunctionData : NodeFunctionInfo,ISerializable
    {
        public List<ReferenceInfoUsagesWrapper> References = new List<ReferenceInfoUsagesWrapper>();
        NodeBase mNodeObject;

        /// <summary>
        /// Only the name is restored, under the same key GetObjectData writes. The bound node is
        /// not restored, and References is left as the empty list its field initializer creates.
        /// </summary>
        public FunctionData(SerializationInfo info, StreamingContext context)
        {
            Name = (String)info.GetValue("NodeFunctionInfo+<Name>k__BackingField", typeof(String));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("NodeFunctionInfo+<Name>k__BackingField", Name);
        }

        public FunctionData(NodeFunctionInfo nsi)
            : base(nsi)
        {
            this.References = new List<ReferenceInfoUsagesWrapper>();
        }

        /// <summary>
        /// Stores the object the function will be invoked on, then initializes the inherited
        /// metadata from info.
        /// </summary>
        public void Init(NodeFunctionInfo info, NodeBase nodeObject)
        {
            mNodeObject = nodeObject;
            this.Init(info);
        }

        public object Run(object[] arguments)
        {
            if (mNodeObject != null)
            {
                // Arguments go straight to MethodInfo.Invoke, so their count and types must match
                // the method's parameters. Exceptions thrown inside the method arrive wrapped in
                // TargetInvocationException.
                return this.MethodInfo.Invoke(mNodeObject, arguments);
            }

            return null;
        }




    }
}
