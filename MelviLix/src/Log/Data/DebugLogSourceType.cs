/*
 * Debug log source types, numbered by position from Write = 0 to Serial = 4.
 */
namespace MelviLix.Log.Data
{
    public enum DebugLogSourceType
    {
		Write,
		Read,
		Info,
		Exception,
		Serial
	}
}
