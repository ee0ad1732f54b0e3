namespace CalvaVel.Panels
{
	partial class ConnectionStatus
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.cmPanel1 = new System.Windows.Forms.Panel();
			this.cmButtonCancel = new FenbeTor.Helpers.CMButton();
			this.cmButtonInstall = new FenbeTor.Helpers.CMButton();
			this.cmButtonConfirm = new FenbeTor.Helpers.CMButton();
			this.panel1 = new FenbeTor.Helpers.CMFrame();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel5 = new System.Windows.Forms.Panel();
			this.labelProfileName = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.cmPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel5.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmPanel1
			// 
			this.cmPanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.cmPanel1.Controls.Add(this.cmButtonCancel);
			this.cmPanel1.Controls.Add(this.cmButtonInstall);
			this.cmPanel1.Controls.Add(this.cmButtonConfirm);
			this.cmPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cmPanel1.Font = new System.Drawing.Font("Arial", 9.75F);
			this.cmPanel1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.cmPanel1.Location = new System.Drawing.Point(5, 312);
			this.cmPanel1.Name = "cmPanel1";
			this.cmPanel1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.cmPanel1.Size = new System.Drawing.Size(369, 55);
			this.cmPanel1.TabIndex = 84;
			// 
			// cmButtonCancel
			// 
			this.cmButtonCancel.AutoTextColor = true;
			this.cmButtonCancel.BackColor = System.Drawing.Color.Transparent;
			this.cmButtonCancel.BackColorOn = System.Drawing.Color.Yellow;
			this.cmButtonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.cmButtonCancel.BorderColor = System.Drawing.Color.Empty;
			this.cmButtonCancel.CenterIcon = false;
			this.cmButtonCancel.ColorIcon = true;
			this.cmButtonCancel.DefaultSize = new System.Drawing.Size(300, 30);
			this.cmButtonCancel.Dock = System.Windows.Forms.DockStyle.Right;
			this.cmButtonCancel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.cmButtonCancel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.cmButtonCancel.HideBorder = false;
			this.cmButtonCancel.HideShadows = false;
			this.cmButtonCancel.ImageSvg = "Cancel";
			this.cmButtonCancel.InvertStatusLight = false;
			this.cmButtonCancel.Location = new System.Drawing.Point(159, 5);
			this.cmButtonCancel.Margin = new System.Windows.Forms.Padding(1);
			this.cmButtonCancel.Name = "cmButtonCancel";
			this.cmButtonCancel.Orientation = default(FenbeTor.Helpers.CMButtonOrientation);
			this.cmButtonCancel.Roundness = 1;
			this.cmButtonCancel.ShowSettingsButton = false;
			this.cmButtonCancel.ShowStatusLight = false;
			this.cmButtonCancel.Size = new System.Drawing.Size(70, 50);
			this.cmButtonCancel.State = false;
			this.cmButtonCancel.StatusLightColorOff = System.Drawing.Color.Empty;
			this.cmButtonCancel.StatusLightColorOn = System.Drawing.Color.Empty;
			this.cmButtonCancel.StatusText = null;
			this.cmButtonCancel.TabIndex = 5;
			this.cmButtonCancel.Text = "Cancel";
			this.cmButtonCancel.TextColor = System.Drawing.Color.White;
			this.cmButtonCancel.TextColorOn = System.Drawing.Color.Empty;
			this.cmButtonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// cmButtonInstall
			// 
			this.cmButtonInstall.AutoTextColor = true;
			this.cmButtonInstall.BackColor = System.Drawing.Color.Transparent;
			this.cmButtonInstall.BackColorOn = System.Drawing.Color.Yellow;
			this.cmButtonInstall.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.cmButtonInstall.BorderColor = System.Drawing.Color.Empty;
			this.cmButtonInstall.CenterIcon = false;
			this.cmButtonInstall.ColorIcon = true;
			this.cmButtonInstall.DefaultSize = new System.Drawing.Size(300, 30);
			this.cmButtonInstall.Dock = System.Windows.Forms.DockStyle.Right;
			this.cmButtonInstall.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.cmButtonInstall.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.cmButtonInstall.HideBorder = false;
			this.cmButtonInstall.HideShadows = false;
			this.cmButtonInstall.ImageSvg = "OK";
			this.cmButtonInstall.InvertStatusLight = false;
			this.cmButtonInstall.Location = new System.Drawing.Point(229, 5);
			this.cmButtonInstall.Margin = new System.Windows.Forms.Padding(1);
			this.cmButtonInstall.Name = "cmButtonInstall";
			this.cmButtonInstall.Orientation = default(FenbeTor.Helpers.CMButtonOrientation);
			this.cmButtonInstall.Roundness = 1;
			this.cmButtonInstall.ShowSettingsButton = false;
			this.cmButtonInstall.ShowStatusLight = false;
			this.cmButtonInstall.Size = new System.Drawing.Size(70, 50);
			this.cmButtonInstall.State = false;
			this.cmButtonInstall.StatusLightColorOff = System.Drawing.Color.Empty;
			this.cmButtonInstall.StatusLightColorOn = System.Drawing.Color.Empty;
			this.cmButtonInstall.StatusText = null;
			this.cmButtonInstall.TabIndex = 4;
			this.cmButtonInstall.Text = "Install";
			this.cmButtonInstall.TextColor = System.Drawing.Color.White;
			this.cmButtonInstall.TextColorOn = System.Drawing.Color.Empty;
			this.cmButtonInstall.Visible = false;
			this.cmButtonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
			// 
			// cmButtonConfirm
			// 
			this.cmButtonConfirm.AutoTextColor = true;
			this.cmButtonConfirm.BackColor = System.Drawing.Color.Transparent;
			this.cmButtonConfirm.BackColorOn = System.Drawing.Color.Yellow;
			this.cmButtonConfirm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.cmButtonConfirm.BorderColor = System.Drawing.Color.Empty;
			this.cmButtonConfirm.CenterIcon = false;
			this.cmButtonConfirm.ColorIcon = true;
			this.cmButtonConfirm.DefaultSize = new System.Drawing.Size(300, 30);
			this.cmButtonConfirm.Dock = System.Windows.Forms.DockStyle.Right;
			this.cmButtonConfirm.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.cmButtonConfirm.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.cmButtonConfirm.HideBorder = false;
			this.cmButtonConfirm.HideShadows = false;
			this.cmButtonConfirm.ImageSvg = "OK";
			this.cmButtonConfirm.InvertStatusLight = false;
			this.cmButtonConfirm.Location = new System.Drawing.Point(299, 5);
			this.cmButtonConfirm.Margin = new System.Windows.Forms.Padding(1);
			this.cmButtonConfirm.Name = "cmButtonConfirm";
			this.cmButtonConfirm.Orientation = default(FenbeTor.Helpers.CMButtonOrientation);
			this.cmButtonConfirm.Roundness = 1;
			this.cmButtonConfirm.ShowSettingsButton = false;
			this.cmButtonConfirm.ShowStatusLight = false;
			this.cmButtonConfirm.Size = new System.Drawing.Size(70, 50);
			this.cmButtonConfirm.State = false;
			this.cmButtonConfirm.StatusLightColorOff = System.Drawing.Color.Empty;
			this.cmButtonConfirm.StatusLightColorOn = System.Drawing.Color.Empty;
			this.cmButtonConfirm.StatusText = null;
			this.cmButtonConfirm.TabIndex = 6;
			this.cmButtonConfirm.Text = "OK";
			this.cmButtonConfirm.TextColor = System.Drawing.Color.White;
			this.cmButtonConfirm.TextColorOn = System.Drawing.Color.Empty;
			this.cmButtonConfirm.Visible = false;
			this.cmButtonConfirm.Click += new System.EventHandler(this.cmButtonConfirm_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panel1.BackgroundColor = System.Drawing.Color.Empty;
			this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.panel1.Controls.Add(this.tableLayoutPanel1);
			this.panel1.Controls.Add(this.panel5);
			this.panel1.Controls.Add(this.cmPanel1);
			this.panel1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.panel1.ForeColor = System.Drawing.Color.Black;
			this.panel1.Location = new System.Drawing.Point(221, 33);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(5);
			this.panel1.Size = new System.Drawing.Size(379, 372);
			this.panel1.TabIndex = 8;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.pictureBox2, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 5);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 51);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 7F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 8F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(369, 261);
			this.tableLayoutPanel1.TabIndex = 89;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox2.Image = global::CalvaVel.Properties.Resources.Spinner;
			this.pictureBox2.Location = new System.Drawing.Point(3, 172);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(363, 12);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox2.TabIndex = 88;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 39);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(369, 78);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox1.TabIndex = 86;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(3, 207);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(363, 39);
			this.label1.TabIndex = 87;
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.Color.Transparent;
			this.panel5.Controls.Add(this.labelProfileName);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.ForeColor = System.Drawing.Color.Black;
			this.panel5.Location = new System.Drawing.Point(5, 5);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(369, 46);
			this.panel5.TabIndex = 82;
			// 
			// labelProfileName
			// 
			this.labelProfileName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelProfileName.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelProfileName.Location = new System.Drawing.Point(0, 0);
			this.labelProfileName.Name = "labelProfileName";
			this.labelProfileName.Size = new System.Drawing.Size(369, 46);
			this.labelProfileName.TabIndex = 77;
			this.labelProfileName.Text = "Profile";
			this.labelProfileName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(821, 496);
			this.panel2.TabIndex = 130;
			// 
			// ConnectionStatus
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel2);
			this.Name = "ConnectionStatus";
			this.Size = new System.Drawing.Size(821, 496);
			this.SizeChanged += new System.EventHandler(this.ConnectionStatus_SizeChanged);
			this.cmPanel1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel5.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private FenbeTor.Helpers.CMFrame panel1;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Label labelProfileName;
		private FenbeTor.Helpers.CMButton cmButtonCancel;
		private FenbeTor.Helpers.CMButton cmButtonInstall;
		private System.Windows.Forms.Panel cmPanel1;
		private FenbeTor.Helpers.CMButton cmButtonConfirm;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.PictureBox pictureBox2;
	}
}
