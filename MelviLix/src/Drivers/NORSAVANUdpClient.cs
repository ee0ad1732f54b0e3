/*
 * Wraps a UdpClient as a DriverBase driver: the constructor picks wildcard local and sender
 * endpoints for the chosen address family, stores the default remote target and opens the firewall
 * port. Connect binds the client and starts a receive chain in which each datagram is logged,
 * passed to OnReceive and followed by a new receive. Writes go out either synchronously through
 * Write or asynchronously through BaseSend for queued items; both pass through the WritingComplete
 * gate so one send runs at a time. Failures while connecting, sending or receiving close the
 * client and call Reconnect, and Disconnect also removes the firewall port.
 */
using System;
using System.Net;
using System.Net.Sockets;
using MelviLix.Helpers;
using MelviLix.Plugin;

namespace MelviLix.Drivers
{
    public abstract class NORSAVANUdpClient : DriverBase
    {
        private readonly NodeBaseDevice mDevice;
        private UdpClient mClient;
        private readonly AddressFamily mAddrFamily = AddressFamily.InterNetwork;
        private readonly int mLocalPort;

        public IPEndPoint LocalEndpoint;
        /// <summary>
        /// Overwritten by each EndReceive with the datagram's source; the same object is passed to
        /// OnReceive, which is sound because only one receive is posted at a time.
        /// </summary>
        private IPEndPoint mSenderEndPoint;

        private string mRemoteAddress;
        private int mRemotePort;

        public abstract void OnReceive(byte[] data, int length, IPEndPoint senderAddress);

        protected NORSAVANUdpClient(NodeBaseDevice device, string remoteAddress, int remotePort, int localPort,
            AddressFamily addressFamily = AddressFamily.InterNetwork,
            int commandDelay = 0)
            : base(device, commandDelay)
        {
            mDevice = device;
            mAddrFamily = addressFamily;
            mLocalPort = localPort;
            // The wildcard address must match the family of the UdpClient created in Connect, or
            // Bind fails.
            if (mAddrFamily == AddressFamily.InterNetworkV6)
            {
                // IPAddress.IPv6Any indicates we want IPv6
                LocalEndpoint = new IPEndPoint(IPAddress.IPv6Any, localPort);
                mSenderEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
            }
            else
            {
                LocalEndpoint = new IPEndPoint(IPAddress.Any, localPort);
                mSenderEndPoint = new IPEndPoint(IPAddress.Any, 0);
            }
            mRemoteAddress = remoteAddress;
            mRemotePort = remotePort;
            // The port is opened here and removed only in Disconnect; Reconnect leaves it open.
            Firewall.AddPort("UDP", Firewall.PortType.UDP, mLocalPort);
        }

        public override void Connect()
        {
            try
            {
                mClient = new UdpClient(mAddrFamily);
                // Set before Bind, which is required for it to apply to this bind.
                mClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                mClient.Client.Bind(LocalEndpoint);
                // Allows Send and BeginSend to target a broadcast address.
                mClient.EnableBroadcast = true;
                // Receiving starts before base.Connect, so no datagram arriving right after the
                // bind is missed.
                WaitForData();

                base.Connect();
            }
            catch (Exception ex)
            {
                mDevice.DebugException("Connect", ex);
                Reconnect();
            }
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
                catch (Exception)
                {
                    // ignored
                }
                mClient = null;
            }

            Firewall.RemovePort(Firewall.PortType.UDP, mLocalPort);
        }

        /// <summary>
        /// Leaves mClient null, so Write, BaseSend and the receive chain do nothing until a new
        /// Connect creates a client.
        /// </summary>
        internal override void Reconnect()
        {
            if (mClient != null)
            {
                try
                {
                    mClient.Close();
                }
                catch (Exception)
                {
                    // ignored
                }
                mClient = null;
            }

            base.Reconnect();
        }

        public void Write(string name, byte[] data)
        {
            try
            {
                if (mClient != null)
                {
                    // Waits for any earlier send to finish, then takes the gate until this
                    // synchronous send returns.
                    WritingComplete.WaitOne();
                    WritingComplete.Reset();
                    mClient.Send(data, data.Length, mRemoteAddress, mRemotePort);
                    WritingComplete.Set();
                    mDevice.WriteDebug(Log.Data.DebugLogSourceType.Write, name, data, DebugEncoding);
                }
            }
            catch (Exception ex)
            {
                mDevice.DebugException("Write", ex);
                // Unlike BaseSend, a failed Write is also reported as a device exception.
                mDevice.DeviceException("Write", ex);
                Reconnect();
            }
        }

        internal override void BaseSend(QueueItem item)
        {
            try
            {
                if (mClient != null)
                {
                    // The gate stays held until OnSentComplete sets it, so a later Write or
                    // BaseSend blocks until this datagram completes.
                    WritingComplete.WaitOne();
                    WritingComplete.Reset();

                    // A queue item may carry its own target, for that item only.
                    var remoteAddress = mRemoteAddress;
                    // Only the address is overridden; the port is always mRemotePort.
                    if (!string.IsNullOrEmpty(item.RemoteIp))
                        remoteAddress = item.RemoteIp;

                    // The item travels as the async state so OnSentComplete can log it and raise
                    // the sent event.
                    mClient.BeginSend(item.Data, item.Data.Length, remoteAddress, mRemotePort, OnSentComplete, item);
                }
            }
            catch (Exception ex)
            {
                mDevice.DebugException("Send", ex);
                Reconnect();
            }
        }

        private void OnSentComplete(IAsyncResult ar)
        {
            var item = (QueueItem)ar.AsyncState;
            try
            {
                // Read once into a local because Reconnect on another thread may set mClient to
                // null.
                var client = mClient;
                if (client == null)
                {
                    // The gate is released on every path, including a client closed mid-send, so
                    // later senders do not block forever.
                    WritingComplete.Set();
                    return;
                }
                client.EndSend(ar);
            }
            catch (Exception ex)
            {
                WritingComplete.Set();
                mDevice.DebugException("OnSentComplete", ex);
                Reconnect();
                return;
            }
            // Logging and InvokeSent happen only after EndSend succeeded.
            WritingComplete.Set();
            mDevice.WriteDebug(Log.Data.DebugLogSourceType.Write, item.Name, item.Data, DebugEncoding);
            InvokeSent(item);
        }

        private void WaitForData()
        {
            try
            {
                if (mClient != null)
                {
                    // No state is passed; the callback reads mClient and mSenderEndPoint directly.
                    mClient.BeginReceive(OnDataReceived, null);
                }
            }
            catch (Exception ex)
            {
                mDevice.DebugException("WaitForData", ex);
                Reconnect();
            }
        }

        public void OnDataReceived(IAsyncResult asyn)
        {
            try
            {
                if (mClient != null)
                {

                    // Returns exactly one datagram and stores its source in mSenderEndPoint.
                    var data = mClient.EndReceive(asyn, ref mSenderEndPoint);

                    mDevice.WriteDebug(Log.Data.DebugLogSourceType.Read, "Receive", data, DebugEncoding);
                    OnReceive(data, data.Length, mSenderEndPoint);
                    // The next receive is posted only after OnReceive returns, so datagrams are
                    // handled one at a time in arrival order.
                    WaitForData();
                }

            }
            catch (Exception ex)
            {
                mDevice.DebugException("OnDataReceived", ex);
                // Any exception, including one thrown by OnReceive, closes the client through
                // Reconnect.
                Reconnect();
            }
        }
    }
}
