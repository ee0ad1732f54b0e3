/*
 * Defines the configuration-panel contract: reading and changing the NodeHost tree (add, copy,
 * replace, import, remove, rename, move), its settings, values and units, node files and media
 * streams, icons and bitmaps, undo and redo, and status, license and update indicators. Other
 * editors plug in through RegisterSubnodeManager and RegisterImagesEditor, which take the
 * ISubnodeManager and IImagesEditor contracts. IConfigMain hands out an IConfig through its
 * IConfigPanel property.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using MelviLix.Data;
using MelviLix.References;
using MelviLix.Log.Common;
using MelviLix.NameSpace;
using MelviLix.Services;
using MelviLix.Helpers;
using MelviLix.Services.Params;

namespace MelviLix.Interfaces
{
    public interface IConfig
    {
        NodeHost Configuration { get; set; }

        NamespaceBrowser NameSpaceBrowser { get; set; }

        IWebService WebService { get; set; }

        void RefreshTreeNode(NodeHost host);
        void RefreshSubnodes(NodeHost filesHost);
        void ErrorMessage(string message);
        void ShowHelp(string type);
        string ServerURL { get; set; }
        object SetSetting(NodeHost target, string propertyName, object recData);
        object SetValue(NodeHost host, string name, object val);
        void SetValueSetting(string path, string valueName, string settingName, object value);
        object GetProperty(string deviceName, string deviceProperty);
        object CallFunction(string objectName, string functionName, params object[] arguments);
        NodeHost AddSubnode(NodeHost path, string name, string nodeType);
        NodeHost AddSubnodeCopy(NodeHost path, NodeHost source, int index);
        NodeHost ReplaceNode(NodeHost target, NodeHost source);

        NodeHost ImportNode(NodeHost target, NodeHost source, bool replaceSubnodes);

        bool RemoveNode(NodeHost node);
        bool RenameNode(NodeHost node, string newName);
        bool MoveNode(NodeHost node, string targetPath, int index);
        /// <summary>
        /// GetDataFile takes the node path and then the file name, while SetDataFile puts the
        /// stream between path and name, so keep the argument order straight when pairing them.
        /// </summary>
        Stream GetDataFile(string nodepath, string name);
        void SetDataFile(string path, Stream upstream, string name);
        object GetConfigNodes();
        object GetNodeObject(string path);
        NodeHost GetNodeCopy(string path);
        void UpdateLicenseStatus(bool licenseError);
        void UpdateUpdatesStatus(bool newUpdates);
        Bitmap GetIcon(string assembly, string icon, int size);

        Bitmap GetMedia(ImageReference image, int size);
        void ResetMedia(ImageReference image);
        MelviLix.Data.ValueData GetValueData(string path, string valueName);
        NodeHost ExportConfiguration(string path);
        /// <summary>
        /// Parameterless overload, separate from the NodeHost-based ImportNode above; the caller
        /// passes it no source node or stream.
        /// </summary>
        void ImportNode();
        void ExportNode();
        void SelectNode(string linkString);
        void ImportConfiguration(Stream stream);
        void ShowValueSettings(NodeHost host);
        void StartBackup();
        MelviLix.Helpers.ChangedValues GetChangedValues(string path, DateTime lastCheckTime);
        /// <summary>
        /// The parameter named toString carries the status text, and the MessageType sets its kind.
        /// </summary>
        void SetStatusText(string toString, MelviLix.Log.Common.MessageType type);
        void SetMediaFile(string path, Stream str);
        Stream GetMediaFile(string path);
        Bitmap GetImageFromArray(byte[] bytes, string name, int size);
        void Undo();
        void Redo();
        /// <summary>
        /// DownloadNodeFiles and UploadNodeFiles exchange a node path's files in the same
        /// List&lt;NodeFile&gt; shape, so the output of one fits the input of the other.
        /// </summary>
        List<NodeFile> DownloadNodeFiles(string path);
        void UploadNodeFiles(string path, List<NodeFile> nodeFiles);
        void RegisterSubnodeManager(ISubnodeManager manager);
        void RegisterImagesEditor(IImagesEditor editor);
        void SetValueUnits(string path, string valueName, SetValueUnitsParams value);
        void SetNodeNotes(string path, string text);
    }
}
