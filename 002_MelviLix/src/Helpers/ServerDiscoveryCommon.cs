using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace MelviLix.Helpers
{
    public static class ServerDiscoveryCommon
    {
        public static readonly Int32 REQUESTIDENTIFIER = -1477936365;
        public static readonly Int32 RESPONSEIDENTIFIER = 388195803;

        public const int REQUESTPORT = 11314;
        public const int RESPONSEPORT = 11315;

        public static void WriteIntToByteArray(byte[] array, int position, int value)
        {
            BitConverter.GetBytes(value).CopyTo(array, position);
        }

        public static int ReadIntFromByteArray(byte[] array, int startPosition)
        {
            return BitConverter.ToInt32(array, startPosition);
        }

        public static byte[] ObjectToByteArray(Object sourceObject)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(ms, sourceObject);
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Object ByteArrayToObject(byte[] source)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(source))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    ms.Position = 0;
                    return bf.Deserialize(ms);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
