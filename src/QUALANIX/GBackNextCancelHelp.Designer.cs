namespace QUALANIX
{

    partial class GBackNextCancelHelp
    {
        private System.ComponentModel.Container components = null;

        #region Override of UserContol.Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
		this.HelpBtn = new System.Windows.Forms.Button();
		this.CancelBtn = new System.Windows.Forms.Button();
		this.NextBtn = new System.Windows.Forms.Button();
		this.BackBtn = new System.Windows.Forms.Button();
		this.OkBtn = new System.Windows.Forms.Button();
		this.SaveBtn = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// HelpBtn
		// 
		this.HelpBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
		this.HelpBtn.Location = new System.Drawing.Point(428, 4);
		this.HelpBtn.Name = "HelpBtn";
		this.HelpBtn.Size = new System.Drawing.Size(77, 23);
		this.HelpBtn.TabIndex = 0;
		this.HelpBtn.Text = "Help";
		this.HelpBtn.Click += new System.EventHandler(this.HelpBtn_Click);
		// 
		// CancelBtn
		// 
		this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
		this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.CancelBtn.Location = new System.Drawing.Point(352, 4);
		this.CancelBtn.Name = "CancelBtn";
		this.CancelBtn.Size = new System.Drawing.Size(77, 23);
		this.CancelBtn.TabIndex = 0;
		this.CancelBtn.Text = "Cancel";
		this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
		// 
		// NextBtn
		// 
		this.NextBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
		this.NextBtn.Location = new System.Drawing.Point(272, 4);
		this.NextBtn.Name = "NextBtn";
		this.NextBtn.Size = new System.Drawing.Size(77, 23);
		this.NextBtn.TabIndex = 0;
		this.NextBtn.Text = "Next >";
		this.NextBtn.Click += new System.EventHandler(this.NextBtn_Click);
		// 
		// BackBtn
		// 
		this.BackBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
		this.BackBtn.Location = new System.Drawing.Point(192, 4);
		this.BackBtn.Name = "BackBtn";
		this.BackBtn.Size = new System.Drawing.Size(77, 23);
		this.BackBtn.TabIndex = 0;
		this.BackBtn.Text = "< Back ";
		this.BackBtn.Click += new System.EventHandler(this.BackBtn_Click);
		// 
		// OkBtn
		// 
		this.OkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
		this.OkBtn.Location = new System.Drawing.Point(272, 4);
		this.OkBtn.Name = "OkBtn";
		this.OkBtn.Size = new System.Drawing.Size(77, 23);
		this.OkBtn.TabIndex = 1;
		this.OkBtn.Text = "Ok";
		this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
		// 
		// SaveBtn
		// 
		this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
		this.SaveBtn.Location = new System.Drawing.Point(8, 4);
		this.SaveBtn.Name = "SaveBtn";
		this.SaveBtn.Size = new System.Drawing.Size(77, 23);
		this.SaveBtn.TabIndex = 2;
		this.SaveBtn.Text = "Save Report";
		this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
		// 
		// GBackNextCancelHelp
		// 
		this.BackColor = System.Drawing.Color.LightSteelBlue;
		this.Controls.Add(this.SaveBtn);
		this.Controls.Add(this.OkBtn);
		this.Controls.Add(this.BackBtn);
		this.Controls.Add(this.NextBtn);
		this.Controls.Add(this.CancelBtn);
		this.Controls.Add(this.HelpBtn);
		this.Name = "GBackNextCancelHelp";
		this.Size = new System.Drawing.Size(512, 30);
		this.ResumeLayout(false);
	}
        #endregion
    }
}
