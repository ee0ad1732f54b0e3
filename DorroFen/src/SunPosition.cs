/*
 * Computes the sun's altitude and azimuth in degrees for a moment in time and an observer's
 * latitude and longitude, both given in degrees. CalculateSunPosition runs the steps in a chain: a
 * day count from J2000.0, then sidereal time shifted by longitude, then the sun's ecliptic
 * longitude, right ascension and declination, then the hour angle, and finally the transform to
 * horizon coordinates. CorrectAngle keeps the intermediate angles within 0 to 2π. The two results
 * are returned in a new SunPositionData.
 */
using System;

namespace DorroFen
{
    public static class SunPosition
    {
        /// <summary>Converts the value into radians.</summary>
        const double Deg2Rad = Math.PI / 180;

        /// <summary>Converts the radians into a value.</summary>
        const double Rad2Deg = 180 / Math.PI;

        /// <summary>Calculates the angle and the altitude of the sun.</summary>
        public static SunPositionData CalculateSunPosition(DateTime dateTime, double latitude, double longitude)
        {
            // Convert to UTC  
            dateTime = dateTime.ToUniversalTime();



            // Number of days from J2000.0.  
            double julianDate = 367 * dateTime.Year -
                          (int)((7.0 / 4.0) * (dateTime.Year + (int)((dateTime.Month + 9) / 12.0))) +
                          (int)((275.0 * dateTime.Month) / 9.0) +
                          dateTime.Day - 730531.5;


            // The day count above uses only the calendar date, so this is the number of centuries
            // up to 0h UT of that day.
            double julianCenturies = julianDate / 36525.0;

            double siderealTimeHours = 6.6974 + 2400.0513 * julianCenturies;

            // Elapsed UT hours are scaled slightly above 1 because sidereal time runs faster than
            // solar time. The sum is in hours and may exceed 24.
            double siderealTimeUT = siderealTimeHours + 1.0027379092558308 * (double)dateTime.TimeOfDay.TotalHours;

            // Hours times 15 gives degrees, and the longitude is added in degrees, so east
            // longitudes count as positive. The sum is reduced later, when the hour angle is
            // formed.
            double siderealTimeAdjustedAngle = siderealTimeUT * 15 + longitude;

            // This is recomputed with the fraction of the day included, so the solar terms below
            // use the exact instant. For example, 18:00 UT adds 0.75 day.
            julianCenturies = (julianDate + (double)dateTime.TimeOfDay.TotalHours / 24.0) / 36525.0;

            double eclipticLongitude = CorrectAngle(Deg2Rad * (280.466 + 36000.77 * julianCenturies));

            double meanAnomaly = CorrectAngle(Deg2Rad * (357.529 + 35999.05 * julianCenturies));

            double equationOfCenter = Deg2Rad * ((1.915 - 0.005 * julianCenturies) * Math.Sin(meanAnomaly) + 0.02 * Math.Sin(2 * meanAnomaly));

            double apparentEclipticLongitude = CorrectAngle(eclipticLongitude + equationOfCenter);

            double inclination = (23.439 - 0.013 * julianCenturies) * Deg2Rad;

            // Atan2 keeps the quadrant of the ecliptic longitude and gives a right ascension
            // between -π and π.
            double rightAscension = Math.Atan2(Math.Cos(inclination) * Math.Sin(apparentEclipticLongitude), Math.Cos(apparentEclipticLongitude));
            double declination = Math.Asin(Math.Sin(rightAscension) * Math.Sin(inclination));

            // CorrectAngle returns 0 to 2π and right ascension lies between -π and π, so the
            // difference spans -π up to 3π. Subtracting 2π when it is above π brings it into -π to
            // π, with 0 on the meridian.
            double hourAngle = CorrectAngle(siderealTimeAdjustedAngle * Deg2Rad) - rightAscension;
            if (hourAngle > Math.PI)
            {
                hourAngle -= 2 * Math.PI;
            }

            double altitude = Math.Asin(Math.Sin(latitude * Deg2Rad) * Math.Sin(declination) + Math.Cos(latitude * Deg2Rad)  * Math.Cos(declination) * Math.Cos(hourAngle));
            
            // Transformation from Equatorial Coordinate System to Horizon System (Azimuth, altitude)/
            double y = -Math.Sin(hourAngle);
            // This gives azimuth measured clockwise from north. For example, at latitude 45° with
            // declination 0 and hour angle 0, y is 0 and x is negative, which gives 180° (south).
            double x = Math.Tan(declination) * Math.Cos(latitude * Deg2Rad) - Math.Sin(latitude * Deg2Rad) * Math.Cos(hourAngle);

            double azimuth = Math.Atan(y / x);

            // Atan returns -π/2 to π/2. Adding π for negative x, or 2π for negative y, maps the
            // result into 0 to under 2π. For example, hour angle 90° at latitude 45° and
            // declination 0 gives x = 0 and y = -1, so atan gives -π/2, plus 2π is 270° (west).
            if (x < 0.0)
            {
                azimuth = azimuth + Math.PI;
            }
            else if (y < 0.0)
            {
                azimuth = azimuth + 2 * Math.PI;
            }

            return new SunPositionData { Altitude = altitude * Rad2Deg, Azimuth = azimuth * Rad2Deg };
        }

        /// <summary>
        /// Normalizes the angle within limits.
        /// </summary>
        private static double CorrectAngle(double angleInRadians)
        {
            // Negative angles fold up from 2π: -π/2 becomes 3π/2. Angles above 2π take the
            // remainder: 7π becomes π. Inputs from 0 to 2π, 2π included, come back unchanged.
            if (angleInRadians < 0)
            {
                return 2 * Math.PI - (Math.Abs(angleInRadians) % (2 * Math.PI));
            }
            
            if (angleInRadians > 2 * Math.PI)
            {
                return angleInRadians % (2 * Math.PI);
            }

            return angleInRadians;
        }
    }

    /// <summary>
    /// Holds the result in degrees: Azimuth from 0 to under 360, clockwise from north, and Altitude
    /// from -90 to 90.
    /// </summary>
    public class SunPositionData
    {
        public double Azimuth { get; set; }
        public double Altitude { get; set; }
    }

}
