/*
 * Records swapping the node at ObjectPath for another. Undo puts OldObject back and redo puts
 * NewObject back. The short text reads NewObject's type, so NewObject must be set.
 */
using System;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionReplace : IAdminAction
    {
        public string ObjectPath { get; set; }

        public NodeHost OldObject { get; set; }
        public NodeHost NewObject { get; set; }

        public override string ToString()
        {
            return "Replace (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            return "Path: " + ObjectPath + ", " + "Type: " + NewObject.NodeObjectType ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.Replace;
        }
    }
}
