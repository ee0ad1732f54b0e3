// Writes NORSAVANDefault.Templates.norsavan, the empty template tree: the Templates node with its Controls and
// Colors folders and nothing in them. Run from this folder after building DorroFen:
//   mcs TemplatesGenerator.cs -r:../../DorroFen/bin/Debug/MelviLix.dll -out:/tmp/TemplatesGenerator.exe
//   MONO_PATH=../../DorroFen/bin/Debug mono /tmp/TemplatesGenerator.exe
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MelviLix.Data;

class TemplatesGenerator
{
    static void Main()
    {
        var templates = new NodeHost("Templates", "DorroFen.Templates, DorroFen", new List<SettingData>());
        templates.Nodes.Add(new NodeHost("Controls", "DorroFen.Template.ThemeControls, DorroFen", new List<SettingData>()));
        templates.Nodes.Add(new NodeHost("Colors", "DorroFen.Template.SystemColors, DorroFen", new List<SettingData>()));
        using (var stream = File.Create("NORSAVANDefault.Templates.norsavan"))
            new BinaryFormatter().Serialize(stream, templates);
    }
}
