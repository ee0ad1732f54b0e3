namespace MelviLix.Drivers
{
	// Debug Type
	public enum DebugType { Bytes, Ascii, UTF8 }
}
