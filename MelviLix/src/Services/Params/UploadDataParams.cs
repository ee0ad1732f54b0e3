/*
 * One chunk of upload bytes with long length and offset values. It uses the default data contract
 * namespace rather than WebService.
 */
using System;
using System.Runtime.Serialization;

namespace MelviLix.Services.Params
{
    [Serializable]
    [DataContract]
    public class UploadDataParams
    {
        [DataMember]
        public long length;
        [DataMember]
        public long offset;
		[DataMember]
		public byte[] bytes;
    }
}
