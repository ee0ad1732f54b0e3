// The client's server jobs, each from the client's start (ClientForm as Program.Main makes it)
// against the server stand-in on a free 127.0.0.1 port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using CalvaVel;
using CalvaVel.Data;
using CalvaVel.Helpers;
using CalvaVel.Panels;
using DorroFen.ClientDevices;
using LorveVel.Connection;
using LorveVel.Panels;
using MessagingTests;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using Xunit;
using static ClientServerTests.ClientHome;

namespace ClientServerTests
{
    public class ClientJobTests
    {
        static string Read(string file)
        {
            try { return File.ReadAllText(file); }
            catch (Exception) { return ""; }
        }

        [Fact]
        public void ManualProfileLogsInAfterDownServerAndWrongPassword()
        {
            using (var home = new ClientHome())
            {
                var form = home.Start();
                var steps = new List<ConnectionStatusFormState>();
                Get<ClientLogin>(form, "mClientLogin").SetConnectionStatus += (state, message) => steps.Add(state);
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
                Assert.True(Until(() => form.Controls.Cast<Control>().Any(c => c.Controls.Contains(form.ThemeViewerPanel))));

                Assert.Equal(home.Url, form.CurrentProfile.CurrentUrl);
                Assert.IsType<WebBrowser>(form.ThemeViewerPanel.Controls[0]);
                Assert.Equal(new[] { ConnectionStatusFormState.ConnectionError, ConnectionStatusFormState.LoginError, ConnectionStatusFormState.Connected },
                    steps.Where(s => s != ConnectionStatusFormState.Normal).ToArray());
                var device = home.Server.Configuration.GetNode(@"General\Users\User").Nodes.Select(n => n.NodeObject).OfType<WindowsClient>().Single();
                Assert.Equal(form.Settings.DeviceName, device.DeviceName);
            }
        }

        [Fact]
        public void NewerServerVersionDownloadsTheInstaller()
        {
            using (var home = new ClientHome())
            {
                home.StartServer("99.0.0");
                var form = home.Start(home.ProfileArg());
                string msi = form.AppName + "Setup.msi", offered = Path.Combine(home.Server.ServerPath, msi);
                File.WriteAllText(offered, "installer " + home.Port);
                try
                {
                    var status = Get<ConnectionStatus>(form.ConnectionPanel, "mConnectionStatus");
                    var install = Get<Control>(status, "cmButtonInstall");
                    Assert.True(Until(() => install.Text.EndsWith("(29)")));
                    Assert.Equal(ConnectionStatusFormState.DifferentVersion, status.State);

                    Click(status, "cmButtonInstall");
                    string downloaded = Path.Combine(form.ApplicationDataPath, msi);
                    // The client holds the file open while it writes it, and Mono refuses to open it meanwhile.
                    Assert.True(Until(() => { try { return File.ReadAllText(downloaded) == "installer " + home.Port; } catch (IOException) { return false; } }));
                }
                finally
                {
                    File.Delete(offered);
                }
            }
        }

        [Fact]
        public void AccessIDProfileConnectsToTheResolvedAddress()
        {
            using (var home = new ClientHome())
            using (StandIn.Bridge("[{\"ID\": 7, \"AccessID\": \"ABC123\", \"ServerName\": \"Home\", \"PublicAddress\": \"" + home.Url + "\", \"LocalAddress\": \"" + home.Url + "\"}]"))
            {
                home.StartServer(accessID: "ABC123");
                var form = home.Start();
                form.AddProfile();
                var settings = Get<ProfileSettings>(form.ConnectionPanel, "mProfileSettings");
                var accessID = Get<TextBox>(settings, "textBoxAccessID");
                Get<CheckBox>(settings, "checkBoxManual").Checked = false;
                Get<TextBox>(settings, "textBoxPassword").Text = "Pass";
                accessID.Text = "NOPE";
                string shown = null;
                Dialog(() => Click(settings, "cmButtonOK"), box => { shown = Get<string>(box, "msgbox_text"); box.Close(); return true; });
                Assert.Equal("Access ID not found.", shown);

                accessID.Text = "ABC123";
                Click(settings, "cmButtonOK");
                var profile = Get<ProfileListBox>(form.ConnectionPanel, "profileListBox").Items.Single();
                Assert.Equal("Home", profile.Name);

                // A stale address is resolved anew; 127.0.0.1 is no LAN address of this machine, so the
                // public one is used, and the LAN address answers its access ID.
                profile.ServerUrl = "http://127.0.0.1:" + StandIn.FreePort() + "/";
                form.ConnectionPanel.Connect(profile);
                Assert.True(Until(() => form.CurrentProfile != null));
                Assert.Equal(home.Url, form.CurrentProfile.CurrentUrl);
                Assert.True(profile.CheckAccessID());
            }
        }

