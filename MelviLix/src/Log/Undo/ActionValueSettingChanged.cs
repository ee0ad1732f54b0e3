/*
 * Records a change to setting Setting of value Value on the node at Path. Undo and redo pass
 * OldData or NewData unchanged to SetValueSetting, and the short text shows NewData.
 */
using System;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Services;
using MelviLix.Services.Params;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
	public class ActionValueSettingChanged : IAdminAction
	{
        public string Path { get; set; }

        public string Value { get; set; }

        public Object NewData { get; set; }

        public Object OldData { get; set; }

        public string Setting { get; set; }

		public override string ToString ()
		{
			return "Set value setting ("+ToShortString ()+").";
		}

		public string ToShortString ()
		{
			return "Path:"+Path + ", "+"Value:"+Value + ", "+"Setting: "+Setting + ", "+"Data: "+NewData ?? "";
		}

		public AdminLogSourceType LogType ()
		{
			return Log.Data.AdminLogSourceType.SetValueSetting;
		}
	}
}
