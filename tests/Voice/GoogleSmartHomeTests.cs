// Google Smart Home through the server stand-in: SYNC, QUERY and EXECUTE on the
// Voice/GoogleSmartHome route, Request Sync to a cloud listener, then each trait Execute handles
// and the colour conversion.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using MelviLix.Services.Params;
using Newtonsoft.Json.Linq;
using NORSAVANGoogleSmartHome.Common;
using Xunit;
using static NORSAVANGoogleSmartHome.Common.DeviceTraits;

namespace VoiceTests
{
    public class GoogleSmartHomeTests : IClassFixture<VoiceServer>
    {
        readonly VoiceServer S;

        public GoogleSmartHomeTests(VoiceServer server) { S = server; }

        JToken Command(CommandType type, object value)
        {
            return S.Post("Voice/GoogleSmartHome", new NORSAVANCommand { Type = type, Value = value });
        }

        JToken Execute(References trait, object value, params string[] ids)
        {
            var details = new ExecuteDetails();
            details.Ids.AddRange(ids);
            details.Values.Add(new ExecuteDetailsValue { Reference = trait, Value = value });
            return Command(CommandType.Execute, details);
        }

        [Fact]
        public void SyncQueryAndExecuteReachTheBoundDevicesAndAnUnknownIdIsLeftOut()
        {
            var id = S.GoogleDevice.ID;
            var sync = Command(CommandType.Sync, "Devices");
            Assert.Equal(S.Google.AgentId, (string)sync["AgendUserId"]);
            var lamp = sync["Devices"].Single(x => (string)x["DeviceId"] == id);
            Assert.Equal(new[] { OnOff, Brightness, ColorSpectrum, ColorTemperature, Dock, Scene, StartStop, FanSpeed, TemperatureSetting, TemperatureControl },
                lamp["DeviceTraits"].ToObject<DeviceTraits[]>());
            Assert.Equal("off,heat,cool", (string)lamp["Attributes"]["availableThermostatModes"]);

            S.Device.SetValue("On", false);
            var executed = Execute(References.OnOff, true, "unknown", id);
            Assert.True(S.Lamp.On);
            Assert.True((bool)Assert.Single(executed)["State"]["on"]);
            Assert.Equal(id, (string)Assert.Single(Command(CommandType.Query, new[] { id, "unknown" }))["DeviceId"]);
            Assert.Empty(Execute(References.OnOff, false, "unknown"));
        }

        [Fact]
        public void RequestSyncPostsTheAgentIdToTheCloudListener()
        {
            var url = "http://127.0.0.1:" + MessagingTests.StandIn.FreePort() + "/";
            var cloud = new HttpListener();
            cloud.Prefixes.Add(url);
            cloud.Start();
            try
            {
                Environment.SetEnvironmentVariable("NORSAVAN_CLOUD_URL", url);
                var next = cloud.GetContextAsync();
                S.Post("CallFunction", new CallFunctionParams { objectName = "General\\API\\Google Smart Home", functionName = "RequestSync" });
                Assert.True(next.Wait(10000));
                var request = next.Result.Request;
                var body = new StreamReader(request.InputStream).ReadToEnd();
                next.Result.Response.Close();
                Assert.Equal("POST /api/GoogleSmartHome/SyncRequest", request.HttpMethod + " " + request.Url.AbsolutePath);
                Assert.Equal(S.Google.AgentId, (string)JObject.Parse(body)["agent_user_id"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("NORSAVAN_CLOUD_URL", null);
                cloud.Close();
            }
        }

        [Theory]
        [InlineData(References.OnOff, true, "On", "True")]
        [InlineData(References.Brightness, 55, "Level", "55")]
        [InlineData(References.ColorTemperature, 3000, "Kelvin", "3000")]
        [InlineData(References.Dock, true, "Docked", "True")]
        [InlineData(References.StartStop, true, "Running", "True")]
        [InlineData(References.PauseUnpause, true, "Paused", "True")]
        [InlineData(References.ThermostatSetpoint, 21.5, "Setpoint", "21.5")]
        [InlineData(References.ThermostatSetpointHigh, 25, "High", "25")]
        [InlineData(References.ThermostatSetpointLow, 18, "Low", "18")]
        [InlineData(References.TemperatureControl, 60, "Water", "60")]
        [InlineData(References.ThermostatSetMode, "cool", "Mode", "cool")]
        [InlineData(References.FanSpeed, "HIGH", "Speed", "high")]
        public void ExecuteWritesEachTraitToTheDevice(References trait, object value, string name, string expected)
        {
            Execute(trait, value, S.GoogleDevice.ID);
            Assert.Equal(expected, Convert.ToString(typeof(VoiceDevice).GetProperty(name).GetValue(S.Lamp), CultureInfo.InvariantCulture));
        }

        [Fact]
        public void SceneActivationRunsTheFunctionAndDeactivationOnlyWhenBound()
        {
            var plays = S.Lamp.Plays;
            Execute(References.Scene, false, S.GoogleDevice.ID);
            Execute(References.Scene, true, S.GoogleDevice.ID);
            for (int i = 0; i < 50 && S.Lamp.Plays == plays; i++)
                Thread.Sleep(100);
            Thread.Sleep(200);
            Assert.Equal(plays + 1, S.Lamp.Plays);
        }

        [Fact]
        public void ColourGoesFromPackedRgbToTheDeviceAndBack()
        {
            var state = Assert.Single(Execute(References.Color, 0xFF8000, S.Bulb.ID))["State"];
            Assert.Equal("255; 255; 128; 0", S.Lamp.Color.ToString());
            Assert.Equal(0xFF8000, (int)state["color"]["spectrumRGB"]);
        }
    }
}
