/*
 * Builds, from each Device child node, a device description holding its id, type, name, traits and
 * trait attributes. Each trait is added when its required references are not Empty. The shared
 * attributes object is created by the first trait that needs one, and later traits reuse it. The
 * color temperature step assigns a fresh object instead of reusing one, so it has to stay ahead of
 * the steps that only create one when it is null.
 */
namespace NORSAVANGoogleSmartHome {

    using System;
    using System.Collections.Generic;

    using MelviLix.Attributes;
    using MelviLix.Plugin;
    using MelviLix.Data;

    using NORSAVANGoogleSmartHome.Common;


    [Serializable]
    [NodeInfo(DisplayName = "Devices",
              Parents     = "NORSAVANGoogleSmartHome.GoogleSmartHome, NORSAVANGoogleSmartHome",
              Icon        = "NORSAVANGoogleSmartHome.Icons.GoogleSmartHome.svg",
              Info        = "Google smart home devices node.")]
    public class Devices : NodeBase {

        #region *** Constructors ***
        public Devices() {}
        #endregion


        #region *** Functions    ***
        /// <summary>
        /// Returns a new list on each call, with one entry per Device child in the order
        /// GetSubnodeList yields them; with no children, the list is empty. A device with no bound
        /// references still appears, with an empty trait list.
        /// </summary>
        public List<GoogleSmartHomeDeviceInfo> GetDevices() {
            List<GoogleSmartHomeDeviceInfo> list = new List<GoogleSmartHomeDeviceInfo>();

            // The cast on the next line assumes every subnode returned for this type name holds a
            // Device.
            foreach (NodeHost nodeHost in Host.GetSubnodeList("NORSAVANGoogleSmartHome.Device, NORSAVANGoogleSmartHome")) {
                Device device = (Device)nodeHost.NodeObject;
                // The id comes from the node host, not from any device setting.
                GoogleSmartHomeDeviceInfo deviceInfo = new GoogleSmartHomeDeviceInfo() {
                    DeviceId   = nodeHost.ID,
                    DeviceType = device.DeviceType
                };

                if (!device.OnOffTrait.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.OnOff);
                }

                if (!device.BrightnessTrait.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.Brightness);
                }

                if (!device.ColorTrait.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.ColorSpectrum);
                }

