/*
 * Password hashing and comparison helpers. EncryptPassword hashes the UTF-8 bytes of a string with
 * MD5 or SHA384, depending on a local method value. PasswordsMatch compares two byte arrays, and
 * StringToByteArray turns a hex string into bytes.
 */
using System.Security.Cryptography;
using System.Text;
using System.Globalization;
using System;

namespace MelviLix.Helpers
{
    /// <summary>
    ///     Password utilities
    /// </summary>
    public static class PassFunctions
    {
        /// <summary>
        ///     Hashes a password, optionally salted.
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="password">Password</param>
        /// <returns></returns>
        public static byte[] EncryptPassword(string userName, string password)
        {
            //encoding method 1 = MD5
            //encoding method 2 = SHA384
            var encodingMethod = 0;

            string strToHash;

            // encodingMethod is 0 here, so only the password is hashed and the MD5 branch below is
            // taken, giving a 16-byte result.
            switch (encodingMethod)
            {
                case 0:
                    strToHash = password;
                    break;
                case 1:
                    strToHash = userName.ToLower() + password;
                    break;
                case 2:
                    strToHash = Convert.ToBase64String(new byte[] {0x00, 0x00, 0x00, 0x00}) +
                                Convert.ToBase64String(new byte[] {0x00, 0x00, 0x00, 0x00}) +
                                userName.ToLower() + password;
                    break;
                default:
                    strToHash = password;
                    break;
            }

            byte[] data = new UTF8Encoding().GetBytes(strToHash);
            byte[] hash;

            // Only method 2 selects SHA384, which gives a 48-byte hash; every other value uses
            // MD5.
            if (encodingMethod == 2)
            {
                using (var shA384 = new SHA384Managed())
                {
                    hash = shA384.ComputeHash(data);
                }
            }
            else
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    hash = md5.ComputeHash(data);
                }
            }

            return hash;
        }

        /// <summary>
        ///     Compares password bytes to determine if they are a match.
        /// </summary>
        /// <param name="psswd1">Hash password 1</param>
        /// <param name="psswd2">Hashed password 2</param>
        /// <returns></returns>
        public static bool PasswordsMatch(byte[] psswd1, byte[] psswd2)
        {
            try
            {
                // Arrays of different length never match. For equal lengths every byte pair is
                // XORed into diff, so any difference leaves a nonzero bit. The loop never stops
                // early.
                if (psswd1.Length != psswd2.Length)
                {
                    return false;
                }
                var diff = 0;
                for (var i = 0; i < psswd1.Length; i++)
                {
                    diff |= psswd1[i] ^ psswd2[i];
                }
                return diff == 0;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
        }

        public static byte[] StringToByteArray(string text)
        {
            // Each pair of hex digits becomes one byte; for example "0A1F" gives {0x0A, 0x1F}. The
            // text needs an even length, because an odd one makes text[i + 1] read past the end
            // and throw.
            var bytes = new byte[text.Length/2];
            for (var i = 0; i < text.Length; i += 2)
            {
                bytes[i/2] = byte.Parse(text[i] + text[i + 1].ToString(), NumberStyles.HexNumber);
            }
            return bytes;
        }
    }
}
