/*
 * Web request data for one value, named by object and value name. It carries texts for true and
 * false, a unit, a minimum and maximum, a count of decimal places, and a list of enum item
 * descriptions. Nothing here checks that MinValue lies below MaxValue.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace MelviLix.Services.Params
{
    [DataContract(Namespace = "WebService")]
    public class SetValueUnitsParams
    {
        [DataMember]
        public string objectName;
        [DataMember]
        public string valueName;
        [DataMember]
        public string TextTrue;
        [DataMember]
        public string TextFalse;
        [DataMember]
        public string Unit;
        [DataMember]
        public double MaxValue;
        [DataMember]
        public double MinValue;
        [DataMember]
        public int DecimalPlaces;
        [DataMember]
        public List<MelviLix.ValueTypes.EnumItem> Descriptions;
    }
}
