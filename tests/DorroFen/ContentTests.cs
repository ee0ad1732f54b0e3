// DorroFen content nodes through the server stand-in: media library, templates and colours, translations.
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DorroFen;
using DorroFen.Template;
using MelviLix.ValueTypes;
using Xunit;

namespace DorroFenTests
{
    public class ContentTests
    {
        [Fact]
        public void MediaFoldersMirrorTheDiskAndKeepUploads()
        {
            using (var s = new StandIn())
            {
                var files = s.B.FilesHost;
                var media = (Media)files.NodeObject;
                var root = Path.Combine(s.B.BuildingFilePath, "Media");
                Directory.CreateDirectory(Path.Combine(root, "Images", "Logos"));
                Directory.CreateDirectory(Path.Combine(root, "Sounds", "Alarms"));
                foreach (var f in new[] { "Images/Logos/a.png", "Images/b.svg", "Images/c.txt", "Sounds/Alarms/x.mp3" })
                    File.WriteAllText(Path.Combine(root, f), f);
                media.LoadDefaultImages(false);
                File.Delete(Path.Combine(root, "Images/b.svg"));
                File.WriteAllText(Path.Combine(root, "Sounds/Alarms/y.mp3"), "y");
                media.LoadDefaultImages(false);
                Assert.Equal(new[] { @"Images", @"Images\Logos", @"Images\Logos\a.png", "Sounds", @"Sounds\Alarms", @"Sounds\Alarms\x.mp3", @"Sounds\Alarms\y.mp3" },
                    files.GetSubnodes(true).Select(n => n.Path.Substring(@"General\Files\".Length)).OrderBy(p => p));
                var listed = (ImageData)files.CallFunction("GetImages", @"General\Files\Images\Logos");
                Assert.Equal(@"General\Files\Images\Logos\a.png", listed.Images.Single().ObjectName);

                // An uploaded image is stored under Media and read back.
                var up = s.B.ImagesHost.AddSubnode("up.png", typeof(DorroFen.MediaFile.ImageFile));
                up.SetMediaFile(new MemoryStream(new byte[] { 1, 2, 3 }));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(root, "Images", "up.png")));
                Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)up.GetMediaFile()).ToArray());

                // A renamed folder is removed from its new place on disk.
                var logos = s[@"General\Files\Images\Logos"];
                logos.Rename("Brands");
                logos.Remove();
                Assert.False(Directory.Exists(Path.Combine(root, "Images", "Brands")));
            }
        }

        [Fact]
        public void TemplateTreeAndSystemColors()
        {
            using (var s = new StandIn())
            {
                Assert.Equal(new[] { "Controls", "Colors" }, s.B.TemplatesHost.Nodes.Select(n => n.Name));
                s.B.ColorsHost.AddSubnode("Accent", typeof(SystemColor));
                var colors = (List<MelviLix.Drawing.SystemColor>)s.B.ColorsHost.CallFunction("GetSystemColors");
                s.B.ColorsHost.CallFunction("SetSystemColor", colors.Single().Path, MelviLix.Drawing.Color.FromArgb(255, 10, 20, 30));
                // Loading the defaults again merges them and keeps the colour set.
                ((Templates)s.B.TemplatesHost.NodeObject).InitTemplates();
                var color = ((List<MelviLix.Drawing.SystemColor>)s.B.ColorsHost.CallFunction("GetSystemColors")).Single();
                Assert.Equal("Accent 10 20 30", color.Name + " " + color.Color.R + " " + color.Color.G + " " + color.Color.B);
            }
        }

        [Fact]
        public void TranslationsRegisteredSelectedAndTranslated()
        {
            using (var s = new StandIn())
            {
                var node = s.B.TranslationsHost;
                s["General\\Users\\User"].RegisterTranslationString("Good morning");
                s["General\\Sun"].RegisterTranslationString("Good morning");
                node.CallFunction("SelectLanguages", (object)new[] { new CultureInfo("de-DE"), new CultureInfo("sl") });
                var table = ((Translations)node.NodeObject).TranslationData;
                var row = table.Rows.Cast<DataRow>().Single();
                Assert.Equal(@"General\Users\User; General\Sun; ", row["path"]);
                row["de"] = "Guten Morgen";
                Assert.Equal("Guten Morgen", new CMString("Good morning") { Host = s.B }.GetTranslatedString(new CultureInfo("de-AT")));
                Assert.Equal("Good morning", s.B.GetTranslation("Good morning", new CultureInfo("sl")));

                node.CallFunction("SelectLanguages", (object)new[] { new CultureInfo("sl") });
                Assert.Equal(new[] { "index", "path", "text", "sl" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // A refresh keeps only the texts the nodes still register.
                Assert.Empty(((DataTable)node.CallFunction("RefreshTranslations")).Rows);
            }
        }
    }
}
