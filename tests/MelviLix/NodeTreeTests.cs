// Node tree runtime, references, undo/redo, configuration files, licence and translations of MelviLix.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MelviLix.Data;
using MelviLix.Helpers;
using MelviLix.Log.Undo;
using MelviLix.References;
using Xunit;

namespace MelviLixTests
{
    public class NodeTreeTests
    {
        [Fact]
        public void PluginNodeTypeRunsWithSettingValueAndFunction()
        {
            using (var srv = new TestServer())
            {
                var root = srv.Tree();
                var node = root.AddSubnode("Lamp", typeof(Lamp));
                root.Init();
                root.Start();
                var lamp = (Lamp)node.NodeObject;
                node.SetSetting("Level", 7);
                node.SetValue("On", true);
                Assert.Equal(5, node.CallFunction("Dim", 2));
                Assert.Equal(new object[] { 5, true, 7 }, new[] { lamp.Level, node.GetValue("On"), node.GetSetting("Level") });

                // A setting that requires a restart brings up a fresh object with the stored settings.
                node.SetSetting("Address", "10");
                var again = (Lamp)node.NodeObject;
                root.Abort();
                root.Stop();
                Assert.Equal("Init Start Abort Stop", string.Join(" ", lamp.Calls));
                Assert.Equal("Init Start Abort Stop", string.Join(" ", again.Calls));
                Assert.Equal(new object[] { "10", 7 }, new object[] { again.Address, again.Level });
                Assert.Equal(NodeHost.NodeObjectState.Stopped, node.State);
            }
        }

        [Fact]
        public void StateFileBringsBackChangedValuesAndStaleFoldersGo()
        {
            using (var srv = new TestServer())
            {
                var file = Path.Combine(srv.Dir, "Building.bin");
                var root = srv.Tree();
                var node = root.AddSubnode("Lamp", typeof(Lamp));
                ReliableSerialization.Save(srv, root, file);
                node.SetValue("On", true);
                root.SaveChangedValues();
                Assert.True(File.Exists(Path.Combine(node.DataPath, "Data.bin")));
                var stale = Directory.CreateDirectory(Path.Combine(srv.Dir, "Data", Guid.NewGuid().ToString()));

                var loaded = ConfigurationHelper.LoadFrom(srv, file, false);
                loaded.Init(srv, srv.Dir);
                loaded.Init();
                Assert.True(((Lamp)loaded.GetNode("Home\\Lamp").NodeObject).On);
                Assert.False(Directory.Exists(stale.FullName));
            }
        }

        [Fact]
        public void CorruptStateFileIsReportedAndDeleted()
        {
            using (var srv = new TestServer())
            {
                var root = new NodeHost("Home", "MelviLix.Plugin.NodeBaseDeviceDemo, MelviLix");
                var node = root.InsertNodeObject("Lamp", typeof(Lamp), null);
                var bin = Path.Combine(Directory.CreateDirectory(Path.Combine(srv.Dir, "Data", node.ID)).FullName, "Data.bin");
                File.WriteAllText(bin, "not a state file");
                root.Init(srv, srv.Dir);
                Assert.False(File.Exists(bin));
                Assert.Contains(srv.Messages, m => m.StartsWith("Home\\Lamp: Error loading data file"));
                Assert.IsType<Lamp>(node.NodeObject);
            }
        }

        [Fact]
        public void ReferencesFollowRenameAndBreakOnRemove()
        {
            using (var srv = new TestServer())
            {
                var root = srv.Tree();
                var node = root.AddSubnode("Lamp", typeof(Lamp));
                var sw = root.AddSubnode("Switch", typeof(Lamp));
                sw.SetSetting("Follow", new ValueReference { ObjectName = "Home\\Lamp", PropertyName = "On" });
                var vr = (ValueReference)sw.GetSetting("Follow");
                var fr = new FunctionReference { ObjectName = "Home\\Lamp", PropertyName = "Dim" };
                fr.RegisterReference(sw);
                var waiting = new ValueReference { ObjectName = "Home\\Light", PropertyName = "On" };
                waiting.RegisterReference(sw);
                Assert.Equal(new[] { 1, 1 }, new[] { node.GetValueData("On").References.Count, sw.ReferencesInError.Count });

                Assert.False(node.Rename("Switch"));
                Assert.True(node.Rename("Light"));
                var seen = new List<string>();
                vr.PropertyChanged += (path, name, data) => seen.Add(path + "." + name + "=" + data);
                vr.Value = true;
                Assert.Equal(new[] { "Home\\Light.On=True" }, seen);
                Assert.Equal(-3, fr.ExecuteFunction(new object[] { 3 }));
                Assert.Equal("Home\\Light", vr.ObjectName);
                Assert.Same(node, waiting.ReferencedHost);
                Assert.Empty(sw.ReferencesInError);

                node.Remove();
                Assert.Null(vr.Value);
                Assert.Contains(vr, sw.ReferencesInError);
            }
        }

