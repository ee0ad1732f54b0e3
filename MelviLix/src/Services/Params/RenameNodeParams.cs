/*
 * Web request data pairing a node path with a name string.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class RenameNodeParams
    {
        [DataMember]
        public string Path;
        [DataMember]
        public string Name;
    }
}
