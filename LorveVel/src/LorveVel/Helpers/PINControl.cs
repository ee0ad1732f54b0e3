/*
 * A numeric keypad control checks a typed code against a stored PIN. Init stores the PIN, clears
 * the entry and colours the keys. Each digit key appends its digit to mCode and calls HidePass.
 * HidePass returns one star per digit for the label, reacts to a match and sets the label colour.
 * The C key empties the entry, and resizing rescales the label font and stretches the grid over
 * the whole control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LorveVel.Helpers
{
    /// <summary>
    /// Numeric PIN keypad. Digits are kept in mCode and shown only as stars. Init must run before
    /// any key is pressed, because HidePass reads mPIN.Length.
    /// </summary>
    [Serializable]
    public class PINControl : UserControl
    {
        /// <summary>
        /// Raised synchronously from inside a key's click handler, before that handler writes the
        /// stars to the label.
        /// </summary>
        public delegate void CorrectPINHandler();
        public event CorrectPINHandler CorrectPINEntered;

        private string mCurrentPartitionStateString;
        private TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// The digits typed so far. Each key press appends one character, and only Init and the C
        /// key reset it.
        /// </summary>
        private string mCode;
        /// <summary>
        /// Set only by Init. It is compared with mCode by plain string equality, so "0123" and
        /// "123" differ.
        /// </summary>
        private string mPIN;

        public PINControl()
        {
            InitializeComponent();
        }

        private FenbeTor.Helpers.CMButton button1;
        private FenbeTor.Helpers.CMButton button2;
        private FenbeTor.Helpers.CMButton button3;
        private FenbeTor.Helpers.CMButton button4;
        private FenbeTor.Helpers.CMButton button5;
        private FenbeTor.Helpers.CMButton button6;
        private FenbeTor.Helpers.CMButton button7;
        private FenbeTor.Helpers.CMButton button8;
        private FenbeTor.Helpers.CMButton button9;
        private FenbeTor.Helpers.CMButton button0;
        private FenbeTor.Helpers.CMButton buttonC;
        private Label labelStatus;

        private void InitializeComponent()
        {
            this.labelStatus = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonC = new FenbeTor.Helpers.CMButton();
            this.button0 = new FenbeTor.Helpers.CMButton();
            this.button9 = new FenbeTor.Helpers.CMButton();
            this.button8 = new FenbeTor.Helpers.CMButton();
            this.button7 = new FenbeTor.Helpers.CMButton();
            this.button6 = new FenbeTor.Helpers.CMButton();
            this.button5 = new FenbeTor.Helpers.CMButton();
            this.button4 = new FenbeTor.Helpers.CMButton();
            this.button3 = new FenbeTor.Helpers.CMButton();
            this.button2 = new FenbeTor.Helpers.CMButton();
            this.button1 = new FenbeTor.Helpers.CMButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();

            // 
            // labelStatus
            // 

            this.labelStatus.BackColor = System.Drawing.Color.White;
            this.labelStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.labelStatus, 3);
            this.labelStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelStatus.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelStatus.Location = new System.Drawing.Point(3, 8);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(3, 8, 3, 8);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(294, 44);
            this.labelStatus.TabIndex = 36;
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.buttonC, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.button0, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.button9, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.button8, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.button7, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.button6, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.button5, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.button4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.button3, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.button2, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.button1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelStatus, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(13, 13);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(300, 300);
            this.tableLayoutPanel1.TabIndex = 37;
            // 
            // buttonC
            // 
            this.buttonC.AutoTextColor = true;
            this.buttonC.BackColor = System.Drawing.Color.WhiteSmoke;
            this.buttonC.BackColorOn = System.Drawing.Color.Yellow;
            this.buttonC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonC.BorderColor = System.Drawing.Color.Empty;
            this.buttonC.CenterIcon = false;
            this.buttonC.ColorIcon = false;
            this.buttonC.DefaultSize = new System.Drawing.Size(300, 30);
            this.buttonC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonC.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.buttonC.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonC.HideBorder = false;
            this.buttonC.HideShadows = false;
            this.buttonC.Icon = null;
            this.buttonC.InvertStatusLight = false;
            this.buttonC.Location = new System.Drawing.Point(201, 241);
            this.buttonC.Margin = new System.Windows.Forms.Padding(1);
            this.buttonC.Name = "buttonC";
            this.buttonC.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.buttonC.Roundness = 5;
            this.buttonC.ShowSettingsButton = false;
            this.buttonC.ShowStatusLight = false;
            this.buttonC.Size = new System.Drawing.Size(98, 58);
            this.buttonC.State = false;
            this.buttonC.StatusLightColorOff = System.Drawing.Color.Empty;
            this.buttonC.StatusLightColorOn = System.Drawing.Color.Empty;
            this.buttonC.StatusText = null;
            this.buttonC.TabIndex = 10;
            this.buttonC.Text = "C";
            this.buttonC.TextColor = System.Drawing.Color.White;
            this.buttonC.TextColorOn = System.Drawing.Color.Empty;
            this.buttonC.Click += new System.EventHandler(this.buttonC_Click);
            // 
            // button0
            // 
            this.button0.AutoTextColor = true;
            this.button0.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button0.BackColorOn = System.Drawing.Color.Yellow;
            this.button0.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button0.BorderColor = System.Drawing.Color.Empty;
            this.button0.CenterIcon = false;
            this.button0.ColorIcon = false;
            this.button0.DefaultSize = new System.Drawing.Size(300, 30);
            this.button0.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button0.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button0.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button0.HideBorder = false;
            this.button0.HideShadows = false;
            this.button0.Icon = null;
            this.button0.InvertStatusLight = false;
            this.button0.Location = new System.Drawing.Point(101, 241);
            this.button0.Margin = new System.Windows.Forms.Padding(1);
            this.button0.Name = "button0";
            this.button0.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button0.Roundness = 5;
            this.button0.ShowSettingsButton = false;
            this.button0.ShowStatusLight = false;
            this.button0.Size = new System.Drawing.Size(98, 58);
            this.button0.State = false;
            this.button0.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button0.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button0.StatusText = null;
            this.button0.TabIndex = 9;
            this.button0.Text = "0";
            this.button0.TextColor = System.Drawing.Color.White;
            this.button0.TextColorOn = System.Drawing.Color.Empty;
            this.button0.Click += new System.EventHandler(this.button0_Click);
            // 
            // button9
            // 
            this.button9.AutoTextColor = true;
            this.button9.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button9.BackColorOn = System.Drawing.Color.Yellow;
            this.button9.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button9.BorderColor = System.Drawing.Color.Empty;
            this.button9.CenterIcon = false;
            this.button9.ColorIcon = false;
            this.button9.DefaultSize = new System.Drawing.Size(300, 30);
            this.button9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button9.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button9.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button9.HideBorder = false;
            this.button9.HideShadows = false;
            this.button9.Icon = null;
            this.button9.InvertStatusLight = false;
            this.button9.Location = new System.Drawing.Point(201, 181);
            this.button9.Margin = new System.Windows.Forms.Padding(1);
            this.button9.Name = "button9";
            this.button9.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button9.Roundness = 5;
            this.button9.ShowSettingsButton = false;
            this.button9.ShowStatusLight = false;
            this.button9.Size = new System.Drawing.Size(98, 58);
            this.button9.State = false;
            this.button9.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button9.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button9.StatusText = null;
            this.button9.TabIndex = 8;
            this.button9.Text = "9";
            this.button9.TextColor = System.Drawing.Color.White;
            this.button9.TextColorOn = System.Drawing.Color.Empty;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // button8
            // 
            this.button8.AutoTextColor = true;
            this.button8.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button8.BackColorOn = System.Drawing.Color.Yellow;
            this.button8.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button8.BorderColor = System.Drawing.Color.Empty;
            this.button8.CenterIcon = false;
            this.button8.ColorIcon = false;
            this.button8.DefaultSize = new System.Drawing.Size(300, 30);
            this.button8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button8.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button8.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button8.HideBorder = false;
            this.button8.HideShadows = false;
            this.button8.Icon = null;
            this.button8.InvertStatusLight = false;
            this.button8.Location = new System.Drawing.Point(101, 181);
            this.button8.Margin = new System.Windows.Forms.Padding(1);
            this.button8.Name = "button8";
            this.button8.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button8.Roundness = 5;
            this.button8.ShowSettingsButton = false;
            this.button8.ShowStatusLight = false;
            this.button8.Size = new System.Drawing.Size(98, 58);
            this.button8.State = false;
            this.button8.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button8.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button8.StatusText = null;
            this.button8.TabIndex = 7;
            this.button8.Text = "8";
            this.button8.TextColor = System.Drawing.Color.White;
            this.button8.TextColorOn = System.Drawing.Color.Empty;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // button7
            // 
            this.button7.AutoTextColor = true;
            this.button7.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button7.BackColorOn = System.Drawing.Color.Yellow;
            this.button7.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button7.BorderColor = System.Drawing.Color.Empty;
            this.button7.CenterIcon = false;
            this.button7.ColorIcon = false;
            this.button7.DefaultSize = new System.Drawing.Size(300, 30);
            this.button7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button7.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button7.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button7.HideBorder = false;
            this.button7.HideShadows = false;
            this.button7.Icon = null;
            this.button7.InvertStatusLight = false;
            this.button7.Location = new System.Drawing.Point(1, 181);
            this.button7.Margin = new System.Windows.Forms.Padding(1);
            this.button7.Name = "button7";
            this.button7.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button7.Roundness = 5;
            this.button7.ShowSettingsButton = false;
            this.button7.ShowStatusLight = false;
            this.button7.Size = new System.Drawing.Size(98, 58);
            this.button7.State = false;
            this.button7.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button7.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button7.StatusText = null;
            this.button7.TabIndex = 6;
            this.button7.Text = "7";
            this.button7.TextColor = System.Drawing.Color.White;
            this.button7.TextColorOn = System.Drawing.Color.Empty;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button6
            // 
            this.button6.AutoTextColor = true;
            this.button6.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button6.BackColorOn = System.Drawing.Color.Yellow;
            this.button6.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button6.BorderColor = System.Drawing.Color.Empty;
            this.button6.CenterIcon = false;
            this.button6.ColorIcon = false;
            this.button6.DefaultSize = new System.Drawing.Size(300, 30);
            this.button6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button6.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button6.HideBorder = false;
            this.button6.HideShadows = false;
            this.button6.Icon = null;
            this.button6.InvertStatusLight = false;
            this.button6.Location = new System.Drawing.Point(201, 121);
            this.button6.Margin = new System.Windows.Forms.Padding(1);
            this.button6.Name = "button6";
            this.button6.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button6.Roundness = 5;
            this.button6.ShowSettingsButton = false;
            this.button6.ShowStatusLight = false;
            this.button6.Size = new System.Drawing.Size(98, 58);
            this.button6.State = false;
            this.button6.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button6.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button6.StatusText = null;
            this.button6.TabIndex = 5;
            this.button6.Text = "6";
            this.button6.TextColor = System.Drawing.Color.White;
            this.button6.TextColorOn = System.Drawing.Color.Empty;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // button5
            // 
            this.button5.AutoTextColor = true;
            this.button5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button5.BackColorOn = System.Drawing.Color.Yellow;
            this.button5.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button5.BorderColor = System.Drawing.Color.Empty;
            this.button5.CenterIcon = false;
            this.button5.ColorIcon = false;
            this.button5.DefaultSize = new System.Drawing.Size(300, 30);
            this.button5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button5.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button5.HideBorder = false;
            this.button5.HideShadows = false;
            this.button5.Icon = null;
            this.button5.InvertStatusLight = false;
            this.button5.Location = new System.Drawing.Point(101, 121);
            this.button5.Margin = new System.Windows.Forms.Padding(1);
            this.button5.Name = "button5";
            this.button5.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button5.Roundness = 5;
            this.button5.ShowSettingsButton = false;
            this.button5.ShowStatusLight = false;
            this.button5.Size = new System.Drawing.Size(98, 58);
            this.button5.State = false;
            this.button5.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button5.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button5.StatusText = null;
            this.button5.TabIndex = 4;
            this.button5.Text = "5";
            this.button5.TextColor = System.Drawing.Color.White;
            this.button5.TextColorOn = System.Drawing.Color.Empty;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button4
            // 
            this.button4.AutoTextColor = true;
            this.button4.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button4.BackColorOn = System.Drawing.Color.Yellow;
            this.button4.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button4.BorderColor = System.Drawing.Color.Empty;
            this.button4.CenterIcon = false;
            this.button4.ColorIcon = false;
            this.button4.DefaultSize = new System.Drawing.Size(300, 30);
            this.button4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button4.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button4.HideBorder = false;
            this.button4.HideShadows = false;
            this.button4.Icon = null;
            this.button4.InvertStatusLight = false;
            this.button4.Location = new System.Drawing.Point(1, 121);
            this.button4.Margin = new System.Windows.Forms.Padding(1);
            this.button4.Name = "button4";
            this.button4.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button4.Roundness = 5;
            this.button4.ShowSettingsButton = false;
            this.button4.ShowStatusLight = false;
            this.button4.Size = new System.Drawing.Size(98, 58);
            this.button4.State = false;
            this.button4.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button4.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button4.StatusText = null;
            this.button4.TabIndex = 3;
            this.button4.Text = "4";
            this.button4.TextColor = System.Drawing.Color.White;
            this.button4.TextColorOn = System.Drawing.Color.Empty;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button3
            // 
            this.button3.AutoTextColor = true;
            this.button3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button3.BackColorOn = System.Drawing.Color.Yellow;
            this.button3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button3.BorderColor = System.Drawing.Color.Empty;
            this.button3.CenterIcon = false;
            this.button3.ColorIcon = false;
            this.button3.DefaultSize = new System.Drawing.Size(300, 30);
            this.button3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button3.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button3.HideBorder = false;
            this.button3.HideShadows = false;
            this.button3.Icon = null;
            this.button3.InvertStatusLight = false;
            this.button3.Location = new System.Drawing.Point(201, 61);
            this.button3.Margin = new System.Windows.Forms.Padding(1);
            this.button3.Name = "button3";
            this.button3.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button3.Roundness = 5;
            this.button3.ShowSettingsButton = false;
            this.button3.ShowStatusLight = false;
            this.button3.Size = new System.Drawing.Size(98, 58);
            this.button3.State = false;
            this.button3.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button3.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button3.StatusText = null;
            this.button3.TabIndex = 2;
            this.button3.Text = "3";
            this.button3.TextColor = System.Drawing.Color.White;
            this.button3.TextColorOn = System.Drawing.Color.Empty;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.AutoTextColor = true;
            this.button2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button2.BackColorOn = System.Drawing.Color.Yellow;
            this.button2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button2.BorderColor = System.Drawing.Color.Empty;
            this.button2.CenterIcon = false;
            this.button2.ColorIcon = false;
            this.button2.DefaultSize = new System.Drawing.Size(300, 30);
            this.button2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button2.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button2.HideBorder = false;
            this.button2.HideShadows = false;
            this.button2.Icon = null;
            this.button2.InvertStatusLight = false;
            this.button2.Location = new System.Drawing.Point(101, 61);
            this.button2.Margin = new System.Windows.Forms.Padding(1);
            this.button2.Name = "button2";
            this.button2.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button2.Roundness = 5;
            this.button2.ShowSettingsButton = false;
            this.button2.ShowStatusLight = false;
            this.button2.Size = new System.Drawing.Size(98, 58);
            this.button2.State = false;
            this.button2.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button2.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button2.StatusText = null;
            this.button2.TabIndex = 1;
            this.button2.Text = "2";
            this.button2.TextColor = System.Drawing.Color.White;
            this.button2.TextColorOn = System.Drawing.Color.Empty;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.AutoTextColor = true;
            this.button1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button1.BackColorOn = System.Drawing.Color.Yellow;
            this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button1.BorderColor = System.Drawing.Color.Empty;
            this.button1.CenterIcon = false;
            this.button1.ColorIcon = false;
            this.button1.DefaultSize = new System.Drawing.Size(300, 30);
            this.button1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1.Font = new System.Drawing.Font("Arial", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.button1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button1.HideBorder = false;
            this.button1.HideShadows = false;
            this.button1.Icon = null;
            this.button1.InvertStatusLight = false;
            this.button1.Location = new System.Drawing.Point(1, 61);
            this.button1.Margin = new System.Windows.Forms.Padding(1);
            this.button1.Name = "button1";
            this.button1.Orientation = FenbeTor.Helpers.CMButtonOrientation.Left;
            this.button1.Roundness = 5;
            this.button1.ShowSettingsButton = false;
            this.button1.ShowStatusLight = false;
            this.button1.Size = new System.Drawing.Size(98, 58);
            this.button1.State = false;
            this.button1.StatusLightColorOff = System.Drawing.Color.Empty;
            this.button1.StatusLightColorOn = System.Drawing.Color.Empty;
            this.button1.StatusText = null;
            this.button1.TabIndex = 0;
            this.button1.Text = "1";
            this.button1.TextColor = System.Drawing.Color.White;
            this.button1.TextColorOn = System.Drawing.Color.Empty;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // PINControl
            // 
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "PINControl";
            this.Size = new System.Drawing.Size(830, 562);
            this.SizeChanged += new System.EventHandler(this.PINControl_SizeChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The pin must not be null, since HidePass reads its Length. Calling Init again restarts
        /// entry with a new PIN.
        /// </summary>
        public void Init(string pin, Color menuColor)
        {
            mPIN = pin;
            mCode = "";

            // This runs the match and colour logic on the empty entry. Its star string is
            // discarded because the label is blanked on the next line.
            HidePass(mCode);
            labelStatus.Text = "";

            // This overrides the WhiteSmoke set in InitializeComponent for all eleven keys.
            this.button0.BackColor = menuColor;
            this.button1.BackColor = menuColor;
            this.button2.BackColor = menuColor;
            this.button3.BackColor = menuColor;
            this.button4.BackColor = menuColor;
            this.button5.BackColor = menuColor;
            this.button6.BackColor = menuColor;
            this.button7.BackColor = menuColor;
            this.button8.BackColor = menuColor;
            this.button9.BackColor = menuColor;
            this.buttonC.BackColor = menuColor;
        }

        public void Start()
        {
           
        }

        public void Stop()
        {
            
        }

        private string HidePass(string passToHide)
        {
            // The result holds one star per input character, so "123" gives "***".
            string passToReturn = string.Empty;

            for (int i = 0; i < passToHide.Length; i++)
            {
                passToReturn += "*";
            }

            // A match is checked on every call, so it fires on the key press that completes the
            // PIN. With an empty pin, the call from Init already matches.
            if (mPIN == mCode)
            {
                // When a handler is subscribed, it alone reacts and the control stays visible.
                // Without one, the control hides itself.
                if (CorrectPINEntered != null)
                {
                    CorrectPINEntered();
                }
                else
                {
                    this.Visible = false;
                }
            }

            // Red once the entry is at least as long as the PIN and differs. For PIN "1234",
            // "1235" and "12345" are red. More digits keep it red, since nothing caps the entry
            // length.
            if (mPIN.Length <= mCode.Length && mPIN != mCode)
            {
                labelStatus.ForeColor = Color.Red;
            }
            else
            {
                labelStatus.ForeColor = Color.Black;
            }

            return passToReturn;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // mCode is not cleared after a match. A further digit makes the entry longer than the
            // PIN, which turns the label red.
            mCode += "1";
            // The label is assigned after HidePass returns. If a CorrectPINEntered handler calls
            // Init, the blank label it sets is then overwritten with the stars of the matched
            // code.
            labelStatus.Text = HidePass(mCode);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            mCode += "2";
            labelStatus.Text = HidePass(mCode);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            mCode += "3";
            labelStatus.Text = HidePass(mCode);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            mCode += "4";
            labelStatus.Text = HidePass(mCode);
        }

        private void button5_Click(object sender, EventArgs e)
        {
            mCode += "5";
            labelStatus.Text = HidePass(mCode);
        }

        private void button6_Click(object sender, EventArgs e)
        {
            mCode += "6";
            labelStatus.Text = HidePass(mCode);
        }

        private void button7_Click(object sender, EventArgs e)
        {
            mCode += "7";
            labelStatus.Text = HidePass(mCode);
        }

        private void button8_Click(object sender, EventArgs e)
        {
            mCode += "8";
            labelStatus.Text = HidePass(mCode);
        }

        private void button9_Click(object sender, EventArgs e)
        {
            mCode += "9";
            labelStatus.Text = HidePass(mCode);
        }

        private void button0_Click(object sender, EventArgs e)
        {
            mCode += "0";
            labelStatus.Text = HidePass(mCode);
        }

        private void buttonC_Click(object sender, EventArgs e)
        {
            // With no digits and no stars showing there is nothing to clear. The label colour is
            // left as it was until the next digit.
            if (mCode == string.Empty && !labelStatus.Text.Contains("*"))
                return;
            // HidePass is not called here, so the label colour stays as it was until the next
            // digit.
            mCode = string.Empty;
            labelStatus.Text = mCurrentPartitionStateString;
        }

        private void PINControl_SizeChanged(object sender, EventArgs e)
        {
            this.SuspendLayout();

            // The font size scales with the label area, clamped to 11..20. For example, 294 x 44
            // gives 12936 x 0.0012 ≈ 15.5. The label size is read before the panel is stretched
            // below.
            float fl = (float)(labelStatus.Height * labelStatus.Width * 0.0012);
            if (fl > 20)
                fl = 20;
            if (fl < 11)
                fl = 11;

            // Only the family is kept; the new font takes the default point unit and regular
            // style.
            labelStatus.Font = new Font(labelStatus.Font.FontFamily, fl);
            
            // The panel fills the control, and its percentage rows and columns then resize the
            // keys and the label. Those new sizes feed the next font calculation.
            tableLayoutPanel1.Width = this.Width;
            tableLayoutPanel1.Height = this.Height;
            tableLayoutPanel1.Left = 0;
            tableLayoutPanel1.Top = 0;

            this.ResumeLayout();
        }
    }
}