        [Fact]
        public void CopiedSubtreeRetargetsItsInnerReferences()
        {
            using (var srv = new TestServer())
            {
                var room = srv.Tree().AddSubnode("Room", typeof(Lamp));
                room.AddSubnode("Lamp", typeof(Lamp));
                room.AddSubnode("Switch", typeof(Lamp)).SetSetting("Follow", new ValueReference { ObjectName = "Home\\Room\\Lamp", PropertyName = "On" });
                var copy = (NodeHost)room.Clone();
                copy.Name = "Room2";
                room.Parent.AddSubnodeCopy(copy);
                Assert.Equal("Home\\Room2\\Lamp", ((ValueReference)copy.GetNode("Room2\\Switch").GetSetting("Follow")).ObjectName);
                Assert.Equal("Home\\Room\\Lamp", ((ValueReference)room.GetNode("Room\\Switch").GetSetting("Follow")).ObjectName);
            }
        }

        [Fact]
        public void ImportThatReplacesPutsTheImportedChildInPlaceOfTheOneWithItsName()
        {
            using (var srv = new TestServer())
            {
                var root = srv.Tree();
                var room = root.AddSubnode("Room", typeof(Lamp));
                room.AddSubnode("Lamp", typeof(Lamp));
                room.AddSubnode("Switch", typeof(Lamp));
                var source = (NodeHost)room.Clone();
                var lamp = source.Nodes[0];
                room.ImportNode(source, true);
                Assert.Same(room, Assert.Single(root.Nodes));
                Assert.Same(lamp, room.Nodes[0]);
            }
        }

        [Fact]
        public void UndoThenRedoOfAddAndRename()
        {
            using (var srv = new TestServer())
            {
                var root = srv.Tree();
                var ur = new UndoRedo(root);
                var node = root.AddSubnode("Lamp", typeof(Lamp));
                ur.ConfigurationChanged(new ActionAdd { Path = node.Path, ParentPath = root.Path, Name = node.Name, Object = (NodeHost)node.Clone() });
                node.Rename("Light");
                ur.ConfigurationChanged(new ActionRename { OldName = "Lamp", NewName = "Light", OldPath = "Home\\Lamp", NewPath = "Home\\Light" });

                Assert.IsType<ActionRename>(ur.Undo());
                Assert.NotNull(root.GetNode("Home\\Lamp"));
                Assert.IsType<ActionAdd>(ur.Undo());
                Assert.Empty(root.Nodes);
                Assert.Null(ur.Undo());
                Assert.IsType<ActionAdd>(ur.Redo());
                Assert.IsType<ActionRename>(ur.Redo());
                Assert.Null(ur.Redo());
                Assert.IsType<Lamp>(root.GetNode("Home\\Light").NodeObject);

                // A new edit after an undo drops what could have been redone.
                ur.Undo();
                ur.ConfigurationChanged(new ActionRename { OldName = "Lamp", NewName = "Bulb", OldPath = "Home\\Lamp", NewPath = "Home\\Bulb" });
                Assert.Null(ur.Redo());
            }
        }

        [Fact]
        public void RedoOfADropAppendsTheNodeToTheTarget()
        {
            using (var srv = new TestServer())
            {
                var root = srv.Tree();
                var room = root.AddSubnode("Room", typeof(Lamp));
                var lamp = root.AddSubnode("Lamp", typeof(Lamp));
                var ur = new UndoRedo(root);
                lamp.Move("Home\\Room", -1);
                ur.ConfigurationChanged(new ActionDrop { OldPath = "Home\\Lamp", NewPath = "Home\\Room\\Lamp", OldIndex = 1 });
                ur.Undo();
                Assert.Same(lamp, root.Nodes[1]);
                // Its old index lies past the end of the now empty target.
                ur.Redo();
                Assert.Same(lamp, Assert.Single(room.Nodes));
            }
        }

