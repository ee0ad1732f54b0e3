// DorroFen users through the server stand-in: accounts and their validators, events and mail, client devices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DorroFen;
using DorroFen.ClientDevices;
using MelviLix.Data;
using MelviLix.References;
using MelviLix.Validators;
using MelviLix.ValueTypes;
using Xunit;

namespace DorroFenTests
{
    public class UserTests
    {
        /// <summary>The setting's validator, made and asked as the configurator's settings grid does.</summary>
        static IValidationAttribute Validator(NodeHost node, string setting) =>
            (IValidationAttribute)Activator.CreateInstance(Type.GetType(node.Settings.Find(x => x.Name == setting).Validator));

        static bool Valid(StandIn s, NodeHost node, string setting, object value) => Validator(node, setting).Validate(node, value, s.B);

        static string Names(List<ActionAndTime> actions) => string.Join(" ", actions.Select(a => a.Action.GetType().Name));

        [Fact]
        public void AccountsUniqueUsernamesAndPasswordConfirmation()
        {
            using (var s = new StandIn())
            {
                var user = s["General\\Users\\User"];
                var ann = s.B.UsersHost.AddSubnode("Ann", typeof(User));
                // A new account logs in with its node name, as an enabled administrator with the default password.
                Assert.Equal(new object[] { "Ann", UserType.Administrator, "Pass", true }, new[] { "Username", "Privileges", "Password", "Enabled" }.Select(ann.GetSetting));
                Assert.False(Valid(s, user, "Username", "Ann"));
                Assert.False(Valid(s, user, "Username", ""));
                Assert.True(Valid(s, user, "Username", "User"));

                // The password is typed a second time in PasswordValidatorForm.
                EventHandler type = (o, e) =>
                {
                    foreach (var form in Application.OpenForms.OfType<PasswordValidatorForm>().ToList())
                    {
                        form.Controls["textBoxPassConfirm"].Text = "secret";
                        ((Button)form.Controls["button1"]).PerformClick();
                    }
                };
                Application.Idle += type;
                try
                {
                    Assert.True(Valid(s, user, "Password", "secret"));
                    var check = Validator(user, "Password");
                    Assert.False(check.Validate(user, "other", s.B));
                    Assert.Equal("Passwords don't match.", check.Message);
                }
                finally
                {
                    Application.Idle -= type;
                }
                Assert.False(Valid(s, user, "Password", ""));
            }
        }

        [Fact]
        public void AnotherEnabledAdministratorMustRemain()
        {
            using (var s = new StandIn())
            {
                var user = s["General\\Users\\User"];
                var ann = s.B.UsersHost.AddSubnode("Ann", typeof(User));
                s.B.UsersHost.AddSubnode("Support", typeof(UserRemoteSupport));
                ann.SetSetting("Enabled", false);
                // Remote support and a disabled administrator do not count.
                Assert.False(Valid(s, user, "Privileges", UserType.User));
                Assert.False(Valid(s, user, "Enabled", false));
                Assert.True(Valid(s, user, "Enabled", true));
                Assert.True(Valid(s, user, "Privileges", UserType.Administrator));
                ann.SetSetting("Enabled", true);
                Assert.True(Valid(s, user, "Privileges", UserType.Guest));
                Assert.True(Valid(s, user, "Enabled", false));
                ann.SetSetting("Privileges", UserType.Guest);
                Assert.False(Valid(s, user, "Enabled", false));
            }
        }

        [Fact]
        public void AlertsEventsMailTimelineAndBroadcasts()
        {
            using (var s = new StandIn())
            {
                var user = s["General\\Users\\User"];
                var me = (User)user.NodeObject;
                var ann = (User)s.B.UsersHost.AddSubnode("Ann", typeof(User)).NodeObject;
                ann.Host.SetSetting("FirstName", "Ann");
                var bob = s.B.UsersHost.AddSubnode("Bob", typeof(User));
                me.SendAlert(new CMString("Fire"));
                me.SendEvent(new CMString("Door"));
                ann.SendMessage("Hi", "a\nb", "", new object[0]);
                ann.SendMessage("Re", "c", "", new object[] { user.Path, "General\\Users\\Nobody" });
                Assert.Equal(new object[] { 1, 2 }, new[] { user.GetValue("NewAlerts"), user.GetValue("NewMail") });

                // Reading the timeline gives the page oldest first and marks it seen.
                var page = (List<Event>)user.CallFunction("GetTimeline", 0);
                Assert.Equal(new[] { "Alert Fire", "Event Door", "EMail a\r\nb", "EMail c" },
                    page.Select(e => (e.MessageType == EventType.EMail ? "EMail" : e.MessageType.ToString()) + " " + e.Message));
                Assert.Equal("Ann", page[3].FromDisplay);
                Assert.Equal(new object[] { 0, 0 }, new[] { user.GetValue("NewAlerts"), user.GetValue("NewMail") });
                // Another recipient of the same mail still has it unread.
                Assert.Equal(1, ((User)bob.NodeObject).NewMail);
                Assert.Equal(new[] { "Everyone True", "User True" }, ann.Events.Select(e => e.To + " " + e.Seen));

                s.B.UsersHost.CallFunction("SendAlert", new CMString("All"));
                s.B.UsersHost.CallFunction("SendEvent", new CMString("Later"));
                Assert.Equal(new[] { "All", "Later" }, ann.Events.Skip(2).Select(e => e.Message));
                Assert.Equal("Later", me.LastEvent.Message);
                user.CallFunction("ClearEvents");
                Assert.Empty((List<Event>)user.CallFunction("GetTimeline", 0));
            }
        }

