/*
 * A token that carries a username, a random nonce and a signature, and travels as Base64 of its
 * BinaryFormatter form. Base64Decode restores it with a binder that accepts only this type.
 * CheckSignature then verifies the signature as an RSA SHA-1 signature over the bytes from
 * ComputeHash. Username and Nonce must be final before signing, because the hash covers both of
 * them.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

namespace MelviLix.Services.Authentication
{
	[Serializable]
	public class APIAuthToken
	{
		public string Username { get; set; }
		public string Nonce { get; set; }
		public byte[] Signature { get; set; }

		public APIAuthToken()
		{
			// The nonce is a new GUID in 32 hex digits with no dashes, so each new token hashes
			// differently even for the same user.
			Nonce = Guid.NewGuid().ToString("N");
		}

		public byte[] ComputeHash()
		{
			string hashData = "";

			// The two values are joined with no separator: user "ab" with nonce "c1" gives the
			// same bytes as user "a" with nonce "bc1".
			hashData += Username;
			hashData += Nonce;

			return new System.Text.UTF8Encoding().GetBytes(hashData);
		}

		public bool CheckSignature()
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				byte[] blob = new byte[] { /* RSA public key CSP blob placeholder */ };
				using (SHA1 sha1 = SHA1.Create())
				{
					rsa.ImportCspBlob(blob);
					// When no signature is present, the method reaches the final return false
					// instead of throwing.
					if (Signature != null)
					{
						return rsa.VerifyData(ComputeHash(), sha1, Signature);
					}
				}
			}

			return false;
		}

		public string Base64Encode()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, this);

				return System.Convert.ToBase64String(stream.ToArray());
			}
		}

		public static APIAuthToken Base64Decode(string base64String)
		{
			var bytes = System.Convert.FromBase64String(base64String);
			using (MemoryStream stream = new MemoryStream(bytes, 0, bytes.Length))
			{
				stream.Write(bytes, 0, bytes.Length);
				stream.Position = 0;
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new TokenBinder();
				return (APIAuthToken)formatter.Deserialize(stream);
			}
		}

		/// <summary>
		/// Only allows the token type to be deserialized
		/// </summary>
		private sealed class TokenBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// Any other type name in the stream throws SerializationException, so decoding
				// stops instead of returning a different object.
				if (typeName == typeof(APIAuthToken).FullName)
				{
					return typeof(APIAuthToken);
				}

				throw new SerializationException("Unexpected type in token: " + typeName);
			}
		}
	}
}
