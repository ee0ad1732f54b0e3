/*
 * Runs a GSM modem over a serial port with AT commands: it sends SMS, reads received SMS, hangs up
 * incoming calls, polls signal strength and reports each outcome to the Messaging device. Every
 * command goes through the base class's SendCommand. OnSent records the item and arms a 5-second
 * acknowledgement timer, which a matching reply in ProcessCommand disarms. A missing reply or an
 * unhandled ERROR leads to Reconnect. OnReceive cuts the byte stream into frames for
 * ProcessCommand, and a received SMS spans two frames, a +CMGR header and then its text, tied
 * together by mReceiveFlag and mIncomingMessage.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Security.Permissions;
using System.Text;
using System.Timers;
using MelviLix.Drivers;
using MelviLix.Log.Data;
using DorroFen.Helpers;

namespace DorroFen.Drivers
{
    public sealed class GSMModemDriver : NORSAVANSerialClient
    {
        private readonly Messaging mDevice;
        /// <summary>
        /// Frame bytes accumulate here from index 0; if 128 KiB arrive without a frame end, the
        /// index wraps to 0 and later bytes overwrite the start.
        /// </summary>
        private readonly byte[] mBuffer = new byte[1024 * 128];
        private Timer mTimerAcknowledge;
        private Timer mPingTimer;
        private int mBufferIndex;
        /// <summary>
        /// Last received character other than '\n' and space, so a frame end is seen as '\r' then
        /// '\n', or '&gt;' then space; it is not cleared between frames.
        /// </summary>
        private char mLastCharInBuffer;
        /// <summary>
        /// True from a +CMGR header until a non-empty text line arrives; while set, frames
        /// containing ERROR, RING, CSMS, +CPMS or +CMGL are not treated as replies.
        /// </summary>
        private bool mReceiveFlag = false;
        /// <summary>
        /// One instance is reused for every received SMS: its fields are filled, it is passed to
        /// OnIncomingSMS and then its fields are cleared to empty strings.
        /// </summary>
        private readonly SMSQueueObject mIncomingMessage = null;
        /// <summary>
        /// The item most recently written to the port, so that a +CMGS, ERROR, unknown frame or
        /// timeout can be reported against its SMSObject; set to null once reported.
        /// </summary>
        private GSMQueueObject mLastQueueItem;

        public GSMModemDriver(Messaging device)
            : base(device, device.COMPort, device.BaudRate, device.DataBits, device.Parity, device.StopBits, device.Handshake, 250)
        {
            mDevice = device;
            mIncomingMessage = new SMSQueueObject() { Number = String.Empty, Text = String.Empty };
            DebugEncoding = DebugType.Ascii;
        }

        /// <summary>
        /// Runs on each connection: it clears framing state, creates fresh one-shot timers, queues
        /// the modem setup in order and ends with a signal query.
        /// </summary>
        public override void OnConnected()
        {
            mReceiveFlag = false;
            mBufferIndex = 0;
            // One-shot: started by OnSent and stopped by an acknowledging reply; if 5 s pass
            // first, OnTimerAcknowledgeElapsed reconnects.
            mTimerAcknowledge = new Timer(5000) { AutoReset = false };
            mTimerAcknowledge.Elapsed += new ElapsedEventHandler(OnTimerAcknowledgeElapsed);
            // One-shot 30 s idle timer restarted by every send and every receive, so it only fires
            // after 30 s without traffic.
            mPingTimer = new Timer(30000) { AutoReset = false };
            mPingTimer.Elapsed += new ElapsedEventHandler(OnPingTimerElapsed);
            // ATZ and ATE0 may still be echoed, which is why ProcessCommand accepts "ATZ\r\r\n"
            // and "ATE0\r\r\n" as acknowledgements.
            EnqueueCommand(new GSMQueueObject("Flush", "ATZ"));
            EnqueueCommand(new GSMQueueObject("EchoOff", "ATE0"));
            EnqueueCommand(new GSMQueueObject("WakeUp", "AT+CFUN=1"));
            EnqueueCommand(new GSMQueueObject("TextMode", "AT+CMGF=1"));
            EnqueueCommand(new GSMQueueObject("ExtendedError", "AT+CMEE=1"));
            // The +CLIP lines this enables on incoming calls are answered with ATH in
            // ProcessCommand.
            EnqueueCommand(new GSMQueueObject("CallerID", "AT+CLIP=1"));
            EnqueueCommand(new GSMQueueObject("SMS", "AT+CSMS?"));
            // Makes the modem announce new SMS with +CMTI lines, which ProcessCommand turns into
            // read and delete commands.
            EnqueueCommand(new GSMQueueObject("NewMessageIndication", "AT+CNMI=1,1"));
            EnqueueCommand(new GSMQueueObject("MessageStore", "AT+CPMS=\"MT\",\"MT\""));
            EnqueueCommand(new GSMQueueObject("CheckCMGS", "AT+CMGS=?"));
            EnqueueCommand(new GSMQueueObject("CheckCMGL", "AT+CMGL=?"));
            EnqueueCommand(new GSMQueueObject("CheckCMGR", "AT+CMGR=?"));
            // The "+CPIN: READY" reply to this is what marks the connection as established.
            EnqueueCommand(new GSMQueueObject("CheckPIN", "AT+CPIN?"));
            GetSignalStrength();
        }

        /// <summary>
        /// Reports the drop first, then unhooks, stops and disposes both timers and nulls them, so
        /// a later ResetPingTimer does nothing.
        /// </summary>
        public override void OnDisconnected()
        {
            mDevice.ConnectionDropped();

            if (mTimerAcknowledge != null)
            {
                mTimerAcknowledge.Elapsed -= new ElapsedEventHandler(OnTimerAcknowledgeElapsed);
                mTimerAcknowledge.Stop();
                mTimerAcknowledge.Dispose();
                mTimerAcknowledge = null;
            }

            if (mPingTimer != null)
            {
                mPingTimer.Elapsed -= new ElapsedEventHandler(OnPingTimerElapsed);
                mPingTimer.Stop();
                mPingTimer.Dispose();
                mPingTimer = null;
            }
        }

        private void EnqueueCommand(GSMQueueObject item)
        {
            SendCommand(item);
        }

        /// <summary>
        /// Called by the base class after an item is written; the acknowledgement timer then runs
        /// until ProcessCommand stops it.
        /// </summary>
        public override void OnSent(QueueItem item)
        {
            mLastQueueItem = (GSMQueueObject)item;
            ResetPingTimer();
            mTimerAcknowledge.Start();
        }

        /// <summary>
        /// No reply within 5 s: a pending SMS is reported as failed and the port is reconnected,
        /// whatever the command was.
        /// </summary>
        private void OnTimerAcknowledgeElapsed(object sender, ElapsedEventArgs e)
        {
            if (mLastQueueItem != null)
            {
                if (mLastQueueItem.SMSObject != null)
                    mDevice.OnGSMModemErrorSendingSMS(mLastQueueItem.SMSObject);

                mLastQueueItem = null;
            }

            Reconnect("NoAck");
        }

        /// <summary>
        /// After 30 s of silence, queries signal strength; sending that query also restarts the
        /// timer through OnSent.
        /// </summary>
        private void OnPingTimerElapsed(object sender, ElapsedEventArgs e)
        {
            GetSignalStrength();
            ResetPingTimer();
        }

        /// <summary>
        /// Stop then Start restarts the full 30 s interval.
        /// </summary>
        private void ResetPingTimer()
        {
            if (mPingTimer == null)
                return;

            mPingTimer.Stop();
            mPingTimer.Start();
        }

        public void GetSignalStrength()
        {
            EnqueueCommand(new GSMQueueObject("Signal", "AT+CSQ"));
        }

        /// <summary>
        /// Splits the text and queues two commands per part per recipient: AT+CMGS with the number,
        /// then the part followed by Ctrl+Z (0x1A); both carry the number and part, so a failure at
        /// either step can be reported.
        /// </summary>
        public void SendSMS(List<string> recipients, string message)
        {
            // Trailing CR and LF characters are trimmed only when the message ends with "\r\n"; a
            // message ending in just "\n" keeps it.
            string tempMessage = message.EndsWith("\r\n") ? message.TrimEnd(new char[] { '\r', '\n' }) : message;
            List<string> splitBuffer = new List<string>();

            // Under 160 characters, including an empty message, goes out as one part.
            if (tempMessage.Length < 160)
                splitBuffer.Add(tempMessage);
            else
            {
                // Cuts 159-character parts while 160 or more remain: 320 characters give 159, 159
                // and 2, and exactly 160 gives 159 and 1.
                while (tempMessage.Length >= 160)
                {
                    string temp = tempMessage.Substring(0, 159);
                    splitBuffer.Add(temp);
                    tempMessage = tempMessage.Remove(0, 159);
                }

                splitBuffer.Add(tempMessage);
            }

            foreach (var recipient in recipients)
            {
                foreach (var messagePart in splitBuffer)
                {
                    EnqueueCommand(new GSMQueueObject("SendSMS", "AT+CMGS=\"" + recipient + "\"", new SMSQueueObject { Number = recipient, Text = messagePart }));
                    EnqueueCommand(new GSMQueueObject("Ctrl+Z", messagePart + "\x001A", new SMSQueueObject { Number = recipient, Text = messagePart }));
                }
            }
        }

        /// <summary>
        /// The delete is queued after the read, so the slot is freed only after the message has
        /// been fetched.
        /// </summary>
        private void ReadNewMessage(int index)
        {
            EnqueueCommand(new GSMQueueObject("ReadMessage", "AT+CMGR=" + index));
            EnqueueCommand(new GSMQueueObject("DeleteMessage", "AT+CMGD=" + index));
        }

        /// <summary>
        /// A frame ends at '\n' after '\r', or at a space after '&gt;' (the SMS text prompt), and
        /// keeps its terminator; a '&gt;' followed by a space ends a frame even inside a line, and
        /// bare "\r\n" or "ATE\r\r\n" frames are dropped.
        /// </summary>
        public override void OnReceive(SerialPort port)
        {
            ResetPingTimer();
            bool collecting = true;

            while (port.BytesToRead > 0)
            {
                mBuffer[mBufferIndex] = (byte)port.ReadByte();
                // Encoding.ASCII turns bytes above 127 into '?'.
                char currentChar = Encoding.ASCII.GetString(new byte[] { mBuffer[mBufferIndex] })[0];

                switch (currentChar)
                {
                    case '\n':  // Ending massage character
                    case ' ':   // SMS msg starting character
                        // && binds tighter than ||, so either pair ends the frame; a '\n' or space
                        // that doesn't is stored like any other byte.
                        if (mLastCharInBuffer == '\r' && currentChar == '\n' || mLastCharInBuffer == '>' && currentChar == ' ')
                        {
                            byte[] rawMessage = new byte[mBufferIndex + 1];

                            for (int i = 0; i < mBufferIndex + 1; i++)
                                rawMessage[i] = mBuffer[i];

                            collecting = false;
                            string message = Encoding.ASCII.GetString(rawMessage);

                            if (message != "\r\n" && message != "ATE\r\r\n")
                            {
                                mDevice.WriteDebug(DebugLogSourceType.Serial, "Receive", message);
                                ProcessCommand(message);
                            }
                        }

                        break;
                    default:
                        mLastCharInBuffer = currentChar;
                        break;
                }

                // After a frame the index restarts at 0; otherwise it advances, wrapping at the
                // buffer end.
                if (collecting)
                    mBufferIndex = mBufferIndex + 1 < mBuffer.Length ? mBufferIndex + 1 : 0;
                else
                {
                    mBufferIndex = 0;
                    collecting = true;
                }
            }
        }

        /// <summary>
        /// Classifies one frame, line ending included, in this order: acknowledgements, SIM ready,
        /// ERROR, known result lines, SMS text, and finally anything else as an error.
        /// </summary>
        public void ProcessCommand(string command)
        {
            // These replies acknowledge the current command, so they stop the acknowledgement
            // timer and call Resume. While an SMS text is awaited, only the exact replies count,
            // so a text containing RING, CSMS or ERROR is read as the text.
            if (command == "OK\r\n" || command == "ATZ\r\r\n" || command == "ATE0\r\r\n" || command == "AT\r\r\n" || command == "OK\r\n" || command == "> " || !mReceiveFlag && (command.Contains("+CPMS") || command.Contains("+CMGL") || command.Contains("CSMS") || command.Contains("RING")))
            {
                mTimerAcknowledge.Stop();
                Resume();
            }
            else if (command == "+CPIN: READY\r\n")
            {
                // This branch leaves the acknowledgement timer running.
                mDevice.OnSIMPresent(true);
                mDevice.ConnectionEstablished();
            }
            else if (!mReceiveFlag && command.Contains("ERROR"))
            {
                // An ERROR fails the pending SMS before its code is read.
                if (mLastQueueItem != null)
                {
                    if (mLastQueueItem.SMSObject != null)
                        mDevice.OnGSMModemErrorSendingSMS(mLastQueueItem.SMSObject);

                    mLastQueueItem = null;
                }

                int errorCode;
                // Reads the three characters before the final "\r\n": "+CME ERROR: 10\r\n" gives "
                // 10" and parses as 10, "+CMS ERROR: 500\r\n" gives 500, and plain "ERROR\r\n"
                // gives "ROR", fails and leaves 0.
                int.TryParse(command.Substring(command.Length - 5, 3), out errorCode);

                switch (errorCode)
                {
                    // Code 10 is treated as a missing SIM.
                    case 10:
                        mTimerAcknowledge.Stop();
                        mDevice.OnSIMPresent(false);
                        Reconnect("SIM not present.");
                        break;
                    // Code 500 is handled like an acknowledgement, so the queue carries on.
                    case 500:
                        mTimerAcknowledge.Stop();
                        Resume();
                        break;
                    // Any other code, including an unparsed 0, reconnects.
                    default:
                        Reconnect("ERROR");
                        break;
                }
            }
            else
            {
                // +CMGS: follows the Ctrl+Z part, so that part is the last sent item and its SMS
                // is reported as sent; each part gets its own report.
                if (command.Contains("+CMGS:"))
                {
                    if (mLastQueueItem != null)
                    {
                        if (mLastQueueItem.SMSObject != null)
                            mDevice.OnSMSSent(mLastQueueItem.SMSObject);

                        mLastQueueItem = null;
                    }
                }
                else if (command.Contains("+CMGW:"))
                {
                    // "+CMGW: 5\r\n".Substring(7) is "5\r\n", and int.Parse allows trailing
                    // whitespace, giving 5 and the command AT+CMSS=5.
                    int index = int.Parse(command.Substring(7));
                    EnqueueCommand(new GSMQueueObject("+CMGW:", "AT+CMSS=" + index));
                }
                else if (command.Contains("+CMTI: "))
                {
                    // Takes the index after the comma, e.g. "+CMTI: \"MT\",3\r\n" gives 3.
                    int index = int.Parse(command.Split(',')[1]);
                    ReadNewMessage(index);
                }
                else if (command.Contains("+CSQ:"))
                {
                    string[] parts = command.Split(',');
                    // The first number after "+CSQ: " is scaled from 0–30 to a percentage, e.g.
                    // "+CSQ: 18,99" gives 18 / 30 * 100 = 60; values above 30 give more than 100.
                    int strength = (int)Math.Round(int.Parse(parts[0].Substring(6, parts[0].Length - 6)) / 30.0 * 100.0);
                    mDevice.OnSignalStrengthReceived(strength);
                }
                else if (command.Contains("+CMGR:"))
                {
                    string[] parts = command.Split(',');
                    // The second comma-separated field is the quoted sender; its quotes are
                    // stripped, and the flag makes the next frame count as the text.
                    mIncomingMessage.Number = parts[1].Substring(1, parts[1].Length - 2);
                    mIncomingMessage.Text = string.Empty;
                    mReceiveFlag = true;
                }
                else if (command.Contains("+CLIP"))
                {
                    // The call is hung up, and only the caller's number, the first quoted text in
                    // the +CLIP line, is reported.
                    EnqueueCommand(new GSMQueueObject("HangUp", "ATH"));
                    string number = command.Split('"')[1];
                    mDevice.OnIncomingCall(number);
                }
                else if (mReceiveFlag)
                {
                    // Strips the trailing "\r\n"; an empty line keeps the flag set and waits for
                    // the next frame.
                    mIncomingMessage.Text = command.Substring(0, command.Length - 2);

                    if (mIncomingMessage.Number != string.Empty && mIncomingMessage.Text != string.Empty)
                    {
                        mDevice.OnIncomingSMS(mIncomingMessage);
                        mReceiveFlag = false;
                        mIncomingMessage.Number = string.Empty;
                        mIncomingMessage.Text = string.Empty;
                    }
                }
                else
                {
                    // Any unrecognised frame fails the pending item and raises a device exception.
                    if (mLastQueueItem != null)
                    {
                        mDevice.OnGSMModemErrorSendingSMS(mLastQueueItem.SMSObject);
                        mLastQueueItem = null;
                    }

                    mDevice.DeviceException("Error processing received command.");
                }
            }
        }
    }
}
