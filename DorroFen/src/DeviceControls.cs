/*
 * Declares the Device Controls folder node with no state of its own. Its NodeInfo gives an empty
 * Parents string, while Area and DevicesFolder name their parent types.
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
/// <summary>
/// Plain folder node. Nothing is written to or read from the serialized stream.
/// </summary>
[Serializable]
[NodeInfo(DisplayName = "Device Controls", Icon = "DorroFen.Icons.Folder.svg",
    Info = "Contains logical operations.", Parents = "",
    FolderNode = true)]
  public class DeviceControls : NodeBase {
    public DeviceControls()
      : 
      base() {
    }

    /// <summary>
    /// Only the parameterless base constructor runs, so info and context go unused.
    /// </summary>
    public DeviceControls(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    /// <summary>
    /// Must stay in step with the constructor above, since any entry written here would need
    /// reading there to be restored.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }
  }
}
