using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MelviLix.Helpers.Serialization
{
    /// <summary>
    /// JSON through Newtonsoft. Types that implement ISerializable are written with GetObjectData and
    /// read with their deserialization constructor, so types without a parameterless constructor
    /// (ConnectionProfile) round-trip.
    /// </summary>
    public static class NorsavanSerializer
    {
        private static readonly JsonSerializerSettings mSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableInterface = false }
        };

        public static string Serialize(object obj) => JsonConvert.SerializeObject(obj, mSettings);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, mSettings);
    }
}
