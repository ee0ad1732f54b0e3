/*
 * Detects a knxd setup in two ways: IsJigsawKNX checks for the config file, and KnxdEnabled runs
 * systemctl status knxd and looks for a loaded, enabled unit line in the output.
 */
using System;
using System.IO;
using System.Linq;

namespace MelviLix.Helpers
{
    public static class JigsawHelper
    {
        public static bool IsJigsawKNX()
        {
            //Check if knxd is installed
            return File.Exists("/etc/knxd.conf");
        }

        public static bool KnxdEnabled()
        {
            //Get KNX status with systemctrl
            if (OS.StartProcess("systemctl", "status knxd", "").Contains("Loaded: loaded (/usr/lib/systemd/system/knxd.service; enabled;"))
            {
                return true;
            }
            return false;
        }
    }
}
