/*
 * Web request data naming a value by object and value name, one setting name, and that setting's
 * value as a string.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class SetValueSettingsParams
    {
        [DataMember]
        public string objectName;
        [DataMember]
        public string valueName;
        [DataMember]
        public string settingName;
        [DataMember]
        public string value;
    }
}
