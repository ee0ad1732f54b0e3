namespace LorveVel;

using LorveVel.Connection;
using LorveVel.Helpers;
using System.Drawing;
using System.Resources;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using MelviLix;
using CalvaVel;
using CalvaVel.Data;
using CalvaVel.Helpers;
using CalvaVel.Panels;
using MelviLix.Helpers;
using MelviLix.Helpers.Hardware;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Serialization;
using Microsoft.Win32;
using NuGet.Versioning;

public class ClientForm : Form, IConnectionPanelHost, IInstall
{
  private const int WM_SYSCOMMAND = 0x0112;
  private const int SC_MONITORPOWER = 0xF170;
  private const int MONITOR_OFF = 2;

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public bool Reconnect
  {
    get => false;
    set {}
  }


  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string ApplicationDataPath { get; set; }


  private ClientLogin mClientLogin;
  private CMClientSettings mSettings;

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public CMClientSettings Settings
  {
    get => mSettings;
    set => mSettings = value;
  }


  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public ConnectionProfile CurrentProfile { get; set; }

  public Panels.ThemeViewerWeb ThemeViewerPanel;

  private Panels.AppSettingsPanel mAppSettingsPanel;

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public ProfilePanel ConnectionPanel { get; set; }

  private TouchPreventPanel mTouchPreventPanel;

  public ResourceManager ResourceManager => new ResourceManager("LorveVel.Properties.Localization", Assembly.Load("LorveVel"));
  public string Type => "LorveVel";

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public SemanticVersion ServerVersion { get; set; }
  public string AppName => AssemblyInfo.GetAssemblyDescription();

  private string mClientSettingsPath;
  private string mClientSettingsPathBin;

  private IContainer components;
  private Panel mainPanel;

  public ClientForm(params string[] args)
  {
    ApplicationDataPath = AssemblyInfo.GetApplicationDataPath();
    var settingsPath = Path.Combine(ApplicationDataPath, "LorveVelSettings");
    mClientSettingsPathBin = settingsPath + ".bin";

    if (!Directory.Exists(ApplicationDataPath))
    {
      Directory.CreateDirectory(ApplicationDataPath);
    }

    InitializeComponent();
    LoadSettings();

    mTouchPreventPanel = new TouchPreventPanel();
    Controls.Add(mTouchPreventPanel);

    SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);

    var gmh = new GlobalMouseHandler();
    gmh.TheMouseMoved += gmh_TheMouseMoved;
    Application.AddMessageFilter(gmh);

