/*
 * Node whose Init adds the Alexa and Google Smart Home subnodes when the node is first
 * initialized, and adds Google Smart Home when it is the only child missing.
 */
using System;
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
  [NodeInfo(DisplayName="API", Icon="DorroFen.Icons.Network.svg",
      Info="General system settings.", UnsortedNode = true, SystemNode = true)]
  public class API : NodeBase {
    public override void Init() {
      base.Init();
      if(Host.Nodes.Count == 0) {
        Host.AddSubnode("Alexa", typeof(NORSAVANAlexa.Alexa));
        Host.AddSubnode("Google Smart Home", typeof(NORSAVANGoogleSmartHome.GoogleSmartHome));
      }
      // Checked separately after the first block, so a node holding exactly one child gets the
      // Google Smart Home subnode.
      if(Host.Nodes.Count == 1) {
        Host.AddSubnode("Google Smart Home", typeof(NORSAVANGoogleSmartHome.GoogleSmartHome));
      }
    }
  }
}
