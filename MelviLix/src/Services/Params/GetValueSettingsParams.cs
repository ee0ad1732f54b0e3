/*
 * Web request data identifying a value by object name and value name, the same shape as
 * GetValueParams.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class GetValueSettingsParams
    {
        [DataMember]
        public string objectName;
        [DataMember]
        public string valueName;
    }
}
