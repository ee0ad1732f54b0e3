/*
 * Binds four entry points of a native shared library for an I2C bus. OpenBus takes a bus file name
 * and returns an int handle that the other calls take; SetLastError lets callers read the native
 * error code through Marshal.GetLastWin32Error right after a call.
 */
using System;
using System.Runtime.InteropServices;

namespace MelviLix.Helpers.NativeI2C
{
    [Serializable]
    public static class NativeI2CSMBus
    {
        [DllImport("libNativeI2CSMBus.so", EntryPoint = "openBus", SetLastError=true)]
        public static extern int OpenBus(string busFileName);

        [DllImport("libNativeI2CSMBus.so", EntryPoint = "closeBus", SetLastError = true)]
        public static extern int CloseBus(int busHandle);

        [DllImport("libNativeI2CSMBus.so", EntryPoint = "writeBytes", SetLastError = true)]
        public static extern int WriteBytes(int busHandle, int addr, byte[] buf, int len);

        [DllImport("libNativeI2CSMBus.so", EntryPoint = "readBytes", SetLastError = true)]
        public static extern int ReadBytes(int busHandle, int addr, byte[] buf, int len);
    }
}
