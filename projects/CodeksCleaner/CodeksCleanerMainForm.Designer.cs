namespace CodeksCleaner
{
  partial class CodeksCleanerMainForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeksCleanerMainForm));
      this.btnClean = new System.Windows.Forms.Button();
      this.btnSave = new System.Windows.Forms.Button();
      this.lblCleanOlderThen = new System.Windows.Forms.Label();
      this.lblDays = new System.Windows.Forms.Label();
      this.chbCleanOldEventsPictures = new System.Windows.Forms.CheckBox();
      this.chbCleanOldReports = new System.Windows.Forms.CheckBox();
      this.chbCleanLogs = new System.Windows.Forms.CheckBox();
      this.nudLogs = new System.Windows.Forms.NumericUpDown();
      this.chbCleanFdVisitors = new System.Windows.Forms.CheckBox();
      this.nudReports = new System.Windows.Forms.NumericUpDown();
      this.lblDays1 = new System.Windows.Forms.Label();
      this.nudEventPics = new System.Windows.Forms.NumericUpDown();
      this.lblDays2 = new System.Windows.Forms.Label();
      this.nudCleanFdVisitors = new System.Windows.Forms.NumericUpDown();
      this.lblDays3 = new System.Windows.Forms.Label();
      this.nudAnonimiseFdVisitors = new System.Windows.Forms.NumericUpDown();
      this.label1 = new System.Windows.Forms.Label();
      this.chbAnonimiseFdVisitors = new System.Windows.Forms.CheckBox();
      this.nudOldEvents = new System.Windows.Forms.NumericUpDown();
      this.label2 = new System.Windows.Forms.Label();
      this.chbCleanOldEvents = new System.Windows.Forms.CheckBox();
      this.nudLunchData = new System.Windows.Forms.NumericUpDown();
      this.label3 = new System.Windows.Forms.Label();
      this.chbCleanLunchData = new System.Windows.Forms.CheckBox();
      this.chbAnonymizeDeletedUsers = new System.Windows.Forms.CheckBox();
      this.chbRemoveDeletedUsers = new System.Windows.Forms.CheckBox();
      this.chbStopService = new System.Windows.Forms.CheckBox();
      this.nudCleanTraceMessagesAfter = new System.Windows.Forms.NumericUpDown();
      this.label4 = new System.Windows.Forms.Label();
      this.chbCleanTrceMessages = new System.Windows.Forms.CheckBox();
      this.nudGeneratedExports = new System.Windows.Forms.NumericUpDown();
      this.label5 = new System.Windows.Forms.Label();
      this.chbCleanGeneratedExports = new System.Windows.Forms.CheckBox();
      this.chbCleanCrmMailContent = new System.Windows.Forms.CheckBox();
      this.nudCleanCrmMailContent = new System.Windows.Forms.NumericUpDown();
      this.label6 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.nudLogs)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudReports)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudEventPics)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudCleanFdVisitors)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudAnonimiseFdVisitors)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudOldEvents)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudLunchData)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudCleanTraceMessagesAfter)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudGeneratedExports)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudCleanCrmMailContent)).BeginInit();
      this.SuspendLayout();
      // 
      // btnClean
      // 
      this.btnClean.Location = new System.Drawing.Point(209, 368);
      this.btnClean.Name = "btnClean";
      this.btnClean.Size = new System.Drawing.Size(75, 23);
      this.btnClean.TabIndex = 5;
      this.btnClean.Text = "Clean now!";
      this.btnClean.UseVisualStyleBackColor = true;
      this.btnClean.Click += new System.EventHandler(this.btnClean_Click);
      // 
      // btnSave
      // 
      this.btnSave.Location = new System.Drawing.Point(112, 368);
      this.btnSave.Name = "btnSave";
      this.btnSave.Size = new System.Drawing.Size(75, 23);
      this.btnSave.TabIndex = 9;
      this.btnSave.Text = "Save";
      this.btnSave.UseVisualStyleBackColor = true;
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // lblCleanOlderThen
      // 
      this.lblCleanOlderThen.Location = new System.Drawing.Point(237, 47);
      this.lblCleanOlderThen.Name = "lblCleanOlderThen";
      this.lblCleanOlderThen.Size = new System.Drawing.Size(95, 20);
      this.lblCleanOlderThen.TabIndex = 11;
      this.lblCleanOlderThen.Text = "Clean older then";
      // 
      // lblDays
      // 
      this.lblDays.AutoSize = true;
      this.lblDays.Location = new System.Drawing.Point(303, 72);
      this.lblDays.Name = "lblDays";
      this.lblDays.Size = new System.Drawing.Size(29, 13);
      this.lblDays.TabIndex = 12;
      this.lblDays.Text = "days";
      // 
      // chbCleanOldEventsPictures
      // 
      this.chbCleanOldEventsPictures.AutoSize = true;
      this.chbCleanOldEventsPictures.Location = new System.Drawing.Point(7, 119);
      this.chbCleanOldEventsPictures.Name = "chbCleanOldEventsPictures";
      this.chbCleanOldEventsPictures.Size = new System.Drawing.Size(145, 17);
      this.chbCleanOldEventsPictures.TabIndex = 16;
      this.chbCleanOldEventsPictures.Text = "Clean old events pictures";
      this.chbCleanOldEventsPictures.UseVisualStyleBackColor = true;
      // 
      // chbCleanOldReports
      // 
      this.chbCleanOldReports.AutoSize = true;
      this.chbCleanOldReports.Location = new System.Drawing.Point(7, 96);
      this.chbCleanOldReports.Name = "chbCleanOldReports";
      this.chbCleanOldReports.Size = new System.Drawing.Size(105, 17);
      this.chbCleanOldReports.TabIndex = 15;
      this.chbCleanOldReports.Text = "Clean old reports";
      this.chbCleanOldReports.UseVisualStyleBackColor = true;
      // 
      // chbCleanLogs
      // 
      this.chbCleanLogs.AutoSize = true;
      this.chbCleanLogs.Location = new System.Drawing.Point(7, 73);
      this.chbCleanLogs.Name = "chbCleanLogs";
      this.chbCleanLogs.Size = new System.Drawing.Size(75, 17);
      this.chbCleanLogs.TabIndex = 14;
      this.chbCleanLogs.Text = "Clean logs";
      this.chbCleanLogs.UseVisualStyleBackColor = true;
      // 
      // nudLogs
      // 
      this.nudLogs.Location = new System.Drawing.Point(240, 70);
      this.nudLogs.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudLogs.Name = "nudLogs";
      this.nudLogs.Size = new System.Drawing.Size(49, 20);
      this.nudLogs.TabIndex = 17;
      this.nudLogs.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // chbCleanFdVisitors
      // 
      this.chbCleanFdVisitors.AutoSize = true;
      this.chbCleanFdVisitors.Location = new System.Drawing.Point(7, 165);
      this.chbCleanFdVisitors.Name = "chbCleanFdVisitors";
      this.chbCleanFdVisitors.Size = new System.Drawing.Size(138, 17);
      this.chbCleanFdVisitors.TabIndex = 18;
      this.chbCleanFdVisitors.Text = "Clean Frontdesk visitors";
      this.chbCleanFdVisitors.UseVisualStyleBackColor = true;
      // 
      // nudReports
      // 
      this.nudReports.Location = new System.Drawing.Point(240, 95);
      this.nudReports.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudReports.Name = "nudReports";
      this.nudReports.Size = new System.Drawing.Size(49, 20);
      this.nudReports.TabIndex = 20;
      this.nudReports.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // lblDays1
      // 
      this.lblDays1.AutoSize = true;
      this.lblDays1.Location = new System.Drawing.Point(303, 97);
      this.lblDays1.Name = "lblDays1";
      this.lblDays1.Size = new System.Drawing.Size(29, 13);
      this.lblDays1.TabIndex = 19;
      this.lblDays1.Text = "days";
      // 
      // nudEventPics
      // 
      this.nudEventPics.Location = new System.Drawing.Point(240, 118);
      this.nudEventPics.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudEventPics.Name = "nudEventPics";
      this.nudEventPics.Size = new System.Drawing.Size(49, 20);
      this.nudEventPics.TabIndex = 22;
      this.nudEventPics.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // lblDays2
      // 
      this.lblDays2.AutoSize = true;
      this.lblDays2.Location = new System.Drawing.Point(303, 120);
      this.lblDays2.Name = "lblDays2";
      this.lblDays2.Size = new System.Drawing.Size(29, 13);
      this.lblDays2.TabIndex = 21;
      this.lblDays2.Text = "days";
      // 
      // nudCleanFdVisitors
      // 
      this.nudCleanFdVisitors.Location = new System.Drawing.Point(240, 164);
      this.nudCleanFdVisitors.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudCleanFdVisitors.Name = "nudCleanFdVisitors";
      this.nudCleanFdVisitors.Size = new System.Drawing.Size(49, 20);
      this.nudCleanFdVisitors.TabIndex = 24;
      this.nudCleanFdVisitors.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // lblDays3
      // 
      this.lblDays3.AutoSize = true;
      this.lblDays3.Location = new System.Drawing.Point(303, 166);
      this.lblDays3.Name = "lblDays3";
      this.lblDays3.Size = new System.Drawing.Size(29, 13);
      this.lblDays3.TabIndex = 23;
      this.lblDays3.Text = "days";
      // 
      // nudAnonimiseFdVisitors
      // 
      this.nudAnonimiseFdVisitors.Location = new System.Drawing.Point(240, 187);
      this.nudAnonimiseFdVisitors.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudAnonimiseFdVisitors.Name = "nudAnonimiseFdVisitors";
      this.nudAnonimiseFdVisitors.Size = new System.Drawing.Size(49, 20);
      this.nudAnonimiseFdVisitors.TabIndex = 27;
      this.nudAnonimiseFdVisitors.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(303, 189);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(29, 13);
      this.label1.TabIndex = 26;
      this.label1.Text = "days";
      // 
      // chbAnonimiseFdVisitors
      // 
      this.chbAnonimiseFdVisitors.AutoSize = true;
      this.chbAnonimiseFdVisitors.Location = new System.Drawing.Point(7, 188);
      this.chbAnonimiseFdVisitors.Name = "chbAnonimiseFdVisitors";
      this.chbAnonimiseFdVisitors.Size = new System.Drawing.Size(162, 17);
      this.chbAnonimiseFdVisitors.TabIndex = 25;
      this.chbAnonimiseFdVisitors.Text = "Anonymize Frontdesk visitors";
      this.chbAnonimiseFdVisitors.UseVisualStyleBackColor = true;
      // 
      // nudOldEvents
      // 
      this.nudOldEvents.Location = new System.Drawing.Point(240, 141);
      this.nudOldEvents.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudOldEvents.Name = "nudOldEvents";
      this.nudOldEvents.Size = new System.Drawing.Size(49, 20);
      this.nudOldEvents.TabIndex = 30;
      this.nudOldEvents.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(303, 143);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(29, 13);
      this.label2.TabIndex = 29;
      this.label2.Text = "days";
      // 
      // chbCleanOldEvents
      // 
      this.chbCleanOldEvents.AutoSize = true;
      this.chbCleanOldEvents.Location = new System.Drawing.Point(7, 142);
      this.chbCleanOldEvents.Name = "chbCleanOldEvents";
      this.chbCleanOldEvents.Size = new System.Drawing.Size(105, 17);
      this.chbCleanOldEvents.TabIndex = 28;
      this.chbCleanOldEvents.Text = "Clean old events";
      this.chbCleanOldEvents.UseVisualStyleBackColor = true;
      // 
      // nudLunchData
      // 
      this.nudLunchData.Location = new System.Drawing.Point(240, 210);
      this.nudLunchData.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudLunchData.Name = "nudLunchData";
      this.nudLunchData.Size = new System.Drawing.Size(49, 20);
      this.nudLunchData.TabIndex = 33;
      this.nudLunchData.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(303, 212);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(29, 13);
      this.label3.TabIndex = 32;
      this.label3.Text = "days";
      // 
      // chbCleanLunchData
      // 
      this.chbCleanLunchData.AutoSize = true;
      this.chbCleanLunchData.Location = new System.Drawing.Point(7, 211);
      this.chbCleanLunchData.Name = "chbCleanLunchData";
      this.chbCleanLunchData.Size = new System.Drawing.Size(110, 17);
      this.chbCleanLunchData.TabIndex = 31;
      this.chbCleanLunchData.Text = "Clean Lunch data";
      this.chbCleanLunchData.UseVisualStyleBackColor = true;
      // 
      // chbAnonymizeDeletedUsers
      // 
      this.chbAnonymizeDeletedUsers.AutoSize = true;
      this.chbAnonymizeDeletedUsers.Location = new System.Drawing.Point(7, 303);
      this.chbAnonymizeDeletedUsers.Name = "chbAnonymizeDeletedUsers";
      this.chbAnonymizeDeletedUsers.Size = new System.Drawing.Size(143, 17);
      this.chbAnonymizeDeletedUsers.TabIndex = 34;
      this.chbAnonymizeDeletedUsers.Text = "Anonymize deleted users";
      this.chbAnonymizeDeletedUsers.UseVisualStyleBackColor = true;
      // 
      // chbRemoveDeletedUsers
      // 
      this.chbRemoveDeletedUsers.AutoSize = true;
      this.chbRemoveDeletedUsers.Location = new System.Drawing.Point(7, 326);
      this.chbRemoveDeletedUsers.Name = "chbRemoveDeletedUsers";
      this.chbRemoveDeletedUsers.Size = new System.Drawing.Size(202, 17);
      this.chbRemoveDeletedUsers.TabIndex = 37;
      this.chbRemoveDeletedUsers.Text = "Remove deleted users from database";
      this.chbRemoveDeletedUsers.UseVisualStyleBackColor = true;
      // 
      // chbStopService
      // 
      this.chbStopService.AutoSize = true;
      this.chbStopService.Location = new System.Drawing.Point(7, 12);
      this.chbStopService.Name = "chbStopService";
      this.chbStopService.Size = new System.Drawing.Size(277, 17);
      this.chbStopService.TabIndex = 38;
      this.chbStopService.Text = "Stop Codeks service before cleaning and restart after";
      this.chbStopService.UseVisualStyleBackColor = true;
      // 
      // nudCleanTraceMessagesAfter
      // 
      this.nudCleanTraceMessagesAfter.Location = new System.Drawing.Point(240, 232);
      this.nudCleanTraceMessagesAfter.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudCleanTraceMessagesAfter.Name = "nudCleanTraceMessagesAfter";
      this.nudCleanTraceMessagesAfter.Size = new System.Drawing.Size(49, 20);
      this.nudCleanTraceMessagesAfter.TabIndex = 41;
      this.nudCleanTraceMessagesAfter.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(303, 235);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(29, 13);
      this.label4.TabIndex = 40;
      this.label4.Text = "days";
      // 
      // chbCleanTrceMessages
      // 
      this.chbCleanTrceMessages.AutoSize = true;
      this.chbCleanTrceMessages.Location = new System.Drawing.Point(7, 234);
      this.chbCleanTrceMessages.Name = "chbCleanTrceMessages";
      this.chbCleanTrceMessages.Size = new System.Drawing.Size(130, 17);
      this.chbCleanTrceMessages.TabIndex = 39;
      this.chbCleanTrceMessages.Text = "Clean trace messages";
      this.chbCleanTrceMessages.UseVisualStyleBackColor = true;
      // 
      // nudGeneratedExports
      // 
      this.nudGeneratedExports.Location = new System.Drawing.Point(240, 256);
      this.nudGeneratedExports.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudGeneratedExports.Name = "nudGeneratedExports";
      this.nudGeneratedExports.Size = new System.Drawing.Size(49, 20);
      this.nudGeneratedExports.TabIndex = 44;
      this.nudGeneratedExports.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(303, 258);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(29, 13);
      this.label5.TabIndex = 43;
      this.label5.Text = "days";
      // 
      // chbCleanGeneratedExports
      // 
      this.chbCleanGeneratedExports.AutoSize = true;
      this.chbCleanGeneratedExports.Location = new System.Drawing.Point(7, 257);
      this.chbCleanGeneratedExports.Name = "chbCleanGeneratedExports";
      this.chbCleanGeneratedExports.Size = new System.Drawing.Size(141, 17);
      this.chbCleanGeneratedExports.TabIndex = 42;
      this.chbCleanGeneratedExports.Text = "Clean generated exports";
      this.chbCleanGeneratedExports.UseVisualStyleBackColor = true;
      // 
      // chbCleanCrmMailContent
      // 
      this.chbCleanCrmMailContent.AutoSize = true;
      this.chbCleanCrmMailContent.Location = new System.Drawing.Point(7, 280);
      this.chbCleanCrmMailContent.Name = "chbCleanCrmMailContent";
      this.chbCleanCrmMailContent.Size = new System.Drawing.Size(141, 17);
      this.chbCleanCrmMailContent.TabIndex = 45;
      this.chbCleanCrmMailContent.Text = "Clean CRM unconnected emails";
      this.chbCleanCrmMailContent.UseVisualStyleBackColor = true;
      // 
      // nudCleanCrmMailContent
      // 
      this.nudCleanCrmMailContent.Location = new System.Drawing.Point(240, 280);
      this.nudCleanCrmMailContent.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.nudCleanCrmMailContent.Name = "nudCleanCrmMailContent";
      this.nudCleanCrmMailContent.Size = new System.Drawing.Size(49, 20);
      this.nudCleanCrmMailContent.TabIndex = 46;
      this.nudCleanCrmMailContent.Value = new decimal(new int[] { 730, 0, 0, 0 });
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(303, 280);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(29, 13);
      this.label6.TabIndex = 47;
      this.label6.Text = "days";
      // 
      // CodeksCleanerMainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(399, 424);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.nudCleanCrmMailContent);
      this.Controls.Add(this.chbCleanCrmMailContent);
      this.Controls.Add(this.nudGeneratedExports);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.chbCleanGeneratedExports);
      this.Controls.Add(this.nudCleanTraceMessagesAfter);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.chbCleanTrceMessages);
      this.Controls.Add(this.chbStopService);
      this.Controls.Add(this.chbRemoveDeletedUsers);
      this.Controls.Add(this.chbAnonymizeDeletedUsers);
      this.Controls.Add(this.nudLunchData);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.chbCleanLunchData);
      this.Controls.Add(this.nudOldEvents);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.chbCleanOldEvents);
      this.Controls.Add(this.nudAnonimiseFdVisitors);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.chbAnonimiseFdVisitors);
      this.Controls.Add(this.nudCleanFdVisitors);
      this.Controls.Add(this.lblDays3);
      this.Controls.Add(this.nudEventPics);
      this.Controls.Add(this.lblDays2);
      this.Controls.Add(this.nudReports);
      this.Controls.Add(this.lblDays1);
      this.Controls.Add(this.chbCleanFdVisitors);
      this.Controls.Add(this.nudLogs);
      this.Controls.Add(this.chbCleanOldEventsPictures);
      this.Controls.Add(this.chbCleanOldReports);
      this.Controls.Add(this.chbCleanLogs);
      this.Controls.Add(this.lblDays);
      this.Controls.Add(this.lblCleanOlderThen);
      this.Controls.Add(this.btnSave);
      this.Controls.Add(this.btnClean);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "CodeksCleanerMainForm";
      this.Text = "CodeksCleaner";
      ((System.ComponentModel.ISupportInitialize)(this.nudLogs)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudReports)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudEventPics)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudCleanFdVisitors)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudAnonimiseFdVisitors)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudOldEvents)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudLunchData)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudCleanTraceMessagesAfter)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudGeneratedExports)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nudCleanCrmMailContent)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button btnClean;
    private System.Windows.Forms.Button btnSave;
    private System.Windows.Forms.Label lblCleanOlderThen;
    private System.Windows.Forms.Label lblDays;
    private System.Windows.Forms.CheckBox chbCleanOldEventsPictures;
    private System.Windows.Forms.CheckBox chbCleanOldReports;
    private System.Windows.Forms.CheckBox chbCleanLogs;
    private System.Windows.Forms.NumericUpDown nudLogs;
    private System.Windows.Forms.CheckBox chbCleanFdVisitors;
    private System.Windows.Forms.NumericUpDown nudReports;
    private System.Windows.Forms.Label lblDays1;
    private System.Windows.Forms.NumericUpDown nudEventPics;
    private System.Windows.Forms.Label lblDays2;
    private System.Windows.Forms.NumericUpDown nudCleanFdVisitors;
    private System.Windows.Forms.Label lblDays3;
    private System.Windows.Forms.NumericUpDown nudAnonimiseFdVisitors;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox chbAnonimiseFdVisitors;
    private System.Windows.Forms.NumericUpDown nudOldEvents;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.CheckBox chbCleanOldEvents;
    private System.Windows.Forms.NumericUpDown nudLunchData;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.CheckBox chbCleanLunchData;
    private System.Windows.Forms.CheckBox chbAnonymizeDeletedUsers;
    private System.Windows.Forms.CheckBox chbRemoveDeletedUsers;
    private System.Windows.Forms.CheckBox chbStopService;
    private System.Windows.Forms.NumericUpDown nudCleanTraceMessagesAfter;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.CheckBox chbCleanTrceMessages;
    private System.Windows.Forms.NumericUpDown nudGeneratedExports;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.CheckBox chbCleanGeneratedExports;
    private System.Windows.Forms.CheckBox chbCleanCrmMailContent;
    private System.Windows.Forms.NumericUpDown nudCleanCrmMailContent;
    private System.Windows.Forms.Label label6;
  }
}
