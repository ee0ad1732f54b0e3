/*
 * Web request data giving a node path, a target path and an integer index.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class MoveNodeParams
    {
        [DataMember]
        public string Path;
        [DataMember]
        public string TargetPath;
        [DataMember]
        public int Index;
    }
}
