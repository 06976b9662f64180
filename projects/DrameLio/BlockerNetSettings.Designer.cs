namespace DrameLio
{
	partial class BlockerNetSettings
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.txtIPAddress = new System.Windows.Forms.TextBox();
			this.lblIPAddress = new System.Windows.Forms.Label();
			this.lblNetMask = new System.Windows.Forms.Label();
			this.txtNetmask = new System.Windows.Forms.TextBox();
			this.txtGateway = new System.Windows.Forms.TextBox();
			this.lblGateway = new System.Windows.Forms.Label();
			this.txtDNS1 = new System.Windows.Forms.TextBox();
			this.txtDNS2 = new System.Windows.Forms.TextBox();
			this.lblDNS1 = new System.Windows.Forms.Label();
			this.lblDNS2 = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblTCPPort = new System.Windows.Forms.Label();
			this.lblNetTimeout = new System.Windows.Forms.Label();
			this.chkNetEnable = new System.Windows.Forms.CheckBox();
			this.nudNetPort = new System.Windows.Forms.NumericUpDown();
			this.nudNetTimeout = new System.Windows.Forms.NumericUpDown();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.nudNetPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNetTimeout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// txtIPAddress
			// 
			this.txtIPAddress.Location = new System.Drawing.Point(101, 30);
			this.txtIPAddress.Name = "txtIPAddress";
			this.txtIPAddress.Size = new System.Drawing.Size(100, 20);
			this.txtIPAddress.TabIndex = 0;
			this.txtIPAddress.Validating += new System.ComponentModel.CancelEventHandler(this.txtIPAddress_Validating);
			// 
			// lblIPAddress
			// 
			this.lblIPAddress.AutoSize = true;
			this.lblIPAddress.Location = new System.Drawing.Point(22, 33);
			this.lblIPAddress.Name = "lblIPAddress";
			this.lblIPAddress.Size = new System.Drawing.Size(58, 13);
			this.lblIPAddress.TabIndex = 1;
			this.lblIPAddress.Text = "IP Address";
			// 
			// lblNetMask
			// 
			this.lblNetMask.AutoSize = true;
			this.lblNetMask.Location = new System.Drawing.Point(22, 56);
			this.lblNetMask.Name = "lblNetMask";
			this.lblNetMask.Size = new System.Drawing.Size(49, 13);
			this.lblNetMask.TabIndex = 2;
			this.lblNetMask.Text = "Netmask";
			// 
			// txtNetmask
			// 
			this.txtNetmask.Location = new System.Drawing.Point(101, 53);
			this.txtNetmask.Name = "txtNetmask";
			this.txtNetmask.Size = new System.Drawing.Size(100, 20);
			this.txtNetmask.TabIndex = 3;
			// 
			// txtGateway
			// 
			this.txtGateway.Location = new System.Drawing.Point(101, 79);
			this.txtGateway.Name = "txtGateway";
			this.txtGateway.Size = new System.Drawing.Size(100, 20);
			this.txtGateway.TabIndex = 4;
			// 
			// lblGateway
			// 
			this.lblGateway.AutoSize = true;
			this.lblGateway.Location = new System.Drawing.Point(22, 82);
			this.lblGateway.Name = "lblGateway";
			this.lblGateway.Size = new System.Drawing.Size(49, 13);
			this.lblGateway.TabIndex = 5;
			this.lblGateway.Text = "Gateway";
			// 
			// txtDNS1
			// 
			this.txtDNS1.Location = new System.Drawing.Point(101, 105);
			this.txtDNS1.Name = "txtDNS1";
			this.txtDNS1.Size = new System.Drawing.Size(100, 20);
			this.txtDNS1.TabIndex = 6;
			// 
			// txtDNS2
			// 
			this.txtDNS2.Location = new System.Drawing.Point(101, 131);
			this.txtDNS2.Name = "txtDNS2";
			this.txtDNS2.Size = new System.Drawing.Size(100, 20);
			this.txtDNS2.TabIndex = 7;
			// 
			// lblDNS1
			// 
			this.lblDNS1.AutoSize = true;
			this.lblDNS1.Location = new System.Drawing.Point(22, 108);
			this.lblDNS1.Name = "lblDNS1";
			this.lblDNS1.Size = new System.Drawing.Size(36, 13);
			this.lblDNS1.TabIndex = 8;
			this.lblDNS1.Text = "DNS1";
			// 
			// lblDNS2
			// 
			this.lblDNS2.AutoSize = true;
			this.lblDNS2.Location = new System.Drawing.Point(22, 134);
			this.lblDNS2.Name = "lblDNS2";
			this.lblDNS2.Size = new System.Drawing.Size(36, 13);
			this.lblDNS2.TabIndex = 9;
			this.lblDNS2.Text = "DNS2";
			// 
			// btnSave
			// 
			this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnSave.Location = new System.Drawing.Point(25, 252);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(79, 24);
			this.btnSave.TabIndex = 10;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(110, 252);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblTCPPort
			// 
			this.lblTCPPort.AutoSize = true;
			this.lblTCPPort.Location = new System.Drawing.Point(23, 160);
			this.lblTCPPort.Name = "lblTCPPort";
			this.lblTCPPort.Size = new System.Drawing.Size(49, 13);
			this.lblTCPPort.TabIndex = 12;
			this.lblTCPPort.Text = "TCP port";
			// 
			// lblNetTimeout
			// 
			this.lblNetTimeout.AutoSize = true;
			this.lblNetTimeout.Location = new System.Drawing.Point(23, 186);
			this.lblNetTimeout.Name = "lblNetTimeout";
			this.lblNetTimeout.Size = new System.Drawing.Size(61, 13);
			this.lblNetTimeout.TabIndex = 15;
			this.lblNetTimeout.Text = "Net timeout";
			// 
			// chkNetEnable
			// 
			this.chkNetEnable.AutoSize = true;
			this.chkNetEnable.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkNetEnable.Location = new System.Drawing.Point(25, 213);
			this.chkNetEnable.Name = "chkNetEnable";
			this.chkNetEnable.Size = new System.Drawing.Size(77, 17);
			this.chkNetEnable.TabIndex = 16;
			this.chkNetEnable.Text = "Enable net";
			this.chkNetEnable.UseVisualStyleBackColor = true;
			// 
			// nudNetPort
			// 
			this.nudNetPort.Location = new System.Drawing.Point(101, 158);
			this.nudNetPort.Maximum = new decimal(new int[] {
            64000,
            0,
            0,
            0});
			this.nudNetPort.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.nudNetPort.Name = "nudNetPort";
			this.nudNetPort.Size = new System.Drawing.Size(68, 20);
			this.nudNetPort.TabIndex = 17;
			this.nudNetPort.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// nudNetTimeout
			// 
			this.nudNetTimeout.Location = new System.Drawing.Point(101, 184);
			this.nudNetTimeout.Maximum = new decimal(new int[] {
            64000,
            0,
            0,
            0});
			this.nudNetTimeout.Name = "nudNetTimeout";
			this.nudNetTimeout.Size = new System.Drawing.Size(68, 20);
			this.nudNetTimeout.TabIndex = 18;
			this.nudNetTimeout.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// BlockerNetSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(306, 342);
			this.Controls.Add(this.nudNetTimeout);
			this.Controls.Add(this.nudNetPort);
			this.Controls.Add(this.chkNetEnable);
			this.Controls.Add(this.lblNetTimeout);
			this.Controls.Add(this.lblTCPPort);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.lblDNS2);
			this.Controls.Add(this.lblDNS1);
			this.Controls.Add(this.txtDNS2);
			this.Controls.Add(this.txtDNS1);
			this.Controls.Add(this.lblGateway);
			this.Controls.Add(this.txtGateway);
			this.Controls.Add(this.txtNetmask);
			this.Controls.Add(this.lblNetMask);
			this.Controls.Add(this.lblIPAddress);
			this.Controls.Add(this.txtIPAddress);
			this.Name = "BlockerNetSettings";
			this.Text = "Net settings";
			((System.ComponentModel.ISupportInitialize)(this.nudNetPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNetTimeout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox txtIPAddress;
		private System.Windows.Forms.Label lblIPAddress;
		private System.Windows.Forms.Label lblNetMask;
		private System.Windows.Forms.TextBox txtNetmask;
		private System.Windows.Forms.TextBox txtGateway;
		private System.Windows.Forms.Label lblGateway;
		private System.Windows.Forms.TextBox txtDNS1;
		private System.Windows.Forms.TextBox txtDNS2;
		private System.Windows.Forms.Label lblDNS1;
		private System.Windows.Forms.Label lblDNS2;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblTCPPort;
		private System.Windows.Forms.Label lblNetTimeout;
		private System.Windows.Forms.CheckBox chkNetEnable;
		private System.Windows.Forms.NumericUpDown nudNetPort;
		private System.Windows.Forms.NumericUpDown nudNetTimeout;
		private System.Windows.Forms.ErrorProvider errorProvider;
	}
}
