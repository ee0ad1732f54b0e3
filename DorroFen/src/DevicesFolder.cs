/*
 * Declares a stateless device folder node whose serialization pair neither writes nor reads
 * entries. The nesting comes only from the Parents list in its NodeInfo.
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
  /// Folder that may sit under Devices or under another DevicesFolder, so device folders can nest.
  /// </summary>
  [Serializable]
  [NodeInfo(DisplayName = "Devices", Icon = "DorroFen.Icons.Folder.svg",
      Info = "Contains devices and input/output data.",
      Parents = "DorroFen.Devices, DorroFen; DorroFen.DevicesFolder, DorroFen",
      FolderNode = true)]
  public class DevicesFolder : NodeBase {
    /// <summary>
    /// Nothing beyond the base constructor runs for a new folder.
    /// </summary>
    public DevicesFolder()
      :
      base() {
    }

    /// <summary>
    /// The info argument is not read, so no field values come back from the stream.
    /// </summary>
    public DevicesFolder(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    /// <summary>
    /// Empty, so a folder writes no entries of its own here.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }
  }
}
