/*
 * Declares the contract a connection implementation offers to the panels: Connect and Disconnect
 * for a profile, plus events that report status text, progress, and a completed connection along
 * with the profile used.
 */
using System;
using CalvaVel.Data;
using CalvaVel.Panels;

namespace CalvaVel
{
	public delegate void ConnectedDelegate(IConnection connection, ConnectionProfile currentProfile);
	public delegate void ConnectionStatusDelegate(ConnectionStatusFormState state, String message);
	public delegate void DownloadNewVersionDelegate();
	public delegate void SetProgressBarDelegate(int value);
	public interface IConnection
	{
		event ConnectionStatusDelegate SetConnectionStatus;
		event SetProgressBarDelegate SetProgressBar;
		event ConnectedDelegate Connected;

		void Connect(ConnectionProfile profile);

		void Disconnect();
		void WriteConnectionStatus(ConnectionStatusFormState state, String message);
	}
}
