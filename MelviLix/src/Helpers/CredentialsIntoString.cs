using System;
using System.Security.Cryptography;
using MelviLix.Drivers;

namespace MelviLix.Helpers
{
    /// <summary>
    ///     Insert credentials into a string
    /// </summary>
    public static class CredentialsIntoString
    {
        /// <summary>
        ///     Inserts credentials into a string
        /// </summary>
        /// <param name="message">Message as a string</param>
        /// <param name="userName">Username to insert</param>
        /// <param name="password">Password to insert</param>
        /// <param name="ip">IP address to insert</param>
        /// <param name="wanIp">WAN IP address to insert</param>
        /// <returns></returns>
        public static string BuildString(string message, string userName, string password, string ip, string wanIp)
        {
            // A null message gives an empty string. A placeholder whose value is null or empty
            // stays in the text unchanged.
            if (message == null)
            {
                return "";
            }
            var fullMsg = message;
            // Replacements run in order, so text inserted earlier is itself searched. For example,
            // a user name containing %p gets the password put into it.
            if ((fullMsg.Contains("%u"))
                && (!string.IsNullOrEmpty(userName)))
            {
                fullMsg = fullMsg.Replace("%u", userName);
            }
            if ((fullMsg.Contains("%p"))
                && (!string.IsNullOrEmpty(password)))
            {
                fullMsg = fullMsg.Replace("%p", password);
            }
            if ((fullMsg.Contains("%ip"))
                && (!string.IsNullOrEmpty(ip)))
            {
                fullMsg = fullMsg.Replace("%ip", ip);
            }
            if ((fullMsg.Contains("%wip"))
                && (!string.IsNullOrEmpty(wanIp)))
            {
                fullMsg = fullMsg.Replace("%wip", wanIp);
            }
            return fullMsg;
        }
    }
}