    var profile = args.FirstOrDefault(x => x.StartsWith("-profile:"));
    if (!string.IsNullOrEmpty(profile))
    {
      var profileString = profile["-profile:".Length..];
      try
      {
        var profileJson = Encoding.UTF8.GetString(Convert.FromBase64String(profileString));
        _argsProfile = NorsavanSerializer.Deserialize<ConnectionProfile>(profileJson);
      }
      catch (Exception)
      {
      }
    }
  }

  private ConnectionProfile _argsProfile;

  protected override void WndProc(ref Message m)
  {
    if (m.Msg == NativeMethods.WM_SHOWME) ShowMe();
    base.WndProc(ref m);
  }

  private void ShowMe()
  {
    if (WindowState == FormWindowState.Minimized)
      WindowState = FormWindowState.Normal;
    var top = TopMost;
    TopMost = true;
    TopMost = top;
  }

  private void gmh_TheMouseMoved()
  {
  }

  protected override void OnHandleCreated(EventArgs e)
  {
    base.OnHandleCreated(e);
    try
    {
      // Write HWND to file for other processes to be aware of how to sent back commands
      var fi = Path.Combine(ApplicationDataPath, "LorveVelHandle.json");
      var fiInfo = new FileInfo(fi);
      File.WriteAllText(fiInfo.FullName, NorsavanSerializer.Serialize(Handle.ToInt64()));
    }
    catch (Exception exc)
    {
      MessageBox.Show(exc.Message + "\n\n" + exc.StackTrace + "\n\nApplication Exiting...", "Exception thrown");
      Application.Exit();
    }
  }

  public void LoadSettings()
  {
    try
    {
      if (File.Exists(mClientSettingsPathBin))
      {
        WaitFile.WaitForFile(mClientSettingsPathBin);
        using (Stream stream = File.OpenRead(mClientSettingsPathBin))
        {
          var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
          {
            SurrogateSelector = ConfigurationConverterHelper.SurrogateSelector,
            Binder = new TypeNameConverter(),
            TypeFormat = System.Runtime.Serialization.Formatters.FormatterTypeStyle.TypesWhenNeeded,
            FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low
          };

          Settings = (CMClientSettings)bf.Deserialize(stream);
        }
      }
      else
      {
        Settings = CreateDefaultSettings();
      }
    }
    catch (Exception)
    {
      Settings = CreateDefaultSettings();
    }
  }

  private CMClientSettings CreateDefaultSettings()
  {
    return new CMClientSettings
    {
      AutoStartOnWindowsLogin = false,
      FullScreen = false,
      Maximized = true
    };
  }

  public void SaveSettings()
  {
    try
    {
      if (mClientLogin != null) mClientLogin.DeviceName = Settings.DeviceName;
      if (WindowState == FormWindowState.Normal)
      {
        Settings.Bounds = Bounds;
        Settings.Maximized = false;
      }

      else if (WindowState == FormWindowState.Maximized)
        if (!Settings.FullScreen)
          Settings.Maximized = true;

      using (Stream stream = File.Create(mClientSettingsPathBin))
      {
        var bf1 = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        bf1.SurrogateSelector = ConfigurationConverterHelper.SurrogateSelector;
        bf1.Serialize(stream, Settings);
      }
    }
    catch (Exception)
    {
    }
  }

  public void ResizeClient()
  {
    Bounds = Settings.Bounds;

    if (Settings.FullScreen)
    {
      Settings.FullScreen = true;
      WindowState = FormWindowState.Maximized;
      FormBorderStyle = FormBorderStyle.None;
      WinApi.SetWinFullScreen(Handle); //for full screen mode to work on PC with Win 7
    }
    else if (Settings.Maximized)
    {
      WindowState = FormWindowState.Maximized;
      FormBorderStyle = FormBorderStyle.Sizable;
      TopMost = false;
    }
    else
    {
      TopMost = false;
      WindowState = FormWindowState.Normal;
      FormBorderStyle = FormBorderStyle.Sizable;
      Settings.FullScreen = false;
    }
  }

  private void ClientForm_Load(object sender, EventArgs e)
  {
    if (Settings.Bounds.Size.Height < 100 || Settings.Bounds.Size.Width < 100)
    {
      Settings.Bounds = new Rectangle(new Point(0, 0), new Size(1280, 720));
    }

    if (!PointOnScreen.ThisPointIsOnOneOfTheConnectedScreens(Settings.Bounds.Location))
    {
      Settings.Bounds = new Rectangle(0, 0, Settings.Bounds.Width, Settings.Bounds.Height);
    }

    ShowConnectionPanel(_argsProfile == null && Settings.AutoLogin, false);
    ResizeClient();

    if (_argsProfile != null && ConnectionPanel != null)
      ConnectionPanel.Connect(_argsProfile);
  }


  private void ClientForm_FormClosing(object sender, FormClosingEventArgs e)
  {
    SaveSettings();

    foreach (var form in OwnedForms)
    {
      form.Close();
    }

    // Application.Exit closes this form again (on Mono it raises FormClosing once more).
    if (e.CloseReason != CloseReason.ApplicationExitCall)
      Application.Exit();
  }

  public delegate void ShowConnectionPanelDelegate(bool instantConnect, bool reconnecting);

  public void ShowConnectionPanel(bool instantConnect, bool reconnecting)
  {
    if (InvokeRequired)
    {
      ShowConnectionPanelDelegate del = ShowConnectionPanel;
      BeginInvoke(del, instantConnect, reconnecting);
      return;
    }

    Controls.Clear();

    if (null != ThemeViewerPanel)
    {
      ThemeViewerPanel.Dispose();
      ThemeViewerPanel = null;
    }

    Controls.Add(mainPanel);

    Text = AssemblyInfo.GetAssemblyTitle();

    if (null != mClientLogin)
    {
      mClientLogin = null;
    }

    if (null != mAppSettingsPanel)
    {
      mAppSettingsPanel.Dispose();
      mAppSettingsPanel = null;
    }

    if (null != ConnectionPanel)
    {
      ConnectionPanel.DisconnectAsync().GetAwaiter().GetResult();
      ConnectionPanel.Dispose();
      ConnectionPanel = null;
    }

    ThemeViewerPanel = new Panels.ThemeViewerWeb();

    mAppSettingsPanel = new Panels.AppSettingsPanel(this);

    mClientLogin = new ClientLogin();
    mClientLogin.Client = this;
    mClientLogin.DeviceName = Settings.DeviceName;

    Install client = new Install(this);
    ConnectionPanel = new ProfilePanel(mClientLogin, client, this, CurrentProfile, instantConnect, reconnecting);

    ConnectionPanel.Width = mainPanel.Width;
    ConnectionPanel.Height = mainPanel.Height;
    mainPanel.Controls.Clear();
    mainPanel.Controls.Add(ConnectionPanel);
    ConnectionPanel.Dock = DockStyle.Fill;
  }


  public delegate void OnConnectedDelegate(IConnection connection, ConnectionProfile currentProfile);

  public void OnConnected(IConnection connection, ConnectionProfile currentProfile)
  {
    if (InvokeRequired)
    {
      OnConnectedDelegate del = OnConnected;
      Invoke(del, connection, currentProfile);
      return;
    }

    WebService = ((ClientLogin)connection).WebClient;
    Text = currentProfile + " - " + AssemblyInfo.GetAssemblyTitle();

    ConnectionPanel.SaveSettings();

    SaveSettings();

    CurrentProfile = currentProfile;
    ThemeViewerPanel.Init(this, CurrentProfile);
    ThemeViewerPanel.Dock = DockStyle.Fill;

    mainPanel.Controls.Clear();
    mainPanel.Controls.Add(ThemeViewerPanel);
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public WebClient WebService { get; set; }

  #region Footer Button Methods

  public void ShowKeyboard()
  {
    OnScreenKeyboard.ShowOsk();
  }

  public void Translate()
  {
    if (ConnectionPanel != null)
    {
      ConnectionPanel.Translate();
    }
  }

  public void TurnOffMonitor()
  {
    MonitorManagement.SendMessage((int)Handle, WM_SYSCOMMAND, SC_MONITORPOWER, MONITOR_OFF);
  }

  public void Minimize()
  {
    WindowState = FormWindowState.Minimized;
  }

  public void AddProfile()
  {
    ConnectionPanel.AddProfile();
  }

  public IConnectionPanelForm GetSettingsPanel()
  {
    return new Panels.AppSettingsPanel(this);
  }

  public IConnectionPanelForm GetAboutPanel()
  {
    return new AboutPanel(this);
  }

  public void ToggleFullScreen()
  {
    Settings.FullScreen = !Settings.FullScreen;
    ResizeClient();
  }

  public void OpenConfigurator(ConnectionProfile profile = null)
  {
    profile ??= WebService.Profile;
    if (profile != null)
    {
      try
      {
        var profileJson = NorsavanSerializer.Serialize(profile);
        var args = $"-profile:{Convert.ToBase64String(Encoding.UTF8.GetBytes(profileJson))}";
        var executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        executablePath = executablePath?.Replace("Client", "Config");
        OS.StartProcessAsyncWindow("NORSAVANConfig.exe", args, executablePath ?? "");
      }
      catch (Exception)
      {
      }
    }
  }

  #endregion

  void IConnectionPanelHost.Close()
  {
    Close();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    ComponentResourceManager resources = new ComponentResourceManager(typeof(ClientForm));
    this.mainPanel = new Panel();
    this.SuspendLayout();
    //
    // mainPanel
    //
    this.mainPanel.BackColor = Color.Black;
    this.mainPanel.Dock = DockStyle.Fill;
    this.mainPanel.Location = new Point(0, 0);
    this.mainPanel.Margin = new Padding(0);
    this.mainPanel.Name = "mainPanel";
    this.mainPanel.Size = new Size(1280, 720);
    this.mainPanel.TabIndex = 53;
    //
    // ClientForm
    //
    this.AutoScaleMode = AutoScaleMode.None;
    this.BackColor = Color.Black;
    this.ClientSize = new Size(1280, 720);
    this.Controls.Add(this.mainPanel);
    this.ForeColor = Color.Black;
    this.Icon = (Icon)resources.GetObject("$this.Icon");
    this.Name = "ClientForm";
    this.Text = "norsaVan Client";
    this.FormClosing += new FormClosingEventHandler(this.ClientForm_FormClosing);
    this.Load += new EventHandler(this.ClientForm_Load);
    this.ResumeLayout(false);
  }
}
