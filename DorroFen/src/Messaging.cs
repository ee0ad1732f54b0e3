/*
 * Acts as a messaging gateway node that keeps serial-port and mail settings. Init builds a GSM
 * modem driver plus SMTP, email, Android and iOS senders; Start connects the modem and Stop
 * disconnects every channel. Send methods wrap their recipients and hand them to the matching
 * sender, and the On... callbacks take results such as sent, failed or incoming messages and
 * signal readings. Those callbacks write to the host log and publish the cached signal and SIM
 * values with Host.PropertyChanged. Init must run before Start, Stop or any send method, because
 * they use the objects it creates.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Log.Common;
using MelviLix.Plugin;
using DorroFen.Drivers;
using DorroFen.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.Serialization;

namespace DorroFen
{
    [Serializable, NodeInfo(DisplayName = "Messaging", Icon = "DorroFen.Icons.Messaging.svg", Info = "Messaging gateway for sending SMS and email messages.", SystemNode = true)]
    public class Messaging : NodeBaseDevice
    {
        /// <summary>
        /// Backs EnableSMS, which Start and SendSMSMessage check before touching the modem.
        /// </summary>
        private bool mSMSEnabled;
        /// <summary>
        /// Backs EnableEmail, which makes SendEmail choose the SMTP sender over the host-based
        /// email sender.
        /// </summary>
        private bool mEmailEnabled;
        /// <summary>
        /// Created in Init together with the four senders below; Start, Stop and the send methods
        /// use them without a null check.
        /// </summary>
        private GSMModemDriver mGSMModem;
        private SMTPSender mSMTPSender;
        private EmailSender mEmailSender;
        private AndroidSender mAndroidSender;
        private IOSSender mIOSSender;
        /// <summary>
        /// Last signal reading, kept so OnSignalStrengthReceived reacts only to changes; it holds 0
        /// while the signal is lost.
        /// </summary>
        private int mSignalStrength;
        /// <summary>
        /// True from a reading of 330 until the next non-zero reading, so the lost-signal exception
        /// is not repeated.
        /// </summary>
        private bool mSignalLost;

        /// <summary>
        /// Raised by OnIncomingSMS after the message has been logged and passed to the Users node.
        /// </summary>
        public event IncomingMessageDelegate IncomingMessageReceived;

        /// <summary>
        /// Serial defaults of 9600 baud, 8 data bits, no parity, one stop bit and no handshake,
        /// matching each setting's DefaultValue; both constructors call this first so stored
        /// entries can overwrite it.
        /// </summary>
        private void Initialize()
        {
            BaudRate = 9600;
            DataBits = 8;
            Parity = Parity.None;
            StopBits = StopBits.One;
            Handshake = Handshake.None;
        }

        /// <summary>
        /// Starts true, so OnSIMPresent reports nothing until the first false reading arrives.
        /// </summary>
        bool mSIMPresent = true;
        
        public Messaging()
        {
            Initialize();
        }

        /// <summary>
        /// Each entry is read on its own, so a missing or mistyped entry keeps its default while
        /// the other entries still load. The SMS switch is stored under the key
        /// "Enabled".
        /// </summary>
        public Messaging(SerializationInfo info, StreamingContext ctxt) : base()
        {
            Initialize();
            try
            {
                ReadEntry(() => mSMSEnabled = info.GetBoolean("Enabled"));
                ReadEntry(() => SMTPPassword = info.GetString("SMTPPassword"));
                ReadEntry(() => SMTPUsername = info.GetString("SMTPUsername"));
                ReadEntry(() => SMTPServer = info.GetString("SMTPServer"));
                ReadEntry(() => MailFrom = info.GetString("MailFrom"));
                ReadEntry(() => SMTPPort = info.GetInt32("SMTPPort"));
                ReadEntry(() => COMPort = info.GetString("COMPort"));
                ReadEntry(() => EnableEmail = info.GetBoolean("EnableEmail"));
                ReadEntry(() => LogSentMessages = info.GetBoolean("LogSentMessages"));
                ReadEntry(() => UseTLS = info.GetBoolean("UseTLS"));
                ReadEntry(() => DisplayName = info.GetString("DisplayName"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs one read and discards any exception it throws, so the property it targets keeps
        /// whatever value it had before.
        /// </summary>
        private static void ReadEntry(Action read)
        {
            try
            {
                read();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Read on every SendEmail call, so it switches between SMTPSender and EmailSender at once,
        /// while the SMTP connection settings are only taken in Init.
        /// </summary>
        [SettingInfo(DisplayName = "Enable SMTP Email", Description = "Enables/disables the operation of the email interface.")]
        public bool EnableEmail
        {
            get
            {
                return mEmailEnabled;
            }

            set
            {
                mEmailEnabled = value;
            }
        }

        /// <summary>
        /// Start reads this once to decide whether to connect the modem, while SendSMSMessage
        /// checks it on every send.
        /// </summary>
        [SettingInfo(DisplayName = "Enable SMS", Description = "Enables/disables the operation of the SMS device.", RequiresRestart = true)]
        public bool EnableSMS
        {
            get
            {
                return mSMSEnabled;
            }

            set
            {
                mSMSEnabled = value;
            }
        }

        [SettingInfo(DisplayName = "Enable Internal Mail", Description = "Enable internal mail system.")]
        public bool EnableInternalMail { get; set; }

        [SettingInfo(DisplayName = "Log Sent Messages", Description = "Enable logging of sent messages in system log.")]
        public bool LogSentMessages { get; set; }

        [SettingInfo(DisplayName = "COM Port", Category = "GSM Settings", FilterPropertyName = "EnableSMS", FilterPropertyValue = true, DefaultValue = "COM1", Description = "COM Port that the GSM modem device is connected to.", Validator = "MelviLix.Validators.COMPortValidator, MelviLix", Editor="DorroFen.TypeEditors.COMPortSelector, DorroFen", RequiresRestart = true)]
        public string COMPort { get; set; }

        [SettingInfo(DisplayName = "Baud Rate", Category = "GSM Settings", FilterPropertyName = "EnableSMS", FilterPropertyValue = true, DefaultValue = 9600, Description = "COM port baud rate.", RequiresRestart = true)]
        public int BaudRate { get; set; }

        [SettingInfo(DisplayName = "Data Bits", Category = "GSM Settings", FilterPropertyName = "EnableSMS", FilterPropertyValue = true, DefaultValue = 8, Description = "COM port baud data bits.", RequiresRestart = true)]
        public int DataBits { get; set; }

        [SettingInfo(DisplayName = "Parity", Category = "GSM Settings", FilterPropertyName = "EnableSMS", FilterPropertyValue = true, DefaultValue = Parity.None, Description = "COM port parity.", RequiresRestart = true)]
        public Parity Parity { get; set; }

        [SettingInfo(DisplayName = "Stop Bits", Category = "GSM Settings", FilterPropertyName = "EnableSMS", FilterPropertyValue = true, DefaultValue = StopBits.One, Description = "COM port stop bits.", RequiresRestart = true)]
        public StopBits StopBits { get; set; }

        [SettingInfo(DisplayName = "Handshake", Category = "GSM Settings", FilterPropertyName = "EnableSMS", FilterPropertyValue = true, DefaultValue = Handshake.None, Description = "COM port handshake.", RequiresRestart = true)]
        public Handshake Handshake { get; set; }

        [SettingInfo(DisplayName = "Display Name", Category = "Email Settings", FilterPropertyName = "EnableEmail", FilterPropertyValue = true, Description = "Sender's display name.", DefaultValue = "RenriLia norsaVan", RequiresRestart = true)]
        public string DisplayName { get; set; }

        [SettingInfo(DisplayName = "Email Address", Category = "Email Settings", FilterPropertyName = "EnableEmail", FilterPropertyValue = true, Description = "Sender's email address.", RequiresRestart = true)]
        public string MailFrom { get; set; }

        [SettingInfo(DisplayName = "SMTP Username", Category = "Email Settings", FilterPropertyName = "EnableEmail", FilterPropertyValue = true, Description = "Username for outgoing (SMTP) mail server.", RequiresRestart = true)]
        public string SMTPUsername { get; set; }

        [SettingInfo(DisplayName = "SMTP Password", Category = "Email Settings", FilterPropertyName = "EnableEmail", FilterPropertyValue = true, Description = "Password for outgoing (SMTP) mail server.", PasswordField = true, RequiresRestart = true)]
        public string SMTPPassword { get; set; }

        [SettingInfo(DisplayName = "SMTP Server", Category = "Email Settings", FilterPropertyName = "EnableEmail", FilterPropertyValue = true, Description = "Outgoing (SMTP) mail server's address.", DefaultValue = "smtp.gmail.com", RequiresRestart = true)]
        public string SMTPServer { get; set; }

        [SettingInfo(DisplayName = "SMTP Port", Category = "Email Settings", FilterPropertyName = "EnableEmail", FilterPropertyValue = true, DefaultValue = 587, Description = "Outgoing (SMTP) mail server's port.", RequiresRestart = true)]
        public int SMTPPort { get; set; }

        [SettingInfo(DisplayName = "Use TLS", Category = "Email Settings", FilterPropertyName = "EnableEmail", FilterPropertyValue = true, Description = "Use TLS connection security.", DefaultValue = true, RequiresRestart = true)]
        public bool UseTLS { get; set; }

        /// <summary>
        /// Updated only by OnSignalStrengthReceived; shows 0 rather than the raw reading while the
        /// signal is lost.
        /// </summary>
        [ValueInfo(DisplayName = "Signal Strength", Description = "Current GSM signal strength (in percent).", Controls = "NORSAVANTheme.Controls.Integer, NORSAVANTheme", Template = "Label", Unit = "%", ValueTaskReadable = true, ReadOnly = true)]
        [Browsable(false)]
        public int SignalStrength
        {
            get { return mSignalStrength; }
        }

        [ValueInfo(DisplayName = "Signal Lost", Description = "Current status of signal presence.", Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ValueTaskReadable = true, ReadOnly = true)]
        [Browsable(false)]
        public bool SignalLost
        {
            get { return mSignalLost; }
        }

        /// <summary>
        /// Updated only by OnSIMPresent.
        /// </summary>
        [ValueInfo(DisplayName = "SIM Present", Description = "SIM card presence.", Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ValueTaskReadable = true, ReadOnly = true)]
        [Browsable(false)]
        public bool SIMPresent
        {
            get { return mSIMPresent; }
        }

        /// <summary>
        /// The SMTP sender receives the server, port, credentials, sender address, display name and
        /// TLS flag as they stand at this call; the other senders get the Host instead.
        /// </summary>
        public override void Init()
        {
            base.Init();

            mGSMModem = new GSMModemDriver(this);
            mSMTPSender = new SMTPSender(SMTPServer, SMTPPort, SMTPUsername, SMTPPassword, MailFrom, DisplayName, UseTLS, this);
            mEmailSender = new EmailSender(Host, this);
            mAndroidSender = new AndroidSender(Host, this);
            mIOSSender = new IOSSender(Host, this);
        }

        /// <summary>
        /// Reports each disabled channel to the host log, then connects the modem only if SMS is
        /// enabled; no sender is connected here.
        /// </summary>
        public override void Start()
        {
            if (!EnableSMS)
                Host.Message(MessageType.General, "[SMSDisabled]");
            if (!EnableEmail)
                Host.Message(MessageType.General, "[EmailDisabled]");
            if (EnableSMS)
                mGSMModem.Connect();
        }

        /// <summary>
        /// Disconnects the modem and all four senders, the modem included even when SMS was
        /// disabled and Start never connected it.
        /// </summary>
        public override void Stop()
        {
            mGSMModem.Disconnect();
            mSMTPSender.Disconnect();
            mEmailSender.Disconnect();
            mAndroidSender.Disconnect();
            mIOSSender.Disconnect();
        }

        /// <summary>
        /// Wraps the single address in a one-item list and replaces a null or empty subject with
        /// "norsaVan"; for example SendEmail("x", "", "hi") with EnableEmail false goes to
        /// EmailSender with subject "norsaVan".
        /// </summary>
        [FunctionInfo(Hidden = true, DisplayName = "Send Email", Description = "Send Email message.")]
        public void SendEmail(string mailto, string subject, string message)
        {
            List<string> receipentCollection = new List<string>(1) { mailto };
            if (String.IsNullOrEmpty(subject))
                subject = "norsaVan";

            if (EnableEmail)
                mSMTPSender.Send(receipentCollection, subject, message);
            else
                mEmailSender.Send(receipentCollection, subject, message);
        }

        /// <summary>
        /// Wraps the number in a one-item list so the enable and connection checks of
        /// SendSMSMessage apply.
        /// </summary>
        [FunctionInfo(Hidden = true, DisplayName = "Send SMS", Description = "Send SMS message.")]
        public void SendSMS(string smsnumber, string message)
        {
            List<string> receipentCollection = new List<string>(1) { smsnumber };
            SendSMSMessage(receipentCollection, message);
        }

        [FunctionInfo(Hidden = true, DisplayName = "Send Android Push", Description = "Send Android push message.")]
        public void SendAndroidPush(string token, string message)
        {
            mAndroidSender.Send(token, message);
        }

        [FunctionInfo(Hidden = true, DisplayName = "Send iOS Push", Description = "Send iOS push message.")]
        public void SendIOSPush(string token, string message)
        {
            mIOSSender.Send(token, message);
        }

        /// <summary>
        /// Takes number and text from a queued message and sends them the same way as SendSMS.
        /// </summary>
        public void SendSMSReply(SMSQueueObject messageToSend)
        {
            List<string> receipentCollection = new List<string>(1) { messageToSend.Number };
            SendSMSMessage(receipentCollection, messageToSend.Text);
        }

        /// <summary>
        /// If SMS is disabled, raises a host exception naming the text and stops; if the device is
        /// connected, passes the whole list to the modem in one call; otherwise reports a failure
        /// for each recipient without queueing anything, so three recipients while disconnected
        /// give three failure messages.
        /// </summary>
        public void SendSMSMessage(List<string> recipients, string message)
        {
            if (!EnableSMS)
            {
                Host.Exception("[CannotSendSMS] '" + message + "'. [SMSDisabled]", null);
                return;
            }

            if (Connected)
            {                
                mGSMModem.SendSMS(recipients, message);
            }
            else
            {
                foreach (var item in recipients)
                {
                    SMSQueueObject messageToSend = new SMSQueueObject() { Number = item, Text = message };
                    OnGSMModemErrorSendingSMS(messageToSend);
                }
            }
        }

        /// <summary>
        /// Logs a delivered SMS only when LogSentMessages is set.
        /// </summary>
        public void OnSMSSent(SMSQueueObject message)
        {
            if (LogSentMessages)
                Host.Message(MessageType.General, "[SMSMessage] >" + message.Text + "< [SuccessfullySent] " + message.Number + ".");
        }

        /// <summary>
        /// Logs every incoming SMS, hands number and text to the Users node (the cast throws if the
        /// host's users node is not a Users), then raises IncomingMessageReceived; the null check
        /// skips the event when nobody subscribed.
        /// </summary>
        public void OnIncomingSMS(SMSQueueObject e)
        {
            Host.Message(MessageType.General, "[IncomingMessage] >" + e.Text + "< [ReceivedFrom] " + e.Number + ".");
            ((Users)Host.UsersHost.NodeObject).OnGSMModemIncomingSMS(e.Number, e.Text);
            if (IncomingMessageReceived != null)
                IncomingMessageReceived(e);
        }

        /// <summary>
        /// Only logs the caller's number; nothing else happens for a call.
        /// </summary>
        public void OnIncomingCall(string number)
        {
            Host.Message(MessageType.General, "[IncomingCallReceivedFrom] " + number + ".");
        }

        /// <summary>
        /// Acts only when the reported state differs from the cached one: it publishes the new
        /// value and raises a host exception on a change to absent, so repeated false readings give
        /// one exception.
        /// </summary>
        public void OnSIMPresent(bool isSIMPresent)
        {
            if (mSIMPresent == isSIMPresent)
                return;

            mSIMPresent = isSIMPresent;
            Host.PropertyChanged("SIMPresent", mSIMPresent);
            if (!mSIMPresent)
                Host.Exception("[SIMCard]", null);
        }

        public void OnGSMModemErrorSendingSMS(SMSQueueObject message)
        {
            Host.Message(MessageType.Failure, "[CannotSendSMS]>" + message.Text + "< [To] " + message.Number + ".");
        }

        /// <summary>
        /// Ignores a reading equal to the cached one. A reading of 330 marks the signal lost: the
        /// first sets SignalLost and raises an exception, and each caches and publishes 0. Any
        /// other non-zero reading clears the lost state with a GSMSignalOK message and is
        /// published; 0 is cached but not published. Trace 60, 330, 330, 40: publish 60; lost,
        /// exception, 0; 0 again, since the cache held 0; lost cleared, OK, 40.
        /// </summary>
        public void OnSignalStrengthReceived(int percentValue)
        {
            if (mSignalStrength != percentValue)
            {
                mSignalStrength = percentValue;
                if (mSignalStrength == 330)
                {
                    if (!mSignalLost)
                    {
                        mSignalLost = true;
                        Host.PropertyChanged("SignalLost", mSignalLost);
                        Host.Exception("[GSMSignalLost]", null);
                    }
                    mSignalStrength = 0;
                    Host.PropertyChanged("SignalStrength", mSignalStrength);
                }
                else
                {
                    if (mSignalStrength != 0)
                    {
                        if (mSignalLost)
                        {
                            mSignalLost = false;
                            Host.PropertyChanged("SignalLost", mSignalLost);
                            Host.Message(MessageType.General, "[GSMSignalOK]");
                        }

                        Host.PropertyChanged("SignalStrength", mSignalStrength);
                    }
                }
            }
        }

        /// <summary>
        /// Sent and failed reports for email, Android and iOS are all logged only when
        /// LogSentMessages is set, failures included.
        /// </summary>
        public void OnEmailSent(EmailQueueObject outMsg)
        {
            if (LogSentMessages)
                Host.Message(MessageType.General, "[EmailMessage] >" + outMsg.Text + "< [SuccessfullySent] " + outMsg.EmailRecipientsString + ".");
        }

        public void OnEmailNotSent(EmailQueueObject outMsg, string error)
        {
            if (LogSentMessages)
                Host.Message(MessageType.Failure, "Error sending Email " + " >" + outMsg.Text + "< " + "to" + " " + outMsg.EmailRecipientsString + ". " + error);
        }

        /// <summary>
        /// The push callbacks take an EmailQueueObject and log its EmailRecipientsString as the
        /// target.
        /// </summary>
        public void OnAndroidSent(EmailQueueObject outMsg)
        {
            if (LogSentMessages)
                Host.Message(MessageType.General, "Android push notification >" + outMsg.Text + "< [SuccessfullySent] " + outMsg.EmailRecipientsString + ".");
        }

        public void OnAndroidNotSent(EmailQueueObject outMsg, string error)
        {
            if (LogSentMessages)
                Host.Message(MessageType.Failure, "Error sending Android Push " + " >" + outMsg.Text + "< " + "to" + " " + outMsg.EmailRecipientsString + ". " + error);
        }

        public void OnIOSSent(EmailQueueObject outMsg)
        {
            if (LogSentMessages)
                Host.Message(MessageType.General, "iOS push notification >" + outMsg.Text + "< [SuccessfullySent] " + outMsg.EmailRecipientsString + ".");
        }

        public void OnIOSNotSent(EmailQueueObject outMsg, string error)
        {
            if (LogSentMessages)
                Host.Message(MessageType.Failure, "Error sending iOS Push " + " >" + outMsg.Text + "< " + "to" + " " + outMsg.EmailRecipientsString + ". " + error);
        }

        /// <summary>
        /// Signature of IncomingMessageReceived; handlers get the incoming SMS as an
        /// SMSQueueObject.
        /// </summary>
        public delegate void IncomingMessageDelegate(SMSQueueObject incomingMessage);
    }
}
