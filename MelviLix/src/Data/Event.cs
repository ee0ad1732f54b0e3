/*
 * Holds one stored event or message and persists it as custom ISerializable key/value pairs.
 * Besides text, creation time and read flag, it carries sound, speech text and delay, image, a
 * type, a subject and sender and recipient fields. The default constructor sets every string
 * except Subject to an empty string, while deserialization bypasses it and fills members from the
 * stored pairs. GetObjectData writes all thirteen keys. The reading constructor accepts data in
 * which the sound group, or any single key after it, is missing.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using MelviLix.Helpers;

namespace MelviLix.Data
{
    [Serializable]
    public class Event : ISerializable
    {
        /// <summary>
        /// Default Konstruktor
        /// </summary>
        public Event()
        {
            // Subject and MessageType are not set here, so a new event has a null Subject, the
            // enum's zero value as type, and a TTSDelay of 0.
            Message = "";
            Time = DateTime.Now;
            Seen = false;
            Sound = "";
            TTSText = "";
            Image = "";
            From = "";
            FromDisplay = "";
            FromEmail = "";
            To = "";
        }

        #region Serialization

        /// <summary>
        /// Deserialisierung
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public Event(SerializationInfo info, StreamingContext ctxt)
        {
            // Any exception from a read is caught and leaves the event with what was assigned so
            // far. Because the default constructor is not run, members whose keys are absent stay
            // null or zero instead of empty strings.
            try
            {
                Message = (string)info.GetValue("Message", typeof(string));
                Time = (DateTime)info.GetValue("Time", typeof(DateTime));
                Seen = (bool)info.GetValue("Seen", typeof(bool));
                // The sound group gates everything after it: without a "Sound" key, none of the
                // media, type, subject or address keys are read even if they are stored.
                if (SerCheck.HasValue(info, "Sound", typeof(string)))
                {
                    Sound = (string)info.GetValue("Sound", typeof(string));
                    TTSText = (string)info.GetValue("TTSText", typeof(string));
                    TTSDelay = (int)info.GetValue("TTSDelay", typeof(int));
                    Image = (string)info.GetValue("Image", typeof(string));
                    // From here on each key is checked on its own, so any subset may be absent
                    // without ending the read; SerCheck.HasValue is asked with the expected type
                    // of each value.
                    if (SerCheck.HasValue(info, "MessageType", typeof(EventType)))
                    {
                        MessageType = (EventType)info.GetValue("MessageType", typeof(EventType));
                    }
                    if (SerCheck.HasValue(info, "Subject", typeof(string)))
                    {
                        Subject = (string)info.GetValue("Subject", typeof(string));
                    }
                    if (SerCheck.HasValue(info, "From", typeof(string)))
                    {
                        From = (string)info.GetValue("From", typeof(string));
                    }
                    if (SerCheck.HasValue(info, "FromDisplay", typeof(string)))
                    {
                        FromDisplay = (string)info.GetValue("FromDisplay", typeof(string));
                    }
                    if (SerCheck.HasValue(info, "FromEmail", typeof(string)))
                    {
                        FromEmail = (string)info.GetValue("FromEmail", typeof(string));
                    }
                    if (SerCheck.HasValue(info, "To", typeof(string)))
                    {
                        To = (string)info.GetValue("To", typeof(string));
                    }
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
            // Every key is written, null strings included, so reloading a saved event passes
            // through all optional branches; the names must match the reader's strings exactly.
            info.AddValue("Message", Message);
            info.AddValue("Time", Time);
            info.AddValue("Seen", Seen);
            info.AddValue("Sound", Sound);
            info.AddValue("TTSText", TTSText);
            info.AddValue("TTSDelay", TTSDelay);
            info.AddValue("Image", Image);
            // The type is stored as the enum value itself, and the reader checks for it under the
            // EventType type.
            info.AddValue("MessageType", MessageType);
            info.AddValue("Subject", Subject);
            info.AddValue("From", From);
            info.AddValue("FromDisplay", FromDisplay);
            info.AddValue("FromEmail", FromEmail);
            info.AddValue("To", To);
        }

        #endregion serialization.

        #region Properties

        /// <summary>
        /// Nachrichtentyp
        /// </summary>
        public EventType MessageType
        {
            get;
            set;
        }

        /// <summary>
        /// Bild
        /// </summary>
        public string Image
        {
            get;
            set;
        }

        /// <summary>
        /// Subject
        /// </summary>
        public string Subject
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
        /// Erstellungsdatum
        /// </summary>
        public string TimeString
        {
            get
            {
                // Formatted from Time on every read using the current culture; nothing is cached.
                return Time.ToShortDateString() + " " + Time.ToShortTimeString();
            }
            set{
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

        /// <summary>
        /// Sprachausgabe-Text
        /// </summary>
        public string TTSText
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
        /// Verzögerung der Sprachausgabe
        /// </summary>
        public int TTSDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Von
        /// </summary>
        public string From
        {
            get;
            set;
        }

        /// <summary>
        /// Von Display Name
        /// </summary>
        public string FromDisplay
        {
            get;
            set;
        }

        /// <summary>
        /// Von Email
        /// </summary>
        public string FromEmail
        {
            get;
            set;
        }

        /// <summary>
        /// An
        /// </summary>
        public string To
        {
            get;
            set;
        }
        #endregion
    }
}
