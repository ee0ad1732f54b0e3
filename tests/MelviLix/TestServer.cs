// Test helpers for the MelviLix tests: a minimal IServer over a temp folder, and a plugin node type.
using System;
using System.Collections.Generic;
using System.IO;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.NameSpace;
using MelviLix.Network;
using MelviLix.Plugin;
using MelviLix.References;

// The test assembly is a plugin DLL too, so NamespaceBrowser catalogues Lamp from it.
[assembly: PluginAssembly]

namespace MelviLixTests
{
    /// <summary>
    /// The server as the node tree sees it: a temp folder, the catalogue of the test output folder
    /// (loaded once) and a record of device messages.
    /// </summary>
    public class TestServer : IServer, IDisposable
    {
        static NamespaceBrowser sBrowser;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "melvilix-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Messages = new List<string>();

        public TestServer() { Directory.CreateDirectory(Dir); }

        public static NamespaceBrowser Browser
        {
            get
            {
                if (sBrowser == null)
                {
                    sBrowser = new NamespaceBrowser();
                    sBrowser.LoadPluginsServer(AppDomain.CurrentDomain.BaseDirectory);
                }
                return sBrowser;
            }
        }

        /// <summary>A root node of MelviLix's own device type, inited against this server.</summary>
        public NodeHost Tree()
        {
            var root = new NodeHost("Home", "MelviLix.Plugin.NodeBaseDeviceDemo, MelviLix");
            root.Init(this, Dir);
            return root;
        }

        public void LogDeviceMessage(MessageType type, string assembly, string device, string message, Exception ex)
        {
            lock (Messages) Messages.Add(device + ": " + message);
        }
        public void LogUserMessage(UserLogSourceType type, string user, string message) { }
        public void LogConfigMessage(AdminLogSourceType type, string user, string message) { }
        public string BuildingPath => Dir;
        public NamespaceBrowser NameSpaceBrowser { get; set; } = Browser;
        public NodeHost Configuration { get; set; }
        public SQLiteServerLog ServerLog { get; set; }
        public void RestartConfiguration() { }
        public UpdateData GetUpdates() => null;
        public UpdateData RefreshUpdates() => null;
        public void UpdateSystem() { }
        public License2 GetLicense() => null;
        public License2 RefreshLicense() => null;
        public NetworkSettings NetworkSettings { get; set; }
        public string ServerPath => Dir;
        public License2 License => null;
        public void InstallBeta() { }
        public void CheckDateTime() { }
        public string GetCurrentDeviceName() => "test";
        public void Dispose() { Directory.Delete(Dir, true); }
    }

    /// <summary>A plugin node type with a setting, a restart setting, a reference, a value and a function.</summary>
    public class Lamp : NodeBase
    {
        bool mOn;
        public readonly List<string> Calls = new List<string>();

        [SettingInfo] public int Level { get; set; }
        [SettingInfo(RequiresRestart = true)] public string Address { get; set; }
        [SettingInfo] public ValueReference Follow { get; set; }

        [ValueInfo]
        public bool On
        {
            get => mOn;
            set { mOn = value; Host.PropertyChanged("On", value); }
        }

        [FunctionInfo]
        public int Dim(int by) => Level -= by;

        public override void Init() { mOn = (bool)Host.GetSavedValue("On", false); Calls.Add("Init"); }
        public override void Start() => Calls.Add("Start");
        public override void Abort() => Calls.Add("Abort");
        public override void Stop() => Calls.Add("Stop");
    }
}
