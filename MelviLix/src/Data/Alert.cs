/*
 * Holds one user-facing notification (message text, creation time, read flag, and optional sound,
 * spoken text with its delay, and image) and stores it as custom ISerializable key/value pairs.
 * GetObjectData writes every key on each save. The deserialization constructor reads Message, Time
 * and Seen first, and reads the media fields only when SerCheck.HasValue finds a "Sound" entry, so
 * stored data without media keys still loads.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using MelviLix.Helpers;

namespace MelviLix.Data
{
    [Serializable]
    public class Alert : ISerializable
    {
        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public Alert()
        {
            Message = "";
            // Time is taken in local time at construction; TimeString later formats it with the
            // current culture's short date and short time patterns.
            Time = DateTime.Now;
            Seen = false;
        }

        #region Serialization

        /// <summary>
        /// Deserialisierung
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public Alert(SerializationInfo info, StreamingContext ctxt)
        {
            // If any GetValue call throws, the exception is caught and the alert keeps only the
            // fields assigned before the failure. A key missing after "Sound" is one such case.
            // The default constructor does not run here, so unread strings stay null rather than
            // empty.
            try
            {
                Message = (string)info.GetValue("Message", typeof(string));
                Time = (DateTime)info.GetValue("Time", typeof(DateTime));
                Seen = (bool)info.GetValue("Seen", typeof(bool));
                // Only "Sound" is checked; TTSText, TTSDelay and Image are then read
                // unconditionally and must all be present.
                if (SerCheck.HasValue(info, "Sound", typeof(string)))
                {
                    Sound = (string)info.GetValue("Sound", typeof(string));
                    TTSText = (string)info.GetValue("TTSText", typeof(string));
                    TTSDelay = (int)info.GetValue("TTSDelay", typeof(int));
                    Image = (string)info.GetValue("Image", typeof(string));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Serialisierung
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Key names must match those read in the deserialization constructor; all seven are
            // written, so a saved alert always takes the media branch on reload.
            info.AddValue("Message", Message);
            info.AddValue("Time", Time);
            info.AddValue("Seen", Seen);
            info.AddValue("Sound", Sound);
            info.AddValue("TTSText", TTSText);
            info.AddValue("TTSDelay", TTSDelay);
            info.AddValue("Image", Image);
        }

        #endregion serialization.

        #region Properties

        /// <summary>
        /// Bild
        /// </summary>
        public string Image
        {
            get;
            set;
        }

        /// <summary>
        /// Nachricht
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Erstellungsdatum
        /// </summary>
        [Browsable(false)]
        public DateTime Time
        {
            get;
            set;
        }

        /// <summary>
        /// Sound
        /// </summary>
        public string Sound
        {
            get;
            set;
        }

        /// <summary>
        /// Sprachausgabe-Text
        /// </summary>
        public string TTSText
        {
            get;
            set;
        }

        /// <summary>
        /// Verzögerung der Sprachausgabe
        /// </summary>
        public int TTSDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Erstellungsdatum
        /// </summary>
        public string TimeString
        {
            get
            {
                // Joins the two culture-dependent parts with a single space, so the text changes
                // with the thread's current culture, not only with Time.
                return Time.ToShortDateString() + " " + Time.ToShortTimeString();
            }
            set
            {
            }
        }

        /// <summary>
        /// Gelesen
        /// </summary>
        [Browsable(false)]
        public bool Seen
        {
            get;
            set;
        }

        #endregion
    }
}
