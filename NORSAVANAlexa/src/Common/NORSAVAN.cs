/*
 * Plain data shapes passed between the Alexa node and its caller. A request carries a host ID, a
 * capability reference, a command type and a value. A discovery entry describes one endpoint and
 * the capabilities it exposes. A response carries a status and a list of reference-value pairs.
 * The enums name the capabilities, command kinds, display categories and result statuses.
 */
using NORSAVANAlexa;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.References;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace NORSAVANAlexa.Common
{
    public class NORSAVANReferenceValue
    {
        #region Public Properties

        public NORSAVANReference ReferenceName { get; set; }

        public object Value { get; set; }

        #endregion Public Properties
    }
    public class NORSAVANResponse
    {
        #region Public Properties

        public NORSAVANResponseStatus Status { get; set; }

        public List<NORSAVANReferenceValue> Values { get; set; }

        #endregion Public Properties
    }

    public class NORSAVANDeviceDiscovery
    {
        #region Public Properties

        public string HostId { get; set; }

        public List<NORSAVANReference> References { get; set; }

        public string Manufacturer { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public List<AlexaDisplayCategory> DisplayCategories { get; set; }

        #endregion
    }

    /// <summary>
    /// HostId matches the HostId that discovery handed out for an endpoint. For a Discovery
    /// command, Value holds the name of the node whose endpoints are listed.
    /// </summary>
    public class NORSAVANRequest
    {
        #region Public Properties

        public string HostId { get; set; }

        public NORSAVANReference Reference { get; set; }

        public NORSAVANCommandType CommandType { get; set; }

        public object Value { get; set; }

        #endregion
    }

    /// <summary>
    /// StringEnumConverter makes Json.NET write and read these values as their names, for example
    /// "SMARTLOCK", not as numbers, so renaming a member changes the serialized text.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AlexaDisplayCategory
    {
        ACTIVITY_TRIGGER,
        DOOR,
        LIGHT,
        OTHER,
        SCENE_TRIGGER,
        SMARTLOCK,
        SMARTPLUG,
        SPEAKER,
        SWITCH,
        TEMPERATURE_SENSOR,
        THERMOSTAT,
        TV
    }

    public enum NORSAVANCommandType
    {
        Set,
        SetDelta,
        Get,
        Run,
        Discovery
    }

    /// <summary>
    /// Capability names, with each end-of-line comment giving the controller it belongs to.
    /// Endpoints.GetEndpoints adds one member for each non-empty reference on an endpoint, and
    /// never produces None or All.
    /// </summary>
    public enum NORSAVANReference
    {
        None,
        All,
        Scene,//Scene
        Power,//PowerController
        PowerLevel,//PowerLevelController
        Percentage,//PercentageController
        EndpointHealth,//EndpointHealth
        TemperatureSensor,//TemperatureSensor
        TargetSetpoint,//ThermostatController
        LowerSetpoint,//ThermostatController
        UpperSetpoint,//ThermostatController
        ThermostatMode,//ThermostatController
        Lock,//LockController
        Brightness,//BrightnessController
        Color,//ColorController
        ColorTemperature,//ColorTemperatureController
        Volume,//Speaker
        Mute,//Speaker
        Play,//PlaybackController
        Pause,//PlaybackController
        Stop,//PlaybackController
        StartOver,//PlaybackController
        Previous,//PlaybackController
        Next,//PlaybackController
        Rewind,//PlaybackController
        FastForward,//PlaybackController
        Input//InputController
    }

    public enum NORSAVANResponseStatus
    {
        /// <summary>
        /// Ok is pinned to 0, so a NORSAVANResponse whose Status is never assigned reads as Ok.
        /// </summary>
        Ok = 0,
        DeviceNotFound,
        NotFound,
        InvalidRequest,
        UnknownError
    }
}
