/*
 * Lists the capability groups a device can declare when it is described for sync.
 */
namespace NORSAVANGoogleSmartHome.Common
{
	public enum DeviceTraits
	{
		Brightness,
		ColorSpectrum,
		ColorTemperature,
		Dock,
		FanSpeed,
		Modes,
		OnOff,
		RunCycle,
		Scene,
		StartStop,
		TemperatureControl,
		TemperatureSetting,
		Toggles
	}
}
