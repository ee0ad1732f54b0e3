using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using FenbeTor.Helpers;
using MelviLix.Helpers;

namespace CalvaVel.Panels
{
	/// <summary>
	/// Shows the program's name and installed version in place of the profile list; the close
	/// button returns to the list.
	/// </summary>
	public class AboutPanel : UserControl, IConnectionPanelForm
	{
		private readonly IInstall mInstall;
		private ProfilePanel mHost;
		private ResourceManager mResourceManager = new ResourceManager("CalvaVel.Properties.Localization", Assembly.Load("CalvaVel"));

		private Panel panelTop;
		private Label labelTitle;
		private CMButton cmButtonClose;
		private Label labelInfo;

		public AboutPanel(IInstall install)
		{
			mInstall = install;
			InitializeComponent();
			labelTitle.Text = mResourceManager.GetString("About");
			labelInfo.Text = AssemblyInfo.GetAssemblyTitle() + "\n\n" + mInstall.AppName + " " + mResourceManager.GetString("Version") + " " + AssemblyInfo.GetInstalledVersion();
		}

		public void ShowPanel(ProfilePanel host)
		{
			mHost = host;
			host.ShowControl(this);
		}

		private void cmButtonClose_Click(object sender, EventArgs e)
		{
			mHost.ShowProfiles();
			Dispose();
		}

		private void InitializeComponent()
		{
			panelTop = new Panel();
			labelTitle = new Label();
			cmButtonClose = new CMButton();
			labelInfo = new Label();
			panelTop.SuspendLayout();
			SuspendLayout();
			// 
			// panelTop
			// 
			panelTop.BackColor = Color.WhiteSmoke;
			panelTop.Controls.Add(labelTitle);
			panelTop.Controls.Add(cmButtonClose);
			panelTop.Dock = DockStyle.Top;
			panelTop.Name = "panelTop";
			panelTop.Size = new Size(800, 40);
			// 
			// labelTitle
			// 
			labelTitle.Dock = DockStyle.Fill;
			labelTitle.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			labelTitle.Name = "labelTitle";
			labelTitle.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// cmButtonClose
			// 
			cmButtonClose.BackColor = Color.Transparent;
			cmButtonClose.ColorIcon = true;
			cmButtonClose.Dock = DockStyle.Right;
			cmButtonClose.HideBorder = true;
			cmButtonClose.HideShadows = true;
			cmButtonClose.ImageSvg = "Close";
			cmButtonClose.Name = "cmButtonClose";
			cmButtonClose.Size = new Size(40, 40);
			cmButtonClose.Click += new EventHandler(cmButtonClose_Click);
			// 
			// labelInfo
			// 
			labelInfo.Dock = DockStyle.Fill;
			labelInfo.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			labelInfo.Name = "labelInfo";
			labelInfo.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// AboutPanel
			// 
			BackColor = Color.White;
			Controls.Add(labelInfo);
			Controls.Add(panelTop);
			Name = "AboutPanel";
			Size = new Size(800, 480);
			panelTop.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
