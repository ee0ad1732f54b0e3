/*
 * Holds an integer selection (Mode) with a list of value/text items that give it display text, and
 * can be serialized and edited through a custom editor and type converter. ToString, GetName and
 * GetItem each look up Mode in StatusValues. When deserializing, Mode is read first, then any
 * Descriptions string list is turned into numbered items, then any stored StatusValues list
 * replaces those items.
 */
using MelviLix.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;

namespace MelviLix.ValueTypes {

    [Serializable()]
    [Editor("DorroFen.TypeEditors.NORSAVANEnumSelector, DorroFen", typeof(UITypeEditor))]
    [TypeConverter(typeof(NORSAVANEnumTypeConverter))]
    public class NORSAVANEnum : ISerializable{

        /// <summary>
        /// Both constructors call this, so StatusValues is never null before a lookup or
        /// CreateFromList runs.
        /// </summary>
        void Initialize() {
            Mode = 0;
            StatusValues = new List<EnumItem>();
        }

        public NORSAVANEnum() {
            Initialize();
        }
        public NORSAVANEnum(SerializationInfo info, StreamingContext ctxt) {
            Initialize();
            // If a read throws, the values set before the failure are kept and the rest stay at
            // their defaults.
            try {
                Mode = info.GetInt32("Mode");
                if (SerCheck.HasValue(info, "Descriptions", typeof(List<string>))) {
                    List<string> lst = (List<string>)info.GetValue("Descriptions", typeof(List<string>));
                    CreateFromList(lst);
                }
                if (SerCheck.HasValue(info, "StatusValues", typeof(List<EnumItem>))) {
                    StatusValues = (List<EnumItem>)info.GetValue("StatusValues", typeof(List<EnumItem>));
                }
            }catch(Exception) {
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
            info.AddValue("Mode", Mode);
            info.AddValue("StatusValues", StatusValues);
        }

        public int Mode { get; set; }
        public List<EnumItem> StatusValues { get; set; }

        public override string ToString() {
            // When no item matches, for example with Mode 7, the result is "Unknown (7)".
            EnumItem item = StatusValues.FirstOrDefault((x) => x.Value == Mode);
            if (item != null) {
                return item.ToString();
            } else {
                return "Unknown (" + Mode + ")";
            }
        }

        /// <summary>
        /// Only Mode is compared, so two instances with different item lists but the same Mode are
        /// equal.
        /// </summary>
        public override bool Equals(object o) {
            if(o is NORSAVANEnum) {
                return ((NORSAVANEnum)o).Mode.Equals(Mode);
            }
            return false;
        }

        /// <summary>
        /// Returns the text of the first item whose value equals Mode, or an empty string if none
        /// matches.
        /// </summary>
        public string GetName() {
            foreach(EnumItem item in StatusValues) {
                if(item.Value==Mode) {
                    return item.Text;
                }
            }
            return "";
        }

        /// <summary>
        /// Each value is the string's position in the list, so ["Off","On"] becomes items 0 "Off"
        /// and 1 "On" and replaces any items already there.
        /// </summary>
        public void CreateFromList(List<string> list) {
            int i = 0;
            StatusValues.Clear();
            foreach (string s in list) {
                StatusValues.Add(new EnumItem(i, s));
                i++;
            }
        }

        /// <summary>
        /// Returns null when no item's value equals Mode.
        /// </summary>
        public EnumItem GetItem() {
            return StatusValues.FirstOrDefault((sv) => sv.Value == Mode);
        }
    }
}
