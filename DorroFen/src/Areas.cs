/*
 * Declares the Areas folder node. Its NodeInfo lets it sit under another Areas node, and the Area
 * class names Areas as its own parent type.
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
  /// Plain folder node for areas. Serialization stores no fields of its own.
  /// </summary>
  [Serializable]
  [NodeInfo(DisplayName = "Areas", Icon = "DorroFen.Icons.Areas.svg",
      Info = "Contains building areas.",  Parents = "DorroFen.Areas, DorroFen",
      FolderNode = true)]
  public class Areas : NodeBase {

    public Areas()
      :
      base() {
    }

    /// <summary>
    /// The info argument is never read, so a loaded Areas node has no restored fields.
    /// </summary>
    public Areas(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    /// <summary>
    /// Empty, matching the constructor above, which reads nothing.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }
  }
}
