using MelviLix.Attributes;
using MelviLix.Log.Common;
using System;
using System.ComponentModel;

namespace MelviLix.Plugin
{
	/// <summary>
	/// Tracks whether the device is connected and reports changes to the host.
	/// </summary>
	public class NodeBaseDevice : NodeBase
	{
		private bool mConnected = false;
		private string mLastConnectedMessage;

		public delegate void ConectedDelegate();
		public event ConectedDelegate ConnectEvent;

		[ValueInfo(DisplayName = "Connected", Description = "Connection state of the device.", ValueTaskReadable = true, Controls = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme", Template = "Label", ReadOnly = true)]
		[Browsable(false)]
		public bool Connected => mConnected;

		public void ConnectionEstablished()
		{
			OnConnected(true);
		}

		public void ConnectionDropped()
		{
			OnConnected(false);
		}

		/// <summary>
		/// Set connected state of driver and raise and clear alarms
		/// </summary>
		/// <param name="connected">State of connection</param>
		private void OnConnected(bool connected)
		{
			//Check if state has changed
			if (mConnected != connected)
			{
				//Update connected state
				mConnected = connected;

				//Send connection state change
				Host.PropertyChanged("Connected", mConnected);
			}

			// ConnectEvent fires on every connected report, not only when the state changes.
			if (mConnected)
			{
				//Invoke devices connect event
				if (ConnectEvent != null) ConnectEvent();
			}

			//Check if we are online
			if (mConnected && mLastConnectedMessage != "[DeviceConnected]")
			{
				//Set last message
				mLastConnectedMessage = "[DeviceConnected]";

				//Log
				Host.Message(MessageType.Event, mLastConnectedMessage);
			}
			else if (!mConnected && mLastConnectedMessage != "[ErrorConnecting]")
			{
				//Set last message
				mLastConnectedMessage = "[ErrorConnecting]";

				//Log
				Host.Message(MessageType.Error, mLastConnectedMessage);
			}
		}

		#region Override Methods
		/// <summary>
		/// Init always publishes false, even when already disconnected. The last logged message is
		/// kept, so a drop after Init logs only if "connected" was logged last.
		/// </summary>
		public override void Init()
		{
			base.Init();

			//Set default connect state
			mConnected = false;

			//Send connection state change
			Host.PropertyChanged("Connected", mConnected);
		}
		#endregion
	}
}
