/*
 * Recalculates every holiday in the list from the given day, or from now, in list order, and
 * returns the first one whose Date lands on that same day, or null.
 */
namespace DorroFen.TimeUtilities.Holidays
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class HolidayCalculator
    {
        public static Holiday Calculate(List<Holiday> holidayList, DateTime? date = null)
        {
            DateTime todayDate = DateTime.Now;
            if(date != null)
            {
                todayDate = date.Value;
            }

            // The time of day is dropped so that a holiday falling today is not counted as before
            // the start and rolled on to the next year.
            DateTime baseDate = new DateTime(todayDate.Year, todayDate.Month, todayDate.Day);
            
            foreach (var holiday in holidayList)
            {
                holiday.Calculate(baseDate, holidayList);
            }

            return holidayList.FirstOrDefault(x => x.Date.DayOfYear == todayDate.DayOfYear && x.Date.Year == todayDate.Year);
        }
    }
}
