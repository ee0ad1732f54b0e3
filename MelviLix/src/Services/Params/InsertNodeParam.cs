/*
 * Web request data with a path, an array string and an index, plus the two flags replaceMain and
 * replaceSubnodes, under the WebService namespace.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class InsertNodeParam
    {
        [DataMember]
        public string path;
        [DataMember]
        public string array;
        [DataMember]
        public int index;
        [DataMember]
        public bool replaceMain;
        [DataMember]
        public bool replaceSubnodes;
    }
}
