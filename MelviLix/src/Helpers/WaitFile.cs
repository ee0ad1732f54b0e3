using System;
using System.IO;
using System.Threading;

namespace MelviLix.Helpers
{
    public static class WaitFile
    {
        /// <summary>
        /// Waits up to about five seconds until no other process holds the file open, so it can be
        /// read in full. Returns false if it stayed locked.
        /// </summary>
        public static bool WaitForFile(string path)
        {
            for (var i = 0; i < 50; i++)
            {
                try
                {
                    using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                        return true;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        }
    }
}
