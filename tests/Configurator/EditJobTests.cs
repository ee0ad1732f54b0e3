// Configurator jobs, each through the controls as the NORSAVANConfig stand-in joins them: undo/redo with the
// Admin log and a node added from the type browser.
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenbeTor;
using FenbeTor.Forms;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MessagingTests;
using Xunit;

namespace norsaVan.Tests.Configurator
{
    public class EditJobTests
    {
        static readonly Action<Form> Add = f => ((AddNodeForm)f).AcceptButton.PerformClick();

        static void Click(NodeTreeView tree, string item) => tree.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();

        [Fact]
        public void UndoAndRedoReplayADeleteAndTheAdminLogListsTheEdits()
        {
            using (var form = Ui.Open())
            {
                // The log's writer resumes on the caller's context: an earlier test may leave one that no longer runs.
                SynchronizationContext.SetSynchronizationContext(null);
                var tree = form.Tree;
                // Added as the Add dialog's OK adds them: a dialog's message loop would set a UI context again for the log's writer.
                tree.AddSubnode(form.Configuration.GetNode("Devices"), "Devices", "DorroFen.DevicesFolder, DorroFen", null);
                tree.AddSubnode(form.Configuration.GetNode("Devices\\Devices"), "Devices", "DorroFen.DevicesFolder, DorroFen", null);
                tree.SelectPath("Devices\\Devices");
                tree.DeleteNode();
                Assert.Empty(form.ServerNode("Devices").Nodes);

                Click(tree, "Undo");
                Assert.Single(form.ServerNode("Devices\\Devices").Nodes);
                Assert.NotNull(tree.GetNodeWithPath("Devices\\Devices\\Devices"));
                Click(tree, "Redo");
                Assert.Empty(form.ServerNode("Devices").Nodes);
                Assert.Null(tree.GetNodeWithPath("Devices\\Devices"));
                // Undone again, the node comes back with its subnode once more.
                Click(tree, "Undo");
                Assert.Single(form.ServerNode("Devices\\Devices").Nodes);

                var log = form.Server.ServerLog;
                Assert.True(StandIn.Wait(() => log.GetLogMessages("Admin", new LogFilter { CurrentPage = 1 }).Count == 6, 30));
                var panel = form.LogPanels.Single(p => p.TableName == AdminLog.TableName);
                form.Pages.SelectedTab = (TabPage)panel.Parent;
                var rows = panel.Grid.Rows.Cast<DataGridViewRow>();
                Assert.Equal(new object[] { AdminLogSourceType.Undo, AdminLogSourceType.Redo, AdminLogSourceType.Undo, AdminLogSourceType.Delete, AdminLogSourceType.Add, AdminLogSourceType.Add },
                    rows.Select(r => r.Cells["Type"].Value));
                Assert.Equal("Path: Devices\\Devices", rows.First().Cells["Message"].Value);
            }
        }

        [Fact]
        public void DoubleClickOnATypeAddsItUnderTheSelectedNodeWhereAddOffersIt()
        {
            using (var form = Ui.Open())
            {
                // Not the type the Add dialog chooses first (User).
                form.TypeTree.SelectNodeWithType("DorroFen.UserRemoteSupport, DorroFen");
                var type = form.TypeTree.SelectedNode;
                void DoubleClick() => Ui.Raise(form.TypeTree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(type, MouseButtons.Left, 2, 0, 0));

                form.Tree.SelectPath("General\\Users");
                Ui.Answer(DoubleClick, Add);
                Assert.Equal(new[] { "DorroFen.UserRemoteSupport, DorroFen" }, form.ServerNode("General\\Users").Nodes.Skip(1).Select(n => n.NodeObjectType));

                form.Tree.SelectPath("Devices");
                Ui.Answer(DoubleClick, Ui.Press(DialogResult.OK));
                Assert.Empty(form.ServerNode("Devices").Nodes);
            }
        }
    }
}
