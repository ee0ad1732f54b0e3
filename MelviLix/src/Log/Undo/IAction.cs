namespace MelviLix.Log.Undo
{
	/// <summary>
	/// Marker for an entry of the undo/redo history.
	/// </summary>
	public interface IAction
	{
	}
}
