// DorroFen time and sun: the Time node's day flags, the holiday kinds, the Sun node and a known sunrise.
using System;
using System.Collections.Generic;
using System.Linq;
using DorroFen;
using DorroFen.TimeUtilities;
using DorroFen.TimeUtilities.Holidays;
using MelviLix.ValueTypes;
using Xunit;

namespace DorroFenTests
{
    public class TimeTests
    {
        static readonly Holiday Easter = new Holiday { Name = "Easter", Type = HolidayType.Easter };

        static readonly Holiday[] Kinds =
        {
            Easter,
            new Holiday { Type = HolidayType.FixedDay, Month2 = 12, Day2 = 25 },
            new Holiday { Type = HolidayType.FixedDay, Month2 = 7, Day2 = 26, EveryXYears = true, StartYear = 2024, XYears = 4 },
            new Holiday { Type = HolidayType.DaysAfterHoliday, HolidayName = "Easter", DaysAfterHoliday = 1 },
            new Holiday { Type = HolidayType.WeekdayOnOrAfter, Month4 = 12, Day4 = 26 },
            new Holiday { Type = HolidayType.DayOfWeekOnOrAfter, Month = 11, Day = 22, DayOfWeek = DayOfWeek.Thursday },
            new Holiday { Type = HolidayType.LastFullWeekOfMonth, Month3 = 5, DayOfWeek3 = DayOfWeek.Sunday },
            new Holiday { Type = HolidayType.WeekOfMonth, Month5 = 11, WeekOfMonth = 4, DayOfWeek5 = DayOfWeek.Thursday },
        };

        static WorkingDays Only(DayOfWeek day)
        {
            var days = new WorkingDays();
            foreach (DayOfWeek d in Enum.GetValues(typeof(DayOfWeek)))
                typeof(WorkingDays).GetProperty(d.ToString()).SetValue(days, d == day);
            return days;
        }

        [Theory]
        [InlineData(0, "2024-03-31", "2025-03-31")] // Easter
        [InlineData(1, "2024-12-25", "2024-12-24")] // a fixed day
        [InlineData(2, "2028-07-26", "2025-07-26")] // a fixed day every 4 years from 2024
        [InlineData(3, "2024-04-01", "2024-04-02")] // Easter Monday, a day after Easter
        [InlineData(4, "2020-12-28", "2020-12-26")] // Saturday the 26th, moved on to Monday
        [InlineData(5, "2023-11-23", "2023-11-22")] // the first Thursday on or after the 22nd
        [InlineData(6, "2024-05-19", "2024-05-26")] // the last Sunday whose week stays in May
        [InlineData(7, "2024-11-28", "2024-11-21")] // the fourth Thursday of November
        public void HolidayKindsFallOnTheirDay(int kind, string on, string off)
        {
            var list = new List<Holiday> { Easter, Kinds[kind] }.Distinct().ToList();
            Assert.Same(Kinds[kind], HolidayCalculator.Calculate(list, DateTime.Parse(on)));
            Assert.NotSame(Kinds[kind], HolidayCalculator.Calculate(list, DateTime.Parse(off)));
        }

        [Fact]
        public void TimeNodeFlagsHolidaysVacationsAndWorkingDays()
        {
            using (var s = new StandIn())
            {
                var time = s["General\\Time"];
                var now = DateTime.Now;
                Func<object[]> flags = () =>
                {
                    time.CallFunction("Update");
                    return new[] { "IsWorkingDay", "IsHoliday", "HolidayName", "IsVacation", "VacationName" }.Select(time.GetValue).ToArray();
                };
                time.SetSetting("WorkingDays", Only(now.AddDays(1).DayOfWeek));
                Assert.Equal(new object[] { false, false, "", false, "" }, flags());
                time.SetSetting("WorkingDays", Only(now.DayOfWeek));
                Assert.Equal(new object[] { true, false, "", false, "" }, flags());
                time.SetSetting("Holidays", new List<Holiday> { new Holiday { Name = "Today", Month2 = now.Month, Day2 = now.Day } });
                Assert.Equal(new object[] { false, true, "Today", false, "" }, flags());
                time.SetSetting("Holidays", new List<Holiday>());
                time.SetSetting("Vacations", new List<Vacation> { new Vacation(now.AddDays(-1), now.AddDays(1), "Summer") });
                Assert.Equal(new object[] { false, false, "", true, "Summer" }, flags());
                time.SetSetting("Vacations", new List<Vacation> { new Vacation(now.AddDays(-3), now.AddDays(-1), "Over") });
                Assert.Equal(new object[] { true, false, "", false, "" }, flags());
            }
        }

