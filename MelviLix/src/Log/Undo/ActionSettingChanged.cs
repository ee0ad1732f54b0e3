/*
 * Records a change of one named setting on the node at Path. The old and new SettingData are both
 * kept, so undo and redo can apply either name and value.
 */
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
    public class ActionSettingChanged : IAdminAction
    {
        public string Path { get; set; }

        public SettingData NewSetting { get; set; }
        public SettingData OldSetting { get; set; }

        public override string ToString()
        {
            return "Set setting (" + ToShortString() + ").";
        }
        public string ToShortString()
        {
            // Value.ToString() runs before the password check, so Value must be non-null even when
            // the text will be masked as ***.
            string data = NewSetting.Value.ToString();
            if (NewSetting.PasswordField)
                data = "***";
            return "Path: " + Path + ", " + "Setting: " + NewSetting.Name + ", " + "Data: " + data ?? "";
        }
        public AdminLogSourceType LogType()
        {
            return Log.Data.AdminLogSourceType.SetSetting;
        }
    }
}
