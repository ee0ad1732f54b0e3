using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVel.Panels;
using FenbeTor.Helpers;

namespace LorveVel.Panels
{
    /// <summary>
    /// The client's own settings (device name, connect at start, full screen), shown in place of
    /// the profile list. OK writes them to the client's settings and saves them.
    /// </summary>
    public class AppSettingsPanel : UserControl, IConnectionPanelForm
    {
        private readonly ClientForm mClient;
        private ProfilePanel mHost;

        private Panel panelTop;
        private Label labelTitle;
        private CMFrame panelFrame;
        private Label labelDeviceName;
        private TextBox textBoxDeviceName;
        private CheckBox checkBoxAutoLogin;
        private CheckBox checkBoxFullScreen;
        private Panel panelButtons;
        private CMButton cmButtonOK;
        private CMButton cmButtonCancel;

        public AppSettingsPanel(ClientForm client)
        {
            mClient = client;
            InitializeComponent();
            var resources = mClient.ResourceManager;
            labelTitle.Text = resources.GetString("Settings");
            labelDeviceName.Text = resources.GetString("DeviceName");
            checkBoxAutoLogin.Text = resources.GetString("AutoLogin");
            checkBoxFullScreen.Text = resources.GetString("FullScreen");
            cmButtonOK.Text = resources.GetString("OK");
            cmButtonCancel.Text = resources.GetString("Cancel");
        }

        public void ShowPanel(ProfilePanel host)
        {
            mHost = host;
            textBoxDeviceName.Text = mClient.Settings.DeviceName;
            checkBoxAutoLogin.Checked = mClient.Settings.AutoLogin;
            checkBoxFullScreen.Checked = mClient.Settings.FullScreen;
            host.ShowControl(this);
        }

        private void cmButtonOK_Click(object sender, EventArgs e)
        {
            mClient.Settings.DeviceName = textBoxDeviceName.Text;
            mClient.Settings.AutoLogin = checkBoxAutoLogin.Checked;
            if (checkBoxFullScreen.Checked != mClient.Settings.FullScreen)
                mClient.ToggleFullScreen();
            mClient.SaveSettings();
            mHost.ShowProfiles();
        }

        private void cmButtonCancel_Click(object sender, EventArgs e)
        {
            mHost.ShowProfiles();
        }

        private void AppSettingsPanel_SizeChanged(object sender, EventArgs e)
        {
            FrameSizeClass.CenterPanel(Width, Height, panelFrame);
        }

        private void InitializeComponent()
        {
            panelTop = new Panel();
            labelTitle = new Label();
            panelFrame = new CMFrame();
            labelDeviceName = new Label();
            textBoxDeviceName = new TextBox();
            checkBoxAutoLogin = new CheckBox();
            checkBoxFullScreen = new CheckBox();
            panelButtons = new Panel();
            cmButtonOK = ServerFindForm.NewButton("cmButtonOK", "OK", cmButtonOK_Click);
            cmButtonCancel = ServerFindForm.NewButton("cmButtonCancel", "Cancel", cmButtonCancel_Click);
            panelTop.SuspendLayout();
            panelFrame.SuspendLayout();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // panelTop
            // 
            panelTop.BackColor = Color.WhiteSmoke;
            panelTop.Controls.Add(labelTitle);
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
            // panelFrame
            // 
            panelFrame.BackColor = Color.WhiteSmoke;
            panelFrame.Controls.Add(checkBoxFullScreen);
            panelFrame.Controls.Add(checkBoxAutoLogin);
            panelFrame.Controls.Add(textBoxDeviceName);
            panelFrame.Controls.Add(labelDeviceName);
            panelFrame.Controls.Add(panelButtons);
            panelFrame.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            panelFrame.Name = "panelFrame";
            panelFrame.Padding = new Padding(20);
            panelFrame.Size = new Size(342, 250);
            // 
            // labelDeviceName
            // 
            labelDeviceName.AutoSize = true;
            labelDeviceName.Dock = DockStyle.Top;
            labelDeviceName.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            labelDeviceName.Name = "labelDeviceName";
            // 
            // textBoxDeviceName
            // 
            textBoxDeviceName.BorderStyle = BorderStyle.FixedSingle;
            textBoxDeviceName.Dock = DockStyle.Top;
            textBoxDeviceName.Name = "textBoxDeviceName";
            // 
            // checkBoxAutoLogin
            // 
            checkBoxAutoLogin.Dock = DockStyle.Top;
            checkBoxAutoLogin.Name = "checkBoxAutoLogin";
            // 
            // checkBoxFullScreen
            // 
            checkBoxFullScreen.Dock = DockStyle.Top;
            checkBoxFullScreen.Name = "checkBoxFullScreen";
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(cmButtonCancel);
            panelButtons.Controls.Add(cmButtonOK);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(302, 50);
            // 
            // AppSettingsPanel
            // 
            BackColor = Color.White;
            Controls.Add(panelFrame);
            Controls.Add(panelTop);
            Name = "AppSettingsPanel";
            Size = new Size(800, 480);
            SizeChanged += new EventHandler(AppSettingsPanel_SizeChanged);
            panelTop.ResumeLayout(false);
            panelFrame.ResumeLayout(false);
            panelFrame.PerformLayout();
            panelButtons.ResumeLayout(false);
            panelButtons.PerformLayout();
            ResumeLayout(false);
        }
    }
}
