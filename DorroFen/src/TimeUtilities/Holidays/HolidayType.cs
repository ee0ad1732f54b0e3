/*
 * Names the rule kinds a holiday's date can follow; members take implicit integer values from 0 in
 * declaration order.
 */
using MelviLix.Attributes;
using MelviLix.Plugin;

namespace DorroFen.TimeUtilities.Holidays
{
    public enum HolidayType
    {
        FixedDay,
        DaysAfterHoliday,
        Easter,
        WeekdayOnOrAfter,
        DayOfWeekOnOrAfter,
        LastFullWeekOfMonth,
        WeekOfMonth,
    };
}
