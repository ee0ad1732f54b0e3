/*
 * Folder node for device tasks that holds no state: the serialization constructor ignores its
 * data, GetObjectData writes nothing, and its Parents attribute is left empty.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Log.Common;
using MelviLix.Obsolete;
using MelviLix.Plugin;
using MelviLix.References;
using MelviLix.Data;

namespace DorroFen {
[Serializable]
[NodeInfo(DisplayName = "Device Tasks", Icon = "DorroFen.Icons.Folder.svg",
    Info = "Contains logical operations.", Parents = "",
    FolderNode = true)]
  public class DeviceTasks : NodeBase {
    public DeviceTasks()
      : 
      base() {
    }

    public DeviceTasks(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }
  }
}
