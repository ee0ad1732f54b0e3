/*
 * Lists two temperature unit choices, named C and F.
 */
namespace NORSAVANGoogleSmartHome
{
	public enum ControlTemperatureUnits
	{
		C,
		F
	}
}