                if (!device.ColorTemperatureTrait.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.ColorTemperature);
                    // Assigns a new attributes object rather than reusing an existing one. This is
                    // correct only while no earlier step has set Attributes; if this step were
                    // moved below the scene, start/stop or fan speed steps, their attributes would
                    // be discarded.
                    deviceInfo.Attributes = new DeviceAttributes() {
                        TemperatureMaxK = device.ColorTemperatureMax,
                        TemperatureMinK = device.ColorTemperatureMin,
                    };
                }

                // All three references are required. For example, binding CurrentCycle and
                // CurrentTotalRemainingTime but not CurrentCycleRemainingTime reports no RunCycle.
                if (!device.CurrentCycleReference.Empty &&
                    !device.CurrentTotalRemainingTimeReference.Empty &&
                    !device.CurrentCycleRemainingTimeReference.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.RunCycle);
                }

                if (!device.DockTrait.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.Dock);
                }

                if (!device.SceneActivationReference.Empty) {
                    if (deviceInfo.Attributes == null) { deviceInfo.Attributes = new DeviceAttributes(); }
                    deviceInfo.DeviceTraits.Add(DeviceTraits.Scene);
                    // True only when a deactivation function is bound as well.
                    deviceInfo.Attributes.SceneReversible = !device.SceneDeactivationReference.Empty;
                }

                if (!device.StartReference.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.StartStop);
                    if (deviceInfo.Attributes == null) { deviceInfo.Attributes = new DeviceAttributes(); }
                    deviceInfo.Attributes.Pausable = !device.PauseReference.Empty;
                }

                if (!device.FanSpeedTrait.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.FanSpeed);
                    if (deviceInfo.Attributes == null) { deviceInfo.Attributes = new DeviceAttributes(); }
                    // Always false. A fresh FanSpeeds object is built on every call, so a speed
                    // list never carries over between calls.
                    deviceInfo.Attributes.Reversible = false;
                    deviceInfo.Attributes.AvailableFanSpeeds = new FanSpeeds(); // a new is created because device type can change at any time

                    // Will throw if the bound value is not a NORSAVANEnum. The setting filter is what
                    // keeps that from happening.
                    foreach (MelviLix.ValueTypes.EnumItem enumItem in ((MelviLix.ValueTypes.NORSAVANEnum)device.FanSpeedTrait.Value).StatusValues) {
                        // Example: enum items "Low" and "High" with French selected produce two
                        // speeds, each named by its item text, each with one value holding that
                        // same text as its only synonym and the language "fr".
                        Speed speed = new Speed() {
                            SpeedName = enumItem.Text,
                        };

                        SpeedValue sv = new SpeedValue();
                        sv.SpeedSynonym.Add(enumItem.Text);
                        string language = "en";
                        if (device.FanSpeedLanguage == FanSpeedLanguages.German) {
                            language = "de";
                        }
                        else if (device.FanSpeedLanguage == FanSpeedLanguages.French) {
                            language = "fr";
                        }
                        else if (device.FanSpeedLanguage == FanSpeedLanguages.Japanese) {
                            language = "ja";
                        }
                        sv.Language = language;
                        speed.SpeedValues.Add(sv);
                        deviceInfo.Attributes.AvailableFanSpeeds.Speeds.Add(speed);
                    }
                }

                if (!device.ThermostatModeReference.Empty) {
                    // Example: Mode and Ambient bound with no setpoints still reports
                    // TemperatureSetting. Mode alone reports nothing and sets no attributes.
                    if (!device.ThermostatSingleSetpointReference.Empty ||
                        (!device.ThermostatHighSetpointReference.Empty && !device.ThermostatLowSetpointReference.Empty) ||
                        !device.ThermostatAmbientReference.Empty) {
                        deviceInfo.DeviceTraits.Add(DeviceTraits.TemperatureSetting);
                        string availableThermostatModes = null;
                        // Joins item texts with commas and no spaces. For example, items off, heat
                        // and cool give "off,heat,cool". An enum with no items leaves the value
                        // null, and the cast throws if the bound value is not a NORSAVANEnum.
                        foreach (MelviLix.ValueTypes.EnumItem enumItem in ((MelviLix.ValueTypes.NORSAVANEnum)device.ThermostatModeReference.Value).StatusValues) {
                            if (String.IsNullOrEmpty(availableThermostatModes))
                                availableThermostatModes = enumItem.Text;
                            else
                                availableThermostatModes = availableThermostatModes + "," + enumItem.Text;
                        }
                        if (deviceInfo.Attributes == null) { deviceInfo.Attributes = new DeviceAttributes(); }
                        deviceInfo.Attributes.AvailableThermostatModes = availableThermostatModes;
                        // Sends "C" for C and "F" for every other unit value.
                        deviceInfo.Attributes.ThermostatTemperatureUnit = device.ThermostatTemperatureUnit == ControlTemperatureUnits.C ? "C" : "F";
                    }
                }

                if (!device.TemperatureControlSetpointReference.Empty) {
                    deviceInfo.DeviceTraits.Add(DeviceTraits.TemperatureControl);

                    if (deviceInfo.Attributes == null) { deviceInfo.Attributes = new DeviceAttributes(); }
                    deviceInfo.Attributes.TemperatureUnitForUx = device.TemperatureControlUnit == ControlTemperatureUnits.C ? "C" : "F";

                    // Takes the min and max thresholds as they are, 30 and 100 by default.
                    TemperatureRange tr = new TemperatureRange(device.TemperatureControlMinTreshold, device.TemperatureControlMaxTreshold);
                    deviceInfo.Attributes.TemperatureRange = tr;
                }

                // Set after all trait steps. It is sent as stored, even when null.
                deviceInfo.DeviceName = device.Name;
                list.Add(deviceInfo);
            }

            return list;
        }
        #endregion
    }
}
