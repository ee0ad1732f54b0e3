/*
 * Records a node deletion. Undo re-inserts a copy of Object under ParentPath with Name at Index,
 * and redo removes the node at ObjectPath again.
 */
using System;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionDelete : IAdminAction
    {
        public string ObjectPath { get; set; }
        /// <summary>
        /// The data representation of the node object. (Note: Not actual node)
        /// </summary>
        public NodeHost Object { get; set; }

        public string ParentPath { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Position among the parent's subnodes that undo gives the re-inserted node.
        /// </summary>
        public int Index;

        public override string ToString()
        {
            return "Delete (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            return "Path: " + ObjectPath ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.Delete;
        }
    }
}
