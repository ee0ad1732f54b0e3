/*
 * Outcome of a message send: a success flag and a status text.
 */
namespace MelviLix.Cloud
{
	public class SendMessageResult
	{
		public bool Success { get; set; }
		public string Status { get; set; }
	}
}