        [Fact]
        public void FindListsTheServerAndFillsTheAddress()
        {
            using (var home = new ClientHome())
            {
                ServerFindForm.Target = IPAddress.Loopback;
                home.StartServer();
                home.Start().AddProfile();
                var settings = Get<ProfileSettings>(home.Form.ConnectionPanel, "mProfileSettings");
                Get<CheckBox>(settings, "checkBoxManual").Checked = true;
                Dialog(() => Click(settings, "linkLabelFind"), find =>
                {
                    var list = Get<ListBox>(find, "listBoxServers");
                    if (list.Items.Count == 0) return false;
                    list.SelectedIndex = 0;
                    Click(find, "cmButtonOK");
                    return true;
                });
                Assert.Equal("Building", Get<TextBox>(settings, "textBoxServerName").Text);
                Assert.Equal("https://127.0.0.1/", Get<TextBox>(settings, "textBoxServerAddress").Text);
            }
        }

        [Fact]
        public void DeviceNameSavedInSettingsIsSentAtTheNextLogin()
        {
            using (var home = new ClientHome())
            {
                home.StartServer();
                var form = home.Start();
                var panel = form.ConnectionPanel;
                Click(panel, "cmButtonSettings");
                var appSettings = (AppSettingsPanel)panel.Controls[0];
                Get<TextBox>(appSettings, "textBoxDeviceName").Text = "Kitchen";
                Get<CheckBox>(appSettings, "checkBoxFullScreen").Checked = true;
                Click(appSettings, "cmButtonOK");
                Assert.Equal(new object[] { "Kitchen", true, FormBorderStyle.None, true },
                    new object[] { form.Settings.DeviceName, form.Settings.FullScreen, form.FormBorderStyle, File.Exists(Path.Combine(form.ApplicationDataPath, "LorveVelSettings.bin")) });

                panel.Connect(home.Profile());
                Assert.True(Until(() => form.CurrentProfile != null));
                var device = home.Server.Configuration.GetNode(@"General\Users\User").Nodes.Select(n => n.NodeObject).OfType<WindowsClient>().Single();
                Assert.Equal("Kitchen", device.DeviceName);
            }
        }

        [Fact]
        public void AboutShowsTheClientsNameAndVersion()
        {
            using (var home = new ClientHome())
            {
                home.StartServer();
                var form = home.Start();
                var panel = form.ConnectionPanel;
                panel.Connect(home.Profile());
                Assert.True(Until(() => form.CurrentProfile != null));
                form.GetAboutPanel().ShowPanel(panel);
                var about = Get<Label>(panel.Controls[0], "labelInfo").Text;
                Assert.EndsWith(form.AppName + " Version " + AssemblyInfo.GetInstalledVersion(), about);
            }
        }

        [Fact]
        public void FooterStartsTheConfiguratorWithTheProfileAndGoesBackToTheProfiles()
        {
            using (var home = new ClientHome())
            {
                home.StartServer();
                var form = home.Start(home.ProfileArg());
                Assert.True(Until(() => form.CurrentProfile != null));
                var footer = form.ThemeViewerPanel.Controls["panelFooter"];
                void Press(string button) => Raise(footer.Controls[button]);

                // The configurator stand-in beside the client, started by this process with the profile.
                Press("cmButtonConfigurator");
                string own = Process.GetCurrentProcess().Id.ToString(), pid = null, profile = null;
                Assert.True(Until(() => Directory.GetDirectories("/proc").Any(d =>
                {
                    var args = Read(Path.Combine(d, "cmdline")).Split('\0');
                    var stat = Read(Path.Combine(d, "stat"));
                    pid = Path.GetFileName(d);
                    return stat.Substring(stat.LastIndexOf(')') + 1).Split(' ').ElementAtOrDefault(2) == own && args.Any(x => x.EndsWith("NORSAVANConfig.exe"))
                        && (profile = args.FirstOrDefault(x => x.StartsWith("-profile:"))) != null;
                })));
                Process.GetProcessById(int.Parse(pid)).Kill();
                Assert.Equal(home.Url, NorsavanSerializer.Deserialize<ConnectionProfile>(Encoding.UTF8.GetString(Convert.FromBase64String(profile.Substring(9)))).ServerUrl);

                Press("cmButtonBack");
                Assert.True(form.Controls.Cast<Control>().Any(c => c.Controls.Contains(form.ConnectionPanel)) && Get<Control>(form.ConnectionPanel, "panelList").Visible);
            }
        }
    }
}
