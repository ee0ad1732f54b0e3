/*
 * Records a reorder of a node inside its own parent. Undo moves the node at ObjectPath back to
 * OldIndex and redo moves it to NewIndex, with the parent left unchanged.
 */
using System;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionMove : IAdminAction
    {
        public string ObjectPath;
        public int OldIndex;
        public int NewIndex;

        public override string ToString()
        {
            return "Move (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            return "Path: " + ObjectPath + ", " + "Index: " + NewIndex ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.Move;
        }
    }
}
