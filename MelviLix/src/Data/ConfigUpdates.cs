/*
 * Serializable bundle of changes for a configuration client: errors, changed values and
 * properties, node lists split by kind of change, undo and redo text, and logs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MelviLix.Helpers;

namespace MelviLix.Data
{
    [Serializable]
    public class ConfigUpdates
    {
        public string Status { get; set; }
        public List<ErrorUpdateClass> ErrorUpdates { get; set; }
        public List<PropertyUpdateClass> ValueUpdates { get; set; }
        public List<string> NodeUpdates { get; set; }
        public bool LicenseError { get; set; }
        public bool NewUpdates { get; set; }
        /// <summary>
        /// An untyped Hashtable, so readers must cast its keys and values.
        /// </summary>
        public Hashtable Logs { get; set; }
        public string UndoText { get; set; }
        public string RedoText { get; set; }
        public List<PropertyUpdateClass> PropertyUpdates { get; set; }
        public List<string> NodeFileUpdates { get; set; }
        public List<string> NodeIconUpdates { get; set; }
        public List<string> NodeColorUpdates { get; set; }
        public List<string> NodeControlUpdates { get; set; }
    }
}
