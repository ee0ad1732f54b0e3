using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CalvaVel.Data;
using CalvaVel.Helpers;
using CalvaVel.Panels;
using LorveVel;
using MelviLix.Helpers;
using MelviLix.Helpers.Serialization;
using Xunit;

namespace norsaVan.Tests.Client
{
  /// <summary>
  /// The client's start (Program.Main -> ClientForm): connection screen, profiles and window settings
  /// kept in the app data folder, and the -profile: argument. The app data folder is a temp folder.
  /// </summary>
  public class ClientFormTests : IDisposable
  {
    private ClientForm mForm;

    static ClientFormTests()
    {
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "norsaVanTests" + Process.GetCurrentProcess().Id));
    }

    public ClientFormTests()
    {
      foreach (var file in Directory.GetFiles(AssemblyInfo.GetApplicationDataPath())) File.Delete(file);
    }

    public void Dispose()
    {
      mForm?.Dispose();
    }

    private static T Field<T>(object owner, string name) =>
      (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    private ClientForm Start(params string[] args)
    {
      mForm?.Dispose();
      mForm = new ClientForm(args);
      mForm.Show();
      Application.DoEvents();
      return mForm;
    }

    private ProfileListBox ProfileList => Field<ProfileListBox>(mForm.ConnectionPanel, "profileListBox");

    [Fact]
    public void StartShowsTheProfileList()
    {
      Start();
      Assert.True(ProfileList.Visible);
    }

    [Theory]
    [InlineData(true, "secret")]
    [InlineData(false, "")]
    public void ProfileAddedOnTheConnectionScreenIsThereAfterRestart(bool rememberMe, string passwordKept)
    {
      Start().AddProfile();
      var settings = (ProfileSettings)mForm.ConnectionPanel.Controls[0];
      Field<CheckBox>(settings, "checkBoxManual").Checked = true;
      Field<TextBox>(settings, "textBoxServerName").Text = "Home";
      Field<TextBox>(settings, "textBoxServerAddress").Text = "127.0.0.1:8443";
      Field<TextBox>(settings, "textBoxUserName").Text = "ann";
      Field<TextBox>(settings, "textBoxPassword").Text = "secret";
      Field<CheckBox>(settings, "checkBoxRememberMe").Checked = rememberMe;
      var ok = Field<Control>(settings, "cmButtonOK");
      typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ok, new object[] { EventArgs.Empty });

      Start();
      var profile = ProfileList.Items.Single();
      Assert.Equal(new object[] { "Home", "https://127.0.0.1:8443/", "ann", passwordKept, true },
        new object[] { profile.Name, profile.ServerUrl, profile.UserName, profile.Password, profile.Manual });
    }

    [Fact]
    public void WindowSettingsSurviveCloseAndStart()
    {
      var bounds = new Rectangle(10, 20, 700, 400);
      mForm = new ClientForm();
      mForm.Settings.Maximized = false;
      mForm.Settings.Bounds = bounds;
      mForm.Settings.DeviceName = "Hall panel";
      mForm.Show();
      Application.DoEvents();
      Assert.Equal(bounds, mForm.Bounds);
      mForm.ToggleFullScreen();
      mForm.Close();

      Start();
      Assert.Equal(new object[] { bounds, false, true, "Hall panel", FormBorderStyle.None },
        new object[] { mForm.Settings.Bounds, mForm.Settings.Maximized, mForm.Settings.FullScreen, mForm.Settings.DeviceName, mForm.FormBorderStyle });
    }

    [Fact]
    public void ProfileArgumentConnectsWithThatProfile()
    {
      var socket = new TcpListener(IPAddress.Loopback, 0);
      socket.Start();
      var port = ((IPEndPoint)socket.LocalEndpoint).Port;
      socket.Stop();
      var listener = new HttpListener();
      listener.Prefixes.Add($"http://127.0.0.1:{port}/");
      listener.Start();
      try
      {
        var profile = new ConnectionProfile(true) { Name = "Args", ServerUrl = $"http://127.0.0.1:{port}/", UserName = "bob" };
        var request = listener.GetContextAsync();
        Start("-profile:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(NorsavanSerializer.Serialize(profile))));
        Assert.True(request.Wait(10000));
        Assert.Equal("/GetCMClientInstallerVersion", request.Result.Request.Url.AbsolutePath);
        request.Result.Response.Close(Encoding.UTF8.GetBytes("\"0.0.1\""), false);

        request = listener.GetContextAsync();
        Assert.True(request.Wait(10000));
        using (var reader = new StreamReader(request.Result.Request.InputStream))
          Assert.Contains("\"UserName\":\"bob\"", reader.ReadToEnd());
      }
      finally
      {
        mForm?.ConnectionPanel.DisconnectAsync().Wait();
        listener.Close();
      }
    }
  }
}
