/*
 * Decides whether a server version string of the form major.minor.revision is newer than the
 * installed one.
 */
using System;

namespace MelviLix.Helpers
{
    /// <summary>
    ///     Helpers for building InstallPackages.
    /// </summary>
    public static class VersionComparer
    {
        public static bool ServerVersionNewer(string serverVersion, string installedVersion)
        {
            try
            {
                // The parts are compared in order, and only the first three count. For example,
                // 1.2.10 beats 1.2.9, 1.3.0 beats 1.2.99, and equal versions give false. Fewer
                // than three parts or a non-numeric part throws inside the try, which also gives
                // false.
                string[] sArr = serverVersion.Split(new[] {'.'});
                string[] cArr = installedVersion.Split(new[] {'.'});
                var smajor = int.Parse(sArr[0]);
                var sminor = int.Parse(sArr[1]);
                var srevision = int.Parse(sArr[2]);
                var cmajor = int.Parse(cArr[0]);
                var cminor = int.Parse(cArr[1]);
                var crevision = int.Parse(cArr[2]);
                if (smajor > cmajor)
                {
                    return true;
                }
                if (smajor == cmajor)
                {
                    if (sminor > cminor)
                    {
                        return true;
                    }
                    if (sminor == cminor)
                    {
                        if (srevision > crevision)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
