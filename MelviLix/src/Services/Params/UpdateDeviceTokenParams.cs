/*
 * Web request data carrying an old token string and a new token string.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class UpdateDeviceTokenParams
    {
        [DataMember]
        public string OldToken;
        [DataMember]
        public string NewToken;
    }
}
