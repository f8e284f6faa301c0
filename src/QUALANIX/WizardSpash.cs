/*
 * Welcome screen of the wizard: the constructor hides Back and relabels Next to "Begin >". The
 * "Show welcome screen" checkbox stores its inverse in global.options.SkipWizardDataLoadWelcome.
 * DoScreenAutoNextResponse hands that shared option back to the base screen, so the flag set here
 * governs this screen's auto-next response.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	public class WizardSpash : QUALANIX.GWizardScreen 
	{
		private System.Windows.Forms.CheckBox ShowOnStartup;
		private System.Windows.Forms.PictureBox WizardImage;
		private System.Windows.Forms.Label Heading;
		private System.Windows.Forms.Label Line1;
		private System.Windows.Forms.Label Line3;
		private System.Windows.Forms.Label Line2;
		private System.Windows.Forms.Label Line4SelectFile;
		private System.Windows.Forms.Label Line5SpecifyMapping;
		private System.Windows.Forms.Label Line6LoadData;
		private System.Windows.Forms.Label Line9ProgressDescription;
		private System.Windows.Forms.Label Line7SpecifyOptions;
		private System.Windows.Forms.Label Line8GenerateReport;
		private System.Windows.Forms.Label Line10ReportWizard;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public WizardSpash()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			helpPage = Help.Welcome_to_the_Quality_Indicators_Wizard;
			// Set default screen values
			this.Buttons.BackBtn.Visible = false;
			this.Buttons.NextBtn.Text = "Begin >";

			// This screen has no info to collect.
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WizardSpash));
            this.ShowOnStartup = new System.Windows.Forms.CheckBox();
            this.WizardImage = new System.Windows.Forms.PictureBox();
            this.Line1 = new System.Windows.Forms.Label();
            this.Heading = new System.Windows.Forms.Label();
            this.Line3 = new System.Windows.Forms.Label();
            this.Line2 = new System.Windows.Forms.Label();
            this.Line9ProgressDescription = new System.Windows.Forms.Label();
            this.Line4SelectFile = new System.Windows.Forms.Label();
            this.Line5SpecifyMapping = new System.Windows.Forms.Label();
            this.Line6LoadData = new System.Windows.Forms.Label();
            this.Line7SpecifyOptions = new System.Windows.Forms.Label();
            this.Line8GenerateReport = new System.Windows.Forms.Label();
            this.Line10ReportWizard = new System.Windows.Forms.Label();
            this.WorkArea.SuspendLayout();
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Name = "ProgressPanel";
            this.ProgressPanel.Size = new System.Drawing.Size(144, 520);
            // 
            // WorkArea
            // 
            this.WorkArea.Controls.Add(this.Line10ReportWizard);
            this.WorkArea.Controls.Add(this.Line8GenerateReport);
            this.WorkArea.Controls.Add(this.Line7SpecifyOptions);
            this.WorkArea.Controls.Add(this.Line6LoadData);
            this.WorkArea.Controls.Add(this.Line5SpecifyMapping);
            this.WorkArea.Controls.Add(this.Line4SelectFile);
            this.WorkArea.Controls.Add(this.Line9ProgressDescription);
            this.WorkArea.Controls.Add(this.Line2);
            this.WorkArea.Controls.Add(this.Line3);
            this.WorkArea.Controls.Add(this.WizardImage);
            this.WorkArea.Controls.Add(this.ShowOnStartup);
            this.WorkArea.Controls.Add(this.Line1);
            this.WorkArea.Controls.Add(this.Heading);
            this.WorkArea.DockPadding.Bottom = 32;
            this.WorkArea.DockPadding.Top = 46;
            this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WorkArea.Name = "WorkArea";
            this.WorkArea.Size = new System.Drawing.Size(680, 520);
            // 
            // Buttons
            // 
            this.Buttons.Location = new System.Drawing.Point(0, 568);
            this.Buttons.Name = "Buttons";
            this.Buttons.Size = new System.Drawing.Size(818, 32);
            // 
            // Banner
            // 
            this.Banner.Name = "Banner";
            this.Banner.Size = new System.Drawing.Size(2848, 46);
            // 
            // ShowOnStartup
            // 
            this.ShowOnStartup.Checked = true;
            this.ShowOnStartup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowOnStartup.Location = new System.Drawing.Point(120, 456);
            this.ShowOnStartup.Name = "ShowOnStartup";
            this.ShowOnStartup.Size = new System.Drawing.Size(144, 48);
            this.ShowOnStartup.TabIndex = 16;
            this.ShowOnStartup.Text = "Show welcome screen";
            this.ShowOnStartup.CheckedChanged += new System.EventHandler(this.ShowOnStartup_CheckedChanged);
            // 
            // WizardImage
            // 
            this.WizardImage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.WizardImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.WizardImage.Image = ((System.Drawing.Image)(resources.GetObject("WizardImage.Image")));
            this.WizardImage.Location = new System.Drawing.Point(416, 0);
            this.WizardImage.Name = "WizardImage";
            this.WizardImage.Size = new System.Drawing.Size(256, 520);
            this.WizardImage.TabIndex = 14;
            this.WizardImage.TabStop = false;
            // 
            // Line1
            // 
            this.Line1.Location = new System.Drawing.Point(40, 88);
            this.Line1.Name = "Line1";
            this.Line1.Size = new System.Drawing.Size(360, 16);
            this.Line1.TabIndex = 15;
            this.Line1.Text = "This wizard will guide you through all the steps necessary";
            // 
            // Heading
            // 
            this.Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Heading.Location = new System.Drawing.Point(40, 32);
            this.Heading.Name = "Heading";
            this.Heading.Size = new System.Drawing.Size(336, 24);
            this.Heading.TabIndex = 10;
            this.Heading.Text = "Welcome to Quality Indicators Wizard";
            // 
            // Line3
            // 
            this.Line3.Location = new System.Drawing.Point(40, 152);
            this.Line3.Name = "Line3";
            this.Line3.Size = new System.Drawing.Size(304, 16);
            this.Line3.TabIndex = 17;
            this.Line3.Text = "You will go through the following steps:";
            // 
            // Line2
            // 
            this.Line2.Location = new System.Drawing.Point(40, 112);
            this.Line2.Name = "Line2";
            this.Line2.Size = new System.Drawing.Size(352, 16);
            this.Line2.TabIndex = 18;
            this.Line2.Text = "to load, analyze, and report on Quality Indicators data.";
            // 
            // Line9ProgressDescription
            // 
            this.Line9ProgressDescription.Location = new System.Drawing.Point(24, 304);
            this.Line9ProgressDescription.Name = "Line9ProgressDescription";
            this.Line9ProgressDescription.Size = new System.Drawing.Size(368, 56);
            this.Line9ProgressDescription.TabIndex = 19;
            this.Line9ProgressDescription.Text = "The screen list to the left lets you track where you are in the process.  At each" +
                " step, you may go back to previous pages to make changes.";
            // 
            // Line4SelectFile
            // 
            this.Line4SelectFile.Location = new System.Drawing.Point(88, 176);
            this.Line4SelectFile.Name = "Line4SelectFile";
            this.Line4SelectFile.Size = new System.Drawing.Size(176, 16);
            this.Line4SelectFile.TabIndex = 20;
            this.Line4SelectFile.Text = "Select and Check File";
            // 
            // Line5SpecifyMapping
            // 
            this.Line5SpecifyMapping.Location = new System.Drawing.Point(88, 200);
            this.Line5SpecifyMapping.Name = "Line5SpecifyMapping";
            this.Line5SpecifyMapping.Size = new System.Drawing.Size(216, 16);
            this.Line5SpecifyMapping.TabIndex = 21;
            this.Line5SpecifyMapping.Text = "Specify Data Mappings";
            // 
            // Line6LoadData
            // 
            this.Line6LoadData.Location = new System.Drawing.Point(88, 224);
            this.Line6LoadData.Name = "Line6LoadData";
            this.Line6LoadData.Size = new System.Drawing.Size(216, 16);
            this.Line6LoadData.TabIndex = 22;
            this.Line6LoadData.Text = "Load Data";
            // 
            // Line7SpecifyOptions
            // 
            this.Line7SpecifyOptions.Location = new System.Drawing.Point(88, 248);
            this.Line7SpecifyOptions.Name = "Line7SpecifyOptions";
            this.Line7SpecifyOptions.Size = new System.Drawing.Size(216, 16);
            this.Line7SpecifyOptions.TabIndex = 23;
            this.Line7SpecifyOptions.Text = "Specify Reporting Options";
            // 
            // Line8GenerateReport
            // 
            this.Line8GenerateReport.Location = new System.Drawing.Point(88, 272);
            this.Line8GenerateReport.Name = "Line8GenerateReport";
            this.Line8GenerateReport.Size = new System.Drawing.Size(216, 16);
            this.Line8GenerateReport.TabIndex = 24;
            this.Line8GenerateReport.Text = "Perform Analysis";
            // 
            // Line10ReportWizard
            // 
            this.Line10ReportWizard.Location = new System.Drawing.Point(24, 384);
            this.Line10ReportWizard.Name = "Line10ReportWizard";
            this.Line10ReportWizard.Size = new System.Drawing.Size(368, 56);
            this.Line10ReportWizard.TabIndex = 25;
            this.Line10ReportWizard.Text = "After this wizard completes, you may run the Report Wizard as many times as you w" +
                "ish to generate rate reports with different options.";
            // 
            // WizardSpash
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(818, 600);
            this.Name = "WizardSpash";
            this.Text = "Quality Indicators Wizard";
            this.WorkArea.ResumeLayout(false);

		}
		#endregion
		
		private void ShowOnStartup_CheckedChanged(object sender, System.EventArgs e)
		{
			// Inverted on purpose: checked (show) stores false, unchecked stores true.
			global.options.SkipWizardDataLoadWelcome  = ! this.ShowOnStartup.Checked;			

		}

		public override bool DoScreenAutoNextResponse()
		{
			// Reads the stored option, not the checkbox; the option is written only when the box
			// changes, so an untouched box leaves any earlier value in place.
			return (global.options.SkipWizardDataLoadWelcome);
		}

	}
}
