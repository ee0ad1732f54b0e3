/*
 * Describes one time zone, parsed from a registry display string such as "(UTC+01:00) Amsterdam",
 * and keeps the native time zone data alongside it. The constructor splits the text inside the
 * parentheses into a sign and an offset, and uses the remainder as the description. CompareTo
 * orders zones for the sorted list that TimeZoneData builds.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using MelviLix.Helpers;
using System.Drawing.Design;
using System.Security.Principal;
using System.Security;

namespace DorroFen.Helpers
{
    [Serializable]
    public class TimeZone : IComparable<TimeZone>
    {
        public TimeZone()
        {

        }

        public TimeZone(TimeZoneInformation timeZoneInfo, string displayString, string timeZoneID)
        {
            TimeZoneInfo = timeZoneInfo;
            TimeZoneID = timeZoneID;
            DisplayString = displayString;
            try
            {
                // The code assumes '(' is the first character. For "(UTC+01:00) Amsterdam", ')'
                // sits at index 10, so the substring starts at 1 with length 9, giving
                // "UTC+01:00".
                string first = displayString.Substring(displayString.IndexOf('(') + 1, displayString.IndexOf(')') - 1);
                string rest = displayString.Substring(displayString.IndexOf(')') + 1);
                rest = rest.TrimStart(new Char[] { ' ' });
                if (first.Length == 3)
                {
                    // "(UTC) Coordinated Universal Time" yields first = "UTC" with length 3, so
                    // the offset is zero.
                    UTCOffset = new TimeSpan(0, 0, 0);
                    IsBeforeUTC = false;
                }
                else
                {
                    IsBeforeUTC = first.Contains("-");
                    // Substring(4) skips "UTC+" or "UTC-", leaving "01:00", which parses as one
                    // hour. The sign is kept only in IsBeforeUTC.
                    string offsetString = first.Substring(4);
                    UTCOffset = TimeSpan.Parse(offsetString);
                }
                TimeZoneDescription = rest;
            }
            catch (Exception)
            {
                // Text that cannot be parsed gives a zero offset and an empty description;
                // IsBeforeUTC keeps whatever value it had when the failure happened.
                UTCOffset = new TimeSpan(0, 0, 0);
                TimeZoneDescription = string.Empty;
            }
        }

        #region Properties
        public TimeSpan UTCOffset { get; set; }

        public string TimeZoneID { get; set; }

        public string TimeZoneDescription { get; set; }

        public bool IsBeforeUTC { get; set; }

        public TimeZoneInformation TimeZoneInfo { get; set; }

        public string DisplayString { get; set; }

        #endregion

        #region IComparable<TimeZone> Members

        /// <summary>
        /// Zones behind UTC rank above zones ahead of it. Among zones behind UTC, a larger offset
        /// ranks higher; among zones ahead, a smaller offset ranks higher. Sorted descending as
        /// TimeZoneData does, this runs from UTC-12 eastward to UTC+14.
        /// </summary>
        public int CompareTo(TimeZone other)
        {
            if (IsBeforeUTC && !other.IsBeforeUTC)
                return 1;
            if (!IsBeforeUTC && other.IsBeforeUTC)
                return -1;
            if (UTCOffset != other.UTCOffset)
            {
                if (IsBeforeUTC)
                    return UTCOffset.CompareTo(other.UTCOffset);
                else
                    return -(UTCOffset.CompareTo(other.UTCOffset));
            }
            // When offsets tie, the negated description comparison makes a descending sort list
            // those zones alphabetically.
            return -(TimeZoneDescription.CompareTo(other.TimeZoneDescription));
        }
        #endregion

        #region Overrides

        public override string ToString()
        {
            return DisplayString;
        }
        #endregion
    }
}
