/*
 * Records a node rename. Undo renames the node found at NewPath back to OldName, and redo renames
 * the node at OldPath to NewName, so both paths must be recorded.
 */
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionRename : IAdminAction
    {
        public string OldName { get; set; }
        public string NewName { get; set; }
        public string OldPath;
        public string NewPath;
        public override string ToString()
        {
            return "Rename (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            return "Path: " + OldPath + ", " + "Data: " + NewName ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.Rename;
        }
    }
}
