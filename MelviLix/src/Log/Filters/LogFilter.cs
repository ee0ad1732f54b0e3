/*
 * Holds the time range, search text and page position for a log query and turns them into an SQL
 * WHERE fragment. The constructors normalize input: an end date is widened to cover its whole day,
 * and semicolon-separated text is split into separate terms. GetSearchSQL adds a time condition
 * only for a bound that differs from DateTime.MinValue or MaxValue. It refers to @start and @end,
 * so the caller must bind those names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelviLix.Log.Filters
{
    [Serializable]
    public class LogFilter
    {
        public LogFilter()
        {
            EndTime = DateTime.MaxValue;
            StartTime = DateTime.MinValue;
            Limit = 50;
        }

        public LogFilter(bool useEndTime, DateTime endTime, string filterText, int currentPage)
        {
            CurrentPage = currentPage;
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MaxValue;
            Limit = 50;

            if (useEndTime)
            {
                DateTime date = endTime;
                // Truncates to midnight and adds one day, so the exclusive Time < @end condition
                // still includes the whole selected day: 14:30 on any day becomes 00:00 of the
                // following day.
                EndTime = (new DateTime(date.Year, date.Month, date.Day, 0, 0, 0)).AddDays(1);
            }

            var searchStrings = new List<string>();
            if (!string.IsNullOrEmpty(filterText))
            {
                // The text a; b;;c splits into a, " b", "" and c. Leading spaces are then trimmed
                // and empty entries removed, giving a, b and c; trailing spaces stay. Text without
                // a semicolon is kept whole and untrimmed.
                if (filterText.Contains(";"))
                {
                    var filter = filterText.Split(';');
                    for (int i = 0; i < filter.Length; i++)
                        filter[i] = filter[i].TrimStart(' ');
                    searchStrings = filter.ToList();
                    searchStrings.RemoveAll((x) => { return string.IsNullOrEmpty(x); });
                }
                else
                {
                    searchStrings.Add(filterText);
                }
            }

            SearchStrings = searchStrings;
        }

        public DateTime EndTime { get; set; }
        public DateTime StartTime { get; set; }
        public int CurrentPage { get; set; }

        public int Limit { get; set; }
        /// <summary>
        /// Pages count from 1: page 1 gives offset 0, and page 3 with the default limit of 50 gives
        /// offset 100.
        /// </summary>
        public int Offset { get { return (Limit) * (CurrentPage - 1); } }

        public List<string> SearchStrings { get; set; }

        public string GetSearchSQL(string column)
        {
            bool hasEnd = EndTime != DateTime.MaxValue;
            bool hasStart = StartTime != DateTime.MinValue;
            bool hasSearch = SearchStrings != null && SearchStrings.Count > 0;
            if (!hasEnd && !hasStart && !hasSearch)
            {
                return "";
            }

            string statement = " WHERE ";
            bool added = false;

            if (hasEnd && hasStart)
            {
                added = true;
                statement += "(Time < @end AND Time > @start) ";
            }
            else if (hasEnd)
            {
                added = true;
                statement += "(Time < @end) ";
            }
            else if (hasStart)
            {
                added = true;
                statement += "(Time > @start) ";
            }

            if (hasSearch)
            {
                if (added)
                    statement += "AND (";
                else
                    statement += "(";

                for (int i = 0; i < SearchStrings.Count; i++)
                {
                    // Single quotes are doubled so each term stays inside the SQL string literal.
                    // The terms are OR-ed together and the group is AND-ed with any time
                    // condition, e.g. (Time > @start) AND (User LIKE '%x%' OR User LIKE '%y%' ).
                    string search = (SearchStrings[i] ?? "").Replace("'", "''");
                    statement += column + " LIKE '%" + search + "%' ";
                    if (i < SearchStrings.Count - 1)
                        statement += "OR ";
                }
                statement += ") ";
            }

            return statement;
        }
    }
}
