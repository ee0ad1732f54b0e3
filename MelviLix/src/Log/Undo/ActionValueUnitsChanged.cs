/*
 * Records a units change of value Value on the node at Path. UndoRedo casts OldData and NewData to
 * SetValueUnitsParams, so any other type stored there makes undo or redo throw
 * InvalidCastException.
 */
using System;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Services;
using MelviLix.Services.Params;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionValueUnitsChanged : IAdminAction
    {
        public string Path { get; set; }
        public string Value { get; set; }
        public Object NewData { get; set; }
        public Object OldData { get; set; }

        public override string ToString()
        {
            return "Set value units (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            return "Path:" + Path + ", " + "Value:" + Value + ", " + "Data: " + NewData ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.SetValueUnits;
        }
    }
}
