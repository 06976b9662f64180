namespace CodeksServiceManager
{
    partial class frmCustomV9CommKeys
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnImportV9CommKey = new System.Windows.Forms.Button();
            this.btnGenerateV9CommKey = new System.Windows.Forms.Button();
            this.ckbEnableCustomV9CommKey = new System.Windows.Forms.CheckBox();
            this.txtCurrentV9CommKey = new System.Windows.Forms.TextBox();
            this.lblCurrentKeyName = new System.Windows.Forms.Label();
            this.txtCurrentV9CommKeyDate = new System.Windows.Forms.TextBox();
            this.lblGenerationTime = new System.Windows.Forms.Label();
            this.dgvCryptoKeys = new System.Windows.Forms.DataGridView();
            this.colKeyName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colKeyType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colKeyStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grpKeyDetails = new System.Windows.Forms.GroupBox();
            this.btnExportCryptoKey = new System.Windows.Forms.Button();
            this.btnDeleteCryptoKey = new System.Windows.Forms.Button();
            this.cmbCryptoKeyStatus = new System.Windows.Forms.ComboBox();
            this.cmbCryptoKeyType = new System.Windows.Forms.ComboBox();
            this.lblCryptoKeyStatus = new System.Windows.Forms.Label();
            this.lblCryptoKeyType = new System.Windows.Forms.Label();
            this.btnSaveCryptoKey = new System.Windows.Forms.Button();
            this.txtCustomKeyDate = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtCustomKeyName = new System.Windows.Forms.TextBox();
            this.lblCustomKeyNmae = new System.Windows.Forms.Label();
            this.btnViewFentevo3ProKeyStatus = new System.Windows.Forms.Button();
            this.lblFentevo3ProKeyStatusError = new System.Windows.Forms.Label();
            this.lblFentevo3ProKeyStatusCanceled = new System.Windows.Forms.Label();
            this.lblFentevo3ProKeyStatusChanged = new System.Windows.Forms.Label();
            this.lblFentevo3ProKeyStatusPending = new System.Windows.Forms.Label();
            this.lblFentevo3ProKeyStatusUndefined = new System.Windows.Forms.Label();
            this.txtFentevo3ProKeyStatusError = new System.Windows.Forms.TextBox();
            this.txtFentevo3ProKeyStatusCanceled = new System.Windows.Forms.TextBox();
            this.txtFentevo3ProKeyStatusChanged = new System.Windows.Forms.TextBox();
            this.txtFentevo3ProKeyStatusPending = new System.Windows.Forms.TextBox();
            this.txtFentevo3ProKeyStatusUndefined = new System.Windows.Forms.TextBox();
            this.lblFentevo3ProKeyStatus = new System.Windows.Forms.Label();
            this.ckbChange3ProKeyOnCard = new System.Windows.Forms.CheckBox();
            this.btnGenerateFentevo3ProKey = new System.Windows.Forms.Button();
            this.txtFentevo3ProGenerationTime = new System.Windows.Forms.TextBox();
            this.lblFentevo3ProGenerationTime = new System.Windows.Forms.Label();
            this.btnImportFentevo3ProKey = new System.Windows.Forms.Button();
            this.txtFentevo3ProKeyName = new System.Windows.Forms.TextBox();
            this.lblFentevo3ProKeyName = new System.Windows.Forms.Label();
            this.tabControlKeys = new System.Windows.Forms.TabControl();
            this.tabV9Comm = new System.Windows.Forms.TabPage();
            this.tabFentevo3Pro = new System.Windows.Forms.TabPage();
            this.tabThirdParty = new System.Windows.Forms.TabPage();
            this.btnImportThirdPartyKey = new System.Windows.Forms.Button();
            this.btnGenerateThirdPartyKey = new System.Windows.Forms.Button();
            this.lblThirdPartyGenerationTime = new System.Windows.Forms.Label();
            this.txtThirdPartyGenerationTime = new System.Windows.Forms.TextBox();
            this.lblThirdPartyKeyName = new System.Windows.Forms.Label();
            this.txtThirdPartyKeyName = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCryptoKeys)).BeginInit();
            this.grpKeyDetails.SuspendLayout();
            this.tabControlKeys.SuspendLayout();
            this.tabV9Comm.SuspendLayout();
            this.tabFentevo3Pro.SuspendLayout();
            this.tabThirdParty.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnImportV9CommKey
            // 
            this.btnImportV9CommKey.Location = new System.Drawing.Point(358, 69);
            this.btnImportV9CommKey.Name = "btnImportV9CommKey";
            this.btnImportV9CommKey.Size = new System.Drawing.Size(120, 23);
            this.btnImportV9CommKey.TabIndex = 59;
            this.btnImportV9CommKey.Text = "Import key";
            this.btnImportV9CommKey.UseVisualStyleBackColor = true;
            this.btnImportV9CommKey.Click += new System.EventHandler(this.btnImportV9CommKey_Click);
            // 
            // btnGenerateV9CommKey
            // 
            this.btnGenerateV9CommKey.Location = new System.Drawing.Point(358, 40);
            this.btnGenerateV9CommKey.Name = "btnGenerateV9CommKey";
            this.btnGenerateV9CommKey.Size = new System.Drawing.Size(120, 23);
            this.btnGenerateV9CommKey.TabIndex = 58;
            this.btnGenerateV9CommKey.Text = "Generate new key";
            this.btnGenerateV9CommKey.UseVisualStyleBackColor = true;
            this.btnGenerateV9CommKey.Click += new System.EventHandler(this.btnGenerateV9CommKey_Click);
            // 
            // ckbEnableCustomV9CommKey
            // 
            this.ckbEnableCustomV9CommKey.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ckbEnableCustomV9CommKey.Location = new System.Drawing.Point(4, 12);
            this.ckbEnableCustomV9CommKey.Name = "ckbEnableCustomV9CommKey";
            this.ckbEnableCustomV9CommKey.Size = new System.Drawing.Size(122, 23);
            this.ckbEnableCustomV9CommKey.TabIndex = 57;
            this.ckbEnableCustomV9CommKey.Text = "Enable custom key";
            this.ckbEnableCustomV9CommKey.UseVisualStyleBackColor = true;
            this.ckbEnableCustomV9CommKey.CheckedChanged += new System.EventHandler(this.ckbEnableCustomV9CommKey_CheckedChanged);
            // 
            // txtCurrentV9CommKey
            // 
            this.txtCurrentV9CommKey.Enabled = false;
            this.txtCurrentV9CommKey.Location = new System.Drawing.Point(112, 42);
            this.txtCurrentV9CommKey.Name = "txtCurrentV9CommKey";
            this.txtCurrentV9CommKey.ReadOnly = true;
            this.txtCurrentV9CommKey.Size = new System.Drawing.Size(240, 20);
            this.txtCurrentV9CommKey.TabIndex = 48;
            // 
            // lblCurrentKeyName
            // 
            this.lblCurrentKeyName.AutoSize = true;
            this.lblCurrentKeyName.Location = new System.Drawing.Point(5, 45);
            this.lblCurrentKeyName.Name = "lblCurrentKeyName";
            this.lblCurrentKeyName.Size = new System.Drawing.Size(90, 13);
            this.lblCurrentKeyName.TabIndex = 52;
            this.lblCurrentKeyName.Text = "Current key name";
            // 
            // txtCurrentV9CommKeyDate
            // 
            this.txtCurrentV9CommKeyDate.Enabled = false;
            this.txtCurrentV9CommKeyDate.Location = new System.Drawing.Point(112, 71);
            this.txtCurrentV9CommKeyDate.Name = "txtCurrentV9CommKeyDate";
            this.txtCurrentV9CommKeyDate.ReadOnly = true;
            this.txtCurrentV9CommKeyDate.Size = new System.Drawing.Size(240, 20);
            this.txtCurrentV9CommKeyDate.TabIndex = 49;
            // 
            // lblGenerationTime
            // 
            this.lblGenerationTime.AutoSize = true;
            this.lblGenerationTime.Location = new System.Drawing.Point(5, 74);
            this.lblGenerationTime.Name = "lblGenerationTime";
            this.lblGenerationTime.Size = new System.Drawing.Size(72, 13);
            this.lblGenerationTime.TabIndex = 51;
            this.lblGenerationTime.Text = "Generated on";
            // 
            // dgvCryptoKeys
            // 
            this.dgvCryptoKeys.AllowUserToAddRows = false;
            this.dgvCryptoKeys.AllowUserToDeleteRows = false;
            this.dgvCryptoKeys.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCryptoKeys.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colKeyName,
            this.colKeyType,
            this.colKeyStatus});
            this.dgvCryptoKeys.Dock = System.Windows.Forms.DockStyle.Left;
            this.dgvCryptoKeys.Location = new System.Drawing.Point(0, 0);
            this.dgvCryptoKeys.MultiSelect = false;
            this.dgvCryptoKeys.Name = "dgvCryptoKeys";
            this.dgvCryptoKeys.ReadOnly = true;
            this.dgvCryptoKeys.RowHeadersVisible = false;
            this.dgvCryptoKeys.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvCryptoKeys.Size = new System.Drawing.Size(338, 473);
            this.dgvCryptoKeys.TabIndex = 50;
            this.dgvCryptoKeys.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCryptoKeys_CellClick);
            this.dgvCryptoKeys.CurrentCellChanged += new System.EventHandler(this.dgvCryptoKeys_CurrentCellChanged);
            // 
            // colKeyName
            // 
            this.colKeyName.DataPropertyName = "Name";
            this.colKeyName.Frozen = true;
            this.colKeyName.HeaderText = "Name";
            this.colKeyName.Name = "colKeyName";
            this.colKeyName.ReadOnly = true;
            // 
            // colKeyType
            // 
            this.colKeyType.DataPropertyName = "Type";
            this.colKeyType.Frozen = true;
            this.colKeyType.HeaderText = "Type";
            this.colKeyType.Name = "colKeyType";
            this.colKeyType.ReadOnly = true;
            // 
            // colKeyStatus
            // 
            this.colKeyStatus.DataPropertyName = "Status";
            this.colKeyStatus.Frozen = true;
            this.colKeyStatus.HeaderText = "Status";
            this.colKeyStatus.Name = "colKeyStatus";
            this.colKeyStatus.ReadOnly = true;
            // 
            // grpKeyDetails
            // 
            this.grpKeyDetails.Controls.Add(this.btnExportCryptoKey);
            this.grpKeyDetails.Controls.Add(this.btnDeleteCryptoKey);
            this.grpKeyDetails.Controls.Add(this.cmbCryptoKeyStatus);
            this.grpKeyDetails.Controls.Add(this.cmbCryptoKeyType);
            this.grpKeyDetails.Controls.Add(this.lblCryptoKeyStatus);
            this.grpKeyDetails.Controls.Add(this.lblCryptoKeyType);
            this.grpKeyDetails.Controls.Add(this.btnSaveCryptoKey);
            this.grpKeyDetails.Controls.Add(this.txtCustomKeyDate);
            this.grpKeyDetails.Controls.Add(this.label1);
            this.grpKeyDetails.Controls.Add(this.txtCustomKeyName);
            this.grpKeyDetails.Controls.Add(this.lblCustomKeyNmae);
            this.grpKeyDetails.Location = new System.Drawing.Point(344, 12);
            this.grpKeyDetails.Name = "grpKeyDetails";
            this.grpKeyDetails.Size = new System.Drawing.Size(492, 148);
            this.grpKeyDetails.TabIndex = 49;
            this.grpKeyDetails.TabStop = false;
            this.grpKeyDetails.Text = "Key details";
            // 
            // btnExportCryptoKey
            // 
            this.btnExportCryptoKey.Location = new System.Drawing.Point(362, 48);
            this.btnExportCryptoKey.Name = "btnExportCryptoKey";
            this.btnExportCryptoKey.Size = new System.Drawing.Size(120, 23);
            this.btnExportCryptoKey.TabIndex = 99;
            this.btnExportCryptoKey.Text = "Export key";
            this.btnExportCryptoKey.UseVisualStyleBackColor = true;
            this.btnExportCryptoKey.Click += new System.EventHandler(this.btnExportCryptoKey_Click);
            // 
            // btnDeleteCryptoKey
            // 
            this.btnDeleteCryptoKey.Location = new System.Drawing.Point(362, 106);
            this.btnDeleteCryptoKey.Name = "btnDeleteCryptoKey";
            this.btnDeleteCryptoKey.Size = new System.Drawing.Size(120, 23);
            this.btnDeleteCryptoKey.TabIndex = 98;
            this.btnDeleteCryptoKey.Text = "Delete key";
            this.btnDeleteCryptoKey.UseVisualStyleBackColor = true;
            this.btnDeleteCryptoKey.Click += new System.EventHandler(this.btnDeleteCryptoKey_Click);
            // 
            // cmbCryptoKeyStatus
            // 
            this.cmbCryptoKeyStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCryptoKeyStatus.FormattingEnabled = true;
            this.cmbCryptoKeyStatus.Location = new System.Drawing.Point(116, 108);
            this.cmbCryptoKeyStatus.Name = "cmbCryptoKeyStatus";
            this.cmbCryptoKeyStatus.Size = new System.Drawing.Size(240, 21);
            this.cmbCryptoKeyStatus.TabIndex = 97;
            // 
            // cmbCryptoKeyType
            // 
            this.cmbCryptoKeyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCryptoKeyType.Enabled = false;
            this.cmbCryptoKeyType.FormattingEnabled = true;
            this.cmbCryptoKeyType.Location = new System.Drawing.Point(116, 79);
            this.cmbCryptoKeyType.Name = "cmbCryptoKeyType";
            this.cmbCryptoKeyType.Size = new System.Drawing.Size(240, 21);
            this.cmbCryptoKeyType.TabIndex = 96;
            // 
            // lblCryptoKeyStatus
            // 
            this.lblCryptoKeyStatus.AutoSize = true;
            this.lblCryptoKeyStatus.Location = new System.Drawing.Point(9, 111);
            this.lblCryptoKeyStatus.Name = "lblCryptoKeyStatus";
            this.lblCryptoKeyStatus.Size = new System.Drawing.Size(56, 13);
            this.lblCryptoKeyStatus.TabIndex = 95;
            this.lblCryptoKeyStatus.Text = "Key status";
            // 
            // lblCryptoKeyType
            // 
            this.lblCryptoKeyType.AutoSize = true;
            this.lblCryptoKeyType.Location = new System.Drawing.Point(9, 82);
            this.lblCryptoKeyType.Name = "lblCryptoKeyType";
            this.lblCryptoKeyType.Size = new System.Drawing.Size(48, 13);
            this.lblCryptoKeyType.TabIndex = 94;
            this.lblCryptoKeyType.Text = "Key type";
            // 
            // btnSaveCryptoKey
            // 
            this.btnSaveCryptoKey.Location = new System.Drawing.Point(362, 19);
            this.btnSaveCryptoKey.Name = "btnSaveCryptoKey";
            this.btnSaveCryptoKey.Size = new System.Drawing.Size(120, 23);
            this.btnSaveCryptoKey.TabIndex = 92;
            this.btnSaveCryptoKey.Text = "Save key";
            this.btnSaveCryptoKey.UseVisualStyleBackColor = true;
            this.btnSaveCryptoKey.Click += new System.EventHandler(this.btnSaveCryptoKey_Click);
            // 
            // txtCustomKeyDate
            // 
            this.txtCustomKeyDate.Enabled = false;
            this.txtCustomKeyDate.Location = new System.Drawing.Point(116, 50);
            this.txtCustomKeyDate.Name = "txtCustomKeyDate";
            this.txtCustomKeyDate.ReadOnly = true;
            this.txtCustomKeyDate.Size = new System.Drawing.Size(240, 20);
            this.txtCustomKeyDate.TabIndex = 89;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 90;
            this.label1.Text = "Generated on";
            // 
            // txtCustomKeyName
            // 
            this.txtCustomKeyName.Enabled = false;
            this.txtCustomKeyName.Location = new System.Drawing.Point(116, 21);
            this.txtCustomKeyName.Name = "txtCustomKeyName";
            this.txtCustomKeyName.ReadOnly = true;
            this.txtCustomKeyName.Size = new System.Drawing.Size(240, 20);
            this.txtCustomKeyName.TabIndex = 88;
            // 
            // lblCustomKeyNmae
            // 
            this.lblCustomKeyNmae.AutoSize = true;
            this.lblCustomKeyNmae.Location = new System.Drawing.Point(9, 24);
            this.lblCustomKeyNmae.Name = "lblCustomKeyNmae";
            this.lblCustomKeyNmae.Size = new System.Drawing.Size(91, 13);
            this.lblCustomKeyNmae.TabIndex = 87;
            this.lblCustomKeyNmae.Text = "Custom key name";
            // 
            // btnViewFentevo3ProKeyStatus
            // 
            this.btnViewFentevo3ProKeyStatus.Location = new System.Drawing.Point(358, 127);
            this.btnViewFentevo3ProKeyStatus.Name = "btnViewFentevo3ProKeyStatus";
            this.btnViewFentevo3ProKeyStatus.Size = new System.Drawing.Size(120, 23);
            this.btnViewFentevo3ProKeyStatus.TabIndex = 70;
            this.btnViewFentevo3ProKeyStatus.Text = "View card key status";
            this.btnViewFentevo3ProKeyStatus.UseVisualStyleBackColor = true;
            this.btnViewFentevo3ProKeyStatus.Click += new System.EventHandler(this.btnViewFentevo3ProKeyStatus_Click);
            // 
            // lblFentevo3ProKeyStatusError
            // 
            this.lblFentevo3ProKeyStatusError.AutoEllipsis = true;
            this.lblFentevo3ProKeyStatusError.Location = new System.Drawing.Point(305, 113);
            this.lblFentevo3ProKeyStatusError.Name = "lblFentevo3ProKeyStatusError";
            this.lblFentevo3ProKeyStatusError.Size = new System.Drawing.Size(49, 13);
            this.lblFentevo3ProKeyStatusError.TabIndex = 69;
            this.lblFentevo3ProKeyStatusError.Text = "Error";
            // 
            // lblFentevo3ProKeyStatusCanceled
            // 
            this.lblFentevo3ProKeyStatusCanceled.AutoEllipsis = true;
            this.lblFentevo3ProKeyStatusCanceled.Location = new System.Drawing.Point(256, 113);
            this.lblFentevo3ProKeyStatusCanceled.Name = "lblFentevo3ProKeyStatusCanceled";
            this.lblFentevo3ProKeyStatusCanceled.Size = new System.Drawing.Size(49, 13);
            this.lblFentevo3ProKeyStatusCanceled.TabIndex = 68;
            this.lblFentevo3ProKeyStatusCanceled.Text = "Canceled";
            // 
            // lblFentevo3ProKeyStatusChanged
            // 
            this.lblFentevo3ProKeyStatusChanged.AutoEllipsis = true;
            this.lblFentevo3ProKeyStatusChanged.Location = new System.Drawing.Point(207, 113);
            this.lblFentevo3ProKeyStatusChanged.Name = "lblFentevo3ProKeyStatusChanged";
            this.lblFentevo3ProKeyStatusChanged.Size = new System.Drawing.Size(49, 13);
            this.lblFentevo3ProKeyStatusChanged.TabIndex = 67;
            this.lblFentevo3ProKeyStatusChanged.Text = "Changed";
            // 
            // lblFentevo3ProKeyStatusPending
            // 
            this.lblFentevo3ProKeyStatusPending.AutoEllipsis = true;
            this.lblFentevo3ProKeyStatusPending.Location = new System.Drawing.Point(158, 113);
            this.lblFentevo3ProKeyStatusPending.Name = "lblFentevo3ProKeyStatusPending";
            this.lblFentevo3ProKeyStatusPending.Size = new System.Drawing.Size(49, 13);
            this.lblFentevo3ProKeyStatusPending.TabIndex = 66;
            this.lblFentevo3ProKeyStatusPending.Text = "Pending";
            // 
            // lblFentevo3ProKeyStatusUndefined
            // 
            this.lblFentevo3ProKeyStatusUndefined.AutoEllipsis = true;
            this.lblFentevo3ProKeyStatusUndefined.Location = new System.Drawing.Point(109, 113);
            this.lblFentevo3ProKeyStatusUndefined.Name = "lblFentevo3ProKeyStatusUndefined";
            this.lblFentevo3ProKeyStatusUndefined.Size = new System.Drawing.Size(49, 13);
            this.lblFentevo3ProKeyStatusUndefined.TabIndex = 65;
            this.lblFentevo3ProKeyStatusUndefined.Text = "Undefined";
            // 
            // txtFentevo3ProKeyStatusError
            // 
            this.txtFentevo3ProKeyStatusError.Enabled = false;
            this.txtFentevo3ProKeyStatusError.Location = new System.Drawing.Point(308, 129);
            this.txtFentevo3ProKeyStatusError.Name = "txtFentevo3ProKeyStatusError";
            this.txtFentevo3ProKeyStatusError.ReadOnly = true;
            this.txtFentevo3ProKeyStatusError.Size = new System.Drawing.Size(43, 20);
            this.txtFentevo3ProKeyStatusError.TabIndex = 64;
            // 
            // txtFentevo3ProKeyStatusCanceled
            // 
            this.txtFentevo3ProKeyStatusCanceled.Enabled = false;
            this.txtFentevo3ProKeyStatusCanceled.Location = new System.Drawing.Point(259, 129);
            this.txtFentevo3ProKeyStatusCanceled.Name = "txtFentevo3ProKeyStatusCanceled";
            this.txtFentevo3ProKeyStatusCanceled.ReadOnly = true;
            this.txtFentevo3ProKeyStatusCanceled.Size = new System.Drawing.Size(43, 20);
            this.txtFentevo3ProKeyStatusCanceled.TabIndex = 63;
            // 
            // txtFentevo3ProKeyStatusChanged
            // 
            this.txtFentevo3ProKeyStatusChanged.Enabled = false;
            this.txtFentevo3ProKeyStatusChanged.Location = new System.Drawing.Point(210, 129);
            this.txtFentevo3ProKeyStatusChanged.Name = "txtFentevo3ProKeyStatusChanged";
            this.txtFentevo3ProKeyStatusChanged.ReadOnly = true;
            this.txtFentevo3ProKeyStatusChanged.Size = new System.Drawing.Size(43, 20);
            this.txtFentevo3ProKeyStatusChanged.TabIndex = 62;
            // 
            // txtFentevo3ProKeyStatusPending
            // 
            this.txtFentevo3ProKeyStatusPending.Enabled = false;
            this.txtFentevo3ProKeyStatusPending.Location = new System.Drawing.Point(161, 129);
            this.txtFentevo3ProKeyStatusPending.Name = "txtFentevo3ProKeyStatusPending";
            this.txtFentevo3ProKeyStatusPending.ReadOnly = true;
            this.txtFentevo3ProKeyStatusPending.Size = new System.Drawing.Size(43, 20);
            this.txtFentevo3ProKeyStatusPending.TabIndex = 61;
            // 
            // txtFentevo3ProKeyStatusUndefined
            // 
            this.txtFentevo3ProKeyStatusUndefined.Enabled = false;
            this.txtFentevo3ProKeyStatusUndefined.Location = new System.Drawing.Point(112, 129);
            this.txtFentevo3ProKeyStatusUndefined.Name = "txtFentevo3ProKeyStatusUndefined";
            this.txtFentevo3ProKeyStatusUndefined.ReadOnly = true;
            this.txtFentevo3ProKeyStatusUndefined.Size = new System.Drawing.Size(43, 20);
            this.txtFentevo3ProKeyStatusUndefined.TabIndex = 60;
            // 
            // lblFentevo3ProKeyStatus
            // 
            this.lblFentevo3ProKeyStatus.AutoSize = true;
            this.lblFentevo3ProKeyStatus.Location = new System.Drawing.Point(5, 132);
            this.lblFentevo3ProKeyStatus.Name = "lblFentevo3ProKeyStatus";
            this.lblFentevo3ProKeyStatus.Size = new System.Drawing.Size(80, 13);
            this.lblFentevo3ProKeyStatus.TabIndex = 59;
            this.lblFentevo3ProKeyStatus.Text = "Card key status";
            // 
            // ckbChange3ProKeyOnCard
            // 
            this.ckbChange3ProKeyOnCard.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ckbChange3ProKeyOnCard.Location = new System.Drawing.Point(4, 12);
            this.ckbChange3ProKeyOnCard.Name = "ckbChange3ProKeyOnCard";
            this.ckbChange3ProKeyOnCard.Size = new System.Drawing.Size(122, 23);
            this.ckbChange3ProKeyOnCard.TabIndex = 58;
            this.ckbChange3ProKeyOnCard.Text = "Change card keys";
            this.ckbChange3ProKeyOnCard.UseVisualStyleBackColor = true;
            this.ckbChange3ProKeyOnCard.CheckedChanged += new System.EventHandler(this.ckbChange3ProKeyOnCard_CheckedChanged);
            // 
            // btnGenerateFentevo3ProKey
            // 
            this.btnGenerateFentevo3ProKey.Location = new System.Drawing.Point(358, 40);
            this.btnGenerateFentevo3ProKey.Name = "btnGenerateFentevo3ProKey";
            this.btnGenerateFentevo3ProKey.Size = new System.Drawing.Size(120, 23);
            this.btnGenerateFentevo3ProKey.TabIndex = 54;
            this.btnGenerateFentevo3ProKey.Text = "Generate new key";
            this.btnGenerateFentevo3ProKey.UseVisualStyleBackColor = true;
            this.btnGenerateFentevo3ProKey.Click += new System.EventHandler(this.btnGenerateFentevo3ProKey_Click);
            // 
            // txtFentevo3ProGenerationTime
            // 
            this.txtFentevo3ProGenerationTime.Enabled = false;
            this.txtFentevo3ProGenerationTime.Location = new System.Drawing.Point(112, 71);
            this.txtFentevo3ProGenerationTime.Name = "txtFentevo3ProGenerationTime";
            this.txtFentevo3ProGenerationTime.ReadOnly = true;
            this.txtFentevo3ProGenerationTime.Size = new System.Drawing.Size(240, 20);
            this.txtFentevo3ProGenerationTime.TabIndex = 53;
            // 
            // lblFentevo3ProGenerationTime
            // 
            this.lblFentevo3ProGenerationTime.AutoSize = true;
            this.lblFentevo3ProGenerationTime.Location = new System.Drawing.Point(5, 74);
            this.lblFentevo3ProGenerationTime.Name = "lblFentevo3ProGenerationTime";
            this.lblFentevo3ProGenerationTime.Size = new System.Drawing.Size(72, 13);
            this.lblFentevo3ProGenerationTime.TabIndex = 52;
            this.lblFentevo3ProGenerationTime.Text = "Generated on";
            // 
            // btnImportFentevo3ProKey
            // 
            this.btnImportFentevo3ProKey.Location = new System.Drawing.Point(358, 69);
            this.btnImportFentevo3ProKey.Name = "btnImportFentevo3ProKey";
            this.btnImportFentevo3ProKey.Size = new System.Drawing.Size(120, 23);
            this.btnImportFentevo3ProKey.TabIndex = 2;
            this.btnImportFentevo3ProKey.Text = "Import key";
            this.btnImportFentevo3ProKey.UseVisualStyleBackColor = true;
            this.btnImportFentevo3ProKey.Click += new System.EventHandler(this.btnImportFentevo3ProKey_Click);
            // 
            // txtFentevo3ProKeyName
            // 
            this.txtFentevo3ProKeyName.Enabled = false;
            this.txtFentevo3ProKeyName.Location = new System.Drawing.Point(112, 42);
            this.txtFentevo3ProKeyName.Name = "txtFentevo3ProKeyName";
            this.txtFentevo3ProKeyName.ReadOnly = true;
            this.txtFentevo3ProKeyName.Size = new System.Drawing.Size(240, 20);
            this.txtFentevo3ProKeyName.TabIndex = 1;
            // 
            // lblFentevo3ProKeyName
            // 
            this.lblFentevo3ProKeyName.AutoSize = true;
            this.lblFentevo3ProKeyName.Location = new System.Drawing.Point(5, 45);
            this.lblFentevo3ProKeyName.Name = "lblFentevo3ProKeyName";
            this.lblFentevo3ProKeyName.Size = new System.Drawing.Size(90, 13);
            this.lblFentevo3ProKeyName.TabIndex = 0;
            this.lblFentevo3ProKeyName.Text = "Current key name";
            // 
            // tabControlKeys
            // 
            this.tabControlKeys.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tabControlKeys.Controls.Add(this.tabV9Comm);
            this.tabControlKeys.Controls.Add(this.tabFentevo3Pro);
            this.tabControlKeys.Controls.Add(this.tabThirdParty);
            this.tabControlKeys.Location = new System.Drawing.Point(344, 166);
            this.tabControlKeys.Name = "tabControlKeys";
            this.tabControlKeys.SelectedIndex = 0;
            this.tabControlKeys.Size = new System.Drawing.Size(492, 303);
            this.tabControlKeys.TabIndex = 52;
            this.tabControlKeys.SelectedIndexChanged += new System.EventHandler(this.tabControlKeys_SelectedIndexChanged);
            // 
            // tabV9Comm
            // 
            this.tabV9Comm.Controls.Add(this.btnImportV9CommKey);
            this.tabV9Comm.Controls.Add(this.btnGenerateV9CommKey);
            this.tabV9Comm.Controls.Add(this.lblGenerationTime);
            this.tabV9Comm.Controls.Add(this.ckbEnableCustomV9CommKey);
            this.tabV9Comm.Controls.Add(this.txtCurrentV9CommKeyDate);
            this.tabV9Comm.Controls.Add(this.lblCurrentKeyName);
            this.tabV9Comm.Controls.Add(this.txtCurrentV9CommKey);
            this.tabV9Comm.Location = new System.Drawing.Point(4, 22);
            this.tabV9Comm.Name = "tabV9Comm";
            this.tabV9Comm.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabV9Comm.Size = new System.Drawing.Size(484, 277);
            this.tabV9Comm.TabIndex = 0;
            this.tabV9Comm.Text = "V9 communication key";
            this.tabV9Comm.UseVisualStyleBackColor = true;
            // 
            // tabFentevo3Pro
            // 
            this.tabFentevo3Pro.Controls.Add(this.btnViewFentevo3ProKeyStatus);
            this.tabFentevo3Pro.Controls.Add(this.ckbChange3ProKeyOnCard);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProKeyStatusError);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProKeyName);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProKeyStatusCanceled);
            this.tabFentevo3Pro.Controls.Add(this.txtFentevo3ProKeyName);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProKeyStatusChanged);
            this.tabFentevo3Pro.Controls.Add(this.btnImportFentevo3ProKey);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProKeyStatusPending);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProGenerationTime);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProKeyStatusUndefined);
            this.tabFentevo3Pro.Controls.Add(this.txtFentevo3ProGenerationTime);
            this.tabFentevo3Pro.Controls.Add(this.txtFentevo3ProKeyStatusError);
            this.tabFentevo3Pro.Controls.Add(this.btnGenerateFentevo3ProKey);
            this.tabFentevo3Pro.Controls.Add(this.txtFentevo3ProKeyStatusCanceled);
            this.tabFentevo3Pro.Controls.Add(this.lblFentevo3ProKeyStatus);
            this.tabFentevo3Pro.Controls.Add(this.txtFentevo3ProKeyStatusChanged);
            this.tabFentevo3Pro.Controls.Add(this.txtFentevo3ProKeyStatusUndefined);
            this.tabFentevo3Pro.Controls.Add(this.txtFentevo3ProKeyStatusPending);
            this.tabFentevo3Pro.Location = new System.Drawing.Point(4, 24);
            this.tabFentevo3Pro.Name = "tabFentevo3Pro";
            this.tabFentevo3Pro.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabFentevo3Pro.Size = new System.Drawing.Size(484, 275);
            this.tabFentevo3Pro.TabIndex = 1;
            this.tabFentevo3Pro.Text = "Protocol card key";
            this.tabFentevo3Pro.UseVisualStyleBackColor = true;
            // 
            // tabThirdParty
            // 
            this.tabThirdParty.Controls.Add(this.btnImportThirdPartyKey);
            this.tabThirdParty.Controls.Add(this.btnGenerateThirdPartyKey);
            this.tabThirdParty.Controls.Add(this.lblThirdPartyGenerationTime);
            this.tabThirdParty.Controls.Add(this.txtThirdPartyGenerationTime);
            this.tabThirdParty.Controls.Add(this.lblThirdPartyKeyName);
            this.tabThirdParty.Controls.Add(this.txtThirdPartyKeyName);
            this.tabThirdParty.Location = new System.Drawing.Point(4, 24);
            this.tabThirdParty.Name = "tabThirdParty";
            this.tabThirdParty.Size = new System.Drawing.Size(484, 275);
            this.tabThirdParty.TabIndex = 2;
            this.tabThirdParty.Text = "Third party key";
            this.tabThirdParty.UseVisualStyleBackColor = true;
            // 
            // btnImportThirdPartyKey
            // 
            this.btnImportThirdPartyKey.Location = new System.Drawing.Point(358, 69);
            this.btnImportThirdPartyKey.Name = "btnImportThirdPartyKey";
            this.btnImportThirdPartyKey.Size = new System.Drawing.Size(120, 23);
            this.btnImportThirdPartyKey.TabIndex = 65;
            this.btnImportThirdPartyKey.Text = "Import key";
            this.btnImportThirdPartyKey.UseVisualStyleBackColor = true;
            this.btnImportThirdPartyKey.Click += new System.EventHandler(this.btnImportThirdPartyKey_Click);
            // 
            // btnGenerateThirdPartyKey
            // 
            this.btnGenerateThirdPartyKey.Location = new System.Drawing.Point(358, 40);
            this.btnGenerateThirdPartyKey.Name = "btnGenerateThirdPartyKey";
            this.btnGenerateThirdPartyKey.Size = new System.Drawing.Size(120, 23);
            this.btnGenerateThirdPartyKey.TabIndex = 64;
            this.btnGenerateThirdPartyKey.Text = "Generate new key";
            this.btnGenerateThirdPartyKey.UseVisualStyleBackColor = true;
            this.btnGenerateThirdPartyKey.Click += new System.EventHandler(this.btnGenerateThirdPartyKey_Click);
            // 
            // lblThirdPartyGenerationTime
            // 
            this.lblThirdPartyGenerationTime.AutoSize = true;
            this.lblThirdPartyGenerationTime.Location = new System.Drawing.Point(5, 74);
            this.lblThirdPartyGenerationTime.Name = "lblThirdPartyGenerationTime";
            this.lblThirdPartyGenerationTime.Size = new System.Drawing.Size(72, 13);
            this.lblThirdPartyGenerationTime.TabIndex = 62;
            this.lblThirdPartyGenerationTime.Text = "Generated on";
            // 
            // txtThirdPartyGenerationTime
            // 
            this.txtThirdPartyGenerationTime.Enabled = false;
            this.txtThirdPartyGenerationTime.Location = new System.Drawing.Point(112, 71);
            this.txtThirdPartyGenerationTime.Name = "txtThirdPartyGenerationTime";
            this.txtThirdPartyGenerationTime.ReadOnly = true;
            this.txtThirdPartyGenerationTime.Size = new System.Drawing.Size(240, 20);
            this.txtThirdPartyGenerationTime.TabIndex = 61;
            // 
            // lblThirdPartyKeyName
            // 
            this.lblThirdPartyKeyName.AutoSize = true;
            this.lblThirdPartyKeyName.Location = new System.Drawing.Point(5, 45);
            this.lblThirdPartyKeyName.Name = "lblThirdPartyKeyName";
            this.lblThirdPartyKeyName.Size = new System.Drawing.Size(90, 13);
            this.lblThirdPartyKeyName.TabIndex = 63;
            this.lblThirdPartyKeyName.Text = "Current key name";
            // 
            // txtThirdPartyKeyName
            // 
            this.txtThirdPartyKeyName.Enabled = false;
            this.txtThirdPartyKeyName.Location = new System.Drawing.Point(112, 42);
            this.txtThirdPartyKeyName.Name = "txtThirdPartyKeyName";
            this.txtThirdPartyKeyName.ReadOnly = true;
            this.txtThirdPartyKeyName.Size = new System.Drawing.Size(240, 20);
            this.txtThirdPartyKeyName.TabIndex = 60;
            // 
            // frmCustomV9CommKeys
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(840, 473);
            this.Controls.Add(this.tabControlKeys);
            this.Controls.Add(this.dgvCryptoKeys);
            this.Controls.Add(this.grpKeyDetails);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Name = "frmCustomV9CommKeys";
            this.Text = "Custom crypto keys";
            this.Shown += new System.EventHandler(this.frmCustomV9CommKeys_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCryptoKeys)).EndInit();
            this.grpKeyDetails.ResumeLayout(false);
            this.grpKeyDetails.PerformLayout();
            this.tabControlKeys.ResumeLayout(false);
            this.tabV9Comm.ResumeLayout(false);
            this.tabV9Comm.PerformLayout();
            this.tabFentevo3Pro.ResumeLayout(false);
            this.tabFentevo3Pro.PerformLayout();
            this.tabThirdParty.ResumeLayout(false);
            this.tabThirdParty.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TextBox txtCurrentV9CommKey;
        private System.Windows.Forms.Label lblCurrentKeyName;
        private System.Windows.Forms.TextBox txtCurrentV9CommKeyDate;
        private System.Windows.Forms.Label lblGenerationTime;
        private System.Windows.Forms.DataGridView dgvCryptoKeys;
        private System.Windows.Forms.DataGridViewTextBoxColumn colKeyName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colKeyType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colKeyStatus;
        private System.Windows.Forms.GroupBox grpKeyDetails;
        private System.Windows.Forms.Button btnExportCryptoKey;
        private System.Windows.Forms.Button btnDeleteCryptoKey;
        private System.Windows.Forms.ComboBox cmbCryptoKeyStatus;
        private System.Windows.Forms.ComboBox cmbCryptoKeyType;
        private System.Windows.Forms.Label lblCryptoKeyStatus;
        private System.Windows.Forms.Label lblCryptoKeyType;
        private System.Windows.Forms.Button btnSaveCryptoKey;
        private System.Windows.Forms.TextBox txtCustomKeyDate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtCustomKeyName;
        private System.Windows.Forms.Label lblCustomKeyNmae;
        private System.Windows.Forms.Button btnGenerateV9CommKey;
        private System.Windows.Forms.CheckBox ckbEnableCustomV9CommKey;
        private System.Windows.Forms.Button btnImportV9CommKey;
        private System.Windows.Forms.Button btnGenerateFentevo3ProKey;
        private System.Windows.Forms.TextBox txtFentevo3ProGenerationTime;
        private System.Windows.Forms.Label lblFentevo3ProGenerationTime;
        private System.Windows.Forms.Button btnImportFentevo3ProKey;
        private System.Windows.Forms.TextBox txtFentevo3ProKeyName;
        private System.Windows.Forms.Label lblFentevo3ProKeyName;
        private System.Windows.Forms.CheckBox ckbChange3ProKeyOnCard;
        private System.Windows.Forms.Label lblFentevo3ProKeyStatus;
        private System.Windows.Forms.TextBox txtFentevo3ProKeyStatusError;
        private System.Windows.Forms.TextBox txtFentevo3ProKeyStatusCanceled;
        private System.Windows.Forms.TextBox txtFentevo3ProKeyStatusChanged;
        private System.Windows.Forms.TextBox txtFentevo3ProKeyStatusPending;
        private System.Windows.Forms.TextBox txtFentevo3ProKeyStatusUndefined;
        private System.Windows.Forms.Label lblFentevo3ProKeyStatusError;
        private System.Windows.Forms.Label lblFentevo3ProKeyStatusCanceled;
        private System.Windows.Forms.Label lblFentevo3ProKeyStatusChanged;
        private System.Windows.Forms.Label lblFentevo3ProKeyStatusPending;
        private System.Windows.Forms.Label lblFentevo3ProKeyStatusUndefined;
        private System.Windows.Forms.Button btnViewFentevo3ProKeyStatus;
        private System.Windows.Forms.TabControl tabControlKeys;
        private System.Windows.Forms.TabPage tabV9Comm;
        private System.Windows.Forms.TabPage tabFentevo3Pro;
        private System.Windows.Forms.TabPage tabThirdParty;
        private System.Windows.Forms.Button btnImportThirdPartyKey;
        private System.Windows.Forms.Button btnGenerateThirdPartyKey;
        private System.Windows.Forms.Label lblThirdPartyGenerationTime;
        private System.Windows.Forms.TextBox txtThirdPartyGenerationTime;
        private System.Windows.Forms.Label lblThirdPartyKeyName;
        private System.Windows.Forms.TextBox txtThirdPartyKeyName;
    }
}
