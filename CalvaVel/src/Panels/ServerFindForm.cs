using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using FenbeTor.Helpers;
using MelviLix.Helpers;

namespace CalvaVel.Panels
{
	/// <summary>
	/// Finds controllers on the LAN. It sends REQUESTIDENTIFIER (4 bytes) to Target on
	/// ServerDiscoveryCommon.REQUESTPORT and lists, for three seconds, the answers that arrive on
	/// RESPONSEPORT: RESPONSEIDENTIFIER (4 bytes) followed by the controller's location name (a
	/// string written with ServerDiscoveryCommon.ObjectToByteArray). The address is the sender's.
	/// </summary>
	public class ServerFindForm : Form
	{
		/// <summary>
		/// Where the request goes: the LAN broadcast address unless NORSAVAN_DISCOVERY_TARGET (or the code) sets another.
		/// </summary>
		public static IPAddress Target { get; set; } = IPAddress.Parse(Environment.GetEnvironmentVariable("NORSAVAN_DISCOVERY_TARGET") ?? "255.255.255.255");

		public string SelectedLocation { get; private set; }
		public string SelectedIP { get; private set; }

		private ResourceManager mResourceManager = new ResourceManager("CalvaVel.Properties.Localization", Assembly.Load("CalvaVel"));

		private ListBox listBoxServers;
		private Panel panelButtons;
		private CMButton cmButtonFind;
		private CMButton cmButtonOK;
		private CMButton cmButtonCancel;

		public ServerFindForm()
		{
			InitializeComponent();
			Text = cmButtonFind.Text = mResourceManager.GetString("Find");
			cmButtonOK.Text = mResourceManager.GetString("OK");
			cmButtonCancel.Text = mResourceManager.GetString("Cancel");
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Find();
		}

		private void Find()
		{
			listBoxServers.Items.Clear();
			new Thread(() =>
			{
				try
				{
					using (var udp = new UdpClient(ServerDiscoveryCommon.RESPONSEPORT) { EnableBroadcast = true })
					{
						var request = new byte[4];
						ServerDiscoveryCommon.WriteIntToByteArray(request, 0, ServerDiscoveryCommon.REQUESTIDENTIFIER);
						udp.Send(request, request.Length, new IPEndPoint(Target, ServerDiscoveryCommon.REQUESTPORT));
						udp.Client.ReceiveTimeout = 3000;
						// Ends with the receive timeout.
						while (true)
						{
							var from = new IPEndPoint(IPAddress.Any, 0);
							var data = udp.Receive(ref from);
							if (data.Length <= 4 || ServerDiscoveryCommon.ReadIntFromByteArray(data, 0) != ServerDiscoveryCommon.RESPONSEIDENTIFIER) continue;
							var server = Tuple.Create(ServerDiscoveryCommon.ByteArrayToObject(data.Skip(4).ToArray()) as string, from.Address.ToString());
							BeginInvoke(new MethodInvoker(() => listBoxServers.Items.Add(server)));
						}
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		private void cmButtonFind_Click(object sender, EventArgs e)
		{
			Find();
		}

		private void cmButtonOK_Click(object sender, EventArgs e)
		{
			if (!(listBoxServers.SelectedItem is Tuple<string, string> server)) return;
			SelectedLocation = server.Item1;
			SelectedIP = server.Item2;
			DialogResult = DialogResult.OK;
		}

		private void cmButtonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// A dialog button docked right, as the client's small forms and panels use it.
		/// </summary>
		public static CMButton NewButton(string name, string imageSvg, EventHandler click)
		{
			var button = new CMButton
			{
				Name = name,
				BackColor = Color.Transparent,
				ColorIcon = true,
				Dock = DockStyle.Right,
				Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel),
				ImageSvg = imageSvg,
				Size = new Size(90, 50),
				TextColor = Color.Black
			};
			button.Click += click;
			return button;
		}

		private void InitializeComponent()
		{
			listBoxServers = new ListBox();
			panelButtons = new Panel();
			cmButtonFind = NewButton("cmButtonFind", "Search", cmButtonFind_Click);
			cmButtonOK = NewButton("cmButtonOK", "OK", cmButtonOK_Click);
			cmButtonCancel = NewButton("cmButtonCancel", "Cancel", cmButtonCancel_Click);
			panelButtons.SuspendLayout();
			SuspendLayout();
			// 
			// listBoxServers
			// 
			listBoxServers.Dock = DockStyle.Fill;
			listBoxServers.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			listBoxServers.Name = "listBoxServers";
			listBoxServers.DoubleClick += new EventHandler(cmButtonOK_Click);
			// 
			// panelButtons
			// 
			panelButtons.Controls.Add(cmButtonFind);
			panelButtons.Controls.Add(cmButtonCancel);
			panelButtons.Controls.Add(cmButtonOK);
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Name = "panelButtons";
			panelButtons.Size = new Size(400, 50);
			// 
			// ServerFindForm
			// 
			BackColor = Color.White;
			ClientSize = new Size(400, 300);
			Controls.Add(listBoxServers);
			Controls.Add(panelButtons);
			Name = "ServerFindForm";
			StartPosition = FormStartPosition.CenterParent;
			panelButtons.ResumeLayout(false);
			panelButtons.PerformLayout();
			ResumeLayout(false);
		}
	}
}
