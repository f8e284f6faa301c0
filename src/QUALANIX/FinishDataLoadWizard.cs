/*
 * Closing screen of the data load wizard. The constructor hides the Back, Next and Help buttons
 * and turns Cancel into a wider "Close Window" button. A clickable label also closes the form, but
 * it first sets DialogResult to Wizard.OkResult.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;


namespace QUALANIX {
    //Finish Wizard
    public class FinishDataLoadWizard : GWizardScreen {

        public static string ClassName = "FinishDataLoadWizard";

        public static string ProgressDesc = "";

        private Label Instructions;
        private Label TitleLabel;
        private Label RunReportInstructions;
        private Label CloseWindowLink;
        private System.ComponentModel.IContainer components;


        public FinishDataLoadWizard() {
            InitializeComponent();

            Buttons.BackBtn.Visible = false;
            Buttons.NextBtn.Visible = false;
            Buttons.HelpBtn.Visible = false;
            Buttons.CancelBtn.Text = "Close Window";
            // The button keeps its height and gains 30 pixels of width for the longer "Close
            // Window" caption.
            Buttons.CancelBtn.Size = new Size(Buttons.CancelBtn.Size.Width + 30, Buttons.CancelBtn.Size.Height);
            MinimizeBox = false;
        }

        private void CloseWindowLink_Click_1(object sender, EventArgs e) {
            // DialogResult is set before Close so that a caller that opened this form with
            // ShowDialog receives Wizard.OkResult when the form closes.
            DialogResult = Wizard.OkResult;
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
        	  System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FinishDataLoadWizard));
        	  this.Instructions = new System.Windows.Forms.Label();
        	  this.TitleLabel = new System.Windows.Forms.Label();
        	  this.RunReportInstructions = new System.Windows.Forms.Label();
        	  this.CloseWindowLink = new System.Windows.Forms.Label();
        	  this.WorkArea.SuspendLayout();
        	  ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
        	  this.SuspendLayout();
        	  // 
        	  // ProgressPanel
        	  // 
        	  this.ProgressPanel.Size = new System.Drawing.Size(144, 888);
        	  // 
        	  // WorkArea
        	  // 
        	  this.WorkArea.Controls.Add(this.CloseWindowLink);
        	  this.WorkArea.Controls.Add(this.RunReportInstructions);
        	  this.WorkArea.Controls.Add(this.TitleLabel);
        	  this.WorkArea.Controls.Add(this.Instructions);
        	  this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
        	  this.WorkArea.Padding = new System.Windows.Forms.Padding(46);
        	  this.WorkArea.Size = new System.Drawing.Size(480, 408);
        	  // 
        	  // Buttons
        	  // 
        	  this.Buttons.Location = new System.Drawing.Point(0, 456);
        	  this.Buttons.Size = new System.Drawing.Size(618, 32);
        	  // 
        	  // Banner
        	  // 
        	  this.Banner.Size = new System.Drawing.Size(1280, 46);
        	  // 
        	  // Instructions
        	  // 
        	  this.Instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
        	  this.Instructions.Location = new System.Drawing.Point(64, 88);
        	  this.Instructions.Name = "Instructions";
        	  this.Instructions.Size = new System.Drawing.Size(344, 88);
        	  this.Instructions.TabIndex = 11;
        	  this.Instructions.Text = resources.GetString("Instructions.Text");
        	  // 
        	  // TitleLabel
        	  // 
        	  this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
        	  this.TitleLabel.Location = new System.Drawing.Point(64, 32);
        	  this.TitleLabel.Name = "TitleLabel";
        	  this.TitleLabel.Size = new System.Drawing.Size(304, 40);
        	  this.TitleLabel.TabIndex = 23;
        	  this.TitleLabel.Text = "Data Load Completed";
        	  // 
        	  // RunReportInstructions
        	  // 
        	  this.RunReportInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
        	  this.RunReportInstructions.Location = new System.Drawing.Point(64, 248);
        	  this.RunReportInstructions.Name = "RunReportInstructions";
        	  this.RunReportInstructions.Size = new System.Drawing.Size(344, 80);
        	  this.RunReportInstructions.TabIndex = 24;
        	  this.RunReportInstructions.Text = "You may now run the Provider and Area Report Wizards to generate rate reports for" +
        	      " selected indicators and stratifiers.  You will need to run the Report Wizard mu" +
        	      "tiple times to get different reports. ";
        	  // 
        	  // CloseWindowLink
        	  // 
        	  this.CloseWindowLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))));
        	  this.CloseWindowLink.ForeColor = System.Drawing.Color.DarkBlue;
        	  this.CloseWindowLink.Location = new System.Drawing.Point(56, 192);
        	  this.CloseWindowLink.Name = "CloseWindowLink";
        	  this.CloseWindowLink.Size = new System.Drawing.Size(328, 23);
        	  this.CloseWindowLink.TabIndex = 0;
        	  this.CloseWindowLink.Text = "Close Wizard Window";
        	  this.CloseWindowLink.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        	  this.CloseWindowLink.Click += new System.EventHandler(this.CloseWindowLink_Click_1);
        	  // 
        	  // FinishDataLoadWizard
        	  // 
        	  this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        	  this.ClientSize = new System.Drawing.Size(618, 488);
        	  this.Name = "FinishDataLoadWizard";
        	  this.Text = "Data Load Completed";
        	  this.WorkArea.ResumeLayout(false);
        	  ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
        	  this.ResumeLayout(false);
        }
    }
}
