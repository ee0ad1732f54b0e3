/*
 * Logs in to the server on a background thread and stores the reply in LoginData. It first
 * resolves the server address and stops if the server reports a newer version than the installed
 * one; otherwise it sends the profile's credentials with DeviceName. Results reach the caller as
 * SetConnectionStatus states, while progress runs from 5 to 100. Connect starts the thread, and
 * Disconnect aborts it and sets mAborting so errors from the abort stay silent. DeviceName is read
 * on the worker thread, so it must be set before Connect.
 */
using System;
using System.Resources;
using System.ServiceModel.Security;
using CalvaVel;
using CalvaVel.Data;
using CalvaVel.Panels;
using MelviLix.Helpers;
using MelviLix.Services.Params;
using MelviLix.Services.Result;
using System.Reflection;
using System.Threading;

namespace LorveVel.Connection
{
	public class ClientLogin : IConnection
	{
		public WebClient WebService { get; set; }
		public WebClient WebClient => WebService;
		public IInstall Client { get; set; }
		private ConnectionProfile mProfile;
		private Thread mConnectionThread;
		private volatile bool mAborting;
		/// <summary>
		/// Texts come from this assembly's Localization resources rather than from a host.
		/// </summary>
		readonly ResourceManager mResourceManager = new ResourceManager("LorveVel.Properties.Localization", Assembly.Load("LorveVel"));
		public LoginResult LoginData { get; set; }

		public event ConnectionStatusDelegate SetConnectionStatus;

		public event SetProgressBarDelegate SetProgressBar;

		public event ConnectedDelegate Connected;

		public bool UpdateRequired { get; set; }

		public string DeviceName { get; set; }

		public override string ToString() { return "Login"; }

		public void Connect(ConnectionProfile profile) 
		{
			mProfile = profile;
			// The worker uses the caller's culture for the resource texts.
			mConnectionThread = new Thread(ConnectThread) {CurrentUICulture = Thread.CurrentThread.CurrentCulture};
			mConnectionThread.Start();
            mAborting = false;
		}

		public void Disconnect()
		{
			if (mConnectionThread != null)
			{
				mAborting = true;
				mConnectionThread.Abort();
			}
		}

		/// <summary>
		/// Forwards to the event only when someone subscribes, so callers need no null check.
		/// </summary>
		public void WriteConnectionStatus(ConnectionStatusFormState state, string message)
		{
			if (SetConnectionStatus != null)
				SetConnectionStatus(state, message);
		}

		public void ConnectThread() 
		{
			try
			{
				if (SetProgressBar != null)
					SetProgressBar(5);
				SetConnectionStatus(ConnectionStatusFormState.Normal, mResourceManager.GetString("Connecting"));
				mProfile.GetServerAddress();
				SetConnectionStatus(ConnectionStatusFormState.Normal, mProfile.CurrentUrl);
				
				WebService = new WebClient(mProfile);

				// This return leaves the try before the final progress update, so the bar stays at
				// 5 and no credentials are sent.
				if (VersionComparer.ServerVersionNewer(WebService.GetServerVersion(), 
					AssemblyInfo.GetInstalledVersion()))
				{
					SetConnectionStatus(ConnectionStatusFormState.DifferentVersion,
										mResourceManager.GetString("DifferentVersion") + " " + AssemblyInfo.GetAssemblyTitle() + ".");
					return;
				}

			    var loginParams = new LoginParams
			    {
			        DeviceName = DeviceName,
			        Password = mProfile.Password,
			        UserName = mProfile.UserName,
			        OS = "Windows",
			        PreventSession = true
			    };

			    LoginData = WebService.Login(loginParams);

			    // A null reply is reported as a connection error naming the profile, not its URL.
			    if (LoginData == null)
				{
					if (SetConnectionStatus != null)
						SetConnectionStatus(ConnectionStatusFormState.ConnectionError, mResourceManager.GetString("ConnectionError") + " " + mProfile.Name + ". ");
					return;
				}

				// "ConfigurationLoading" counts as a connection error showing the URL, unless an
				// abort is in progress; either way the bar completes.
				if (LoginData.Status == "ConfigurationLoading")
				{
					if (!mAborting)
					{
						if (SetConnectionStatus != null)
							SetConnectionStatus(ConnectionStatusFormState.ConnectionError, mResourceManager.GetString("ConnectionError") + " " + mProfile.CurrentUrl);
					}
					if (SetProgressBar != null)
						SetProgressBar(100);
					return;
				}
				// A rejected login completes the bar before reporting the LoginError state.
				if (LoginData.Status == "LoginError")
				{
					if (SetProgressBar != null)
						SetProgressBar(100);
					SetConnectionStatus(ConnectionStatusFormState.LoginError, mResourceManager.GetString("LoginError"));
					return;
				}
				// Any other status counts as success, and LoginData stays readable for the caller.
				SetConnectionStatus(ConnectionStatusFormState.Connected, mResourceManager.GetString("Connected"));

			}
			catch (SecurityNegotiationException)
			{
				SetConnectionStatus(ConnectionStatusFormState.Unathorized, "");
			}
			catch (ThreadAbortException)
			{
				
			}
			catch (Exception) 
			{	
				// Errors that follow Disconnect's abort are suppressed.
				if (!mAborting)
				{
					if (SetConnectionStatus != null)
						SetConnectionStatus(ConnectionStatusFormState.ConnectionError, mResourceManager.GetString("ConnectionError") + " " + mProfile.Name + ". ");
				}
			}
			// Reached after Connected or after a caught exception; the early returns set the bar
			// themselves or skip it.
			if (SetProgressBar != null)
				SetProgressBar(100);
		}
	}
}
