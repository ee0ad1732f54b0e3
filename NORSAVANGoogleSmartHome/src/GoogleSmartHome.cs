/*
 * Answers Google smart home requests by command type. Sync reads device descriptions from a named
 * devices node. Query turns each device's non-empty value references into a DeviceState. Execute
 * writes incoming values into those references and then answers exactly as Query would for the
 * same ids. Each device is looked up again by id among the host's Device subnodes, and AgentId
 * identifies this node in sync answers and in the posted sync request.
 */
using MelviLix;
using MelviLix.Data;
using MelviLix.Helpers;
using System;
using System.Collections.Generic;
using MelviLix.Plugin;
using NORSAVANGoogleSmartHome.Common;
using MelviLix.Drawing;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using MelviLix.ValueTypes;
using Newtonsoft.Json;

namespace NORSAVANGoogleSmartHome
{
	[Serializable]
	[MelviLix.Attributes.NodeInfo(
			DisplayName = "Google Smart Home",
			Icon = "NORSAVANGoogleSmartHome.Icons.GoogleSmartHome.svg",
			Info = "Google Smart Home service node.",
			SystemNode = true)]
	public class GoogleSmartHome : NodeBase
	{
		public GoogleSmartHome()
		{
			// Each constructed node gets a new random id, and the setting is marked read-only.
			AgentId = Guid.NewGuid().ToString();
		}

        [MelviLix.Attributes.SettingInfo(ReadOnly = true)]
		public string AgentId
		{
			get;
			set;
		}

		[MelviLix.Attributes.FunctionInfo(DisplayName = "Request Sync", Description = "Request Sync will tell Google to make a SYNC call.")]
		public void RequestSync()
		{
			JObject obj = new JObject();
			obj ["agent_user_id"] = AgentId;

			var client = new HttpClient()
			{
				// NORSAVAN_CLOUD_URL, when set, points the post elsewhere (e.g. http://127.0.0.1:8080/).
				BaseAddress = new Uri(Environment.GetEnvironmentVariable("NORSAVAN_CLOUD_URL") ?? "https://www.automation-cloud.example/")
			};

			// The post is not awaited, so the method returns at once and neither the response nor
			// any error is seen here.
			var response = client.PostAsync("api/GoogleSmartHome/SyncRequest", new StringContent(JsonConvert.SerializeObject(obj), System.Text.Encoding.UTF8, "application/json"));
		}

		/// <summary>
		/// Entry point for all Google requests. Sync carries the devices-node name in Value, Query
		/// the device ids and Execute its ExecuteDetails; Execute answers with the states of the
		/// devices it changed. Values read from JSON are converted to those types.
		/// </summary>
		public object GoogleSmartHomeRequest(NORSAVANCommand command)
		{
			if (command.Type == CommandType.Sync)
			{
				// Value is the name of the devices node to read.
				return new SyncResponse() { Devices = GetDevices(Convert.ToString(command.Value)), AgendUserId = AgentId };
			}
			else if (command.Type == CommandType.Query)
			{
				// Round-tripping through JToken accepts Value either as a JSON array or as an
				// already typed list.
				return QueryDevices(JToken.FromObject(command.Value).ToObject<List<string>>());
			}
			else
			{
				// Values are applied first, so the answer reflects the device state after the
				// changes.
				ExecuteDetails details = JToken.FromObject(command.Value).ToObject<ExecuteDetails>();
				Execute(details);
				return QueryDevices(details.Ids);
			}
		}

