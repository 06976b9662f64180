namespace CodeksServiceManager
{
    partial class frmChangeStatisticType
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
            this.clbStatistics = new System.Windows.Forms.CheckedListBox();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.btnChange = new System.Windows.Forms.Button();
            this.dtpChangeDate = new System.Windows.Forms.DateTimePicker();
            this.lChangeDate = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // clbStatistics
            // 
            this.clbStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clbStatistics.CheckOnClick = true;
            this.clbStatistics.FormattingEnabled = true;
            this.clbStatistics.Location = new System.Drawing.Point(12, 12);
            this.clbStatistics.Name = "clbStatistics";
            this.clbStatistics.Size = new System.Drawing.Size(776, 394);
            this.clbStatistics.TabIndex = 0;
            this.clbStatistics.ThreeDCheckBoxes = true;
            this.clbStatistics.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbStatistics_ItemCheck);
            // 
            // pbProgress
            // 
            this.pbProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbProgress.Location = new System.Drawing.Point(12, 412);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(515, 23);
            this.pbProgress.TabIndex = 1;
            // 
            // btnChange
            // 
            this.btnChange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnChange.Location = new System.Drawing.Point(713, 412);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(75, 23);
            this.btnChange.TabIndex = 3;
            this.btnChange.Text = "Change";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // dtpChangeDate
            // 
            this.dtpChangeDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpChangeDate.CustomFormat = "";
            this.dtpChangeDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpChangeDate.Location = new System.Drawing.Point(607, 415);
            this.dtpChangeDate.MinDate = new System.DateTime(2012, 1, 1, 0, 0, 0, 0);
            this.dtpChangeDate.Name = "dtpChangeDate";
            this.dtpChangeDate.Size = new System.Drawing.Size(100, 20);
            this.dtpChangeDate.TabIndex = 2;
            this.dtpChangeDate.Value = new System.DateTime(2012, 1, 1, 0, 0, 0, 0);
            // 
            // lChangeDate
            // 
            this.lChangeDate.AutoSize = true;
            this.lChangeDate.Location = new System.Drawing.Point(533, 417);
            this.lChangeDate.Name = "lChangeDate";
            this.lChangeDate.Size = new System.Drawing.Size(68, 13);
            this.lChangeDate.TabIndex = 4;
            this.lChangeDate.Text = "Change date";
            // 
            // frmChangeStatisticType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 447);
            this.Controls.Add(this.lChangeDate);
            this.Controls.Add(this.dtpChangeDate);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.clbStatistics);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "frmChangeStatisticType";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Change statistic type";
            this.Load += new System.EventHandler(this.frmChangeStatisticType_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckedListBox clbStatistics;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Button btnChange;
        private System.Windows.Forms.DateTimePicker dtpChangeDate;
        private System.Windows.Forms.Label lChangeDate;
    }
}
