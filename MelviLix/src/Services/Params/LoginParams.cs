/*
 * Login request data: user name, password, device name, OS and push token, plus two flags.
 * RememberMe is a property while the rest are fields, and DataMember serializes both the same way.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class LoginParams
    {
        [DataMember]
        public string UserName;
        [DataMember]
        public string Password;
        [DataMember]
        public string DeviceName;
        [DataMember]
        public string OS;
        [DataMember]
        public string PushToken;
        [DataMember]
        public bool PreventSession;
        [DataMember]
        public bool RememberMe { get; set; }
    }
}
