/*
 * User log source types for IServer.LogUserMessage, numbered from Login = 0 to SetValueError = 5.
 */
namespace MelviLix.Log.Data
{
    public enum UserLogSourceType
    {
		Login,
		LoginError,
		Logout,
		SessionExpired,
		SetValue,
		SetValueError
	}
}
