namespace DrameLio {
    using System;
    using System.Windows.Forms;
    
    
    public partial class Blocker : System.Windows.Forms.Form {
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Hardware list");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Blocker));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            Fentevo.CustomComponents.CheckBoxProperties checkBoxProperties1 = new Fentevo.CustomComponents.CheckBoxProperties();
            this.tabContainer = new System.Windows.Forms.TabControl();
            this.tabHardware = new System.Windows.Forms.TabPage();
            this.pnlHardwareContainer = new System.Windows.Forms.Panel();
            this.pnlHwButtonsRight = new System.Windows.Forms.Panel();
            this.btnFindControlelrs = new System.Windows.Forms.Button();
            this.btnAddReader = new System.Windows.Forms.Button();
            this.btnRemoveReader = new System.Windows.Forms.Button();
            this.btnAddController = new System.Windows.Forms.Button();
            this.btnRemoveController = new System.Windows.Forms.Button();
            this.btnHwSave = new System.Windows.Forms.Button();
            this.btnHwCancel = new System.Windows.Forms.Button();
            this.pnlHwCommData = new System.Windows.Forms.Panel();
            this.pnlCommUSBParams = new System.Windows.Forms.Panel();
            this.ddlUSBId = new System.Windows.Forms.ComboBox();
            this.lblUSBId = new System.Windows.Forms.Label();
            this.btnFindCommunication = new System.Windows.Forms.Button();
            this.pnlCommNetParams = new System.Windows.Forms.Panel();
            this.nudTCPPort = new System.Windows.Forms.NumericUpDown();
            this.lblTCPPort = new System.Windows.Forms.Label();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.pnlCommSerialParams = new System.Windows.Forms.Panel();
            this.ddlSerialPort = new System.Windows.Forms.ComboBox();
            this.lblSerialPort = new System.Windows.Forms.Label();
            this.pnlCommTypeSelect = new System.Windows.Forms.Panel();
            this.ddlCommProtocol = new System.Windows.Forms.ComboBox();
            this.lblCommProtocol = new System.Windows.Forms.Label();
            this.groupBoxCommunicationType = new System.Windows.Forms.GroupBox();
            this.rdoUSB = new System.Windows.Forms.RadioButton();
            this.rdoSerial = new System.Windows.Forms.RadioButton();
            this.rdoTcpIP = new System.Windows.Forms.RadioButton();
            this.lblCommParams = new System.Windows.Forms.Label();
            this.grbReaderData = new System.Windows.Forms.GroupBox();
            this.txtReaderPlace = new System.Windows.Forms.TextBox();
            this.lblReaderPlace = new System.Windows.Forms.Label();
            this.chkNCNegSensor = new System.Windows.Forms.CheckBox();
            this.chkNCDoorSwitch = new System.Windows.Forms.CheckBox();
            this.chkNegateOutput = new System.Windows.Forms.CheckBox();
            this.grbDirection = new System.Windows.Forms.GroupBox();
            this.radDirectionExit = new System.Windows.Forms.RadioButton();
            this.radDirectionEntry = new System.Windows.Forms.RadioButton();
            this.radDirectionPass = new System.Windows.Forms.RadioButton();
            this.nudDoorNumber = new System.Windows.Forms.NumericUpDown();
            this.lblDoorNo = new System.Windows.Forms.Label();
            this.nudReaderNumber = new System.Windows.Forms.NumericUpDown();
            this.lblReaderNo = new System.Windows.Forms.Label();
            this.lblRdrType = new System.Windows.Forms.Label();
            this.ddlReaderType = new System.Windows.Forms.ComboBox();
            this.grbControllerData = new System.Windows.Forms.GroupBox();
            this.btnNet = new System.Windows.Forms.Button();
            this.btnChangeControllerAddress = new System.Windows.Forms.Button();
            this.lblSeconds3 = new System.Windows.Forms.Label();
            this.lblSeconds2 = new System.Windows.Forms.Label();
            this.lblSeconds1 = new System.Windows.Forms.Label();
            this.txtControllerName = new System.Windows.Forms.TextBox();
            this.lblControllerName = new System.Windows.Forms.Label();
            this.nudAlarmIn = new System.Windows.Forms.NumericUpDown();
            this.lblAlarmIn = new System.Windows.Forms.Label();
            this.nudOpenFor = new System.Windows.Forms.NumericUpDown();
            this.lblOpenFor = new System.Windows.Forms.Label();
            this.nudOpenIn = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.lblCtrlType = new System.Windows.Forms.Label();
            this.ddlCtrlType = new System.Windows.Forms.ComboBox();
            this.nudControlerAddress = new System.Windows.Forms.NumericUpDown();
            this.lblControllerAddress = new System.Windows.Forms.Label();
            this.pnlHwControllerTree = new System.Windows.Forms.Panel();
            this.treeHardware = new System.Windows.Forms.TreeView();
            this.pnlHardwarelButtons = new System.Windows.Forms.Panel();
            this.tabUsers = new System.Windows.Forms.TabPage();
            this.pnlUsersButtonsRight = new System.Windows.Forms.Panel();
            this.btnReadCards = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnUsrRemove = new System.Windows.Forms.Button();
            this.imagesButtons = new System.Windows.Forms.ImageList(this.components);
            this.btnGroupRemove = new System.Windows.Forms.Button();
            this.btnUsrSave = new System.Windows.Forms.Button();
            this.btnGroupAdd = new System.Windows.Forms.Button();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.btnUsrCancel = new System.Windows.Forms.Button();
            this.grbUserData = new System.Windows.Forms.GroupBox();
            this.ckbKeypadCode = new System.Windows.Forms.CheckBox();
            this.ddlInGroup = new System.Windows.Forms.ComboBox();
            this.lblInGroup = new System.Windows.Forms.Label();
            this.mtxtUserCard = new System.Windows.Forms.MaskedTextBox();
            this.txtUserLastName = new System.Windows.Forms.TextBox();
            this.txtUserFirstName = new System.Windows.Forms.TextBox();
            this.lblUserCard = new System.Windows.Forms.Label();
            this.lblUserLastName = new System.Windows.Forms.Label();
            this.lblUserFirstName = new System.Windows.Forms.Label();
            this.grbUsers = new System.Windows.Forms.GroupBox();
            this.lstUsers = new System.Windows.Forms.ListBox();
            this.grbGroups = new System.Windows.Forms.GroupBox();
            this.txtGroupName = new System.Windows.Forms.TextBox();
            this.lstGroups = new Fentevo.CustomComponents.ListViewEx();
            this.contextMenuGroups = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.grbPlaces = new System.Windows.Forms.GroupBox();
            this.lstPlaces = new System.Windows.Forms.ListBox();
            this.pnlUsersButtons = new System.Windows.Forms.Panel();
            this.btnSendTables = new System.Windows.Forms.Button();
            this.tabMonitor = new System.Windows.Forms.TabPage();
            this.dataGridHardwareEvents = new System.Windows.Forms.DataGridView();
            this.dgvColumnTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvColumnUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvColumnCard = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvColumnPlace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvColumnEventName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnPrintReport = new System.Windows.Forms.Button();
            this.pnlFilters = new System.Windows.Forms.Panel();
            this.chkLiveEvents = new System.Windows.Forms.CheckBox();
            this.lblUsersFilter = new System.Windows.Forms.Label();
            this.cmbSelectedUsers = new Fentevo.CustomComponents.CheckBoxComboBox();
            this.btnNextEventsPeriod = new System.Windows.Forms.Button();
            this.btnPreviousEventsPeriod = new System.Windows.Forms.Button();
            this.ddlEventsPeriod = new System.Windows.Forms.ComboBox();
            this.lblFilterData = new System.Windows.Forms.Label();
            this.datePickerTo = new System.Windows.Forms.DateTimePicker();
            this.datePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.imagesTabMenu = new System.Windows.Forms.ImageList(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tssStatusLine = new System.Windows.Forms.ToolStripStatusLabel();
            this.timerShowLiveEvents = new System.Windows.Forms.Timer(this.components);
            this.timerHardwareStatus = new System.Windows.Forms.Timer(this.components);
            this.toolTipHardware = new System.Windows.Forms.ToolTip(this.components);
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabContainer.SuspendLayout();
            this.tabHardware.SuspendLayout();
            this.pnlHardwareContainer.SuspendLayout();
            this.pnlHwButtonsRight.SuspendLayout();
            this.pnlHwCommData.SuspendLayout();
            this.pnlCommUSBParams.SuspendLayout();
            this.pnlCommNetParams.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTCPPort)).BeginInit();
            this.pnlCommSerialParams.SuspendLayout();
            this.pnlCommTypeSelect.SuspendLayout();
            this.groupBoxCommunicationType.SuspendLayout();
            this.grbReaderData.SuspendLayout();
            this.grbDirection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDoorNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudReaderNumber)).BeginInit();
            this.grbControllerData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAlarmIn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOpenFor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOpenIn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudControlerAddress)).BeginInit();
            this.pnlHwControllerTree.SuspendLayout();
            this.tabUsers.SuspendLayout();
            this.pnlUsersButtonsRight.SuspendLayout();
            this.grbUserData.SuspendLayout();
            this.grbUsers.SuspendLayout();
            this.grbGroups.SuspendLayout();
            this.grbPlaces.SuspendLayout();
            this.pnlUsersButtons.SuspendLayout();
            this.tabMonitor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridHardwareEvents)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.pnlFilters.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabContainer
            // 
            this.tabContainer.Controls.Add(this.tabHardware);
            this.tabContainer.Controls.Add(this.tabUsers);
            this.tabContainer.Controls.Add(this.tabMonitor);
            this.tabContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabContainer.ImageList = this.imagesTabMenu;
            this.tabContainer.ItemSize = new System.Drawing.Size(109, 45);
            this.tabContainer.Location = new System.Drawing.Point(0, 24);
            this.tabContainer.Name = "tabContainer";
            this.tabContainer.SelectedIndex = 0;
            this.tabContainer.Size = new System.Drawing.Size(895, 526);
            this.tabContainer.TabIndex = 0;
            this.tabContainer.SelectedIndexChanged += new System.EventHandler(this.tabContainer_SelectedIndexChanged);
            // 
            // tabHardware
            // 
            this.tabHardware.Controls.Add(this.pnlHardwareContainer);
            this.tabHardware.Controls.Add(this.pnlHardwarelButtons);
            this.tabHardware.ImageIndex = 0;
            this.tabHardware.Location = new System.Drawing.Point(4, 49);
            this.tabHardware.Name = "tabHardware";
            this.tabHardware.Padding = new System.Windows.Forms.Padding(3);
            this.tabHardware.Size = new System.Drawing.Size(887, 473);
            this.tabHardware.TabIndex = 0;
            this.tabHardware.Text = "Hardware setup";
            this.tabHardware.UseVisualStyleBackColor = true;
            // 
            // pnlHardwareContainer
            // 
            this.pnlHardwareContainer.Controls.Add(this.pnlHwButtonsRight);
            this.pnlHardwareContainer.Controls.Add(this.pnlHwCommData);
            this.pnlHardwareContainer.Controls.Add(this.grbReaderData);
            this.pnlHardwareContainer.Controls.Add(this.grbControllerData);
            this.pnlHardwareContainer.Controls.Add(this.pnlHwControllerTree);
            this.pnlHardwareContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHardwareContainer.Location = new System.Drawing.Point(3, 51);
            this.pnlHardwareContainer.Name = "pnlHardwareContainer";
            this.pnlHardwareContainer.Size = new System.Drawing.Size(881, 419);
            this.pnlHardwareContainer.TabIndex = 4;
            // 
            // pnlHwButtonsRight
            // 
            this.pnlHwButtonsRight.Controls.Add(this.btnFindControlelrs);
            this.pnlHwButtonsRight.Controls.Add(this.btnAddReader);
            this.pnlHwButtonsRight.Controls.Add(this.btnRemoveReader);
            this.pnlHwButtonsRight.Controls.Add(this.btnAddController);
            this.pnlHwButtonsRight.Controls.Add(this.btnRemoveController);
            this.pnlHwButtonsRight.Controls.Add(this.btnHwSave);
            this.pnlHwButtonsRight.Controls.Add(this.btnHwCancel);
            this.pnlHwButtonsRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlHwButtonsRight.Location = new System.Drawing.Point(718, 0);
            this.pnlHwButtonsRight.Name = "pnlHwButtonsRight";
            this.pnlHwButtonsRight.Size = new System.Drawing.Size(163, 419);
            this.pnlHwButtonsRight.TabIndex = 10;
            // 
            // btnFindControlelrs
            // 
            this.btnFindControlelrs.Location = new System.Drawing.Point(35, 12);
            this.btnFindControlelrs.Name = "btnFindControlelrs";
            this.btnFindControlelrs.Size = new System.Drawing.Size(118, 40);
            this.btnFindControlelrs.TabIndex = 9;
            this.btnFindControlelrs.Text = "Find hardware";
            this.btnFindControlelrs.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnFindControlelrs.UseVisualStyleBackColor = true;
            this.btnFindControlelrs.Click += new System.EventHandler(this.btnFindControllers_Click);
            // 
            // btnAddReader
            // 
            this.btnAddReader.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddReader.ImageKey = "hwAdd128.png";
            this.btnAddReader.Location = new System.Drawing.Point(35, 111);
            this.btnAddReader.Name = "btnAddReader";
            this.btnAddReader.Size = new System.Drawing.Size(118, 40);
            this.btnAddReader.TabIndex = 4;
            this.btnAddReader.Text = "Add reader";
            this.btnAddReader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddReader.UseVisualStyleBackColor = true;
            this.btnAddReader.Click += new System.EventHandler(this.btnAddReader_Click);
            // 
            // btnRemoveReader
            // 
            this.btnRemoveReader.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRemoveReader.ImageKey = "delete.png";
            this.btnRemoveReader.Location = new System.Drawing.Point(35, 218);
            this.btnRemoveReader.Name = "btnRemoveReader";
            this.btnRemoveReader.Size = new System.Drawing.Size(118, 40);
            this.btnRemoveReader.TabIndex = 5;
            this.btnRemoveReader.Text = "Remove reader";
            this.btnRemoveReader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRemoveReader.UseVisualStyleBackColor = true;
            this.btnRemoveReader.Click += new System.EventHandler(this.btnRemoveReader_Click);
            // 
            // btnAddController
            // 
            this.btnAddController.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddController.ImageKey = "hwAdd128.png";
            this.btnAddController.Location = new System.Drawing.Point(35, 71);
            this.btnAddController.Name = "btnAddController";
            this.btnAddController.Size = new System.Drawing.Size(118, 40);
            this.btnAddController.TabIndex = 0;
            this.btnAddController.Text = "Add controller";
            this.btnAddController.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddController.UseVisualStyleBackColor = true;
            this.btnAddController.Click += new System.EventHandler(this.btnAddController_Click);
            // 
            // btnRemoveController
            // 
            this.btnRemoveController.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRemoveController.ImageKey = "delete.png";
            this.btnRemoveController.Location = new System.Drawing.Point(35, 178);
            this.btnRemoveController.Name = "btnRemoveController";
            this.btnRemoveController.Size = new System.Drawing.Size(118, 40);
            this.btnRemoveController.TabIndex = 3;
            this.btnRemoveController.Text = "Remove controller";
            this.btnRemoveController.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRemoveController.UseVisualStyleBackColor = true;
            this.btnRemoveController.Click += new System.EventHandler(this.btnRemoveController_Click);
            // 
            // btnHwSave
            // 
            this.btnHwSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHwSave.ImageKey = "com_ok.png";
            this.btnHwSave.Location = new System.Drawing.Point(35, 310);
            this.btnHwSave.Name = "btnHwSave";
            this.btnHwSave.Size = new System.Drawing.Size(118, 40);
            this.btnHwSave.TabIndex = 4;
            this.btnHwSave.Text = "Save changes";
            this.btnHwSave.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHwSave.UseVisualStyleBackColor = true;
            this.btnHwSave.Click += new System.EventHandler(this.btnHwSave_Click);
            // 
            // btnHwCancel
            // 
            this.btnHwCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHwCancel.ImageKey = "com_error.png";
            this.btnHwCancel.Location = new System.Drawing.Point(35, 350);
            this.btnHwCancel.Name = "btnHwCancel";
            this.btnHwCancel.Size = new System.Drawing.Size(118, 40);
            this.btnHwCancel.TabIndex = 3;
            this.btnHwCancel.Text = "Cancel changes";
            this.btnHwCancel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnHwCancel.UseVisualStyleBackColor = true;
            this.btnHwCancel.Click += new System.EventHandler(this.btnHwCancel_Click);
            // 
            // pnlHwCommData
            // 
            this.pnlHwCommData.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlHwCommData.Controls.Add(this.pnlCommUSBParams);
            this.pnlHwCommData.Controls.Add(this.btnFindCommunication);
            this.pnlHwCommData.Controls.Add(this.pnlCommNetParams);
            this.pnlHwCommData.Controls.Add(this.pnlCommSerialParams);
            this.pnlHwCommData.Controls.Add(this.pnlCommTypeSelect);
            this.pnlHwCommData.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlHwCommData.Location = new System.Drawing.Point(200, 0);
            this.pnlHwCommData.Name = "pnlHwCommData";
            this.pnlHwCommData.Size = new System.Drawing.Size(200, 419);
            this.pnlHwCommData.TabIndex = 9;
            // 
            // pnlCommUSBParams
            // 
            this.pnlCommUSBParams.Controls.Add(this.ddlUSBId);
            this.pnlCommUSBParams.Controls.Add(this.lblUSBId);
            this.pnlCommUSBParams.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCommUSBParams.Location = new System.Drawing.Point(0, 258);
            this.pnlCommUSBParams.Name = "pnlCommUSBParams";
            this.pnlCommUSBParams.Size = new System.Drawing.Size(196, 37);
            this.pnlCommUSBParams.TabIndex = 7;
            // 
            // ddlUSBId
            // 
            this.ddlUSBId.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlUSBId.FormattingEnabled = true;
            this.ddlUSBId.Location = new System.Drawing.Point(60, 6);
            this.ddlUSBId.Name = "ddlUSBId";
            this.ddlUSBId.Size = new System.Drawing.Size(133, 21);
            this.ddlUSBId.TabIndex = 2;
            this.ddlUSBId.SelectedIndexChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // lblUSBId
            // 
            this.lblUSBId.AutoSize = true;
            this.lblUSBId.Location = new System.Drawing.Point(13, 9);
            this.lblUSBId.Name = "lblUSBId";
            this.lblUSBId.Size = new System.Drawing.Size(41, 13);
            this.lblUSBId.TabIndex = 0;
            this.lblUSBId.Text = "USB Id";
            // 
            // btnFindCommunication
            // 
            this.btnFindCommunication.Location = new System.Drawing.Point(35, 301);
            this.btnFindCommunication.Name = "btnFindCommunication";
            this.btnFindCommunication.Size = new System.Drawing.Size(125, 23);
            this.btnFindCommunication.TabIndex = 6;
            this.btnFindCommunication.Text = "Find communication";
            this.btnFindCommunication.UseVisualStyleBackColor = true;
            this.btnFindCommunication.Click += new System.EventHandler(this.bFindCommunication_Click);
            // 
            // pnlCommNetParams
            // 
            this.pnlCommNetParams.Controls.Add(this.nudTCPPort);
            this.pnlCommNetParams.Controls.Add(this.lblTCPPort);
            this.pnlCommNetParams.Controls.Add(this.txtIPAddress);
            this.pnlCommNetParams.Controls.Add(this.lblIPAddress);
            this.pnlCommNetParams.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCommNetParams.Location = new System.Drawing.Point(0, 196);
            this.pnlCommNetParams.Name = "pnlCommNetParams";
            this.pnlCommNetParams.Size = new System.Drawing.Size(196, 62);
            this.pnlCommNetParams.TabIndex = 5;
            // 
            // nudTCPPort
            // 
            this.nudTCPPort.Location = new System.Drawing.Point(81, 32);
            this.nudTCPPort.Maximum = new decimal(new int[] {
            64000,
            0,
            0,
            0});
            this.nudTCPPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudTCPPort.Name = "nudTCPPort";
            this.nudTCPPort.Size = new System.Drawing.Size(62, 20);
            this.nudTCPPort.TabIndex = 21;
            this.nudTCPPort.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudTCPPort.ValueChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // lblTCPPort
            // 
            this.lblTCPPort.AutoSize = true;
            this.lblTCPPort.Location = new System.Drawing.Point(13, 34);
            this.lblTCPPort.Name = "lblTCPPort";
            this.lblTCPPort.Size = new System.Drawing.Size(49, 13);
            this.lblTCPPort.TabIndex = 2;
            this.lblTCPPort.Text = "TCP port";
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(81, 6);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(100, 20);
            this.txtIPAddress.TabIndex = 1;
            this.txtIPAddress.TextChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.AutoSize = true;
            this.lblIPAddress.Location = new System.Drawing.Point(13, 9);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(58, 13);
            this.lblIPAddress.TabIndex = 0;
            this.lblIPAddress.Text = "IP Address";
            // 
            // pnlCommSerialParams
            // 
            this.pnlCommSerialParams.Controls.Add(this.ddlSerialPort);
            this.pnlCommSerialParams.Controls.Add(this.lblSerialPort);
            this.pnlCommSerialParams.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCommSerialParams.Location = new System.Drawing.Point(0, 159);
            this.pnlCommSerialParams.Name = "pnlCommSerialParams";
            this.pnlCommSerialParams.Size = new System.Drawing.Size(196, 37);
            this.pnlCommSerialParams.TabIndex = 4;
            // 
            // ddlSerialPort
            // 
            this.ddlSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlSerialPort.FormattingEnabled = true;
            this.ddlSerialPort.Location = new System.Drawing.Point(81, 6);
            this.ddlSerialPort.Name = "ddlSerialPort";
            this.ddlSerialPort.Size = new System.Drawing.Size(100, 21);
            this.ddlSerialPort.TabIndex = 1;
            this.ddlSerialPort.SelectedIndexChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // lblSerialPort
            // 
            this.lblSerialPort.AutoSize = true;
            this.lblSerialPort.Location = new System.Drawing.Point(13, 9);
            this.lblSerialPort.Name = "lblSerialPort";
            this.lblSerialPort.Size = new System.Drawing.Size(54, 13);
            this.lblSerialPort.TabIndex = 0;
            this.lblSerialPort.Text = "Serial port";
            // 
            // pnlCommTypeSelect
            // 
            this.pnlCommTypeSelect.Controls.Add(this.ddlCommProtocol);
            this.pnlCommTypeSelect.Controls.Add(this.lblCommProtocol);
            this.pnlCommTypeSelect.Controls.Add(this.groupBoxCommunicationType);
            this.pnlCommTypeSelect.Controls.Add(this.lblCommParams);
            this.pnlCommTypeSelect.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCommTypeSelect.Location = new System.Drawing.Point(0, 0);
            this.pnlCommTypeSelect.Name = "pnlCommTypeSelect";
            this.pnlCommTypeSelect.Size = new System.Drawing.Size(196, 159);
            this.pnlCommTypeSelect.TabIndex = 3;
            // 
            // ddlCommProtocol
            // 
            this.ddlCommProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCommProtocol.FormattingEnabled = true;
            this.ddlCommProtocol.Items.AddRange(new object[] {
            "V7",
            "V9"});
            this.ddlCommProtocol.Location = new System.Drawing.Point(81, 117);
            this.ddlCommProtocol.Name = "ddlCommProtocol";
            this.ddlCommProtocol.Size = new System.Drawing.Size(62, 21);
            this.ddlCommProtocol.TabIndex = 8;
            this.ddlCommProtocol.SelectedIndexChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // lblCommProtocol
            // 
            this.lblCommProtocol.AutoSize = true;
            this.lblCommProtocol.Location = new System.Drawing.Point(13, 122);
            this.lblCommProtocol.Name = "lblCommProtocol";
            this.lblCommProtocol.Size = new System.Drawing.Size(46, 13);
            this.lblCommProtocol.TabIndex = 7;
            this.lblCommProtocol.Text = "Protocol";
            // 
            // groupBoxCommunicationType
            // 
            this.groupBoxCommunicationType.Controls.Add(this.rdoUSB);
            this.groupBoxCommunicationType.Controls.Add(this.rdoSerial);
            this.groupBoxCommunicationType.Controls.Add(this.rdoTcpIP);
            this.groupBoxCommunicationType.Location = new System.Drawing.Point(5, 35);
            this.groupBoxCommunicationType.Name = "groupBoxCommunicationType";
            this.groupBoxCommunicationType.Size = new System.Drawing.Size(185, 80);
            this.groupBoxCommunicationType.TabIndex = 6;
            this.groupBoxCommunicationType.TabStop = false;
            this.groupBoxCommunicationType.Text = "groupBox1";
            // 
            // rdoUSB
            // 
            this.rdoUSB.AutoSize = true;
            this.rdoUSB.Location = new System.Drawing.Point(11, 55);
            this.rdoUSB.Name = "rdoUSB";
            this.rdoUSB.Size = new System.Drawing.Size(50, 17);
            this.rdoUSB.TabIndex = 6;
            this.rdoUSB.TabStop = true;
            this.rdoUSB.Text = "USB ";
            this.rdoUSB.UseVisualStyleBackColor = true;
            this.rdoUSB.CheckedChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // rdoSerial
            // 
            this.rdoSerial.AutoSize = true;
            this.rdoSerial.Checked = true;
            this.rdoSerial.Location = new System.Drawing.Point(11, 15);
            this.rdoSerial.Name = "rdoSerial";
            this.rdoSerial.Size = new System.Drawing.Size(51, 17);
            this.rdoSerial.TabIndex = 3;
            this.rdoSerial.TabStop = true;
            this.rdoSerial.Text = "Serial";
            this.rdoSerial.UseVisualStyleBackColor = true;
            this.rdoSerial.CheckedChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // rdoTcpIP
            // 
            this.rdoTcpIP.AutoSize = true;
            this.rdoTcpIP.Location = new System.Drawing.Point(11, 35);
            this.rdoTcpIP.Name = "rdoTcpIP";
            this.rdoTcpIP.Size = new System.Drawing.Size(104, 17);
            this.rdoTcpIP.TabIndex = 4;
            this.rdoTcpIP.Text = "Network TCP/IP";
            this.rdoTcpIP.UseVisualStyleBackColor = true;
            this.rdoTcpIP.CheckedChanged += new System.EventHandler(this.CommDataChanged);
            // 
            // lblCommParams
            // 
            this.lblCommParams.AutoSize = true;
            this.lblCommParams.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCommParams.Location = new System.Drawing.Point(2, 13);
            this.lblCommParams.Name = "lblCommParams";
            this.lblCommParams.Size = new System.Drawing.Size(192, 18);
            this.lblCommParams.TabIndex = 5;
            this.lblCommParams.Text = "Communication parameters";
            // 
            // grbReaderData
            // 
            this.grbReaderData.Controls.Add(this.txtReaderPlace);
            this.grbReaderData.Controls.Add(this.lblReaderPlace);
            this.grbReaderData.Controls.Add(this.chkNCNegSensor);
            this.grbReaderData.Controls.Add(this.chkNCDoorSwitch);
            this.grbReaderData.Controls.Add(this.chkNegateOutput);
            this.grbReaderData.Controls.Add(this.grbDirection);
            this.grbReaderData.Controls.Add(this.nudDoorNumber);
            this.grbReaderData.Controls.Add(this.lblDoorNo);
            this.grbReaderData.Controls.Add(this.nudReaderNumber);
            this.grbReaderData.Controls.Add(this.lblReaderNo);
            this.grbReaderData.Controls.Add(this.lblRdrType);
            this.grbReaderData.Controls.Add(this.ddlReaderType);
            this.grbReaderData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.grbReaderData.Location = new System.Drawing.Point(406, 178);
            this.grbReaderData.Name = "grbReaderData";
            this.grbReaderData.Size = new System.Drawing.Size(306, 236);
            this.grbReaderData.TabIndex = 8;
            this.grbReaderData.TabStop = false;
            this.grbReaderData.Text = "Reader parameters";
            // 
            // txtReaderPlace
            // 
            this.txtReaderPlace.Location = new System.Drawing.Point(103, 21);
            this.txtReaderPlace.Name = "txtReaderPlace";
            this.txtReaderPlace.Size = new System.Drawing.Size(167, 22);
            this.txtReaderPlace.TabIndex = 46;
            this.txtReaderPlace.TextChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // lblReaderPlace
            // 
            this.lblReaderPlace.AutoSize = true;
            this.lblReaderPlace.Location = new System.Drawing.Point(6, 27);
            this.lblReaderPlace.Name = "lblReaderPlace";
            this.lblReaderPlace.Size = new System.Drawing.Size(96, 16);
            this.lblReaderPlace.TabIndex = 45;
            this.lblReaderPlace.Text = "Place installed";
            // 
            // chkNCNegSensor
            // 
            this.chkNCNegSensor.AutoSize = true;
            this.chkNCNegSensor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.chkNCNegSensor.Location = new System.Drawing.Point(149, 151);
            this.chkNCNegSensor.Name = "chkNCNegSensor";
            this.chkNCNegSensor.Size = new System.Drawing.Size(110, 19);
            this.chkNCNegSensor.TabIndex = 44;
            this.chkNCNegSensor.Text = "NC push button";
            this.chkNCNegSensor.UseVisualStyleBackColor = true;
            this.chkNCNegSensor.CheckedChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // chkNCDoorSwitch
            // 
            this.chkNCDoorSwitch.AutoSize = true;
            this.chkNCDoorSwitch.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.chkNCDoorSwitch.Location = new System.Drawing.Point(149, 135);
            this.chkNCDoorSwitch.Name = "chkNCDoorSwitch";
            this.chkNCDoorSwitch.Size = new System.Drawing.Size(108, 19);
            this.chkNCDoorSwitch.TabIndex = 43;
            this.chkNCDoorSwitch.Text = "NC door switch";
            this.chkNCDoorSwitch.UseVisualStyleBackColor = true;
            this.chkNCDoorSwitch.CheckedChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // chkNegateOutput
            // 
            this.chkNegateOutput.AutoSize = true;
            this.chkNegateOutput.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.chkNegateOutput.Location = new System.Drawing.Point(149, 119);
            this.chkNegateOutput.Name = "chkNegateOutput";
            this.chkNegateOutput.Size = new System.Drawing.Size(103, 19);
            this.chkNegateOutput.TabIndex = 42;
            this.chkNegateOutput.Text = "Negate output";
            this.chkNegateOutput.UseVisualStyleBackColor = true;
            this.chkNegateOutput.CheckedChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // grbDirection
            // 
            this.grbDirection.Controls.Add(this.radDirectionExit);
            this.grbDirection.Controls.Add(this.radDirectionEntry);
            this.grbDirection.Controls.Add(this.radDirectionPass);
            this.grbDirection.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.grbDirection.Location = new System.Drawing.Point(9, 102);
            this.grbDirection.Name = "grbDirection";
            this.grbDirection.Size = new System.Drawing.Size(104, 76);
            this.grbDirection.TabIndex = 40;
            this.grbDirection.TabStop = false;
            this.grbDirection.Text = "Direction";
            // 
            // radDirectionExit
            // 
            this.radDirectionExit.AutoSize = true;
            this.radDirectionExit.Location = new System.Drawing.Point(6, 49);
            this.radDirectionExit.Name = "radDirectionExit";
            this.radDirectionExit.Size = new System.Drawing.Size(45, 19);
            this.radDirectionExit.TabIndex = 2;
            this.radDirectionExit.TabStop = true;
            this.radDirectionExit.Text = "Exit";
            this.radDirectionExit.UseVisualStyleBackColor = true;
            this.radDirectionExit.CheckedChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // radDirectionEntry
            // 
            this.radDirectionEntry.AutoSize = true;
            this.radDirectionEntry.Location = new System.Drawing.Point(6, 33);
            this.radDirectionEntry.Name = "radDirectionEntry";
            this.radDirectionEntry.Size = new System.Drawing.Size(52, 19);
            this.radDirectionEntry.TabIndex = 1;
            this.radDirectionEntry.TabStop = true;
            this.radDirectionEntry.Text = "Entry";
            this.radDirectionEntry.UseVisualStyleBackColor = true;
            this.radDirectionEntry.CheckedChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // radDirectionPass
            // 
            this.radDirectionPass.AutoSize = true;
            this.radDirectionPass.Checked = true;
            this.radDirectionPass.Location = new System.Drawing.Point(6, 17);
            this.radDirectionPass.Name = "radDirectionPass";
            this.radDirectionPass.Size = new System.Drawing.Size(52, 19);
            this.radDirectionPass.TabIndex = 0;
            this.radDirectionPass.TabStop = true;
            this.radDirectionPass.Text = "Pass";
            this.radDirectionPass.UseVisualStyleBackColor = true;
            this.radDirectionPass.CheckedChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // nudDoorNumber
            // 
            this.nudDoorNumber.Location = new System.Drawing.Point(232, 76);
            this.nudDoorNumber.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.nudDoorNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudDoorNumber.Name = "nudDoorNumber";
            this.nudDoorNumber.Size = new System.Drawing.Size(38, 22);
            this.nudDoorNumber.TabIndex = 39;
            this.nudDoorNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudDoorNumber.ValueChanged += new System.EventHandler(this.doorNumber_Changed);
            // 
            // lblDoorNo
            // 
            this.lblDoorNo.AutoSize = true;
            this.lblDoorNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblDoorNo.Location = new System.Drawing.Point(146, 80);
            this.lblDoorNo.Name = "lblDoorNo";
            this.lblDoorNo.Size = new System.Drawing.Size(80, 15);
            this.lblDoorNo.TabIndex = 38;
            this.lblDoorNo.Text = "Door number";
            // 
            // nudReaderNumber
            // 
            this.nudReaderNumber.Location = new System.Drawing.Point(103, 76);
            this.nudReaderNumber.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.nudReaderNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudReaderNumber.Name = "nudReaderNumber";
            this.nudReaderNumber.Size = new System.Drawing.Size(38, 22);
            this.nudReaderNumber.TabIndex = 37;
            this.nudReaderNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudReaderNumber.ValueChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // lblReaderNo
            // 
            this.lblReaderNo.AutoSize = true;
            this.lblReaderNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblReaderNo.Location = new System.Drawing.Point(6, 78);
            this.lblReaderNo.Name = "lblReaderNo";
            this.lblReaderNo.Size = new System.Drawing.Size(94, 15);
            this.lblReaderNo.TabIndex = 36;
            this.lblReaderNo.Text = "Reader number";
            // 
            // lblRdrType
            // 
            this.lblRdrType.AutoSize = true;
            this.lblRdrType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblRdrType.Location = new System.Drawing.Point(6, 53);
            this.lblRdrType.Name = "lblRdrType";
            this.lblRdrType.Size = new System.Drawing.Size(73, 15);
            this.lblRdrType.TabIndex = 35;
            this.lblRdrType.Text = "Reader type";
            // 
            // ddlReaderType
            // 
            this.ddlReaderType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlReaderType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.ddlReaderType.FormattingEnabled = true;
            this.ddlReaderType.Items.AddRange(new object[] {
            "Direct",
            "Wiegand",
            "R1D"});
            this.ddlReaderType.Location = new System.Drawing.Point(103, 49);
            this.ddlReaderType.Name = "ddlReaderType";
            this.ddlReaderType.Size = new System.Drawing.Size(167, 23);
            this.ddlReaderType.TabIndex = 34;
            this.ddlReaderType.SelectedIndexChanged += new System.EventHandler(this.readerData_Changed);
            // 
            // grbControllerData
            // 
            this.grbControllerData.Controls.Add(this.btnNet);
            this.grbControllerData.Controls.Add(this.btnChangeControllerAddress);
            this.grbControllerData.Controls.Add(this.lblSeconds3);
            this.grbControllerData.Controls.Add(this.lblSeconds2);
            this.grbControllerData.Controls.Add(this.lblSeconds1);
            this.grbControllerData.Controls.Add(this.txtControllerName);
            this.grbControllerData.Controls.Add(this.lblControllerName);
            this.grbControllerData.Controls.Add(this.nudAlarmIn);
            this.grbControllerData.Controls.Add(this.lblAlarmIn);
            this.grbControllerData.Controls.Add(this.nudOpenFor);
            this.grbControllerData.Controls.Add(this.lblOpenFor);
            this.grbControllerData.Controls.Add(this.nudOpenIn);
            this.grbControllerData.Controls.Add(this.label1);
            this.grbControllerData.Controls.Add(this.lblCtrlType);
            this.grbControllerData.Controls.Add(this.ddlCtrlType);
            this.grbControllerData.Controls.Add(this.nudControlerAddress);
            this.grbControllerData.Controls.Add(this.lblControllerAddress);
            this.grbControllerData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.grbControllerData.Location = new System.Drawing.Point(406, 6);
            this.grbControllerData.Name = "grbControllerData";
            this.grbControllerData.Size = new System.Drawing.Size(306, 167);
            this.grbControllerData.TabIndex = 7;
            this.grbControllerData.TabStop = false;
            this.grbControllerData.Text = "Controller parameters";
            // 
            // btnNet
            // 
            this.btnNet.Location = new System.Drawing.Point(214, 94);
            this.btnNet.Name = "btnNet";
            this.btnNet.Size = new System.Drawing.Size(56, 23);
            this.btnNet.TabIndex = 45;
            this.btnNet.Text = "Net";
            this.btnNet.UseVisualStyleBackColor = true;
            this.btnNet.Click += new System.EventHandler(this.btnNet_Click);
            // 
            // btnChangeControllerAddress
            // 
            this.btnChangeControllerAddress.Location = new System.Drawing.Point(182, 65);
            this.btnChangeControllerAddress.Name = "btnChangeControllerAddress";
            this.btnChangeControllerAddress.Size = new System.Drawing.Size(88, 23);
            this.btnChangeControllerAddress.TabIndex = 44;
            this.btnChangeControllerAddress.Text = "Change";
            this.toolTipHardware.SetToolTip(this.btnChangeControllerAddress, "This will change address of the controller");
            this.btnChangeControllerAddress.UseVisualStyleBackColor = true;
            this.btnChangeControllerAddress.Click += new System.EventHandler(this.btnChangeControllerAddress_Click);
            // 
            // lblSeconds3
            // 
            this.lblSeconds3.AutoSize = true;
            this.lblSeconds3.Location = new System.Drawing.Point(146, 136);
            this.lblSeconds3.Name = "lblSeconds3";
            this.lblSeconds3.Size = new System.Drawing.Size(62, 16);
            this.lblSeconds3.TabIndex = 43;
            this.lblSeconds3.Text = "Seconds";
            // 
            // lblSeconds2
            // 
            this.lblSeconds2.AutoSize = true;
            this.lblSeconds2.Location = new System.Drawing.Point(146, 111);
            this.lblSeconds2.Name = "lblSeconds2";
            this.lblSeconds2.Size = new System.Drawing.Size(62, 16);
            this.lblSeconds2.TabIndex = 42;
            this.lblSeconds2.Text = "Seconds";
            // 
            // lblSeconds1
            // 
            this.lblSeconds1.AutoSize = true;
            this.lblSeconds1.Location = new System.Drawing.Point(146, 89);
            this.lblSeconds1.Name = "lblSeconds1";
            this.lblSeconds1.Size = new System.Drawing.Size(62, 16);
            this.lblSeconds1.TabIndex = 41;
            this.lblSeconds1.Text = "Seconds";
            // 
            // txtControllerName
            // 
            this.txtControllerName.Location = new System.Drawing.Point(100, 15);
            this.txtControllerName.Name = "txtControllerName";
            this.txtControllerName.Size = new System.Drawing.Size(170, 22);
            this.txtControllerName.TabIndex = 40;
            this.txtControllerName.TextChanged += new System.EventHandler(this.ctrlData_Changed);
            // 
            // lblControllerName
            // 
            this.lblControllerName.AutoSize = true;
            this.lblControllerName.Location = new System.Drawing.Point(3, 18);
            this.lblControllerName.Name = "lblControllerName";
            this.lblControllerName.Size = new System.Drawing.Size(45, 16);
            this.lblControllerName.TabIndex = 39;
            this.lblControllerName.Text = "Name";
            // 
            // nudAlarmIn
            // 
            this.nudAlarmIn.Location = new System.Drawing.Point(100, 136);
            this.nudAlarmIn.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.nudAlarmIn.Name = "nudAlarmIn";
            this.nudAlarmIn.Size = new System.Drawing.Size(41, 22);
            this.nudAlarmIn.TabIndex = 38;
            this.nudAlarmIn.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nudAlarmIn.ValueChanged += new System.EventHandler(this.ctrlData_Changed);
            // 
            // lblAlarmIn
            // 
            this.lblAlarmIn.AutoSize = true;
            this.lblAlarmIn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblAlarmIn.Location = new System.Drawing.Point(3, 140);
            this.lblAlarmIn.Name = "lblAlarmIn";
            this.lblAlarmIn.Size = new System.Drawing.Size(52, 15);
            this.lblAlarmIn.TabIndex = 37;
            this.lblAlarmIn.Text = "Alarm in";
            // 
            // nudOpenFor
            // 
            this.nudOpenFor.Location = new System.Drawing.Point(100, 112);
            this.nudOpenFor.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.nudOpenFor.Name = "nudOpenFor";
            this.nudOpenFor.Size = new System.Drawing.Size(41, 22);
            this.nudOpenFor.TabIndex = 36;
            this.nudOpenFor.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nudOpenFor.ValueChanged += new System.EventHandler(this.ctrlData_Changed);
            // 
            // lblOpenFor
            // 
            this.lblOpenFor.AutoSize = true;
            this.lblOpenFor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblOpenFor.Location = new System.Drawing.Point(3, 116);
            this.lblOpenFor.Name = "lblOpenFor";
            this.lblOpenFor.Size = new System.Drawing.Size(54, 15);
            this.lblOpenFor.TabIndex = 35;
            this.lblOpenFor.Text = "Open for";
            // 
            // nudOpenIn
            // 
            this.nudOpenIn.Location = new System.Drawing.Point(100, 89);
            this.nudOpenIn.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
            this.nudOpenIn.Name = "nudOpenIn";
            this.nudOpenIn.Size = new System.Drawing.Size(41, 22);
            this.nudOpenIn.TabIndex = 34;
            this.nudOpenIn.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.nudOpenIn.ValueChanged += new System.EventHandler(this.ctrlData_Changed);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new System.Drawing.Point(3, 93);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 15);
            this.label1.TabIndex = 33;
            this.label1.Text = "Open in";
            // 
            // lblCtrlType
            // 
            this.lblCtrlType.AutoSize = true;
            this.lblCtrlType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCtrlType.Location = new System.Drawing.Point(3, 43);
            this.lblCtrlType.Name = "lblCtrlType";
            this.lblCtrlType.Size = new System.Drawing.Size(33, 15);
            this.lblCtrlType.TabIndex = 32;
            this.lblCtrlType.Text = "Type";
            // 
            // ddlCtrlType
            // 
            this.ddlCtrlType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCtrlType.Enabled = false;
            this.ddlCtrlType.FormattingEnabled = true;
            this.ddlCtrlType.Items.AddRange(new object[] {
            "Populus 1",
            "Populus 2",
            "Populus 4",
            "Regis Touch",
            "Rex"});
            this.ddlCtrlType.Location = new System.Drawing.Point(100, 39);
            this.ddlCtrlType.Name = "ddlCtrlType";
            this.ddlCtrlType.Size = new System.Drawing.Size(170, 24);
            this.ddlCtrlType.TabIndex = 31;
            this.ddlCtrlType.SelectedIndexChanged += new System.EventHandler(this.ctrlData_Changed);
            this.ddlCtrlType.SelectedValueChanged += new System.EventHandler(this.ctrlData_Changed);
            // 
            // nudControlerAddress
            // 
            this.nudControlerAddress.Location = new System.Drawing.Point(100, 66);
            this.nudControlerAddress.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nudControlerAddress.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudControlerAddress.Name = "nudControlerAddress";
            this.nudControlerAddress.Size = new System.Drawing.Size(62, 22);
            this.nudControlerAddress.TabIndex = 30;
            this.nudControlerAddress.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudControlerAddress.ValueChanged += new System.EventHandler(this.ctrlData_Changed);
            this.nudControlerAddress.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ctrlData_Changed);
            // 
            // lblControllerAddress
            // 
            this.lblControllerAddress.AutoSize = true;
            this.lblControllerAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblControllerAddress.Location = new System.Drawing.Point(3, 68);
            this.lblControllerAddress.Name = "lblControllerAddress";
            this.lblControllerAddress.Size = new System.Drawing.Size(51, 15);
            this.lblControllerAddress.TabIndex = 29;
            this.lblControllerAddress.Text = "Address";
            // 
            // pnlHwControllerTree
            // 
            this.pnlHwControllerTree.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlHwControllerTree.Controls.Add(this.treeHardware);
            this.pnlHwControllerTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlHwControllerTree.Location = new System.Drawing.Point(0, 0);
            this.pnlHwControllerTree.Name = "pnlHwControllerTree";
            this.pnlHwControllerTree.Size = new System.Drawing.Size(200, 419);
            this.pnlHwControllerTree.TabIndex = 4;
            // 
            // treeHardware
            // 
            this.treeHardware.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeHardware.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeHardware.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.treeHardware.Location = new System.Drawing.Point(0, 0);
            this.treeHardware.Name = "treeHardware";
            treeNode1.Name = "Node0";
            treeNode1.Text = "Hardware list";
            this.treeHardware.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.treeHardware.Size = new System.Drawing.Size(196, 415);
            this.treeHardware.TabIndex = 3;
            this.treeHardware.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeHardware_AfterSelect);
            // 
            // pnlHardwarelButtons
            // 
            this.pnlHardwarelButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHardwarelButtons.Location = new System.Drawing.Point(3, 3);
            this.pnlHardwarelButtons.Name = "pnlHardwarelButtons";
            this.pnlHardwarelButtons.Size = new System.Drawing.Size(881, 48);
            this.pnlHardwarelButtons.TabIndex = 1;
            this.pnlHardwarelButtons.Visible = false;
            // 
            // tabUsers
            // 
            this.tabUsers.Controls.Add(this.pnlUsersButtonsRight);
            this.tabUsers.Controls.Add(this.grbUserData);
            this.tabUsers.Controls.Add(this.grbUsers);
            this.tabUsers.Controls.Add(this.grbGroups);
            this.tabUsers.Controls.Add(this.grbPlaces);
            this.tabUsers.Controls.Add(this.pnlUsersButtons);
            this.tabUsers.ImageIndex = 1;
            this.tabUsers.Location = new System.Drawing.Point(4, 49);
            this.tabUsers.Name = "tabUsers";
            this.tabUsers.Padding = new System.Windows.Forms.Padding(3);
            this.tabUsers.Size = new System.Drawing.Size(887, 473);
            this.tabUsers.TabIndex = 1;
            this.tabUsers.Text = "Users & Accesses";
            this.tabUsers.UseVisualStyleBackColor = true;
            // 
            // pnlUsersButtonsRight
            // 
            this.pnlUsersButtonsRight.Controls.Add(this.btnReadCards);
            this.pnlUsersButtonsRight.Controls.Add(this.btnImport);
            this.pnlUsersButtonsRight.Controls.Add(this.btnUsrRemove);
            this.pnlUsersButtonsRight.Controls.Add(this.btnGroupRemove);
            this.pnlUsersButtonsRight.Controls.Add(this.btnUsrSave);
            this.pnlUsersButtonsRight.Controls.Add(this.btnGroupAdd);
            this.pnlUsersButtonsRight.Controls.Add(this.btnAddUser);
            this.pnlUsersButtonsRight.Controls.Add(this.btnUsrCancel);
            this.pnlUsersButtonsRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlUsersButtonsRight.Location = new System.Drawing.Point(732, 51);
            this.pnlUsersButtonsRight.Name = "pnlUsersButtonsRight";
            this.pnlUsersButtonsRight.Size = new System.Drawing.Size(152, 419);
            this.pnlUsersButtonsRight.TabIndex = 5;
            // 
            // btnReadCards
            // 
            this.btnReadCards.Location = new System.Drawing.Point(19, 159);
            this.btnReadCards.Name = "btnReadCards";
            this.btnReadCards.Size = new System.Drawing.Size(118, 40);
            this.btnReadCards.TabIndex = 8;
            this.btnReadCards.Text = "Read cards";
            this.btnReadCards.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnReadCards.UseVisualStyleBackColor = true;
            this.btnReadCards.Click += new System.EventHandler(this.btnReadCards_Click);
            // 
            // btnImport
            // 
            this.btnImport.ImageKey = "(none)";
            this.btnImport.Location = new System.Drawing.Point(19, 118);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(118, 40);
            this.btnImport.TabIndex = 7;
            this.btnImport.Text = "Import users";
            this.btnImport.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnUsrRemove
            // 
            this.btnUsrRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUsrRemove.ImageKey = "(none)";
            this.btnUsrRemove.ImageList = this.imagesButtons;
            this.btnUsrRemove.Location = new System.Drawing.Point(19, 257);
            this.btnUsrRemove.Name = "btnUsrRemove";
            this.btnUsrRemove.Size = new System.Drawing.Size(118, 40);
            this.btnUsrRemove.TabIndex = 1;
            this.btnUsrRemove.Text = "Remove user";
            this.btnUsrRemove.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUsrRemove.UseVisualStyleBackColor = true;
            this.btnUsrRemove.Click += new System.EventHandler(this.btnUsrRemove_Click);
            // 
            // imagesButtons
            // 
            this.imagesButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesButtons.ImageStream")));
            this.imagesButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imagesButtons.Images.SetKeyName(0, "cnfFuncGroups.png");
            this.imagesButtons.Images.SetKeyName(1, "hwAdd128.png");
            this.imagesButtons.Images.SetKeyName(2, "hwEdit128.png");
            this.imagesButtons.Images.SetKeyName(3, "usrUserAdd128.png");
            this.imagesButtons.Images.SetKeyName(4, "usrUserEdit128.png");
            this.imagesButtons.Images.SetKeyName(5, "com_ok.png");
            this.imagesButtons.Images.SetKeyName(6, "com_error.png");
            this.imagesButtons.Images.SetKeyName(7, "delete.png");
            this.imagesButtons.Images.SetKeyName(8, "usrGroupAdd128.png");
            this.imagesButtons.Images.SetKeyName(9, "sendtables128.png");
            // 
            // btnGroupRemove
            // 
            this.btnGroupRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnGroupRemove.ImageKey = "(none)";
            this.btnGroupRemove.ImageList = this.imagesButtons;
            this.btnGroupRemove.Location = new System.Drawing.Point(19, 216);
            this.btnGroupRemove.Name = "btnGroupRemove";
            this.btnGroupRemove.Size = new System.Drawing.Size(118, 40);
            this.btnGroupRemove.TabIndex = 3;
            this.btnGroupRemove.Text = "Remove group";
            this.btnGroupRemove.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnGroupRemove.UseVisualStyleBackColor = true;
            this.btnGroupRemove.Click += new System.EventHandler(this.btnGroupRemove_Click);
            // 
            // btnUsrSave
            // 
            this.btnUsrSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUsrSave.ImageKey = "(none)";
            this.btnUsrSave.ImageList = this.imagesButtons;
            this.btnUsrSave.Location = new System.Drawing.Point(19, 330);
            this.btnUsrSave.Name = "btnUsrSave";
            this.btnUsrSave.Size = new System.Drawing.Size(118, 40);
            this.btnUsrSave.TabIndex = 6;
            this.btnUsrSave.Text = "Save changes";
            this.btnUsrSave.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUsrSave.UseVisualStyleBackColor = true;
            this.btnUsrSave.Click += new System.EventHandler(this.btnUsrSave_Click);
            // 
            // btnGroupAdd
            // 
            this.btnGroupAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnGroupAdd.ImageKey = "(none)";
            this.btnGroupAdd.ImageList = this.imagesButtons;
            this.btnGroupAdd.Location = new System.Drawing.Point(19, 19);
            this.btnGroupAdd.Name = "btnGroupAdd";
            this.btnGroupAdd.Size = new System.Drawing.Size(118, 40);
            this.btnGroupAdd.TabIndex = 2;
            this.btnGroupAdd.Text = "Add group";
            this.btnGroupAdd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnGroupAdd.UseVisualStyleBackColor = true;
            this.btnGroupAdd.Click += new System.EventHandler(this.btnGroupAdd_Click);
            // 
            // btnAddUser
            // 
            this.btnAddUser.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddUser.ImageKey = "(none)";
            this.btnAddUser.ImageList = this.imagesButtons;
            this.btnAddUser.Location = new System.Drawing.Point(19, 60);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(118, 40);
            this.btnAddUser.TabIndex = 0;
            this.btnAddUser.Text = "Add user";
            this.btnAddUser.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddUser.UseVisualStyleBackColor = true;
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            // 
            // btnUsrCancel
            // 
            this.btnUsrCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUsrCancel.ImageKey = "(none)";
            this.btnUsrCancel.ImageList = this.imagesButtons;
            this.btnUsrCancel.Location = new System.Drawing.Point(19, 371);
            this.btnUsrCancel.Name = "btnUsrCancel";
            this.btnUsrCancel.Size = new System.Drawing.Size(118, 40);
            this.btnUsrCancel.TabIndex = 5;
            this.btnUsrCancel.Text = "Cancel changes";
            this.btnUsrCancel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUsrCancel.UseVisualStyleBackColor = true;
            this.btnUsrCancel.Click += new System.EventHandler(this.btnUsrCancel_Click);
            // 
            // grbUserData
            // 
            this.grbUserData.Controls.Add(this.ckbKeypadCode);
            this.grbUserData.Controls.Add(this.ddlInGroup);
            this.grbUserData.Controls.Add(this.lblInGroup);
            this.grbUserData.Controls.Add(this.mtxtUserCard);
            this.grbUserData.Controls.Add(this.txtUserLastName);
            this.grbUserData.Controls.Add(this.txtUserFirstName);
            this.grbUserData.Controls.Add(this.lblUserCard);
            this.grbUserData.Controls.Add(this.lblUserLastName);
            this.grbUserData.Controls.Add(this.lblUserFirstName);
            this.grbUserData.Dock = System.Windows.Forms.DockStyle.Left;
            this.grbUserData.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.75F);
            this.grbUserData.Location = new System.Drawing.Point(487, 51);
            this.grbUserData.Name = "grbUserData";
            this.grbUserData.Size = new System.Drawing.Size(240, 419);
            this.grbUserData.TabIndex = 3;
            this.grbUserData.TabStop = false;
            this.grbUserData.Text = "User data";
            // 
            // ckbKeypadCode
            // 
            this.ckbKeypadCode.AutoSize = true;
            this.ckbKeypadCode.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ckbKeypadCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.ckbKeypadCode.Location = new System.Drawing.Point(6, 115);
            this.ckbKeypadCode.Name = "ckbKeypadCode";
            this.ckbKeypadCode.Size = new System.Drawing.Size(94, 19);
            this.ckbKeypadCode.TabIndex = 10;
            this.ckbKeypadCode.Text = "Keypad card";
            this.ckbKeypadCode.UseVisualStyleBackColor = true;
            this.ckbKeypadCode.CheckedChanged += new System.EventHandler(this.UserDataChanged);
            // 
            // ddlInGroup
            // 
            this.ddlInGroup.DisplayMember = "Name";
            this.ddlInGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlInGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.ddlInGroup.FormattingEnabled = true;
            this.ddlInGroup.Location = new System.Drawing.Point(77, 140);
            this.ddlInGroup.Name = "ddlInGroup";
            this.ddlInGroup.Size = new System.Drawing.Size(154, 24);
            this.ddlInGroup.TabIndex = 9;
            this.ddlInGroup.TextChanged += new System.EventHandler(this.UserDataChanged);
            // 
            // lblInGroup
            // 
            this.lblInGroup.AutoSize = true;
            this.lblInGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblInGroup.Location = new System.Drawing.Point(6, 143);
            this.lblInGroup.Name = "lblInGroup";
            this.lblInGroup.Size = new System.Drawing.Size(52, 15);
            this.lblInGroup.TabIndex = 8;
            this.lblInGroup.Text = "In group";
            // 
            // mtxtUserCard
            // 
            this.mtxtUserCard.Culture = new System.Globalization.CultureInfo("");
            this.mtxtUserCard.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.mtxtUserCard.Location = new System.Drawing.Point(77, 87);
            this.mtxtUserCard.Mask = "0000000000";
            this.mtxtUserCard.Name = "mtxtUserCard";
            this.mtxtUserCard.PromptChar = ' ';
            this.mtxtUserCard.Size = new System.Drawing.Size(154, 22);
            this.mtxtUserCard.TabIndex = 7;
            this.mtxtUserCard.TextChanged += new System.EventHandler(this.UserDataChanged);
            this.mtxtUserCard.Enter += new System.EventHandler(this.UserCardFocus);
            // 
            // txtUserLastName
            // 
            this.txtUserLastName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.txtUserLastName.Location = new System.Drawing.Point(77, 60);
            this.txtUserLastName.Name = "txtUserLastName";
            this.txtUserLastName.Size = new System.Drawing.Size(154, 21);
            this.txtUserLastName.TabIndex = 5;
            this.txtUserLastName.TextChanged += new System.EventHandler(this.UserDataChanged);
            // 
            // txtUserFirstName
            // 
            this.txtUserFirstName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.txtUserFirstName.Location = new System.Drawing.Point(77, 33);
            this.txtUserFirstName.Name = "txtUserFirstName";
            this.txtUserFirstName.Size = new System.Drawing.Size(154, 21);
            this.txtUserFirstName.TabIndex = 4;
            this.txtUserFirstName.TextChanged += new System.EventHandler(this.UserDataChanged);
            // 
            // lblUserCard
            // 
            this.lblUserCard.AutoSize = true;
            this.lblUserCard.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblUserCard.Location = new System.Drawing.Point(6, 90);
            this.lblUserCard.Name = "lblUserCard";
            this.lblUserCard.Size = new System.Drawing.Size(33, 15);
            this.lblUserCard.TabIndex = 2;
            this.lblUserCard.Text = "Card";
            // 
            // lblUserLastName
            // 
            this.lblUserLastName.AutoSize = true;
            this.lblUserLastName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblUserLastName.Location = new System.Drawing.Point(6, 63);
            this.lblUserLastName.Name = "lblUserLastName";
            this.lblUserLastName.Size = new System.Drawing.Size(65, 15);
            this.lblUserLastName.TabIndex = 1;
            this.lblUserLastName.Text = "Last name";
            // 
            // lblUserFirstName
            // 
            this.lblUserFirstName.AutoSize = true;
            this.lblUserFirstName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblUserFirstName.Location = new System.Drawing.Point(6, 36);
            this.lblUserFirstName.Name = "lblUserFirstName";
            this.lblUserFirstName.Size = new System.Drawing.Size(65, 15);
            this.lblUserFirstName.TabIndex = 0;
            this.lblUserFirstName.Text = "First name";
            // 
            // grbUsers
            // 
            this.grbUsers.Controls.Add(this.lstUsers);
            this.grbUsers.Dock = System.Windows.Forms.DockStyle.Left;
            this.grbUsers.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.grbUsers.Location = new System.Drawing.Point(315, 51);
            this.grbUsers.Name = "grbUsers";
            this.grbUsers.Size = new System.Drawing.Size(172, 419);
            this.grbUsers.TabIndex = 2;
            this.grbUsers.TabStop = false;
            this.grbUsers.Text = "Users";
            // 
            // lstUsers
            // 
            this.lstUsers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstUsers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstUsers.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lstUsers.FormattingEnabled = true;
            this.lstUsers.ItemHeight = 16;
            this.lstUsers.Location = new System.Drawing.Point(3, 25);
            this.lstUsers.Name = "lstUsers";
            this.lstUsers.Size = new System.Drawing.Size(166, 391);
            this.lstUsers.TabIndex = 0;
            this.lstUsers.SelectedIndexChanged += new System.EventHandler(this.lstUsers_SelectedIndexChanged);
            // 
            // grbGroups
            // 
            this.grbGroups.Controls.Add(this.txtGroupName);
            this.grbGroups.Controls.Add(this.lstGroups);
            this.grbGroups.Dock = System.Windows.Forms.DockStyle.Left;
            this.grbGroups.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.grbGroups.Location = new System.Drawing.Point(143, 51);
            this.grbGroups.Name = "grbGroups";
            this.grbGroups.Size = new System.Drawing.Size(172, 419);
            this.grbGroups.TabIndex = 4;
            this.grbGroups.TabStop = false;
            this.grbGroups.Text = "Groups";
            // 
            // txtGroupName
            // 
            this.txtGroupName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.txtGroupName.Location = new System.Drawing.Point(23, 36);
            this.txtGroupName.Name = "txtGroupName";
            this.txtGroupName.Size = new System.Drawing.Size(100, 22);
            this.txtGroupName.TabIndex = 1;
            this.txtGroupName.Visible = false;
            // 
            // lstGroups
            // 
            this.lstGroups.AllowColumnReorder = true;
            this.lstGroups.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstGroups.ContextMenuStrip = this.contextMenuGroups;
            this.lstGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstGroups.DoubleClickActivation = true;
            this.lstGroups.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.lstGroups.FullRowSelect = true;
            this.lstGroups.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstGroups.Location = new System.Drawing.Point(3, 25);
            this.lstGroups.MultiSelect = false;
            this.lstGroups.Name = "lstGroups";
            this.lstGroups.ShowItemToolTips = true;
            this.lstGroups.Size = new System.Drawing.Size(166, 391);
            this.lstGroups.TabIndex = 0;
            this.lstGroups.UseCompatibleStateImageBehavior = false;
            this.lstGroups.View = System.Windows.Forms.View.Details;
            this.lstGroups.SubItemClicked += new Fentevo.CustomComponents.SubItemEventHandler(this.lstGroups_SubItemClicked);
            this.lstGroups.SubItemEndEditing += new Fentevo.CustomComponents.SubItemEndEditingEventHandler(this.lstGroups_SubItemEndEditing);
            this.lstGroups.SelectedIndexChanged += new System.EventHandler(this.lstGroups_SelectedIndexChanged);
            // 
            // contextMenuGroups
            // 
            this.contextMenuGroups.Name = "contextMenuGroups";
            this.contextMenuGroups.Size = new System.Drawing.Size(61, 4);
            // 
            // grbPlaces
            // 
            this.grbPlaces.Controls.Add(this.lstPlaces);
            this.grbPlaces.Dock = System.Windows.Forms.DockStyle.Left;
            this.grbPlaces.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.grbPlaces.Location = new System.Drawing.Point(3, 51);
            this.grbPlaces.Name = "grbPlaces";
            this.grbPlaces.Size = new System.Drawing.Size(140, 419);
            this.grbPlaces.TabIndex = 1;
            this.grbPlaces.TabStop = false;
            this.grbPlaces.Text = "Places";
            // 
            // lstPlaces
            // 
            this.lstPlaces.AllowDrop = true;
            this.lstPlaces.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstPlaces.DisplayMember = "Name";
            this.lstPlaces.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstPlaces.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lstPlaces.FormattingEnabled = true;
            this.lstPlaces.ItemHeight = 16;
            this.lstPlaces.Location = new System.Drawing.Point(3, 25);
            this.lstPlaces.Name = "lstPlaces";
            this.lstPlaces.Size = new System.Drawing.Size(134, 391);
            this.lstPlaces.TabIndex = 0;
            // 
            // pnlUsersButtons
            // 
            this.pnlUsersButtons.Controls.Add(this.btnSendTables);
            this.pnlUsersButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlUsersButtons.Location = new System.Drawing.Point(3, 3);
            this.pnlUsersButtons.Name = "pnlUsersButtons";
            this.pnlUsersButtons.Size = new System.Drawing.Size(881, 48);
            this.pnlUsersButtons.TabIndex = 2;
            // 
            // btnSendTables
            // 
            this.btnSendTables.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSendTables.ImageKey = "(none)";
            this.btnSendTables.ImageList = this.imagesButtons;
            this.btnSendTables.Location = new System.Drawing.Point(748, 3);
            this.btnSendTables.Name = "btnSendTables";
            this.btnSendTables.Size = new System.Drawing.Size(118, 40);
            this.btnSendTables.TabIndex = 4;
            this.btnSendTables.Text = "Send tables";
            this.btnSendTables.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSendTables.UseVisualStyleBackColor = true;
            this.btnSendTables.Click += new System.EventHandler(this.btnSendTables_Click);
            // 
            // tabMonitor
            // 
            this.tabMonitor.Controls.Add(this.dataGridHardwareEvents);
            this.tabMonitor.Controls.Add(this.pnlButtons);
            this.tabMonitor.Controls.Add(this.pnlFilters);
            this.tabMonitor.ImageIndex = 2;
            this.tabMonitor.Location = new System.Drawing.Point(4, 49);
            this.tabMonitor.Name = "tabMonitor";
            this.tabMonitor.Padding = new System.Windows.Forms.Padding(3);
            this.tabMonitor.Size = new System.Drawing.Size(887, 473);
            this.tabMonitor.TabIndex = 2;
            this.tabMonitor.Text = "View events";
            this.tabMonitor.UseVisualStyleBackColor = true;
            // 
            // dataGridHardwareEvents
            // 
            this.dataGridHardwareEvents.AllowUserToAddRows = false;
            this.dataGridHardwareEvents.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridHardwareEvents.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridHardwareEvents.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridHardwareEvents.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvColumnTime,
            this.dgvColumnUser,
            this.dgvColumnCard,
            this.dgvColumnPlace,
            this.dgvColumnEventName});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridHardwareEvents.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridHardwareEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridHardwareEvents.Location = new System.Drawing.Point(3, 55);
            this.dataGridHardwareEvents.Name = "dataGridHardwareEvents";
            this.dataGridHardwareEvents.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridHardwareEvents.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridHardwareEvents.RowHeadersVisible = false;
            this.dataGridHardwareEvents.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridHardwareEvents.Size = new System.Drawing.Size(731, 415);
            this.dataGridHardwareEvents.TabIndex = 2;
            // 
            // dgvColumnTime
            // 
            this.dgvColumnTime.HeaderText = "Time";
            this.dgvColumnTime.Name = "dgvColumnTime";
            this.dgvColumnTime.ReadOnly = true;
            // 
            // dgvColumnUser
            // 
            this.dgvColumnUser.HeaderText = "User";
            this.dgvColumnUser.Name = "dgvColumnUser";
            this.dgvColumnUser.ReadOnly = true;
            this.dgvColumnUser.Width = 200;
            // 
            // dgvColumnCard
            // 
            this.dgvColumnCard.HeaderText = "Card";
            this.dgvColumnCard.Name = "dgvColumnCard";
            this.dgvColumnCard.ReadOnly = true;
            // 
            // dgvColumnPlace
            // 
            this.dgvColumnPlace.HeaderText = "Place";
            this.dgvColumnPlace.Name = "dgvColumnPlace";
            this.dgvColumnPlace.ReadOnly = true;
            this.dgvColumnPlace.Width = 200;
            // 
            // dgvColumnEventName
            // 
            this.dgvColumnEventName.HeaderText = "Event";
            this.dgvColumnEventName.Name = "dgvColumnEventName";
            this.dgvColumnEventName.ReadOnly = true;
            this.dgvColumnEventName.Width = 200;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnPrintReport);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlButtons.Location = new System.Drawing.Point(734, 55);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(150, 415);
            this.pnlButtons.TabIndex = 1;
            // 
            // btnPrintReport
            // 
            this.btnPrintReport.Location = new System.Drawing.Point(18, 18);
            this.btnPrintReport.Name = "btnPrintReport";
            this.btnPrintReport.Size = new System.Drawing.Size(118, 40);
            this.btnPrintReport.TabIndex = 0;
            this.btnPrintReport.Text = "Print report";
            this.btnPrintReport.UseVisualStyleBackColor = true;
            this.btnPrintReport.Click += new System.EventHandler(this.btnPrintReport_Click);
            // 
            // pnlFilters
            // 
            this.pnlFilters.Controls.Add(this.chkLiveEvents);
            this.pnlFilters.Controls.Add(this.lblUsersFilter);
            this.pnlFilters.Controls.Add(this.cmbSelectedUsers);
            this.pnlFilters.Controls.Add(this.btnNextEventsPeriod);
            this.pnlFilters.Controls.Add(this.btnPreviousEventsPeriod);
            this.pnlFilters.Controls.Add(this.ddlEventsPeriod);
            this.pnlFilters.Controls.Add(this.lblFilterData);
            this.pnlFilters.Controls.Add(this.datePickerTo);
            this.pnlFilters.Controls.Add(this.datePickerFrom);
            this.pnlFilters.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFilters.Location = new System.Drawing.Point(3, 3);
            this.pnlFilters.Name = "pnlFilters";
            this.pnlFilters.Size = new System.Drawing.Size(881, 52);
            this.pnlFilters.TabIndex = 0;
            // 
            // chkLiveEvents
            // 
            this.chkLiveEvents.AutoSize = true;
            this.chkLiveEvents.Location = new System.Drawing.Point(5, 7);
            this.chkLiveEvents.Name = "chkLiveEvents";
            this.chkLiveEvents.Size = new System.Drawing.Size(107, 17);
            this.chkLiveEvents.TabIndex = 8;
            this.chkLiveEvents.Text = "Show live events";
            this.chkLiveEvents.UseVisualStyleBackColor = true;
            this.chkLiveEvents.CheckedChanged += new System.EventHandler(this.chkLiveEvents_CheckedChanged);
            // 
            // lblUsersFilter
            // 
            this.lblUsersFilter.AutoSize = true;
            this.lblUsersFilter.Location = new System.Drawing.Point(512, 8);
            this.lblUsersFilter.Name = "lblUsersFilter";
            this.lblUsersFilter.Size = new System.Drawing.Size(56, 13);
            this.lblUsersFilter.TabIndex = 7;
            this.lblUsersFilter.Text = "Users filter";
            // 
            // cmbSelectedUsers
            // 
            checkBoxProperties1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmbSelectedUsers.CheckBoxProperties = checkBoxProperties1;
            this.cmbSelectedUsers.DisplayMemberSingleItem = "";
            this.cmbSelectedUsers.FormattingEnabled = true;
            this.cmbSelectedUsers.Location = new System.Drawing.Point(515, 28);
            this.cmbSelectedUsers.Name = "cmbSelectedUsers";
            this.cmbSelectedUsers.Size = new System.Drawing.Size(361, 21);
            this.cmbSelectedUsers.TabIndex = 6;
            this.cmbSelectedUsers.TextChanged += new System.EventHandler(this.cmbSelectedUsers_TextChanged);
            // 
            // btnNextEventsPeriod
            // 
            this.btnNextEventsPeriod.Location = new System.Drawing.Point(382, 27);
            this.btnNextEventsPeriod.Name = "btnNextEventsPeriod";
            this.btnNextEventsPeriod.Size = new System.Drawing.Size(56, 23);
            this.btnNextEventsPeriod.TabIndex = 5;
            this.btnNextEventsPeriod.Text = "Next";
            this.btnNextEventsPeriod.UseVisualStyleBackColor = true;
            this.btnNextEventsPeriod.Click += new System.EventHandler(this.btnPreviousEventsPeriod_Click);
            // 
            // btnPreviousEventsPeriod
            // 
            this.btnPreviousEventsPeriod.Location = new System.Drawing.Point(382, 3);
            this.btnPreviousEventsPeriod.Name = "btnPreviousEventsPeriod";
            this.btnPreviousEventsPeriod.Size = new System.Drawing.Size(56, 23);
            this.btnPreviousEventsPeriod.TabIndex = 4;
            this.btnPreviousEventsPeriod.Text = "Previous";
            this.btnPreviousEventsPeriod.UseVisualStyleBackColor = true;
            this.btnPreviousEventsPeriod.Click += new System.EventHandler(this.btnPreviousEventsPeriod_Click);
            // 
            // ddlEventsPeriod
            // 
            this.ddlEventsPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlEventsPeriod.FormattingEnabled = true;
            this.ddlEventsPeriod.Items.AddRange(new object[] {
            "Month",
            "Week",
            "Day",
            "Custom"});
            this.ddlEventsPeriod.Location = new System.Drawing.Point(166, 25);
            this.ddlEventsPeriod.Name = "ddlEventsPeriod";
            this.ddlEventsPeriod.Size = new System.Drawing.Size(121, 21);
            this.ddlEventsPeriod.TabIndex = 3;
            this.ddlEventsPeriod.SelectedIndexChanged += new System.EventHandler(this.ddlEventsPeriod_SelectedIndexChanged);
            // 
            // lblFilterData
            // 
            this.lblFilterData.AutoSize = true;
            this.lblFilterData.Location = new System.Drawing.Point(163, 8);
            this.lblFilterData.Name = "lblFilterData";
            this.lblFilterData.Size = new System.Drawing.Size(62, 13);
            this.lblFilterData.TabIndex = 2;
            this.lblFilterData.Text = "Period filter:";
            // 
            // datePickerTo
            // 
            this.datePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.datePickerTo.Location = new System.Drawing.Point(293, 26);
            this.datePickerTo.Name = "datePickerTo";
            this.datePickerTo.Size = new System.Drawing.Size(83, 20);
            this.datePickerTo.TabIndex = 1;
            this.datePickerTo.ValueChanged += new System.EventHandler(this.datePicker_ValueChanged);
            // 
            // datePickerFrom
            // 
            this.datePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.datePickerFrom.Location = new System.Drawing.Point(293, 2);
            this.datePickerFrom.Name = "datePickerFrom";
            this.datePickerFrom.Size = new System.Drawing.Size(83, 20);
            this.datePickerFrom.TabIndex = 0;
            this.datePickerFrom.ValueChanged += new System.EventHandler(this.datePicker_ValueChanged);
            // 
            // imagesTabMenu
            // 
            this.imagesTabMenu.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesTabMenu.ImageStream")));
            this.imagesTabMenu.TransparentColor = System.Drawing.Color.Transparent;
            this.imagesTabMenu.Images.SetKeyName(0, "hardware128.png");
            this.imagesTabMenu.Images.SetKeyName(1, "Users128.png");
            this.imagesTabMenu.Images.SetKeyName(2, "monitor128.png");
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tssStatusLine});
            this.statusStrip1.Location = new System.Drawing.Point(0, 550);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(895, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tssStatusLine
            // 
            this.tssStatusLine.AutoSize = false;
            this.tssStatusLine.Name = "tssStatusLine";
            this.tssStatusLine.Size = new System.Drawing.Size(500, 17);
            this.tssStatusLine.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timerShowLiveEvents
            // 
            this.timerShowLiveEvents.Interval = 500;
            this.timerShowLiveEvents.Tick += new System.EventHandler(this.timerShowLiveEvents_Tick);
            // 
            // timerHardwareStatus
            // 
            this.timerHardwareStatus.Interval = 1500;
            this.timerHardwareStatus.Tick += new System.EventHandler(this.timerHardwareStatus_Tick);
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(895, 24);
            this.mainMenu.TabIndex = 2;
            this.mainMenu.Text = "menuStrip1";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // Blocker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(895, 572);
            this.Controls.Add(this.tabContainer);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.mainMenu);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenu;
            this.Name = "Blocker";
            this.Text = "Fentevo Blocker";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Blocker_FormClosing);
            this.tabContainer.ResumeLayout(false);
            this.tabHardware.ResumeLayout(false);
            this.pnlHardwareContainer.ResumeLayout(false);
            this.pnlHwButtonsRight.ResumeLayout(false);
            this.pnlHwCommData.ResumeLayout(false);
            this.pnlCommUSBParams.ResumeLayout(false);
            this.pnlCommUSBParams.PerformLayout();
            this.pnlCommNetParams.ResumeLayout(false);
            this.pnlCommNetParams.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTCPPort)).EndInit();
            this.pnlCommSerialParams.ResumeLayout(false);
            this.pnlCommSerialParams.PerformLayout();
            this.pnlCommTypeSelect.ResumeLayout(false);
            this.pnlCommTypeSelect.PerformLayout();
            this.groupBoxCommunicationType.ResumeLayout(false);
            this.groupBoxCommunicationType.PerformLayout();
            this.grbReaderData.ResumeLayout(false);
            this.grbReaderData.PerformLayout();
            this.grbDirection.ResumeLayout(false);
            this.grbDirection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDoorNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudReaderNumber)).EndInit();
            this.grbControllerData.ResumeLayout(false);
            this.grbControllerData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAlarmIn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOpenFor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOpenIn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudControlerAddress)).EndInit();
            this.pnlHwControllerTree.ResumeLayout(false);
            this.tabUsers.ResumeLayout(false);
            this.pnlUsersButtonsRight.ResumeLayout(false);
            this.grbUserData.ResumeLayout(false);
            this.grbUserData.PerformLayout();
            this.grbUsers.ResumeLayout(false);
            this.grbGroups.ResumeLayout(false);
            this.grbGroups.PerformLayout();
            this.grbPlaces.ResumeLayout(false);
            this.pnlUsersButtons.ResumeLayout(false);
            this.tabMonitor.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridHardwareEvents)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.pnlFilters.ResumeLayout(false);
            this.pnlFilters.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
