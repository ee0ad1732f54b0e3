/*
 * Manages the Files node: it keeps an Images and a Sounds subnode, fills the building's Media
 * directory from a zip embedded in the NORSAVANDefault assembly, and answers folder-browsing
 * queries over the image tree. InitMedia decides whether to extract. LoadDefaultImages does the
 * extraction and then re-initializes both subnodes. GetImages returns one folder level as
 * ImageData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Log.Common;
using MelviLix.Obsolete;
using MelviLix.Plugin;
using MelviLix.References;
using MelviLix.Data;
using DorroFen.Helpers;
using DorroFen.MediaFile;
using Ionic.Zip;
using System.IO;
using System.Reflection;

namespace DorroFen {
  /// <summary>
  /// Result of GetImages. Folders holds the parent folder path, when there is one, then the
  /// subfolder paths; Images holds one reference per image file.
  /// </summary>
  [Serializable]
  public class ImageData {
    public List<ImageReference> Images;
    public List<string> Folders;

    public ImageData() {
    }
  }
  
  [Serializable]
  [NodeInfo(DisplayName = "Files", Icon = "DorroFen.Icons.Media.svg",
    Info = "Node storing image and sound files.", ConfigPanel = "DorroFen.Config.MediaPanel, DorroFen", SystemNode = true)]
  public class Media : NodeBase {
    public void InitMedia(bool upgradeImages) {
      if (Host.Nodes.Count == 0) {
        Host.AddSubnode("Images", typeof(ImageFolder));
        Host.AddSubnode("Sounds", typeof(SoundFolder));
      }

      string path = Host.BuildingFilePath;
      char dirsep = Path.DirectorySeparatorChar;
      // A missing Media directory always triggers a full extraction. An existing one is refreshed
      // only when upgradeImages is true, and then files are overwritten in place without removing
      // extra ones.
      if (!Directory.Exists(path + dirsep + "Media")) {
        LoadDefaultImages(true);
      }
      else
      if (upgradeImages) {
        LoadDefaultImages(false);
      }
    }
    [FunctionInfo]
    public void LoadDefaultImages(bool overwrite) {
      // With overwrite, the whole Media directory is deleted recursively first, so any files added
      // there are lost.
      if (overwrite) {
        string path = Host.BuildingFilePath;
        char dirsep = Path.DirectorySeparatorChar;
        if (Directory.Exists(path + dirsep + "Media"))
          Directory.Delete(path + dirsep + "Media", true);
      }
      CreateImagesFromZip(Host.BuildingFilePath);
      // Indexes 0 and 1 assume the Images and Sounds subnodes, in the order InitMedia creates
      // them.
      Host.Nodes[0].NodeObject.Init();
      Host.Nodes[1].NodeObject.Init();
    }

    private static void CreateImagesFromZip(string buildingPath) {
      using (Stream stream = Assembly.Load("NORSAVANDefault").GetManifestResourceStream("NORSAVANDefault.Media.zip")) {
        using (ZipFile zip = ZipFile.Read(stream)) {
         foreach (ZipEntry e in zip) {
            e.Extract(buildingPath, ExtractExistingFileAction.OverwriteSilently);
         }
       }
      }
    }
    [FunctionInfo(Hidden = true)]
    public ImageData GetImages(string path) {
      ImageData imageData = new ImageData();
      imageData.Folders = new List<string>();
      imageData.Images = new List<ImageReference>();
      // Only paths under the images host joined with a backslash are made relative; for example
      // ImagesHost.Path + "\Icons" becomes "Icons". Any other path becomes an empty string.
      if (path.StartsWith(Host.ImagesHost.Path + "\\")) {
        path = path.Replace(Host.ImagesHost.Path + "\\", "");
      } else
        path = "";
      NodeHost parentImages = Host.ImagesHost.GetNode(path);
      // When the path names an image file, browsing starts from its folder.
      if (parentImages.NodeObject is ImageFile) {
        parentImages = parentImages.Parent;
      }
      // The parent folder is listed first, so the caller can navigate up.
      if (parentImages.Parent.NodeObject is ImageFolder) {
        imageData.Folders.Add(parentImages.Parent.Path);
      }
      if (parentImages.NodeObject is ImageFolder) {
        foreach (NodeHost nh in parentImages.Nodes) {
          if (nh.NodeObject is ImageFolder) {
            imageData.Folders.Add(nh.Path);
          } else if (nh.NodeObject is ImageFile) {
            ImageReference ir = new ImageReference();
            ir.ObjectName = nh.Path;
            imageData.Images.Add(ir);
          }
        }
      }
      return imageData;
    } 
  }
}
