/*
 * Holds one device's Alexa settings as a node: a name, a description, a manufacturer, a display
 * category and one reference per capability. Each reference points at a value or a function on
 * another node. The constructor creates every reference, Init binds each one to the host, and
 * Endpoints.GetEndpoints reads which references are non-empty to build the device's discovery
 * entry. ConvertSettings copies settings found under other names onto the current property names.
 */
using NORSAVANAlexa.Common;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.NameSpace;
using MelviLix.Plugin;
using MelviLix.Obsolete;
using MelviLix.References;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORSAVANAlexa
{
    /// <summary>
    /// Parents names the Endpoints type by its assembly-qualified name, the same form GetEndpoints
    /// passes to GetSubnodeList when it looks for this type.
    /// </summary>
    [Serializable]
    [NodeInfo(
        DisplayName = "Endpoint",
        Icon = "NORSAVANAlexa.Icons.Alexa.svg",
        Info = "Alexa endpoint node.",
        Parents = "NORSAVANAlexa.Endpoints, NORSAVANAlexa",
        SystemNode = false)]
    public class Endpoint : NodeBase, IConvertSettings
    {
        #region Public Constructors

        /// <summary>
        /// Every reference is created here so that none starts out null. Init calls Init on all 25
        /// of them, and GetEndpoints reads Empty on all 25, without null checks. Value capabilities
        /// use ValueReference (16 of them), and playback and scene use FunctionReference (9). A new
        /// capability needs a line here, a line in Init and a check in GetEndpoints, or it will
        /// never be reported in discovery.
        /// </summary>
        public Endpoint()
        {
            PowerReference = new ValueReference();
            LockReference = new ValueReference();
            PercentageReference = new ValueReference();
            PowerLevelReference = new ValueReference();
            BrightnessReference = new ValueReference();
            ColorReference = new ValueReference();
            ColorTemperatureReference = new ValueReference();
            EndpointHealthReference = new ValueReference();
            TemperatureSensorReference = new ValueReference();
            InputReference = new ValueReference();
            PlayReference = new FunctionReference();
            PauseReference = new FunctionReference();
            StopReference = new FunctionReference();
            StartOverReference = new FunctionReference();
            PreviousReference = new FunctionReference();
            NextReference = new FunctionReference();
            RewindReference = new FunctionReference();
            FastForwardReference = new FunctionReference();
            VolumeReference = new ValueReference();
            MuteReference = new ValueReference();
            TargetSetpointReference = new ValueReference();
            LowerSetpointReference = new ValueReference();
            UpperSetpointReference = new ValueReference();
            SceneReference = new FunctionReference();
            ThermostatModeReference = new ValueReference();
            // OTHER is the default category. GetEndpoints sends DisplayCategory as the endpoint's
            // only display category.
            DisplayCategory = AlexaDisplayCategory.OTHER;
            // These two strings are what discovery reports as manufacturer and description unless
            // settings replace them. Manufacturer is marked Hidden, so its value normally comes
            // from this default.
            Manufacturer = "norsaVan";
            Description = "Connected via norsaVan";
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Name has no default and stays null until it is set. GetEndpoints copies it as the
        /// endpoint's name.
        /// </summary>
        [SettingInfo]
        public string Name { get; set; }

        [SettingInfo]
        public string Description { get; set; }

        [SettingInfo(Hidden = true)]
        public string Manufacturer { get; set; }

        [SettingInfo(DisplayName = "Alexa Display Category")]
        public AlexaDisplayCategory DisplayCategory { get; set; }

        /// <summary>
        /// The ObjectReferenceTypeFilter values are assembly-qualified type names. Many of the
        /// numeric filters list both System.Int32 and System.Double, the two types that
        /// Alexa.SetValue converts between when writing a value.
        /// </summary>
        [SettingInfo(DisplayName = "Power Reference", Description = "Alexa, turn on/off *device*. See Alexa.PowerController for more info.", Category = "Device", ObjectReferenceTypeFilter = "System.Boolean, mscorlib")]
        public ValueReference PowerReference { get; set; }

        [SettingInfo(DisplayName = "Power Level Reference", Description = "See Alexa.PowerLevelController for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Device")]
        public ValueReference PowerLevelReference { get; set; }

        [SettingInfo(DisplayName = "Brightness Reference", Description = "Alexa, set the *device* to *number* percent. Alexa, dim *device* by *number* percent. See Alexa.BrightnessController for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Device")]
        public ValueReference BrightnessReference { get; set; }

        [SettingInfo(DisplayName = "Color Reference", Description = "Alexa, set the *device* to *color*. See Alexa.ColorController for more info.", ObjectReferenceTypeFilter = "MelviLix.Drawing.Color, MelviLix", Category = "Device")] // Custom type
        public ValueReference ColorReference { get; set; }

        [SettingInfo(DisplayName = "Color Temperature Reference", Description = "Alexa, set the *device* warmer/softer/cooler/whiter/*shade of white*. See Alexa.ColorTemperatureController for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Device")]
        public ValueReference ColorTemperatureReference { get; set; }

        [SettingInfo(DisplayName = "Endpoint Health Reference", Description = "See Alexa.EndpointHealth for more info.", ObjectReferenceTypeFilter = "System.Boolean, mscorlib", Category = "Device")]
        public ValueReference EndpointHealthReference { get; set; }

        [SettingInfo(DisplayName = "Lock Reference", Description = "Alexa, lock my *device*. See Alexa.LockController for more info.", Category = "Device", ObjectReferenceTypeFilter = "System.Boolean, mscorlib")]
        public ValueReference LockReference { get; set; }

        [SettingInfo(DisplayName = "Percentage Reference", Description = "Alexa, set *device* to *number*%. See Alexa.PercentageController for more info.", Category = "Device", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib")]
        public ValueReference PercentageReference { get; set; }

        [SettingInfo(DisplayName = "Temperature Sensor Reference", Description = "This does not have any directives. Just try to ask Alexa what is the temperature. See Alexa.TemperatureSensor for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Device")]
        public ValueReference TemperatureSensorReference { get; set; }

        [SettingInfo(DisplayName = "Input Reference", Description = "Alexa, change the *input* to *input name*. See Alexa.InputController for more info.", ObjectReferenceTypeFilter = "MelviLix.ValueTypes.NORSAVANEnum, MelviLix", Category = "Device")] // Custom type
        public ValueReference InputReference { get; set; }

        /// <summary>
        /// The playback and scene references are FunctionReference and carry no type filter.
        /// Setting one adds its own capability, for example Play, to the endpoint's discovery
        /// entry.
        /// </summary>
        [SettingInfo(DisplayName = "Play Reference", Description = "Alexa, play *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference PlayReference { get; set; }

        [SettingInfo(DisplayName = "Pause Reference", Description = "Alexa, Pause *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference PauseReference { get; set; }

        [SettingInfo(DisplayName = "Stop Reference", Description = "Alexa, Stop *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference StopReference { get; set; }

        [SettingInfo(DisplayName = "Start Over Reference", Description = "Alexa, start over on *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference StartOverReference { get; set; }

        [SettingInfo(DisplayName = "Previous Reference", Description = "Alexa, go back on *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference PreviousReference { get; set; }

        [SettingInfo(DisplayName = "Next Reference", Description = "Alexa, next song/video/photo on *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference NextReference { get; set; }

        [SettingInfo(DisplayName = "Rewind Reference", Description = "Alexa, rewind on *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference RewindReference { get; set; }

        [SettingInfo(DisplayName = "Fast Forward Reference", Description = "Alexa, fast forward on *device*. See Alexa.PlaybackController for more info.", Category = "Playback")]
        public FunctionReference FastForwardReference { get; set; }

        [SettingInfo(DisplayName = "Volume Reference", Description = "Alexa, set the volume of *device* to *number*. See Alexa.Speaker for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Speaker")]
        public ValueReference VolumeReference { get; set; }

        [SettingInfo(DisplayName = "Mute Reference", Description = "Alexa, mute *device*. See Alexa.Speaker for more info.", ObjectReferenceTypeFilter = "System.Boolean, mscorlib", Category = "Speaker")]
        public ValueReference MuteReference { get; set; }

        [SettingInfo(DisplayName = "Target Setpoint Reference", Description = "Alexa, set thermostat to 20. See Alexa.ThermostatController for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Thermostat")]
        public ValueReference TargetSetpointReference { get; set; }

        [SettingInfo(DisplayName = "Lower Setpoint Reference", Description = "This value can be set in Alexa app. See Alexa.ThermostatController for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Thermostat")]
        public ValueReference LowerSetpointReference { get; set; }
        
        [SettingInfo(DisplayName = "Upper Setpoint Reference", Description = "This value can be set in Alexa app. See Alexa.ThermostatController for more info.", ObjectReferenceTypeFilter = "System.Int32, mscorlib; System.Double, mscorlib", Category = "Thermostat")]
        public ValueReference UpperSetpointReference { get; set; }
        
        [SettingInfo(DisplayName = "Thermostat Mode Reference", Description = "Supported modes are \"AUTO\", \"COOL\", \"ECO\", \"HEAT\" and \"OFF\". See Alexa.ThermostatController for more info.", ObjectReferenceTypeFilter = "MelviLix.ValueTypes.NORSAVANEnum, MelviLix", Category = "Thermostat")] // Custom type
        public ValueReference ThermostatModeReference { get; set; }

        [SettingInfo(DisplayName = "Scene Reference", Description = "See Alexa.SceneController for more info.", Category = "Scene")]
        public FunctionReference SceneReference { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// base.Init runs first, then each of the 25 references is bound to Host. None is
        /// null-checked, so every property must hold an object, as the constructor ensures.
        /// </summary>
        public override void Init()
        {
            base.Init();
            PowerReference.Init(Host);
            LockReference.Init(Host);
            PercentageReference.Init(Host);
            PowerLevelReference.Init(Host);
            BrightnessReference.Init(Host);
            ColorReference.Init(Host);
            ColorTemperatureReference.Init(Host);
            EndpointHealthReference.Init(Host);
            TemperatureSensorReference.Init(Host);
            InputReference.Init(Host);
            PlayReference.Init(Host);
            PauseReference.Init(Host);
            StopReference.Init(Host);
            StartOverReference.Init(Host);
            PreviousReference.Init(Host);
            NextReference.Init(Host);
            RewindReference.Init(Host);
            FastForwardReference.Init(Host);
            VolumeReference.Init(Host);
            MuteReference.Init(Host);
            TargetSetpointReference.Init(Host);
            LowerSetpointReference.Init(Host);
            UpperSetpointReference.Init(Host);
            SceneReference.Init(Host);
            ThermostatModeReference.Init(Host);
        }

        /// <summary>
        /// Looks up five setting names that differ from the current property names. When the stored
        /// value has the expected reference type, it appends an entry under the matching property
        /// name with the same Value and Type. The original entries stay in the list, and the same
        /// list object is changed in place and returned.
        /// </summary>
        public List<SettingData> ConvertSettings(List<SettingData> input)
        {
            // A null input throws ArgumentNullException from FirstOrDefault. Only the first entry
            // of a given name is used. When a name is absent, onOffSetting is null, the ?. makes
            // the is-check false, and nothing is added. Example: an OnOffReference entry holding a
            // ValueReference adds a PowerReference entry with that same object and Type.
            var onOffSetting = input.FirstOrDefault(x => x.Name == "OnOffReference");
            if (onOffSetting?.Value is ValueReference)
            {
                input.Add(new SettingData() { Name = "PowerReference", Value = onOffSetting.Value, Type = onOffSetting.Type });
            }
            var doorSetting = input.FirstOrDefault(x => x.Name == "DoorReference");
            if (doorSetting?.Value is ValueReference)
            {
                input.Add(new SettingData() { Name = "LockReference", Value = doorSetting.Value, Type = doorSetting.Type });
            }
            // TargetTemperatureReference maps to TargetSetpointReference and ThermometerReference
            // maps to TemperatureSensorReference. SceneFunctionReference must hold a
            // FunctionReference, while the other four names must hold a ValueReference.
            var temperatureSetting = input.FirstOrDefault(x => x.Name == "TargetTemperatureReference");
            if (temperatureSetting?.Value is ValueReference)
            {
                input.Add(new SettingData() { Name = "TargetSetpointReference", Value = temperatureSetting.Value, Type = temperatureSetting.Type });
            }
            var thermometerSetting = input.FirstOrDefault(x => x.Name == "ThermometerReference");
            if (thermometerSetting?.Value is ValueReference)
            {
                input.Add(new SettingData() { Name = "TemperatureSensorReference", Value = thermometerSetting.Value, Type = thermometerSetting.Type });
            }
            var sceneSetting = input.FirstOrDefault(x => x.Name == "SceneFunctionReference");
            if (sceneSetting?.Value is FunctionReference)
            {
                input.Add(new SettingData() { Name = "SceneReference", Value = sceneSetting.Value, Type = sceneSetting.Type });
            }
            // If the input already had an entry named, for example, PowerReference, the returned
            // list now holds both that entry and the appended one.
            return input;
        }

        #endregion Public Methods
    }
}
