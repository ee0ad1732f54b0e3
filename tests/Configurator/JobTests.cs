// Configurator jobs, each through the controls as the NORSAVANConfig stand-in joins them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CalvaVel.Data;
using DorroFen.Config;
using DorroFen.Config.Translations;
using FenbeTor;
using FenbeTor.Forms;
using FenbeTor.Log;
using LorveVel;
using MelviLix.Data;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.References;
using MessagingTests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace norsaVan.Tests.Configurator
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

                // A move among the Building's own children shows in the tree too.
                tree.SelectPath("Tasks");
                tree.MoveNodeUp();
                Assert.Equal(Names(form.ServerNode("Tasks").Parent), tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void TypeBrowserListsTheTypesUnderBuilding()
        {
            using (var form = Ui.Open())
            {
                var root = form.TypeTree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Building", root.Text);
                Assert.Equal(new[] { "General", "Devices", "Tasks", "Themes" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "Users", "Messaging", "Translations", "Templates", "Files", "Time", "Sun", "Sources" }, root.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                form.TypeTree.SelectNodeWithType("DorroFen.User, DorroFen");
                Assert.Equal("Users", form.TypeTree.SelectedNode.Parent.Text);
            }
        }

        [Fact]
        public void LogPanelsShowPageSearchAndClear()
        {
            using (var form = Ui.Open())
            {
                var log = form.Server.ServerLog;
                // The log's writer resumes on the caller's context: an earlier test may leave one that no longer runs.
                System.Threading.SynchronizationContext.SetSynchronizationContext(null);
                for (int i = 0; i < 60; i++)
                    log.LogMessage(new DevicesLog(MessageType.Event, "norsaVan.Tests", i < 3 ? "Kitchen" : "Hall", "M" + i));
                log.LogMessage(new AdminLog(AdminLogSourceType.Rename, "admin", "Renamed"));
                log.LogMessage(new UsersLog(UserLogSourceType.Login, "anna", "In"));
                log.LogMessage(new MonitorLog(MonitorLogSourceType.SetValue, "Hall\\Lamp", "On", "True"));
                log.LogMessage(new DebugLog(DebugLogSourceType.Serial, "Hall\\Lamp", "Write", "01"));
                // The rows are written after a delay that returns on this (the form's) thread.
                StandIn.Wait(() => { Application.DoEvents(); return log.GetLogMessages("Debug", new LogFilter { CurrentPage = 1 }).Count > 0; }, 30);

                foreach (var panel in form.LogPanels)
                {
                    form.Pages.SelectedTab = (TabPage)panel.Parent;
                    Assert.Equal(panel is DevicesLogPanel ? 50 : 1, panel.Grid.Rows.Count);
                }
                var devices = form.LogPanels.OfType<DevicesLogPanel>().Single();
                form.Pages.SelectedTab = (TabPage)devices.Parent;
                var items = Ui.Find<ToolStrip>(devices).Items.Cast<ToolStripItem>();
                items.Single(i => i.Text == "Next").PerformClick();
                Assert.Equal("M9", devices.Grid.Rows[0].Cells["Message"].Value);
                var search = items.OfType<ToolStripControlHost>().Select(h => h.Control).OfType<TextBox>().Single();
                search.Text = "kitchen";
                Ui.Raise(search, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal(new object[] { "M2", "M1", "M0" }, devices.Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Message"].Value));
                Ui.Answer(items.Single(i => i.Text == "Clear").PerformClick, Ui.Press(DialogResult.Yes));
                Assert.Equal(0, devices.Grid.Rows.Count);
                Assert.Empty(log.GetLogMessages("Devices", new LogFilter { CurrentPage = 1 }));
            }
        }

        [Fact]
        public void SettingsGridFiltersMasksAndEditsWithTheTypeEditors()
        {
            using (var form = Ui.Open())
            {
                form.Tree.SelectPath("General\\Messaging");
                Assert.DoesNotContain("COM Port", Ui.Rows(form.Grid).Select(r => r.Label));
                Ui.Row(form.Grid, "Enable SMS").PropertyDescriptor.SetValue(form.Grid.SelectedObject, true);
                string[] ports = null;
                Ui.Edit(form.Grid, "COM Port", c => ports = ((ListBox)c).Items.Cast<string>().ToArray());
                Assert.Equal((List<string>)form.ServerNode("Building").CallFunction("GetCOMPorts"), ports);

                form.Tree.SelectPath("General\\Users\\User");
                Assert.Contains(PasswordPropertyTextAttribute.Yes, Ui.Row(form.Grid, "Password").PropertyDescriptor.Attributes.Cast<Attribute>());

                object edited = null;
                var places = Path.GetTempFileName();
                File.WriteAllText(places, "Vienna, Austria\t48.2082\t16.3738\nVienna, Virginia\t38.9012\t-77.2653\n");
                using (var geocode = new StandIn("geocode/geocode.py", "0", places))
                {
                    Environment.SetEnvironmentVariable("NORSAVAN_GEOCODE_URL", geocode.Lines[0].Split(' ')[3]);
                    form.Tree.SelectPath("General\\Sun");
                    Ui.Answer(() => edited = Ui.Edit(form.Grid, "Latitude"), f =>
                    {
                        Ui.Find<TextBox>(f).Text = "austria";
                        Ui.Find<Button>(f, b => b.Text == "Search").PerformClick();
                        Ui.Find<Button>(f, b => b.Text == "OK").PerformClick();
                    });
                }
                var sun = form.ServerNode("General\\Sun");
                Assert.Equal(new object[] { 48.2082, 16.3738 }, new[] { sun.GetSetting("Latitude"), sun.GetSetting("Longitude") });
                Assert.Equal(48.2082, Ui.Row(form.Grid, "Latitude").Value);
                // What the editor returns, the grid writes back.
                Assert.Equal(48.2082, edited);
            }
        }

        [Fact]
        public void TranslationsPanelAddsLanguagesEditsExportsAndImports()
        {
            using (var form = Ui.Open())
            {
                form.ServerNode("General\\Translations").CallFunction("RegisterTranslationString", "Devices", "Hello");
                DataTable Table() => (DataTable)form.ServerNode("General\\Translations").GetSetting("TranslationData");
                form.Tree.SelectPath("General\\Translations");
                var panel = Ui.Find<TranslationsPanel>(form.PanelPage);
                var buttons = Ui.Find<ToolStrip>(panel).Items.Cast<ToolStripItem>();
                Ui.Answer(buttons.Single(b => b.Text == "Languages").PerformClick, f =>
                {
                    var list = Ui.Find<ListBox>(f);
                    list.SetSelected(list.Items.Cast<CultureInfo>().ToList().FindIndex(c => c.Name == "de"), true);
                    ((CreateLanguageTableForm)f).AcceptButton.PerformClick();
                });
                Assert.Contains("de", Table().Columns.Cast<DataColumn>().Select(c => c.ColumnName));

                Ui.Find<DataGridView>(panel).Rows[0].Cells["de"].Value = "Hallo";
                form.Tree.SelectPath("General");
                Assert.Equal("Hallo", Table().Rows[0]["de"]);

                form.Tree.SelectPath("General\\Translations");
                panel = Ui.Find<TranslationsPanel>(form.PanelPage);
                buttons = Ui.Find<ToolStrip>(panel).Items.Cast<ToolStripItem>();
                var file = Path.ChangeExtension(Path.GetTempFileName(), ".xml");
                Ui.Answer(buttons.Single(b => b.Text == "Export").PerformClick, Ui.File(file));
                File.WriteAllText(file, File.ReadAllText(file).Replace("Hallo", "Servus"));
                Ui.Answer(buttons.Single(b => b.Text == "Import").PerformClick, Ui.File(file));
                Assert.Equal("Servus", Table().Rows[0]["de"]);
            }
        }
    }
}