        [Fact]
        public void TimelinePagesHoldFiftyEventsWithoutOverlap()
        {
            using (var s = new StandIn())
            {
                var user = s["General\\Users\\User"];
                for (int i = 0; i < 120; i++)
                    user.CallFunction("SendEvent", new CMString(i.ToString()));
                // Page 0 is the newest; each page comes oldest first.
                var pages = new[] { 2, 1, 0 }.Select(p => ((List<Event>)user.CallFunction("GetTimeline", p)).Select(e => e.Message).ToList()).ToList();
                Assert.Equal(new[] { 20, 50, 50 }, pages.Select(p => p.Count));
                Assert.Equal(Enumerable.Range(0, 120).Select(i => i.ToString()), pages.SelectMany(p => p));
            }
        }

        [Fact]
        public void ClientDevicesAreMadeAndGetTheirActions()
        {
            using (var s = new StandIn())
            {
                var me = (User)s["General\\Users\\User"].NodeObject;
                var ann = (User)s.B.UsersHost.AddSubnode("Ann", typeof(User)).NodeObject;
                var since = DateTime.Now.AddSeconds(-1);
                var phone = (AndroidClient)me.SetClientDevice("127.0.0.2", "Phone", "Android", "t1");
                var pad = (iOSClient)me.SetClientDevice("10.0.0.2", "Pad", "iOS", "t2");
                var pc = (WindowsClient)me.SetClientDevice("127.0.0.3", "PC", "Windows", null);
                Assert.Null(me.SetClientDevice("127.0.0.4", "TV", "Tizen", null));
                Assert.Null(ann.SetClientDevice("127.0.0.5", "Phone", "Android", "t3"));
                Assert.Same(phone, me.SetClientDevice("127.0.0.2", "Phone", "Android", "t9"));
                Assert.Equal(new object[] { "t9", "t2", true, false }, new object[] { phone.PushToken, pad.PushToken, phone.OnLocalNetwork, pad.OnLocalNetwork });

                me.PlaySound(new PlaySound());
                me.SpeakText(new CMString("hi"));
                me.ShowPanel(new ThemePanelReference());
                pc.Host.CallFunction("RunProgram", "calc", "", "");
                pc.Host.CallFunction("SleepMode");
                pc.Host.CallFunction("Shutdown");
                phone.Host.CallFunction("RunProgram", "com.example");
                Assert.Equal("PlaySound SpeakText ShowPanel RunProgram2 SleepMode Shutdown", Names(me.GetClientActions(since, "PC")));
                Assert.Equal("PlaySound SpeakText ShowPanel RunProgram2", Names(me.GetClientActions(since, "Phone")));
            }
        }

        [Fact]
        public void QueuedActionsExpireAMinuteOldWhenTheNextComes()
        {
            using (var s = new StandIn())
            {
                var me = (User)s["General\\Users\\User"].NodeObject;
                var pc = (WindowsClient)me.SetClientDevice("127.0.0.3", "PC", "Windows", null);
                var since = DateTime.Now.AddMinutes(-5);
                var old = DateTime.Now.AddSeconds(-61);
                me.SpeakText(new CMString("old"));
                pc.SleepMode();
                me.ClientActions[0].Time = pc.ClientActions[0].Time = old;
                // Kept until the next action; only actions newer than the last check come back.
                Assert.Equal("SpeakText SleepMode", Names(me.GetClientActions(since, "PC")));
                Assert.Empty(me.GetClientActions(old, "PC"));
                me.SpeakText(new CMString("new"));
                pc.Shutdown();
                Assert.Equal("SpeakText Shutdown", Names(me.GetClientActions(since, "PC")));
                Assert.Equal("new", ((SpeakText)me.ClientActions.Single().Action).Text);
            }
        }
    }
}
