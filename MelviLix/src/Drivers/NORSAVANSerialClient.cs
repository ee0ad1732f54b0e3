/*
 * Drives a device over a serial port through EnhancedSerialPort. Connect checks the port, opens it
 * with the stored settings and attaches the receive and error handlers; Reconnect and Disconnect
 * detach them, dispose the port and leave mClient null, which every send and receive path checks
 * first. Queued items are written through a background delegate call, while Write sends at once.
 * Both share the inherited WritingComplete handle, so only one write reaches the port at a time.
 * Incoming data is handed to the abstract OnReceive, and exceptions or port errors end in
 * Reconnect.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using MelviLix.Helpers;
using MelviLix.Log.Data;
using MelviLix.Plugin;

namespace MelviLix.Drivers
{
    public abstract class NORSAVANSerialClient : DriverBase
    {
        private readonly NodeBaseDevice mDevice;
        private readonly string mPort;
        private readonly int mBaudRate;
        private readonly int mDataBits;
        private readonly Parity mParity;
        private readonly StopBits mStopBits;
        private readonly Handshake mHandshake;
        /// <summary>
        /// Null while disconnected; replaced on each Connect.
        /// </summary>
        private EnhancedSerialPort mClient;

        private delegate void SenderDelegate(QueueItem item);

        public abstract void OnReceive(SerialPort port);

        /// <summary>
        /// Outside Mono the name must exactly match one of the port names the system reports. Under
        /// Mono it is treated as a device file path and checked on disk.
        /// </summary>
        public static bool SerialPortExists(string mCOMPort)
        {
            if (!OS.Mono)
            {
                var ports = SerialPort.GetPortNames();
                return ports.Any(x => x == mCOMPort);
            }
            return File.Exists(mCOMPort);
        }

        protected NORSAVANSerialClient(NodeBaseDevice device, string serialPort, int baudRate, int dataBits, Parity parity,
            StopBits stopBits, Handshake handshake, int commandDelay = 250) :base(device, commandDelay)
        {
            mDevice = device;
            mPort = serialPort;
            mBaudRate = baudRate;
            mDataBits = dataBits;
            mParity = parity;
            mStopBits = stopBits;
            mHandshake = handshake;
        }

        public override void Connect()
        {
            try
            {
                // A missing port is reported and handed to Reconnect rather than thrown.
                if (!SerialPortExists(mPort))
                {
                    mDevice.DeviceException("Port '" + mPort + "' does not exist.", null);
                    Reconnect();
                    return;
                }

                // 64 KiB buffers and 1000 ms read and write timeouts. A write blocked longer than
                // that throws, and Sender or Write turn the exception into a reconnect.
                mClient = new EnhancedSerialPort(mPort, mBaudRate, mParity, mDataBits, mStopBits)
                {
                    Handshake = mHandshake,
                    ReadBufferSize = 65536,
                    WriteBufferSize = 65536,
                    ReadTimeout = 1000,
                    WriteTimeout = 1000
                };

                mClient.Open();
                // Handlers are attached only after Open succeeds, and base.Connect runs only once
                // the port is open and wired.
                mClient.DataReceived += OnDataReceived;
                mClient.ErrorReceived += OnPortErrorReceived;

                base.Connect();
            }
            catch (Exception exc)
            {
                mDevice.DebugException("Connect", exc);
                Reconnect();
            }
        }

        internal override void Reconnect()
        {
            // Handlers are removed before the port is closed so no further events arrive for it.
            // Errors while closing are ignored because the port is discarded either way.
            if (mClient != null)
            {
                try
                {
                    mClient.ErrorReceived -= OnPortErrorReceived;
                    mClient.DataReceived -= OnDataReceived;
                    mClient.Close();
                    mClient.Dispose();
                }
                catch (Exception)
                {
                }
                mClient = null;
            }

            base.Reconnect();
        }

        public override void Disconnect()
        {
            // Unlike Reconnect, this tells the base first and releases the port afterwards.
            base.Disconnect();

            if (mClient != null)
            {
                try
                {
                    mClient.ErrorReceived -= OnPortErrorReceived;
                    mClient.DataReceived -= OnDataReceived;
                    mClient.Close();
                    mClient.Dispose();
                }
                catch (Exception)
                {
                }
                mClient = null;
            }
        }

        internal override void BaseSend(QueueItem item)
        {
            if (mClient == null)
            {
                return;
            }
            // The write runs on a delegate started with BeginInvoke, so BaseSend returns before
            // the data is written.
            new SenderDelegate(Sender).BeginInvoke(item, null, null);
        }

        private void Sender(QueueItem item)
        {
            try
            {
                // Checked again because a reconnect may have cleared the port after BaseSend
                // started this call.
                if (mClient == null)
                {
                    mDevice.WriteDebug(DebugLogSourceType.Write, "Serial Client Null", item.Data, DebugEncoding);
                    return;
                }

                // The handle is waited on and reset around the write so Sender and Write never
                // write to the port at the same time.
                WritingComplete.WaitOne();
                WritingComplete.Reset();
                mClient.Write(item.Data, 0, item.Data.Length);
                WritingComplete.Set();

                mDevice.WriteDebug(DebugLogSourceType.Write, item.Name, item.Data, DebugEncoding);
                InvokeSent(item);
            }
            catch (Exception exc)
            {
                mDevice.DebugException("Send", exc);
                Reconnect();
            }
        }

        /// <summary>
        /// Writes immediately, bypassing the queue, and does not call InvokeSent. It returns
        /// silently while disconnected.
        /// </summary>
        public void Write(string name, byte[] data)
        {
            try
            {
                if (mClient == null)
                {
                    return;
                }

                WritingComplete.WaitOne();
                WritingComplete.Reset();
                mClient.Write(data, 0, data.Length);
                WritingComplete.Set();

                mDevice.WriteDebug(DebugLogSourceType.Write, name, data, DebugEncoding);
            }
            catch (Exception exc)
            {
                mDevice.DebugException("Write", exc);
                Reconnect();
            }
        }

        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (mClient == null)
                {
                    return;
                }

                // The derived class reads the data itself from the port it is given.
                OnReceive(mClient);
            }
            catch (Exception exc)
            {
                mDevice.DebugException("OnDataReceived", exc);
                Reconnect();
            }
        }

        private void OnPortErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Every reported error, whatever its type, is logged and handed to Reconnect.
            mDevice.WriteDebug(DebugLogSourceType.Exception, "PortError", e.EventType.ToString());
            Reconnect();
        }
    }
}
