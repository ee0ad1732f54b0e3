using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DorroFen.Helpers
{
    /// <summary>
    /// Enables or disables a named privilege (such as "SeTimeZonePrivilege") on the current
    /// process token. Windows only.
    /// </summary>
    public static class TokenPrivilegesAccess
    {
        #region DLL
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        struct TOKEN_PRIVILEGES
        {
            public int PrivilegeCount;
            public long Luid;
            public int Attributes;
        }

        const int SE_PRIVILEGE_ENABLED = 2;
        const int TOKEN_QUERY = 8;
        const int TOKEN_ADJUST_PRIVILEGES = 0x20;

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAll, ref TOKEN_PRIVILEGES newState, int length, IntPtr previousState, IntPtr returnLength);

        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);
        #endregion

        public static bool EnablePrivilege(string privilege)
        {
            return SetPrivilege(privilege, SE_PRIVILEGE_ENABLED);
        }

        public static bool DisablePrivilege(string privilege)
        {
            return SetPrivilege(privilege, 0);
        }

        static bool SetPrivilege(string privilege, int attributes)
        {
            IntPtr token;
            if (!OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
                return false;
            try
            {
                TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Attributes = attributes };
                return LookupPrivilegeValue(null, privilege, out tp.Luid)
                    && AdjustTokenPrivileges(token, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            }
            finally
            {
                CloseHandle(token);
            }
        }
    }
}
