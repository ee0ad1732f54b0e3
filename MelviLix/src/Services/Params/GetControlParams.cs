/*
 * Web request data carrying one control ID string.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class GetControlParams
    {
        [DataMember]
        public string controlID;
    }
}
