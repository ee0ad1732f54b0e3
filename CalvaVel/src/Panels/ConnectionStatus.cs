/*
 * Shows connection progress for one profile and reacts to the status that two IConnection objects
 * report through events wired in InitPanel. SetConnectionStatus moves each report onto the UI
 * thread, resets the buttons and the reconnect countdown, then branches on the state: Connected
 * raises ConnectionComplete, errors start a countdown that calls Connect again, LoginError swaps
 * in the login panel, and version or plugin states start an install countdown. Both countdowns are
 * one-second Windows Forms timers that stop on each tick, count down and re-enable themselves
 * until they reach zero. InitPanel must run before Connect, StartConnect or any status report,
 * because the timers are created there. Cancel disconnects both connections, disposes the timers
 * and raises ConnectionAbort.
 */
using FenbeTor.Helpers;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace CalvaVel.Panels
{
	public partial class ConnectionStatus : CMFormFullScreen
	{		
		private Data.ConnectionProfile mProfile;
		private IConnection mConnectionClass;
		private IConnection mInstallConnectionClass;		
		private LoginPanel mLoginPanel;		
		
		private System.Windows.Forms.Timer mAutoInstallTimer;
		private System.Windows.Forms.Timer mReconnectTimer;

		/// <summary>
		/// Seconds left before installing automatically; SetConnectionStatus resets it to 30 for
		/// version states and to 5 for plugin updates.
		/// </summary>
		private int mAutoInstallTimeout = 30;
		/// <summary>
		/// StartReconnect always sets this to 5 before the timer runs, so the initial 10 is never
		/// counted down.
		/// </summary>
		private int mReconnectTimeout = 10;

		/// <summary>
		/// Set only by the UpdatePlugins state and never cleared here; it makes StartInstallation
		/// launch the external updater instead of using the install connection.
		/// </summary>
		private bool mInstallPlugins;

		public delegate void ConnectionCompleteDelegate();
		public event ConnectionCompleteDelegate ConnectionComplete;

		public delegate void ConnectionAbortDelegate();
		public event ConnectionAbortDelegate ConnectionAbort;

		public delegate void CloseApplicationDelegate();
		public event CloseApplicationDelegate CloseApplication;

		public ConnectionStatusFormState State { get; set; }

		public string MessageString { get; set; }

		private ResourceManager mResourceManager = new ResourceManager("CalvaVel.Properties.Localization", Assembly.Load("CalvaVel"));

		public ConnectionStatus()
		{
			InitializeComponent();
			this.pictureBox1.Image = BitmapGet.GetCommonIcon("Logo"); 
			InitCMForm();
			mLoginPanel = new LoginPanel();
			mLoginPanel.LoginCancelled += CloseLoginPanel;
			mLoginPanel.Reconnect += Reconnect;
			Translate();
		}

		/// <summary>
		/// Both timers are created only here, so Connect, StartConnect and the status handlers
		/// depend on this call having been made first.
		/// </summary>
		public void InitPanel(IConnection connection, IConnection installConnection, Data.ConnectionProfile currentProfile)
		{
			mAutoInstallTimer = new System.Windows.Forms.Timer();
			mAutoInstallTimer.Interval = 1000;
			mAutoInstallTimer.Tick += new EventHandler(this.mAutoInstallTimer_Tick);

			mReconnectTimer = new System.Windows.Forms.Timer();
			mReconnectTimer.Interval = 1000;
			mReconnectTimer.Tick += new EventHandler(this.mReconnectTimer_Tick);

			mConnectionClass = connection;
			mInstallConnectionClass = installConnection;
			
			mConnectionClass.SetProgressBar += new SetProgressBarDelegate(SetProgressBar);
			mConnectionClass.SetConnectionStatus += new ConnectionStatusDelegate(SetConnectionStatus);
			
			// The install connection is optional; each later use of it checks for null first.
			if (mInstallConnectionClass != null)
			{
				mInstallConnectionClass.SetProgressBar += new SetProgressBarDelegate(SetProgressBar);
				mInstallConnectionClass.SetConnectionStatus += new ConnectionStatusDelegate(SetConnectionStatus);
			}
		}

		public void Translate()
		{
			cmButtonConfirm.Text = mResourceManager.GetString("Connect");
			cmButtonCancel.Text = mResourceManager.GetString("Cancel");
			cmButtonInstall.Text = mResourceManager.GetString("InstallButton");
			mLoginPanel.Translate();
		}		

		/// <summary>
		/// A null profile hides the header but is still passed on to the connection.
		/// </summary>
		public void Connect(Data.ConnectionProfile profile)
		{
			if (profile != null)
			{
				mProfile = profile;
				labelProfileName.Text = profile.Name;
			}
			else panel5.Visible = false;
					
			mConnectionClass.Connect(profile);
		}

		public void StartConnect(Data.ConnectionProfile profile)
		{
			if (profile != null)
			{
				mProfile = profile;
				labelProfileName.Text = profile.Name;
			}
			else panel5.Visible = false;

			StartReconnect();
		}


		public delegate void ProgressBarMsgInvoker(int progress);

		public void SetProgressBar(int progress)
		{
			if (this.InvokeRequired)
			{
				ProgressBarMsgInvoker d = new ProgressBarMsgInvoker(SetProgressBar);
				this.BeginInvoke(d, new object[] { progress });
				return;
			}
		}

		public delegate void StatusBarMsgInvoker(ConnectionStatusFormState buttons, string message);

		/// <summary>
		/// Connection events may arrive on other threads; BeginInvoke queues the call on the UI
		/// thread and returns without waiting.
		/// </summary>
		public void SetConnectionStatus(ConnectionStatusFormState state, string message)
		{
			if (this.InvokeRequired)
			{
				StatusBarMsgInvoker d = new StatusBarMsgInvoker(SetConnectionStatus);
				this.BeginInvoke(d, new object[] { state, message });
				return;
			}

			MessageString = message;
			this.label1.Text = MessageString;
			State = state;
			// Each status first hides both action buttons and halts any reconnect countdown, so
			// only the branch below decides what is shown and whether a new countdown starts.
			cmButtonInstall.Visible = false;
			cmButtonConfirm.Visible = false;
			mReconnectTimer.Stop();
			mReconnectTimer.Enabled = false;
			cmButtonConfirm.Text = mResourceManager.GetString("Connect");
			
			if (state == ConnectionStatusFormState.Connected)
			{
				this.label1.Text = "";
				ConnectionComplete?.Invoke();				
			}
			else if (state == ConnectionStatusFormState.Error || state == ConnectionStatusFormState.ConnectionError)
			{
				// The button lets the user retry at once, while StartReconnect retries
				// automatically after five ticks.
				cmButtonConfirm.Visible = true;				
				StartReconnect();
			}
			else if (state == ConnectionStatusFormState.LoginError)
			{
				ShowLoginPanel();								
			}			
			else if (state == ConnectionStatusFormState.DownloadNewVersion || state == ConnectionStatusFormState.DifferentVersion)
			{
				mAutoInstallTimeout = 30;
				mAutoInstallTimer.Start();
				cmButtonInstall.Visible = true;
				cmButtonConfirm.Visible = false;
			}
			else if (state == ConnectionStatusFormState.UpdatePlugins)
			{
				mAutoInstallTimeout = 5;
				mAutoInstallTimer.Start();
				mInstallPlugins = true;
				cmButtonInstall.Visible = true;
				cmButtonConfirm.Visible = false;
			}
			else if (state == ConnectionStatusFormState.CancelDisabled)
			{
				cmButtonCancel.Visible = false;
			}
			else if (state == ConnectionStatusFormState.CancelEnabled)
			{
				cmButtonCancel.Visible = true;				
			}
			else if (state == ConnectionStatusFormState.Close)
			{
				// The Close state is handled exactly like pressing Cancel.
				buttonCancel_Click(null, null);
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// The timers are disposed here, so InitPanel must be called again before this panel
			// can run another countdown.
			if (mConnectionClass != null) mConnectionClass.Disconnect();
			if (mInstallConnectionClass != null) mInstallConnectionClass.Disconnect();
		    if (mAutoInstallTimer != null)
		    {
		        mAutoInstallTimer.Stop();
		        mAutoInstallTimer.Dispose();
		    }
		    if (mReconnectTimer != null)
		    {
		        mReconnectTimer.Stop();
		        mReconnectTimer.Dispose();
		    }
            ConnectionAbort?.Invoke();
		}		

		private void buttonInstall_Click(object sender, EventArgs e)
		{
			StartInstallation();
		}

		private void cmButtonConfirm_Click(object sender, EventArgs e)
		{
			// Stops the pending automatic retry so that this click and the countdown do not both
			// call Connect.
			mReconnectTimer.Stop();
			mReconnectTimer.Enabled = false;
			mConnectionClass.Connect(mProfile);			
			cmButtonConfirm.Visible = false;
		}


		private void StartInstallation()
		{
			// Starts PluginUpdater.exe from the executing assembly's folder with elevation via
			// "runas", passing the entry executable's file name. It then closes the application
			// through CloseApplication, or through Application.Exit when nothing is subscribed.
			if (mInstallPlugins)
			{
				var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
				{
					WorkingDirectory = dir,
					FileName = "PluginUpdater.exe",
					Arguments = Path.GetFileName(Assembly.GetEntryAssembly().Location),
					Verb = "runas",
					UseShellExecute = true
				});

				if (CloseApplication != null)
				{
					CloseApplication.Invoke();
				}
				else Application.Exit();
			}
			else
			{
				// Without a plugin update, the profile goes to the install connection; if that
				// connection is null, this only stops the countdown and hides the button.
				mAutoInstallTimer.Stop();
				mAutoInstallTimer.Enabled = false;

				mInstallConnectionClass?.Connect(mProfile);
				cmButtonInstall.Visible = false;
			}
		}

		/// <summary>
		/// With a timeout of 30, the first tick shows "(29)" after the InstallButton text, and
		/// installation starts on the 30th tick, about 30 seconds later.
		/// </summary>
		private void mAutoInstallTimer_Tick(object sender, EventArgs e)
		{
			mAutoInstallTimer.Stop();
			mAutoInstallTimeout--;

			if (mAutoInstallTimeout == 0)
			{
				StartInstallation();
			}
			else
			{
				cmButtonInstall.Text = mResourceManager.GetString("InstallButton") + " (" + mAutoInstallTimeout + ")";
				mAutoInstallTimer.Enabled = true;
			}
		}

		private void StartReconnect()
		{
			mReconnectTimeout = 5;
			mReconnectTimer.Enabled = true;
			mReconnectTimer.Start();
		}

		/// <summary>
		/// After StartReconnect sets 5, the ticks show (4), (3), (2) and (1); the fifth tick
		/// reaches 0, calls Connect with the stored profile and restores the plain button text.
		/// </summary>
		private void mReconnectTimer_Tick(object sender, EventArgs e)
		{
			mReconnectTimer.Stop();
			mReconnectTimeout--;

			cmButtonConfirm.Text = mResourceManager.GetString("Connect") + " (" + mReconnectTimeout + ")";

			if (mReconnectTimeout == 0)
			{	
				Connect(mProfile);
				mReconnectTimer.Enabled = false;
				cmButtonConfirm.Text = mResourceManager.GetString("Connect");
			}
			else
			{	
				mReconnectTimer.Enabled = true;				
			}			
		}

		private void ConnectionStatus_SizeChanged(object sender, EventArgs e)
		{
			// Keeps the status frame centred inside the full-size background panel whenever the
			// control is resized.
			FrameSizeClass.CenterPanel(panel2.Width, panel2.Height, panel1);
		}

		/// <summary>
		/// Uses the blocking Invoke, so a caller on another thread waits until the login panel is
		/// shown.
		/// </summary>
		public void ShowLoginPanel()
		{
			if (this.InvokeRequired)
			{
				MethodInvoker d = new MethodInvoker(ShowLoginPanel);
				this.Invoke(d, new object[] { });
				return;
			}

			panel1.Visible = false;
			// The profile is loaded before the panel is docked to fill the client area and brought
			// to the front over the hidden status frame.
			mLoginPanel.LoadData(mProfile);
			mLoginPanel.Size = ClientSize;
			mLoginPanel.Dock = DockStyle.Fill;
			Controls.Add(mLoginPanel);

			mLoginPanel.BringToFront();
		}

		/// <summary>
		/// Called when login is cancelled; it restores the status frame and reports the abort.
		/// </summary>
		public void CloseLoginPanel()
		{
			panel1.Visible = true;
			Controls.Remove(mLoginPanel);
			ConnectionAbort?.Invoke();
		}

		/// <summary>
		/// Called by the login panel to retry; it restores the status frame and connects again with
		/// the same profile.
		/// </summary>
		public void Reconnect()
		{
			panel1.Visible = true;
			Controls.Remove(mLoginPanel);

			Connect(mProfile);
		}
	}		
}
