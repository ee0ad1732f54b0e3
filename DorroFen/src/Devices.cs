/*
 * System folder node for devices that stores no serialized fields. Its one setting forwards to a
 * static camera stream limit.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Log.Common;
using MelviLix.Obsolete;
using MelviLix.Plugin;
using MelviLix.References;
using MelviLix.Data;

namespace DorroFen {
  [Serializable]
  [NodeInfo(DisplayName="Devices", Icon="DorroFen.Icons.Devices.svg",
    Info="Contains devices and input/output data.", FolderNode = true, SystemNode = true)]
  public class Devices : NodeBase {
    public Devices()
      :
      base() {
    }

    public Devices(SerializationInfo info, StreamingContext ctxt)
      :
      base() {
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    }

    /// <summary>
    /// Reads and writes the static FFMpegLimit.Limit, so the value is process-wide and shared by
    /// every Devices instance, and GetObjectData does not save it.
    /// </summary>
    [SettingInfo(DisplayName = "MaxCameraStreams")]
    public int MaxCameraStreams {
      get {
        return MelviLix.Helpers.FFMpegLimit.Limit;
      }
      set {
        MelviLix.Helpers.FFMpegLimit.Limit = value;
      }
    }
  }
}
