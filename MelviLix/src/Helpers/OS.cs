using System;
using System.Diagnostics;
using System.IO;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Operating system checks and the starting of outside programs.
    /// </summary>
    public static class OS
    {
        /// <summary>
        /// True when running on Mono (Linux), where Windows-only calls are skipped.
        /// </summary>
        public static readonly bool Mono = Type.GetType("Mono.Runtime") != null;

        private static Process Start(string fileName, string arguments, string workingDirectory, bool redirect)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = redirect
            });
        }

        /// <summary>
        /// Runs the program, waits for it and returns what it wrote to standard output.
        /// </summary>
        public static string StartProcess(string fileName, string arguments = "", string workingDirectory = "")
        {
            using (var process = Start(fileName, arguments, workingDirectory, true))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Runs the program, waits for it and returns its standard output line by line.
        /// </summary>
        public static string[] StartProcessLines(string fileName, string arguments = "", string workingDirectory = "")
        {
            return StartProcess(fileName, arguments, workingDirectory).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Runs the program and waits until it ends.
        /// </summary>
        public static void StartProcessSync(string fileName, string arguments = "", string workingDirectory = "")
        {
            using (var process = Start(fileName, arguments, workingDirectory, false))
                process.WaitForExit();
        }

        /// <summary>
        /// Starts the program without a window and returns at once.
        /// </summary>
        public static void StartProcessAsync(string fileName, string arguments = "", string workingDirectory = "")
        {
            Start(fileName, arguments, workingDirectory, false)?.Dispose();
        }

        /// <summary>
        /// Starts the program in the given folder with its own window and returns at once.
        /// </summary>
        public static void StartProcessAsyncWindow(string fileName, string arguments = "", string workingDirectory = "")
        {
            Process.Start(new ProcessStartInfo(Path.Combine(workingDirectory, fileName), arguments) { WorkingDirectory = workingDirectory })?.Dispose();
        }
    }
}
