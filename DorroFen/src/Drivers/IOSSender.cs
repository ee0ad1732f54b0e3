/*
 * Queues iOS push notifications and sends them one at a time through the NORSAVANService SOAP
 * client, each send on a new thread. Send turns a token and text into an EmailQueueObject and
 * enqueues it. ProcessCommandQueue starts a worker only while mIsSending is false. The worker's
 * finally block resets the flag and calls ProcessCommandQueue again, so the queue drains in FIFO
 * order. Outcomes go back through the Messaging iOS callbacks, and exceptions are passed to the
 * host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using MelviLix;
using MelviLix.NORSAVANService;
using MelviLix.Data;
using MelviLix.Helpers;
using DorroFen.Helpers;

namespace DorroFen.Drivers
{
    class IOSSender
    {
        /// <summary>
        /// Pending notifications; wrapped by Queue.Synchronized, and every access here also locks
        /// SyncRoot.
        /// </summary>
        private readonly Queue mCommandQueue;
        /// <summary>
        /// Set while a worker thread holds a message; checked by ProcessCommandQueue before it
        /// starts another worker.
        /// </summary>
        private bool mIsSending;
        private Thread mSendingThread;

        private readonly NodeHost mHost;
        private Messaging mMessaging;


        public IOSSender(NodeHost host, Messaging messaging)
        {
            mHost = host;
            mMessaging = messaging;

            mCommandQueue = Queue.Synchronized(new Queue());
        }

        /// <summary>
        /// Removes only pending notifications; one already given to a worker is still sent and
        /// reported.
        /// </summary>
        public void Disconnect()
        {
            lock (mCommandQueue.SyncRoot)
            {
                mCommandQueue.Clear();
            }
        }

        /// <summary>
        /// Returns without waiting; the token is the only AddressBook entry, and Subject stays
        /// unset.
        /// </summary>
        public void Send(string token, string message)
        {
            EmailQueueObject sendMessage = new EmailQueueObject();

            var sendToPeople = new List<string>();
            sendToPeople.Add(token);

            sendMessage.AddressBook = sendToPeople;
            sendMessage.Text = message;

            EnqueueMessage(sendMessage);
        }

        private void EnqueueMessage(EmailQueueObject smsAndEmailMessage)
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
                        mSendingThread = new Thread(SendPushNotification);
                        // Set before Start so that the worker's finally block, which clears it,
                        // cannot run first and leave it true.
                        mIsSending = true;
                        mSendingThread.Start(m);
                    }
                }
            }
        }

        private void SendPushNotification(object objSmsAndEmailMessage)
        {
            EmailQueueObject queueObject = (EmailQueueObject) objSmsAndEmailMessage;
            
            // An empty address list is skipped, but the queue still advances so that later
            // notifications are not held up.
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
                    // Only AddressBook[0] is sent, which is the single token that Send put there.
                    var res = norsavanService.SendNotificationiOS(id, machineId, queueObject.AddressBook[0], queueObject.Text);
                    if (res.Success)
                    {
                        mMessaging.OnIOSSent(queueObject);
                    }
                    else
                    {
                        mMessaging.OnIOSNotSent(queueObject, res.Status);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and the notification is dropped, with no retry and no
                // OnIOSNotSent call.
                mHost.Exception("Error sending iOS push notification.", e);
                
            }
            finally
            {
                // Runs whatever the outcome, and starts the next queued notification from this
                // thread.
                mIsSending = false;
                ProcessCommandQueue();
            }
        }

    }
}
