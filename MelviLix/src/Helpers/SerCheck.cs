/*
 * Reports whether a SerializationInfo holds an entry with this name and exactly this type, so a
 * subtype gives false. The scan runs to the end even after a match.
 */
using System;
using System.Runtime.Serialization;

namespace MelviLix.Helpers
{
    public static class SerCheck
    {
        public static bool HasValue(SerializationInfo info, string valueName, Type type)
        {
            bool outcome = false;
            SerializationInfoEnumerator newEnum = info.GetEnumerator();
            while (newEnum.MoveNext())
            {
                SerializationEntry entry = newEnum.Current;
                if (entry.Name == valueName && entry.ObjectType == type)
                {
                    outcome = true;
                }
            }
            return outcome;
        }
    }
}
