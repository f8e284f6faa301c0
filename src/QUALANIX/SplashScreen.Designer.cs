namespace QUALANIX
{
  partial class SplashScreen
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
	private System.ComponentModel.Container components = null;
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
		if( disposing && components != null )
        {
        	components.Dispose();
        }
		base.Dispose( disposing );
    }
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SplashScreen));
		this.ShowAtStartup = new System.Windows.Forms.CheckBox();
		this.QI_Description = new System.Windows.Forms.Label();
		this.QI_Start_Instructions = new System.Windows.Forms.Label();
		this.QI_Start_Link = new System.Windows.Forms.LinkLabel();
		this.CloseButton = new System.Windows.Forms.Button();
		this.QUALANIX_Logo = new System.Windows.Forms.PictureBox();
		this.QUALANIX_Panel = new System.Windows.Forms.Panel();
		this.QualityIndicators_Logo = new System.Windows.Forms.PictureBox();
		this.OBNERIA_Logo = new System.Windows.Forms.PictureBox();
		this.QUALANIX_Panel.SuspendLayout();
		this.SuspendLayout();
		// 
		// ShowAtStartup
		// 
		this.ShowAtStartup.Checked = true;
		this.ShowAtStartup.CheckState = System.Windows.Forms.CheckState.Checked;
		this.ShowAtStartup.Location = new System.Drawing.Point(16, 304);
		this.ShowAtStartup.Name = "ShowAtStartup";
		this.ShowAtStartup.Size = new System.Drawing.Size(144, 24);
		this.ShowAtStartup.TabIndex = 1;
		this.ShowAtStartup.Text = "Show at startup";
		this.ShowAtStartup.CheckedChanged += new System.EventHandler(this.ShowAtStartup_CheckedChanged);
		// 
		// QI_Description
		// 
		this.QI_Description.Location = new System.Drawing.Point(16, 136);
		this.QI_Description.Name = "QI_Description";
		this.QI_Description.Size = new System.Drawing.Size(160, 80);
		this.QI_Description.TabIndex = 3;
		this.QI_Description.Text = "The QUALANIX QIs use hospital administrative data to highlight potential quality conc" +
			"erns, identify areas that need further study and investigation, and track change" +
			"s over time.";
		this.QI_Description.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// QI_Start_Instructions
		// 
		this.QI_Start_Instructions.Location = new System.Drawing.Point(16, 232);
		this.QI_Start_Instructions.Name = "QI_Start_Instructions";
		this.QI_Start_Instructions.Size = new System.Drawing.Size(184, 32);
		this.QI_Start_Instructions.TabIndex = 4;
		this.QI_Start_Instructions.Text = "To start using the QI application on your data start the wizard below";
		// 
		// QI_Start_Link
		// 
		this.QI_Start_Link.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.QI_Start_Link.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
		this.QI_Start_Link.Location = new System.Drawing.Point(16, 272);
		this.QI_Start_Link.Name = "QI_Start_Link";
		this.QI_Start_Link.Size = new System.Drawing.Size(168, 16);
		this.QI_Start_Link.TabIndex = 5;
		this.QI_Start_Link.TabStop = true;
		this.QI_Start_Link.Text = "Run Quality Indicators Wizard";
		this.QI_Start_Link.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.QI_Start_Link_LinkClicked);
		// 
		// CloseButton
		// 
		this.CloseButton.BackColor = System.Drawing.Color.Azure;
		this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.CloseButton.Location = new System.Drawing.Point(216, 304);
		this.CloseButton.Name = "CloseButton";
		this.CloseButton.TabIndex = 6;
		this.CloseButton.Text = "Close";
		// 
		// QUALANIX_Logo
		// 
		this.QUALANIX_Logo.Image = ((System.Drawing.Image)(resources.GetObject("QUALANIX_Logo.Image")));
		this.QUALANIX_Logo.Location = new System.Drawing.Point(0, 0);
		this.QUALANIX_Logo.Name = "QUALANIX_Logo";
		this.QUALANIX_Logo.Size = new System.Drawing.Size(304, 88);
		this.QUALANIX_Logo.TabIndex = 7;
		this.QUALANIX_Logo.TabStop = false;
		// 
		// QUALANIX_Panel
		// 
		this.QUALANIX_Panel.BackColor = System.Drawing.Color.PowderBlue;
		this.QUALANIX_Panel.Controls.Add(this.QUALANIX_Logo);
		this.QUALANIX_Panel.Location = new System.Drawing.Point(0, 0);
		this.QUALANIX_Panel.Name = "QUALANIX_Panel";
		this.QUALANIX_Panel.Size = new System.Drawing.Size(312, 88);
		this.QUALANIX_Panel.TabIndex = 10;
		// 
		// QualityIndicators_Logo
		// 
		this.QualityIndicators_Logo.Image = ((System.Drawing.Image)(resources.GetObject("QualityIndicators_Logo.Image")));
		this.QualityIndicators_Logo.Location = new System.Drawing.Point(8, 96);
		this.QualityIndicators_Logo.Name = "QualityIndicators_Logo";
		this.QualityIndicators_Logo.Size = new System.Drawing.Size(224, 32);
		this.QualityIndicators_Logo.TabIndex = 11;
		this.QualityIndicators_Logo.TabStop = false;
		// 
		// OBNERIA_Logo
		// 
		this.OBNERIA_Logo.Image = ((System.Drawing.Image)(resources.GetObject("OBNERIA_Logo.Image")));
		this.OBNERIA_Logo.Location = new System.Drawing.Point(192, 136);
		this.OBNERIA_Logo.Name = "OBNERIA_Logo";
		this.OBNERIA_Logo.Size = new System.Drawing.Size(104, 104);
		this.OBNERIA_Logo.TabIndex = 12;
		this.OBNERIA_Logo.TabStop = false;
		// 
		// SplashScreen
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.BackColor = System.Drawing.Color.Azure;
		this.ClientSize = new System.Drawing.Size(306, 338);
		this.Controls.Add(this.QualityIndicators_Logo);
		this.Controls.Add(this.QUALANIX_Panel);
		this.Controls.Add(this.CloseButton);
		this.Controls.Add(this.QI_Start_Link);
		this.Controls.Add(this.QI_Start_Instructions);
		this.Controls.Add(this.QI_Description);
		this.Controls.Add(this.ShowAtStartup);
		this.Controls.Add(this.OBNERIA_Logo);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.MaximizeBox = false;
		this.Name = "SplashScreen";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "QUALANIX Welcome";
		this.QUALANIX_Panel.ResumeLayout(false);
		this.ResumeLayout(false);
	}
    private System.Windows.Forms.Label QI_Description;
    private System.Windows.Forms.PictureBox QUALANIX_Logo;
    private System.Windows.Forms.PictureBox QualityIndicators_Logo;
    private System.Windows.Forms.PictureBox OBNERIA_Logo;
    private System.Windows.Forms.CheckBox ShowAtStartup;
    private System.Windows.Forms.Label QI_Start_Instructions;
    private System.Windows.Forms.LinkLabel QI_Start_Link;
    private System.Windows.Forms.Button CloseButton;
    private System.Windows.Forms.Panel QUALANIX_Panel;
  }
}
