namespace MelviLix.Drivers
{
	// Debug Type
	public enum DebugType { Bytes, ASCII, UTF8 }
}
