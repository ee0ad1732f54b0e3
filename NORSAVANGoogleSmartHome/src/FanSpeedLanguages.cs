/*
 * Lists fan speed languages with fixed numeric values from zero to three.
 */
namespace NORSAVANGoogleSmartHome
{
	public enum FanSpeedLanguages
	{
		English = 0,
		German = 1,
		French = 2,
		Japanese = 3
	}
}
