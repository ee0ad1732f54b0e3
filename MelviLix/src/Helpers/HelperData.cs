/*
 * Enumerations selecting which members a list shows, and the hemisphere of a latitude or
 * longitude.
 */
namespace MelviLix.Helpers
{
	// list filter
	public enum ShowFilter { Functions, ReadableProperties, WritableProperties, ReadableAndWritableProperties, FunctionsAndWritableProperties};

	public enum LatitudeTypeEnum { North, South };
	public enum LongitudeTypeEnum { East, West };
}
