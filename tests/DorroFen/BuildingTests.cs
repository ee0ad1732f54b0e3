// DorroFen through the server stand-in: the Building's start, save and load, its admin functions, and the clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorroFen;
using DorroFen.Helpers;
using MelviLix.Data;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.ValueTypes;
using RenriLia.SMSAndEmail.Messages;
using Xunit;

namespace DorroFenTests
{
    public class BuildingTests
    {
        [Fact]
        public void BuildingIsBuiltStartedSavedAndLoadedAgain()
        {
            var first = new StandIn();
            Assert.Equal(new[] { "General", "Devices", "Tasks", "Themes" }, first.B.Nodes.Select(n => n.Name));
            Assert.All(first.B.GetSubnodes(true), n => Assert.Equal(NodeHost.NodeObjectState.Started, n.State));
            Assert.IsType<Sun>(first["General\\Sun"].NodeObject);
            first["General\\Sun"].SetSetting("Latitude", 40.5);
            first["General\\Messaging"].AddSubnode("Door", typeof(OutgoingMessage)).SetSetting("EmailSubject", "Door open");
            ((User)first["General\\Users\\User"].NodeObject).SendAlert(new CMString("kept"));
            // A client reads a node's value over the stand-in's route.
            Assert.Equal("1", first.Post("GetValue", @"{""objectName"":""General\\Users\\User"",""valueName"":""NewAlerts""}"));
            first.Server.Stop();

            using (var again = new StandIn(first.Data))
            {
                Assert.Equal(40.5, again["General\\Sun"].GetSetting("Latitude"));
                Assert.Equal("Door open", ((OutgoingMessage)again["General\\Messaging\\Door"].NodeObject).EmailSubject);
                Assert.Equal("kept", ((User)again["General\\Users\\User"].NodeObject).Events.Single().Message);
                Assert.All(again.B.GetSubnodes(true), n => Assert.Equal(NodeHost.NodeObjectState.Started, n.State));
            }
        }

        [Fact]
        public void AdminFunctionsAboutLicenceUpdatesSwitchesLogAndPower()
        {
            using (var s = new StandIn())
            {
                var b = s.B;
                Assert.Contains(@"""LicenseStatus"":0", s.Post("CallFunction", @"{""objectName"":""Building"",""functionName"":""GetLicense"",""value"":[]}"));
                Assert.Equal(License2Status.NotRegistered, ((AboutData)b.CallFunction("GetAboutData")).License.LicenseStatus);
                b.CallFunction("SetMonitorStatus", true);
                b.CallFunction("SetDebugStatus", true);
                Assert.Equal(new object[] { true, true }, new[] { b.CallFunction("GetMonitorStatus"), b.CallFunction("GetDebugStatus") });
                b.CallFunction("SetMonitorStatus", false);
                b.CallFunction("SetDebugStatus", false);

                // The device log: written, read (the bracketed keys translated for the user) and cleared.
                var user = s["General\\Users\\User"];
                b.CallFunction("LogMessage", MessageType.Error, "General\\Sun", new CMString("Boom"));
                Assert.Equal(1, user.GetValue("NewErrorMessages"));
                Func<List<LogDataCommon>> log = () => (List<LogDataCommon>)b.CallFunction("GetDeviceLog", "Devices", new LogFilter());
                Assert.True(StandIn.Until(() => log().Cast<DevicesLog>().Any(m => m.Message == "Boom")));
                Assert.Contains(((List<DevicesLog>)user.CallFunction("GetLogMessagesJS", 0)), m => m.Message == "SMS messaging is disabled.");
                Assert.Equal(0, user.GetValue("NewErrorMessages"));
                user.CallFunction("ClearLog");
                Assert.True(StandIn.Until(() => log().Count == 0));

                b.CallFunction("RebootServer");
                b.CallFunction("ShutdownServer");
                Assert.True(StandIn.Until(() => File.Exists(s.FakeLog) && File.ReadAllLines(s.FakeLog).Length == 2));
                Assert.Equal(new[] { "reboot", "systemctl poweroff" }, File.ReadAllLines(s.FakeLog).OrderBy(l => l));
            }
        }

        [Fact]
        public void ClockTimeZoneAndNtpGoThroughTimedatectl()
        {
            using (var s = new StandIn())
            {
                var time = s["General\\Time"];
                Assert.Contains("Europe/London", ((DorroFen.Helpers.TimeZone[])time.CallFunction("GetSupportedTimeZones")).Select(z => z.DisplayString));
                Assert.Equal(true, time.CallFunction("SetCurrentTimeZone", new TimeZoneInformation { StandardName = "Europe/London" }));
                Assert.Equal(false, time.CallFunction("SetCurrentTimeZone", new TimeZoneInformation { StandardName = "UTC; reboot" }));
                Assert.Equal("Europe/London", time.CallFunction("GetCurrentTimeZone"));
                time.CallFunction("SetNTP", false);
                Assert.Equal(false, time.CallFunction("GetNTPSetting"));
                time.CallFunction("SetNTP", true);
                time.CallFunction("SetDateTime", new DateTime(2024, 6, 10, 12, 0, 0));
                Assert.Equal(new[] { "timedatectl list-timezones", "timedatectl set-timezone Europe/London", "timedatectl", "timedatectl set-ntp 0", "timedatectl",
                    "timedatectl set-ntp 1", "systemctl restart systemd-timesyncd", "timedatectl set-time 2024-06-10 12:00:00" }, File.ReadAllLines(s.FakeLog));
            }
        }
    }
}
