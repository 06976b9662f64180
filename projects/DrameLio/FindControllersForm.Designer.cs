using System.Windows.Forms;

namespace DrameLio {
  partial class FindControllersForm {
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindControllersForm));
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.pnlButtons = new System.Windows.Forms.Panel();
      this.btnSearchAgain = new Button();
      this.btnCancel = new Button();
      this.btnAddAll = new Button();
      this.btnAddSelected = new Button();
      this.lstDiscoveredControllers = new System.Windows.Forms.ListView();
      this.colAddress =
          new System.Windows.Forms.ColumnHeader();
      this.colModel =
          new System.Windows.Forms.ColumnHeader();
      this.colVersion = new System.Windows.Forms.ColumnHeader();
      this.pnlSearchProgress =
          new System.Windows.Forms.Panel();
      this.lslSearchInProgress =
          new System.Windows.Forms.Label();
      this.searchProgressBar =
          new System.Windows.Forms.ProgressBar();
      this.pnlButtons.SuspendLayout();
      this.pnlSearchProgress.SuspendLayout();
      this.SuspendLayout();
      // 
      // statusStrip1
      // 
      this.statusStrip1.Location = new System.Drawing.Point(0, 288);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(400, 22);
      this.statusStrip1.TabIndex = 0;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // pnlButtons
      // 
 
      this.pnlButtons.Controls.Add(this.btnSearchAgain);
      this.pnlButtons.Controls.Add(this.btnCancel);
      this.pnlButtons.Controls.Add(this.btnAddAll);
      this.pnlButtons.Controls.Add(this.btnAddSelected);
      this.pnlButtons.Dock =
          System.Windows.Forms.DockStyle.Bottom;
      this.pnlButtons.Location = new System.Drawing.Point(0, 222);
      this.pnlButtons.Name = "pnlButtons";
      this.pnlButtons.Size = new System.Drawing.Size(400, 66);
      this.pnlButtons.TabIndex = 1;
      // 
      // btnSearchAgain
      // 
      this.btnSearchAgain.Location = new System.Drawing.Point(198, 18);
      this.btnSearchAgain.Name = "btnSearchAgain";
      this.btnSearchAgain.Size = new System.Drawing.Size(80, 29);
      this.btnSearchAgain.TabIndex = 4;
      this.btnSearchAgain.Text = "Search Again";
      this.btnSearchAgain.UseVisualStyleBackColor = true;
      this.btnSearchAgain.Click += new System.EventHandler(this.btnSearchAgain_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(311, 18);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(77, 29);
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // btnAddAll
      // 
      this.btnAddAll.Location = new System.Drawing.Point(110, 18);
      this.btnAddAll.Name = "btnAddAll";
      this.btnAddAll.Size = new System.Drawing.Size(78, 29);
      this.btnAddAll.TabIndex = 1;
      this.btnAddAll.Text = "Add all";
      this.btnAddAll.UseVisualStyleBackColor = true;
      this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
      // 
      // btnAddSelected
      // 
      this.btnAddSelected.Location = new System.Drawing.Point(22, 18);
      this.btnAddSelected.Name = "btnAddSelected";
      this.btnAddSelected.Size = new System.Drawing.Size(82, 29);
      this.btnAddSelected.TabIndex = 0;
      this.btnAddSelected.Text = "Add selected";
      this.btnAddSelected.UseVisualStyleBackColor = true;
      this.btnAddSelected.Click += new System.EventHandler(this.btnAddSelected_Click);
      // 
      // lstDiscoveredControllers
      // 
      this.lstDiscoveredControllers.Columns.AddRange(
          new ColumnHeader[] {
            this.colModel, this.colAddress, this.colVersion });
      this.lstDiscoveredControllers.Dock =
          System.Windows.Forms.DockStyle.Fill;
      this.lstDiscoveredControllers.FullRowSelect = true;
      this.lstDiscoveredControllers.GridLines = true;
      this.lstDiscoveredControllers.Location =
          new System.Drawing.Point(0, 0);
      this.lstDiscoveredControllers.Name =
          "lstDiscoveredControllers";
      this.lstDiscoveredControllers.Size =
          new System.Drawing.Size(400, 222);
      this.lstDiscoveredControllers.TabIndex = 2;
      this.lstDiscoveredControllers.UseCompatibleStateImageBehavior = false;
      this.lstDiscoveredControllers.View =
          System.Windows.Forms.View.Details;
      // 
      // colModel
      // 
      this.colModel.Text = "Model";
      this.colModel.Width = 113;
      // 
      // colAddress
      // 
      this.colAddress.Text = "Address";
      this.colAddress.Width = 142;
      // 
      // colVersion
      // 
      this.colVersion.Text = "Version";
      this.colVersion.Width = 141;
      // 
      // pnlSearchProgress
      // 
      this.pnlSearchProgress.BackColor =
          System.Drawing.SystemColors.ControlLightLight;
      this.pnlSearchProgress.BorderStyle =
          System.Windows.Forms.BorderStyle.FixedSingle;
      this.pnlSearchProgress.Controls.Add(
          this.lslSearchInProgress);
      this.pnlSearchProgress.Controls.Add(
          this.searchProgressBar);
      this.pnlSearchProgress.Location =
          new System.Drawing.Point(26, 76);
      this.pnlSearchProgress.Name = "pnlSearchProgress";
      this.pnlSearchProgress.Size =
          new System.Drawing.Size(340, 100);
      this.pnlSearchProgress.TabIndex = 3;
      // 
      // lslSearchInProgress
      // 
      this.lslSearchInProgress.AutoSize = true;
      this.lslSearchInProgress.Location =
          new System.Drawing.Point(12, 19);
      this.lslSearchInProgress.Name = "lslSearchInProgress";
      this.lslSearchInProgress.Size = new System.Drawing.Size(149, 13);
      this.lslSearchInProgress.TabIndex = 1;
      this.lslSearchInProgress.Text =
          "Controller search in progress...";
      // 
      // searchProgressBar
      // 
      this.searchProgressBar.Location = new System.Drawing.Point(15, 53);
      this.searchProgressBar.Name = "searchProgressBar";
      this.searchProgressBar.Size = new System.Drawing.Size(311, 23);
      this.searchProgressBar.TabIndex = 0;
      // 
      // FindControllersForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode =
          System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(400, 310);
      this.Controls.Add(this.pnlSearchProgress);
      this.Controls.Add(this.lstDiscoveredControllers);
      this.Controls.Add(this.pnlButtons);
      this.Controls.Add(this.statusStrip1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "FindControllersForm";
      this.Text = "Fentevo controller search";
      this.Shown +=
          new System.EventHandler(this.FindControllersForm_Shown);
      this.pnlButtons.ResumeLayout(false);
      this.pnlSearchProgress.ResumeLayout(false);
      this.pnlSearchProgress.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
