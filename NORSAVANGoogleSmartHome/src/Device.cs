/*
 * Describes one smart home device as a node. It holds a name, a device type and one group of
 * settings per trait. Most settings are references bound to values or functions elsewhere in the
 * host system; the rest are plain values such as Kelvin limits, languages and temperature units.
 * The constructor creates an unbound reference for every reference property and sets the plain
 * defaults. Init then passes the node's Host to each of those references. Devices.GetDevices reads
 * these properties and reports a trait only when its required references are not Empty, so binding
 * a reference is what switches a trait on.
 */
namespace NORSAVANGoogleSmartHome {

    using System;

    using MelviLix.Attributes;
    using MelviLix.Data;
    using MelviLix.Plugin;
    using MelviLix.References;
    using MelviLix.ValueTypes;


    /// <summary>
    /// The Parents entry places this node under a Devices node. Devices.GetDevices finds these
    /// nodes by the assembly-qualified name "NORSAVANGoogleSmartHome.Device,
    /// NORSAVANGoogleSmartHome", so renaming the class or the assembly means that lookup string
    /// must change as well.
    /// </summary>
    [Serializable]
    [NodeInfo(DisplayName    = "Device",
              Parents        = "NORSAVANGoogleSmartHome.Devices, NORSAVANGoogleSmartHome",
              SystemNode     = false,
              Icon           = "NORSAVANGoogleSmartHome.Icons.GoogleSmartHome.svg",
              Info           = "Google smart home device node.")]
    public class Device : NodeBase {
        #region *** Properties - General   ***
        /// <summary>
        /// Copied unchanged into DeviceName, after all traits have been evaluated. It may be null,
        /// because the constructor never sets it.
        /// </summary>
        [SettingInfo]
        public String Name { get; set; }
        /// <summary>
        /// Copied unchanged into the reported DeviceType. It is independent of which traits are
        /// bound: no type check restricts which traits a given type may report.
        /// </summary>
        [SettingInfo(DisplayName = "Device Type")]
        public DeviceTypeEnum DeviceType { get; set; }
        #endregion

        #region *** Properties - Traits    ***
        #region ------ General Traits -----
        /// <summary>
        /// When bound to a Boolean, the device reports the OnOff trait. No attributes are attached
        /// for this trait.
        /// </summary>
        [SettingInfo(
             DisplayName = "On/Off",
             Description = "The basic on and off functionality for any device that has binary on and off.",
             Category = "\tGeneral Traits",
             ObjectReferenceTypeFilter = "System.Boolean, mscorlib")]
        public ValueReference OnOffTrait { get; set; }
        
