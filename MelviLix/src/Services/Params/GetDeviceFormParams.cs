/*
 * Web request data with an object name and a control name, under the WebService contract
 * namespace.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class GetDeviceFormParams
    {
        [DataMember]
        public string objectName;

        [DataMember]
        public string controlName;
    }
}
