/*
 * Loads the template tree for the Templates node from a binary-serialized NodeHost embedded in the
 * NORSAVANDefault assembly. It either replaces the node's contents or merges the defaults into
 * them.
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
using System.Reflection;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MelviLix.Helpers;

namespace DorroFen {
  [Serializable]
  [NodeInfo(DisplayName = "Templates", Icon = "DorroFen.Icons.Template.svg",
      Info = "User interface control templates.", ConfigPanel = "DorroFen.Config.TemplatesPanel, DorroFen",
      UnsortedNode = true, SystemNode = true)]
  public class Templates : NodeBase {
    public void InitTemplates() {
      // The children are cleared and the tree replaced unless the node has exactly two children
      // and the second has at most three. For example, three children, or a second child with
      // four, forces replacement; otherwise the defaults are imported alongside what exists.
      if (Host.Nodes.Count != 2 || Host.Nodes[1].Nodes.Count > 3) {
        Host.Nodes.Clear();
        LoadDefaultTemplates(true);
      }
      else
        LoadDefaultTemplates(false);
    }

    [FunctionInfo]
    public void LoadDefaultTemplates(bool overwrite) {
      try {
        // Any failure, including a missing NORSAVANDefault assembly or resource, is swallowed and the
        // tree is left as it is.
        using (Stream stream = Assembly.Load("NORSAVANDefault").GetManifestResourceStream("NORSAVANDefault.Templates.norsavan")) {
          BinaryFormatter bformatter = new BinaryFormatter();
          // The TypeNameConverter binder resolves the type names in the stream; a result that is
          // not a NodeHost is ignored.
          bformatter.Binder = new TypeNameConverter();
          var nh = bformatter.Deserialize(stream) as NodeHost;
          if (nh != null) {
            if (overwrite)
              Host.ReplaceNode(nh);
            else 
              Host.ImportNode(nh, false);
          }
        }
      }
      catch (Exception) {
      }
    }
  }
}
