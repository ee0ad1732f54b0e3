// Issue 7: the client's server jobs, each from the client's start (ClientForm as Program.Main makes it)
// against the server stand-in on a free 127.0.0.1 port.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CalvaVel;
using CalvaVel.Helpers;
using CalvaVel.Panels;
using DorroFen.ClientDevices;
using LorveVel.Connection;
using LorveVel.Panels;
using MelviLix.NameSpace;
using Xunit;
using static ClientServerTests.ClientHome;

namespace ClientServerTests
{
    public class ClientJobTests
    {
        [Fact]
        public void ManualProfileLogsInAfterDownServerAndWrongPassword()
        {
            using (var home = new ClientHome())
            {
                var form = home.Start();
                var steps = new List<ConnectionStatusFormState>();
                Get<ClientLogin>(form, "_mClientLoginClass").SetConnectionStatus += (state, message) => steps.Add(state);
                var panel = form.ConnectionPanel;

                form.AddProfile();
                var settings = Get<ProfileSettings>(panel, "mProfileSettings");
                Get<CheckBox>(settings, "checkBoxManual").Checked = true;
                Get<TextBox>(settings, "textBoxServerName").Text = "Home";
                Get<TextBox>(settings, "textBoxServerAddress").Text = home.Url;
                Get<TextBox>(settings, "textBoxUserName").Text = "User";
                Get<TextBox>(settings, "textBoxPassword").Text = "wrong";
                Click(settings, "cmButtonOK");
                void OpenProfile() => Raise(Get<ProfileListBox>(panel, "profileListBox").Controls[0], "OnDoubleClick");

                // The server is down: the error and its retry countdown; Cancel returns to the list.
                OpenProfile();
                var status = Get<ConnectionStatus>(panel, "mConnectionStatus");
                Assert.True(Until(() => Get<Control>(status, "cmButtonConfirm").Text.EndsWith("(3)")));
                Assert.Equal(ConnectionStatusFormState.ConnectionError, status.State);
                Click(status, "cmButtonCancel");
                Assert.True(Get<Control>(panel, "panelList").Visible);

                // A wrong password brings LoginPanel; the corrected one logs in and the server's UI follows.
                home.StartServer();
                OpenProfile();
                var login = Get<LoginPanel>(status, "mLoginPanel");
                Assert.True(Until(() => status.Controls.Contains(login)));
                Get<TextBox>(login, "passwordText").Text = "Pass";
                Click(login, "cmButtonConnect");
                Assert.True(Until(() => form.Controls.Cast<Control>().Any(c => c.Controls.Contains(form.ThemeViewerPanel2))));

                Assert.Equal(home.Url, form.CurrentProfile.CurrentUrl);
                Assert.IsType<WebBrowser>(form.ThemeViewerPanel2.Controls[0]);
                Assert.Equal(new[] { ConnectionStatusFormState.ConnectionError, ConnectionStatusFormState.LoginError, ConnectionStatusFormState.Connected },
                    steps.Where(s => s != ConnectionStatusFormState.Normal).ToArray());
                var device = home.Server.Configuration.GetNode(@"General\Users\User").Nodes.Select(n => n.NodeObject).OfType<WindowsClient>().Single();
                Assert.Equal(form.Settings.DeviceName, device.DeviceName);
            }
        }
    }
}
