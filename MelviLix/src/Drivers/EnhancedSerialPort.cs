using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace MelviLix.Drivers
{
    /// <summary>
    /// Serial port that raises DataReceived itself: Mono never raises SerialPort.DataReceived.
    /// After Open a background thread polls BytesToRead and raises the event while data waits;
    /// the data stays in the port for the handler to read. The thread ends when the port closes.
    /// </summary>
    public class EnhancedSerialPort : SerialPort
    {
        private static readonly SerialDataReceivedEventArgs mCharsArgs = (SerialDataReceivedEventArgs) Activator.CreateInstance(
            typeof(SerialDataReceivedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { SerialData.Chars }, null);

        public new event SerialDataReceivedEventHandler DataReceived;

        public EnhancedSerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
            : base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        public new void Open()
        {
            base.Open();
            new Thread(ReadThread) { IsBackground = true, Name = "EnhancedSerialPort " + PortName }.Start();
        }

        private void ReadThread()
        {
            try
            {
                while (IsOpen)
                {
                    if (BytesToRead > 0) DataReceived?.Invoke(this, mCharsArgs);
                    Thread.Sleep(10);
                }
            }
            catch (Exception)
            {
                // The port was closed.
            }
        }
    }
}