        /// <summary>
        /// When bound, the device reports the Brightness trait. The filter accepts either an Int32
        /// or a Double source.
        /// </summary>
        [SettingInfo(
             DisplayName = "Brightness",
             Description = "Control the brightness of a device.",
             Category = "\tGeneral Traits",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference BrightnessTrait { get; set; }
        
        /// <summary>
        /// Only a MelviLix.Drawing.Color value can be bound here; when bound, the device reports
        /// the ColorSpectrum trait.
        /// </summary>
        [SettingInfo(
             DisplayName = "Color",
             Description = "This trait belongs to any device that is able to set a color spectrum. This applies to 'full' color bulbs that take RGB color ranges.",
             Category = "\tGeneral Traits",
             ObjectReferenceTypeFilter = "MelviLix.Drawing.Color, MelviLix")]
        public ValueReference ColorTrait { get; set; }
        
        /// <summary>
        /// When bound, the device reports the Dock trait. No attributes are attached for it.
        /// </summary>
        [SettingInfo(
             DisplayName = "Dock",
             Description = "This trait is designed for self-mobile devices that can be commanded to return for charging. By and large, these are currently robotic vacuum cleaners, but this would also apply to some drones, delivery robots, and other future devices.",
             Category = "\tGeneral Traits",
             ObjectReferenceTypeFilter = "System.Boolean, mscorlib")]
        public ValueReference DockTrait { get; set; }
        #endregion

        #region --- Color temperature  ---
        /// <summary>
        /// When bound, the device reports ColorTemperature. GetDevices then sends
        /// ColorTemperatureMin and ColorTemperatureMax as the Kelvin range; the two limits are not
        /// sent while this stays unbound.
        /// </summary>
        [SettingInfo(
             DisplayName = "Color Temperature",
             Description = "This trait belongs to any devices that is able to set color temperature.",
             Category = "Color Temperature Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference ColorTemperatureTrait { get; set; }
        /// <summary>
        /// Defaults to 2000 K. It is sent as TemperatureMinK only when ColorTemperatureTrait is
        /// bound, and nothing here compares it with the maximum.
        /// </summary>
        [SettingInfo(
             DisplayName = "Color Temperature Min (K)",
             Description = "Minimum temperature supported by the light, in Kelvin.",
             Category = "Color Temperature Trait")]
        public Int32 ColorTemperatureMin { get; set; }
        /// <summary>
        /// Defaults to 6500 K. It is sent as TemperatureMaxK only when ColorTemperatureTrait is
        /// bound.
        /// </summary>
        [SettingInfo(
             DisplayName = "Color Temperature Max (K)",
             Description = "Maximum temperature supported by the light, in Kelvin.",
             Category = "Color Temperature Trait")]
        public Int32 ColorTemperatureMax { get; set; }
        #endregion

        #region --------- Run Cycle --------
        /// <summary>
        /// RunCycle is reported only when this reference and both remaining-time references are
        /// bound. Binding any two of the three reports nothing.
        /// </summary>
        [SettingInfo(
             DisplayName = "Current Cycle",
             Description = "Current cycle being performed; object of strings, keyed by language.",
             Category = "Run Cycle Trait",
             ObjectReferenceTypeFilter = "System.String, mscorlib;")]
        public ValueReference CurrentCycleReference { get; set; }
        /// <summary>
        /// GetDevices does not read this reference, so binding it alone changes nothing in the
        /// reported traits.
        /// </summary>
        [SettingInfo(
             DisplayName = "Next Cycle",
             Description = "Optional. Next cycle to perform; object of strings, keyed by language.",
             Category = "Run Cycle Trait",
             ObjectReferenceTypeFilter = "System.String, mscorlib;")]
        public ValueReference NextCycleReference { get; set; }
        /// <summary>
        /// Defaults to English. GetDevices does not read it when building the reported device.
        /// </summary>
        [SettingInfo(
             DisplayName = "Language",
             Description = "Language for the cycles above.",
             Category = "Run Cycle Trait")]
        public RunCycleLanguages RunCycleLanguage { get; set; }
        /// <summary>
        /// One of the three references that must all be bound before RunCycle is reported.
        /// </summary>
        [SettingInfo(
             DisplayName = "Current Total Remaining Time",
             Description = "Integer representing time remaining on operation, in seconds.",
             Category = "Run Cycle Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference CurrentTotalRemainingTimeReference { get; set; }
        /// <summary>
        /// One of the three references that must all be bound before RunCycle is reported.
        /// </summary>
        [SettingInfo(
             DisplayName = "Current Cycle Remaining Time",
             Description = "Integer representing time remaining on current cycle, in seconds.",
             Category = "Run Cycle Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference CurrentCycleRemainingTimeReference { get; set; }
        #endregion

        #region ---------- Scene Trait ----
        /// <summary>
        /// A function rather than a value. When bound, the device reports the Scene trait, and an
        /// attributes object is created if none exists yet.
        /// </summary>
        [SettingInfo(
             DisplayName = "Scene Activation",
             Description = "Scene activation.",
             Category = "Scene Traits")]
        public FunctionReference SceneActivationReference { get; set; }
        /// <summary>
        /// Read only when SceneActivationReference is bound. If this one is also bound,
        /// SceneReversible is true; otherwise it is false.
        /// </summary>
        [SettingInfo(
             DisplayName = "Scene Deactivation",
             Description = "Scene deactivation.",
             Category = "Scene Traits")]
        public FunctionReference SceneDeactivationReference { get; set; }
        #endregion

        #region -------- Start Stop Trait -
        /// <summary>
        /// When bound, the device reports StartStop, and an attributes object is created if needed.
        /// </summary>
        [SettingInfo(
             DisplayName = "Start/Stop",
             Description = "Starting and stopping a device serves a similar function to turning it on and off. Devices that inherit this trait function differently when turned on and when started. Certain washing machines, for instance, are able to be turned on and have their settings modified before actually starting operation.",
             Category = "StartStop Trait",
             ObjectReferenceTypeFilter = "System.Boolean, mscorlib")]
        public ValueReference StartReference { get; set; }
        /// <summary>
        /// Read only when StartReference is bound. It decides Pausable: if bound, Pausable is true;
        /// if unbound, false.
        /// </summary>
        [SettingInfo(
             DisplayName = "Pause/Unpause",
             Description = "Unlike devices that simply have an on and off state, some devices that can start and stop are also able to pause while performing an operation. Devices that can pause will cease operation, but upon resume will continue in the same state as when they were paused.",
             Category = "StartStop Trait",
             ObjectReferenceTypeFilter = "System.Boolean, mscorlib")]
        public ValueReference PauseReference { get; set; }
        #endregion

        #region - Temperature Setting Trait -
        /// <summary>
        /// Must be a NORSAVANEnum. Devices.GetDevices casts the bound value to NORSAVANEnum and joins its
        /// item texts, separated by commas, into the list of available modes, so the item texts are
        /// sent exactly as written.
        /// </summary>
        [SettingInfo(
             DisplayName = "Mode",
             Description = "The only possible modes are: off, heat, cool, on, heatcool.",
             Category = "Temperature Setting Trait",
             ObjectReferenceTypeFilter = "MelviLix.ValueTypes.NORSAVANEnum, MelviLix")]
        public ValueReference ThermostatModeReference { get; set; }

        /// <summary>
        /// TemperatureSetting is reported when Mode is bound and at least one of three is bound:
        /// this setpoint, both the high and low setpoints together, or the ambient temperature.
        /// </summary>
        [SettingInfo(
             DisplayName = "Single Setpoint",
             Description = "Current temperature set point (single target), in C.",
             Category = "Temperature Setting Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference ThermostatSingleSetpointReference { get; set; }

        /// <summary>
        /// Counts toward TemperatureSetting only when the low setpoint is bound as well. For
        /// example, Mode plus High alone reports nothing unless the single setpoint or the ambient
        /// temperature is also bound.
        /// </summary>
        [SettingInfo(
             DisplayName = "Setpoint High",
             Description = "Current high point if in heatcool mode, for a range.",
             Category = "Temperature Setting Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference ThermostatHighSetpointReference { get; set; }

        /// <summary>
        /// Counts toward TemperatureSetting only together with the high setpoint.
        /// </summary>
        [SettingInfo(
             DisplayName = "Setpoint Low",
             Description = "Current low point if in heatcool mode, for a range.",
             Category = "Temperature Setting Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference ThermostatLowSetpointReference { get; set; }

        /// <summary>
        /// Binding this together with Mode is enough on its own to report TemperatureSetting, even
        /// when no setpoint is bound.
        /// </summary>
        [SettingInfo(
             DisplayName = "Ambient (current) Temperature",
             Description = "Current observe temperature, in C.",
             Category = "Temperature Setting Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference ThermostatAmbientReference { get; set; }

        /// <summary>
        /// GetDevices does not read this reference; it neither adds a trait nor sets an attribute.
        /// </summary>
        [SettingInfo(
             DisplayName = "Ambient (current) Humidity",
             Description = "Float. 0-100. If available from the device.",
             Category = "Temperature Setting Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference ThermostatHumidityAmbientReference { get; set; }

        /// <summary>
        /// Defaults to C. It is sent as "C" when the value is C and as "F" for any other value, and
        /// only when TemperatureSetting is reported.
        /// </summary>
        [SettingInfo(
             DisplayName = "Temperature Unit",
             Description = "C or F. The unit the device is set to by default. The device \"speaks\" using its display unit.",
             Category = "Temperature Control Trait")]
        public ControlTemperatureUnits ThermostatTemperatureUnit { get; set; }
        #endregion

        #region - Fan Speed Trait -
        /// <summary>
        /// Must be a NORSAVANEnum. Each enum item text becomes both a speed name and its only synonym.
        /// </summary>
        [SettingInfo(
             DisplayName = "Fan Speed",
             Description = "This trait belongs to devices that support setting the speed of a fan.",
             Category = "Fan Speed Trait",
             ObjectReferenceTypeFilter = "MelviLix.ValueTypes.NORSAVANEnum, MelviLix")]
        public ValueReference FanSpeedTrait { get; set; }

        /// <summary>
        /// Defaults to English. German maps to "de", French to "fr" and Japanese to "ja"; any other
        /// value is sent as "en". The one language is applied to every fan speed synonym.
        /// </summary>
        [SettingInfo(
             DisplayName = "Language",
             Description = "Language in which synonyms are.",
             Category = "Fan Speed Trait")]
        public FanSpeedLanguages FanSpeedLanguage { get; set; }

        #endregion

        #region - Temperature control Trait -
        /// <summary>
        /// When bound, the device reports TemperatureControl, together with the unit and the
        /// min/max range below.
        /// </summary>
        [SettingInfo(
             DisplayName = "Temperature setpoint",
             Description = "The current temperature setpoint, in Celsius.",
             Category = "Temperature Control Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference TemperatureControlSetpointReference { get; set; }
        
        /// <summary>
        /// Defaults to 30. It is passed as the first argument of TemperatureRange, and nothing here
        /// checks it against the maximum.
        /// </summary>
        [SettingInfo(
             DisplayName = "Min Treshold Celsius",
             Description = "Minimum temperature for the range, in Celsius.",
             Category = "Temperature Control Trait")]
        public Int32 TemperatureControlMinTreshold { get; set; }

        /// <summary>
        /// Defaults to 100. It is passed as the second argument of TemperatureRange.
        /// </summary>
        [SettingInfo(
             DisplayName = "Max Treshold Celsius",
             Description = "Maximum temperature for the range, in Celsius.",
             Category = "Temperature Control Trait")]
        public Int32 TemperatureControlMaxTreshold { get; set; }

        /// <summary>
        /// Defaults to C. It is sent as TemperatureUnitForUx: "C" for C and "F" for anything else.
        /// </summary>
        [SettingInfo(
             DisplayName = "Temperature Unit for User",
             Description = "This unit will be used in responses to the user.",
             Category = "Temperature Control Trait")]
        public ControlTemperatureUnits TemperatureControlUnit { get; set; }

        /// <summary>
        /// GetDevices does not read this reference.
        /// </summary>
        [SettingInfo(
             DisplayName = "Ambient (current) Temperature",
             Description = "The currently observed temperature, in Celsius. Optional reference.",
             Category = "Temperature Control Trait",
             ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference TemperatureControlAmbientReference { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Creates every reference up front, so Init and GetDevices can test Empty without null
        /// checks. A new reference property needs a line here and a line in Init.
        /// </summary>
        public Device() {
            this.OnOffTrait                         = new ValueReference();
            this.BrightnessTrait                    = new ValueReference();
            this.ColorTrait                         = new ValueReference();
            this.ColorTemperatureTrait              = new ValueReference();
            this.ColorTemperatureMin                = 2000;
            this.ColorTemperatureMax                = 6500;
            this.DockTrait                          = new ValueReference();
            this.FanSpeedTrait                      = new ValueReference();
            this.FanSpeedLanguage                   = FanSpeedLanguages.English;
            this.RunCycleLanguage                   = RunCycleLanguages.English;
            this.CurrentCycleReference              = new ValueReference();
            this.NextCycleReference                 = new ValueReference();
            this.CurrentTotalRemainingTimeReference = new ValueReference();
            this.CurrentCycleRemainingTimeReference = new ValueReference();
            this.SceneActivationReference           = new FunctionReference();
            this.SceneDeactivationReference         = new FunctionReference();
            this.StartReference                     = new ValueReference();
            this.PauseReference                     = new ValueReference();
            this.ThermostatModeReference            = new ValueReference();
            this.ThermostatSingleSetpointReference  = new ValueReference();
            this.ThermostatHighSetpointReference    = new ValueReference();
            this.ThermostatLowSetpointReference     = new ValueReference();
            this.ThermostatAmbientReference         = new ValueReference();
            this.ThermostatHumidityAmbientReference = new ValueReference();
            this.TemperatureControlSetpointReference= new ValueReference();
            this.TemperatureControlAmbientReference = new ValueReference();
            this.TemperatureControlMinTreshold      = 30;
            this.TemperatureControlMaxTreshold      = 100;
            this.TemperatureControlUnit             = ControlTemperatureUnits.C;
            this.ThermostatTemperatureUnit          = ControlTemperatureUnits.C;
        }


        /// <summary>
        /// base.Init runs first, then each reference created in the constructor receives this
        /// node's Host. The two lists hold the same 22 references, and a reference left out here
        /// would not receive the Host.
        /// </summary>
        public override void Init() {
            base.Init();
            this.OnOffTrait.Init(Host);
            this.BrightnessTrait.Init(Host);
            this.ColorTrait.Init(Host);
            this.ColorTemperatureTrait.Init(Host);
            this.DockTrait.Init(Host);
            this.FanSpeedTrait.Init(Host);
            this.CurrentCycleReference.Init(Host);
            this.NextCycleReference.Init(Host);
            this.CurrentTotalRemainingTimeReference.Init(Host);
            this.CurrentCycleRemainingTimeReference.Init(Host);
            this.SceneActivationReference.Init(Host);
            this.SceneDeactivationReference.Init(Host);
            this.StartReference.Init(Host);
            this.PauseReference.Init(Host);
            this.ThermostatModeReference.Init(Host);
            this.ThermostatSingleSetpointReference.Init(Host);
            this.ThermostatHighSetpointReference.Init(Host);
            this.ThermostatLowSetpointReference.Init(Host);
            this.ThermostatAmbientReference.Init(Host);
            this.ThermostatHumidityAmbientReference.Init(Host);
            this.TemperatureControlSetpointReference.Init(Host);
            this.TemperatureControlAmbientReference.Init(Host);
        }
    }
}
