/*
 * Validates node names. It checks for duplicates among a host's direct children, derives a free
 * name by appending a number, and rejects names that are blank or contain a backslash or tilde.
 */
using System;
using MelviLix.Data;

namespace MelviLix.Helpers
{
    public static class ConfigurationValidators
    {
        public static bool CheckIfObjectAlreadyExists(NodeHost parent, string newName)
        {
            foreach (var child in parent.Nodes)
            {
                if (child.Name == newName)
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetUniqueName(NodeHost mHost, string displayName)
        {
            var currName = displayName;
            var i = 0;

            // For example, if "Lamp" and "Lamp (1)" both exist, the loop returns "Lamp (2)". The
            // comparison is case-sensitive and covers direct children only.
            while (CheckIfObjectAlreadyExists(mHost, currName))
            {
                i++;
                currName = displayName + " (" + i + ")";
            }
            return currName;
        }

        /// <summary>
        ///     Check the node name to see if it contains any illegal characters.
        /// </summary>
        /// <param name="objectName">Object name</param>
        /// <returns></returns>
        public static bool CheckIfObjectContainsIllegalChars(string objectName)
        {
            // Only the exact empty string or a single space counts as blank. Null passes every
            // test and returns false.
            if (objectName == string.Empty || objectName == " ")
            {
                return true;
            }

            if (!string.IsNullOrEmpty(objectName) && objectName.IndexOf('\\') > -1)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(objectName) && objectName.IndexOf('~') > -1)
            {
                return true;
            }
            return false;
        }
    }
}
