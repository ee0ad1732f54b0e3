/*
 * Computes sunrise, sunset, sun azimuth and altitude, and a four-phase day mode (dawn, day, dusk,
 * night) from the node's latitude, longitude and minute offsets. Each changed result is pushed to
 * the host through Host.PropertyChanged. Init restores Mode, moves the two older sunrise/sunset
 * offsets into the four phase offsets once, and builds a one-shot 60-second timer. Start runs
 * Calculate at once and arms that timer, and each tick recalculates and re-arms it, so Init must
 * run before Start. Stop unhooks and disposes the timer. ConvertSettings turns
 * degree/minute/hemisphere settings into signed decimal Latitude and Longitude entries.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Helpers;
using MelviLix.Obsolete;
using MelviLix.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DorroFen
{
    [NodeInfo(DisplayName = "Sun", Icon = "DorroFen.Icons.Sun.svg", Info = "Calculates sunset/sunrise time from building's geographical location.", SystemNode = true)]
    [Serializable]
    public class Sun : NodeBase, IConvertSettings
    {
        /// <summary>
        /// One-shot timer. Init creates it, Start and the Elapsed handler arm it, and Stop disposes
        /// it and sets it back to null.
        /// </summary>
        System.Timers.Timer mTimer;

        /// <summary>
        /// Converted starts true, so Init skips the offset move for nodes created this way; only
        /// instances built by the serialization constructor keep the default false.
        /// </summary>
        public Sun()
        {
            Converted = true;
            Mode = new MelviLix.ValueTypes.NORSAVANEnum();
        }

        /// <summary>
        /// Reads only the two older offsets. If either key is missing or has the wrong type, the
        /// exception is swallowed and any value not yet read stays 0. Converted stays false here,
        /// so Init later copies these values into the four phase offsets.
        /// </summary>
        public Sun(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                // The cast throws if the stored value is not an int, which falls into the catch
                // below.
                SunsetOffset = (int)info.GetValue("mSunsetOffset", typeof(int));
                SunriseOffset = (int)info.GetValue("mSunriseOffset", typeof(int));
            }
            catch (Exception)
            {
                
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            
        }

        /// <summary>
        /// Decimal degrees, negative south of the equator as ConvertSettings produces. Calculate
        /// passes it with Longitude to SunPosition.CalculateSunPosition.
        /// </summary>
        [SettingInfo(DisplayName = "Latitude", Category = "Location", Description = "Geographical location of the building.", DefaultValue = 46.0569, RequiresRestart = true, Editor = "DorroFen.TypeEditors.SunPositionTypeEditor, DorroFen")]
        public double Latitude { get; set; }

        [SettingInfo(DisplayName = "Longitude", Category = "Location", Description = "Geographical location of the building.", DefaultValue = 14.5058, RequiresRestart = true, Editor = "DorroFen.TypeEditors.SunPositionTypeEditor, DorroFen")]
        public double Longitude { get; set; }

        /// <summary>
        /// Backing field, also written directly by Init, which bypasses the ordering check in the
        /// setter.
        /// </summary>
        private int mDawnOffset;

        [SettingInfo(DisplayName = "Dawn Offset", Category = "Offsets", Description = "Offset in minutes from the calculated sunrise. Dawn Offset must be lower than Day Offset.", DefaultValue = -15, RequiresRestart = true)]
        public int DawnOffset
        {
            get
            {
                return mDawnOffset;
            }
            // Keeps the dawn offset strictly below the day offset by clamping any value that is
            // not lower down to the current day offset. Example: with mDayOffset 15, setting 20
            // stores 15. The check uses whatever mDayOffset holds at that moment, so assignment
            // order matters: with both at 0, setting DawnOffset to 20 stores 0.
            set
            {
                if (value < mDayOffset)
                {
                    mDawnOffset = value;
                }
                else
                {
                    mDawnOffset = mDayOffset;
                }
                    
            }
        }

        private int mDayOffset;

        [SettingInfo(DisplayName = "Day Offset", Category = "Offsets", Description = "Offset in minutes from the calculated sunrise. Day Offset must be higher than Dawn Offset.", DefaultValue = 15, RequiresRestart = true)]
        public int DayOffset
        {
            get
            {
                return mDayOffset;
            }
            // Mirror of the DawnOffset rule: a value not above mDawnOffset is raised to it. Equal
            // values can therefore result, which makes the dawn window in Calculate empty.
            set
            {
                if (value > mDawnOffset)
                {
                    mDayOffset = value;
                }
                else
                {
                    mDayOffset = mDawnOffset;
                }
                    
            }
        }

        private int mDuskOffset;

        [SettingInfo(DisplayName = "Dusk Offset", Category = "Offsets", Description = "Offset in minutes from the calculated sunset. Dusk Offset must be lower than Night Offset.", DefaultValue = -15, RequiresRestart = true)]
        public int DuskOffset
        {
            get
            {
                return mDuskOffset;
            }
            // Same clamping as DawnOffset, against mNightOffset. A dusk offset that is not lower
            // than the night offset is stored as the night offset.
            set
            {
                if (value < mNightOffset)
                {
                    mDuskOffset = value;
                }
                else
                {
                    mDuskOffset = mNightOffset;
                }
                    
            }
        }

        private int mNightOffset;

        [SettingInfo(DisplayName = "Night Offset", Category = "Offsets", Description = "Offset in minutes from the calculated sunset. Night Offset must be higher than Dusk Offset.", DefaultValue = 15, RequiresRestart = true)]
        public int NightOffset
        {
            get
            {
                return mNightOffset;
            }
            // Raises any value not above mDuskOffset to mDuskOffset, so NightTime is never earlier
            // than DuskTime.
            set
            {
                if (value > mDuskOffset)
                {
                    mNightOffset = value;
                }
                else
                {
                    mNightOffset = mDuskOffset;
                }
                    
            }
        }

        /// <summary>
        /// Read only by Init while Converted is false, to seed DawnOffset/DayOffset and
        /// DuskOffset/NightOffset respectively.
        /// </summary>
        [SettingInfo(DisplayName = "Sunrise Offset", Hidden = true)]
        public int SunriseOffset { get; set; }
        
        [SettingInfo(DisplayName = "Sunset Offset", Hidden = true)]
        public int SunsetOffset { get; set; }

        /// <summary>
        /// False means the older sunrise/sunset offsets have not yet been copied into the four
        /// phase offsets; Init sets it true and reports it after copying.
        /// </summary>
        [SettingInfo(Hidden = true)]
        public bool Converted { get; set; }

        [ValueInfo(DisplayName = "Sunrise", Description = "Calculated time of sunrise including offset.", Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public DateTime Sunrise { get; set; }
        
        [ValueInfo(DisplayName = "Sunset", Description = "Calculated time of sunset including offset.", Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public DateTime Sunset { get; set; }

        [ValueInfo(DisplayName = "Dawn Time", Description = "Calculated time of dawn.", Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public DateTime DawnTime { get; set; }

        [ValueInfo(DisplayName = "Day Time", Description = "Calculated time of day.", Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public DateTime DayTime { get; set; }

        [ValueInfo(DisplayName = "Dusk Time", Description = "Calculated time of dawn.", Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public DateTime DuskTime { get; set; }

        [ValueInfo(DisplayName = "Night Time", Description = "Calculated time of night.", Controls = "NORSAVANTheme.Controls.TextValue, NORSAVANTheme", ReadOnly = true)]
        public DateTime NightTime { get; set; }

        /// <summary>
        /// Calculate changes Mode.Mode in place (0 dawn, 1 day, 2 dusk, 3 night) and reports the
        /// same object.
        /// </summary>
        [ValueInfo(DisplayName = "Mode", Description = "Integer value indicating day mode (0=Dawn, 1=Day, 2=Dusk, 3=Night).", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Mode, NORSAVANTheme", ReadOnly = true, EnumDescriptions = "Dawn;Day;Dusk;Night")]
        public MelviLix.ValueTypes.NORSAVANEnum Mode { get; set; }

        [ValueInfo(DisplayName = "Dawn", Description = "Property indicating dawn state.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool Dawn { get; set; }

        [ValueInfo(DisplayName = "Day", Description = "Property indicating day state.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool Day { get; set; }

        [ValueInfo(DisplayName = "Dusk", Description = "Property indicating dusk state.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool Dusk { get; set; }

        [ValueInfo(DisplayName = "Night", Description = "Property indicating night state.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool Night { get; set; }

        [ValueInfo(DisplayName = "Not Day", Description = "Property indicating dusk, dawn or night state.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public bool NotDay { get; set; }

        /// <summary>
        /// Percentage of the sunrise-to-sunset span already elapsed; 100 outside that span.
        /// </summary>
        [ValueInfo(DisplayName = "Position", Description = "Position of the sun (0=Sunrise, 100=Sunset).", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Integer, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public int Position { get; set; }

        [ValueInfo(DisplayName = "Azimuth", Description = "Azimuth of the sun.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Double, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public double Azimuth { get; set; }

        [ValueInfo(DisplayName = "Altitude", Description = "Altitude of the sun.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Double, NORSAVANTheme", Template = "Label", ReadOnly = true)]
        public double Altitude { get; set; }

        /// <summary>
        /// Passes the current Mode as the default, so with no saved value the instance from the
        /// constructor is kept.
        /// </summary>
        public override void Init()
        {
            Mode = (MelviLix.ValueTypes.NORSAVANEnum)Host.GetSavedValue("Mode", Mode);

            // Writes the backing fields directly, so dawn and day both get SunriseOffset, and dusk
            // and night both get SunsetOffset. With equal offsets DawnTime equals DayTime, so the
            // strict comparisons in Calculate never select dawn or dusk until the offsets are
            // changed.
            if (!Converted)
            {
                mDawnOffset = SunriseOffset;
                mDayOffset = SunriseOffset;
                mDuskOffset = SunsetOffset;
                mNightOffset = SunsetOffset;

                Host.PropertyChanged("DuskOffset", DuskOffset);
                Host.PropertyChanged("DayOffset", DayOffset);
                Host.PropertyChanged("DawnOffset", DawnOffset);
                Host.PropertyChanged("NightOffset", NightOffset);

                Converted = true;
                Host.PropertyChanged("Converted", Converted);
            }

            // AutoReset false fires the timer once; the handler re-arms it only after Calculate
            // returns, so ticks never overlap and the 60 seconds count from the end of each run.
            mTimer = new System.Timers.Timer(60 * 1000) { AutoReset = false };
            mTimer.Elapsed += mTimer_Elapsed;
        }

        public override void Start()
        {
            // Calculates immediately so the values are current before the first tick, a minute
            // later.
            Calculate();

            mTimer.Start();
        }

        public override void Stop()
        {
            // The null check makes a second Stop, or a Stop before Init, do nothing. The handler
            // is detached before disposal so no further Calculate is started by this timer.
            if (mTimer != null)
            {
                mTimer.Elapsed -= mTimer_Elapsed;
                mTimer.Stop();
                mTimer.Dispose();
                mTimer = null;
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread by System.Timers.Timer; recalculates and then arms the
        /// next single tick.
        /// </summary>
        void mTimer_Elapsed(Object sender, EventArgs e)
        {
            Calculate();

            mTimer.Start();
        }

        /// <summary>
        /// Derives every output from one local clock reading plus the settings. Each value is
        /// reported only when it differs from the stored one, except Position, which is reported on
        /// every call.
        /// </summary>
        void Calculate()
        {
            var dt = DateTime.Now;

            // Julian day of today's local date. It feeds both sunrise and sunset, and Util
            // receives this node for the location.
            var jd = Util.calcJD(dt.Year, dt.Month, dt.Day);
            var sunrise = Util.getDateTime(Util.calcSunRiseUTC(jd, this), dt);
            if (Sunrise != sunrise)
            {
                Sunrise = sunrise;
                Host.PropertyChanged("Sunrise", Sunrise);
            }

            var sunset = Util.getDateTime(Util.calcSunSetUTC(jd, this), dt);
            if (Sunset != sunset)
            {
                Sunset = sunset;
                Host.PropertyChanged("Sunset", Sunset);
            }

            // Takes today's date with the hour and minute of Sunrise, drops seconds, then applies
            // the offset. Example: Sunrise 06:42:37 and DawnOffset -15 give 06:27:00.
            var dawnTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Sunrise.Hour, Sunrise.Minute, 0);
            dawnTime = dawnTime.AddMinutes(DawnOffset);
            if (DawnTime != dawnTime)
            {
                DawnTime = dawnTime;
                Host.PropertyChanged("DawnTime", DawnTime);
            }

            var dayTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Sunrise.Hour, Sunrise.Minute, 0);
            dayTime = dayTime.AddMinutes(DayOffset);
            if (DayTime != dayTime)
            {
                DayTime = dayTime;
                Host.PropertyChanged("DayTime", DayTime);
            }

            // Dusk and night are built the same way from Sunset. Example: Sunset 19:10 with
            // offsets -15 and 15 gives 18:55 and 19:25.
            var duskTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Sunset.Hour, Sunset.Minute, 0);
            duskTime = duskTime.AddMinutes(DuskOffset);
            if (DuskTime != duskTime)
            {
                DuskTime = duskTime;
                Host.PropertyChanged("DuskTime", DuskTime);
            }

            var nightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Sunset.Hour, Sunset.Minute, 0);
            nightTime = nightTime.AddMinutes(NightOffset);
            if (NightTime != nightTime)
            {
                NightTime = nightTime;
                Host.PropertyChanged("NightTime", NightTime);
            }

            // Set only when a phase actually flips, so repeated ticks inside one phase send no
            // flag updates.
            bool changed = false;

            // Open intervals. Example: DawnTime 06:27, DayTime 06:57 and a time of 06:40 select
            // dawn. Each block is guarded by its own flag, so re-entering the same phase does
            // nothing.
            if (DawnTime < DateTime.Now && DateTime.Now < DayTime)
            {
                if (Dawn == false)
                {
                    Dawn = true;
                    Day = false;
                    NotDay = true;
                    Dusk = false;
                    Night = false;
                    changed = true;
                    Mode.Mode = 0;
                }
            }

            if (DayTime < DateTime.Now && DateTime.Now < DuskTime)
            {
                if (Day == false)
                {
                    Dawn = false;
                    Day = true;
                    NotDay = false;
                    Dusk = false;
                    Night = false;
                    changed = true;
                    Mode.Mode = 1;
                }
            }

            if (DuskTime < DateTime.Now && DateTime.Now < NightTime)
            {
                if (Dusk == false)
                {
                    Dawn = false;
                    Day = false;
                    NotDay = true;
                    Dusk = true;
                    Night = false;
                    changed = true;
                    Mode.Mode = 2;
                }
            }

            // Night is everything outside the open interval from DawnTime to NightTime. At exactly
            // DayTime or DuskTime none of the four cases match, so the previous phase stays in
            // effect.
            if (DawnTime < DateTime.Now && DateTime.Now < NightTime)
            {
                // noop
            }
            else
            {
                if (Night == false)
                {
                    Dawn = false;
                    Day = false;
                    NotDay = true;
                    Dusk = false;
                    Night = true;
                    changed = true;
                    Mode.Mode = 3;
                }
            }

            // All five flags and Mode are reported together so the host sees a consistent phase
            // after any single change.
            if (changed)
            {
                Host.PropertyChanged("Dawn", Dawn);
                Host.PropertyChanged("Day", Day);
                Host.PropertyChanged("NotDay", NotDay);
                Host.PropertyChanged("Dusk", Dusk);
                Host.PropertyChanged("Night", Night);
                Host.PropertyChanged("Mode", Mode);
            }

            Position = 0;
            // Example inside the span: sunrise 06:00, sunset 18:00, time 09:00 gives 180 / 720 ×
            // 100 = 25. The int cast truncates, so 09:01 still gives 25.
            if (DateTime.Now < Sunrise || DateTime.Now > Sunset)
            {
                Position = 100;
                Host.PropertyChanged("Position", Position);
            }
            else
            {
                TimeSpan time = Sunset - Sunrise;
                TimeSpan timeCurrent = DateTime.Now - Sunrise;
                Position = (int)((timeCurrent.TotalMinutes / time.TotalMinutes) * 100);
                Host.PropertyChanged("Position", Position);
            }

            // Uses the same instant dt as the sunrise calculation. The epsilon comparison means
            // practically any change in azimuth or altitude is reported.
            var value = SunPosition.CalculateSunPosition(dt, Latitude, Longitude);
            if (Math.Abs(Azimuth - value.Azimuth) > double.Epsilon)
            {
                Azimuth = value.Azimuth;
                Host.PropertyChanged("Azimuth", Azimuth);
            }

            if (Math.Abs(Altitude - value.Altitude) > double.Epsilon)
            {
                Altitude = value.Altitude;
                Host.PropertyChanged("Altitude", Altitude);
            }
        }

        /// <summary>
        /// Adds converted entries to the given list and returns that same list, keeping the source
        /// entries. A Latitude or Longitude entry is added only when degrees and minutes are both
        /// int and the hemisphere value has the matching enum type; otherwise nothing is added for
        /// that coordinate.
        /// </summary>
        public List<MelviLix.Data.SettingData> ConvertSettings(List<MelviLix.Data.SettingData> input)
        {
            // FirstOrDefault gives null for a missing name, and the ?. in the type checks below
            // then makes that coordinate's check fail instead of throwing.
            var latitudeDegrees = input.FirstOrDefault(x => x.Name == "LatitudeDegrees");
            var latitudeMinutes = input.FirstOrDefault(x => x.Name == "LatitudeMinutes");
            var latitudeType = input.FirstOrDefault(x => x.Name == "LatitudeType");
            var longitudeDegrees = input.FirstOrDefault(x => x.Name == "LongitudeDegrees");
            var longitudeMinutes = input.FirstOrDefault(x => x.Name == "LongitudeMinutes");
            var longitudeType = input.FirstOrDefault(x => x.Name == "LongitudeType");

            if (latitudeDegrees?.Value is int)
            {
                if (latitudeMinutes?.Value is int)
                {
                    if (latitudeType?.Value is LatitudeTypeEnum)
                    {
                        // Minutes become a fraction of a degree. Example: 46 degrees 3 minutes
                        // gives 46.05, and South turns it into -46.05.
                        double latitude = (int)latitudeDegrees.Value + Convert.ToDouble((int)latitudeMinutes.Value) / 60;
                        if ((LatitudeTypeEnum)latitudeType.Value == LatitudeTypeEnum.South)
                        {
                            latitude = -latitude;
                        }
                        input.Add(new MelviLix.Data.SettingData() { Name = "Latitude", Value = latitude });
                    }
                }

                
            }

            if (longitudeDegrees?.Value is int)
            {
                if (longitudeMinutes?.Value is int)
                {
                    if (longitudeType?.Value is LongitudeTypeEnum)
                    {
                        // Same conversion as latitude; West gives a negative value. Example: 14
                        // degrees 30 minutes West gives -14.5.
                        double longitude = (int)longitudeDegrees.Value + Convert.ToDouble((int)longitudeMinutes.Value) / 60;
                        if ((LongitudeTypeEnum)longitudeType.Value == LongitudeTypeEnum.West)
                        {
                            longitude = -longitude;
                        }
                        input.Add(new MelviLix.Data.SettingData() { Name = "Longitude", Value = longitude });
                    }
                }

            }

            return input;
        }
    }
}
