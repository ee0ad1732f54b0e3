/*
 * Admin log source types used by IServer.LogConfigMessage and IAdminAction.LogType; values run by
 * position from Login = 0 to SetValueUnits = 19.
 */
namespace MelviLix.Log.Data
{
    public enum AdminLogSourceType
    {
		Login,
		LoginError,
		SetSetting,
		SetValue,
		ConfigChanged,
		SetValueError,
		Info,
		Exception,
		SetFile,
		Undo,
        Redo,
        Add,
        SetValueSetting,
        Rename,
        Delete,
        Move,
        Drag,
        Replace,
        Drop,
        SetValueUnits,
	}
}
