/*
 * Folder node for one building area. It keeps no serialized state of its own, and on first
 * initialization it creates its standard child folders.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using MelviLix;
using MelviLix.References;
using MelviLix.Plugin;
using MelviLix.Attributes;
using MelviLix.ValueTypes;
using DorroFen.Helpers;
using MelviLix.Obsolete;
using MelviLix.Log.Common;
using MelviLix.Data;

namespace DorroFen  {
  [Serializable]
  [NodeInfo(DisplayName = "Area", Icon = "DorroFen.Icons.Area.svg",
      Info = "Contains building areas.", Parents = "DorroFen.Areas, DorroFen",
      FolderNode = true)]
  public class Area : NodeBase {
    public Area()
      : 
      base() {
    }

    /// <summary>
    /// Deserialization constructor ignores the stored data, and GetObjectData writes nothing, so an
    /// area stores no fields of its own.
    /// </summary>
    public Area(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }

    public override void Init() {
      base.Init();
      // Children are added only to an empty node, by assembly-qualified type name, so re-running
      // Init on a loaded area adds nothing.
      if (Host.Nodes.Count == 0) {
        Host.AddSubnode("Devices", "DorroFen.Devices, DorroFen");
        Host.AddSubnode("Tasks", "DorroFen.Tasks, DorroFen");
        Host.AddSubnode("Themes", "DorroFen.Themes, DorroFen");
      }
    }
  }
}
