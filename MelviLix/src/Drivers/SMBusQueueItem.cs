namespace MelviLix.Drivers
{
    /// <summary>
    /// An SMBus command. A read command (odd first byte below 128) gets the byte read back in
    /// Response.
    /// </summary>
    public class SMBusQueueItem : QueueItem
    {
        public byte Response { get; set; }

        public SMBusQueueItem(string name, byte[] data) : base(name, data)
        {
        }
    }
}
