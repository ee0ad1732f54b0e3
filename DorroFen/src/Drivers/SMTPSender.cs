/*
 * Queues email messages and sends them one at a time, each on its own new thread with a fresh
 * SmtpClient. Send wraps recipients, subject and text into an EmailQueueObject and enqueues it.
 * ProcessCommandQueue starts a thread only while mIsSending is false, and the thread's finally
 * block clears the flag and calls ProcessCommandQueue again, so the queue drains one message after
 * another. Success and failures are reported to the Messaging device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading;
using DorroFen.Helpers;

namespace DorroFen.Drivers
{
    internal class SMTPSender
    {
        private SmtpClient mSMTPClient = null;
        /// <summary>
        /// Synchronized queue, also locked on SyncRoot so that the count check and the dequeue
        /// happen together.
        /// </summary>
        private Queue mCommandQueue;
        /// <summary>
        /// Set before a sending thread starts and cleared when it ends; while set, new messages
        /// only wait in the queue.
        /// </summary>
        private bool mIsSending = false;
        private Thread mMailSendingThread;

        private Messaging mDevice;

        [Browsable(false)]
        public string SMTPServer { get; set; }

        [Browsable(false)]
        public int SMTPPort { get; set; }

        [Browsable(false)]
        public string SMTPUsername { get; set; }

        [Browsable(false)]
        public string SMTPPassword { get; set; }

        [Browsable(false)]
        public string MailFrom { get; set; }

        [Browsable(false)]
        public string DisplayName { get; set; }

        [Browsable(false)]
        public bool UseTLS { get; set; }

        public SMTPSender(string SMTPServer, int SMTPPort, string SMTPUsername, string SMTPPassword, string mailFrom, string displayName, bool useTLS, Messaging messaging)
        {
            mDevice = messaging;
            this.SMTPServer = SMTPServer;
            this.SMTPPort = SMTPPort;
            this.SMTPUsername = SMTPUsername;
            this.SMTPPassword = SMTPPassword;
            this.MailFrom = mailFrom;
            this.DisplayName = displayName;
            this.UseTLS = useTLS;
            mCommandQueue = Queue.Synchronized(new Queue());
        }

        /// <summary>
        /// Drops queued messages; a send already running on its thread still finishes and reports.
        /// </summary>
        public void Disconnect()
        {
            lock (mCommandQueue.SyncRoot)
                mCommandQueue.Clear();

            mSMTPClient = null;
        }

        public void Send(List<string> persons, string subject, string message)
        {
            EmailQueueObject email = new EmailQueueObject();
            email.AddressBook = persons;
            email.Subject = subject;
            email.Text = message;
            SendEmailMessage(email);
        }

        private void SendEmailMessage(EmailQueueObject smsAndEmailMessage)
        {
            lock (mCommandQueue.SyncRoot)
                mCommandQueue.Enqueue(smsAndEmailMessage);

            ProcessCommandQueue();
        }

        /// <summary>
        /// Starts at most one message per call; the next one is started from the finished thread.
        /// </summary>
        private void ProcessCommandQueue()
        {
            if (mIsSending)
                return;

            lock (mCommandQueue.SyncRoot)
            {
                if (mCommandQueue.Count > 0)
                {
                    object smsAndEmailMessage;
                    smsAndEmailMessage = mCommandQueue.Dequeue();
                    mMailSendingThread = new Thread(new ParameterizedThreadStart(SendEmailMessageToSMTPServer));
                    mIsSending = true;
                    mMailSendingThread.Start(smsAndEmailMessage);
                }
            }
        }

        /// <summary>
        /// Runs on the sending thread.
        /// </summary>
        private void SendEmailMessageToSMTPServer(object objSmsAndEmailMessage)
        {
            EmailQueueObject SMSandEmailPack = (EmailQueueObject)objSmsAndEmailMessage;

            // A message with no recipients is skipped without any report, and the next one is
            // started.
            if (SMSandEmailPack.AddressBook.Count == 0)
            {
                mIsSending = false;
                ProcessCommandQueue();
                return;
            }

            string message = SMSandEmailPack.Text;

            try
            {
                // A new client per message with a 15-second timeout; credentials are set only when
                // a username is given.
                mSMTPClient = new SmtpClient(SMTPServer, SMTPPort) { Timeout = 15000 };

                if (!String.IsNullOrEmpty(SMTPUsername))
                    mSMTPClient.Credentials = new NetworkCredential(SMTPUsername, SMTPPassword);

                mSMTPClient.EnableSsl = UseTLS;
                MailAddress mailFrom = new MailAddress(MailFrom, DisplayName);
                MailMessage mail = new MailMessage();
                // The body is sent as HTML if it contains anything shaped like a tag: "<b>"
                // matches, while "a < b" or "<>" does not.
                mail.IsBodyHtml = Regex.Match(message, @".*\<[^>]+>.*").Success;
                mail.From = mailFrom;

                foreach (string person in SMSandEmailPack.AddressBook)
                    mail.To.Add(person);

                mail.Subject = SMSandEmailPack.Subject;
                mail.Body = message;
                mSMTPClient.Send(mail);
                mDevice.OnEmailSent(SMSandEmailPack);
            }
            catch (ArgumentNullException ex)
            {
                // An ArgumentNullException from building or sending the mail is reported as a
                // blank MailTo field.
                mDevice.DeviceException("Could not send the email message '" + SMSandEmailPack.Text + "'. Check configuration, MailTo field is blank.", ex);
            }
            catch (SmtpException ex)
            {
                // SMTP failures produce two reports: first the server or login message, then the
                // recipients.
                mDevice.DeviceException("The connection to the SMTP server " + SMTPServer + " failed or the username and/or password for the SMTP server are incorrect.", ex);
                mDevice.DeviceException("Could not send the email message to: '" + SMSandEmailPack.EmailRecipientsString + "'.");
            }
            catch (ArgumentOutOfRangeException ex)
            {
                mDevice.DeviceException("Could not send the email message to: '" + SMSandEmailPack.EmailRecipientsString + "' - no recipients defined.", ex);
            }
            catch (Exception ex)
            {
                mDevice.DeviceException("Could not send the email message to: '" + SMSandEmailPack.EmailRecipientsString + "' - check email settings in configuration.", ex);
            }
            finally
            {
                // Runs after success or any failure, so one failed message never stalls the queue.
                mSMTPClient = null;
                mIsSending = false;
                ProcessCommandQueue();
            }
        }
    }
}
