/*
 * Queues email messages and sends them one queue item at a time, each on a newly created thread,
 * through the NORSAVANService SOAP client. Send stores the recipients, subject and text in an
 * EmailQueueObject and enqueues it. ProcessCommandQueue starts a worker only while mIsSending is
 * false. When the worker finishes, it clears the flag and calls ProcessCommandQueue again, which
 * drains the queue in FIFO order. One combined result per queue item goes to Messaging, and
 * exceptions go to the host.
 */
namespace DorroFen.Drivers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading;
    using MelviLix;
    using MelviLix.NORSAVANService;
    using MelviLix.Cloud;
    using MelviLix.Data;
    using MelviLix.Helpers;
    using DorroFen.Helpers;

    internal class EmailSender
    {
        /// <summary>
        /// Pending EmailQueueObject items; besides the Queue.Synchronized wrapper, every access
        /// here also locks SyncRoot.
        /// </summary>
        private readonly Queue mCommandQueue;
        /// <summary>
        /// Set while a worker holds a message; the gate that ProcessCommandQueue checks before
        /// starting the next worker.
        /// </summary>
        private bool mIsSending;
        private Thread mSendingThread;

        private readonly NodeHost mHost;
        private Messaging mMessaging;

        public EmailSender(NodeHost host, Messaging messaging)
        {
            mHost = host;
            mMessaging = messaging;

            mCommandQueue = Queue.Synchronized(new Queue());
        }

        /// <summary>
        /// Clears only messages not yet started; a worker that is already sending finishes and
        /// still reports.
        /// </summary>
        public void Disconnect()
        {
            lock (mCommandQueue.SyncRoot)
            {
                mCommandQueue.Clear();
            }
        }

        /// <summary>
        /// The caller's list object is stored as AddressBook, not copied, and is read later on the
        /// worker thread.
        /// </summary>
        public void Send(List<string> persons, string subject, string message)
        {
            EmailQueueObject sendMessage = new EmailQueueObject();

            sendMessage.AddressBook = persons;
            sendMessage.Subject = subject;
            sendMessage.Text = message;

            SendEmailMessage(sendMessage);
        }

        private void SendEmailMessage(EmailQueueObject smsAndEmailMessage)
        {
            lock (mCommandQueue.SyncRoot)
            {
                mCommandQueue.Enqueue(smsAndEmailMessage);
            }
            ProcessCommandQueue();
        }

        private void ProcessCommandQueue()
        {
            if (!mIsSending)
            {
                lock (mCommandQueue.SyncRoot)
                {
                    if (mCommandQueue.Count > 0)
                    {
                        object m = mCommandQueue.Dequeue();
                        mSendingThread = new Thread(SendEmailMessageToSMTPServer);
                        // Set before Start so that the worker's finally block, which clears it,
                        // always runs after this assignment.
                        mIsSending = true;
                        mSendingThread.Start(m);
                    }
                }
            }
        }

        private void SendEmailMessageToSMTPServer(object objSmsAndEmailMessage)
        {
            EmailQueueObject queueObject = (EmailQueueObject)objSmsAndEmailMessage;

            // A message with no recipients is skipped, and the queue still moves on to the next
            // message.
            if (queueObject.AddressBook.Count == 0)
            {
                mIsSending = false;
                ProcessCommandQueue();
                return;
            }

            try
            {
                License2 license = mHost.Server.GetLicense();
                int id = license.ID;
                string machineId = license.MachineID;
                using (var norsavanService = new NORSAVANServiceSoapClient(BridgeUrl.GetBinding(5), new EndpointAddress(Building.BridgeUrl + "WebService/NORSAVANService.asmx")))
                {
                    // The service takes one address per call, so each address in AddressBook is sent
                    // in turn; the first refusal is the result reported.
                    SendMessageResult res = null;
                    foreach (string address in queueObject.AddressBook)
                    {
                        var sent = norsavanService.SendEmail(id, machineId, address, queueObject.Subject, queueObject.Text);
                        if (res == null || res.Success)
                            res = sent;
                    }
                    // A single refusal marks the whole item as not sent, even if other addresses
                    // in it were accepted; for example, results ok, refused, ok report the
                    // refusal's Status.
                    if (res.Success)
                    {
                        mMessaging.OnEmailSent(queueObject);
                    }
                    else
                    {
                        mMessaging.OnEmailNotSent(queueObject, res.Status);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and the item is dropped, with no retry and no
                // OnEmailNotSent callback; addresses sent before the failure are not reported.
                mHost.Exception("Error sending email message.", e);
            }
            finally
            {
                // Runs on every path, so the next queued item is started from this worker before
                // it exits.
                mIsSending = false;
                ProcessCommandQueue();
            }
        }
    }
}
