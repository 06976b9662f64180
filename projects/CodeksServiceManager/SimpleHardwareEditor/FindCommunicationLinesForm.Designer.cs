namespace CodeksServiceManager.SimpleHardwareEditor
{
    partial class FindCommunicationLinesForm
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

        private void InitializeComponent()
        {
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnSelect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lstDiscoveredCommLines = new System.Windows.Forms.ListView();
            this.colTransport = new System.Windows.Forms.ColumnHeader();
            this.colAddress = new System.Windows.Forms.ColumnHeader();
            this.colPort = new System.Windows.Forms.ColumnHeader();
            this.pnlSearchProgress = new System.Windows.Forms.Panel();
            this.lslSearchInProgress = new System.Windows.Forms.Label();
            this.searchProgressBar = new System.Windows.Forms.ProgressBar();
            this.btnSearchAgain = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            this.pnlSearchProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 236);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(419, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnSearchAgain);
            this.pnlButtons.Controls.Add(this.btnSelect);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 170);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(419, 66);
            this.pnlButtons.TabIndex = 2;
            // 
            // btnSelect
            // 
            this.btnSelect.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnSelect.Location = new System.Drawing.Point(155, 17);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(95, 29);
            this.btnSelect.TabIndex = 3;
            this.btnSelect.Text = "Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(269, 17);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(95, 29);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lstDiscoveredCommLines
            // 
            this.lstDiscoveredCommLines.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colTransport,
            this.colAddress,
            this.colPort});
            this.lstDiscoveredCommLines.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstDiscoveredCommLines.FullRowSelect = true;
            this.lstDiscoveredCommLines.GridLines = true;
            this.lstDiscoveredCommLines.Location = new System.Drawing.Point(0, 0);
            this.lstDiscoveredCommLines.MultiSelect = false;
            this.lstDiscoveredCommLines.Name = "lstDiscoveredCommLines";
            this.lstDiscoveredCommLines.ShowItemToolTips = true;
            this.lstDiscoveredCommLines.Size = new System.Drawing.Size(419, 170);
            this.lstDiscoveredCommLines.TabIndex = 3;
            this.lstDiscoveredCommLines.UseCompatibleStateImageBehavior = false;
            this.lstDiscoveredCommLines.View = System.Windows.Forms.View.Details;
            this.lstDiscoveredCommLines.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstDiscoveredCommLines_MouseDoubleClick);
            // 
            // colTransport
            // 
            this.colTransport.Text = "Transport";
            this.colTransport.Width = 113;
            // 
            // colAddress
            // 
            this.colAddress.Text = "Address";
            this.colAddress.Width = 142;
            // 
            // colPort
            // 
            this.colPort.Text = "Port";
            this.colPort.Width = 141;
            // 
            // pnlSearchProgress
            // 
            this.pnlSearchProgress.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlSearchProgress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSearchProgress.Controls.Add(this.lslSearchInProgress);
            this.pnlSearchProgress.Controls.Add(this.searchProgressBar);
            this.pnlSearchProgress.Location = new System.Drawing.Point(37, 44);
            this.pnlSearchProgress.Name = "pnlSearchProgress";
            this.pnlSearchProgress.Size = new System.Drawing.Size(340, 100);
            this.pnlSearchProgress.TabIndex = 4;
            // 
            // lslSearchInProgress
            // 
            this.lslSearchInProgress.AutoSize = true;
            this.lslSearchInProgress.Location = new System.Drawing.Point(12, 19);
            this.lslSearchInProgress.Name = "lslSearchInProgress";
            this.lslSearchInProgress.Size = new System.Drawing.Size(104, 13);
            this.lslSearchInProgress.TabIndex = 1;
            this.lslSearchInProgress.Text = "Search in progress...";
            // 
            // searchProgressBar
            // 
            this.searchProgressBar.Location = new System.Drawing.Point(15, 53);
            this.searchProgressBar.Name = "searchProgressBar";
            this.searchProgressBar.Size = new System.Drawing.Size(311, 23);
            this.searchProgressBar.TabIndex = 0;
            // 
            // btnSearchAgain
            // 
            this.btnSearchAgain.Location = new System.Drawing.Point(37, 17);
            this.btnSearchAgain.Name = "btnSearchAgain";
            this.btnSearchAgain.Size = new System.Drawing.Size(95, 29);
            this.btnSearchAgain.TabIndex = 4;
            this.btnSearchAgain.Text = "Search again";
            this.btnSearchAgain.UseVisualStyleBackColor = true;
            this.btnSearchAgain.Click += new System.EventHandler(this.btnSearchAgain_Click);
            // 
            // FindCommunicationLinesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(419, 258);
            this.Controls.Add(this.pnlSearchProgress);
            this.Controls.Add(this.lstDiscoveredCommLines);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.statusStrip1);
            this.Name = "FindCommunicationLinesForm";
            this.Text = "Fentevo Communications search";
            this.Shown += new System.EventHandler(this.FindCommunicationLinesForm_Shown);
            this.pnlButtons.ResumeLayout(false);
            this.pnlSearchProgress.ResumeLayout(false);
            this.pnlSearchProgress.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ListView lstDiscoveredCommLines;
        private System.Windows.Forms.ColumnHeader colTransport;
        private System.Windows.Forms.ColumnHeader colAddress;
        private System.Windows.Forms.ColumnHeader colPort;
        private System.Windows.Forms.Panel pnlSearchProgress;
        private System.Windows.Forms.Label lslSearchInProgress;
        private System.Windows.Forms.ProgressBar searchProgressBar;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Button btnSearchAgain;
    }
}
