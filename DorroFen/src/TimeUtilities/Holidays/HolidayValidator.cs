/*
 * Checks numeric holiday settings against an exclusive range. Each subclass supplies ValueFrom,
 * ValueTo and a fixed Message, and Validate accepts a value only when it is a boxed int strictly
 * between the two bounds. Holiday names these classes by type string in its SettingInfo Validator
 * entries.
 */
namespace DorroFen.TimeUtilities.Holidays
{
    using System;
    using MelviLix.Data;
    using MelviLix.Validators;

    public abstract class HolidayValidator : IValidationAttribute
    {
        public bool Validate(object component, object value, NodeHost configuration)
        {
            try
            {
                // An unboxing cast: a value boxed as any type other than int, or null, throws and
                // is rejected.
                int number = (int)value;

                // Both bounds are excluded, so DayValidator's 0 and 32 accept 1 through 31.
                if (number > ValueFrom && number < ValueTo)
                    return true;
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        public abstract string Message { get; set; }

        public abstract int ValueFrom { get; }

        public abstract int ValueTo { get; }
    }

    public class DayValidator : HolidayValidator
    {
        public override int ValueFrom => 0;

        public override int ValueTo => 32;

        public override string Message
        {
            get
            {
                return "Day value should be from 1 to 31.";
            }
            // The message is fixed; any assigned value is ignored.
            set
            {
            }
        }
    }

    public class MonthValidator : HolidayValidator
    {
        public override int ValueFrom => 0;

        public override int ValueTo => 13;
        public override string Message
        {
            get
            {
                return "Month value should be from 1 to 12.";
            }
            set
            {
            }
        }
    }

    public class WeekOfMonthValidator : HolidayValidator
    {
        public override int ValueFrom => 0;

        /// <summary>
        /// Bounds of 0 and 6 allow weeks 1 to 5; GetDateByMonthWeekWeekday treats week 5 as the
        /// last occurrence.
        /// </summary>
        public override int ValueTo => 6;

        public override string Message
        {
            get
            {
                return "Week of month value should be from 1 to 5.";
            }
            set
            {
            }
        }
    }

    public class DaysAfterHolidayValidator : HolidayValidator
    {
        /// <summary>
        /// Bounds of -401 and 401 allow shifts from -400 through 400 days, which matches the
        /// message.
        /// </summary>
        public override int ValueFrom => -401;

        public override int ValueTo => 401;

        public override string Message
        {
            get
            {
                return "Value should be from -400 to 400.";
            }
            set
            {
            }
        }
    }

    public class FixedDateStartYearValidator : HolidayValidator
    {
        public override int ValueFrom => 0;

        public override int ValueTo => 3001;

        public override string Message
        {
            get
            {
                return "Value should be from 1 to 3000.";
            }
            set
            {
            }
        }
    }

    public class FixedDayXYearsValidator : HolidayValidator
    {
        public override int ValueFrom => 0;

        /// <summary>
        /// Keeps XYears at 1 or more, which the year-stepping loop in HolidayFixedDayCalculate
        /// needs in order to move forward.
        /// </summary>
        public override int ValueTo => 101;

        public override string Message
        {
            get
            {
                return "Value should be from 1 to 100.";
            }
            set
            {
            }
        }
    }
}
