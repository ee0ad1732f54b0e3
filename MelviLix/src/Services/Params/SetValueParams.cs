/*
 * Web request data naming a value by object and value name, with the value to set given as a
 * string.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class SetValueParams
    {
        [DataMember]
        public string objectName;
        [DataMember]
        public string valueName;
        [DataMember]
        public string value;
    }
}
