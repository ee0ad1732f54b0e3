/*
 * Login reply serialized under the WebService contract namespace. It carries status, session ID,
 * user and device paths, license JSON, server version, language, privileges and several time
 * values.
 */
using System.Runtime.Serialization;

namespace MelviLix.Services.Result
{
    [DataContract(Namespace = "WebService")]
    public class LoginResult
    {
        [DataMember]
        public string Status { get; set; }
        /// <summary>
        /// Typed as object, so whatever runtime type is assigned here must be one the data contract
        /// serializer knows.
        /// </summary>
        [DataMember]
        public object SessionID;
        [DataMember]
        public string UserPath { get; set; }
        [DataMember]
        public string LicenseJSON { get; set; }
        [DataMember]
        public string ServerVersion { get; set; }
        [DataMember]
        public long TranslationsTime { get; set; }
        [DataMember]
        public long StartTime { get; set; }
        [DataMember]
        public string Language { get; set; }
        [DataMember]
        public Data.UserType Privileges { get; set; }
        [DataMember]
        public double ServerTime { get; set; }
        [DataMember]
        public string DeviceName { get; set; }
        [DataMember]
        public string DevicePath { get; set; }
        /// <summary>
        /// A field rather than a property; DataMember serializes it the same way.
        /// </summary>
        [DataMember]
        public int ServerUTCOffset;
    }
}
