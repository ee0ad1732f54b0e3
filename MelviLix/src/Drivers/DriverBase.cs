using System;
using System.Collections.Generic;
using System.Threading;
using MelviLix.Log.Data;
using MelviLix.Plugin;

namespace MelviLix.Drivers
{
    /// <summary>
    /// Base of the device drivers: a send queue and the connection state. SendCommand queues an
    /// item; one item goes out at a time through BaseSend, and the next one only after Resume,
    /// which OnSent calls by default (a driver that waits for a reply overrides OnSent and calls
    /// Resume itself). A failure calls Reconnect, which connects again after five seconds and then
    /// sends what is still queued; after Disconnect, which clears the queue, Reconnect does nothing.
    /// </summary>
    public abstract class DriverBase
    {
        private const int ReconnectDelay = 5000;

        private readonly NodeBaseDevice mDevice;
        private readonly int mCommandDelay;
        private readonly Queue<QueueItem> mQueue = new Queue<QueueItem>();
        private readonly Timer mSendTimer;
        private readonly Timer mReconnectTimer;
        private bool mSending;
        private bool mConnected;
        private bool mDisconnected;

        /// <summary>
        /// Set while no write is running. A write waits for it, resets it and sets it again when done.
        /// </summary>
        protected readonly ManualResetEvent WritingComplete = new ManualResetEvent(true);

        /// <summary>
        /// How sent and received bytes are written to the debug log.
        /// </summary>
        public DebugType DebugEncoding { get; set; } = DebugType.Bytes;

        /// <param name="device">the device object is the hosting hardware class.</param>
        /// <param name="commandDelay">Millisecond delay between commands (0 = no delay).</param>
        protected DriverBase(NodeBaseDevice device, int commandDelay)
        {
            mDevice = device;
            mCommandDelay = commandDelay;
            mSendTimer = new Timer(o => SendNext(), null, Timeout.Infinite, Timeout.Infinite);
            mReconnectTimer = new Timer(o => OnReconnectTimer(), null, Timeout.Infinite, Timeout.Infinite);
        }

        #region Overrideable Methods
        /// <summary>
        /// Sends one queued item; the driver calls InvokeSent when it has gone out.
        /// </summary>
        internal abstract void BaseSend(QueueItem item);

        /// <summary>
        /// Called by the driver once its connection is up: marks it connected, calls OnConnected
        /// and starts sending the queue.
        /// </summary>
        public virtual void Connect()
        {
            lock (mQueue)
            {
                mDisconnected = false;
                mConnected = true;
            }
            mDevice.WriteDebug(DebugLogSourceType.Info, "Connect", "Connected.");
            OnConnected();
            SendIfIdle();
        }

        /// <summary>
        /// Stops the driver: the queue is cleared and no reconnect follows.
        /// </summary>
        public virtual void Disconnect()
        {
            mReconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
            lock (mQueue)
            {
                mDisconnected = true;
                mQueue.Clear();
            }
            Drop("Disconnect");
        }

        /// <summary>
        /// Drops the connection and connects again after the reconnect delay, unless the driver
        /// was disconnected.
        /// </summary>
        internal virtual void Reconnect()
        {
            lock (mQueue)
            {
                if (mDisconnected) return;
            }
            Drop("Reconnect");
            mReconnectTimer.Change(ReconnectDelay, Timeout.Infinite);
        }

        public virtual void OnConnected()
        {
        }

        public virtual void OnDisconnected()
        {
        }

        /// <summary>
        /// An item has gone out. By default the next one follows after the command delay.
        /// </summary>
        public virtual void OnSent(QueueItem item)
        {
            Resume();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reconnects, writing the reason to the debug log.
        /// </summary>
        public void Reconnect(string reason)
        {
            mDevice.WriteDebug(DebugLogSourceType.Info, "Reconnect", reason);
            Reconnect();
        }

        /// <summary>
        /// Queues an item; it is sent when the connection is up and the items before it have gone.
        /// </summary>
        public void SendCommand(QueueItem item)
        {
            lock (mQueue) mQueue.Enqueue(item);
            SendIfIdle();
        }

        /// <summary>
        /// Sends the next queued item after the command delay.
        /// </summary>
        public void Resume()
        {
            Resume(mCommandDelay);
        }

        /// <summary>
        /// Sends the next queued item after the given milliseconds.
        /// </summary>
        public void Resume(int ms)
        {
            lock (mQueue) mSending = true;
            mSendTimer.Change(ms, Timeout.Infinite);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Passes a sent item to OnSent.
        /// </summary>
        protected void InvokeSent(QueueItem item)
        {
            OnSent(item);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Starts sending unless an item is out already.
        /// </summary>
        private void SendIfIdle()
        {
            lock (mQueue)
            {
                if (mSending || !mConnected || mQueue.Count == 0) return;
                mSending = true;
            }
            mSendTimer.Change(0, Timeout.Infinite);
        }

        private void SendNext()
        {
            QueueItem item;
            lock (mQueue)
            {
                if (!mConnected || mQueue.Count == 0)
                {
                    mSending = false;
                    return;
                }
                item = mQueue.Dequeue();
            }
            try
            {
                BaseSend(item);
            }
            catch (Exception e)
            {
                mDevice.DebugException("BaseSend", e);
                Reconnect();
            }
        }

        private void Drop(string reason)
        {
            bool wasConnected;
            lock (mQueue)
            {
                wasConnected = mConnected;
                mConnected = false;
                mSending = false;
            }
            mSendTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // A write that failed half way must not block the next connection.
            WritingComplete.Set();
            if (!wasConnected) return;
            mDevice.WriteDebug(DebugLogSourceType.Info, reason, "Disconnected.");
            OnDisconnected();
        }

        private void OnReconnectTimer()
        {
            lock (mQueue)
            {
                if (mDisconnected) return;
            }
            Connect();
        }
        #endregion
    }
}
