// Alexa through the server stand-in's Voice/Alexa route: discovery, then each directive kind.
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using NORSAVANAlexa.Common;
using Xunit;
using static NORSAVANAlexa.Common.NORSAVANCommandType;
using static NORSAVANAlexa.Common.NORSAVANReference;

namespace VoiceTests
{
    public class AlexaTests : IClassFixture<VoiceServer>
    {
        readonly VoiceServer S;

        public AlexaTests(VoiceServer server) { S = server; }

        JToken Request(NORSAVANCommandType type, NORSAVANReference reference, object value = null, string hostId = null)
        {
            return S.Post("Voice/Alexa", new NORSAVANRequest { HostId = hostId ?? S.Endpoint.ID, CommandType = type, Reference = reference, Value = value });
        }

        static NORSAVANResponseStatus Status(JToken answer) => answer["Status"].ToObject<NORSAVANResponseStatus>();

        [Fact]
        public void DiscoveryListsEndpointsWithBoundReferencesTheirCapabilitiesAndCategory()
        {
            var endpoint = Assert.Single(Request(Discovery, None, "Endpoints"));
            Assert.Equal(S.Endpoint.ID, (string)endpoint["HostId"]);
            Assert.Equal("Lamp", (string)endpoint["Name"]);
            Assert.Equal(new[] { Brightness, Color, TargetSetpoint, ThermostatMode, Play, Power }.OrderBy(x => x),
                endpoint["References"].ToObject<NORSAVANReference[]>().OrderBy(x => x));
            Assert.Equal(new[] { "LIGHT" }, endpoint["DisplayCategories"].ToObject<string[]>());
        }

        [Fact]
        public void DirectivesActOnTheDeviceAndUnknownEndpointOrUnboundReferenceGiveTheirStatus()
        {
            S.Device.SetValue("Level", 40);
            var set = Request(Set, Power, true);
            var delta = Request(SetDelta, Brightness, 5);
            var plays = S.Lamp.Plays;
            Assert.Equal(NORSAVANResponseStatus.Ok, Status(Request(Run, Play)));
            for (int i = 0; i < 50 && S.Lamp.Plays == plays; i++)
                Thread.Sleep(100);

            Assert.Equal(new object[] { true, 45, plays + 1 }, new object[] { S.Lamp.On, S.Lamp.Level, S.Lamp.Plays });
            Assert.Equal(true, (bool)set["Values"][0]["Value"]);
            Assert.Equal(45, (int)delta["Values"][0]["Value"]);
            Assert.Equal(45, (int)Request(Get, Brightness)["Values"].Single()["Value"]);
            Assert.Equal(NORSAVANResponseStatus.DeviceNotFound, Status(Request(Get, Brightness, null, Guid.NewGuid().ToString())));
            Assert.Equal(NORSAVANResponseStatus.NotFound, Status(Request(Set, Lock, true)));
        }

        [Fact]
        public void SetTurnsTheRequestValueIntoTheBoundType()
        {
            Request(Set, Brightness, 42.6);
            Request(Set, TargetSetpoint, 21);
            Request(Set, ThermostatMode, "COOL");
            Request(Set, Color, "255; 255; 0; 0");

            Assert.Equal(new object[] { 43, 21.0, "cool", "255; 255; 0; 0" },
                new object[] { S.Lamp.Level, S.Lamp.Setpoint, S.Lamp.Mode.ToString(), S.Lamp.Color.ToString() });
        }

        [Fact]
        public void SetDeltaAddsToANumberAndRefusesOtherValues()
        {
            S.Device.SetValue("Setpoint", 20.0);
            Assert.Equal(18.5, (double)Request(SetDelta, TargetSetpoint, -1.5)["Values"][0]["Value"]);
            Assert.Equal(NORSAVANResponseStatus.InvalidRequest, Status(Request(SetDelta, Power, 1)));
        }

        [Fact]
        public void GetAllGivesEveryBoundValue()
        {
            S.Device.SetValue("On", false);
            var values = Request(Get, All)["Values"].ToDictionary(x => x["ReferenceName"].ToObject<NORSAVANReference>(), x => x["Value"]);
            Assert.Equal(new[] { Power, Brightness, TargetSetpoint, ThermostatMode, Color }.OrderBy(x => x), values.Keys.OrderBy(x => x));
            Assert.False((bool)values[Power]);
        }

        [Fact]
        public void ValuesAreNotRunAndFunctionsNotSetOrRead()
        {
            Assert.Equal(new[] { NORSAVANResponseStatus.InvalidRequest, NORSAVANResponseStatus.InvalidRequest, NORSAVANResponseStatus.InvalidRequest },
                new[] { Status(Request(Run, Power)), Status(Request(Set, Play, true)), Status(Request(Get, Play)) });
        }
    }
}
