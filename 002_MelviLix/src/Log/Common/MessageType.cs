namespace MelviLix.Log.Common
{
    /// <summary>
    /// Severity of a logged or displayed message.
    /// </summary>
    public enum MessageType
    {
        Event,
        Alert,
        Error
    }
}
