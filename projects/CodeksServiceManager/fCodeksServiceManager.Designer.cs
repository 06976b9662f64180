namespace CodeksServiceManager
{
	partial class fCodeksServiceManager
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fCodeksServiceManager));
			this.timerStatusChecker = new System.Windows.Forms.Timer(this.components);
			this.buttonServiceControl = new System.Windows.Forms.Button();
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelCodeksService = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonStartApplication = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxServerPort = new System.Windows.Forms.TextBox();
			this.buttonChangePort = new System.Windows.Forms.Button();
			this.comboBoxStartMode = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.timerFirstRunStartService = new System.Windows.Forms.Timer(this.components);
			this.btnHardware = new System.Windows.Forms.Button();
			this.btnLicenses = new System.Windows.Forms.Button();
			this.btnCheckUpdates = new System.Windows.Forms.Button();
			this.managerLogo = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.btnCommCryptoKeys = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.btnEnableLocalLogin = new System.Windows.Forms.Button();
			this.btnManageSystem = new System.Windows.Forms.Button();
			this.btnCertificates = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.lProtocol = new System.Windows.Forms.Label();
			this.lblLogLevel = new System.Windows.Forms.Label();
			this.ddlLogLevel = new System.Windows.Forms.ComboBox();
			this.lblVersion = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.managerLogo)).BeginInit();
			this.SuspendLayout();

			this.timerStatusChecker.Interval = 1000;
			this.timerStatusChecker.Tick += new System.EventHandler(this.timerStatusChecker_Tick);

			this.buttonServiceControl.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonServiceControl.Location = new System.Drawing.Point(319, 96);
			this.buttonServiceControl.Name = "buttonServiceControl";
			this.buttonServiceControl.Size = new System.Drawing.Size(148, 30);
			this.buttonServiceControl.TabIndex = 6;
			this.buttonServiceControl.Text = "START service";
			this.buttonServiceControl.UseVisualStyleBackColor = true;
			this.buttonServiceControl.Click += new System.EventHandler(this.buttonServiceControl_Click);

			this.labelStatus.AutoSize = true;
			this.labelStatus.BackColor = System.Drawing.Color.Transparent;
			this.labelStatus.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelStatus.ForeColor = System.Drawing.Color.Red;
			this.labelStatus.Location = new System.Drawing.Point(76, 114);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(141, 18);
			this.labelStatus.TabIndex = 5;
			this.labelStatus.Text = "Status unknown";

			this.labelCodeksService.AutoSize = true;
			this.labelCodeksService.BackColor = System.Drawing.Color.Transparent;
			this.labelCodeksService.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelCodeksService.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.labelCodeksService.Location = new System.Drawing.Point(22, 96);
			this.labelCodeksService.Name = "labelCodeksService";
			this.labelCodeksService.Size = new System.Drawing.Size(207, 18);
			this.labelCodeksService.TabIndex = 4;
			this.labelCodeksService.Text = "Codeks service is currently";

			this.buttonClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonClose.BackgroundImage")));
			this.buttonClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.buttonClose.FlatAppearance.BorderSize = 0;
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonClose.Location = new System.Drawing.Point(442, 12);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(25, 21);
			this.buttonClose.TabIndex = 7;
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);

			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label1.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label1.Location = new System.Drawing.Point(22, 159);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(191, 18);
			this.label1.TabIndex = 8;
			this.label1.Text = "Open Codeks application";

			this.buttonStartApplication.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonStartApplication.Location = new System.Drawing.Point(319, 132);
			this.buttonStartApplication.Name = "buttonStartApplication";
			this.buttonStartApplication.Size = new System.Drawing.Size(148, 30);
			this.buttonStartApplication.TabIndex = 9;
			this.buttonStartApplication.Text = "Open Codeks";
			this.buttonStartApplication.UseVisualStyleBackColor = true;
			this.buttonStartApplication.Click += new System.EventHandler(this.buttonStartApplication_Click);

			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label2.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label2.Location = new System.Drawing.Point(22, 182);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 18);
			this.label2.TabIndex = 10;
			this.label2.Text = "Codeks server port";

			this.textBoxServerPort.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.textBoxServerPort.Location = new System.Drawing.Point(201, 181);
			this.textBoxServerPort.Name = "textBoxServerPort";
			this.textBoxServerPort.Size = new System.Drawing.Size(84, 23);
			this.textBoxServerPort.TabIndex = 11;

			this.buttonChangePort.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.buttonChangePort.Location = new System.Drawing.Point(319, 177);
			this.buttonChangePort.Name = "buttonChangePort";
			this.buttonChangePort.Size = new System.Drawing.Size(148, 30);
			this.buttonChangePort.TabIndex = 12;
			this.buttonChangePort.Text = "Change port";
			this.buttonChangePort.UseVisualStyleBackColor = true;
			this.buttonChangePort.Click += new System.EventHandler(this.buttonChangePort_Click);

			this.comboBoxStartMode.AllowDrop = true;
			this.comboBoxStartMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxStartMode.FormattingEnabled = true;
			this.comboBoxStartMode.Location = new System.Drawing.Point(201, 210);
			this.comboBoxStartMode.MaxDropDownItems = 3;
			this.comboBoxStartMode.MaximumSize = new System.Drawing.Size(100, 0);
			this.comboBoxStartMode.Name = "comboBoxStartMode";
			this.comboBoxStartMode.Size = new System.Drawing.Size(100, 21);
			this.comboBoxStartMode.TabIndex = 13;
			this.comboBoxStartMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxStartMode_SelectedIndexChanged);

			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label3.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label3.Location = new System.Drawing.Point(22, 211);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(152, 18);
			this.label3.TabIndex = 14;
			this.label3.Text = "Codeks start mode";

			this.timerFirstRunStartService.Interval = 1000;
			this.timerFirstRunStartService.Tick += new System.EventHandler(this.timerFirstRunStartService_Tick);

			this.btnHardware.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnHardware.Location = new System.Drawing.Point(319, 246);
			this.btnHardware.Name = "btnHardware";
			this.btnHardware.Size = new System.Drawing.Size(148, 30);
			this.btnHardware.TabIndex = 15;
			this.btnHardware.Text = "Hardware";
			this.btnHardware.UseVisualStyleBackColor = true;
			this.btnHardware.Click += new System.EventHandler(this.btnHardware_Click);

			this.btnLicenses.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnLicenses.Location = new System.Drawing.Point(319, 282);
			this.btnLicenses.Name = "btnLicenses";
			this.btnLicenses.Size = new System.Drawing.Size(148, 30);
			this.btnLicenses.TabIndex = 16;
			this.btnLicenses.Text = "Licenses";
			this.btnLicenses.UseVisualStyleBackColor = true;
			this.btnLicenses.Click += new System.EventHandler(this.btnLicenses_Click);

			this.btnCheckUpdates.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnCheckUpdates.Location = new System.Drawing.Point(167, 282);
			this.btnCheckUpdates.Name = "btnCheckUpdates";
			this.btnCheckUpdates.Size = new System.Drawing.Size(148, 30);
			this.btnCheckUpdates.TabIndex = 17;
			this.btnCheckUpdates.Text = "Check for updates";
			this.toolTip1.SetToolTip(this.btnCheckUpdates, "Check for new Codeks versions (requires internet  connection)");
			this.btnCheckUpdates.UseVisualStyleBackColor = true;
			this.btnCheckUpdates.Click += new System.EventHandler(this.btnCheckUpdates_Click);

			this.managerLogo.BackColor = System.Drawing.Color.Transparent;
			this.managerLogo.Image = ((System.Drawing.Image)(resources.GetObject("managerLogo.Image")));
			this.managerLogo.Location = new System.Drawing.Point(25, 12);
			this.managerLogo.Name = "managerLogo";
			this.managerLogo.Size = new System.Drawing.Size(51, 52);
			this.managerLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.managerLogo.TabIndex = 18;
			this.managerLogo.TabStop = false;

			this.label4.AutoSize = true;
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Font = new System.Drawing.Font("Verdana", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label4.ForeColor = System.Drawing.Color.Red;
			this.label4.Location = new System.Drawing.Point(82, 12);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(298, 25);
			this.label4.TabIndex = 19;
			this.label4.Text = "Codeks Service Manager";

			this.btnCommCryptoKeys.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnCommCryptoKeys.Location = new System.Drawing.Point(167, 318);
			this.btnCommCryptoKeys.Name = "btnCommCryptoKeys";
			this.btnCommCryptoKeys.Size = new System.Drawing.Size(148, 30);
			this.btnCommCryptoKeys.TabIndex = 20;
			this.btnCommCryptoKeys.Text = "Comm security";
			this.toolTip1.SetToolTip(this.btnCommCryptoKeys, "Crypto keys management for Fentevo  communication lines");
			this.btnCommCryptoKeys.UseVisualStyleBackColor = true;
			this.btnCommCryptoKeys.Click += new System.EventHandler(this.btnCommCryptoKeys_Click);

			this.btnEnableLocalLogin.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnEnableLocalLogin.Location = new System.Drawing.Point(13, 282);
			this.btnEnableLocalLogin.Name = "btnEnableLocalLogin";
			this.btnEnableLocalLogin.Size = new System.Drawing.Size(148, 30);
			this.btnEnableLocalLogin.TabIndex = 28;
			this.btnEnableLocalLogin.Text = "Enable local login";
			this.toolTip1.SetToolTip(this.btnEnableLocalLogin, "Temporarily enable local login");
			this.btnEnableLocalLogin.UseVisualStyleBackColor = true;
			this.btnEnableLocalLogin.Click += new System.EventHandler(this.btnEnableLocalLogin_Click);

			this.btnManageSystem.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnManageSystem.Location = new System.Drawing.Point(13, 318);
			this.btnManageSystem.Name = "btnManageSystem";
			this.btnManageSystem.Size = new System.Drawing.Size(148, 30);
			this.btnManageSystem.TabIndex = 30;
			this.btnManageSystem.Text = "Manage system";
			this.toolTip1.SetToolTip(this.btnManageSystem, "Crypto keys management for Fentevo  communication lines");
			this.btnManageSystem.UseVisualStyleBackColor = true;
			this.btnManageSystem.Click += new System.EventHandler(this.btnManageSystem_Click);

			this.btnCertificates.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.btnCertificates.Location = new System.Drawing.Point(319, 318);
			this.btnCertificates.Name = "btnCertificates";
			this.btnCertificates.Size = new System.Drawing.Size(148, 30);
			this.btnCertificates.TabIndex = 23;
			this.btnCertificates.Text = "SSL certificates";
			this.btnCertificates.UseVisualStyleBackColor = true;
			this.btnCertificates.Click += new System.EventHandler(this.btnCertificates_Click);

			this.label5.AutoSize = true;
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.label5.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.label5.Location = new System.Drawing.Point(23, 132);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(70, 18);
			this.label5.TabIndex = 24;
			this.label5.Text = "Protocol";

			this.lProtocol.AutoSize = true;
			this.lProtocol.BackColor = System.Drawing.Color.Transparent;
			this.lProtocol.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lProtocol.ForeColor = System.Drawing.Color.ForestGreen;
			this.lProtocol.Location = new System.Drawing.Point(99, 132);
			this.lProtocol.Name = "lProtocol";
			this.lProtocol.Size = new System.Drawing.Size(89, 18);
			this.lProtocol.TabIndex = 25;
			this.lProtocol.Text = "unknown";

			this.lblLogLevel.AutoSize = true;
			this.lblLogLevel.BackColor = System.Drawing.Color.Transparent;
			this.lblLogLevel.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblLogLevel.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.lblLogLevel.Location = new System.Drawing.Point(23, 236);
			this.lblLogLevel.Name = "lblLogLevel";
			this.lblLogLevel.Size = new System.Drawing.Size(73, 18);
			this.lblLogLevel.TabIndex = 26;
			this.lblLogLevel.Text = "Log level";

			this.ddlLogLevel.AllowDrop = true;
			this.ddlLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlLogLevel.FormattingEnabled = true;
			this.ddlLogLevel.Location = new System.Drawing.Point(201, 237);
			this.ddlLogLevel.MaxDropDownItems = 3;
			this.ddlLogLevel.MaximumSize = new System.Drawing.Size(100, 0);
			this.ddlLogLevel.Name = "ddlLogLevel";
			this.ddlLogLevel.Size = new System.Drawing.Size(100, 21);
			this.ddlLogLevel.TabIndex = 27;
			this.ddlLogLevel.SelectedIndexChanged += new System.EventHandler(this.ddlLogLevel_SelectedIndexChanged);

			this.lblVersion.AutoSize = true;
			this.lblVersion.BackColor = System.Drawing.Color.Transparent;
			this.lblVersion.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblVersion.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.lblVersion.Location = new System.Drawing.Point(88, 44);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(16, 16);
			this.lblVersion.TabIndex = 29;
			this.lblVersion.Text = "V";

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(479, 360);
			this.Controls.Add(this.btnManageSystem);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.btnEnableLocalLogin);
			this.Controls.Add(this.ddlLogLevel);
			this.Controls.Add(this.lblLogLevel);
			this.Controls.Add(this.lProtocol);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.btnCertificates);
			this.Controls.Add(this.btnCommCryptoKeys);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.managerLogo);
			this.Controls.Add(this.btnCheckUpdates);
			this.Controls.Add(this.btnLicenses);
			this.Controls.Add(this.btnHardware);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBoxStartMode);
			this.Controls.Add(this.buttonChangePort);
			this.Controls.Add(this.textBoxServerPort);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonStartApplication);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonServiceControl);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.labelCodeksService);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "fCodeksServiceManager";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Codeks service manager";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.fCodeksServiceManager_FormClosed);
			this.Load += new System.EventHandler(this.fCodeksServiceManager_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.fCodeksServiceManager_MouseDown);
			((System.ComponentModel.ISupportInitialize)(this.managerLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Timer timerStatusChecker;
		private System.Windows.Forms.Button buttonServiceControl;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Label labelCodeksService;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonStartApplication;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxServerPort;
		private System.Windows.Forms.Button buttonChangePort;
		private System.Windows.Forms.ComboBox comboBoxStartMode;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Timer timerFirstRunStartService;
		private System.Windows.Forms.Button btnHardware;
		private System.Windows.Forms.Button btnLicenses;
		private System.Windows.Forms.Button btnCheckUpdates;
		private System.Windows.Forms.PictureBox managerLogo;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnCommCryptoKeys;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnCertificates;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lProtocol;
		private System.Windows.Forms.Label lblLogLevel;
		private System.Windows.Forms.ComboBox ddlLogLevel;
		private System.Windows.Forms.Button btnEnableLocalLogin;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btnManageSystem;
	}
}
