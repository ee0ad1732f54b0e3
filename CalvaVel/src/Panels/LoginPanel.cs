/*
 * Shows one connection profile's name, user name, password and remember-me flag for editing, in a
 * frame kept centred in the control. LoadData must run first, since it stores the profile that
 * Connect later writes into. Connect, from the button or Enter in the password box, copies the
 * three entries back before raising Reconnect, while Cancel raises LoginCancelled and leaves the
 * profile untouched. The password box is emptied the first time it gets focus, and captions are
 * localized when the panel is built.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvaVel.Data;
using FenbeTor.Helpers;
using CalvaVel.Helpers;

namespace CalvaVel.Panels
{
    /// <summary>
    /// Shows one connection profile for editing. Connect writes the entries back into that profile
    /// and raises Reconnect, and Cancel raises LoginCancelled.
    /// </summary>
    public class LoginPanel : UserControl
    {
        /// <summary>
        /// Set by LoadData; buttonConnect_Click writes the edited entries into whatever object is
        /// stored here.
        /// </summary>
        private ConnectionProfile mCurrentProfile;
        /// <summary>
        /// Translate looks up its caption keys in this resource set.
        /// </summary>
        private System.Resources.ResourceManager mResourceManager = new System.Resources.ResourceManager("CalvaVel.Properties.Localization", System.Reflection.Assembly.Load("CalvaVel"));

        /// <summary>
        /// Stays true once set, so only the first focus of the password box clears it.
        /// </summary>
        public bool passwordEdited = false;

        private IContainer components;
        private Label labelUserName;
        private Label labelPassword;
        private TextBox userNameText;
        private Label labelProfileName;
        private TextBox passwordText;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private Label label1;
        private TextBox textBox1;
        private CMFrame panel2;
        private Panel panel4;
        private Panel panel5;
        private CMButton cmButtonCancel;
        private CMButton cmButtonConnect;
        private Panel panel3;
        private CMButton cmButtonKeyboard;
        private CheckBox checkBoxRememberMe;

        public LoginPanel()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the controls must exist, and it replaces the
            // designer's fixed captions with localized text.
            Translate();
        }

        /// <summary>
        /// Only button, label and checkbox captions are replaced; labelProfileName gets its text
        /// from LoadData instead.
        /// </summary>
        public void Translate()
        {
            cmButtonKeyboard.Text = mResourceManager.GetString("Keyboard");
            labelUserName.Text = mResourceManager.GetString("Username");
            labelPassword.Text = mResourceManager.GetString("Password");
            cmButtonConnect.Text = mResourceManager.GetString("Connect");
            cmButtonCancel.Text = mResourceManager.GetString("Cancel");
            checkBoxRememberMe.Text = mResourceManager.GetString("RememberMe");
        }

        public delegate void LoginCancelledDelegate();
        /// <summary>
        /// Raised by Cancel with no arguments; nothing is written to the profile first.
        /// </summary>
        public event LoginCancelledDelegate LoginCancelled;

        public delegate void ReconnectDelegate();
        public event ReconnectDelegate Reconnect;

        /// <summary>
        /// Focus goes to the first empty field. If both fields are filled, focus is left unchanged.
        /// </summary>
        public void LoadData(ConnectionProfile selectedProfile)
        {
            // Any exception while loading is caught and ignored, so fields set before the failing
            // step keep their new values.
            try
            {
                mCurrentProfile = selectedProfile;
                userNameText.Text = mCurrentProfile.UserName;
                passwordText.Text = mCurrentProfile.Password;
                labelProfileName.Text = mCurrentProfile.Name;

                // Tests the profile's UserName, not the box. For example, UserName "" focuses the
                // user name box even when a password is loaded, while UserName "op" with Password
                // "" focuses the password box.
                if (mCurrentProfile.UserName == "")
                {
                    userNameText.Focus();
                }
                else if (passwordText.Text == "")
                {
                    // Focusing here can raise passwordText_Enter, which only empties a box that is
                    // already empty.
                    passwordText.Focus();
                }
                
                checkBoxRememberMe.Checked = mCurrentProfile.RememberMe;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enter in the password box acts like the Connect button.
        /// </summary>
        private void passwordText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Marks the key as handled so the text box does not process it further.
                e.Handled = true;
                // The handler does not read its event arguments, so null is passed.
                buttonConnect_Click(this, null);
            }
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            // These values are written to the profile before Reconnect is raised, so handlers read
            // the new entries.
            mCurrentProfile.UserName = userNameText.Text;
            mCurrentProfile.Password = passwordText.Text;
            mCurrentProfile.RememberMe = checkBoxRememberMe.Checked;
            Reconnect();
        }

        /// <summary>
        /// The first time the box gets focus, the loaded password is cleared so typing replaces it
        /// instead of adding to it.
        /// </summary>
        private void passwordText_Enter(object sender, EventArgs e)
        {
            if (!passwordEdited)
            {
                // LoadData does not reset passwordEdited, so a profile loaded later keeps its
                // password when the box is focused.
                passwordText.Text = "";
                passwordEdited = true;
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            LoginCancelled();
        }

        private void cmButtonKeyboard_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.ShowOsk();
        }

        private void LoginPanel_SizeChanged(object sender, EventArgs e)
        {
            // Runs on every resize, so panel2, the frame holding all visible controls, stays
            // centred for the current width and height.
            FrameSizeClass.CenterPanel(this.Width, this.Height, panel2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// panel2 is the only control added to the panel: panel5 docks at its top with the profile
        /// name, panel3 at its bottom with the buttons, and panel4 fills the rest. Top-docked
        /// controls in panel4 stack in reverse order of adding, so labelUserName, added last, sits
        /// highest.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            panel1 = new Panel();
            label1 = new Label();
            textBox1 = new TextBox();
            panel2 = new CMFrame();
            panel4 = new Panel();
            passwordText = new TextBox();
            labelPassword = new Label();
            userNameText = new TextBox();
            labelUserName = new Label();
            panel3 = new Panel();
            cmButtonKeyboard = new CMButton();
            cmButtonCancel = new CMButton();
            cmButtonConnect = new CMButton();
            panel5 = new Panel();
            labelProfileName = new Label();
            checkBoxRememberMe = new CheckBox();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            panel4.SuspendLayout();
            panel3.SuspendLayout();
            panel5.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 4;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 400F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new Size(200, 100);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // panel1
            // 
            panel1.Controls.Add(label1);
            panel1.Controls.Add(textBox1);
            panel1.Location = new Point(263, 88);
            panel1.Name = "panel1";
            panel1.Size = new Size(394, 333);
            panel1.TabIndex = 80;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = Color.Transparent;
            label1.Font = new Font("Arial", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            label1.ForeColor = Color.White;
            label1.Location = new Point(19, 0);
            label1.Name = "label1";
            label1.Size = new Size(48, 22);
            label1.TabIndex = 77;
            label1.Text = "PIN:";
            // 
            // textBox1
            // 
            textBox1.BorderStyle = BorderStyle.FixedSingle;
            textBox1.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            textBox1.Location = new Point(23, 37);
            textBox1.Name = "textBox1";
            textBox1.PasswordChar = '*';
            textBox1.Size = new Size(204, 20);
            textBox1.TabIndex = 78;
            // 
            // panel2
            // 
            panel2.BackColor = Color.WhiteSmoke;
            panel2.BackgroundColor = Color.Empty;
            panel2.BackgroundImageLayout = ImageLayout.None;
            panel2.Controls.Add(panel4);
            panel2.Controls.Add(panel3);
            panel2.Controls.Add(panel5);
            panel2.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            panel2.ForeColor = Color.Black;
            panel2.Location = new Point(233, 61);
            panel2.Name = "panel2";
            panel2.Padding = new Padding(5);
            panel2.Size = new Size(342, 350);
            panel2.TabIndex = 83;
            // 
            // panel4
            // 
            panel4.Controls.Add(checkBoxRememberMe);
            panel4.Controls.Add(passwordText);
            panel4.Controls.Add(labelPassword);
            panel4.Controls.Add(userNameText);
            panel4.Controls.Add(labelUserName);
            panel4.Dock = DockStyle.Fill;
            panel4.Location = new Point(5, 65);
            panel4.Name = "panel4";
            panel4.Padding = new Padding(20);
            panel4.Size = new Size(332, 230);
            panel4.TabIndex = 80;
            // 
            // passwordText
            // 
            passwordText.BorderStyle = BorderStyle.FixedSingle;
            passwordText.Dock = DockStyle.Top;
            passwordText.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            passwordText.Location = new Point(20, 72);
            passwordText.Name = "passwordText";
            passwordText.PasswordChar = '*';
            passwordText.Size = new Size(292, 20);
            passwordText.TabIndex = 1;
            passwordText.Enter += new EventHandler(passwordText_Enter);
            passwordText.KeyDown += new KeyEventHandler(passwordText_KeyDown);
            // 
            // labelPassword
            // 
            labelPassword.AutoSize = true;
            labelPassword.BackColor = Color.Transparent;
            labelPassword.Dock = DockStyle.Top;
            labelPassword.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            labelPassword.Location = new Point(20, 56);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new Size(73, 16);
            labelPassword.TabIndex = 53;
            labelPassword.Text = "Password:";
            // 
            // userNameText
            // 
            userNameText.BorderStyle = BorderStyle.FixedSingle;
            userNameText.Dock = DockStyle.Top;
            userNameText.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            userNameText.Location = new Point(20, 36);
            userNameText.Name = "userNameText";
            userNameText.Size = new Size(292, 20);
            userNameText.TabIndex = 0;
            // 
            // labelUserName
            // 
            labelUserName.AutoSize = true;
            labelUserName.BackColor = Color.Transparent;
            labelUserName.Dock = DockStyle.Top;
            labelUserName.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            labelUserName.Location = new Point(20, 20);
            labelUserName.Name = "labelUserName";
            labelUserName.Size = new Size(76, 16);
            labelUserName.TabIndex = 49;
            labelUserName.Text = "Username:";
            // 
            // panel3
            // 
            panel3.Controls.Add(cmButtonKeyboard);
            panel3.Controls.Add(cmButtonCancel);
            panel3.Controls.Add(cmButtonConnect);
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new Point(5, 295);
            panel3.Name = "panel3";
            panel3.Size = new Size(332, 50);
            panel3.TabIndex = 129;
            // 
            // cmButtonKeyboard
            // 
            cmButtonKeyboard.AutoTextColor = true;
            cmButtonKeyboard.BackColor = Color.Transparent;
            cmButtonKeyboard.BackColorOn = Color.Yellow;
            cmButtonKeyboard.BackgroundImageLayout = ImageLayout.Stretch;
            cmButtonKeyboard.BorderColor = Color.Empty;
            cmButtonKeyboard.CenterIcon = false;
            cmButtonKeyboard.ColorIcon = false;
            cmButtonKeyboard.DefaultSize = new Size(300, 30);
            cmButtonKeyboard.Dock = DockStyle.Left;
            cmButtonKeyboard.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            cmButtonKeyboard.ForeColor = SystemColors.ControlDarkDark;
            cmButtonKeyboard.HideBorder = false;
            cmButtonKeyboard.HideShadows = false;
            cmButtonKeyboard.ImageSvg = "Keyboard";
            cmButtonKeyboard.InvertStatusLight = false;
            cmButtonKeyboard.Location = new Point(0, 0);
            cmButtonKeyboard.Margin = new Padding(1);
            cmButtonKeyboard.Name = "cmButtonKeyboard";
            cmButtonKeyboard.Orientation = default(CMButtonOrientation);
            cmButtonKeyboard.Roundness = 1;
            cmButtonKeyboard.ShowSettingsButton = false;
            cmButtonKeyboard.ShowStatusLight = false;
            cmButtonKeyboard.Size = new Size(70, 50);
            cmButtonKeyboard.State = false;
            cmButtonKeyboard.StatusLightColorOff = Color.Empty;
            cmButtonKeyboard.StatusLightColorOn = Color.Empty;
            cmButtonKeyboard.StatusText = null;
            cmButtonKeyboard.TabIndex = 0;
            cmButtonKeyboard.Text = "Keyboard";
            cmButtonKeyboard.TextColor = Color.White;
            cmButtonKeyboard.TextColorOn = Color.Empty;
            cmButtonKeyboard.Click += new EventHandler(cmButtonKeyboard_Click);
            // 
            // cmButtonCancel
            // 
            cmButtonCancel.AutoTextColor = true;
            cmButtonCancel.BackColor = Color.Transparent;
            cmButtonCancel.BackColorOn = Color.Yellow;
            cmButtonCancel.BackgroundImageLayout = ImageLayout.Stretch;
            cmButtonCancel.BorderColor = Color.Empty;
            cmButtonCancel.CenterIcon = false;
            cmButtonCancel.ColorIcon = true;
            cmButtonCancel.DefaultSize = new Size(300, 30);
            cmButtonCancel.Dock = DockStyle.Right;
            cmButtonCancel.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            cmButtonCancel.ForeColor = SystemColors.ControlDarkDark;
            cmButtonCancel.HideBorder = false;
            cmButtonCancel.HideShadows = false;
            cmButtonCancel.ImageSvg = "Cancel";
            cmButtonCancel.InvertStatusLight = false;
            cmButtonCancel.Location = new Point(192, 0);
            cmButtonCancel.Margin = new Padding(1);
            cmButtonCancel.Name = "cmButtonCancel";
            cmButtonCancel.Orientation = default(CMButtonOrientation);
            cmButtonCancel.Roundness = 1;
            cmButtonCancel.ShowSettingsButton = false;
            cmButtonCancel.ShowStatusLight = false;
            cmButtonCancel.Size = new Size(70, 50);
            cmButtonCancel.State = false;
            cmButtonCancel.StatusLightColorOff = Color.Empty;
            cmButtonCancel.StatusLightColorOn = Color.Empty;
            cmButtonCancel.StatusText = null;
            cmButtonCancel.TabIndex = 1;
            cmButtonCancel.Text = "Cancel";
            cmButtonCancel.TextColor = Color.White;
            cmButtonCancel.TextColorOn = Color.Empty;
            cmButtonCancel.Click += new EventHandler(buttonCancel_Click);
            // 
            // cmButtonConnect
            // 
            cmButtonConnect.AutoTextColor = true;
            cmButtonConnect.BackColor = Color.Transparent;
            cmButtonConnect.BackColorOn = Color.Yellow;
            cmButtonConnect.BackgroundImageLayout = ImageLayout.Stretch;
            cmButtonConnect.BorderColor = Color.Empty;
            cmButtonConnect.CenterIcon = false;
            cmButtonConnect.ColorIcon = true;
            cmButtonConnect.DefaultSize = new Size(300, 30);
            cmButtonConnect.Dock = DockStyle.Right;
            cmButtonConnect.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            cmButtonConnect.ForeColor = SystemColors.ControlDarkDark;
            cmButtonConnect.HideBorder = false;
            cmButtonConnect.HideShadows = false;
            cmButtonConnect.ImageSvg = "OK";
            cmButtonConnect.InvertStatusLight = false;
            cmButtonConnect.Location = new Point(262, 0);
            cmButtonConnect.Margin = new Padding(1);
            cmButtonConnect.Name = "cmButtonConnect";
            cmButtonConnect.Orientation = default(CMButtonOrientation);
            cmButtonConnect.Roundness = 1;
            cmButtonConnect.ShowSettingsButton = false;
            cmButtonConnect.ShowStatusLight = false;
            cmButtonConnect.Size = new Size(70, 50);
            cmButtonConnect.State = false;
            cmButtonConnect.StatusLightColorOff = Color.Empty;
            cmButtonConnect.StatusLightColorOn = Color.Empty;
            cmButtonConnect.StatusText = null;
            cmButtonConnect.TabIndex = 2;
            cmButtonConnect.Text = "Connect";
            cmButtonConnect.TextColor = Color.White;
            cmButtonConnect.TextColorOn = Color.Empty;
            cmButtonConnect.Click += new EventHandler(buttonConnect_Click);
            // 
            // panel5
            // 
            panel5.Controls.Add(labelProfileName);
            panel5.Dock = DockStyle.Top;
            panel5.ForeColor = Color.Black;
            panel5.Location = new Point(5, 5);
            panel5.Name = "panel5";
            panel5.Size = new Size(332, 60);
            panel5.TabIndex = 81;
            // 
            // labelProfileName
            // 
            labelProfileName.Dock = DockStyle.Fill;
            labelProfileName.Font = new Font("Arial", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            labelProfileName.Location = new Point(0, 0);
            labelProfileName.Name = "labelProfileName";
            labelProfileName.Size = new Size(332, 60);
            labelProfileName.TabIndex = 77;
            labelProfileName.Text = "Profile";
            labelProfileName.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // checkBoxRememberMe
            // 
            checkBoxRememberMe.AutoSize = true;
            checkBoxRememberMe.Dock = DockStyle.Top;
            checkBoxRememberMe.Location = new Point(20, 92);
            checkBoxRememberMe.Name = "checkBoxRememberMe";
            checkBoxRememberMe.Size = new Size(292, 20);
            checkBoxRememberMe.TabIndex = 54;
            checkBoxRememberMe.Text = "Remember Me";
            checkBoxRememberMe.UseVisualStyleBackColor = true;
            // 
            // LoginPanel
            // 
            BackColor = Color.White;
            Controls.Add(panel2);
            Name = "LoginPanel";
            Size = new Size(800, 480);
            SizeChanged += new EventHandler(LoginPanel_SizeChanged);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            panel3.ResumeLayout(false);
            panel5.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
