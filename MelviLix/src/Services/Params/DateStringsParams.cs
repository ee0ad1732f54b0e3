/*
 * Web request data holding a year, month and day as separate integers. No range is checked here.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class DateStringsParams
    {
        [DataMember]
        public int Year;
        [DataMember]
        public int Month;
        [DataMember]
        public int Day;
    }
}
