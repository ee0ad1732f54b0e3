/*
 * Web request data naming a file by path and name, under the WebService namespace.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class GetDataFileParam
    {
        [DataMember]
        public string Path;
        [DataMember]
        public string Name;
    }
}
