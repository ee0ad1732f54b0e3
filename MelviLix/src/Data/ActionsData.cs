/*
 * Defines serializable action payloads: playing a sound, launching a program or URL on client
 * platforms, showing a panel, sleep mode, shutdown and speaking text. Each carries a public
 * ActionName field, hidden from property grids, set both in its initializer and its constructor,
 * and a ToString that serves as a short summary. RunProgram2 controls its own serialization
 * through ISerializable: GetObjectData writes eleven named values and the deserialization
 * constructor reads the same names back, falling back to the defaults from Initialize.
 * AndroidProgStartEnable chooses whether Android starts a program, opens a URL or does nothing.
 */
using System;
using System.ComponentModel;
using MelviLix.Properties;
using System.Drawing.Design;
using System.Runtime.Serialization;


namespace MelviLix.Data
{
	[Serializable]
	[System.ComponentModel.Editor("DorroFen.TypeEditors.SoundPathTypeEditor, DorroFen", typeof(UITypeEditor))]
	public class PlaySound
	{
		/// <summary>
		/// Defaults to an empty string in the constructor, so ToString returns "" rather than null
		/// for a new instance.
		/// </summary>
		public string Sound { get; set; }
		public override string ToString() { return Sound; }
		[System.ComponentModel.Browsable(false)]
		public string ActionName = "PlaySound";

		public PlaySound()
		{
			Sound = "";
			ActionName = "PlaySound";
		}
	};

	[Serializable]
	public class RunProgram2 : ISerializable
	{
		/// <summary>
		/// Sets the defaults: every platform disabled and the listed strings empty. Both
		/// constructors call it first.
		/// </summary>
		void Initialize()
		{
			// windows
			WinEnable = false;
			WinProgramName = "";
			WinProgramArguments = "";
			WinWorkingDirectory = "";

			// android
			AndroidEnable = AndroidProgStartEnable.False;
			AndroidProgramName = "";

			// ios
			IOSEnable = false;
			IOSUrl = "";

			// browser
			BrowserEnable = false;
			BrowserUrl = "";
		}

		[System.ComponentModel.Browsable(false)]
		public string ActionName = "RunProgram";

		public RunProgram2()
		{
			Initialize();
		}

		// Serialization
		public RunProgram2(SerializationInfo info, StreamingContext ctxt)
		{
			// Runs before reading so any key absent from the stream keeps its default value.
			Initialize();
			// Each key is read on its own: a missing key keeps its default and the later keys are
			// still read. Any other exception is swallowed, so a partial object is returned, never
			// an error.
			try
			{
				WinEnable = GetOrDefault(info, "WinEnable", WinEnable);
				WinProgramName = GetOrDefault(info, "WinProgramName", WinProgramName);
				WinProgramArguments = GetOrDefault(info, "WinProgramArguments", WinProgramArguments);
				WinWorkingDirectory = GetOrDefault(info, "WinWorkingDirectory", WinWorkingDirectory);
				
				AndroidEnable = GetOrDefault(info, "AndroidEnable", AndroidEnable);
				AndroidProgramName = GetOrDefault(info, "AndroidProgramName", AndroidProgramName);
				AndroidUrl = GetOrDefault(info, "AndroidUrl", AndroidUrl);

				IOSEnable = GetOrDefault(info, "IOSEnable", IOSEnable);
				IOSUrl = GetOrDefault(info, "IOSUrl", IOSUrl);

				BrowserEnable = GetOrDefault(info, "BrowserEnable", BrowserEnable);
				BrowserUrl = GetOrDefault(info, "BrowserUrl", BrowserUrl);
			}
			catch (Exception e) {};
		}

		/// <summary>
		/// T is inferred from the default argument, so each field is read back as its own type.
		/// Only SerializationException, which GetValue raises when the name is absent, turns into
		/// the default; a stored value that cannot be converted to T raises a different exception,
		/// which reaches the constructor's catch and stops the remaining reads.
		/// </summary>
		private static T GetOrDefault<T>(SerializationInfo info, string name, T def)
		{
			try
			{
				return (T) info.GetValue(name, typeof(T));
			}
			catch (SerializationException)
			{
				return def;
			}
		}

		/// <summary>
		/// The names written here must match those read in the deserialization constructor; a key
		/// renamed on one side only makes stored data fall back to its default.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("WinEnable", WinEnable);
			info.AddValue("WinProgramName", WinProgramName);
			info.AddValue("WinProgramArguments", WinProgramArguments);
			info.AddValue("WinWorkingDirectory", WinWorkingDirectory);

			// Stored as the enum value and read back as the same enum type through GetOrDefault.
			info.AddValue("AndroidEnable", AndroidEnable);
			info.AddValue("AndroidProgramName", AndroidProgramName);
			info.AddValue("AndroidUrl", AndroidUrl);

			info.AddValue("IOSEnable", IOSEnable);
			info.AddValue("IOSUrl", IOSUrl);

			info.AddValue("BrowserEnable", BrowserEnable);
			info.AddValue("BrowserUrl", BrowserUrl);
		}

		// android
		[Attributes.SettingInfo(DisplayName = "Android Enable", Category = "norsaVan Client Android", Description = "Enable this action on norsaVan Client for Android.")]
		[System.ComponentModel.Browsable(true)]
		public AndroidProgStartEnable AndroidEnable { get; set; }

