using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.ServiceModel;
using System.IO;
using System.Threading;
using System.Globalization;
using MelviLix.ValueTypes;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Java Script Serializer
    /// </summary>
    public static class JSSer
    {
        /// <summary>
        /// Get ticks from a date time
        /// </summary>
        /// <param name="time">Time</param>
        /// <returns>Ticks</returns>
        public static long GetJSTicks(DateTime time)
        {
            // Milliseconds since 1970-01-01, ignoring DateTime.Kind and truncating toward zero.
            // For example, 1970-01-02 00:00 gives 86400000, and earlier times are negative.
            return (long)(time.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds);
        }

        /// <summary>
        /// Serialize a object to Json
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>String with Json formated object. On error an empty string</returns>
        public static string Serialize(object obj)
        {
            try
            {
                //Set serializer with a maximum length, default JavaScriptSerializer length is to short
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // 100,000,000 characters.
                serializer.MaxJsonLength = 100000000;

                return serializer.Serialize(obj);
            }
            catch (Exception)
            {
            }

            // A failed serialization gives an empty string, not an exception.
            return "";
        }

        /// <summary>
        /// Serialize a string to a object with CultureInfo.InvariantCulture
        /// </summary>
        /// <param name="json">Json formated string</param>
        /// <param name="type">Object type</param>
        /// <returns>Deserialized object</returns>
        public static object Deserialize(string json, Type type)
        {
            //Get current culture
            CultureInfo cul = Thread.CurrentThread.CurrentCulture;

            // The invariant culture is used while parsing and is restored in finally, even on
            // failure.
            try
            {
                //Set to invariant culture
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                //Set serializer with a maximum length, default JavaScriptSerializer length is to short
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                serializer.MaxJsonLength = 100000000;

                //Special handling for CMString because it has no default constructor
                if (type == typeof(CMString))
                {
                    // A CMString is built from the JSON string value.
                    return new CMString((string)serializer.Deserialize(json, typeof(string)));
                }

                //Deserialize
                return serializer.Deserialize(json, type);
            }
            catch (Exception)
            {
                // Any error gives a new default instance. A type without a parameterless
                // constructor makes this throw.
                return Activator.CreateInstance(type);
            }
            finally
            {
                //Set culture back to current culture
                Thread.CurrentThread.CurrentCulture = cul;
            }
        }

        /// <summary>
        /// Serialize an object into a Json encoded stream
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>Stream with Json encoded text</returns>
        public static Stream SerializeStreamJ(object obj)
        {
            //Get string with Json
            string resultString = Serialize(obj);

            //Convert to UTF8 bytes
            Byte[] resultBytes = Encoding.UTF8.GetBytes(resultString);

            //Create a stream from bytes
            MemoryStream resultStream = new MemoryStream(resultBytes);

            //Check if a operation context
            if (OperationContext.Current != null)
            {
                //On complete event
                OperationContext.Current.OperationCompleted += delegate
                {
                    //Remove stream
                    resultStream.Dispose();
                };
            }

            // Inside a WCF operation the stream is disposed when the operation completes. Outside
            // one, the caller owns it. It starts at position 0.
            return resultStream;
        }

        /// <summary>
        /// Deserializes a stream to a defined type
        /// </summary>
        /// <param name="str">Stream to deserialize</param>
        /// <param name="type">Type of resulting object</param>
        /// <returns>Deserialized object of type</returns>
        public static object DeserializeStream(Stream str, Type type)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                // Reads from the current position to the end as UTF-8. The input stream is not
                // disposed here.
                str.CopyTo(memStream);
                return JSSer.Deserialize(System.Text.UTF8Encoding.UTF8.GetString(memStream.ToArray()), type);
            }
        }
    }
}
