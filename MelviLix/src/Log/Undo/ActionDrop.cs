/*
 * Records a drag-and-drop of a node from OldPath to NewPath. Undo moves it back into OldPath's
 * parent at OldIndex, and redo moves it again into NewPath's parent.
 */
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionDrop : IAdminAction
    {
        public string OldPath, NewPath;
        public int OldIndex;
        public override string ToString()
        {
            return "Drag (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            return "Path: " + OldPath + ", " + "Target: " + NewPath ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.Drop;
        }
    }
}