		/// <summary>
		/// Applies each value to each id in turn, so for one id a later value with the same
		/// reference overwrites an earlier one. The lookup runs inside the inner loop, so 2 ids and
		/// 3 values mean 6 lookups.
		/// </summary>
		private void Execute(ExecuteDetails details)
		{
			foreach (string id in details.Ids)
			{
				foreach (var item in details.Values)
				{
					// An unknown id is skipped, so it is also missing from the states returned.
					Device d = GetDevice(id);
					if (d == null)
					{
						continue;
					}

					if (item.Reference == References.OnOff)
					{
						SetValue(d.OnOffTrait, item.Value);
					}
					else if (item.Reference == References.Brightness)
					{
						SetValue(d.BrightnessTrait, item.Value);
					}
					else if (item.Reference == References.Color)
					{
						// The value is a packed 0xRRGGBB number; for example, 16744448 gives red
						// 255, green 128 and blue 0. Unlike SetValue, this path has no try/catch,
						// so a non-numeric value throws out of Execute.
						int color = Convert.ToInt32(item.Value);
						MelviLix.Drawing.Color c = Common.ColorConverter.GetColorFromHex(color);
						d.ColorTrait.Value = c;
					}
					else if (item.Reference == References.ColorTemperature)
					{
						SetValue(d.ColorTemperatureTrait, item.Value);
					}
					else if (item.Reference == References.Dock)
					{
						SetValue(d.DockTrait, item.Value);
					}
					else if (item.Reference == References.Scene)
					{
						// The value must be a boxed bool. True runs the activation function on a
						// new thread, and false runs the deactivation function only when one is
						// set.
						if ((bool)item.Value)
						{
							d.SceneActivationReference.ExecuteFunctionNewThread();
						}
						else if (!d.SceneDeactivationReference.Empty)
						{
							d.SceneDeactivationReference.ExecuteFunctionNewThread();
						}
					}
					else if (item.Reference == References.StartStop)
					{
						SetValue(d.StartReference, item.Value);
					}
					else if (item.Reference == References.PauseUnpause)
					{
						SetValue(d.PauseReference, item.Value);
					}
					else if (item.Reference == References.ThermostatSetMode)
					{
						// Picks the first status entry whose text contains the requested name,
						// ignoring case, so heat matches Heating. With no match, Mode stays as it
						// was, and the enum object is then assigned back to the reference.
						NORSAVANEnum e = (NORSAVANEnum)d.ThermostatModeReference.Value;

						foreach (var enumItem in e.StatusValues)
						{
							if (enumItem.Text.ToLower().Contains(Convert.ToString(item.Value).ToLower()))
							{
								e.Mode = enumItem.Value;
								break;
							}
						}
						d.ThermostatModeReference.Value = e;
					}
					else if (item.Reference == References.ThermostatSetpoint)
					{
						SetValue(d.ThermostatSingleSetpointReference, item.Value);
					}
					else if (item.Reference == References.ThermostatSetpointHigh)
					{
						SetValue(d.ThermostatHighSetpointReference, item.Value);
					}
					else if (item.Reference == References.ThermostatSetpointLow)
					{
						SetValue(d.ThermostatLowSetpointReference, item.Value);
					}
					else if (item.Reference == References.FanSpeed)
					{
						// Uses the same first-contains match as the thermostat mode, applied to
						// the fan speed entries.
						NORSAVANEnum e = (NORSAVANEnum)d.FanSpeedTrait.Value;

						foreach (var enumItem in e.StatusValues)
						{
							if (enumItem.Text.ToLower().Contains(Convert.ToString(item.Value).ToLower()))
							{
								e.Mode = enumItem.Value;
								break;
							}
						}
						d.FanSpeedTrait.Value = e;
					}
					else if (item.Reference == References.TemperatureControl)
					{
						SetValue(d.TemperatureControlSetpointReference, item.Value);
					}
				}
			}
		}