		[Attributes.SettingInfo(DisplayName = "Android Program Name", Category = "norsaVan Client Android", Description = "Name of the android program to start.")]
		[System.ComponentModel.Browsable(true)]
		public string AndroidProgramName { get; set; }

		[Attributes.SettingInfo(DisplayName = "Android Url", Category = "norsaVan Client Android", Description = "Open URL in Android.")]
		[System.ComponentModel.Browsable(true)]
		public string AndroidUrl { get; set; }

		// ios
		[Attributes.SettingInfo(DisplayName = "IOS Enable", Category = "norsaVan Client iOS", Description = "Enable this action on norsaVan Client for iOS.")]
		[System.ComponentModel.Browsable(true)]
		public bool IOSEnable { get; set; }

		[Attributes.SettingInfo(DisplayName = "IOS Url", Category = "norsaVan Client iOS", Description = "Open URL in iOS")]
		[System.ComponentModel.Browsable(true)]
		public string IOSUrl { get; set; }

		// windows
		[Attributes.SettingInfo(DisplayName = "Win Enable", Category = "norsaVan Client Windows", Description = "Enable this action on norsaVan Client for Windows.")]
		[System.ComponentModel.Browsable(true)]
		public bool WinEnable { get; set; }

		[Attributes.SettingInfo(DisplayName = "Win Program Name", Category = "norsaVan Client Windows", Description = "Name of the windows program to start.")]
		[System.ComponentModel.Browsable(true)]
		public string WinProgramName { get; set; }

		[Attributes.SettingInfo(DisplayName = "Win Program Arguments", Category = "norsaVan Client Windows", Description = "Arguments for the program.")]
		[System.ComponentModel.Browsable(true)]
		public string WinProgramArguments { get; set; }

		[Attributes.SettingInfo(DisplayName = "Win Working Directory", Category = "norsaVan Client Windows", Description = "Working directory.")]
		[System.ComponentModel.Browsable(true)]
		public string WinWorkingDirectory { get; set; }

		// browser
		[Attributes.SettingInfo(DisplayName = "Browser Enable", Category = "norsaVan Client Web Browser", Description = "Enable this button on web browser.")]
		[System.ComponentModel.Browsable(true)]
		public bool BrowserEnable { get; set; }

		[Attributes.SettingInfo(DisplayName = "Browser Url", Category = "norsaVan Client Web Browser", Description = "Open URL in web wrowser.")]
		[System.ComponentModel.Browsable(true)]
		public string BrowserUrl { get; set; }

		/// <summary>
		/// Lists enabled targets in a fixed order, Android, iOS, Windows, browser, joined by ", ".
		/// Android adds at most one part because AndroidEnable holds a single value. Example:
		/// IOSEnable with IOSUrl "page" and WinEnable with "calc" and "-x" gives "iOS URL: page,
		/// Windows: calc -x"; nothing enabled gives "".
		/// </summary>
		public override string ToString() 
		{
			string res = "";
			if (AndroidEnable == AndroidProgStartEnable.Program)
				res += "Android Program: " + AndroidProgramName;
			if (AndroidEnable == AndroidProgStartEnable.URL)
			{
				if (res != "") res += ", ";
				res += "Android URL: " + AndroidUrl;
			}

			if (IOSEnable)
			{
				if (res != "") res += ", ";
				res += "iOS URL: " + IOSUrl;
			}

			if (WinEnable)
			{
				if (res != "") res += ", ";
				// Name and arguments are joined by one space, so empty arguments leave a trailing
				// space.
				res += "Windows: " + WinProgramName + " " + WinProgramArguments;
			}

			if (BrowserEnable)
			{
				if (res != "") res += ", ";
				res += "Browser URL: " + BrowserUrl;
			}

			if (res == "")
				return "";

			return res;
		}
	};
		
	/// <summary>
	/// RUN_PROGRAM and OPEN_URL are aliases holding the same values as Program and URL (1 and 2),
	/// so either name compares equal to the other.
	/// </summary>
	public enum AndroidProgStartEnable { False, Program, URL, RUN_PROGRAM = Program, OPEN_URL = URL };

	[Serializable]
	public class ShowPanel
	{
		public string PanelPath { get; set; }
		public override string ToString() { return PanelPath; }
		[System.ComponentModel.Browsable(false)]
		public string ActionName = "ShowPanel";

		/// <summary>
		/// PanelPath is not initialized, so ToString returns null until it is set.
		/// </summary>
		public ShowPanel()
		{
			ActionName = "ShowPanel";
		}
	};

	[Serializable]	
	public class SleepMode
	{
		/// <summary>
		/// Carries no settings, so its summary is empty.
		/// </summary>
		public override string ToString() { return ""; }
		[System.ComponentModel.Browsable(false)]
		public string ActionName = "SleepMode";

		public SleepMode()
		{
			ActionName = "SleepMode";
		}

	};
		
	[Serializable]
	public class Shutdown
	{
		public override string ToString() { return ""; }
		[System.ComponentModel.Browsable(false)]
		public string ActionName = "Shutdown";
		public Shutdown()
		{
			ActionName = "Shutdown";
		}

	};

	[Serializable]
	public class SpeakText
	{
		public string Text { get; set; }
		public override string ToString() { return Text; }
		[System.ComponentModel.Browsable(false)]
		public string ActionName = "SpeakText";
		public SpeakText()
		{
			Text = "";
			ActionName = "SpeakText";
		}
	};
}
