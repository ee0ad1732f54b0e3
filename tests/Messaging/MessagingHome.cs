// Test helpers for the messaging tests (DorroFen Messaging): the outside parties' stand-ins from stubs/
// as child processes on 127.0.0.1, and a small Building with Users and Messaging on a test server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.NameSpace;
using MelviLix.Network;

namespace MessagingTests
{
    /// <summary>
    /// A stand-in from stubs/ run with Debian's python3: its stdout lines are kept, lines written
    /// to it go to its stdin. Dispose closes stdin (the GSM modem then stops its socat) and ends it.
    /// </summary>
    public class StandIn : IDisposable
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
        public readonly List<string> Lines = new List<string>();
        readonly Process mProcess;

        public StandIn(string script, params string[] args)
        {
            var info = new ProcessStartInfo("/usr/bin/python3", "\"" + Path.Combine(Root, "stubs", script) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            // The stand-ins need no preloaded library.
            info.EnvironmentVariables.Remove("LD_PRELOAD");
            mProcess = Process.Start(info);
            mProcess.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            mProcess.BeginOutputReadLine();
            Wait(() => Lines.Count > 0, 10);
        }

        public void Send(string line)
        {
            mProcess.StandardInput.WriteLine(line);
            mProcess.StandardInput.Flush();
        }

        /// <summary>The first stdout line that starts with the text, waiting up to the seconds given.</summary>
        public string Line(string start, int seconds = 10)
        {
            string found = null;
            Wait(() => { lock (Lines) return (found = Lines.FirstOrDefault(l => l.StartsWith(start))) != null; }, seconds);
            return found;
        }

        public void Dispose()
        {
            mProcess.StandardInput.Close();
            if (!mProcess.WaitForExit(1000))
                mProcess.Kill();
        }

        /// <summary>
        /// The cloud bridge on a free port with the controllers given (JSON); the website URL
        /// (NORSAVAN_WEBSITE_URL) points at it.
        /// </summary>
        public static StandIn Bridge(string controllers)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, controllers);
            var bridge = new StandIn("CloudBridge/bridge.py", "0", file);
            File.Delete(file);
            Environment.SetEnvironmentVariable("NORSAVAN_WEBSITE_URL", bridge.Lines[0].Substring(bridge.Lines[0].IndexOf("http")));
            return bridge;
        }

        /// <summary>The GSM modem on a new pseudo-terminal pair; port is the program's end.</summary>
        public static StandIn Modem(out string port)
        {
            port = Path.Combine(Path.GetTempPath(), "ttyGSM-" + Guid.NewGuid().ToString("N"));
            return new StandIn("GSMModem/gsmmodem.py", port);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static bool Wait(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
                if (condition()) return true;
            return condition();
        }
    }

    /// <summary>
    /// The server as the nodes see it, over a temp folder: Building, General, Translations,
    /// Users with one user "Ann", and Messaging. Device messages are kept; the licence is the one
    /// given (the bridge stand-in decides whether it is registered).
    /// </summary>
    public class MessagingHome : IServer, IDisposable
    {
        static NamespaceBrowser sBrowser;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "messaging-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Messages = new List<string>();
        public readonly NodeHost Building = new NodeHost("Building", "DorroFen.Building, DorroFen");
        public readonly NodeHost Messaging, User;

        public MessagingHome()
        {
            Directory.CreateDirectory(Dir);
            if (sBrowser == null)
            {
                sBrowser = new NamespaceBrowser();
                sBrowser.LoadPluginsServer(AppDomain.CurrentDomain.BaseDirectory);
            }
            NameSpaceBrowser = sBrowser;
            var general = Add(Building, "General");
            User = Add(Add(general, "Users"), "User", "Ann");
            Messaging = Add(general, "Messaging");
            Add(general, "Translations");
            Building.Init(this, Dir);
            Configuration = Building;
        }

        static NodeHost Add(NodeHost parent, string type, string name = null)
        {
            var node = new NodeHost(name ?? type, "DorroFen." + type + ", DorroFen");
            parent.Nodes.Add(node);
            return node;
        }

        /// <summary>Sets Messaging's settings (name, value pairs), then inits and starts the Building.</summary>
        public MessagingHome Start(params object[] settings)
        {
            for (int i = 0; i < settings.Length; i += 2)
                Messaging.SetSetting((string)settings[i], settings[i + 1]);
            Building.Init();
            Building.Start();
            return this;
        }

        public DorroFen.Messaging Node => (DorroFen.Messaging)Messaging.NodeObject;

        /// <summary>The first kept message that contains the text, waiting up to the seconds given.</summary>
        public string Message(string part, int seconds = 10)
        {
            string found = null;
            StandIn.Wait(() => { lock (Messages) return (found = Messages.FirstOrDefault(m => m.Contains(part))) != null; }, seconds);
            return found;
        }

        public void LogDeviceMessage(MessageType type, string assembly, string device, string message, Exception ex)
        {
            lock (Messages) Messages.Add(type + " " + device + ": " + message + (ex == null ? "" : " " + ex.Message));
        }
        public void LogUserMessage(UserLogSourceType type, string user, string message) { }
        public void LogConfigMessage(AdminLogSourceType type, string user, string message) { }
        public string BuildingPath => Dir;
        public NamespaceBrowser NameSpaceBrowser { get; set; }
        public NodeHost Configuration { get; set; }
        public SQLiteServerLog ServerLog { get; set; }
        public void RestartConfiguration() { }
        public UpdateData GetUpdates() => null;
        public UpdateData RefreshUpdates() => null;
        public void UpdateSystem() { }
        public License2 License { get; } = new License2 { ID = 7, MachineID = "M7" };
        public License2 GetLicense() => License;
        public License2 RefreshLicense() => License;
        public NetworkSettings NetworkSettings { get; set; }
        public string ServerPath => Dir;
        public void InstallBeta() { }
        public void CheckDateTime() { }
        public string GetCurrentDeviceName() => "test";

        public void Dispose()
        {
            Building.Abort();
            Building.Stop();
            Directory.Delete(Dir, true);
        }
    }
}
