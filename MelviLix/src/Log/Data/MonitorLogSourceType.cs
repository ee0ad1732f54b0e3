/*
 * Monitor log source types, numbered by position from Value = 0 to Exception = 6.
 */
namespace MelviLix.Log.Data
{
    public enum MonitorLogSourceType
    {
		Value,
		Setting,
		Debug,
		SetValue,
		SetSetting,
		RunFunction,
		Exception
	}
}
