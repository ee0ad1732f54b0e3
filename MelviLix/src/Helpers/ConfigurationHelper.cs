/*
 * Reads a binary-serialized NodeHost tree from a file or a stream and rewrites it to current type
 * names and layout. Both load methods set up a BinaryFormatter the same way, deserialize, and then
 * walk the whole tree with RenameNameSpacesLoop, which maps each node's NodeObjectType string from
 * older namespace and assembly names to current ones. The conversion methods reshape a tree that
 * is already loaded. ConvertFromCM adds a Users folder and then runs ConvertFromNORSAVAN30, which
 * builds the General folder before the Messaging and Sun steps that move nodes into it.
 * ConvertDeviceAndTaskFolders is a separate recursive pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviLix.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel.Security;
using MelviLix.Interfaces;

namespace MelviLix.Helpers
{
    public static class ConfigurationHelper
    {
        #region Building

        /// <summary>
        /// Reads through ReliableSerialization.Load, which falls back to the .tmp copy and returns
        /// null when neither file can be read. A null result is returned without renaming, so
        /// callers must check for it.
        /// </summary>
        public static NodeHost LoadFrom(IServer server, string buildingPath, bool cmConversion)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The formatter asks this binder to resolve each serialized assembly and type name
            // while reading.
            bf.Binder = new TypeNameConverter();
            bf.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;
            if (cmConversion == true)
            {
                // With cmConversion set, the context carries StreamingContextStates.Other, which
                // custom deserialization code in the serialized types receives through its
                // StreamingContext and can test.
                bf.Context = new StreamingContext(StreamingContextStates.Other);
            }
            bf.FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low; //For Deserialization, allow only what is needed for basic objects.
            NodeHost configuration = (NodeHost)ReliableSerialization.Load(server, buildingPath, bf);
            if (configuration != null)
            {
                RenameNameSpacesLoop(configuration);
            }
            return configuration;

        }

        /// <summary>
        /// Uses the same formatter setup as LoadFrom but reads the given stream directly.
        /// Deserialization exceptions reach the caller instead of being logged, and the stream is
        /// not closed here.
        /// </summary>
        public static NodeHost LoadFromStream(Stream str, bool cmConversion)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new TypeNameConverter();
            bf.TypeFormat = FormatterTypeStyle.TypesWhenNeeded;
            if (cmConversion == true)
            {
                bf.Context = new StreamingContext(StreamingContextStates.Other);
            }
            bf.FilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low; //For Deserialization, allow only what is needed for basic objects.
            NodeHost configuration = (NodeHost)bf.Deserialize(str);
            RenameNameSpacesLoop(configuration);
            return configuration;
        }
        #endregion

        #region Conversion

        /// <summary>
        /// Adds a Users folder holding one user node with privilege, username and password
        /// settings, then reorders a child node. It then runs the NORSAVAN30 conversion, so a CM
        /// configuration also gets every later step.
        /// </summary>
        public static void ConvertFromCM(NodeHost configuration)
        {
            NodeHost usersFolder = configuration.AddSubnode("Users", "DorroFen.Users, DorroFen");
            NodeHost user = new NodeHost("User", "DorroFen.User, DorroFen");
            usersFolder.Nodes.Add(user);
            user.Settings = new List<SettingData>();
            user.Settings.Add(new SettingData("Privileges", UserType.Administrator));
            user.Settings.Add(new SettingData("Username", "User"));
            user.Settings.Add(new SettingData("Password", "Pass"));
            configuration.Nodes[4].Move("", 0);

            ConvertFromNORSAVAN30(configuration);
        }

        /// <summary>
        /// Creates the General host and its six fixed subnodes before anything is moved into it.
        /// ConvertEmailAndSMS depends on this, because it moves a node into "General" at position 1
        /// and may add to GeneralHost.
        /// </summary>
        public static void ConvertFromNORSAVAN30(NodeHost configuration)
        {
            NodeHost generalHost = configuration.AddSubnode("General", "DorroFen.SystemNode, DorroFen");
            generalHost.AddSubnode("Translations", "DorroFen.Translations, DorroFen");
            generalHost.AddSubnode("Templates", "DorroFen.Templates, DorroFen");
            generalHost.AddSubnode("Files", "DorroFen.Media, DorroFen");
            generalHost.AddSubnode("Time", "DorroFen.Time, DorroFen");
            generalHost.AddSubnode("Sun", "DorroFen.Sun, DorroFen");
            generalHost.AddSubnode("Web", "DorroFen.Sources, DorroFen");
           
            configuration.Nodes[0].Move("General", 0);//Move General node to the 0 position in the General folder
            configuration.Nodes[3].Move("", 0);

            ConvertEmailAndSMS(configuration);
            ConvertSun(configuration);
        }

        /// <summary>
        /// Keeps at most one Messaging node. The first match is moved to position 1 in General and
        /// renamed, and every further match is removed. With no match, a new node is created under
        /// GeneralHost and put in the same position. Example: three matches leave one node, named
        /// Messaging, at General index 1.
        /// </summary>
        public static void ConvertEmailAndSMS(NodeHost configuration)
        {
            List<NodeHost> ecList = configuration.GetSubnodeList("DorroFen.Messaging, DorroFen");
            if (ecList.Count > 0)
            {
                NodeHost node = ecList[0];
                node.Move("General", 1);
                node.Rename("Messaging");
                if (ecList.Count > 1)
                {
                    for (int i = 1; i < ecList.Count; i++)
                    {
                        ecList[i].Remove();
                    }
                }
            }
            else
            {
                NodeHost newNode = configuration.GeneralHost.AddSubnode("Messaging", "DorroFen.Messaging, DorroFen");
                newNode.Move("General", 1);//Move Messaging node to the 1 position in the General folder
            }
        }

        /// <summary>
        /// Unlike the Messaging step, duplicate Sun nodes are kept. Every match is converted with
        /// the same Location, taken from the configuration's "Location" setting. With no match, a
        /// new Sun node is added under GeneralHost and converted.
        /// </summary>
        public static void ConvertSun(NodeHost configuration)
        {
            List<NodeHost> zrList = configuration.GetSubnodeList("DorroFen.Sun, DorroFen");
            if (zrList.Count > 0)
            {
                NodeHost node = zrList[0];
                Location loc = (Location)configuration.GetSetting("Location");
                Location.ConvertNodeSettings(node, loc);
                if (zrList.Count > 1)
                {
                    for (int i = 1; i < zrList.Count; i++)
                    {
                        Location.ConvertNodeSettings(zrList[i], loc);
                    }
                }
            }
            else
            {
                NodeHost newNode = configuration.GeneralHost.AddSubnode("Sun", "DorroFen.Sun, DorroFen");
                Location.ConvertNodeSettings(newNode, (Location)configuration.GetSetting("Location"));
            }
        }

        /// <summary>
        /// Rewrites NodeObjectType on this node, then recurses into every child, so one call on the
        /// root converts the whole tree. The checks run in order and each one sees the result of
        /// the earlier ones, so a name can change more than once in a single pass.
        /// </summary>
        public static void RenameNameSpacesLoop(NodeHost configuration)
        {
            // Any exception while rewriting this node is swallowed, so the loop below still visits
            // the children. For example, a null NodeObjectType makes Contains throw.
            try
            {
                if (configuration.NodeObjectType.Contains("MelviLix.Main"))
                {
                    // Example: "MelviLix.Main.Variables, MelviLix" becomes "DorroFen.Variables,
                    // DorroFen" here and on the next line. The DorroFen block below then maps it
                    // to "RenriLia.Tasks.Variables, RenriLia.Tasks".
                    configuration.NodeObjectType = configuration.NodeObjectType.Replace("MelviLix.Main", "DorroFen");
                    configuration.NodeObjectType = configuration.NodeObjectType.Replace(", MelviLix", ", DorroFen");
                }
                #region Variables
                if (configuration.NodeObjectType == "RenriLia.Variables.Nodes.DateTime, RenriLia.Variables") configuration.NodeObjectType = "DorroFen.Time, DorroFen";
                if (configuration.NodeObjectType == "RenriLia.Variables.Variables, RenriLia.Variables") configuration.NodeObjectType = "RenriLia.Tasks.Variables, RenriLia.Tasks";
                if (configuration.NodeObjectType.Contains("RenriLia.Variables"))
                {
                    // Replace changes every occurrence, so both the namespace and the assembly
                    // part change. Example: "RenriLia.Variables.Nodes.X, RenriLia.Variables"
                    // becomes "RenriLia.Tasks.Nodes.X, RenriLia.Tasks" and then
                    // "RenriLia.Tasks.Variable.X, RenriLia.Tasks".
                    configuration.NodeObjectType = configuration.NodeObjectType.Replace("RenriLia.Variables", "RenriLia.Tasks");
                    configuration.NodeObjectType = configuration.NodeObjectType.Replace(", RenriLia.Variables", ", RenriLia.Tasks");
                    if (configuration.NodeObjectType.Contains("RenriLia.Tasks.Nodes"))
                    {
                        configuration.NodeObjectType = configuration.NodeObjectType.Replace("RenriLia.Tasks.Nodes", "RenriLia.Tasks.Variable");
                    }
                }
                #endregion
                #region SMSAndEmail
                if (configuration.NodeObjectType == "RenriLia.SMSAndEmail.SMSEmail, RenriLia.SMSAndEmail") configuration.NodeObjectType = "DorroFen.Messaging, DorroFen";
                if (configuration.NodeObjectType == "RenriLia.SMSAndEmail.Messages.OutgoingMessage, RenriLia.SMSAndEmail") configuration.NodeObjectType = "RenriLia.Tasks.Messaging.OutgoingMessage, RenriLia.Tasks";
                if (configuration.NodeObjectType == "RenriLia.SMSAndEmail.Messages.IncomingMessage, RenriLia.SMSAndEmail") configuration.NodeObjectType = "RenriLia.Tasks.Messaging.IncomingMessage, RenriLia.Tasks";
                #endregion
                #region SunriseSunset
                if (configuration.NodeObjectType == "RenriLia.SunriseSunset.SunriseSunset, RenriLia.SunriseSunset") configuration.NodeObjectType = "DorroFen.Sun, DorroFen";
                #endregion
                #region DorroFen
                if (configuration.NodeObjectType == "DorroFen.Variables, DorroFen") configuration.NodeObjectType = "RenriLia.Tasks.Variables, RenriLia.Tasks";
                // Example: "DorroFen.VariableText, DorroFen" becomes "RenriLia.Tasks.VariableText,
                // RenriLia.Tasks".
                if (configuration.NodeObjectType.Contains("DorroFen.Variable"))
                {
                    configuration.NodeObjectType = configuration.NodeObjectType.Replace("DorroFen.Variable", "RenriLia.Tasks.Variable");
                    configuration.NodeObjectType = configuration.NodeObjectType.Replace(", DorroFen", ", RenriLia.Tasks");
                }
                #endregion
                #region Basic
                if (configuration.NodeObjectType == "RenriLia.Basic.BasicHttp, RenriLia.Basic") configuration.NodeObjectType = "RenriLia.Http.BasicHttp, RenriLia.Http";
                if (configuration.NodeObjectType == "RenriLia.Basic.Commands.HttpCommand, RenriLia.Basic") configuration.NodeObjectType = "RenriLia.Http.Commands.HttpCommand, RenriLia.Http";
                if (configuration.NodeObjectType == "RenriLia.Basic.Receiver.Boolean2, RenriLia.Basic") configuration.NodeObjectType = "RenriLia.Http.Values.Boolean, RenriLia.Http";
                if (configuration.NodeObjectType == "RenriLia.Basic.Receiver.Integer, RenriLia.Basic") configuration.NodeObjectType = "RenriLia.Http.Values.Integer, RenriLia.Http";
                if (configuration.NodeObjectType == "RenriLia.Basic.Receiver.Double, RenriLia.Basic") configuration.NodeObjectType = "RenriLia.Http.Values.Double, RenriLia.Http";
                if (configuration.NodeObjectType == "RenriLia.Basic.Receiver.String, RenriLia.Basic") configuration.NodeObjectType = "RenriLia.Http.Values.String, RenriLia.Http";
                #endregion
                #region HUE
                if (configuration.NodeObjectType == "RenriLia.HUE.HUELamp, RenriLia.HUE") configuration.NodeObjectType = "RenriLia.HUE.Lights.ExtendedLight, RenriLia.HUE";
                #endregion
                #region Alexa
                if (configuration.NodeObjectType == "NORSAVANAlexa.Appliances, NORSAVANAlexa") configuration.NodeObjectType = "NORSAVANAlexa.Endpoints, NORSAVANAlexa";
                if (configuration.NodeObjectType == "NORSAVANAlexa.Appliance, NORSAVANAlexa") configuration.NodeObjectType = "NORSAVANAlexa.Endpoint, NORSAVANAlexa";
                if (configuration.NodeObjectType == "NORSAVANAlexa.Scene, NORSAVANAlexa") configuration.NodeObjectType = "NORSAVANAlexa.Endpoint, NORSAVANAlexa";
                #endregion
                #region DorroFen SystemNode
                // A node whose Path is "General" gets the General type, whatever type it had
                // before.
                if (configuration.NodeObjectType == "DorroFen.SystemNode, DorroFen" || configuration.Path == "General") configuration.NodeObjectType = "DorroFen.General, DorroFen";
                #endregion
                #region Missing Types
                // Type.GetType returns null when the type or its assembly cannot be resolved in
                // this process, and such nodes fall back to EmptyNode. The result therefore
                // depends on which assemblies can be loaded when the tree is read.
                if (Type.GetType(configuration.NodeObjectType) == null) configuration.NodeObjectType = "DorroFen.EmptyNode, DorroFen";
                #endregion
            }
            catch (Exception) { }
            // Children are visited depth first, after their parent has been rewritten.
            foreach (NodeHost tNode in configuration.Nodes)
                RenameNameSpacesLoop(tNode);
        }

        /// <summary>
        /// Devices and Tasks nodes with Depth greater than 1 are retyped as their folder variants,
        /// while those at Depth 0 or 1 keep their type. The walk then continues into every child.
        /// </summary>
        public static void ConvertDeviceAndTaskFolders(NodeHost node)
        {
            if (node.NodeObjectType == "DorroFen.Devices, DorroFen" && node.Depth > 1 )
            {
                node.NodeObjectType = "DorroFen.DevicesFolder, DorroFen";
            }
            if (node.NodeObjectType == "DorroFen.Tasks, DorroFen" && node.Depth > 1)
            {
                node.NodeObjectType = "DorroFen.TasksFolder, DorroFen";
            }
            foreach (NodeHost tNode in node.Nodes)
                ConvertDeviceAndTaskFolders(tNode);
        }
        #endregion
    }
}
