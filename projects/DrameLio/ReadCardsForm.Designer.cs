namespace DrameLio
{
	partial class ReadCardsForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadCardsForm));
			this.lblSelectPlace = new System.Windows.Forms.Label();
			this.ddlSelectedPlace = new System.Windows.Forms.ComboBox();
			this.lblUser = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.chkContinious = new System.Windows.Forms.CheckBox();
			this.lblCard = new System.Windows.Forms.Label();
			this.txtCard = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.chkAutoSave = new System.Windows.Forms.CheckBox();
			this.timerCheckCards = new System.Windows.Forms.Timer(this.components);
			this.txtReadCardsList = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// lblSelectPlace
			// 
			this.lblSelectPlace.AutoSize = true;
			this.lblSelectPlace.Location = new System.Drawing.Point(5, 25);
			this.lblSelectPlace.Name = "lblSelectPlace";
			this.lblSelectPlace.Size = new System.Drawing.Size(191, 13);
			this.lblSelectPlace.TabIndex = 0;
			this.lblSelectPlace.Text = "Select place where  you will read cards";
			// 
			// ddlSelectedPlace
			// 
			this.ddlSelectedPlace.DisplayMember = "Name";
			this.ddlSelectedPlace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlSelectedPlace.FormattingEnabled = true;
			this.ddlSelectedPlace.Location = new System.Drawing.Point(235, 22);
			this.ddlSelectedPlace.Name = "ddlSelectedPlace";
			this.ddlSelectedPlace.Size = new System.Drawing.Size(185, 21);
			this.ddlSelectedPlace.TabIndex = 1;
			// 
			// lblUser
			// 
			this.lblUser.Location = new System.Drawing.Point(-2, 49);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(59, 19);
			this.lblUser.TabIndex = 2;
			this.lblUser.Text = "User";
			this.lblUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtUser
			// 
			this.txtUser.Enabled = false;
			this.txtUser.Location = new System.Drawing.Point(63, 49);
			this.txtUser.Name = "txtUser";
			this.txtUser.ReadOnly = true;
			this.txtUser.Size = new System.Drawing.Size(152, 20);
			this.txtUser.TabIndex = 3;
			// 
			// chkContinious
			// 
			this.chkContinious.AutoSize = true;
			this.chkContinious.Location = new System.Drawing.Point(63, 75);
			this.chkContinious.Name = "chkContinious";
			this.chkContinious.Size = new System.Drawing.Size(117, 17);
			this.chkContinious.TabIndex = 4;
			this.chkContinious.Text = "Continuous reading";
			this.chkContinious.UseVisualStyleBackColor = true;
			this.chkContinious.CheckedChanged += new System.EventHandler(this.chkContinious_CheckedChanged);
			// 
			// lblCard
			// 
			this.lblCard.Location = new System.Drawing.Point(5, 136);
			this.lblCard.Name = "lblCard";
			this.lblCard.Size = new System.Drawing.Size(52, 19);
			this.lblCard.TabIndex = 5;
			this.lblCard.Text = "Card";
			this.lblCard.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtCard
			// 
			this.txtCard.Enabled = false;
			this.txtCard.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.txtCard.Location = new System.Drawing.Point(63, 128);
			this.txtCard.Name = "txtCard";
			this.txtCard.ReadOnly = true;
			this.txtCard.Size = new System.Drawing.Size(152, 29);
			this.txtCard.TabIndex = 6;
			this.txtCard.TextChanged += new System.EventHandler(this.txtCard_TextChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(128, 179);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(221, 179);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 8;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// chkAutoSave
			// 
			this.chkAutoSave.AutoSize = true;
			this.chkAutoSave.Location = new System.Drawing.Point(63, 98);
			this.chkAutoSave.Name = "chkAutoSave";
			this.chkAutoSave.Size = new System.Drawing.Size(74, 17);
			this.chkAutoSave.TabIndex = 9;
			this.chkAutoSave.Text = "Auto save";
			this.chkAutoSave.UseVisualStyleBackColor = true;
			// 
			// timerCheckCards
			// 
			this.timerCheckCards.Interval = 500;
			this.timerCheckCards.Tick += new System.EventHandler(this.timerCheckCards_Tick);
			// 
			// txtReadCardsList
			// 
			this.txtReadCardsList.Location = new System.Drawing.Point(235, 49);
			this.txtReadCardsList.Multiline = true;
			this.txtReadCardsList.Name = "txtReadCardsList";
			this.txtReadCardsList.ReadOnly = true;
			this.txtReadCardsList.Size = new System.Drawing.Size(185, 124);
			this.txtReadCardsList.TabIndex = 10;
			// 
			// ReadCardsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(432, 214);
			this.Controls.Add(this.txtReadCardsList);
			this.Controls.Add(this.chkAutoSave);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txtCard);
			this.Controls.Add(this.lblCard);
			this.Controls.Add(this.chkContinious);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.ddlSelectedPlace);
			this.Controls.Add(this.lblSelectPlace);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ReadCardsForm";
			this.Text = "Read user cards";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReadCardsForm_FormClosing);
			this.Load += new System.EventHandler(this.ReadCardsForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblSelectPlace;
		private System.Windows.Forms.ComboBox ddlSelectedPlace;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.CheckBox chkContinious;
		private System.Windows.Forms.Label lblCard;
		private System.Windows.Forms.TextBox txtCard;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.CheckBox chkAutoSave;
		private System.Windows.Forms.Timer timerCheckCards;
		private System.Windows.Forms.RichTextBox txtReadCardsList;
	}
}
