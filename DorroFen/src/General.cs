/*
 * Holds one building-wide setting, the default regional culture for numbers and time, as a
 * serializable system folder node. Both constructors first set the culture to "sl-SI", and the
 * deserializing constructor then tries to replace it with the stored "Region" value.
 */
using MelviLix.Attributes;
using MelviLix.Plugin;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace DorroFen
{
    [Serializable, NodeInfo(DisplayName = "General", Icon = "DorroFen.Icons.General.svg", Info = "General building settings.", FolderNode = true, UnsortedNode = true, SystemNode = true)]
    public class General : NodeBase
    {
        private void Initialize()
        {
            Region = new CultureInfo("sl-SI");
        }

        public General()
        {
            Initialize();
        }


        public General(SerializationInfo info, StreamingContext ctxt) : base()
        {
            Initialize();

            // A missing or unreadable "Region" entry is swallowed, so the "sl-SI" default set just
            // above stays in place.
            try
            {
                Region = (CultureInfo)info.GetValue("Region", typeof(CultureInfo));
            }
            catch (Exception)
            {
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        [SettingInfo(DisplayName = "Region", Description = "Default regional settings for numbers and time.", Editor = "DorroFen.TypeEditors.RegionTypeEditor, DorroFen")]
        public CultureInfo Region { get; set; }
    }
}
