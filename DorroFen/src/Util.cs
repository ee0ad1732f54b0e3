using System;

namespace DorroFen
{
    /// <summary>
    /// NOAA solar calculations used by the Sun node. Times are minutes after UTC midnight of the
    /// Julian day; latitude is positive north and longitude positive east.
    /// </summary>
    public static class Util
    {
        #region Julian day

        /// <summary>
        /// Julian day at 0h UT of the Gregorian date. Example: 2000-01-01 gives 2451544.5.
        /// </summary>
        public static double calcJD(int year, int month, int day)
        {
            if (month <= 2)
            {
                year -= 1;
                month += 12;
            }
            double a = Math.Floor(year / 100.0);
            double b = 2 - a + Math.Floor(a / 4);
            return Math.Floor(365.25 * (year + 4716)) + Math.Floor(30.6001 * (month + 1)) + day + b - 1524.5;
        }

        /// <summary>
        /// Local time of the given minutes after UTC midnight of date's day, to the second.
        /// </summary>
        public static DateTime getDateTime(double minutes, DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Math.Round(minutes * 60)).ToLocalTime();
        }

        #endregion

        #region Sunrise and sunset

        public static double calcSunRiseUTC(double jd, Sun sun)
        {
            return calcSunRiseSetUTC(jd, sun, -1);
        }

        public static double calcSunSetUTC(double jd, Sun sun)
        {
            return calcSunRiseSetUTC(jd, sun, 1);
        }

        /// <summary>
        /// Solar noon shifted by the hour angle of the sun 0.833 degrees below the horizon
        /// (refraction and the sun's radius), sign -1 for sunrise and 1 for sunset. The second pass
        /// recomputes the sun at the first estimate. Polar day or night clamps the hour angle, so
        /// both times then fall 12 hours or 0 hours from noon.
        /// </summary>
        static double calcSunRiseSetUTC(double jd, Sun sun, int sign)
        {
            double time = 720;
            for (int pass = 0; pass < 2; pass++)
            {
                double t = (jd + time / 1440.0 - 2451545.0) / 36525.0;
                double eqTime;
                double decl = calcSunDeclination(t, out eqTime);
                double lat = Rad(sun.Latitude);
                double cosHA = Math.Cos(Rad(90.833)) / (Math.Cos(lat) * Math.Cos(decl)) - Math.Tan(lat) * Math.Tan(decl);
                double hourAngle = Deg(Math.Acos(Math.Max(-1, Math.Min(1, cosHA))));
                time = 720 - 4 * sun.Longitude - eqTime + sign * 4 * hourAngle;
            }
            return time;
        }

        /// <summary>
        /// Declination of the sun in radians and the equation of time in minutes at t Julian
        /// centuries from J2000.0.
        /// </summary>
        static double calcSunDeclination(double t, out double eqTime)
        {
            double l0 = Rad((280.46646 + t * (36000.76983 + t * 0.0003032)) % 360);
            double m = Rad(357.52911 + t * (35999.05029 - 0.0001537 * t));
            double e = 0.016708634 - t * (0.000042037 + 0.0000001267 * t);
            double c = Math.Sin(m) * (1.914602 - t * (0.004817 + 0.000014 * t)) + Math.Sin(2 * m) * (0.019993 - 0.000101 * t) + Math.Sin(3 * m) * 0.000289;
            double omega = Rad(125.04 - 1934.136 * t);
            double lambda = Rad(Deg(l0) + c - 0.00569 - 0.00478 * Math.Sin(omega));
            double eps0 = 23 + (26 + (21.448 - t * (46.815 + t * (0.00059 - t * 0.001813))) / 60) / 60;
            double eps = Rad(eps0 + 0.00256 * Math.Cos(omega));
            double y = Math.Pow(Math.Tan(eps / 2), 2);
            eqTime = 4 * Deg(y * Math.Sin(2 * l0) - 2 * e * Math.Sin(m) + 4 * e * y * Math.Sin(m) * Math.Cos(2 * l0) - 0.5 * y * y * Math.Sin(4 * l0) - 1.25 * e * e * Math.Sin(2 * m));
            return Math.Asin(Math.Sin(eps) * Math.Sin(lambda));
        }

        static double Rad(double deg)
        {
            return deg * Math.PI / 180;
        }

        static double Deg(double rad)
        {
            return rad * 180 / Math.PI;
        }

        #endregion
    }
}
