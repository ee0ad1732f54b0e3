/*
 * Holds a synced device's capability attributes, serialized to JSON under the names given. Scalar
 * attributes are nullable, so a device can leave them unset. Fan speeds nest three levels deep: a
 * FanSpeeds list of Speed entries, each holding SpeedValue groups of synonyms for one language.
 * The classes that hold lists create empty ones in their constructors, so items can be added
 * straight away.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NORSAVANGoogleSmartHome.Common
{
	public class DeviceAttributes
	{
		[JsonProperty("temperatureMinK")]
		public int? TemperatureMinK { get; set; }

		[JsonProperty("temperatureMaxK")]
		public int? TemperatureMaxK { get; set; }

		[JsonProperty("sceneReversible")]
		public bool? SceneReversible { get; set; }

		[JsonProperty("pausable")]
		public bool? Pausable { get; set; }

		[JsonProperty("availableThermostatModes")]
		public string AvailableThermostatModes { get; set; }

		[JsonProperty("thermostatTemperatureUnit")]
		public string ThermostatTemperatureUnit { get; set; }

		[JsonProperty("availableFanSpeeds")]
		public FanSpeeds AvailableFanSpeeds { get; set; }

		[JsonProperty("reversible")]
		public bool? Reversible { get; set; }

		[JsonProperty("temperatureUnitForUX")]
		public string TemperatureUnitForUx { get; set; }

		[JsonProperty("temperatureRange")]
		public TemperatureRange TemperatureRange { get; set; }
	}

	public class FanSpeeds
	{
		public FanSpeeds()
		{
			// Starts with no speeds and is marked unordered.
			Speeds = new List<Speed>();
			Ordered = false;
		}

		[JsonProperty("speeds")]
		public List<Speed> Speeds { get; set; }

		[JsonProperty("ordered")]
		public bool Ordered { get; set; }
	}

	public class Speed
	{
		public Speed()
		{
			SpeedValues = new System.Collections.Generic.List<SpeedValue>();
		}

		[JsonProperty("speed_name")]
		public string SpeedName { get; set; }

		[JsonProperty("speed_values")]
		public System.Collections.Generic.List<SpeedValue> SpeedValues { get; set; }
	}

	public class SpeedValue
	{
		public SpeedValue()
		{
			SpeedSynonym = new System.Collections.Generic.List<string>();
			// Each synonym group defaults to English unless Language is changed.
			Language = "en";
		}

		[JsonProperty("speed_synonym")]
		public System.Collections.Generic.List<string> SpeedSynonym { get; set; }

		[JsonProperty("lang")]
		public string Language { get; set; }
	}

	public class TemperatureRange
	{
		/// <summary>
		/// Takes the minimum first, then the maximum, and stores both as given without comparing
		/// them.
		/// </summary>
		public TemperatureRange(int min, int max)
		{
			MinThresholdCelsius = min;
			MaxThresholdCelsius = max;
		}

		[JsonProperty("minThresholdCelsius")]
		public int MinThresholdCelsius { get; set; }

		[JsonProperty("maxThresholdCelsius")]
		public int MaxThresholdCelsius { get; set; }
	}
}
