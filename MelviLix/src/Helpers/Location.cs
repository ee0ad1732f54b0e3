/*
 * Holds a geographic position as whole degrees and minutes with a hemisphere for each axis, plus
 * an elevation, and controls its own binary serialization. GetObjectData writes each property
 * under an "m"-prefixed key, and the deserialization constructor reads the same keys back, so the
 * two must change together. ConvertNodeSettings copies the values onto a node's settings.
 */
using System;
using System.Runtime.Serialization;
using MelviLix.Data;

namespace MelviLix.Helpers
{
    [Serializable]
    public class Location : ISerializable
    {
        public int LatitudeDegrees { get; set; }

        public int LatitudeMinutes { get; set; }

        public LatitudeTypeEnum LatitudeType { get; set; }

        public int LongitudeDegrees { get; set; }

        public int LongitudeMinutes { get; set; }

        public LongitudeTypeEnum LongitudeType { get; set; }

        public int Elevation { get; set; }

        public override string ToString()
        {
            // Elevation is left out. With the defaults this gives 46° 2' North, 14° 28' East.
            return LatitudeDegrees + "° " + LatitudeMinutes + "' " + LatitudeType + ", " +
                   LongitudeDegrees + "° " + LongitudeMinutes + "' " + LongitudeType;
        }

        /// <summary>
        /// Default position and elevation for a new instance.
        /// </summary>
        public Location()
        {
            LatitudeDegrees = 46;
            LatitudeMinutes = 2;
            LongitudeDegrees = 14;
            LongitudeMinutes = 28;

            LatitudeType = LatitudeTypeEnum.North;
            LongitudeType = LongitudeTypeEnum.East;
            Elevation = 295;
        }

        public Location(SerializationInfo info, StreamingContext ctxt)
        {
            //get the values from info and assign them to the appropriate properties
            try
            {
                LatitudeDegrees = (int)info.GetValue("mLatitudeDegrees", typeof(int));
                LatitudeMinutes = (int)info.GetValue("mLatitudeMinutes", typeof(int));
                LongitudeDegrees = (int)info.GetValue("mLongitudeDegrees", typeof(int));
                LongitudeMinutes = (int)info.GetValue("mLongitudeMinutes", typeof(int));

                LatitudeType = (LatitudeTypeEnum)info.GetValue("mLatitudeType", typeof(LatitudeTypeEnum));
                LongitudeType = (LongitudeTypeEnum)info.GetValue("mLongitudeType", typeof(LongitudeTypeEnum));
                Elevation = (int)info.GetValue("mElevation", typeof(int));
            }
            catch (Exception)
            {
            }
        }

        //Publicly available GetObjectData.
        public void GetObjectData(SerializationInfo info,
            StreamingContext ctxt)
        {
            info.AddValue("mLatitudeDegrees", LatitudeDegrees);
            info.AddValue("mLatitudeMinutes", LatitudeMinutes);
            info.AddValue("mLongitudeDegrees", LongitudeDegrees);
            info.AddValue("mLongitudeMinutes", LongitudeMinutes);
            info.AddValue("mLatitudeType", LatitudeType);
            info.AddValue("mLongitudeType", LongitudeType);
            info.AddValue("mElevation", Elevation);
        }

        /// <summary>
        /// Settings use the property names without the "m" prefix, so these keys differ from the
        /// serialized ones.
        /// </summary>
        public static void ConvertNodeSettings(NodeHost smsEmail, Location loc)
        {
            smsEmail.SetSetting("LatitudeDegrees", loc.LatitudeDegrees);
            smsEmail.SetSetting("LatitudeMinutes", loc.LatitudeMinutes);
            smsEmail.SetSetting("LatitudeType", loc.LatitudeType);
            smsEmail.SetSetting("LongitudeDegrees", loc.LongitudeDegrees);
            smsEmail.SetSetting("LongitudeMinutes", loc.LongitudeMinutes);
            smsEmail.SetSetting("LongitudeType", loc.LongitudeType);
            smsEmail.SetSetting("Elevation", loc.Elevation);
        }
    }
}
