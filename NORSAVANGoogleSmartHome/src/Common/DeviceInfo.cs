/*
 * Models the query answer for one device. A DeviceInfo pairs a fixed id with a DeviceState whose
 * nullable fields, grouped by trait, are filled only for the traits the device has. QueryDevices
 * in GoogleSmartHome creates these objects and sets their state fields from the device's
 * references.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NORSAVANGoogleSmartHome.Common
{
	public class DeviceInfo
	{
		#region Property

		/// <summary>
		/// Get-only, so the id is fixed by the constructor.
		/// </summary>
		public string DeviceId { get; }

		public DeviceState State { get; set; }

		#endregion

		#region Constructors

		public DeviceInfo(string deviceId)
		{
			DeviceId = deviceId;
			// State starts empty, so callers can set individual fields without a null check.
			State = new DeviceState();
		}

		#endregion
	}

	public class DeviceState
	{
		#region OnOff

		[JsonProperty("on")]
		public bool? On { get; set; }

		[JsonProperty("online")]
		public bool? Online { get; set; }

		#endregion

		#region StartStop

		[JsonProperty("isPaused")]
		public bool? IsPaused { get; set; }

		[JsonProperty("isRunning")]
		public bool? IsRunning { get; set; }

		[JsonProperty("isDocked")]
		public bool? IsDocked { get; set; }

		[JsonProperty("start")]
		public bool? Start { get; set; }

		[JsonProperty("pause")]
		public bool? Pause { get; set; }

		#endregion

		#region Scene

		[JsonProperty("deactivate")]
		public bool? Deactivate { get; set; }

		#endregion

		#region ColorSpectrum

		[JsonProperty("brightness")]
		public int? Brightness { get; set; }

		/// <summary>
		/// QueryDevices replaces this object when a color temperature is present, so only one of
		/// spectrum or temperature survives.
		/// </summary>
		[JsonProperty("color")]
		public Color Color { get; set; }

		#endregion

		#region Modes

		[JsonProperty("currentModeSettings")]
		public Dictionary<string, string> CurrentModeSettings { get; set; }

		#endregion

		#region RunCycle

		/// <summary>
		/// This is a list, although QueryDevices adds only one entry to it.
		/// </summary>
		[JsonProperty("currentRunCycle")]
		public List<RunCycle> CurrentRunCycle { get; set; }

		[JsonProperty("currentTotalRemainingTime")]
		public int? CurrentTotalRemainingTime { get; set; }

		[JsonProperty("currentCycleRemainingTime")]
		public int? CurrentCycleRemainingTime { get; set; }

		#endregion

		#region TemperatureSetting

		[JsonProperty("thermostatMode")]
		public string ThermostatMode { get; set; }

		[JsonProperty("thermostatTemperatureSetpoint")]
		public int? ThermostatTemperatureSetpoint { get; set; }

		[JsonProperty("thermostatTemperatureAmbient")]
		public int? ThermostatTemperatureAmbient {get; set;}

		[JsonProperty("thermostatTemperatureSetpointHigh")]
		public int? ThermostatTemperatureSetpointHigh { get; set; }

		[JsonProperty("thermostatTemperatureSetpointLow")]
		public int? ThermostatTemperatureSetpointLow { get; set; }

		[JsonProperty("thermostatHumidityAmbient")]
		public int? ThermostatHumidityAmbient { get; set; }

		#endregion

		#region Toggles

		[JsonProperty("currentToggleSettings")]
		public ToggleSettings CurrentToggleSettings { get; set; }

		#endregion

		#region FanSpeed

		[JsonProperty("currentFanSpeedSetting")]
		public string CurrentFanSpeedSetting { get; set; }

		[JsonProperty("fanSpeed")]
		public string FanSpeed { get; set; }

		#endregion

		#region TemperaturControl

		/// <summary>
		/// These are doubles, unlike the integer thermostat fields, but QueryDevices still
		/// truncates the values to whole numbers before storing them.
		/// </summary>
		[JsonProperty("temperatureSetpointCelsius")]
		public double? TemperatureSetpointCelsius { get; set; }

		[JsonProperty("temperatureAmbientCelsius")]
		public double? TemperatureAmbientCelsius { get; set; }

		[JsonProperty("temperature")]
		public double? Temperature { get; set; }
		
		#endregion
	}

	public class Color
	{
		#region Properties

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("temperature")]
		public int? Temperature { get; set; }

		/// <summary>
		/// Holds a packed 0xRRGGBB value, as produced by ColorConverter.GetHexNumber.
		/// </summary>
		[JsonProperty("spectrumRGB")]
		public int? SpectrumRGB { get; set; }

		#endregion
	}

	public class RunCycle
	{
		#region Properties

		[JsonProperty("currentCycle")]
		public string CurrentCycle { get; set; }

		[JsonProperty("nextCycle")]
		public string NextCycle { get; set; }

		/// <summary>
		/// Holds a language code of en, fr or de, chosen in QueryDevices.
		/// </summary>
		[JsonProperty("lang")]
		public string Lang { get; set; }

		#endregion
	}

	/// <summary>
	/// Sterilization is a plain bool, so it serializes as false when never set, unlike the nullable
	/// state fields.
	/// </summary>
	public class ToggleSettings
	{
		[JsonProperty("sterilization ")]
		public bool Sterilization { get; set; }
	}
}
