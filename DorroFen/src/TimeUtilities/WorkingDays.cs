/*
 * Holds seven flags, one per day of the week, each true when that day counts as a working day.
 */
using System;
using MelviLix.Attributes;
using System.Drawing.Design;
using System.Xml.Serialization;
using MelviLix.Helpers;

namespace DorroFen.TimeUtilities
{
    [Serializable]
    public class WorkingDays
    {
        /// <summary>
        /// By default Monday to Friday are working days and the weekend is off.
        /// </summary>
        public WorkingDays()
        {
            Monday = true;
            Tuesday = true;
            Wednesday = true;
            Thursday = true;
            Friday = true;
            Saturday = false;
            Sunday = false;
        }
        /// <summary>
        /// Each flag is set on its own, so any mix of days is accepted, including none or all
        /// seven.
        /// </summary>
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
    }
}
