// Plain stand-in for the home-automation server (NORSAVANServer), which is not in the repository.
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Unix;
using Mono.Unix.Native;

namespace NORSAVANServer
{
    /// <summary>
    /// Console start of the stand-in: --port (default 8080), --data (default ServerData beside the
    /// exe), --version and --accessid. Runs until Ctrl+C or SIGTERM, then stops and saves.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("NORSAVANServer stand-in: a plain stand-in for the home-automation server, which is not in the repository.");
            Console.WriteLine("It loads the plugins beside it, runs the Building and answers the web routes on 127.0.0.1 only.");

            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];

            string value;
            int port = options.TryGetValue("port", out value) ? int.Parse(value) : 8080;
            string dataPath = options.TryGetValue("data", out value) ? Path.GetFullPath(value) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData");

            Server server = new Server();
            if (options.TryGetValue("version", out value))
                server.Version = value;
            if (options.TryGetValue("accessid", out value))
                server.AccessID = value;
            server.Start(port, dataPath);
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/, data in " + dataPath + ". Ctrl+C or SIGTERM stops.");

            // Ctrl+C (SIGINT) and SIGTERM, caught through Mono.Posix: the runtime here is Mono.
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });

            server.Stop();
            Console.WriteLine("Stopped.");
            return 0;
        }
    }
}
