/*
 * Account roles, numbered 0 for Administrator through 3 for Guest.
 */
using System;

namespace MelviLix.Data
{
	[Serializable]
	public enum UserType { Administrator, SuperUser, User, Guest }

}
