// The rules of the configurator's controls: tree and browser ordering, the settings grid's filter and
// validator paths, the log panels' search filter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FenbeTor.Helpers;
using FenbeTor.Log;
using FenbeTor.SettingsAdapters;
using MelviLix.Data;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using MelviLix.NameSpace;
using MelviLix.Validators;
using Xunit;

namespace norsaVan.Tests.Configurator
{
    /// <summary>Trims the value, and accepts only a value without surrounding spaces.</summary>
    public class TrimValidator : IAutoCorrectAttribute, IValidationAttribute
    {
        public string Message { get; set; } = "Spaces around the value.";
        public object GetCorrectedValue(object value) => ((string)value).Trim();
        public bool Validate(object component, object value, NodeHost configuration) => (string)value == ((string)value).Trim();
    }

    public class RuleTests
    {
        static NamespaceBrowser sBrowser;

        static NamespaceBrowser Browser
        {
            get
            {
                if (sBrowser == null)
                {
                    sBrowser = new NamespaceBrowser();
                    sBrowser.LoadPluginsServer(AppDomain.CurrentDomain.BaseDirectory);
                }
                return sBrowser;
            }
        }

        /// <summary>Tree nodes of children of a parent of the given type, in this configuration order: name and type.</summary>
        static List<TreeNode> Children(string parentType, params string[] nameTypes)
        {
            var parent = new NodeHost("Parent", "DorroFen." + parentType + ", DorroFen");
            for (int i = 0; i < nameTypes.Length; i += 2)
                parent.Nodes.Add(new NodeHost(nameTypes[i], "DorroFen." + nameTypes[i + 1] + ", DorroFen") { Parent = parent });
            return parent.Nodes.Select(n => new TreeNode(n.Name) { Tag = n }).ToList();
        }

        [Fact]
        public void NodeSorterPutsSystemNodesFirstInConfigurationOrderThenFoldersThenNamesIgnoringCase()
        {
            var sorter = new NodeSorter { NameSpaceBrowser = Browser };
            string[] children = { "B", "User", "Z", "Time", "C", "DevicesFolder", "Y", "Sun", "a", "User" };
            var sorted = Children("Devices", children);
            sorted.Sort(sorter.Compare);
            Assert.Equal(new[] { "Z", "Y", "C", "a", "B" }, sorted.Select(n => n.Text));
            // Under an unsorted node (General) every child keeps its place.
            var unsorted = Children("General", children);
            unsorted.Sort(sorter.Compare);
            Assert.Equal(new[] { "B", "Z", "C", "Y", "a" }, unsorted.Select(n => n.Text));
        }

        [Fact]
        public void NamespaceSorterPutsSystemTypesFirstInBrowserOrderThenFoldersNodesAndControls()
        {
            var sorter = new NamespaceSorter { NameSpaceBrowser = Browser };
            NodeTypeInfo Type(string name) => Browser.GetNodeTypeInfo("DorroFen." + name + ", DorroFen");
            var parent = new TreeNode { Tag = Type("Building") };
            parent.Nodes.AddRange(new[] { new TreeNode("Button") { Tag = new ControlTypeInfo() }, new TreeNode("User Remote Support") { Tag = Type("UserRemoteSupport") },
                new TreeNode("Devices") { Tag = Type("Devices") }, new TreeNode("user") { Tag = Type("User") }, new TreeNode("General") { Tag = Type("General") }, new TreeNode("Zone folder") { Tag = Type("DevicesFolder") } });
            var sorted = parent.Nodes.Cast<TreeNode>().ToList();
            sorted.Sort(sorter.Compare);
            Assert.Equal(new[] { "General", "Devices", "Zone folder", "user", "User Remote Support", "Button" }, sorted.Select(n => n.Text));
        }

        [Fact]
        public void ANodeTypeThatNoParentTypeOffersIsNotCompatible()
        {
            // The configurator asks this on every drop and paste, with or without the theme assembly.
            Assert.False(Browser.CheckObjectCompatibility(new NodeHost("Sun", "DorroFen.Sun, DorroFen"), new NodeHost("Devices", "DorroFen.DevicesFolder, DorroFen")));
        }

