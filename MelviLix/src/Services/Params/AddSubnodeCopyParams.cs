/*
 * Web request data holding a path, an array string and an integer index, serialized under the
 * WebService contract namespace.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class AddSubnodeCopyParams
    {
        [DataMember]
        public string path;
        [DataMember]
        public string array;
        [DataMember]
        public int index;
    }
}
