namespace MelviLix.Log.Common
{
    /// <summary>
    /// Severity of a logged or displayed message.
    /// </summary>
    public enum MessageType
    {
        Event,
        Alert,
        Error,
        /// <summary>Name another version uses for Event.</summary>
        General = Event,
        /// <summary>Name another version uses for Event: the one type that is not counted as an error.</summary>
        Information = Event,
        /// <summary>Name another version uses for Error.</summary>
        Failure = Error
    }
}
