/*
 * Byte-array and object helpers: element-wise array comparison, chunked stream copying, and deep
 * copies made by round-tripping an object through BinaryFormatter in memory. ChangeObjectType uses
 * the same round trip with ObjectTypeConverter as binder, so data serialized from one type is
 * deserialized as another.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace MelviLix.Helpers
{
    public class ByteArrayUtil
    {
        /// <summary>
        /// Returns false when either array is null, so two null arrays are not equal. Otherwise the
        /// lengths must match and each byte is compared; for example {1,2} against {1,3} fails at
        /// index 1.
        /// </summary>
        public static bool Compare(byte[] b1, byte[] b2)
        {
            if (b1 == null || b2 == null)
            {
                return false;
            }
            if (b1.Length != b2.Length)
            {
                return false;
            }
            for (var i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Produces a deep copy of the whole object graph; obj must be serializable or Serialize
        /// throws. Resetting Position rewinds the stream so Deserialize reads what was just
        /// written.
        /// </summary>
        public static object GetObjectClone(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            object clone;

            using (Stream stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter
                {
                    TypeFormat = FormatterTypeStyle.TypesWhenNeeded,
                    FilterLevel = TypeFilterLevel.Low
                };

                formatter.Serialize(stream, obj);
                stream.Position = 0;
                clone = formatter.Deserialize(stream);
            }

            return clone;
        }

        /// <summary>
        /// Copies in 8192-byte chunks until Read returns 0, starting at the current position of
        /// input. Neither stream is closed or rewound.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            var buffer = new byte[8192];
            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// Converts an object of one type to another (assumes the types are compatible)
        /// </summary>
        /// <param name="obj">Object of initial type</param>
        /// <param name="newType">New type</param>
        /// <returns>Object of the new type</returns>
        public static object ChangeObjectType(object obj, Type newType)
        {
            // The new type receives the serialized members of the old one by name, so both types
            // need matching serialized members.
            if (obj == null)
            {
                return null;
            }
            object returnObj;
            using (Stream stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter
                {
                    TypeFormat = FormatterTypeStyle.TypesWhenNeeded,
                    FilterLevel = TypeFilterLevel.Low,
                    Binder = new ObjectTypeConverter(obj.GetType(), newType)
                };

                formatter.Serialize(stream, obj);
                stream.Position = 0;
                returnObj = formatter.Deserialize(stream);
            }

            return returnObj;
        }
    }

    public class ObjectTypeConverter : SerializationBinder
    {
        private readonly Type mOldType;
        private readonly Type mNewType;

        public ObjectTypeConverter(Type oldType, Type newType)
        {
            mOldType = oldType;
            mNewType = newType;
        }

        /// <summary>
        /// Called for type names found in the stream. The name is resolved and, if it is the old
        /// type, the new type is returned in its place, so nested instances of the old type are
        /// converted too.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            var oldType = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            if (oldType == mOldType)
            {
                return mNewType;
            }
            return oldType;
        }
    }
}
