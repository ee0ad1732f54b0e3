/*
 * Holds the name of the machine's current time zone, the zones listed in the Windows registry, and
 * an optional WantedTimeZone to apply. Init first applies and clears any WantedTimeZone through
 * kernel32. It then rebuilds SupportedTimeZones from every registry subkey under Time Zones that
 * has TZI, Std, Dlt and Display values. SetTimeZoneFromTimeZoneInfo enables the time zone
 * privilege, calls the kernel32 setter chosen by the Windows major version, and reports the
 * outcome as a bool. The Editor attribute names the UITypeEditor used for this type in property
 * grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using MelviLix.Helpers;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security;

namespace DorroFen.Helpers
{
    [Editor("DorroFen.TypeEditors.TimeZoneDataTypeEditor, DorroFen", typeof(UITypeEditor))]
    [Serializable]
    public class TimeZoneData
    {
        /// <summary>
        /// The field order matches the binary TZI registry value: three 32-bit biases followed by
        /// the standard and daylight SYSTEMTIME transition dates, read sequentially.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct REG_TZI_FORMAT
        {
            public Int32 Bias;
            public Int32 StandardBias;
            public Int32 DaylightBias;
            public SYSTEMTIME StandardDate;
            public SYSTEMTIME DaylightDate;
        }
        #region DLL
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern uint GetTimeZoneInformation(out TimeZoneInformation
                           lpTimeZoneInformation);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetTimeZoneInformation(
                                 [In] ref TimeZoneInformation lpTimeZoneInformation);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetDynamicTimeZoneInformation(
                        [In] ref DynamicTimeZoneInformation lpTimeZoneInformation
                );
        #endregion

        public override string ToString()
        {
            // With no wanted zone, including after Init has applied and cleared it, the text shown
            // is the current zone's name.
            if (WantedTimeZone == null)
            {
                return CurrentTimeZone;
            }
            return WantedTimeZone.DisplayString;
        }

        public string CurrentTimeZone { get; set; }

        public TimeZone[] SupportedTimeZones { get; set; }

        public TimeZone WantedTimeZone { get; set; }

        public void Init()
        {
            // CurrentTimeZone is read before WantedTimeZone is applied, so it names the zone in
            // effect when Init began.
            CurrentTimeZone = TimeZoneInfo.Local.ToString();
            if (WantedTimeZone != null)
            {
                SetTimeZoneFromTimeZoneInfo(WantedTimeZone.TimeZoneInfo);
                // The wanted zone is cleared whether or not setting it succeeded, so each choice
                // is attempted only once.
                WantedTimeZone = null;
            }
            string timeZoneRegistryString = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Time Zones";
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey timeZoneKey = localMachine.OpenSubKey(timeZoneRegistryString);
            List<TimeZone> timeZones = new List<TimeZone>();
            foreach (string subKeyName in timeZoneKey.GetSubKeyNames())
            {
                RegistryKey subKey = timeZoneKey.OpenSubKey(subKeyName);
                // A subkey lacking any of the four values is skipped, so it never reaches the
                // casts below.
                if (subKey != null
                    && subKey.GetValue("TZI") != null
                    && subKey.GetValue("Std") != null
                    && subKey.GetValue("Dlt") != null
                    && subKey.GetValue("Display") != null) // Add all the extra value checks here to ensure a proper nullref can not occur.
                {

                    Byte[] tziRegData = (Byte[])subKey.GetValue("TZI");

                    // The registry bytes are copied into unmanaged memory so PtrToStructure can
                    // map them onto REG_TZI_FORMAT. The buffer is freed immediately after.
                    IntPtr tmpBuffer = Marshal.AllocHGlobal(tziRegData.Length);
                    Marshal.Copy(tziRegData, 0, tmpBuffer, tziRegData.Length);

                    REG_TZI_FORMAT TZI_FORMAT = (REG_TZI_FORMAT)Marshal.PtrToStructure(tmpBuffer, typeof(REG_TZI_FORMAT));
                    Marshal.FreeHGlobal(tmpBuffer);

                    TimeZoneInformation tzi = new TimeZoneInformation()
                    {
                        Bias = TZI_FORMAT.Bias,
                        StandardBias = TZI_FORMAT.StandardBias,
                        DaylightBias = TZI_FORMAT.DaylightBias,
                        StandardDate = TZI_FORMAT.StandardDate,
                        DaylightDate = TZI_FORMAT.DaylightDate,
                        StandardName = (string)subKey.GetValue("Std"),
                        DaylightName = (string)subKey.GetValue("Dlt")
                    };

                    // The Std value doubles as the zone id; GetTimeZoneKeyName matches the same
                    // Std value to find the key name again.
                    timeZones.Add(new TimeZone(tzi, (string)subKey.GetValue("Display"), (string)subKey.GetValue("Std")));
                }
            }
            // sorted by utc offset, most -> least
            timeZones.Sort((x, y) => y.CompareTo(x));
            SupportedTimeZones = timeZones.ToArray();
        }

        public bool SetTimeZoneFromTimeZoneInfo(TimeZoneInformation tzi)
        {
            try
            {
                bool xpOS;
                // Figure out what API we need to call to set the time zone at the OS level.
                #region Api Selection
                OperatingSystem osInfo = Environment.OSVersion;
                Version version = osInfo.Version;
                // Major version 5 takes the plain SetTimeZoneInformation path and major 6 the
                // dynamic one. Any other platform or major version, such as 10, returns false and
                // changes nothing.
                if (osInfo.Platform == PlatformID.Win32NT
                  && version.Major == 5)
                {
                    xpOS = true;
                }
                else if (osInfo.Platform == PlatformID.Win32NT
                  && version.Major == 6)
                {
                    xpOS = false;
                }
                else
                {
                    return false;
                }

                #endregion
                // The process token must hold this privilege for the kernel32 setters, and it is
                // disabled again once they have run.
                TokenPrivilegesAccess.EnablePrivilege("SeTimeZonePrivilege");
                // This call runs for both versions, but the branch below overwrites ret, so only
                // the branch's call decides the result.
                bool ret = SetTimeZoneInformation(ref tzi);
                if (xpOS)
                {
                    ret = SetTimeZoneInformation(ref tzi);
                }
                else
                {
                    // The key name is the registry key whose Std value matches StandardName, and
                    // dynamic daylight saving stays enabled.
                    DynamicTimeZoneInformation dtzi = new DynamicTimeZoneInformation
                    {
                        Bias = tzi.Bias,
                        StandardName = tzi.StandardName,
                        StandardDate = tzi.StandardDate,
                        StandardBias = tzi.StandardBias,
                        DaylightName = tzi.DaylightName,
                        DaylightDate = tzi.DaylightDate,
                        DaylightBias = tzi.DaylightBias,
                        TimeZoneKeyName = GetTimeZoneKeyName(tzi.StandardName),
                        DynamicDaylightTimeDisabled = false
                    };
                    ret = SetDynamicTimeZoneInformation(ref dtzi);
                }
                TokenPrivilegesAccess.DisablePrivilege("SeTimeZonePrivilege");

                // A false result from kernel32 becomes false here; no error code is kept.
                if (!ret)
                {
                    return false; //could not set time zone;
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from the privilege helpers, is reported as false.
                return false; // something went rather severly wrong..
            }
        }

        /// <summary>
        /// Scans the Time Zones subkeys for one whose Std value equals standardName and returns
        /// that subkey's name; the first match wins. If nothing matches or the key cannot be
        /// opened, standardName itself is returned.
        /// </summary>
        private static string GetTimeZoneKeyName(string standardName)
        {
            using (RegistryKey timeZoneKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Time Zones"))
            {
                if (timeZoneKey != null)
                {
                    foreach (string subKeyName in timeZoneKey.GetSubKeyNames())
                    {
                        using (RegistryKey subKey = timeZoneKey.OpenSubKey(subKeyName))
                        {
                            if (subKey != null && standardName == subKey.GetValue("Std") as string)
                            {
                                return subKeyName;
                            }
                        }
                    }
                }
            }
            return standardName;
        }
    }
}
