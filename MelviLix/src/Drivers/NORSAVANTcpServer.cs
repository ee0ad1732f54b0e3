/*
 * Accepts TCP clients on a port and hands every chunk of received bytes to the subclass through
 * OnReceive, with OnAccept called once per new connection. Bind creates the listener, opens the
 * firewall port and starts a dedicated thread running ReceiveConnections, which posts one
 * BeginAccept at a time and blocks on mAllDone until AcceptCallback signals it. Each accepted
 * socket then runs its own asynchronous receive chain: WaitForData posts a read, ReadCallback
 * delivers it and posts the next one, until the peer closes or an error occurs. Stop raises
 * mStopFlag and closes the listener, and Send queues asynchronous writes to any client socket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MelviLix.Helpers;
using MelviLix.Log.Data;
using MelviLix.Plugin;

namespace MelviLix.Drivers
{
    public abstract class NORSAVANTcpServer
    {
        /// <summary>
        /// Holds the state for one pending receive; WaitForData creates a fresh instance for every
        /// read, so no buffer is shared between reads.
        /// </summary>
        public class StateObject
        {
            public Socket WorkSocket = null;
            /// <summary>
            /// Caps a single receive, so a larger message arrives over several ReadCallback calls
            /// and OnReceive must join the pieces itself.
            /// </summary>
            public const int BufferSize = 128000;
            public Stream Str;
            public byte[] Buffer = new byte[BufferSize];
            public StringBuilder Sb = new StringBuilder();
        }

        /// <summary>
        /// Before Bind this is the constructor's value; after Bind it is the port actually bound.
        /// </summary>
        public int Port { get { return mPort; } }

        private readonly NodeBaseDevice mDevice;
        /// <summary>
        /// Gates the accept loop so that only one BeginAccept is outstanding; it starts signalled,
        /// is reset before each accept and is set by AcceptCallback.
        /// </summary>
        private readonly ManualResetEvent mAllDone;
        private readonly IPEndPoint mLocalEndpoint;
        private int mPort;
        private Socket mSocket;
        private Thread mConnectionThread;
        /// <summary>
        /// Volatile so the accept thread sees the write made by Stop on another thread.
        /// </summary>
        private volatile bool mStopFlag;

        protected NORSAVANTcpServer(NodeBaseDevice device, int port = 0)
        {
            mDevice = device;
            // A port of 0 lets the OS pick a free port, which Bind reads back.
            mPort = port;
            mAllDone = new ManualResetEvent(true);
            // Setup IPEndpoint to listen on (bind to)
            mLocalEndpoint = new IPEndPoint(IPAddress.Any, mPort);
        }

        public abstract void OnReceive(byte[] data, int length, Socket handler);
        public abstract void OnAccept(Socket socket);

        public bool Bind()
        {
            try
            {
                mStopFlag = false;

                mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Must be set before Bind to take effect; it lets the port be bound again soon
                // after an earlier listener on it closed.
                mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // allow the socket to close quickly, without waiting for any timeout
                mSocket.LingerState = new LingerOption(false, 0);
                mSocket.Bind(mLocalEndpoint);
                // Up to 100 pending connections can queue in the OS before they are accepted.
                mSocket.Listen(100);
                // Example: constructed with port 0 and bound by the OS to 50123, mPort becomes
                // 50123, so Port and the firewall entry use the real port.
                mPort = ((IPEndPoint) mSocket.LocalEndPoint).Port;
                Firewall.AddPort("TCP", Firewall.PortType.TCP, mPort);

                // The accept thread starts only after binding and listening succeed; any earlier
                // exception returns false with no thread running.
                mConnectionThread = new Thread(ReceiveConnections);
                mConnectionThread.Start();

                return true;
            }
            catch (Exception ex)
            {
                mDevice.DebugException("Bind", ex);
            }
            return false;
        }

        public void Stop()
        {
            try
            {
                // Closing the listener completes the pending BeginAccept; AcceptCallback sets
                // mAllDone before EndAccept throws, so the loop wakes, sees this flag and exits.
                mStopFlag = true;
                if (mSocket != null)
                {
                    try
                    {
                        mSocket.Close();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    mSocket = null;
                }
                Firewall.RemovePort(Firewall.PortType.TCP, mPort);
            }
            catch (Exception ex)
            {
                mDevice.DebugException("Stop", ex);
            }
        }
        
        private void ReceiveConnections()
        {
            try
            {
                while (!mStopFlag)
                {
                    // Reset precedes BeginAccept so a callback that completes at once cannot have
                    // its Set lost.
                    mAllDone.Reset();
                    mSocket.BeginAccept(AcceptCallback, mSocket);
                    mAllDone.WaitOne();
                }
                if (mSocket != null)
                {
                    mSocket.Close();
                    mSocket.Dispose();
                    mSocket = null;
                }
            }
            catch (Exception ex)
            {
                mDevice.DebugException("ReceiveConnections", ex);
            }
        }

        public void AcceptCallback(IAsyncResult ar)
        {
            try
            {
                // Signalled first, so the accept loop moves on to the next client even if
                // EndAccept or OnAccept throws.
                mAllDone.Set();
                Socket listener = (Socket) ar.AsyncState;
                Socket handler = listener.EndAccept(ar);
                // Runs before the first receive is posted, so the subclass sees the connection
                // before any of its data.
                OnAccept(handler);
                
                WaitForData(handler);
            }
            catch (Exception ex)
            {
                mDevice.DebugException("AcceptCallback", ex);
            }
        }

        private void WaitForData(Socket handler)
        {
            try
            {
                var state = new StateObject {WorkSocket = handler};
                handler.BeginReceive(state.Buffer, 0, StateObject.BufferSize, 0, ReadCallback, state);
            }
            catch (Exception ex)
            {
                mDevice.DebugException("WaitForData", ex);
                handler.Close();
            }
        }
        
        public void ReadCallback(IAsyncResult ar)
        {
            Socket socket = null;
            try
            {
                var state = (StateObject) ar.AsyncState;
                socket = state.WorkSocket;
                int bytesRead = socket.EndReceive(ar);
                // Zero bytes means the peer closed the connection; no new receive is posted and
                // the socket is closed, so this client is dropped.
                if (bytesRead > 0)
                {
                    var data = new byte[bytesRead];
                    // Copies exactly the bytes received; for example a 5-byte read yields a 5-byte
                    // array rather than the whole buffer.
                    Array.Copy(state.Buffer, data, bytesRead);
                    mDevice.WriteDebug(DebugLogSourceType.Read, "Receive", data, DebugType.Bytes);
                    OnReceive(data, bytesRead, socket);
                    // The next read is posted only after OnReceive returns, so reads on one socket
                    // are handled in order, one at a time.
                    WaitForData(socket);
                }
                else
                {
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by OnReceive, drops this client by closing
                // its socket.
                mDevice.DebugException("ReadCallback", ex);
                if (socket != null)
                {
                    socket.Close();
                }
            }
        }

        public void Send(Socket handler, byte[] data)
        {
            try
            {
                // BeginSend returns before the bytes go out, so the log records the write as
                // queued; a failure found at completion is only logged in SendCallback and the
                // socket stays open.
                handler.BeginSend(data, 0, data.Length, 0, SendCallback, handler);
                mDevice.WriteDebug(DebugLogSourceType.Write, "Send", data, DebugType.Bytes);
            }
            catch (Exception ex)
            {
                mDevice.DebugException("Send", ex);
            }
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                var handler = (Socket) ar.AsyncState;

                // Complete sending the data to the remote device.
                handler.EndSend(ar);
            }
            catch (Exception ex)
            {
                mDevice.DebugException("SendCallback", ex);
            }
        }
    }
}
