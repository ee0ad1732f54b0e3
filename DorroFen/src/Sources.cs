/*
 * Declares two plain node types with no state of their own: nestable task folders and the Sources
 * system node. Both ignore serialized data and write none.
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

namespace DorroFen {
  /// <summary>
  /// Display name is Tasks. The allowed parents include Tasks and TasksFolder itself, so task
  /// folders can nest inside each other.
  /// </summary>
  [Serializable]
  [NodeInfo(DisplayName = "Tasks", Icon = "DorroFen.Icons.Folder.svg", 
      Info = "Contains logical operations.", Parents = "DorroFen.Tasks, DorroFen; DorroFen.TasksFolder, DorroFen",
      Catergory="Tasks", FolderNode = true)]
  public class TasksFolder : NodeBase {
    public TasksFolder() 
      :
      base() {
    }

    public TasksFolder(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }
  }

  /// <summary>
  /// Container for web-service connection nodes, flagged PreventDelete and SystemNode.
  /// </summary>
  [Serializable]
  [NodeInfo(DisplayName = "Sources", Icon = "DorroFen.Icons.Sources.svg",
      Info = "Contains nodes for connecting to web services.",
      PreventDelete = true, SystemNode = true)]
  public class Sources : NodeBase {
    public Sources()
      :
      base() {
    }

    public Sources(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }
  }
}
