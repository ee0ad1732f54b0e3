/*
 * Web request data carrying the path of one node.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class RemoveNodeParams
    {
        [DataMember]
        public string Path;
    }
}
