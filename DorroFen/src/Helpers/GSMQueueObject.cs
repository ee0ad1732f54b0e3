/*
 * Defines driver queue items. A GSMQueueObject holds a named request converted to ASCII bytes with
 * CR LF appended, optionally paired with the SMS number and text it serves.
 */
using System;
using System.Text;
using MelviLix.Drivers;

namespace DorroFen.Helpers
{
    public class GSMQueueObject: QueueItem
    {
        public SMSQueueObject SMSObject;
        public override string Name { get; }
        public override byte[] Data { get; }

        public GSMQueueObject(String name, String request, SMSQueueObject smsObject)
        {
            Name = name;
            // Encoding.ASCII replaces any non-ASCII character in the request with '?'. The request
            // "AT" becomes the four bytes of "AT\r\n".
            Data = Encoding.ASCII.GetBytes(request + "\r\n");
            SMSObject = smsObject;
        }

        public GSMQueueObject(String name, String request)
        {
            Name = name;
            Data = Encoding.ASCII.GetBytes(request + "\r\n");
            SMSObject = null;
        }
    }

    public class SMSQueueObject
    {
        public string Number;
        public string Text;
    }
}
