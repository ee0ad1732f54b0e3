/*
 * Main configuration node that exposes server-wide operations to the host: remote-support service
 * control, logs, license and update queries, network settings, power actions, and disk,
 * serial-port and culture lookups. It also exposes global logging flags. Many hidden functions
 * only forward to Host.Server. Remote-support state flows from Start, which restores the saved
 * value, through the RemoteSupportActivated setter into ActivateRemoteSupport, which drives the
 * Windows service and the user nodes. Started stays false until SetStarted is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using MelviLix;
using MelviLix.References;
using MelviLix.Plugin;
using MelviLix.Attributes;
using MelviLix.ValueTypes;
using MelviLix.NameSpace;
using DorroFen.Helpers;
using MelviLix.Data;
using System.Threading;
using MelviLix.Helpers;
using Ionic.Zip;
using System.Reflection;
using System.Globalization;
using MelviLix.Network;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using System.IO;

namespace DorroFen {
  [Serializable]
  [NodeInfo(DisplayName = "Building", Icon = "DorroFen.Icons.Building.svg",
      Info = "Main node of the configuration.", 
      ConfigPanel = "DorroFen.Config.BuildingPanel, DorroFen", 
      FolderNode = true, 
      SystemNode = true)]
  public class Building : NodeBase {
    /// <summary>
    /// Backing flag for RemoteSupportActivated, written by the setter before any service call so
    /// that ActivateRemoteSupport sees the new value.
    /// </summary>
    private bool mRemoteSupportActivated = false;
    private bool mStarted = false;

    /// <summary>
    /// Read-only pass-through to the shared helper value; nothing in this node sets it.
    /// </summary>
    public static string BridgeUrl {
      get {
        return MelviLix.Helpers.BridgeUrl.Url;
      }
    }

    private void Initialize() {
    }

    public Building()
      : 
      base() {
      Initialize();
    }
    
    /// <summary>
    /// Deserialization constructor that restores only Location, from the "mLocation" entry; a
    /// missing or unreadable entry is swallowed and Location keeps its default.
    /// </summary>
    public Building(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
      Initialize();
      try {
        Location = (Location)info.GetValue("mLocation", typeof(Location));
      }
      catch (Exception)
      {
      }
    }

    [SettingInfo(Hidden = true, DisplayName = "Location", Description = "Geographical loaction of the building. Can be used by some devices (SunriseSunset).")]
    public Location Location { get; set; }

    [ValueInfo(DisplayName = "Remote Support Activated", Description = "Current status of remote support.")]
    public bool RemoteSupportActivated {
      get {
        return mRemoteSupportActivated;
      }
      // The field is updated first and the service is touched only while a server is attached, but
      // the change is announced either way. A value set before a server exists is published, yet
      // the service is left alone.
      set {
        mRemoteSupportActivated = value;
        if (Host.Server != null)
          ActivateRemoteSupport(RemoteSupportActivated);
        Host.PropertyChanged("RemoteSupportActivated", mRemoteSupportActivated);
      }
    }

    [Browsable(false)]
    [ValueInfo(DisplayName = "Started", Description = "This value can be used as a trigger for task, when server configuration is started.", ValueTaskReadable = true)]
    public bool Started {
      get {
        return mStarted; 
      }
    }

    [FunctionInfo(DisplayName = "Log Message", Description = "Function for writing messages to system log.", FunctionTaskRun = true)]
    public void LogMessage(MessageType mt, string from, CMString message) {
      // Writes to the server device log with "MelviLix" as source and the caller's from text. It
      // needs Host.Server, unlike ClearLog and GetDeviceLog, which check it first.
      Host.Server.LogDeviceMessage(mt, "MelviLix", from, message.ToString(), null);
    }

    public override void Start() {
      // Restores the persisted flag, falling back to the current field (false for a new node).
      // Assigning through the property re-applies it to the service and the user nodes.
      RemoteSupportActivated = (bool)Host.GetSavedValue("RemoteSupportActivated", mRemoteSupportActivated);
    }

    [FunctionInfo(Hidden = true)]
    public void SetStarted() {
      // Started is false from construction and becomes true only here; no path sets it back to
      // false.
      mStarted = true;
      Host.PropertyChanged("Started", true);
    }

    public void ActivateRemoteSupport(bool value) {
      // Does nothing under Mono.
      if (!OS.Mono) {
        try {
          foreach (System.ServiceProcess.ServiceController sc in System.ServiceProcess.ServiceController.GetServices()) {
            // Matched by exact service name. True starts a stopped or stopping service and resumes
            // a paused or pausing one; false stops it unless it is already stopped or stopping.
            if (sc.ServiceName == "RenriLia norsaVan Support") {
              if (value) {
                if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Stopped ||
                    sc.Status == System.ServiceProcess.ServiceControllerStatus.StopPending) {
                  sc.Start();
                }
                else
                  if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Paused ||
                      sc.Status == System.ServiceProcess.ServiceControllerStatus.PausePending) {
                    sc.Continue();
                  }
              }
              else {
                if (sc.Status != System.ServiceProcess.ServiceControllerStatus.Stopped &&
                    sc.Status != System.ServiceProcess.ServiceControllerStatus.StopPending) {
                  sc.Stop();
                }
              }
            }
          }
          // The user sync reads the field, not the parameter; when called from the setter, the two
          // match.
          foreach (var user in Host.UsersHost.Nodes) {
            if (user.NodeObject is UserRemoteSupport) {
              user.SetSetting("Enabled", mRemoteSupportActivated);
            }
          }
        }
        catch (Exception e) {
          // Any exception, such as missing rights to control the service, ends the whole step, so
          // the user nodes may not be updated; it is only logged.
          LogMessage(MessageType.Error, "Building", new CMString("[RemoteSupportServiceError]" + e.Message));
        }
      }
    }

    [FunctionInfo(Hidden = true)]
    public void ClearLog(string table) {
      if (Host.Server != null)
        Host.Server.ServerLog.ClearMessageLog(table);
    }

    [FunctionInfo(Hidden = true)]
    public List<LogDataCommon> GetDeviceLog(string tableName, MelviLix.Log.Filters.LogFilter filter) {
      if (Host.Server != null)
        return Host.Server.ServerLog.GetLogMessages(tableName, filter);
      // With no attached server the result is null, not an empty list.
      return null;
    }

    public void OnServerMessageSend(string assembly, DevicesLog msg) {
      // Fans a log message out to every user node; the null-conditional call skips nodes whose
      // object is null.
      foreach (var user in Host.UsersHost.Nodes) {
        ((User)user.NodeObject)?.OnServerMessageSend(assembly, msg);
      }
    }

    [FunctionInfo(Hidden = true)]
    public AboutData GetAboutData() {
      return new AboutData(Host);
    }

    [FunctionInfo(Hidden = true)]
    public License2 GetLicense() {
      return Host.Server.GetLicense();
    }

    [FunctionInfo(Hidden = true)]
    public License2 RefreshLicense() {
      return Host.Server.RefreshLicense();
    }

    public static string GetRegisterControllerLink(License2 mLicense) {
      return mLicense.RegisterControllerLink;
    }

    public static string GetLicenseRequestLink(License2 mLicense) {
      return mLicense.LicenseRequestLink;
    }

    public static string GetUpdateControllerLink(License2 mLicense) {
      return mLicense.UpdateControllerLink;
    }

    public static string GetLicenseErrorReportLink(License2 mLicense) {
      return mLicense.LicenseErrorReportLink;
    }

    [FunctionInfo(Hidden = true)]
    public UpdateData GetUpdates() {
      return Host.Server.GetUpdates();
    }

    [FunctionInfo(Hidden = true)]
    public UpdateData RefreshUpdates() {
      return Host.Server.RefreshUpdates();
    }

    [FunctionInfo(Hidden = true)]
    public void UpdateSystem() {
      Host.Server.UpdateSystem();
    }

    [FunctionInfo(Hidden = true)]
    public void InstallBeta() {
      Host.Server.InstallBeta();
    }

    [FunctionInfo(Hidden = true)]
    public NetworkSettings GetNetworkSettings() {
      return Host.Server.NetworkSettings;
    }

    [FunctionInfo(Hidden = true)]
    public void SetNetworkSettings(NetworkAdapterSettings ns) {
      // Returns at once. The change runs on a new thread that reads the adapter settings from mNs,
      // so a slow network reconfiguration does not block the caller.
      mNs = ns;
      Thread t = new Thread(ChangeNetworkSettings);
      t.Start();
    }

    private NetworkAdapterSettings mNs = null;
    private void ChangeNetworkSettings() {
      Host.Server.NetworkSettings.SetNetworkSettings(mNs);
    }

    [FunctionInfo(Hidden = true)]
    public string RebootServer() {
      // Commands are started asynchronously and any start failure is swallowed, so the empty
      // string returns either way. On Windows the restart follows a 30 second delay; elsewhere
      // reboot runs at once.
      try {
        if (!OS.Mono)
          OS.StartProcessAsync("shutdown.exe", "-t 30 -r", "");
        else
          OS.StartProcessAsync("reboot", "", "");
      }
      catch (Exception) {
      }
      return ""; 
    }

    [FunctionInfo(Hidden = true)]
    public string ShutdownServer() {
      // Mirrors RebootServer, with a 30 second delayed shutdown on Windows and an immediate
      // poweroff elsewhere.
      try {
        if (!OS.Mono)
          OS.StartProcessAsync("shutdown.exe", "-t 30 -s", "");
        else
          OS.StartProcessAsync("systemctl", "poweroff", "");
      }
      catch (Exception) {
      }
      return "";
    }

    [FunctionInfo(Hidden = true)]
    public long GetTotalFreeSpace() {
      // Takes the root of the assembly's path, for example C:\ on Windows or / on Linux, and
      // compares it case-insensitively with each ready drive's name. If no drive matches, -1 is
      // returned.
      string drive = Path.GetPathRoot(Assembly.GetExecutingAssembly().Location);
      foreach (DriveInfo di in DriveInfo.GetDrives()) {
        if (di.IsReady && di.Name.ToLower() == drive.ToLower()) {
          return di.TotalFreeSpace;
        }
      }
      return -1;
    }

    [FunctionInfo(Hidden = true)]
    public List<string> GetCOMPorts() {
      // Windows uses the serial port API; elsewhere each entry X under /dev/serial/by-path is
      // returned as /dev/serial/by-path/X.
      if (!OS.Mono)
        return new List<string>(System.IO.Ports.SerialPort.GetPortNames());
      else 
        return OS.StartProcessLines("ls", "/dev/serial/by-path/", "").Select(line => "/dev/serial/by-path/" + line).ToList();
    }

    [FunctionInfo(Hidden = true)]
    public List<CultureInfo> GetRegions() {
      // Only specific cultures such as en-US are returned; neutral ones such as en are excluded.
      return CultureInfo.GetCultures(CultureTypes.SpecificCultures).ToList();
    }

    [FunctionInfo(Hidden = true)]
    public bool GetMonitorStatus() {
      // These flags are static on MonitorLog and DebugLog, so they affect the whole process rather
      // than this node.
      return MonitorLog.LoggingEnabled;
    }
    
    [FunctionInfo(Hidden = true)]
    public void SetMonitorStatus(bool enabled) {
      MonitorLog.LoggingEnabled = enabled;
    }

    [FunctionInfo(Hidden = true)]
    public bool GetDebugStatus() {
      return DebugLog.DebugEnabled;
    }

    [FunctionInfo(Hidden = true)]
    public void SetDebugStatus(bool enabled) {
      DebugLog.DebugEnabled = enabled;
    }
  }
}
