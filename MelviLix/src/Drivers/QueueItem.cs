namespace MelviLix.Drivers
{
    /// <summary>
    /// An item of a driver's send queue.
    /// </summary>
    public class QueueItem
    {
        /// <summary>
        /// Name written to the debug log with the data.
        /// </summary>
        public virtual string Name { get; }

        /// <summary>
        /// Bytes to send.
        /// </summary>
        public virtual byte[] Data { get; }

        /// <summary>
        /// Target address for a UDP driver; when set it replaces the driver's remote address for this item.
        /// </summary>
        public string RemoteIp { get; set; }

        public QueueItem()
        {
        }

        public QueueItem(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }
    }
}
