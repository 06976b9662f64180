namespace Fentevo.Import
{
    partial class fFentevoImport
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fFentevoImport));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gbxImportData = new System.Windows.Forms.Panel();
            this.listViewCsvData = new System.Windows.Forms.ListView();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.button_importXML = new System.Windows.Forms.Button();
            this.chbClearTables = new System.Windows.Forms.CheckBox();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.panelCSVSetting = new System.Windows.Forms.Panel();
            this.ddIdentifier = new System.Windows.Forms.ComboBox();
            this.cbUpdateFieldsById = new System.Windows.Forms.CheckBox();
            this.chbIgnoreFirstRow = new System.Windows.Forms.CheckBox();
            this.ddlSeparator = new System.Windows.Forms.ComboBox();
            this.lblNamesStyle = new System.Windows.Forms.Label();
            this.ddlNamesStyle = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.buttonChange = new System.Windows.Forms.Button();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.panelXMLSettings = new System.Windows.Forms.FlowLayoutPanel();
            this.checkBoxMacros = new System.Windows.Forms.CheckBox();
            this.checkBoxUsers = new System.Windows.Forms.CheckBox();
            this.checkBoxAllAccess = new System.Windows.Forms.CheckBox();
            this.checkBoxTimetable = new System.Windows.Forms.CheckBox();
            this.chbPlaces = new System.Windows.Forms.CheckBox();
            this.chbHardware = new System.Windows.Forms.CheckBox();
            this.checkBoxStatistics = new System.Windows.Forms.CheckBox();
            this.checkBoxHolidays = new System.Windows.Forms.CheckBox();
            this.checkBoxCodeToExternalId = new System.Windows.Forms.CheckBox();
            this.chbImportSubunitToCustom = new System.Windows.Forms.CheckBox();
            this.panelTAStartDate = new System.Windows.Forms.Panel();
            this.chbLeaveInMinutes = new System.Windows.Forms.CheckBox();
            this.chbCreateGroup = new System.Windows.Forms.CheckBox();
            this.txtTAUsersGroupName = new System.Windows.Forms.TextBox();
            this.chbCreateTAGroup = new System.Windows.Forms.CheckBox();
            this.tbxSetMaxTransfer = new System.Windows.Forms.TextBox();
            this.chbSetMaxTransfer = new System.Windows.Forms.CheckBox();
            this.chbAllowNegativeTransfer = new System.Windows.Forms.CheckBox();
            this.cbUpdateTaStartDate = new System.Windows.Forms.CheckBox();
            this.checkBoxUseTAStartDate = new System.Windows.Forms.CheckBox();
            this.dtpTAStartDate = new System.Windows.Forms.DateTimePicker();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbxImportData.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panelSettings.SuspendLayout();
            this.panelCSVSetting.SuspendLayout();
            this.panelXMLSettings.SuspendLayout();
            this.panelTAStartDate.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 639);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1385, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gbxImportData);
            this.splitContainer1.Panel1.Controls.Add(this.menuStrip1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.flowLayoutPanel1);
            this.splitContainer1.Size = new System.Drawing.Size(1385, 639);
            this.splitContainer1.SplitterDistance = 483;
            this.splitContainer1.TabIndex = 2;
            // 
            // gbxImportData
            // 
            this.gbxImportData.Controls.Add(this.listViewCsvData);
            this.gbxImportData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxImportData.Location = new System.Drawing.Point(0, 24);
            this.gbxImportData.Margin = new System.Windows.Forms.Padding(5);
            this.gbxImportData.Name = "gbxImportData";
            this.gbxImportData.Size = new System.Drawing.Size(1385, 459);
            this.gbxImportData.TabIndex = 3;
            this.gbxImportData.Resize += new System.EventHandler(this.comboBoxSeparator_SelectedIndexChanged);
            // 
            // listViewCsvData
            // 
            this.listViewCsvData.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listViewCsvData.FullRowSelect = true;
            this.listViewCsvData.GridLines = true;
            this.listViewCsvData.Location = new System.Drawing.Point(0, 25);
            this.listViewCsvData.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.listViewCsvData.Name = "listViewCsvData";
            this.listViewCsvData.Size = new System.Drawing.Size(1385, 434);
            this.listViewCsvData.TabIndex = 2;
            this.listViewCsvData.UseCompatibleStateImageBehavior = false;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1385, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // openFileToolStripMenuItem
            // 
            this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            this.openFileToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
            this.openFileToolStripMenuItem.Text = "Open file";
            this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openFileToolStripMenuItem_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.flowLayoutPanel1.Controls.Add(this.button_importXML);
            this.flowLayoutPanel1.Controls.Add(this.chbClearTables);
            this.flowLayoutPanel1.Controls.Add(this.panelSettings);
            this.flowLayoutPanel1.Controls.Add(this.panelTAStartDate);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1385, 152);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // button_importXML
            // 
            this.button_importXML.BackColor = System.Drawing.SystemColors.Control;
            this.button_importXML.Location = new System.Drawing.Point(3, 3);
            this.button_importXML.Name = "button_importXML";
            this.button_importXML.Size = new System.Drawing.Size(140, 21);
            this.button_importXML.TabIndex = 2;
            this.button_importXML.Text = "Uvozi iz XML";
            this.button_importXML.UseVisualStyleBackColor = false;
            this.button_importXML.Click += new System.EventHandler(this.button_importXML_Click);
            // 
            // chbClearTables
            // 
            this.chbClearTables.AutoSize = true;
            this.chbClearTables.Location = new System.Drawing.Point(3, 30);
            this.chbClearTables.Name = "chbClearTables";
            this.chbClearTables.Size = new System.Drawing.Size(140, 17);
            this.chbClearTables.TabIndex = 6;
            this.chbClearTables.Text = "Clear table before import";
            this.chbClearTables.UseVisualStyleBackColor = true;
            // 
            // panelSettings
            // 
            this.panelSettings.Controls.Add(this.panelCSVSetting);
            this.panelSettings.Controls.Add(this.panelXMLSettings);
            this.panelSettings.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelSettings.Location = new System.Drawing.Point(149, 3);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new System.Drawing.Size(917, 100);
            this.panelSettings.TabIndex = 3;
            // 
            // panelCSVSetting
            // 
            this.panelCSVSetting.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelCSVSetting.Controls.Add(this.ddIdentifier);
            this.panelCSVSetting.Controls.Add(this.cbUpdateFieldsById);
            this.panelCSVSetting.Controls.Add(this.chbIgnoreFirstRow);
            this.panelCSVSetting.Controls.Add(this.ddlSeparator);
            this.panelCSVSetting.Controls.Add(this.lblNamesStyle);
            this.panelCSVSetting.Controls.Add(this.ddlNamesStyle);
            this.panelCSVSetting.Controls.Add(this.comboBox2);
            this.panelCSVSetting.Controls.Add(this.buttonChange);
            this.panelCSVSetting.Controls.Add(this.labelSeparator);
            this.panelCSVSetting.Controls.Add(this.comboBox1);
            this.panelCSVSetting.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCSVSetting.Location = new System.Drawing.Point(0, 0);
            this.panelCSVSetting.Name = "panelCSVSetting";
            this.panelCSVSetting.Size = new System.Drawing.Size(917, 56);
            this.panelCSVSetting.TabIndex = 4;
            // 
            // ddIdentifier
            // 
            this.ddIdentifier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddIdentifier.Enabled = false;
            this.ddIdentifier.FormattingEnabled = true;
            this.ddIdentifier.Items.AddRange(new object[] {
            "PersonalId",
            "Card",
            "ExternalId"});
            this.ddIdentifier.Location = new System.Drawing.Point(162, 27);
            this.ddIdentifier.Name = "ddIdentifier";
            this.ddIdentifier.Size = new System.Drawing.Size(93, 21);
            this.ddIdentifier.TabIndex = 16;
            this.ddIdentifier.Visible = false;
            // 
            // cbUpdateFieldsById
            // 
            this.cbUpdateFieldsById.AutoSize = true;
            this.cbUpdateFieldsById.Location = new System.Drawing.Point(11, 29);
            this.cbUpdateFieldsById.Name = "cbUpdateFieldsById";
            this.cbUpdateFieldsById.Size = new System.Drawing.Size(145, 17);
            this.cbUpdateFieldsById.TabIndex = 15;
            this.cbUpdateFieldsById.Text = "Update fields by Identifier";
            this.cbUpdateFieldsById.UseVisualStyleBackColor = true;
            this.cbUpdateFieldsById.CheckedChanged += new System.EventHandler(this.cbUpdateFieldsById_CheckedChanged);
            // 
            // chbIgnoreFirstRow
            // 
            this.chbIgnoreFirstRow.Checked = true;
            this.chbIgnoreFirstRow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbIgnoreFirstRow.Location = new System.Drawing.Point(316, -1);
            this.chbIgnoreFirstRow.Name = "chbIgnoreFirstRow";
            this.chbIgnoreFirstRow.Size = new System.Drawing.Size(134, 23);
            this.chbIgnoreFirstRow.TabIndex = 14;
            this.chbIgnoreFirstRow.Text = "upoštevaj 1. vrstico";
            this.chbIgnoreFirstRow.UseVisualStyleBackColor = true;
            this.chbIgnoreFirstRow.CheckedChanged += new System.EventHandler(this.chbIgnoreFirstRow_CheckedChanged);
            // 
            // ddlSeparator
            // 
            this.ddlSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlSeparator.FormattingEnabled = true;
            this.ddlSeparator.Location = new System.Drawing.Point(512, 0);
            this.ddlSeparator.Name = "ddlSeparator";
            this.ddlSeparator.Size = new System.Drawing.Size(85, 21);
            this.ddlSeparator.TabIndex = 10;
            this.ddlSeparator.SelectedIndexChanged += new System.EventHandler(this.comboBoxSeparator_SelectedIndexChanged);
            // 
            // lblNamesStyle
            // 
            this.lblNamesStyle.Location = new System.Drawing.Point(578, 4);
            this.lblNamesStyle.Name = "lblNamesStyle";
            this.lblNamesStyle.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblNamesStyle.Size = new System.Drawing.Size(90, 15);
            this.lblNamesStyle.TabIndex = 9;
            this.lblNamesStyle.Text = "Oblika imena";
            // 
            // ddlNamesStyle
            // 
            this.ddlNamesStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlNamesStyle.FormattingEnabled = true;
            this.ddlNamesStyle.Location = new System.Drawing.Point(674, 0);
            this.ddlNamesStyle.Name = "ddlNamesStyle";
            this.ddlNamesStyle.Size = new System.Drawing.Size(131, 21);
            this.ddlNamesStyle.TabIndex = 8;
            this.ddlNamesStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxNames_SelectedIndexChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(195, 0);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(115, 21);
            this.comboBox2.TabIndex = 5;
            // 
            // buttonChange
            // 
            this.buttonChange.BackColor = System.Drawing.SystemColors.Control;
            this.buttonChange.Location = new System.Drawing.Point(135, 0);
            this.buttonChange.Name = "buttonChange";
            this.buttonChange.Size = new System.Drawing.Size(50, 21);
            this.buttonChange.TabIndex = 4;
            this.buttonChange.Text = "<----->";
            this.buttonChange.UseVisualStyleBackColor = false;
            this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
            // 
            // labelSeparator
            // 
            this.labelSeparator.Location = new System.Drawing.Point(445, 3);
            this.labelSeparator.Name = "labelSeparator";
            this.labelSeparator.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.labelSeparator.Size = new System.Drawing.Size(61, 15);
            this.labelSeparator.TabIndex = 7;
            this.labelSeparator.Text = "Separator";
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(10, 0);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(115, 21);
            this.comboBox1.TabIndex = 1;
            // 
            // panelXMLSettings
            // 
            this.panelXMLSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelXMLSettings.Controls.Add(this.checkBoxMacros);
            this.panelXMLSettings.Controls.Add(this.checkBoxUsers);
            this.panelXMLSettings.Controls.Add(this.checkBoxAllAccess);
            this.panelXMLSettings.Controls.Add(this.checkBoxTimetable);
            this.panelXMLSettings.Controls.Add(this.chbPlaces);
            this.panelXMLSettings.Controls.Add(this.chbHardware);
            this.panelXMLSettings.Controls.Add(this.checkBoxStatistics);
            this.panelXMLSettings.Controls.Add(this.checkBoxHolidays);
            this.panelXMLSettings.Controls.Add(this.checkBoxCodeToExternalId);
            this.panelXMLSettings.Controls.Add(this.chbImportSubunitToCustom);
            this.panelXMLSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelXMLSettings.Location = new System.Drawing.Point(0, 54);
            this.panelXMLSettings.Name = "panelXMLSettings";
            this.panelXMLSettings.Size = new System.Drawing.Size(917, 46);
            this.panelXMLSettings.TabIndex = 0;
            // 
            // checkBoxMacros
            // 
            this.checkBoxMacros.AutoSize = true;
            this.checkBoxMacros.Location = new System.Drawing.Point(3, 3);
            this.checkBoxMacros.Name = "checkBoxMacros";
            this.checkBoxMacros.Size = new System.Drawing.Size(79, 17);
            this.checkBoxMacros.TabIndex = 9;
            this.checkBoxMacros.Text = "chbMacros";
            this.checkBoxMacros.UseVisualStyleBackColor = true;
            // 
            // checkBoxUsers
            // 
            this.checkBoxUsers.AutoSize = true;
            this.checkBoxUsers.Location = new System.Drawing.Point(88, 3);
            this.checkBoxUsers.Name = "checkBoxUsers";
            this.checkBoxUsers.Size = new System.Drawing.Size(71, 17);
            this.checkBoxUsers.TabIndex = 2;
            this.checkBoxUsers.Text = "chbUsers";
            this.checkBoxUsers.UseVisualStyleBackColor = true;
            this.checkBoxUsers.CheckedChanged += new System.EventHandler(this.checkBoxUsersCheckedChanged);
            // 
            // checkBoxAllAccess
            // 
            this.checkBoxAllAccess.AutoSize = true;
            this.checkBoxAllAccess.Location = new System.Drawing.Point(165, 3);
            this.checkBoxAllAccess.Name = "checkBoxAllAccess";
            this.checkBoxAllAccess.Size = new System.Drawing.Size(90, 17);
            this.checkBoxAllAccess.TabIndex = 6;
            this.checkBoxAllAccess.Text = "chbAllAccess";
            this.checkBoxAllAccess.UseVisualStyleBackColor = true;
            this.checkBoxAllAccess.CheckedChanged += new System.EventHandler(this.checkBoxAllAccessesCheckedChanged);
            // 
            // checkBoxTimetable
            // 
            this.checkBoxTimetable.AutoSize = true;
            this.checkBoxTimetable.Location = new System.Drawing.Point(261, 3);
            this.checkBoxTimetable.Name = "checkBoxTimetable";
            this.checkBoxTimetable.Size = new System.Drawing.Size(90, 17);
            this.checkBoxTimetable.TabIndex = 5;
            this.checkBoxTimetable.Text = "chbTimetable";
            this.checkBoxTimetable.UseVisualStyleBackColor = true;
            // 
            // chbPlaces
            // 
            this.chbPlaces.AutoSize = true;
            this.chbPlaces.Location = new System.Drawing.Point(357, 3);
            this.chbPlaces.Name = "chbPlaces";
            this.chbPlaces.Size = new System.Drawing.Size(76, 17);
            this.chbPlaces.TabIndex = 3;
            this.chbPlaces.Text = "chbPlaces";
            this.chbPlaces.UseVisualStyleBackColor = true;
            // 
            // chbHardware
            // 
            this.chbHardware.AutoSize = true;
            this.chbHardware.Location = new System.Drawing.Point(439, 3);
            this.chbHardware.Name = "chbHardware";
            this.chbHardware.Size = new System.Drawing.Size(72, 17);
            this.chbHardware.TabIndex = 13;
            this.chbHardware.Text = "Hardware";
            this.chbHardware.UseVisualStyleBackColor = true;
            // 
            // checkBoxStatistics
            // 
            this.checkBoxStatistics.AutoSize = true;
            this.checkBoxStatistics.Location = new System.Drawing.Point(517, 3);
            this.checkBoxStatistics.Name = "checkBoxStatistics";
            this.checkBoxStatistics.Size = new System.Drawing.Size(86, 17);
            this.checkBoxStatistics.TabIndex = 1;
            this.checkBoxStatistics.Text = "chbStatistics";
            this.checkBoxStatistics.UseVisualStyleBackColor = true;
            // 
            // checkBoxHolidays
            // 
            this.checkBoxHolidays.AutoSize = true;
            this.checkBoxHolidays.Location = new System.Drawing.Point(609, 3);
            this.checkBoxHolidays.Name = "checkBoxHolidays";
            this.checkBoxHolidays.Size = new System.Drawing.Size(84, 17);
            this.checkBoxHolidays.TabIndex = 0;
            this.checkBoxHolidays.Text = "chbHolidays";
            this.checkBoxHolidays.UseVisualStyleBackColor = true;
            // 
            // checkBoxCodeToExternalId
            // 
            this.checkBoxCodeToExternalId.AutoSize = true;
            this.checkBoxCodeToExternalId.Location = new System.Drawing.Point(699, 3);
            this.checkBoxCodeToExternalId.Name = "checkBoxCodeToExternalId";
            this.checkBoxCodeToExternalId.Size = new System.Drawing.Size(106, 17);
            this.checkBoxCodeToExternalId.TabIndex = 10;
            this.checkBoxCodeToExternalId.Text = "chbCodeToExtId";
            this.checkBoxCodeToExternalId.UseVisualStyleBackColor = true;
            // 
            // chbImportSubunitToCustom
            // 
            this.chbImportSubunitToCustom.AutoSize = true;
            this.chbImportSubunitToCustom.Location = new System.Drawing.Point(3, 26);
            this.chbImportSubunitToCustom.Name = "chbImportSubunitToCustom";
            this.chbImportSubunitToCustom.Size = new System.Drawing.Size(157, 17);
            this.chbImportSubunitToCustom.TabIndex = 12;
            this.chbImportSubunitToCustom.Text = "chbImportSubunitToCustom";
            this.chbImportSubunitToCustom.UseVisualStyleBackColor = true;
            // 
            // panelTAStartDate
            // 
            this.panelTAStartDate.Controls.Add(this.chbLeaveInMinutes);
            this.panelTAStartDate.Controls.Add(this.chbCreateGroup);
            this.panelTAStartDate.Controls.Add(this.txtTAUsersGroupName);
            this.panelTAStartDate.Controls.Add(this.chbCreateTAGroup);
            this.panelTAStartDate.Controls.Add(this.tbxSetMaxTransfer);
            this.panelTAStartDate.Controls.Add(this.chbSetMaxTransfer);
            this.panelTAStartDate.Controls.Add(this.chbAllowNegativeTransfer);
            this.panelTAStartDate.Controls.Add(this.cbUpdateTaStartDate);
            this.panelTAStartDate.Controls.Add(this.checkBoxUseTAStartDate);
            this.panelTAStartDate.Controls.Add(this.dtpTAStartDate);
            this.panelTAStartDate.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelTAStartDate.Location = new System.Drawing.Point(1072, 3);
            this.panelTAStartDate.Name = "panelTAStartDate";
            this.panelTAStartDate.Size = new System.Drawing.Size(305, 145);
            this.panelTAStartDate.TabIndex = 5;
            // 
            // chbLeaveInMinutes
            // 
            this.chbLeaveInMinutes.AutoSize = true;
            this.chbLeaveInMinutes.Enabled = false;
            this.chbLeaveInMinutes.Location = new System.Drawing.Point(4, 128);
            this.chbLeaveInMinutes.Name = "chbLeaveInMinutes";
            this.chbLeaveInMinutes.Size = new System.Drawing.Size(106, 17);
            this.chbLeaveInMinutes.TabIndex = 18;
            this.chbLeaveInMinutes.Text = "Leave in minutes";
            this.chbLeaveInMinutes.UseVisualStyleBackColor = true;
            this.chbLeaveInMinutes.Visible = false;
            // 
            // chbCreateGroup
            // 
            this.chbCreateGroup.AutoSize = true;
            this.chbCreateGroup.Checked = true;
            this.chbCreateGroup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbCreateGroup.Location = new System.Drawing.Point(4, 88);
            this.chbCreateGroup.Name = "chbCreateGroup";
            this.chbCreateGroup.Size = new System.Drawing.Size(92, 17);
            this.chbCreateGroup.TabIndex = 17;
            this.chbCreateGroup.Text = "Create groups";
            this.chbCreateGroup.UseVisualStyleBackColor = true;
            // 
            // txtTAUsersGroupName
            // 
            this.txtTAUsersGroupName.Location = new System.Drawing.Point(175, 106);
            this.txtTAUsersGroupName.Name = "txtTAUsersGroupName";
            this.txtTAUsersGroupName.Size = new System.Drawing.Size(126, 20);
            this.txtTAUsersGroupName.TabIndex = 7;
            // 
            // chbCreateTAGroup
            // 
            this.chbCreateTAGroup.AutoSize = true;
            this.chbCreateTAGroup.Location = new System.Drawing.Point(4, 108);
            this.chbCreateTAGroup.Name = "chbCreateTAGroup";
            this.chbCreateTAGroup.Size = new System.Drawing.Size(147, 17);
            this.chbCreateTAGroup.TabIndex = 6;
            this.chbCreateTAGroup.Text = "Create group for TA users";
            this.chbCreateTAGroup.UseVisualStyleBackColor = true;
            this.chbCreateTAGroup.CheckedChanged += new System.EventHandler(this.chbCreateTAGroup_CheckedChanged);
            // 
            // tbxSetMaxTransfer
            // 
            this.tbxSetMaxTransfer.Location = new System.Drawing.Point(247, 64);
            this.tbxSetMaxTransfer.Name = "tbxSetMaxTransfer";
            this.tbxSetMaxTransfer.Size = new System.Drawing.Size(54, 20);
            this.tbxSetMaxTransfer.TabIndex = 5;
            this.tbxSetMaxTransfer.Text = "0";
            // 
            // chbSetMaxTransfer
            // 
            this.chbSetMaxTransfer.AutoSize = true;
            this.chbSetMaxTransfer.Location = new System.Drawing.Point(4, 67);
            this.chbSetMaxTransfer.Name = "chbSetMaxTransfer";
            this.chbSetMaxTransfer.Size = new System.Drawing.Size(119, 17);
            this.chbSetMaxTransfer.TabIndex = 4;
            this.chbSetMaxTransfer.Text = "chbSetMaxTransfer";
            this.chbSetMaxTransfer.UseVisualStyleBackColor = true;
            // 
            // chbAllowNegativeTransfer
            // 
            this.chbAllowNegativeTransfer.AutoSize = true;
            this.chbAllowNegativeTransfer.Checked = true;
            this.chbAllowNegativeTransfer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbAllowNegativeTransfer.Location = new System.Drawing.Point(4, 46);
            this.chbAllowNegativeTransfer.Name = "chbAllowNegativeTransfer";
            this.chbAllowNegativeTransfer.Size = new System.Drawing.Size(151, 17);
            this.chbAllowNegativeTransfer.TabIndex = 3;
            this.chbAllowNegativeTransfer.Text = "chbAllowNegativeTransfer";
            this.chbAllowNegativeTransfer.UseVisualStyleBackColor = true;
            // 
            // cbUpdateTaStartDate
            // 
            this.cbUpdateTaStartDate.AutoSize = true;
            this.cbUpdateTaStartDate.Enabled = false;
            this.cbUpdateTaStartDate.Location = new System.Drawing.Point(4, 23);
            this.cbUpdateTaStartDate.Name = "cbUpdateTaStartDate";
            this.cbUpdateTaStartDate.Size = new System.Drawing.Size(122, 17);
            this.cbUpdateTaStartDate.TabIndex = 2;
            this.cbUpdateTaStartDate.Text = "Update TaStartDate";
            this.cbUpdateTaStartDate.UseVisualStyleBackColor = true;
            this.cbUpdateTaStartDate.Visible = false;
            // 
            // checkBoxUseTAStartDate
            // 
            this.checkBoxUseTAStartDate.AutoSize = true;
            this.checkBoxUseTAStartDate.Checked = true;
            this.checkBoxUseTAStartDate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUseTAStartDate.Location = new System.Drawing.Point(4, 3);
            this.checkBoxUseTAStartDate.Name = "checkBoxUseTAStartDate";
            this.checkBoxUseTAStartDate.Size = new System.Drawing.Size(116, 17);
            this.checkBoxUseTAStartDate.TabIndex = 1;
            this.checkBoxUseTAStartDate.Text = "Import TaStartDate";
            this.checkBoxUseTAStartDate.UseVisualStyleBackColor = true;
            this.checkBoxUseTAStartDate.CheckedChanged += new System.EventHandler(this.checkBoxUseTAStartDate_CheckedChanged);
            // 
            // dtpTAStartDate
            // 
            this.dtpTAStartDate.Location = new System.Drawing.Point(186, 3);
            this.dtpTAStartDate.Name = "dtpTAStartDate";
            this.dtpTAStartDate.Size = new System.Drawing.Size(115, 20);
            this.dtpTAStartDate.TabIndex = 0;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "CSV files (*.csv)|*.csv|XML files (*.xml)|*.xml";
            this.openFileDialog1.RestoreDirectory = true;
            this.openFileDialog1.Title = "Odpri xml Datoteko";
            // 
            // fFentevoImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1385, 661);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "fFentevoImport";
            this.Text = "Import utility";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fFentevoImportFormClosing);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.gbxImportData.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panelSettings.ResumeLayout(false);
            this.panelCSVSetting.ResumeLayout(false);
            this.panelCSVSetting.PerformLayout();
            this.panelXMLSettings.ResumeLayout(false);
            this.panelXMLSettings.PerformLayout();
            this.panelTAStartDate.ResumeLayout(false);
            this.panelTAStartDate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button button_importXML;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ListView listViewCsvData;
        private System.Windows.Forms.Panel panelCSVSetting;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.Button buttonChange;
        private System.Windows.Forms.Label labelSeparator;
        private System.Windows.Forms.ComboBox ddlNamesStyle;
        private System.Windows.Forms.Panel panelSettings;
        private System.Windows.Forms.FlowLayoutPanel panelXMLSettings;
        private System.Windows.Forms.CheckBox checkBoxMacros;
        private System.Windows.Forms.CheckBox checkBoxAllAccess;
        private System.Windows.Forms.CheckBox checkBoxTimetable;
        private System.Windows.Forms.CheckBox chbPlaces;
        private System.Windows.Forms.CheckBox checkBoxUsers;
        private System.Windows.Forms.CheckBox checkBoxStatistics;
        private System.Windows.Forms.CheckBox checkBoxHolidays;
        private System.Windows.Forms.Label lblNamesStyle;
        private System.Windows.Forms.ComboBox ddlSeparator;
        private System.Windows.Forms.ToolStripMenuItem openFileToolStripMenuItem;
        private System.Windows.Forms.Panel gbxImportData;
        private System.Windows.Forms.Panel panelTAStartDate;
        private System.Windows.Forms.DateTimePicker dtpTAStartDate;
        private System.Windows.Forms.CheckBox checkBoxUseTAStartDate;
        private System.Windows.Forms.CheckBox chbClearTables;
        private System.Windows.Forms.CheckBox chbIgnoreFirstRow;
        private System.Windows.Forms.CheckBox cbUpdateFieldsById;
        private System.Windows.Forms.ComboBox ddIdentifier;
        private System.Windows.Forms.CheckBox cbUpdateTaStartDate;
        private System.Windows.Forms.CheckBox checkBoxCodeToExternalId;
        private System.Windows.Forms.TextBox tbxSetMaxTransfer;
        private System.Windows.Forms.CheckBox chbSetMaxTransfer;
        private System.Windows.Forms.CheckBox chbAllowNegativeTransfer;
        private System.Windows.Forms.CheckBox chbImportSubunitToCustom;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.TextBox txtTAUsersGroupName;
        private System.Windows.Forms.CheckBox chbCreateTAGroup;
        private System.Windows.Forms.CheckBox chbCreateGroup;
        private System.Windows.Forms.CheckBox chbLeaveInMinutes;
        private System.Windows.Forms.CheckBox chbHardware;
    }
}
