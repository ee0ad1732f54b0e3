/*
 * Serializable data pairing a node path with a list of NodeFile entries.
 */
using MelviLix.Data;
using System;
using System.Collections.Generic;

namespace MelviLix.Services.Params
{
    [Serializable]
    public class UploadNodeFilesParams
    {
        public string Path;
        public List<NodeFile> Files;
    }
}