        [Fact]
        public void AWeekOfMonthHolidayPastThisMonthFallsInNextYearsMonth()
        {
            // The first Tuesday of December 2026 is the 1st: from the 14th, next year's is the 7th.
            var holiday = new Holiday { Type = HolidayType.WeekOfMonth, Month5 = 12, WeekOfMonth = 1, DayOfWeek5 = DayOfWeek.Tuesday };
            holiday.Calculate(new DateTime(2026, 12, 14), new List<Holiday> { holiday });
            Assert.Equal(new DateTime(2027, 12, 7), holiday.Date);

            // From the day after May 2024's last full-week Sunday (the 19th), next year's is the 25th.
            holiday = new Holiday { Type = HolidayType.LastFullWeekOfMonth, Month3 = 5, DayOfWeek3 = DayOfWeek.Sunday };
            holiday.Calculate(new DateTime(2024, 5, 20), new List<Holiday> { holiday });
            Assert.Equal(new DateTime(2025, 5, 25), holiday.Date);
        }

        [Fact]
        public void AVacationThatEndedWhileTheServerWasDownLosesItsName()
        {
            var now = DateTime.Now;
            var first = new StandIn();
            var time = first["General\\Time"];
            time.SetSetting("Vacations", new List<Vacation> { new Vacation(now.AddDays(-1), now.AddDays(1), "Summer") });
            time.CallFunction("Update");
            time.SetSetting("Vacations", new List<Vacation> { new Vacation(now.AddDays(-3), now.AddDays(-1), "Summer") });
            first.Server.Stop();
            using (var again = new StandIn(first.Data))
                Assert.Equal(new object[] { false, "" }, new[] { "IsVacation", "VacationName" }.Select(again["General\\Time"].GetValue));
        }

        [Fact]
        public void SunNodeGivesTodaysTimesPhaseAndPosition()
        {
            using (var s = new StandIn())
            {
                var sun = s["General\\Sun"];
                sun.SetSetting("Latitude", 51.4769);
                sun.SetSetting("Longitude", 0.0);
                var now = DateTime.Now;

                // Dawn and day start 15 minutes either side of sunrise, dusk and night of sunset.
                var t = new[] { "DawnTime", "DayTime", "DuskTime", "NightTime", "Sunrise", "Sunset" }.Select(n => (DateTime)sun.GetValue(n)).ToArray();
                Assert.Equal(new[] { 30.0, 30.0 }, new[] { (t[1] - t[0]).TotalMinutes, (t[3] - t[2]).TotalMinutes });
                var phase = now > t[0] && now < t[1] ? 0 : now > t[1] && now < t[2] ? 1 : now > t[2] && now < t[3] ? 2 : 3;
                Assert.Equal(phase, ((NORSAVANEnum)sun.GetValue("Mode")).Mode);
                Assert.Equal(new[] { phase == 0, phase == 1, phase == 2, phase == 3, phase != 1 }, new[] { "Dawn", "Day", "Dusk", "Night", "NotDay" }.Select(n => (bool)sun.GetValue(n)));
                var share = now < t[4] || now > t[5] ? 100 : (now - t[4]).TotalMinutes / (t[5] - t[4]).TotalMinutes * 100;
                Assert.InRange((int)sun.GetValue("Position"), (int)share - 1, (int)share + 1);
            }
        }

        [Fact]
        public void SunOfLjubljanaOnMidsummerDay()
        {
            // Reference figures for Ljubljana (46.0569 N, 14.5058 E) on 2024-06-21, worked out apart from this
            // code with NOAA's solar calculator equations (Meeus): sunrise 03:11 and sunset 18:57 UTC (05:11 and
            // 20:57 CEST, as almanacs give), and the sun's geometric altitude and azimuth (from north, without
            // refraction) at 04:00 (north-east), 08:00 (south-east) and 18:30 UTC (north-west).
            var sun = new Sun { Latitude = 46.0569, Longitude = 14.5058 };
            var day = new DateTime(2024, 6, 21);
            var jd = Util.calcJD(2024, 6, 21);
            Assert.Equal(2460482.5, jd);
            var rise = Util.getDateTime(Util.calcSunRiseUTC(jd, sun), day).ToUniversalTime();
            var set = Util.getDateTime(Util.calcSunSetUTC(jd, sun), day).ToUniversalTime();
            Assert.InRange((rise - new DateTime(2024, 6, 21, 3, 11, 0)).TotalMinutes, -2, 2);
            Assert.InRange((set - new DateTime(2024, 6, 21, 18, 57, 0)).TotalMinutes, -2, 2);
            // minutes after midnight UTC, altitude, azimuth
            foreach (var p in new[] { new[] { 240, 6.39, 62.58 }, new[] { 480, 46.80, 105.52 }, new[] { 1110, 3.03, 301.26 } })
            {
                var position = SunPosition.CalculateSunPosition(new DateTime(2024, 6, 21, 0, 0, 0, DateTimeKind.Utc).AddMinutes(p[0]), 46.0569, 14.5058);
                Assert.InRange(position.Altitude, p[1] - 0.5, p[1] + 0.5);
                Assert.InRange(position.Azimuth, p[2] - 0.5, p[2] + 0.5);
            }
        }
    }
}