        [Fact]
        public void ConfigurationSavedAndLoadedFallsBackToTempFile()
        {
            using (var srv = new TestServer())
            {
                var file = Path.Combine(srv.Dir, "Building.bin");
                var root = srv.Tree();
                root.AddSubnode("Lamp", typeof(Lamp)).SetSetting("Level", 5);
                ReliableSerialization.Save(srv, root, file);
                Assert.False(File.Exists(file + ".tmp"));

                // A save cut off before the move leaves a good .tmp beside a broken file.
                File.Copy(file, file + ".tmp");
                File.WriteAllText(file, "broken");
                var loaded = ConfigurationHelper.LoadFrom(srv, file, false);
                loaded.Init(srv, srv.Dir);
                Assert.Equal(5, ((Lamp)loaded.GetNode("Home\\Lamp").NodeObject).Level);
                Assert.Contains(srv.Messages, m => m.StartsWith("Server: Error loading file"));
            }
        }

        /// <summary>Writes NodeHost under the name of the old program.</summary>
        class OldNames : SerializationBinder
        {
            public override void BindToName(Type t, out string assembly, out string name)
            {
                assembly = name = null;
                if (t == typeof(NodeHost)) { assembly = "CMCommon"; name = "CMCommon.CMObjectHost"; }
                if (t == typeof(List<NodeHost>)) { assembly = "mscorlib"; name = "System.Collections.Generic.List`1[[CMCommon.CMObjectHost, CMCommon]]"; }
            }
            public override Type BindToType(string assembly, string name) => null;
        }

        [Fact]
        public void LegacyTypeNamesAreMappedOnLoad()
        {
            var root = new NodeHost("Home", "MelviLix.Plugin.NodeBaseDeviceDemo, MelviLix");
            root.InsertNodeObject("Lamp", typeof(Lamp), null);
            root.Nodes.Add(new NodeHost("Gone", "RenriLia.Gone.Thing, RenriLia.Gone"));
            var ms = new MemoryStream();
            new BinaryFormatter { Binder = new OldNames() }.Serialize(ms, root);
            ms.Position = 0;
            var loaded = ConfigurationHelper.LoadFromStream(ms, false);
            Assert.Contains("List`1[[CMCommon.CMObjectHost", System.Text.Encoding.ASCII.GetString(ms.ToArray()));
            Assert.Equal(new[] { "Lamp", "Gone" }, loaded.Nodes.ConvertAll(n => n.Name));
            Assert.Equal(typeof(Lamp).FullName + ", norsaVan.Tests", loaded.Nodes[0].NodeObjectType);
            Assert.Equal("DorroFen.EmptyNode, DorroFen", loaded.Nodes[1].NodeObjectType);
        }

        [Theory]
        [InlineData(-1, null, License2Status.NotRegistered)]
        [InlineData(12, null, License2Status.Revoked)]
        [InlineData(12, new byte[] { 1, 2, 3 }, License2Status.SignatureError)]
        public void LicenceIsNotAccepted(int id, byte[] signature, License2Status expected)
        {
            var licence = new License2 { ID = id, Signature = signature, LicenseStatus = License2Status.Valid, MachineID = "m", LicensedMachineID = "m" };
            try { licence.VerifyLicense(null); } catch (Exception) { }
            Assert.Equal(expected, licence.LicenseStatus);
        }

        [Fact]
        public void TranslationFallsBackToTheMelviLixTable()
        {
            var nb = TestServer.Browser;
            Assert.Equal("Device connected", nb.Translate("norsaVan.Tests", "DeviceConnected", CultureInfo.InvariantCulture));
            Assert.Equal("Lamp: Error connecting!", nb.Translate("norsaVan.Tests", "Lamp: [ErrorConnecting]!", new CultureInfo("de")));
            Assert.Equal("NoSuchKey", nb.Translate("norsaVan.Tests", "NoSuchKey"));
        }
    }
}
