/*
 * Runs a system node that publishes the local date and time, cut to the minute, along with
 * holiday, vacation and working-day flags. It also exposes hidden functions that read or change
 * the time zone, the NTP server, NTP sync and the clock. Init creates a one-second, non-repeating
 * timer and restores the saved flags. Start publishes once and starts the timer, and each tick
 * restarts it and calls Update only when the minute has changed. Update runs its four steps in a
 * fixed order, because the working-day step reads the holiday and vacation flags set just before
 * it. The system functions branch on OS.Mono: the false branch works with w32tm, cmd, net and the
 * registry, and the true branch works with timedatectl and systemctl and edits timesyncd.conf.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Timers;
using System.Web.Script.Serialization;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.Interfaces;
using MelviLix.Plugin;
using MelviLix.Services.Params;
using DorroFen.Helpers;
using DorroFen.TimeUtilities;
using DorroFen.TimeUtilities.Holidays;
using Microsoft.Win32;
using Newtonsoft.Json;
using NodeBase = MelviLix.Plugin.NodeBase;
using TimeZone = DorroFen.Helpers.TimeZone;
using TimeZoneInformation = DorroFen.Helpers.TimeZoneInformation;


namespace DorroFen
{
    [Serializable()]
    [NodeInfo(DisplayName = "Time", Icon = "DorroFen.Icons.Time.svg", Info = "Node providing current system date and time.", ConfigPanel = "DorroFen.Config.TimePanel, DorroFen", Controls = "NORSAVANTheme.Controls.DateTime, NORSAVANTheme", SystemNode = true)]
    public class Time : NodeBase
    {
        #region "Variables"

        /// <summary>
        /// Created by Init and set to null by Stop. Start dereferences it, so calling Start after
        /// Stop needs Init to run again first.
        /// </summary>
        private System.Timers.Timer mRefreshTimer;
        /// <summary>
        /// Local time with seconds and milliseconds dropped, written only by UpdateValues. Every
        /// date property reads it, and before the first Update it holds default(DateTime).
        /// </summary>
        private DateTime mTime;
        /// <summary>
        /// Init does not restore this, so it starts as null. The first UpdateHolidays with no
        /// holiday sees null != "" and publishes an empty name once.
        /// </summary>
        private string mHolidayName;
        private bool mIsHoliday;
        private string mVacationName;
        private bool mIsVacation;
        private bool mIsWorkingDay;
        private List<Holiday> mHolidays = new List<Holiday>();
        private List<Vacation> mVacations = new List<Vacation>();
        private WorkingDays mWorkingDays = new WorkingDays();
        /// <summary>
        /// Minute of the last tick that ran Update. It starts at 0 and Start does not set it, so
        /// the first tick after Start runs Update again unless the current minute is 0.
        /// </summary>
        private int mLastMinuteCheck;
        #endregion

        #region "Constructors/Destructors"

        public Time()
        {

        }

        public Time(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {

        }

        /// <summary>
        /// Writes no fields of its own, and the deserialization constructor reads none. The flags
        /// come back through Host.GetSavedValue in Init instead.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            base.GetObjectData(info, ctxt);

        }

        #endregion
        
        #region "Properties"

        /// <summary>
        /// The setter swaps the whole list. UpdateHolidays reads whichever list is current at the
        /// next Update, so a change shows within a minute or on a direct Update call.
        /// </summary>
        [SettingInfo(DisplayName = "Holidays", Description = "List of holidays.")]
        public List<Holiday> Holidays
        {
            get { return mHolidays; }
            set { mHolidays = value; }
        }

        [SettingInfo(DisplayName = "Vacations", Description = "List of vacations.")]
        public List<Vacation> Vacations
        {
            get { return mVacations; }
            set { mVacations = value; }
        }

        [SettingInfo(DisplayName = "Working Days", Description = "Working days of week.")]
        public WorkingDays WorkingDays
        {
            get { return mWorkingDays; }
            set { mWorkingDays = value; }
        }

        /// <summary>
        /// Value of DateTime.
        /// </summary>
        [ValueInfo(DisplayName = "Value", Description = "Current system's date and time.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public DateTime Value
        {
            get { return mTime; }
        }

        /// <summary>
        /// Value of TimeOfDay.
        /// </summary>
        [ValueInfo(DisplayName = "Time Of Day", Description = "Current system's time of day.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public TimeSpan TimeOfDay
        {
            get { return mTime.TimeOfDay; }
        }

        /// <summary>
        /// Value of Hour.
        /// </summary>
        [ValueInfo(DisplayName = "Hour", Description = "Current system's hour.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Integer, NORSAVANTheme", Template = "Label", Unit = "h", ReadOnly = true)]
        public int Hour
        {
            get { return mTime.Hour; }
        }

        /// <summary>
        /// Value of Min.
        /// </summary>
        [ValueInfo(DisplayName = "Minute", Description = "Current system's minute.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Integer, NORSAVANTheme", Template = "Label", Unit = "min", ReadOnly = true)]
        public int Minute
        {
            get { return mTime.Minute; }
        }

        /// <summary>
        /// Value of Day.
        /// </summary>
        [ValueInfo(DisplayName = "Day of Week", Description = "Current system's minute.", ValueTaskReadable = true, ReadOnly = true)]
        public DayOfWeek DayOfWeek
        {
            get { return mTime.DayOfWeek; }
        }

        /// <summary>
        /// Value of Day.
        /// </summary>
        [ValueInfo(DisplayName = "Day", Description = "Current system's day.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Integer, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public int Day
        {
            get { return mTime.Day; }
        }

        /// <summary>
        /// Value of Month.
        /// </summary>
        [ValueInfo(DisplayName = "Month", Description = "Current system's month.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Integer, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public int Month
        {
            get { return mTime.Month; }
        }

        /// <summary>
        /// Value of Year.
        /// </summary>
        [ValueInfo(DisplayName = "Year", Description = "Current system's year.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Integer, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public int Year
        {
            get { return mTime.Year; }
        }

        /// <summary>
        /// Value of IsHoliday.
        /// </summary>
        [ValueInfo(DisplayName = "Is Holiday", Description = "Indicates if today is a holiday.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool IsHoliday
        {
            get { return mIsHoliday; }
        }

        /// <summary>
        /// Value of HolidayName.
        /// </summary>
        [ValueInfo(DisplayName = "Holiday Name", Description = "Name of holiday.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public string HolidayName
        {
            get { return mHolidayName; }
        }

        /// <summary>
        /// Value of IsVacation.
        /// </summary>
        [ValueInfo(DisplayName = "Is Vacation", Description = "Indicates if today is a vacation.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool IsVacation
        {
            get { return mIsVacation; }
        }

        /// <summary>
        /// Value of VacationName.
        /// </summary>
        [ValueInfo(DisplayName = "Vacation Name", Description = "Name of vacation.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public string VacationName
        {
            get { return mVacationName; }
        }

        /// <summary>
        /// Value of IsWorkingDay.
        /// </summary>
        [ValueInfo(DisplayName = "Is Working Day", Description = "Indicates if today is a working day (is working week day, not vacation and not holiday).", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool IsWorkingDay
        {
            get { return mIsWorkingDay; }
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Initializes node.
        /// </summary>
        public override void Init()
        {
            // With AutoReset false, the timer fires once per Start. The handler restarts it after
            // its work, so ticks never overlap and a slow Update delays the next tick instead of
            // stacking them.
            mRefreshTimer = new System.Timers.Timer(1000);
            mRefreshTimer.AutoReset = false;
            mRefreshTimer.Elapsed += mRefreshTimer_Elapsed;

            // Restores the last published flags and vacation name, so the change checks in the
            // update methods compare against them. A value that changed while the server was down
            // gets published on the first Update.
            mIsHoliday = (bool)Host.GetSavedValue("IsHoliday", mIsHoliday);
            mIsVacation = (bool)Host.GetSavedValue("IsVacation", mIsVacation);
            mVacationName = (string)Host.GetSavedValue("VacationName", "");
            mIsWorkingDay = (bool)Host.GetSavedValue("IsWorkingDay", mIsWorkingDay);
        }

        /// <summary>
        /// Node start.
        /// </summary>
        public override void Start()
        {
            // Publishes right away so readers see values before the first minute change. This
            // needs Init to have created the timer.
            Update();
            mRefreshTimer.Start();
        }

        /// <summary>
        /// Node stop.
        /// </summary>
        public override void Stop()
        {
            // The null check makes Stop harmless before Init or when it is called a second time.
            if (mRefreshTimer != null)
            {
                mRefreshTimer.Elapsed -= mRefreshTimer_Elapsed;
                mRefreshTimer.Stop();
                mRefreshTimer.Dispose();
                mRefreshTimer = null;
            }
        }

        private void mRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var dateTime = DateTime.Now;

            // Compares only the minute field. For example, a last check of 59 and a current minute
            // of 0 differ, so Update runs at the hour. Ticks within the same minute skip it.
            if (mLastMinuteCheck != dateTime.Minute)
            {
                mLastMinuteCheck = dateTime.Minute;
                Update();
            }

            // Needed because AutoReset is false; without it, no further ticks arrive.
            mRefreshTimer.Start();
        }

        private void UpdateValues()
        {
            var dateTime = DateTime.Now;
            // Drops the seconds: 14:37:52.123 becomes 14:37:00, so Value changes once per minute.
            mTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);

            // Publishes all eight values on every call, changed or not, unlike the flag updates,
            // which publish only on change.
            Host.PropertyChanged("Value", Value);
            Host.PropertyChanged("TimeOfDay", TimeOfDay);
            Host.PropertyChanged("Hour", Hour);
            Host.PropertyChanged("Minute", Minute);
            Host.PropertyChanged("DayOfWeek", DayOfWeek);
            Host.PropertyChanged("Day", Day);
            Host.PropertyChanged("Month", Month);
            Host.PropertyChanged("Year", Year);
        }

        [FunctionInfo(Hidden=true)]
        public void Update()
        {
            UpdateValues();
            UpdateHolidays();
            UpdateVacations();
            // Must run last, since it reads the holiday and vacation flags that the two calls
            // above have just set for the current day.
            UpdateWorkingDay();
        }

        private void UpdateHolidays()
        {
            // A non-null result is treated as today's holiday, and only its Name is used.
            var holiday = HolidayCalculator.Calculate(mHolidays);

            if (holiday != null)
            {
                // Each flag and name is published only when it differs from the stored value, so
                // repeated Updates on the same day send nothing.
                if (!mIsHoliday)
                {
                    mIsHoliday = true;
                    Host.PropertyChanged("IsHoliday", mIsHoliday);
                }

                if (holiday.Name != mHolidayName)
                {
                    mHolidayName = holiday.Name;
                    Host.PropertyChanged("HolidayName", mHolidayName);
                }
            }
            else
            {
                if (mIsHoliday)
                {
                    mIsHoliday = false;
                    Host.PropertyChanged("IsHoliday", mIsHoliday);
                }

                if (mHolidayName != "")
                {
                    mHolidayName = "";
                    Host.PropertyChanged("HolidayName", mHolidayName);
                }
            }

        }

        private void UpdateVacations()
        {
            // The first entry whose range holds the current time wins, with both ends inclusive.
            // Later overlapping entries are never checked because of the return. An empty list
            // falls through to clearing the flag and the name.
            foreach (var vacation in mVacations)
            {
                if (DateTime.Now >= vacation.StartTime && DateTime.Now <= vacation.EndTime)
                {
                    if (!mIsVacation)
                    {
                        mIsVacation = true;
                        Host.PropertyChanged("IsVacation", mIsVacation);
                    }

                    if (vacation.Name != mVacationName)
                    {
                        mVacationName = vacation.Name;
                        Host.PropertyChanged("VacationName", mVacationName);
                    }

                    return;
                }
            }

            if (mIsVacation)
            {
                mIsVacation = false;
                Host.PropertyChanged("IsVacation", mIsVacation);
            }

            // Null and empty count alike, so a name that is null is not republished as empty.
            if (!string.IsNullOrEmpty(mVacationName))
            {
                mVacationName = "";
                Host.PropertyChanged("VacationName", mVacationName);
            }
        }

        private void UpdateWorkingDay()
        {
            var isWorkingDay = false;

            // Starts from the configured flag for today's weekday. For example, a Saturday with
            // Saturday unset stays false.
            switch (DateTime.Now.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    if (mWorkingDays.Monday) isWorkingDay = true;
                    break;
                case DayOfWeek.Tuesday:
                    if (mWorkingDays.Tuesday) isWorkingDay = true;
                    break;
                case DayOfWeek.Wednesday:
                    if (mWorkingDays.Wednesday) isWorkingDay = true;
                    break;
                case DayOfWeek.Thursday:
                    if (mWorkingDays.Thursday) isWorkingDay = true;
                    break;
                case DayOfWeek.Friday:
                    if (mWorkingDays.Friday) isWorkingDay = true;
                    break;
                case DayOfWeek.Saturday:
                    if (mWorkingDays.Saturday) isWorkingDay = true;
                    break;
                case DayOfWeek.Sunday:
                    if (mWorkingDays.Sunday) isWorkingDay = true;
                    break;
            }

            // A configured working day still counts as non-working while a vacation or holiday is
            // active. For example, Monday set plus a holiday on that Monday gives false.
            var isWorkingDayAndParsed = isWorkingDay == true && mIsVacation == false && mIsHoliday == false;

            // Compared against the value Init restored, so a restart on an unchanged day publishes
            // nothing.
            if (isWorkingDayAndParsed != mIsWorkingDay)
            {
                mIsWorkingDay = isWorkingDayAndParsed;
                Host.PropertyChanged("IsWorkingDay", isWorkingDayAndParsed);
            }
        }

        #endregion

        #region "Functions"

        public static double GetTicks()
        {
            // DateTime subtraction ignores Kind, so this counts milliseconds from the Unix epoch
            // to local wall-clock time. The result differs from a UTC-based count by the zone
            // offset.
            return DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        public static DateTime JavaTimeStampToDateTime(double javaTimeStamp)
        {
            // Java timestamp is millisecods past epoch
            var dateTime = new DateTime(1970, 1, 1);
            // Rounds to whole seconds using Math.Round's default to-even rule: 1500 ms gives 2 s,
            // and 2500 ms also gives 2 s.
            dateTime = dateTime.AddSeconds(Math.Round(javaTimeStamp / 1000));

            // The epoch value has Unspecified kind, which ToLocalTime treats as UTC, so the result
            // is shifted into the machine's zone.
            return dateTime.ToLocalTime();
        }

        [FunctionInfo(Hidden=true)]
        public string GetCalendarStrings(DateStringsParams data)
        {
            try
            {
                // An impossible date, such as day 31 in a 30-day month, throws, and the catch
                // returns an empty string.
                var date = new DateTime(data.Year, data.Month, data.Day);
                // Holds the month name, day number, weekday name and the month-day pattern, all in
                // the current culture. These are serialized as a JSON array of four strings.
                var strings = new string[] { date.ToString("MMMM"), date.Day.ToString(), date.ToString("dddd"), date.ToString("m") };

                var serializer = new JavaScriptSerializer { MaxJsonLength = 100000000 };
                return serializer.Serialize(strings);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Converts dateString to Local DateTime String.
        /// </summary>
        [FunctionInfo(Hidden=true)]
        public string GetDateString(string jsondate)
        {
            try
            {
                const string regex = @"/Date\((.*?)\)/"; //Pattern to look for, the numbers Unix timestamps in miliseconds

                //Find the matching works of regular expression
                var match = System.Text.RegularExpressions.Regex.Match(jsondate, regex);

                //Check if a match is found
                if (match.Success)
                {
                    // For example, "/Date(1500)/" yields "1500". A capture with an offset suffix
                    // such as "1500+0100" makes long.Parse throw, and the outer catch returns
                    // "Error".
                    var localTime = JavaTimeStampToDateTime(long.Parse(match.Result("$1"))); //get the data in first group

                    // Time comes first, then the date, each in the current culture's short format.
                    return localTime.ToShortTimeString() + " " + localTime.ToShortDateString();
                }

                // Anything not in the /Date()/ form is tried as an ordinary date string. If that
                // parse fails too, the input is returned unchanged.
                try
                {
                    var localTime = DateTime.Parse(jsondate).ToLocalTime();

                    return localTime.ToShortTimeString() + " " + localTime.ToShortDateString();
                }
                catch (Exception)
                {
                    // ignored
                }

              return jsondate;
            }
            catch (Exception)
            {
                return "Error";
            }
        }

        /// <summary>
        /// Gets list of supported time zones.
        /// </summary>
        [FunctionInfo(Hidden=true)]
        public TimeZone[] GetSupportedTimeZones()
        {
            if (!OS.Mono)
            {
                var tzData = new TimeZoneData();
                tzData.Init();

                return tzData.SupportedTimeZones;
            }


            // Each output line becomes a TimeZone whose StandardName and second constructor
            // argument are that line, with an empty third argument.
            return OS.StartProcessLines("timedatectl", "list-timezones").Select(line => new { line, tzi = new TimeZoneInformation { StandardName = line } })
                                 .Select(d => new TimeZone(d.tzi, d.line, "")).ToArray();
        }

        /// <summary>
        /// Gets current time zone.
        /// </summary>
        [FunctionInfo(Hidden=true)]
        public string GetCurrentTimeZone()
        {
            if (!OS.Mono)
            {
                var tzData = new TimeZoneData();
                tzData.Init();

                return tzData.CurrentTimeZone;
            }

            foreach (var line in OS.StartProcessLines("timedatectl"))
            {
                if (line != null && line.Contains("Time zone: "))
                {
                    // For example, with "Time zone: Etc/UTC (UTC, +0000)", start skips the 11
                    // characters of the marker and the -1 drops the space before "(", yielding
                    // "Etc/UTC". A matching line without "(" gives a negative length, and
                    // Substring throws, which is not caught here.
                    var start = line.IndexOf("Time zone: ", StringComparison.Ordinal) + 11;
                    var length = line.IndexOf("(", StringComparison.Ordinal) - 1 - start;

                    return line.Substring(start, length);
                }
            }

            return "";
        }

        [FunctionInfo(Hidden = true)]
        public string GetTimeServer()
        {
            if (!OS.Mono)
            {
                var output = OS.StartProcess("w32tm", "/query /configuration");

                // When the output reports the service as not started, Startw32TimeService runs and
                // the query is repeated once.
                if (output.Contains("The service has not been started"))
                {
                    Startw32TimeService();
                    output = OS.StartProcess("w32tm", "/query /configuration");
                }

                // For example, "NtpServer: time.example,rest" yields "time.example". If no comma
                // follows the marker, StringExtract returns null.
                return StringExtract(output, "NtpServer: ", ",");
            }

            using (var reader = new StreamReader("/etc/systemd/timesyncd.conf"))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Only a set NTP= line; "#NTP=" (as SetTimeServer writes for Default) and FallbackNTP= are not.
                    if (line.StartsWith("NTP="))
                    {
                        // Returns everything after "NTP=", so several space-separated servers come
                        // back as one string.
                        return StringExtract(line, "NTP=");
                    }
                }
            }

            // This is also the result when the file has only #NTP= or no NTP line at all. A
            // missing file throws from the StreamReader constructor.
            return "Default";
        }

        [FunctionInfo(Hidden=true)]
        public bool SetTimeServer(string server)
        {
            try
            {
                // The value is joined into a w32tm argument string or written to the config file.
                // Only letters, digits, '.', '-', ':', '[' and ']' pass, and anything else returns
                // false before any change. Null or empty skips the check.
                if (!string.IsNullOrEmpty(server) && !System.Text.RegularExpressions.Regex.IsMatch(server, @"^[A-Za-z0-9.\-:\[\]]+$"))
                {
                    return false;
                }

                if (!OS.Mono)
                {
                    var output = OS.StartProcess("w32tm", "/configure " + "/manualpeerlist:" + server + ",0x1" + " /syncfromflags:manual" + " /update");

                    if (output.Contains("The service has not been started"))
                    {
                        Startw32TimeService();
                        // The retry's output is not inspected, and the method reports true either
                        // way.
                        OS.StartProcessSync("w32tm", "/configure " + "/manualpeerlist:" + server + ",0x1" + " /syncfromflags:manual" + " /update");
                    }

                    return true;
                }

                // The whole file is read into memory first because the StreamWriter below
                // truncates the same path. Every NTP= or #NTP= line is replaced, and all other
                // lines are copied as they are.
                var lines = new List<string>();
                using (var reader = new StreamReader("/etc/systemd/timesyncd.conf"))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                      if (line.StartsWith("NTP=") || line.StartsWith("#NTP="))
                      {
                        if (!string.IsNullOrEmpty(server) && server != "Default")
                        {
                          lines.Add("NTP=" + server);
                        }
                        else
                        {
                          // An empty value or "Default" writes the commented form, which
                          // GetTimeServer then reports as "Default".
                          lines.Add("#NTP=");
                        }
                      }
                      else
                      {
                        lines.Add(line);
                      }
                    }
                }

                // If the file held no NTP= or #NTP= line, it is rewritten unchanged and the server
                // is not stored.
                using (var writer = new StreamWriter("/etc/systemd/timesyncd.conf"))
                {
                    foreach (var line in lines) writer.WriteLine(line);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure, including file access, is reported to the host, and the method then
                // returns false.
                Host.Exception("Error setting time zone.", e);
            }

            return false;
        }

        /// <summary>
        /// Sets current time zone.
        /// </summary>
        [FunctionInfo(Hidden=true)]
        public bool SetCurrentTimeZone(TimeZoneInformation zone)
        {
            if (!OS.Mono)
            {
                var tzData = new TimeZoneData();
                tzData.Init();
                tzData.SetTimeZoneFromTimeZoneInfo(zone);
            }
            else
            {
                // StandardName goes straight into the timedatectl argument string. Only letters,
                // digits, '_', '+', '-' and '/' pass, as in "Etc/UTC". Null or empty skips the
                // check.
                if (!string.IsNullOrEmpty(zone.StandardName) && !System.Text.RegularExpressions.Regex.IsMatch(zone.StandardName, @"^[A-Za-z0-9_+\-/]+$"))
                {
                    return false;
                }

                OS.StartProcessSync("timedatectl", "set-timezone " + zone.StandardName);
            }

            // Clears cached culture and local time zone data, so DateTime.Now and later
            // conversions in this process use the new zone.
            System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
            Host.Server.CheckDateTime();

            return true;
        }

        [FunctionInfo(Hidden=true)]
        public bool GetNTPSetting()
        {
            if (!OS.Mono)
            {
                // The third argument is returned when the Type value is absent, so a missing value
                // counts as NTP. Any value containing "NTP" returns true.
                var value = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\W32Time\Parameters", "Type", "NTP");

                if (value.ToString().Contains("NTP")) return true;
            }
            else
            {
                // True only when the output contains the exact text "Network time on: yes".
                if (OS.StartProcess("timedatectl").Contains("Network time on: yes")) return true;
            }

            return false;
        }

        [FunctionInfo(Hidden=true)]
        public DateTime GetCurrentDateTime()
        {
            return DateTime.Now;
        }

        [FunctionInfo(Hidden=true)]
        public void SetNTP(bool enabled)
        {
            if (!OS.Mono)
            {
                var datatype = "NoSync";

                if (enabled) datatype = "NTP";

                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\W32Time\Parameters", "Type", datatype);

                // On enabling, a resync that reports a stopped service triggers the same
                // re-register and start steps as Startw32TimeService, then a second resync and a
                // date-time check.
                if (enabled)
                {
                    if (OS.StartProcess("w32tm", "/resync").Contains("The service has not been started"))
                    {
                        OS.StartProcessSync("w32tm", "/debug /disable");
                        OS.StartProcessSync("w32tm", "/unregister");
                        OS.StartProcessSync("w32tm", "/register");
                        OS.StartProcessSync("net", "start w32time");
                        OS.StartProcessSync("w32tm", "/resync");

                        Host.Server.CheckDateTime();
                    }
                }
            }
            else
            {
                var flag = 0;

                if (enabled) flag = 1;

                // Passes 1 to enable and 0 to disable. Enabling also restarts systemd-timesyncd.
                OS.StartProcessSync("timedatectl", "set-ntp " + flag);

                if (enabled)
                {
                    OS.StartProcessSync("systemctl", "restart systemd-timesyncd");
                    Host.Server.CheckDateTime();
                }
            }
        }

        [FunctionInfo(Hidden=true)]
        public void SetDateTime(DateTime dateTime)
        {
            if (!OS.Mono)
            {
                // "date" reads the date in the system's short date format, so it is written in that format.
                OS.StartProcessSync("cmd.exe", "/c date " + dateTime.ToString("d"));
                // Uses 24-hour time with seconds, fixed regardless of the culture's time pattern,
                // unlike the date above.
                OS.StartProcessSync("cmd.exe", "/c time " + dateTime.ToString("HH:mm:ss"));
            }
            else
            {
                // Quoted because the value holds a space between the date and the time.
                OS.StartProcessSync("timedatectl", "set-time \"" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") +"\"");
            }

            Host.Server.CheckDateTime();
        }

        /// <summary>
        /// Unregisters and re-registers w32time before starting it. GetTimeServer and SetTimeServer
        /// use this, while SetNTP repeats the same steps inline.
        /// </summary>
        private static void Startw32TimeService()
        {
            OS.StartProcessSync("w32tm", "/debug /disable");
            OS.StartProcessSync("w32tm", "/unregister");
            OS.StartProcessSync("w32tm", "/register");
            OS.StartProcessSync("net", "start w32time");  
        }

        /// <summary>
        /// Returns the text after the first starString, up to the first endString found after it,
        /// or to the end when endString is null. For example, ("NTP=a b", "NTP=") gives "a b". Null
        /// comes back for null text, a missing start marker, or a missing end marker, whose -1
        /// index makes Substring throw inside the try.
        /// </summary>
        public static string StringExtract(string text, string starString, string endString = null)
        {
            if (text == null) return null;

            try
            {
                if (text.IndexOf(starString, StringComparison.Ordinal) == -1) return null;

                var startIndex = text.IndexOf(starString, StringComparison.Ordinal) + starString.Length;
                int endIndex;

                if (endString == null)
                {
                    endIndex = text.Length;
                }
                else
                {
                    endIndex = text.IndexOf(endString, startIndex, StringComparison.Ordinal);
                }

                var endSubstring = endIndex - startIndex;
                return text.Substring(startIndex, endSubstring);
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
