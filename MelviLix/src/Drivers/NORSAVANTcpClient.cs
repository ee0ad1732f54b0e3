/*
 * Abstract driver transport that keeps one TCP connection to a fixed address and port. Connect
 * starts an asynchronous connect; when it completes, the base driver is told and a read loop
 * starts, handing each received chunk to OnReceive. BaseSend writes queued items asynchronously
 * while Write sends synchronously, and both use the WritingComplete handle so only one write runs
 * at a time. Any failure is logged on the device and ends in Reconnect, which closes the socket
 * and then calls the base Reconnect.
 */
using MelviLix.Log.Data;
using MelviLix.Plugin;
using System;
using System.Net.Sockets;

namespace MelviLix.Drivers
{
    public abstract class NORSAVANTcpClient : DriverBase
    {
        private readonly NodeBaseDevice mDevice;
        private TcpClient mClient;
        private readonly string mAddress;
        private readonly int mPort;
        private int mReceiveTimeout;
        private int mSendTimeout;
        /// <summary>
        /// Gets a new array holding exactly the bytes of one read, which may be part of a message
        /// or several messages.
        /// </summary>
        public abstract void OnReceive(byte[] data);
        /// <summary>
        /// One buffer is reused by every read, so received bytes are copied out before the next
        /// read starts.
        /// </summary>
        private readonly byte[] mRecBuffer = new byte[65536];

        /// <summary>
        /// The timeouts are in milliseconds, and commandDelay is passed on to the base driver.
        /// </summary>
        protected NORSAVANTcpClient(NodeBaseDevice device, string addr, int port, int commandDelay = 0, int receiveTimeout = 5000, int sendTimeout = 5000) : base(device, commandDelay)
        {
            mDevice = device;
            mPort = port;
            mAddress = addr;
            mReceiveTimeout = receiveTimeout;
            mSendTimeout = sendTimeout;
        }

        public override void Connect()
        {
            try
            {
                // The buffer sizes match the 64 KiB receive buffer, and linger is disabled so
                // Close returns without waiting for unsent data.
                mClient = new TcpClient { ReceiveBufferSize = mRecBuffer.Length, SendBufferSize = mRecBuffer.Length, ReceiveTimeout = mReceiveTimeout, SendTimeout = mSendTimeout, LingerState = new LingerOption(false, 0) };
                mClient.BeginConnect(mAddress, mPort, ConnectCallback, null);
            }
            catch (Exception e)
            {
                mDevice.DebugException("Connect", e);
                Reconnect();
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // A null client means Reconnect or Disconnect ran during the connect, so the
                // result is ignored.
                if (mClient == null) return;
                mClient.EndConnect(ar);
                // The base is told only after EndConnect succeeds, and before the first read is
                // started.
                base.Connect();
                WaitForData();
            }
            catch (Exception e)
            {
                mDevice.DebugException("ConnectCallback", e);
                Reconnect();
            }
        }

        internal override void Reconnect()
        {
            if (mClient != null)
            {
                try
                {
                    mClient.Close();
                }
                catch (Exception) { }
                // Clearing the field is what stops the callbacks, since each one checks for null
                // first.
                mClient = null;
            }
            base.Reconnect();
        }

        public override void Disconnect()
        {
            base.Disconnect();
            if (mClient != null)
            {
                try
                {
                    mClient.Close();
                }
                catch (Exception) { }
                mClient = null;
            }
        }

        public void Write(string name, byte[] data)
        {
            try
            {
                if (mClient == null) return;
                // WaitOne waits until no other write holds the handle, Reset claims it, and Set
                // releases it.
                WritingComplete.WaitOne();
                WritingComplete.Reset();
                mClient.GetStream().Write(data, 0, data.Length);
                WritingComplete.Set();
                mDevice.WriteDebug(DebugLogSourceType.Write, name, data, DebugEncoding);
            }
            catch (Exception e)
            {
                mDevice.DebugException("Write", e);
                Reconnect();
            }
        }

        internal override void BaseSend(QueueItem item)
        {
            try
            {
                if (mClient == null) return;
                WritingComplete.WaitOne();
                WritingComplete.Reset();
                // The handle stays reset until OnSentComplete sets it, so the next write waits for
                // this one.
                mClient.GetStream().BeginWrite(item.Data, 0, item.Data.Length, OnSentComplete, item);
            }
            catch (Exception e)
            {
                mDevice.DebugException("Send", e);
                Reconnect();
            }
        }

        private void OnSentComplete(IAsyncResult ar)
        {
            var item = (QueueItem) ar.AsyncState;
            try
            {
                // A local copy, so a Reconnect on another thread cannot null the field between the
                // check and EndWrite.
                var client = mClient;
                if (client == null)
                {
                    WritingComplete.Set();
                    return;
                }
                client.GetStream().EndWrite(ar);
            }
            catch (Exception e)
            {
                WritingComplete.Set();
                mDevice.DebugException("OnSentComplete", e);
                Reconnect();
                return;
            }
            // The handle is released before logging and the sent notification.
            WritingComplete.Set();
            mDevice.WriteDebug(DebugLogSourceType.Write, item.Name, item.Data, DebugEncoding);
            InvokeSent(item);
        }

        private void WaitForData()
        {
            try
            {
                if (mClient == null) return;
                // Only one read is pending at a time; the next one is started from OnDataReceived.
                mClient.GetStream().BeginRead(mRecBuffer, 0, mRecBuffer.Length, OnDataReceived, null);
            }
            catch (Exception e)
            {
                mDevice.DebugException("WaitForData", e);
                Reconnect();
            }
        }

        private void OnDataReceived(IAsyncResult asyn)
        {
            try
            {
                if (mClient == null) return;
                if (!mClient.Client.Connected)
                {
                    mDevice.DebugException("ConnectionDropped", null);
                    Reconnect();
                    return;
                }
                var i = mClient.GetStream().EndRead(asyn);
                // EndRead returning 0 means the remote side closed the connection, which the else
                // branch turns into a Reconnect.
                if (i > 0)
                {
                    // Copies only i bytes, for example 12 of the 65536, because the next read
                    // overwrites the buffer.
                    var nd = new byte[i];
                    Array.Copy(mRecBuffer, nd, i);
                    mDevice.WriteDebug(DebugLogSourceType.Read, "Receive", nd, DebugEncoding);
                    OnReceive(nd);
                    // The next read starts only after OnReceive returns, so chunks arrive in
                    // order, and an exception from OnReceive leads to Reconnect.
                    WaitForData();
                }
                else
                {
                    mDevice.DebugException("GracefulShutdown", null);
                    Reconnect();
                }
            }
            catch (Exception e)
            {
                mDevice.DebugException("OnDataReceived", e);
                Reconnect();
            }
        }
    }
}
