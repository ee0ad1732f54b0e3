/*
 * Lists run cycle languages; QueryDevices sends French as fr, German as de and any other language
 * as en.
 */
namespace NORSAVANGoogleSmartHome
{
	public enum RunCycleLanguages
	{
		English = 0,
		German = 1,
		French = 2
	}
}
