/*
 * Downloads an installer package from the server on a background thread and saves it to the host's
 * application data folder. Outside Mono, it then starts the package and ends the current process.
 * Connect stores the profile and starts ConnectThread, which reports its steps through
 * SetConnectionStatus and SetProgressBar. Disconnect aborts that thread and sets mAborting so the
 * general catch reports nothing. The host supplies the folder, the application name and the
 * localized texts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.ServiceModel.Security;
using CalvaVel;
using CalvaVel.Data;
using CalvaVel.Panels;
using MelviLix.Helpers;
using System.Threading;

namespace LorveVel.Connection
{
	public class Install : IConnection
	{
		protected WebClient WebService { get; set; }
		private ConnectionProfile mProfile;
		private Thread mConnectionThread;
		/// <summary>
		/// Volatile because Disconnect writes it on the caller's thread while ConnectThread reads
		/// it on the worker thread.
		/// </summary>
		private volatile bool mAborting;

		private readonly IInstall mHost;

		ResourceManager mResourceManager => mHost.ResourceManager;

		/// <summary>
		/// The host gives the download folder, the installer's name and the status texts.
		/// </summary>
		public Install(IInstall host)
		{
			mHost = host;
		}

        public event ConnectionStatusDelegate SetConnectionStatus;

		public event SetProgressBarDelegate SetProgressBar;

		public event ConnectedDelegate Connected;

		public override string ToString() { return "Install"; }

		public void Connect(ConnectionProfile profile) 
		{
			mProfile = profile;
			// The worker takes the caller's culture as its UI culture, so the resource texts come
			// back in the same language.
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

		public void WriteConnectionStatus(ConnectionStatusFormState state, string message)
		{
		}

		public void ConnectThread()
		{
			try
			{
				SetConnectionStatus(ConnectionStatusFormState.Normal, mResourceManager.GetString("Connecting"));
				mProfile.GetServerAddress();
				SetConnectionStatus(ConnectionStatusFormState.Normal, mProfile.CurrentUrl);

				WebService = new WebClient(mProfile);

				string installPath = mHost.ApplicationDataPath;

				SetConnectionStatus(ConnectionStatusFormState.Normal, mResourceManager.GetString("Downloading") + " " + AssemblyInfo.GetAssemblyTitle() + ".");

				if (SetProgressBar != null)
					SetProgressBar(10);

				// For example, an AppName of "Foo" gives "FooSetup.msi", used both as the
				// requested name and as the local file name.
				string msi = mHost.AppName + "Setup.msi";
				
				Stream receiveStream = WebService.Install(msi);
			  
				using (Stream fs = File.Create(Path.Combine(installPath, msi)))
				{
					// Read returns 0 at the end of the stream, which ends the loop. Only c bytes
					// are written, because the last read may fill the buffer only partly.
					byte[] bytes = new byte[4096];
					int c;
					while ((c = receiveStream.Read(bytes, 0, 4096)) > 0)
					{
						fs.Write(bytes, 0, c);
					}
				}
				receiveStream.Close();
				
				if (SetProgressBar != null)
					SetProgressBar(100);
			  
				// msiexec is Windows-only: on Mono the installer is only downloaded.
				if (!OS.Mono)
				{
					// The saved package is started with these arguments, which include the
					// UPDATING_AUTOMATICALLY=1 property.
					Process.Start(Path.Combine(installPath, msi), "/qb UPDATING_AUTOMATICALLY=1");

					// The application ends right after the installer starts, so nothing after this
					// line runs on that path.
					Process.GetCurrentProcess().Kill();
				}
				
			}
			catch (SecurityNegotiationException)
			{
				// A failed security negotiation is reported as unauthorized with an empty message.
				SetConnectionStatus(ConnectionStatusFormState.Unathorized, "");
			}
			catch (ThreadAbortException)
			{
				
			}
			catch (Exception) 
			{	
				// Failures that follow Disconnect's abort are not reported; any other failure is
				// reported with the server URL.
				if (!mAborting)
					SetConnectionStatus(ConnectionStatusFormState.ConnectionError, mResourceManager.GetString("ConnectionError") + " " + mProfile.CurrentUrl + ".");
			}
		}
	}
}
