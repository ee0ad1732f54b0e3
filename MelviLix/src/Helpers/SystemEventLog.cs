using System;
using System.Diagnostics;

namespace MelviLix.Helpers
{
    /// <summary>
    /// All logging failures are swallowed, so a log write never throws to the caller.
    /// </summary>
    public static class SystemEventLog
    {
        /// <summary>
        /// Write to the OS specific event log or debug log.
        /// </summary>
        /// <param name="source">The source that is listed in the logs.</param>
        /// <param name="message">Message to log.</param>
        /// <param name="type">Event log type. (Informational, Debug, Warning, Error)</param>
        public static void WriteEntry(string source, string message, EventLogEntryType type)
        {
            try
            {
                // Under Mono the entry type is not written; the line goes to standard output as
                // "source: message".
                if (!OS.Mono)
                {
                    // Windows
                    EventLog.WriteEntry(source, message, type);
                }
                else
                {
                    // Linux
                    // Write to the appropriate log
                    Console.WriteLine(source + ": " + message);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
