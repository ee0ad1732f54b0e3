/*
 * Node type with no members of its own; all behavior comes from NodeBase, and it only supplies
 * display attributes.
 */
using System;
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
  [Serializable]
  [NodeInfo(DisplayName = "Empty Node", Icon = "DorroFen.Icons.Folder.svg", 
      Info = "Empty node")]
  public class EmptyNode : NodeBase {
  }
}
