/*
 * Runs HTTP requests for a device driver on top of the asynchronous HttpWebRequest API. Queued
 * items reach BaseSend, which starts a GET at once or, for POST and PUT, first obtains the request
 * stream so GetRequestStreamCallback can write the body. Both paths end in GetResponseCallback,
 * which stores the status, headers and body on the HttpQueueObject and hands it to InvokeSent. The
 * inherited WritingComplete handle is waited on and reset before a request starts and set again
 * when it ends, so one request runs at a time; GetImage and GetSynchronousData use the same gate.
 * Timeouts are watched by thread-pool waits that abort the request, and failures are logged
 * through the device and usually lead to Reconnect.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using MelviLix.Log.Data;
using MelviLix.Plugin;

namespace MelviLix.Drivers
{
    /// <summary>
    ///     HTTP client.
    /// </summary>
    public abstract class NORSAVANHttpClient : DriverBase
    {
        /// <summary>
        /// Hosting device, used by the callbacks for debug output and exception reports.
        /// </summary>
        private readonly NodeBaseDevice mDevice;

        /// <summary>
        ///     Rest client constructor.
        /// </summary>
        /// <param name="device">the device object is the hosting hardware class.</param>
        /// <param name="commandDelay">Millisecond delay between commands (0 = no delay).</param>
        protected NORSAVANHttpClient(NodeBaseDevice device, int commandDelay = 0) : base(device, commandDelay)
        {
            mDevice = device;
        }

        /// <summary>
        ///     Sends a http GET, POST or PUT request.
        /// </summary>
        /// <param name="item">
        ///     <see cref="HttpQueueObject" />
        /// </param>
        public void SendRequest(HttpQueueObject item)
        {
            // Exceptions thrown while handing the item over are logged and turned into a reconnect
            // instead of reaching the caller.
            try
            {
                SendCommand(item);
            }
            catch (Exception exc)
            {
                mDevice.DebugException("SendRequest", exc);
                Reconnect();
            }
        }

        /// <summary>
        /// Runs once for each dequeued item. It blocks until the previous request has released
        /// WritingComplete and then resets it. The handle stays reset until a later callback sets
        /// it again.
        /// </summary>
        internal override void BaseSend(QueueItem item)
        {
            WritingComplete.WaitOne();
            WritingComplete.Reset();

            var queueItem = (HttpQueueObject) item;
            var request = queueItem.Request;

            IAsyncResult asyncResult = null;

            // Send request
            if ((queueItem.Method == "GET"))
            {
                // A GET has no body, so the response is requested straight away.
                asyncResult = request.BeginGetResponse(GetResponseCallback, queueItem);
            }
            else if ((queueItem.Method == "POST"))
            {
                // POST and PUT need the body written first. GetRequestStreamCallback writes
                // DataToPost and only then asks for the response.
                asyncResult = request.BeginGetRequestStream(GetRequestStreamCallback, queueItem);
            }
            else if ((queueItem.Method == "PUT"))
            {
                asyncResult = request.BeginGetRequestStream(GetRequestStreamCallback, queueItem);
            }
            else
            {
                // Any other method string goes straight to the response like GET. The
                // null-conditional leaves asyncResult null when there is no request, which skips
                // the timeout watch below.
                asyncResult = request?.BeginGetResponse(GetResponseCallback, queueItem);
            }
            if (asyncResult != null)
            {
                // One-shot wait on the operation's handle. If the operation does not complete
                // within queueItem.Timeout milliseconds, RequestTimeOutCallback receives the
                // request and aborts it.
                ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle,
                    RequestTimeOutCallback, request, queueItem.Timeout, true);
            }
        }

        private void RequestTimeOutCallback(object state, bool timedOut)
        {
            // timedOut is false when the handle was signalled because the operation finished, and
            // nothing is done in that case.
            if (timedOut)
            {
                (state as HttpWebRequest)?.Abort();
                mDevice.WriteDebug(DebugLogSourceType.Exception, "Timeout", "No response.");
                Reconnect();
            }
        }

        /// <summary>
        /// Completes the POST/PUT path. Disposing the stream finishes the body before the response
        /// is requested. The wait for this second phase uses request.Timeout rather than
        /// queueItem.Timeout.
        /// </summary>
        private void GetRequestStreamCallback(IAsyncResult result)
        {
            try
            {
                var queueItem = (HttpQueueObject) result.AsyncState;
                var request = queueItem.Request;
                using (var stream = request.EndGetRequestStream(result))
                {
                    stream.Write(queueItem.DataToPost, 0, queueItem.DataToPost.Length);
                }
                ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(GetResponseCallback,
                    queueItem).AsyncWaitHandle,
                    ResponseTimeOutCallback, request, request.Timeout, true);
            }
            catch (Exception exc)
            {
                mDevice.DebugException("GetRequestStreamCallback", exc);
                Reconnect();
            }
        }

        /// <summary>
        /// Fires when the response phase of a POST or PUT exceeds request.Timeout. Besides
        /// aborting, it sets WritingComplete so the next queued request is not left waiting, and
        /// then calls Resume(0).
        /// </summary>
        private void ResponseTimeOutCallback(object state, bool timedOut)
        {
            if (timedOut)
            {
                (state as HttpWebRequest)?.Abort();
                mDevice.WriteDebug(DebugLogSourceType.Exception, "Timeout", "No stream.");
                WritingComplete.Set();
                Resume(0);
            }
        }

        private void GetResponseCallback(IAsyncResult result)
        {
            // Taken before the try so the WebException handler can put the status code on the same
            // item.
            var queueItem = (HttpQueueObject) result.AsyncState;
            try
            {
                using (var response = (HttpWebResponse) queueItem.Request.EndGetResponse(result))
                {
                    queueItem.StatusCode = response.StatusCode;
                    queueItem.ResponseHeaders = response.Headers;

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var responseStream = response.GetResponseStream())
                        {
                            if (responseStream != null)
                            {
                                responseStream.CopyTo(memoryStream);
                                responseStream.Close();

                                // Move the memory stream to the start.
                                memoryStream.Position = 0;

                                // ToArray copies the whole buffer whatever the Position is, so
                                // ResponseBytes holds the full body. The Position reset above is
                                // what lets the StreamReader read the text from the beginning.
                                queueItem.ResponseBytes = memoryStream.ToArray();

                                using (var sr = new StreamReader(memoryStream))
                                {
                                    var responseString = sr.ReadToEnd();
                                    queueItem.ResponseContent = responseString;
                                    mDevice.WriteDebug(DebugLogSourceType.Read, "Receive", responseString);
                                    sr.Close();
                                }
                            }

                            response.Close();
                        }
                    }
                }
                // The gate is opened before InvokeSent, so a handler that sends again through the
                // gate does not wait on its own request.
                WritingComplete.Set();
                InvokeSent(queueItem);
            }
            catch (WebException exc)
            {
                // Set first, so every outcome of this request frees the gate.
                WritingComplete.Set();
                // A protocol error returned by the server (for example 404 Not Found) is passed to the
                // receive handler with its status code. Other errors make the driver reconnect.
                var response = exc.Response as HttpWebResponse;
                if ((exc.Status == WebExceptionStatus.ProtocolError) && (response != null))
                {
                    // Only the status code is stored here; ResponseContent and ResponseBytes are
                    // not filled for error responses.
                    queueItem.StatusCode = response.StatusCode;
                    InvokeSent(queueItem);
                }
                else
                {
                    mDevice.DebugException("GetResponseCallbackWebException", exc);
                    Reconnect();
                }
                // The error response is closed in both branches to release its connection.
                exc.Response?.Close();
            }
            catch (Exception exc)
            {
                WritingComplete.Set();
                mDevice.DebugException("GetResponseCallback", exc);
                Reconnect();
            }
        }

        /// <summary>
        ///     Gets image
        /// </summary>
        /// <param name="uri">uri of the url.</param>
        /// <param name="credentials">Network credentials</param>
        public byte[] GetImage(string uri, NetworkCredential credentials = null)
        {
            // Fetches a URI synchronously while honouring the same gate as queued requests, so it
            // waits for any request in flight. The read and overall timeouts are 3000 ms. It
            // returns the body bytes, an empty array when there is no response stream, or null
            // after logging any failure.
            try
            {
                WritingComplete.WaitOne();
                WritingComplete.Reset();

                var webRequest = (HttpWebRequest) WebRequest.Create(uri);
                webRequest.ReadWriteTimeout = 3000;
                webRequest.Timeout = 3000;

                if (credentials != null)
                {
                    webRequest.PreAuthenticate = true;
                    webRequest.Credentials = credentials;
                }

                using (var memoryStream = new MemoryStream())
                {
                    using (var resp = (HttpWebResponse) webRequest.GetResponse())
                    {
                        using (var responseStream = resp.GetResponseStream())
                        {
                            if (responseStream != null)
                            {
                                responseStream.CopyTo(memoryStream);
                                resp.Close();
                            }
                        }
                    }

                    WritingComplete.Set();
                    return memoryStream.ToArray();
                }
            }
            catch (Exception exc)
            {
                WritingComplete.Set();
                mDevice.DebugException("GetImage", exc);
                (exc as WebException)?.Response?.Close();
                return null;
            }
        }

        /// <summary>
        ///     Gets a synchronous response for the request. Bypasses queue.
        /// </summary>
        /// <param name="httpQueueObject">Http Queue Object</param>
        /// <param name="ignoreQueue">True bypasses the queue.</param>
        /// <returns>Response from the server as a string</returns>
        public string GetSynchronousData(HttpQueueObject httpQueueObject, bool ignoreQueue = false)
        {
            try
            {
                // With ignoreQueue true the gate is neither waited on nor taken, so this call can
                // run alongside a queued request.
                if (!ignoreQueue)
                {
                    WritingComplete.WaitOne();
                    WritingComplete.Reset();
                }

                var request = httpQueueObject.Request;
                // The request body is always written, so the request must use a method that
                // accepts a body and DataToPost must be set.
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(httpQueueObject.DataToPost, 0, httpQueueObject.DataToPost.Length);
                    stream.Close();
                }

                // Stays empty when the response has no stream.
                var returnString = "";
                using (var httpWebResponse = request.GetResponse())
                {
                    using (var responseStream = httpWebResponse.GetResponseStream())
                    {
                        if (responseStream != null)
                        {
                            using (var sr = new StreamReader(responseStream))
                            {
                                returnString = sr.ReadToEnd();
                            }
                        }
                    }
                }
                if (!ignoreQueue)
                {
                    WritingComplete.Set();
                }
                return returnString;
            }
            catch (Exception exc)
            {
                WritingComplete.Set();
                mDevice.DebugException("GetSynchronousData", exc);
                (exc as WebException)?.Response?.Close();
                // Null on failure, which tells it apart from the empty string returned for a
                // response without a body.
                return null;
            }
        }
    }
}
