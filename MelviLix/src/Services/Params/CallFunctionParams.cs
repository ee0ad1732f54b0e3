/*
 * Web request data giving an object name, a function name and a string array of values, under the
 * WebService namespace.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class CallFunctionParams
    {
        [DataMember]
        public string objectName;
        [DataMember]
        public string functionName;
        [DataMember]
        public string[] value;
    }
}
