// Test helpers for the voice plugins (NORSAVANAlexa, NORSAVANGoogleSmartHome): the server stand-in on a
// temp folder and a free 127.0.0.1 port, with a device node bound into an Alexa endpoint and a
// Google device, and a POST to its routes.
using System;
using System.IO;
using System.Linq;
using System.Net;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using MelviLix.References;
using MelviLix.ValueTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NORSAVANAlexa;
using NORSAVANAlexa.Common;
using NORSAVANGoogleSmartHome;
using NORSAVANServer;

namespace VoiceTests
{
    /// <summary>
    /// A device with a value of each type the references take, and a function. The test assembly is
    /// a plugin DLL (tests/MelviLix/TestServer.cs), so the stand-in catalogues it.
    /// </summary>
    public class VoiceDevice : NodeBase
    {
        public int Plays;

        [ValueInfo] public bool On { get; set; }
        [ValueInfo] public bool Docked { get; set; }
        [ValueInfo] public bool Running { get; set; }
        [ValueInfo] public bool Paused { get; set; }
        [ValueInfo] public int Level { get; set; }
        [ValueInfo] public int Kelvin { get; set; }
        [ValueInfo] public double Setpoint { get; set; }
        [ValueInfo] public double High { get; set; }
        [ValueInfo] public double Low { get; set; }
        [ValueInfo] public double Water { get; set; }
        [ValueInfo] public MelviLix.Drawing.Color Color { get; set; } = MelviLix.Drawing.Color.FromArgb(0, 0, 0);
        // The enums are handed out as copies, as read from hardware: only a write reaches the device.
        [ValueInfo] public NORSAVANEnum Mode { get { return Copy(mMode); } set { mMode = value; } }
        [ValueInfo] public NORSAVANEnum Speed { get { return Copy(mSpeed); } set { mSpeed = value; } }

        NORSAVANEnum mMode = Copy(null, "off", "heat", "cool"), mSpeed = Copy(null, "low", "high");

        [FunctionInfo] public void Play() { Plays++; }

        static NORSAVANEnum Copy(NORSAVANEnum e, params string[] names)
        {
            var copy = new NORSAVANEnum { Mode = e?.Mode ?? 0 };
            copy.CreateFromList(e?.StatusValues.Select(x => x.Text).ToList() ?? names.ToList());
            return copy;
        }
    }

    /// <summary>
    /// The stand-in started with General\API (which adds Alexa and Google Smart Home), Devices\Lamp,
    /// Alexa endpoints Lamp (bound) and Spare (unbound), Google device Lamp bound to every trait and
    /// Bulb to the colour only (Lamp reports its colour temperature in place of the colour).
    /// </summary>
    public class VoiceServer : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid().ToString("N"));
        public readonly Server Server = new Server();
        public readonly int Port;
        public readonly NodeHost Device, Endpoint, GoogleDevice, Bulb;

        public VoiceServer()
        {
            Port = MessagingTests.StandIn.FreePort();
            Server.Start(Port, Dir);

            var building = Server.Configuration;
            Device = building.GetNode("Devices").AddSubnode("Lamp", typeof(VoiceDevice));

            var endpoints = building.GetNode("General\\API\\Alexa").AddSubnode("Endpoints", typeof(Endpoints));
            Endpoint = endpoints.AddSubnode("Lamp", typeof(Endpoint));
            endpoints.AddSubnode("Spare", typeof(Endpoint));
            Endpoint.SetSetting("Name", "Lamp");
            Endpoint.SetSetting("DisplayCategory", AlexaDisplayCategory.LIGHT);
            Bind(Endpoint, "Power:On Brightness:Level Color:Color TargetSetpoint:Setpoint ThermostatMode:Mode Play:Play", "Reference");

            var devices = building.GetNode("General\\API\\Google Smart Home").AddSubnode("Devices", typeof(Devices));
            GoogleDevice = devices.AddSubnode("Lamp", typeof(Device));
            Bulb = devices.AddSubnode("Bulb", typeof(Device));
            Bind(Bulb, "ColorTrait:Color", "");
            Bind(GoogleDevice, "OnOffTrait:On BrightnessTrait:Level ColorTrait:Color ColorTemperatureTrait:Kelvin DockTrait:Docked FanSpeedTrait:Speed " +
                "SceneActivationReference:Play StartReference:Running PauseReference:Paused ThermostatModeReference:Mode " +
                "ThermostatSingleSetpointReference:Setpoint ThermostatHighSetpointReference:High ThermostatLowSetpointReference:Low TemperatureControlSetpointReference:Water", "");
        }

        public VoiceDevice Lamp => (VoiceDevice)Device.NodeObject;

        public GoogleSmartHome Google => (GoogleSmartHome)Server.Configuration.GetNode("General\\API\\Google Smart Home").NodeObject;

        /// <summary>Binds each "Setting:Value" pair to the Lamp device; Play is its function.</summary>
        void Bind(NodeHost node, string pairs, string suffix)
        {
            foreach (var pair in pairs.Split(' '))
            {
                var p = pair.Split(':');
                ObjectReference reference = p[1] == "Play" ? (ObjectReference)new FunctionReference() : new ValueReference();
                reference.ObjectName = Device.Path;
                reference.PropertyName = p[1];
                node.SetSetting(p[0] + suffix, reference);
            }
        }

        /// <summary>Posts body as JSON to a stand-in route and reads the JSON answer.</summary>
        public JToken Post(string route, object body)
        {
            using (var client = new WebClient())
                return JToken.Parse(client.UploadString("http://127.0.0.1:" + Port + "/" + route, JsonConvert.SerializeObject(body)));
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Dir, true);
        }
    }
}
