// Test helper for the DorroFen tests: the server stand-in, started on a temp folder and a free 127.0.0.1 port.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MelviLix.Data;
using NORSAVANServer;

namespace DorroFenTests
{
    /// <summary>
    /// The stand-in as it starts: plugins beside it, the Building loaded from Data or made, then
    /// Init and Start. stubs/fakebin comes first on PATH and logs the commands run to FakeLog.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public readonly Server Server = new Server();
        public readonly string Data;
        public readonly int Port;

        static StandIn()
        {
            var dir = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
            var bin = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "stubs", "fakebin"));
            // Without the fakes the real reboot, systemctl and timedatectl would run.
            if (!File.Exists(Path.Combine(bin, "reboot")))
                throw new FileNotFoundException("stubs/fakebin must come first on PATH", bin);
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public StandIn(string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "dorrofen-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("FAKEBIN_LOG", FakeLog);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Server.Start(Port, Data);
        }

        public NodeHost B => Server.Configuration;
        public NodeHost this[string path] => B.GetNode(path);
        public string FakeLog => Path.Combine(Data, "fake.log");

        /// <summary>A client's POST to one of the stand-in's routes; the JSON answer.</summary>
        public string Post(string route, string json)
        {
            using (var web = new WebClient())
                return web.UploadString("http://127.0.0.1:" + Port + "/" + route, json);
        }

        /// <summary>Waits up to 10 s for work the nodes hand to other threads or processes.</summary>
        public static bool Until(Func<bool> done)
        {
            for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 10000; Thread.Sleep(50))
                if (done())
                    return true;
            return false;
        }

        /// <summary>Stops the stand-in; the log's last queued writes land a moment later.</summary>
        public void Dispose()
        {
            Server.Stop();
            Thread.Sleep(300);
            Until(() =>
            {
                try { Directory.Delete(Data, true); return true; }
                catch (IOException) { return false; }
            });
        }
    }
}
