/*
 * Enumerations describing license states, two status sets, size profiles and the licensing scheme.
 */
using System;

namespace MelviLix.Data
{
	using Drivers;

	[Serializable]
	public enum LicenseStatus { Unregistered, Valid, Exceeded, WrongID, SignatureError, Revoked, Expired, Demo }

	[Serializable]
	public enum License2Status { Valid, NotRegistered, Exceeded, SignatureError, WrongID, Revoked }

	/// <summary>
	/// Values are not in declaration order, so the number, e.g. Demo = 5, identifies a profile
	/// rather than its position.
	/// </summary>
	[Serializable]
	public enum LicenseProfile { Demo = 5, Small = 0, Basic = 1, Medium = 4, Large = 2, Unlimited = 3 }

	public enum LicenseType { OldLicensing, NewLicensing };
}
