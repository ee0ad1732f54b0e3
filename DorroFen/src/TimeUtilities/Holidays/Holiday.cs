/*
 * Describes one configurable holiday rule and computes its next occurrence on or after a starting
 * date. Calculate picks one of seven calculators by Type. Each calculator reads its own group of
 * numbered setting properties (Month, Month2 through Month5, and so on) and writes its result into
 * Date. The SettingInfo attributes tie each group to a HolidayType value and to the validators in
 * HolidayValidator. The calculators share GetDateByWeekdayOnOrAfter, GetDateByMonthWeekWeekday and
 * GetFirstDayOfMonth. A DaysAfterHoliday rule reads another holiday from the same list, so its
 * result also depends on that holiday's rule.
 */
namespace DorroFen.TimeUtilities.Holidays
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Collections.Generic;
    using MelviLix.Attributes;

    [Serializable]
    public class Holiday
    {
        [SettingInfo(DisplayName = "Name", Category = "\tGeneral")]
        public string Name { get; set; }

        [SettingInfo(DisplayName = "Holiday Type", Category = "\tGeneral")]
        public HolidayType Type { get; set; }

        /// <summary>
        /// Display text for Date, in the current culture's short date pattern.
        /// </summary>
        [ReadOnly(true)]
        public string DateString => Date.ToShortDateString();

        [ReadOnly(true)]
        public DateTime Date { get; set; }

        [ReadOnly(true)]
        public string Description => Type.ToString();

        /// <summary>
        /// Every setting group starts at month 1, day 1, week 1 or Sunday, so any Type chosen later
        /// has valid inputs; Date keeps its default until Calculate runs.
        /// </summary>
        public Holiday()
        {
            Name = "Holiday Name";
            Month = 1;
            Day = 1;
            DayOfWeek = DayOfWeek.Sunday;
            HolidayName = string.Empty;
            DaysAfterHoliday = 1;
            Month2 = 1;
            Day2 = 1;
            EveryXYears = false;
            XYears = 1;
            StartYear = 1;
            Month3 = 1;
            DayOfWeek3 = DayOfWeek.Sunday;
            Month4 = 1;
            Day4 = 1;
            Month5 = 1;
            WeekOfMonth = 1;
            DayOfWeek5 = DayOfWeek.Sunday;
        }

        #region Month Day Calculator

        /// <summary>
        /// Month, Day and DayOfWeek are the DayOfWeekOnOrAfter inputs; the numbered groups below
        /// serve the other types, as each one's FilterPropertyValue shows.
        /// </summary>
        [SettingInfo(DisplayName = "Month", Validator = "DorroFen.TimeUtilities.Holidays.MonthValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.DayOfWeekOnOrAfter, Category = "Settings")]
        public int Month { get; set; }

        [SettingInfo(DisplayName = "Day", Validator = "DorroFen.TimeUtilities.Holidays.DayValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.DayOfWeekOnOrAfter, Category = "Settings")]
        public int Day { get; set; }

        [SettingInfo(DisplayName = "Day of Week", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.DayOfWeekOnOrAfter, Category = "Settings")]
        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// Example: Month 11, Day 22 and Thursday from 2024-01-10 give 2024-11-28, the first
        /// Thursday on or after November 22.
        /// </summary>
        public void HolidayDayOfWeekOnOrAfterCalculate(DateTime startingDate)
        {
            int dow = (int)DayOfWeek;

            // DayOfWeek is an enum, so a cast integer outside 0 to 6 can still reach here.
            if (dow > 6 || dow < 0)
                throw (new Exception("DOW is greater than 6"));

            int m = Month;
            int d = Day;

            Date = GetDateByWeekdayOnOrAfter(dow, m, d, startingDate);
        }

        #endregion

        #region Days After Holiday Calculator

        [SettingInfo(DisplayName = "Holiday Name", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.DaysAfterHoliday, Category = "Settings")]
        public string HolidayName { get; set; }

        [SettingInfo(DisplayName = "Days after Holiday", Validator = "DorroFen.TimeUtilities.Holidays.DaysAfterHolidayValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.DaysAfterHoliday, Category = "Settings")]
        public int DaysAfterHoliday { get; set; }

        /// <summary>
        /// Sets Date to the Date of the first holiday whose Name equals HolidayName, shifted by
        /// DaysAfterHoliday, which may be negative. If no name matches, Date keeps its previous
        /// value. The referenced holiday is worked out from startingDate less DaysAfterHoliday, so
        /// one already past (Easter on Easter Monday) is not rolled on to next year; its own Date
        /// is left as it was.
        /// </summary>
        public void HolidayDaysAfterHolidayCalculate(DateTime startingDate, List<Holiday> holidays)
        {
            var holiday = holidays.FirstOrDefault(x => x.Name == HolidayName);

            if (holiday != null)
            {
                var date = holiday.Date;
                // A referenced DaysAfterHoliday rule is not recalculated; its current Date is
                // used, so under HolidayCalculator that value comes from earlier in the same pass
                // or from a previous run.
                if (holiday.Type != HolidayType.DaysAfterHoliday)
                    holiday.Calculate(startingDate.AddDays(-DaysAfterHoliday), holidays);
                Date = holiday.Date.AddDays(DaysAfterHoliday);
                holiday.Date = date;
            }
        }

        #endregion

        #region Easter Calculator

        /// <summary>
        /// Easter falls no later than April, so from May on the search starts in the next year.
        /// Example: from 2024-04-15, the 2024 date of March 31 is already past, so Easter recurses
        /// to April 20, 2025.
        /// </summary>
        public void HolidayEasterCalculate(DateTime startingDate)
        {
            DateTime firstDayOfMonth = GetFirstDayOfMonth(startingDate);

            var year = firstDayOfMonth.Year;
            if (firstDayOfMonth.Month > 4)
            {
                ++year;
            }

            Date = Easter(year, startingDate);
        }

        /// <summary>
        /// Anonymous Gregorian computus in integer arithmetic. Worked for 2024: a=10, b=20, c=24,
        /// h=4, l=5 and m=0, so month=123/31=3 and day=123%31+1=31, which is March 31.
        /// </summary>
        private DateTime Easter(int y, DateTime startingDate)
        {
            int a = y % 19;

            int b = y / 100;
            int c = y % 100;

            int d = b / 4;
            int e = b % 4;

            int f = (b + 8) / 25;
            int g = (b - f + 1) / 3;

            int h = ((19 * a) + b - d - g + 15) % 30;

            int i = c / 4;
            int k = c % 4;

            int l = ((32 + 2 * e) + (2 * i) - h - k) % 7;
            int m = (a + (11 * h) + (22 * l)) / 451;

            int month = (h + l - (7 * m) + 114) / 31;
            int day = ((h + l - (7 * m) + 114) % 31) + 1;

            var date = new DateTime(y, month, day);

            // A date before startingDate moves to the next year's Easter; this is what settles the
            // April case above.
            if (date < startingDate)
            {
                return Easter(y + 1, startingDate);
            }
            else
            {
                return new DateTime(y, month, day);
            }
        }

        #endregion

        #region Fixed Day Calculator

        [SettingInfo(DisplayName = "Month", Validator = "DorroFen.TimeUtilities.Holidays.MonthValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.FixedDay, Category = "Settings")]
        public int Month2 { get; set; }

        [SettingInfo(DisplayName = "Day", Validator = "DorroFen.TimeUtilities.Holidays.DayValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.FixedDay, Category = "Settings")]
        public int Day2 { get; set; }
        [SettingInfo(DisplayName = "Every X Years", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.FixedDay, Category = "Settings")]
        public bool EveryXYears { get; set; }

        [SettingInfo(DisplayName = "X Years", Validator = "DorroFen.TimeUtilities.Holidays.FixedDayXYearsValidator, DorroFen", Category = "Settings", FilterPropertyName = "EveryXYearsFilter", FilterPropertyValue = true)]
        public int XYears { get; set; }

        [SettingInfo(DisplayName = "Start Year", Validator = "DorroFen.TimeUtilities.Holidays.FixedDateStartYearValidator, DorroFen", Category = "Settings", FilterPropertyName = "EveryXYearsFilter", FilterPropertyValue = true)]
        public int StartYear { get; set; }

        /// <summary>
        /// Hidden flag that XYears and StartYear filter on, because one filter property has to
        /// cover both the FixedDay type and EveryXYears.
        /// </summary>
        [SettingInfo(Hidden = true)]
        public bool EveryXYearsFilter => Type == HolidayType.FixedDay && EveryXYears == true; 

        /// <summary>
        /// The year, month and day go through a string and TryParse; a pair that is not valid in
        /// the starting year, such as 2-29 in 2025 or 2-30, fails to parse and leaves Date as it
        /// was.
        /// </summary>
        public void HolidayFixedDayCalculate(DateTime startingDate)
        {
            int m = Month2;
            int d = Day2;

            if (!DateTime.TryParse(string.Format("{0}-{1}-{2}", startingDate.Year, m, d), out DateTime returnTime))
                return;

            if (returnTime < startingDate)
                returnTime = returnTime.AddYears(1);

            // Steps through StartYear, StartYear+XYears and so on until one year is not before
            // returnTime. Example: StartYear 2020, XYears 4 and returnTime 2025-07-04 try 2020 and
            // 2024, then give 2028-07-04. FixedDayXYearsValidator keeps the step at 1 or more.
            if (EveryXYears)
            {
                int y = StartYear;
                while (returnTime > new DateTime(y, returnTime.Month, returnTime.Day))
                    y += XYears;

                Date = new DateTime(y, returnTime.Month, returnTime.Day);
            }
            else
                Date = returnTime;
        }

        #endregion
        
        #region Last Full Weel Of Month Calculator

        [SettingInfo(DisplayName = "Month", Validator = "DorroFen.TimeUtilities.Holidays.MonthValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.LastFullWeekOfMonth, Category = "Settings")]
        public int Month3 { get; set; }

        [SettingInfo(DisplayName = "Day of Week", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.LastFullWeekOfMonth, Category = "Settings")]
        public DayOfWeek DayOfWeek3 { get; set; }

        /// <summary>
        /// Takes the last given weekday of the month and keeps it only if the Sunday-to-Saturday
        /// week around it ends inside the month; otherwise it steps back one week. Example: May
        /// 2024 and Monday: the last Monday is May 27, but its Saturday is June 1, so May 20 (the
        /// week of May 19 to 25) is chosen.
        /// </summary>
        public void HolidayLastFullWeekOfMonthCalculate(DateTime startingDate)
        {
            int m = Month3;
            int dow = (int)DayOfWeek3;

            DateTime dt = GetDateByMonthWeekWeekday(m, 5, dow, startingDate);
            if (dt.AddDays(6 - dow).Month == m)
            {
                Date = dt;
            }
            else
            {
                Date = dt.AddDays(-7);
                // A week back can fall before the start; next year's month then holds the date.
                if (Date < startingDate)
                    HolidayLastFullWeekOfMonthCalculate(GetFirstDayOfMonth(startingDate).AddYears(1));
            }
        }

        #endregion

        #region Weekday On Or After Calculator

        [SettingInfo(DisplayName = "Month", Validator = "DorroFen.TimeUtilities.Holidays.MonthValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.WeekdayOnOrAfter, Category = "Settings")]
        public int Month4 { get; set; }

        [SettingInfo(DisplayName = "Day", Validator = "DorroFen.TimeUtilities.Holidays.DayValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.WeekdayOnOrAfter, Category = "Settings")]
        public int Day4 { get; set; }

        /// <summary>
        /// Moves a fixed month and day off Saturday or Sunday to the next Monday. Example: December
        /// 25, 2022 is a Sunday, so from 2022-12-01 Date becomes December 26.
        /// </summary>
        public void HolidayWeekdayOnOrAfterCalculate(DateTime startingDate)
        {
            int m = Month4;
            int d = Day4;

            // Throws ArgumentOutOfRangeException if Day4 does not exist in that month and year,
            // such as February 29 in a year that is not a leap year.
            DateTime dt = new DateTime(startingDate.Year, m, d);

            while (dt.DayOfWeek.Equals(DayOfWeek.Saturday) || dt.DayOfWeek.Equals(DayOfWeek.Sunday))
                dt = dt.AddDays(1);

            // Compared after the move, so the Monday after a weekend date is still this year's.
            if (dt < startingDate)
                dt = new DateTime(startingDate.Year + 1, m, d);

            // Next year's date was rebuilt from Month4 and Day4, so it needs the same weekend
            // shift again.
            while (dt.DayOfWeek.Equals(DayOfWeek.Saturday) || dt.DayOfWeek.Equals(DayOfWeek.Sunday))
                dt = dt.AddDays(1);

            Date = dt;
        }

        #endregion

        #region Week Of Month Calculator

        [SettingInfo(DisplayName = "Month", Validator = "DorroFen.TimeUtilities.Holidays.MonthValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.WeekOfMonth, Category = "Settings")]
        public int Month5 { get; set; }

        [SettingInfo(DisplayName = "Week of Month", Validator = "DorroFen.TimeUtilities.Holidays.WeekOfMonthValidator, DorroFen", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.WeekOfMonth, Category = "Settings")]
        public int WeekOfMonth { get; set; }

        [SettingInfo(DisplayName = "Day of Week", FilterPropertyName = "Type", FilterPropertyValue = HolidayType.WeekOfMonth, Category = "Settings")]
        public DayOfWeek DayOfWeek5 { get; set; }

        public void HolidayWeekOfMonthCalculate(DateTime startingDate)
        {
            int m = Month5;
            int w = WeekOfMonth;
            int dow = (int)DayOfWeek5;

            Date = GetDateByMonthWeekWeekday(m, w, dow, startingDate);
        }

        #endregion

        #region Calculate

        /// <summary>
        /// Type values not listed here leave Date unchanged; only DaysAfterHoliday uses the
        /// holidays list.
        /// </summary>
        public void Calculate(DateTime startingDate, List<Holiday> holidays)
        {
            switch (Type)
            {
                case HolidayType.DayOfWeekOnOrAfter:
                    HolidayDayOfWeekOnOrAfterCalculate(startingDate);

                    break;

                case HolidayType.DaysAfterHoliday:
                    HolidayDaysAfterHolidayCalculate(startingDate, holidays);

                    break;
                
                case HolidayType.Easter:
                    HolidayEasterCalculate(startingDate);

                    break;

                case HolidayType.FixedDay:
                    HolidayFixedDayCalculate(startingDate);

                    break;

                case HolidayType.LastFullWeekOfMonth:
                    HolidayLastFullWeekOfMonthCalculate(startingDate);

                    break;
                
                case HolidayType.WeekdayOnOrAfter:
                    HolidayWeekdayOnOrAfterCalculate(startingDate);

                    break;

                case HolidayType.WeekOfMonth:
                    HolidayWeekOfMonthCalculate(startingDate);

                    break;
            }
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Moves from the first of startDate's month forward to month m, up to eleven months ahead,
        /// then adds d-1 days and walks on to the weekday. A result before startDate retries one
        /// month later, which lands on month m of the following year.
        /// </summary>
        public DateTime GetDateByWeekdayOnOrAfter(int weekday, int m, int d, DateTime startDate)
        {
            DateTime dt = GetFirstDayOfMonth(startDate);

            while (dt.Month != m)
                dt = dt.AddMonths(1);

            dt = dt.AddDays(d - 1);

            while (weekday != (int)dt.DayOfWeek)
                dt = dt.AddDays(1);

            if (dt < startDate)
                return GetDateByWeekdayOnOrAfter(weekday, m, d, startDate.AddMonths(1));
            else
                return dt;
        }

        /// <summary>
        /// Finds the first given weekday of the month, then adds week-1 weeks; a day past the end
        /// of the month drops back one week, so week 5 means the last such weekday. Example: May
        /// 2024, Monday, week 5: the first Monday is May 6, and 6+28=34 is over 31, so the result
        /// is May 27.
        /// </summary>
        public DateTime GetDateByMonthWeekWeekday(int month, int week, int weekday, DateTime startDate)
        {
            DateTime dt = GetFirstDayOfMonth(startDate);

            while (dt.Month != month)
                dt = dt.AddMonths(1);

            while ((int)dt.DayOfWeek != weekday)
                dt = dt.AddDays(1);

            DateTime returnTime;
            if (week == 1)
            {
                returnTime = dt;
            }
            else
            {
                var daysToAdd = (week * 7) - 7;
                var day = dt.Day + daysToAdd;
                var days = DateTime.DaysInMonth(dt.Year, dt.Month);
                if (day > days)
                {
                    day -= 7;
                }

                returnTime = new DateTime(dt.Year, dt.Month, day);
            }

            // A result before startDate repeats the search from the first of that month one year
            // later, where the date cannot fall before the start again.
            if (returnTime >= startDate)
                return returnTime;
            else
                return GetDateByMonthWeekWeekday(month, week, weekday, GetFirstDayOfMonth(startDate).AddYears(1));
        }

        public DateTime GetFirstDayOfMonth(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1);
        }

        #endregion
    }
}
