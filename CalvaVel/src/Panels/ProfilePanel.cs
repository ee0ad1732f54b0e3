using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalvaVel.Data;
using CalvaVel.Helpers;
using FenbeTor.Helpers;
using MelviLix.Helpers;

namespace CalvaVel.Panels
{
	/// <summary>
	/// The connection screen. It lists the saved profiles (kept with ConnectionPanelSettings in
	/// ConnectionPanelSettings.bin in the application data folder), adds and edits them with
	/// ProfileSettings, and connects with ConnectionStatus. A click on a profile connects, a right
	/// click edits it. Once connected it hands the connection to the host's OnConnected.
	/// Other panels (IConnectionPanelForm) are shown in its place with ShowControl.
	/// </summary>
	public class ProfilePanel : UserControl
	{
		private readonly IConnection mConnection;
		private readonly IConnection mInstallConnection;
		private readonly IConnectionPanelHost mHost;
		private readonly ConnectionStatus mConnectionStatus;
		private readonly ProfileSettings mProfileSettings;
		private readonly string mSettingsPath = Path.Combine(AssemblyInfo.GetApplicationDataPath(), "ConnectionPanelSettings.bin");
		private ConnectionPanelSettings mSettings;
		private ConnectionProfile mStartProfile;
		private bool mReconnecting;
		private ResourceManager mResourceManager = new ResourceManager("CalvaVel.Properties.Localization", Assembly.Load("CalvaVel"));

		private Panel panelList;
		private Panel panelTop;
		private Label labelTitle;
		private CMButton cmButtonLogo;
		private CMButton cmButtonAdd;
		private CMButton cmButtonSettings;
		private CMButton cmButtonAbout;
		private Panel panelMain;
		private CMFrame panelFrame;
		private ProfileListBox profileListBox;

		/// <summary>
		/// With instantConnect (or reconnecting, which waits for the retry countdown first) the
		/// panel connects once it is loaded, with currentProfile or else the last profile used.
		/// </summary>
		public ProfilePanel(IConnection connection, IConnection installConnection, IConnectionPanelHost host, ConnectionProfile currentProfile, bool instantConnect, bool reconnecting)
		{
			InitializeComponent();
			mConnection = connection;
			mInstallConnection = installConnection;
			mHost = host;
			LoadSettings();

			mConnectionStatus = new ConnectionStatus { TopLevel = false, Dock = DockStyle.Fill };
			mConnectionStatus.InitPanel(connection, installConnection, currentProfile);
			mConnectionStatus.ConnectionComplete += () => mHost.OnConnected(mConnection, mSettings.CurrentProfile);
			mConnectionStatus.ConnectionAbort += ShowProfiles;
			mConnectionStatus.CloseApplication += mHost.Close;

			mProfileSettings = new ProfileSettings { Dock = DockStyle.Fill };
			mProfileSettings.ConnectionPropertiesComplete += ProfileSettings_ConnectionPropertiesComplete;

			profileListBox.Connect += Connect;
			profileListBox.RightClick += EditProfile;

			if (instantConnect || reconnecting)
				mStartProfile = currentProfile ?? mSettings.CurrentProfile;
			mReconnecting = reconnecting;

			Translate();
			ShowProfiles();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (mStartProfile == null) return;

			if (mReconnecting)
			{
				mSettings.CurrentProfile = mStartProfile;
				ShowControl(mConnectionStatus);
				mConnectionStatus.StartConnect(mStartProfile);
			}
			else Connect(mStartProfile);
		}

		#region Settings

		private void LoadSettings()
		{
			try
			{
				using (Stream stream = File.OpenRead(mSettingsPath))
					mSettings = (ConnectionPanelSettings)new BinaryFormatter().Deserialize(stream);
			}
			catch (Exception)
			{
				mSettings = new ConnectionPanelSettings();
			}
			mSettings.ProfileList ??= new List<ConnectionProfile>();
		}

		public void SaveSettings()
		{
			try
			{
				using (Stream stream = File.Create(mSettingsPath))
					new BinaryFormatter().Serialize(stream, mSettings);
			}
			catch (Exception) { }
		}

		#endregion

		public void Translate()
		{
			cmButtonAdd.Text = mResourceManager.GetString("Add");
			cmButtonSettings.Text = mResourceManager.GetString("Settings");
			cmButtonAbout.Text = mResourceManager.GetString("About");
			mConnectionStatus.Translate();
			mProfileSettings.Translate();
		}

		/// <summary>
		/// Shows the status screen and connects with the profile, which becomes the current one.
		/// </summary>
		public void Connect(ConnectionProfile profile)
		{
			mSettings.CurrentProfile = profile;
			ShowControl(mConnectionStatus);
			mConnectionStatus.Connect(profile);
		}

		public Task DisconnectAsync()
		{
			return Task.Run(() =>
			{
				mConnection.Disconnect();
				mInstallConnection?.Disconnect();
			});
		}

		public void AddProfile()
		{
			mProfileSettings.ShowData(mHost, new ConnectionProfile(true), mSettings.ProfileList, true);
			ShowControl(mProfileSettings);
		}

