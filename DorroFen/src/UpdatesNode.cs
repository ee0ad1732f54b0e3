/*
 * Declares the Updates node, which passes hidden update functions straight to the server: it
 * fetches update data, refreshes it, or runs a system update. Serialization reads and writes
 * nothing, and Init is overridden empty.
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
  [Serializable]
  [NodeInfo(DisplayName = "Updates", Icon = "DorroFen.Icons.Updates.svg",
      Info = "Node for updates.", ConfigPanel = "DorroFen.Config.UpdatesPanel, DorroFen")]
  public class UpdatesNode : NodeBase {
    public UpdatesNode()
      :
      base() {
    }

    public UpdatesNode(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }

    /// <summary>
    /// Overridden empty, so base Init does not run for this node.
    /// </summary>
    public override void Init() {
    }

    /// <summary>
    /// Makes the same server call as Building.GetUpdates and returns the server's result unchanged.
    /// </summary>
    [FunctionInfo(Hidden = true)]
    public UpdateData GetUpdates() {
      return Host.Server.GetUpdates();
    }
    
    /// <summary>
    /// Differs from GetUpdates only in calling the server's RefreshUpdates.
    /// </summary>
    [FunctionInfo(Hidden = true)]
    public UpdateData RefreshUpdates() {
      return Host.Server.RefreshUpdates();
    }

    /// <summary>
    /// The server runs the update, and the caller gets no result back.
    /// </summary>
    [FunctionInfo(Hidden = true)]
    public void UpdateSystem() {
      Host.Server.UpdateSystem();
    }
  }
}
