/*
 * Action in the undo namespace that adds its admin log type and a short string form.
 */
using MelviLix.Data;
using MelviLix.Log.Data;

namespace MelviLix.Log.Undo
{
	public interface IAdminAction : IAction
	{
		AdminLogSourceType LogType();

		string ToShortString();
	}
}
