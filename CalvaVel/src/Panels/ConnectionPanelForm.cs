/*
 * Lists the states a connection status form can show, and the interfaces that let a host hand out
 * settings and about panels, track reconnects and receive a finished connection.
 */
namespace CalvaVel.Panels
{
	public enum ConnectionStatusFormState {
		CancelEnabled,
		CancelDisabled,
		Connected,
		LoginError,
		DownloadNewVersion,
		UpdatePlugins,
		Confirmation,
		Error,
		Close,
		Normal,
		DifferentVersion,
		ConnectionError,
		Unathorized
	}

	public interface IConnectionPanelForm
	{
		void ShowPanel(ProfilePanel host);
	}

	public interface IConnectionPanelHost
	{
		IConnectionPanelForm GetSettingsPanel();
		IConnectionPanelForm GetAboutPanel();
		void Close();
		bool Reconnect { set; get; }
		void OnConnected(IConnection connection, Data.ConnectionProfile currentProfile);
	}
}