		/// <summary>
		/// Builds one DeviceInfo per id that resolves to a device, in request order. Unknown ids
		/// are dropped, so the list can be shorter than the input.
		/// </summary>
		private List<DeviceInfo> QueryDevices(List<string> deviceIds)
		{
			List<DeviceInfo> result = new List<DeviceInfo>();

			foreach (var id in deviceIds)
			{
				Device d = GetDevice(id);

				// Must have a reference back to a device.
				if (d != null)
				{
					DeviceInfo info = new DeviceInfo(id);

					if (!d.OnOffTrait.Empty)
					{
						bool state = (bool)d.OnOffTrait.Value;
						info.State.On = state;
					}

					if (!d.BrightnessTrait.Empty)
					{
						double brightness = Convert.ToDouble(d.BrightnessTrait.Value);
						// The value is truncated toward zero, so 57.9 is reported as 57.
						info.State.Brightness = (int)brightness;
					}

					if (!d.ColorTrait.Empty)
					{
						MelviLix.Drawing.Color color = (MelviLix.Drawing.Color)d.ColorTrait.Value;
						info.State.Color = new Common.Color() { SpectrumRGB = Common.ColorConverter.GetHexNumber(color) };
					}

					if (!d.ColorTemperatureTrait.Empty)
					{
						double temperature = Convert.ToDouble(d.ColorTemperatureTrait.Value);
						// This overwrites any Color built from the RGB trait above, so a device
						// with both reports only its color temperature.
						info.State.Color = new Common.Color() { Temperature = (int)temperature };
					}

					if (!d.DockTrait.Empty)
					{
						bool dock = (bool)d.DockTrait.Value;
						info.State.IsDocked = dock;
					}

					// Run cycle state is reported only when all three of these references are set;
					// the next cycle is optional.
					if (!d.CurrentCycleReference.Empty &&
						!d.CurrentTotalRemainingTimeReference.Empty &&
						!d.CurrentCycleRemainingTimeReference.Empty)
					{
						string currentCycle = (string)d.CurrentCycleReference.Value;
						string lang = "en";
						if (d.RunCycleLanguage == RunCycleLanguages.French)
						{
							lang = "fr";
						}
						else if (d.RunCycleLanguage == RunCycleLanguages.German)
						{
							lang = "de";
						}

						double totalTime = Convert.ToDouble(d.CurrentTotalRemainingTimeReference.Value);
						double cycleTime = Convert.ToDouble(d.CurrentCycleRemainingTimeReference.Value);

						info.State.CurrentRunCycle = new System.Collections.Generic.List<RunCycle>();
						RunCycle rc = new RunCycle() { CurrentCycle = currentCycle, Lang = lang };

						if (!d.NextCycleReference.Empty)
						{
							rc.NextCycle = (string)d.NextCycleReference.Value;
						}

						info.State.CurrentRunCycle.Add(rc);
						info.State.CurrentTotalRemainingTime = (int)totalTime;
						info.State.CurrentCycleRemainingTime = (int)cycleTime;
					}

					// Online is set only for devices with a scene activation reference; for other
					// devices it stays null.
					if (!d.SceneActivationReference.Empty)
					{
						info.State.Online = true;
					}

					if (!d.StartReference.Empty)
					{
						info.State.IsRunning = (bool)d.StartReference.Value;

						// Pause state is reported only alongside a start reference.
						if (!d.PauseReference.Empty)
						{
							info.State.IsPaused = (bool)d.PauseReference.Value;
						}
					}

					if (!d.ThermostatModeReference.Empty)
					{
						string mode = ((NORSAVANEnum)d.ThermostatModeReference.Value).GetName();
						info.State.ThermostatMode = mode;
					}

					if (!d.ThermostatSingleSetpointReference.Empty)
					{
						info.State.ThermostatTemperatureSetpoint = (int)Convert.ToDouble(d.ThermostatSingleSetpointReference.Value);
					}

					if (!d.ThermostatHighSetpointReference.Empty)
					{
						info.State.ThermostatTemperatureSetpointHigh = (int)Convert.ToDouble(d.ThermostatHighSetpointReference.Value);
					}

					if (!d.ThermostatLowSetpointReference.Empty)
					{
						info.State.ThermostatTemperatureSetpointLow = (int)Convert.ToDouble(d.ThermostatLowSetpointReference.Value);
					}

					if (!d.ThermostatAmbientReference.Empty)
					{
						info.State.ThermostatTemperatureAmbient = (int)Convert.ToDouble(d.ThermostatAmbientReference.Value);
					}

					if (!d.ThermostatHumidityAmbientReference.Empty)
					{
						info.State.ThermostatHumidityAmbient = (int)Convert.ToDouble(d.ThermostatHumidityAmbientReference.Value);
					}

					if (!d.FanSpeedTrait.Empty)
					{
						string fanSpeed = ((NORSAVANEnum)d.FanSpeedTrait.Value).GetName();
						info.State.CurrentFanSpeedSetting = fanSpeed;
					}

					if (!d.TemperatureControlSetpointReference.Empty)
					{
						// The value is truncated to a whole number before being stored as a
						// double, so 21.7 is reported as 21.
						info.State.TemperatureSetpointCelsius = (int)Convert.ToDouble(d.TemperatureControlSetpointReference.Value);
					}

					if (!d.TemperatureControlAmbientReference.Empty)
					{
						info.State.TemperatureAmbientCelsius = (int)Convert.ToDouble(d.TemperatureControlAmbientReference.Value);
					}

					result.Add(info);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns an empty list when the node is missing, is not a Devices node, or yields no
		/// list.
		/// </summary>
		private List<GoogleSmartHomeDeviceInfo> GetDevices(string applianceGroup)
		{
			Devices d = Host.GetNode(applianceGroup)?.NodeObject as Devices;
			List<GoogleSmartHomeDeviceInfo> devices = d?.GetDevices();
			if (devices != null)
			{
				return devices;
			}

			return new System.Collections.Generic.List<GoogleSmartHomeDeviceInfo>();
		}

		private Device GetDevice(string id)
		{
			// SingleOrDefault throws if two Device subnodes share the same id, and returns null
			// when none matches.
			var node = Host.GetSubnodeList("NORSAVANGoogleSmartHome.Device, NORSAVANGoogleSmartHome").SingleOrDefault(x => x.ID == id);
			if (node != null)
			{
				return node.NodeObject as Device;
			}

			return null;
		}

		/// <summary>
		/// The target type comes from the reference's current value, so a current value of 20.0
		/// turns an incoming 21 into 21.0. When the current value is null or of another type,
		/// nothing is written, and any conversion or cast failure is swallowed, which leaves the
		/// old value in place.
		/// </summary>
		private void SetValue(MelviLix.References.ValueReference valueReference, object value)
		{
			try
			{
				if (valueReference.Value is double)
				{
					valueReference.Value = Convert.ToDouble(value);
				}
				else if (valueReference.Value is int)
				{
					valueReference.Value = Convert.ToInt32(value);
				}
				else if (valueReference.Value is bool)
				{
					// This is a direct cast, so only a boxed bool works; a string such as true
					// throws and is caught below.
					valueReference.Value = (bool)value;
				}
			}
			catch { }
		}
	}
}
