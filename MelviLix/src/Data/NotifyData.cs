using System;

namespace MelviLix.Data
{
    public enum EventType
    {
        Event,
        Alert,
        Message,
        /// <summary>Name another version uses for Message: a mail from one user to another.</summary>
        EMail = Message
    }

    /// <summary>
    /// Pairs an action with the time supplied by the caller; the time is not read from the clock
    /// here.
    /// </summary>
    public class ActionAndTime
    {
        public System.DateTime Time;
        public object          Action;

        public ActionAndTime(object action, DateTime now)
        {
            Action = action;
            Time = now;
        }
    }
}
