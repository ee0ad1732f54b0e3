/*
 * Web request data carrying a single node path.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class NodePathParams
    {
        [DataMember]
        public string Path;
    }
}
