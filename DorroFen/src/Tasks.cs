/*
 * Declares an empty serializable folder node for tasks. It adds no state, so both constructors and
 * GetObjectData only defer to NodeBase.
 */
using System;
using System.Runtime.Serialization;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Plugin;

namespace DorroFen
{
    [Serializable()]
    [NodeInfo(DisplayName = "Tasks", Icon = "DorroFen.Icons.Tasks.svg", Info = "Contains logical operations.", Catergory = "Tasks", FolderNode = true, SystemNode = true)]
    public class Tasks : NodeBase
    {
        public Tasks()
        {

        }

        /// <summary>
        /// Called during deserialization; it hands the stream data to NodeBase unchanged.
        /// </summary>
        public Tasks(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {

        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

        }
    }
}
