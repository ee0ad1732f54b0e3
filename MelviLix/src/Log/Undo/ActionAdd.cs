/*
 * Records a node addition for the undo history. Undo deletes the node at Path, and redo adds a
 * copy of Object again under ParentPath with Name.
 */
using System;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionAdd : IAdminAction
    {
        public string Path { get; set; }
        public string ParentPath;
        /// <summary>
        /// The data representation of the node object. (Note: Not actual node)
        /// </summary>
        public NodeHost Object { get; set; }
        public string Name { get; set; }
        public override string ToString()
        {
            return "Add (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            // Object must be non-null here, since its NodeObjectType is read unconditionally.
            return "Path: " + Path + ", " + "Name: " + Name + ", " + "Data: " + Object.NodeObjectType ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.Add;
        }
    }
}
