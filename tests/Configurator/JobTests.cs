// The jobs of issue 8, each through the controls as the NORSAVANConfig stand-in joins them.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenbeTor;
using FenbeTor.Forms;
using MelviLix.Data;
using MelviLix.References;
using Xunit;

namespace ConfiguratorTests
{
    public class JobTests
    {
        static string[] Names(NodeHost node) => node.Nodes.Select(n => n.Name).ToArray();

        static void Rename(NodeTreeView tree, string name)
        {
            tree.RenameNode();
            Ui.Find<TextBox>(tree).Text = name;
            tree.SelectedNode.EndEdit(false);
        }

        [Fact]
        public void TreeEditsLandInTheBuilding()
        {
            using (var form = Ui.Open())
            {
                var tree = form.Tree;
                tree.SelectPath("Devices");
                Ui.Answer(tree.AddNode, f => ((AddNodeForm)f).AcceptButton.PerformClick());
                tree.CopyNode();
                tree.SelectPath("Devices");
                tree.PasteNode();
                Assert.Equal(new[] { "Devices", "Devices (1)" }, Names(form.ServerNode("Devices")));

                Ui.Answer(() => Rename(tree, "a~b"), Ui.Press(DialogResult.OK));
                Ui.Answer(() => Rename(tree, "Devices"), Ui.Press(DialogResult.OK));
                Rename(tree, "Hall");
                tree.MoveNodeUp();
                Assert.Equal(new[] { "Hall", "Devices" }, Names(form.ServerNode("Devices")));

                var target = tree.GetNodeWithPath("Devices\\Devices");
                var at = tree.PointToScreen(new Point(target.Bounds.X + 5, target.Bounds.Y + 5));
                Ui.Raise(tree, "OnDragDrop", new DragEventArgs(new DataObject(tree.SelectedNode), 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
                Assert.Equal(new[] { "Hall" }, Names(form.ServerNode("Devices\\Devices")));

                form.Configuration.GetNode("General\\Users\\User").SetSetting("Theme", new ObjectReference { ObjectName = "Devices\\Devices\\Hall" });
                tree.SelectPath("Devices\\Devices\\Hall");
                Assert.IsType<AdvancedMessageBox>(Ui.Answer(tree.DeleteNode, Ui.Press(DialogResult.No)).Single());
                Assert.Equal(new[] { "Hall" }, Names(form.ServerNode("Devices\\Devices")));
                Ui.Answer(tree.DeleteNode, Ui.Press(DialogResult.Yes));
                tree.SelectPath("General\\Users\\User");
                Ui.Answer(tree.DeleteNode, Ui.Press(DialogResult.OK));
                Assert.Equal(new[] { "User" }, Names(form.ServerNode("General\\Users")));
                Assert.Empty(form.ServerNode("Devices\\Devices").Nodes);

                tree.GoBack();
                Assert.Equal("Devices\\Devices", tree.GetSelectedObject().Path);
                tree.GoFwd();
                Assert.Equal("General\\Users\\User", tree.GetSelectedObject().Path);
                Assert.Equal(Names(form.ServerNode("Devices")), Names(form.Configuration.GetNode("Devices")));
            }
        }
    }
}
