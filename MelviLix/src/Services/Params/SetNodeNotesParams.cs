/*
 * Web request data pairing a node path with a notes string.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class SetNodeNotesParams
    {
        [DataMember]
        public string Path;
        [DataMember]
        public string Notes;
    }
}