        [Fact]
        public void GridShowsAFilteredSettingOnlyWhileTheNamedSettingHasTheFilterValue()
        {
            var host = new NodeHost("Node", "DorroFen.EmptyNode, DorroFen")
            {
                Settings = new List<SettingData>
                {
                    new SettingData("Mode", UserType.Administrator), new SettingData("Flag", true),
                    new SettingData("IfAdmin", 1) { FilterPropertyName = "Mode", FilterPropertyValue = UserType.Administrator },
                    new SettingData("IfUser", 1) { FilterPropertyName = "Mode", FilterPropertyValue = UserType.User },
                    new SettingData("IfFlag", 1) { FilterPropertyName = "Flag", FilterPropertyValue = true, Hidden = true, Category = "More" },
                    new SettingData("IfMissing", 1) { FilterPropertyName = "Missing", FilterPropertyValue = 1 },
                    new SettingData("Hidden", 1) { Hidden = true },
                    new SettingData("Control", 1) { ConfigControl = "Panel" },
                }
            };
            var adapter = new SettingsInfoGridAdapter(host, host.Settings, null);
            int height = 0;
            adapter.HeightChanged += h => height = h;
            Assert.Equal(new[] { "Mode", "Flag", "IfAdmin", "IfFlag" }, adapter.GetProperties(new Attribute[0]).Cast<PropertyDescriptor>().Select(p => p.Name));
            Assert.Equal((2 + 4) * 16, height);
        }

        [Fact]
        public void GridWritesASettingOnlyAfterItsValidatorAcceptsTheCorrectedValue()
        {
            using (var form = Ui.Open())
            {
                form.Tree.SelectPath("General\\Users\\User");
                var adapter = (SettingsInfoGridAdapter)form.Grid.SelectedObject;
                var properties = TypeDescriptor.GetProperties(adapter);
                object Saved(string name) => form.ServerNode("General\\Users\\User").GetSetting(name);

                Ui.Answer(() => properties["Username"].SetValue(adapter, ""), Ui.Press(DialogResult.OK));
                Assert.Equal("User", Saved("Username"));
                // The accepted values go through without a dialog.
                Ui.Answer(() => properties["Username"].SetValue(adapter, "anna"));
                Assert.Equal(new object[] { "anna", "anna" }, new[] { Saved("Username"), properties["Username"].GetValue(adapter) });

                var firstName = adapter.SettingList.Single(s => s.Name == "FirstName");
                firstName.Validator = typeof(TrimValidator).AssemblyQualifiedName;
                Ui.Answer(() => properties["FirstName"].SetValue(adapter, "  Anna "));
                Assert.Equal("Anna", Saved("FirstName"));
                firstName.Validator = "No.Such.Validator, Nowhere";
                Ui.Answer(() => properties["FirstName"].SetValue(adapter, "  Bob "));
                Assert.Equal("  Bob ", Saved("FirstName"));
            }
        }

        [Fact]
        public void LogPanelsSearchTheirOwnFieldForAnyTermIgnoringCase()
        {
            var filter = new LogFilter(false, DateTime.Now, "KITCHEN; AnNa", 1);
            var rows = new Dictionary<BaseLogPanel, LogDataCommon[]>
            {
                { new DevicesLogPanel(), new LogDataCommon[] { new DevicesLog(MessageType.Event, "A", "Home\\Kitchen", "x"), new DevicesLog(MessageType.Event, "A", "Hall", "kitchen") } },
                { new AdminLogPanel(), new LogDataCommon[] { new AdminLog(AdminLogSourceType.Rename, "Anna", "x"), new AdminLog(AdminLogSourceType.Rename, "Bob", "anna") } },
                { new UsersLogPanel(), new LogDataCommon[] { new UsersLog(UserLogSourceType.Login, "joanna", "x"), new UsersLog(UserLogSourceType.Login, "Bob", "anna") } },
                { new MonitorLogPanel(), new LogDataCommon[] { new MonitorLog(MonitorLogSourceType.SetValue, "Kitchen\\Lamp", "x", "x"), new MonitorLog(MonitorLogSourceType.SetValue, "Hall", "kitchen", "anna") } },
                { new DebugLogPanel(), new LogDataCommon[] { new DebugLog(DebugLogSourceType.Serial, "kitchen", "x", "x"), new DebugLog(DebugLogSourceType.Serial, "Hall", "kitchen", "anna") } },
            };
            foreach (var panel in rows)
                using (panel.Key)
                    Assert.Equal(new[] { true, false }, panel.Value.Select(r => panel.Key.CheckFilter(r, filter)));
        }
    }
}
