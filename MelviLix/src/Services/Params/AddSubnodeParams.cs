/*
 * Web request data giving a path, a name and a type as strings, under the WebService contract
 * namespace.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class AddSubnodeParams
    {
        [DataMember]
        public string Path;
        [DataMember]
        public string Name;
        [DataMember]
        public string Type;
    }
}
