using System;
using System.Runtime.InteropServices;

namespace DorroFen.Helpers
{
    /// <summary>
    /// Sequential layout with Unicode strings matches the Win32 DYNAMIC_TIME_ZONE_INFORMATION
    /// structure for interop. Field order, types and fixed string sizes must not change, or the
    /// marshaled data shifts.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DynamicTimeZoneInformation
    {
        /// <summary>
        ///The UTC bias, in minutes.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Bias;
        /// <summary>
        ///The name for standard time, if any.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;
        /// <summary>
        /// A <see cref="SYSTEMTIME"/> structure that contains a date and local time when the transition from daylight saving time to standard time occurs on this operating system. 
        /// If this date is not specified, the Month member in the <see cref="SYSTEMTIME"/> structure must be zero. 
        /// If this date is specified, the DaylightDate value in the <see cref="SYSTEMTIME"/> structure must be zero.
        /// </summary>
        public SYSTEMTIME StandardDate;
        /// <summary>
        /// The bias value to be used during local time translations that occur during standard time.
        /// This member is ignored if a value for the <see cref="StandardDate"/> member is not supplied.
        /// This value is added to the value of the Bias member to form the bias used during standard time. In most time zones, the value of this member is zero.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 StandardBias;
        /// <summary>
        /// The name for daylight saving time, if any.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;
        /// <summary>
        /// A <see cref="SYSTEMTIME"/> structure that contains a date and local time when the transition from standard time to daylight saving time occurs on this operating system. 
        /// If this date is not specified, the Month member in the <see cref="SYSTEMTIME"/> structure must be zero. 
        /// If this date is specified, the StandardDate value in the <see cref="SYSTEMTIME"/> structure must also be specified. 
        /// Otherwise, the system assumes the time zone data is invalid and no changes will be applied.</summary>
        public SYSTEMTIME DaylightDate;
        /// <summary>
        /// The bias value to be used during local time translations that occur during daylight saving time. 
        /// This member is ignored if a value for the DaylightDate member is not supplied.
        /// This value is added to the value of the Bias member to form the bias used during daylight saving time.
        /// In most time zones, the value of this member is –60.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 DaylightBias;
        /// <summary>
        /// The timezone's key name.
        /// </summary> 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string TimeZoneKeyName;
        /// <summary>
        /// Whether Dynamic Daylight Time is disabled.
        /// </summary>
        public bool DynamicDaylightTimeDisabled;
    }

    /// <summary>
    /// Without a StructLayout attribute a C# struct still defaults to sequential layout. The eight
    /// 16-bit fields keep the Win32 SYSTEMTIME order. Month 0 marks an unset transition date in the
    /// time-zone structs.
    /// </summary>
    [Serializable]
    public struct SYSTEMTIME
    {
        /// <summary>
        /// Declared short but marshaled as unsigned 16-bit. Valid date parts stay below 32768, so
        /// the sign never shows.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public short Year;
        [MarshalAs(UnmanagedType.U2)]
        public short Month;
        [MarshalAs(UnmanagedType.U2)]
        public short DayOfWeek;
        [MarshalAs(UnmanagedType.U2)]
        public short Day;
        [MarshalAs(UnmanagedType.U2)]
        public short Hour;
        [MarshalAs(UnmanagedType.U2)]
        public short Minute;
        [MarshalAs(UnmanagedType.U2)]
        public short Second;
        [MarshalAs(UnmanagedType.U2)]
        public short Milliseconds;
    }

    /// <summary>
    /// Matches Win32 TIME_ZONE_INFORMATION: the dynamic struct without the key name and the
    /// dynamic-daylight flag. The same layout rules apply.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TimeZoneInformation
    {
        /// <summary>
        ///The UTC bias, in minutes.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Bias;
        /// <summary>
        ///The name for standard time, if any.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;
        /// <summary>
        /// A <see cref="SYSTEMTIME"/> structure that contains a date and local time when the transition from daylight saving time to standard time occurs on this operating system. 
        /// If this date is not specified, the Month member in the <see cref="SYSTEMTIME"/> structure must be zero. 
        /// If this date is specified, the DaylightDate value in the <see cref="SYSTEMTIME"/> structure must be zero.
        /// </summary>
        public SYSTEMTIME StandardDate;
        /// <summary>
        /// The bias value to be used during local time translations that occur during standard time.
        /// This member is ignored if a value for the <see cref="StandardDate"/> member is not supplied.
        /// This value is added to the value of the Bias member to form the bias used during standard time. In most time zones, the value of this member is zero.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 StandardBias;
        /// <summary>
        /// The name for daylight saving time, if any.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;
        /// <summary>
        /// A <see cref="SYSTEMTIME"/> structure that contains a date and local time when the transition from standard time to daylight saving time occurs on this operating system. 
        /// If this date is not specified, the Month member in the <see cref="SYSTEMTIME"/> structure must be zero. 
        /// If this date is specified, the StandardDate value in the <see cref="SYSTEMTIME"/> structure must also be specified. 
        /// Otherwise, the system assumes the time zone data is invalid and no changes will be applied.</summary>
        public SYSTEMTIME DaylightDate;
        /// <summary>
        /// The bias value to be used during local time translations that occur during daylight saving time. 
        /// This member is ignored if a value for the DaylightDate member is not supplied.
        /// This value is added to the value of the Bias member to form the bias used during daylight saving time.
        /// In most time zones, the value of this member is –60.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 DaylightBias;
    }
}