		private void EditProfile(ConnectionProfile profile)
		{
			mProfileSettings.ShowData(mHost, profile, mSettings.ProfileList, false);
			ShowControl(mProfileSettings);
		}

		private void ProfileSettings_ConnectionPropertiesComplete(bool success)
		{
			if (success) SaveSettings();
			ShowProfiles();
		}

		/// <summary>
		/// Shows a panel (status, profile editor, settings, about) in place of the profile list.
		/// </summary>
		public void ShowControl(Control control)
		{
			Controls.Clear();
			control.Dock = DockStyle.Fill;
			Controls.Add(control);
			control.Show();
		}

		/// <summary>
		/// Back to the profile list.
		/// </summary>
		public void ShowProfiles()
		{
			profileListBox.Items = mSettings.ProfileList;
			ShowControl(panelList);
		}

		private void cmButtonAdd_Click(object sender, EventArgs e)
		{
			AddProfile();
		}

		private void cmButtonSettings_Click(object sender, EventArgs e)
		{
			mHost.GetSettingsPanel().ShowPanel(this);
		}

		private void cmButtonAbout_Click(object sender, EventArgs e)
		{
			mHost.GetAboutPanel().ShowPanel(this);
		}

		private void panelMain_SizeChanged(object sender, EventArgs e)
		{
			FrameSizeClass.CenterPanel(panelMain.Width, panelMain.Height, panelFrame);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mConnectionStatus.Dispose();
				mProfileSettings.Dispose();
				panelList.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A button of the connection screen's top bar: caption and icon on the bar's colour.
		/// </summary>
		public static CMButton NewButton(string name, string imageSvg, DockStyle dock, int width, EventHandler click)
		{
			var button = new CMButton
			{
				Name = name,
				BackColor = Color.Transparent,
				ColorIcon = true,
				Dock = dock,
				Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel),
				HideBorder = true,
				HideShadows = true,
				ImageSvg = imageSvg,
				Size = new Size(width, 40),
				TextColor = Color.Black
			};
			if (click != null) button.Click += click;
			return button;
		}

		private void InitializeComponent()
		{
			panelList = new Panel();
			panelTop = new Panel();
			labelTitle = new Label();
			cmButtonLogo = NewButton("cmButtonLogo", "LogoC", DockStyle.Left, 40, null);
			cmButtonAdd = NewButton("cmButtonAdd", "Add", DockStyle.Right, 140, cmButtonAdd_Click);
			cmButtonSettings = NewButton("cmButtonSettings", "Settings", DockStyle.Right, 110, cmButtonSettings_Click);
			cmButtonAbout = NewButton("cmButtonAbout", "Info", DockStyle.Right, 100, cmButtonAbout_Click);
			panelMain = new Panel();
			panelFrame = new CMFrame();
			profileListBox = new ProfileListBox();
			panelList.SuspendLayout();
			panelTop.SuspendLayout();
			panelMain.SuspendLayout();
			panelFrame.SuspendLayout();
			SuspendLayout();
			// 
			// panelTop
			// 
			panelTop.BackColor = Color.WhiteSmoke;
			panelTop.Controls.Add(labelTitle);
			panelTop.Controls.Add(cmButtonLogo);
			panelTop.Controls.Add(cmButtonAdd);
			panelTop.Controls.Add(cmButtonSettings);
			panelTop.Controls.Add(cmButtonAbout);
			panelTop.Dock = DockStyle.Top;
			panelTop.Name = "panelTop";
			panelTop.Size = new Size(800, 40);
			// 
			// labelTitle
			// 
			labelTitle.Dock = DockStyle.Fill;
			labelTitle.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			labelTitle.Name = "labelTitle";
			labelTitle.Text = AssemblyInfo.GetAssemblyTitle();
			labelTitle.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// panelFrame
			// 
			panelFrame.BackColor = Color.WhiteSmoke;
			panelFrame.Controls.Add(profileListBox);
			panelFrame.Name = "panelFrame";
			panelFrame.Padding = new Padding(5);
			panelFrame.Size = new Size(400, 400);
			// 
			// profileListBox
			// 
			profileListBox.Dock = DockStyle.Fill;
			profileListBox.Name = "profileListBox";
			// 
			// panelMain
			// 
			panelMain.BackColor = Color.White;
			panelMain.Controls.Add(panelFrame);
			panelMain.Dock = DockStyle.Fill;
			panelMain.Name = "panelMain";
			panelMain.SizeChanged += new EventHandler(panelMain_SizeChanged);
			// 
			// panelList
			// 
			panelList.Controls.Add(panelMain);
			panelList.Controls.Add(panelTop);
			panelList.Name = "panelList";
			// 
			// ProfilePanel
			// 
			BackColor = Color.White;
			Name = "ProfilePanel";
			Size = new Size(800, 480);
			panelFrame.ResumeLayout(false);
			panelMain.ResumeLayout(false);
			panelTop.ResumeLayout(false);
			panelList.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
