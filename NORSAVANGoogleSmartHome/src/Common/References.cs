/*
 * Tags which device setting an execute value targets; Execute branches on each tag.
 */
namespace NORSAVANGoogleSmartHome.Common
{
	public enum References
	{
		OnOff,
		Brightness,
		Color,
		ColorTemperature,
		Dock,
		FanSpeed,
		Scene,
		StartStop,
		PauseUnpause,
		ThermostatSetpoint,
		ThermostatSetpointHigh,
		ThermostatSetpointLow,
		ThermostatSetMode,
		TemperatureControl
	}
}
