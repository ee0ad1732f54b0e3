/*
 * Holds shared constants and helpers for discovery messages: two fixed identifiers, a request port
 * and a response port, integer packing with BitConverter, and conversion between objects and
 * BinaryFormatter bytes. Reading uses a binder that limits which types can come back. Both
 * conversions return null on any failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization;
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

        /// <summary>
        /// BitConverter uses the host's byte order, so sender and receiver must share it. The array
        /// needs four bytes from the given position, or CopyTo throws.
        /// </summary>
        public static void WriteIntToByteArray(byte[] array, int position, int value)
        {
            BitConverter.GetBytes(value).CopyTo(array, position);
        }

        public static int ReadIntFromByteArray(byte[] array, int startPosition)
        {
            return BitConverter.ToInt32(array, startPosition);
        }

        private sealed class DiscoveryBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the name without throwing and returns the type only if it comes from this
            /// assembly, is a primitive or string, or is an array of primitives or strings.
            /// Anything else, including a name that cannot be resolved, throws
            /// SerializationException, which ByteArrayToObject turns into null.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && (type.Assembly == typeof(ServerDiscoveryCommon).Assembly || type.IsPrimitive || type == typeof(string)
                    || (type.IsArray && (type.GetElementType().IsPrimitive || type.GetElementType() == typeof(string)))))
                    return type;
                throw new SerializationException("Type not allowed: " + typeName);
            }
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
                    bf.Binder = new DiscoveryBinder();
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
