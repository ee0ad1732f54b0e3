/*
 * Base record shared by the log entry types: the time, message type, message text and source
 * assembly of one entry, plus an Image string that no constructor sets.
 */
using System;

namespace MelviLix.Log.Common
{
    [Serializable]
    public class LogDataCommon
    {
        public LogDataCommon()
        {
        }

        public LogDataCommon(MessageType type, string assembly, string message)
        {
            // Time comes from the local clock at construction; the parameterless constructor
            // leaves it at the DateTime default.
            Time = DateTime.Now;
            Type = type;
            Message = message;
            Assembly = assembly;
        }

        public DateTime Time { get; set; }

        public MessageType Type { get; set; }

        public string Message { get; set; }

        public string Assembly { get; set; }

        public string Image { get; set; }
    }
}
