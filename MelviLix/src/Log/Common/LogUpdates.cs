/*
 * Keeps one last-recorded timestamp for each of five log categories, picked by the runtime type of
 * the entry passed to UpdatelastTime. Each timestamp has its own lock object, so callers working
 * on different categories do not block each other. The Get methods read the values under the same
 * locks. The insert methods of DevicesLog, MonitorLog and UsersLog read them to stamp the rows
 * they store. ClockSentBackInTime pulls any stored time that lies ahead of the given time back to
 * it.
 */
using System;

namespace MelviLix.Log.Common
{
    public static class LogUpdates
    {
        private static readonly object mConfigLock = new object();
        private static readonly object mDebugLock = new object();
        private static readonly object mDeviceLock = new object();
        private static readonly object mUserLock = new object();
        private static readonly object mValueLock = new object();

        private static DateTime ConfigTime;
        private static DateTime DebugTime;
        private static DateTime DeviceTime;
        private static DateTime UserTime;
        private static DateTime ValueTime;

        /// <summary>
        /// Each category is tested with its own if. A null entry, or one of a type not listed,
        /// fails every test and changes nothing.
        /// </summary>
        public static void UpdatelastTime(LogDataCommon data, DateTime time)
        {
            // AdminLog entries set the value returned by GetConfigTime.
            if (data is Data.AdminLog)
            {
                lock (mConfigLock)
                {
                    ConfigTime = time;
                }
            }
            if (data is Data.DebugLog)
            {
                lock (mDebugLock)
                {
                    DebugTime = time;
                }
            }
            if (data is Data.DevicesLog)
            {
                lock (mDeviceLock)
                {
                    DeviceTime = time;
                }
            }
            if (data is Data.UsersLog)
            {
                lock (mUserLock)
                {
                    UserTime = time;
                }
            }
            // MonitorLog entries set the value that GetValueTime returns and that
            // MonitorLog.LogMessage stores as its row time.
            if (data is Data.MonitorLog)
            {
                lock (mValueLock)
                {
                    ValueTime = time;
                }
            }
        }

        public static DateTime GetConfigTime()
        {
            lock (mConfigLock)
            {
                return ConfigTime;
            }
        }

        public static DateTime GetDebugTime()
        {
            lock (mDebugLock)
            {
                return DebugTime;
            }
        }

        public static DateTime GetDeviceTime()
        {
            lock (mDeviceLock)
            {
                return DeviceTime;
            }
        }

        public static DateTime GetUserTime()
        {
            lock (mUserLock)
            {
                return UserTime;
            }
        }

        public static DateTime GetValueTime()
        {
            lock (mValueLock)
            {
                return ValueTime;
            }
        }

        /// <summary>
        /// Example: if DeviceTime is 10:05 and currentTime is 10:00, DeviceTime becomes 10:00.
        /// Times at or before currentTime are left as they are.
        /// </summary>
        public static void ClockSentBackInTime(DateTime currentTime)
        {
            if (ConfigTime > currentTime) ConfigTime = currentTime;
            if (DebugTime > currentTime) DebugTime = currentTime;
            if (DeviceTime > currentTime) DeviceTime = currentTime;
            if (UserTime > currentTime) UserTime = currentTime;
            if (ValueTime > currentTime) ValueTime = currentTime;
        }
   }
}
