/*
 * Shows a fixed-size dialog saying the APR-DRG grouper is licensed separately, with a Close button
 * that Enter also presses as the form's accept button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Tells the user where the APR-DRG grouper's licence terms are found. The terms themselves are
	/// the vendor's and come with its grouper library; this program does not hold them.
	/// </summary>
	public class Show3MLicense : Form
	{
		private Label LicenseText;
		private Button CloseBtn;

		public Show3MLicense()
		{
			InitializeComponent();
		}

		private void CloseBtn_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The form opens centred on its parent window.
		/// </summary>
		private void InitializeComponent()
		{
			this.LicenseText = new Label();
			this.CloseBtn = new Button();
			this.SuspendLayout();
			// 
			// LicenseText
			// 
			this.LicenseText.Location = new Point(16, 16);
			this.LicenseText.Name = "LicenseText";
			this.LicenseText.Size = new Size(408, 96);
			this.LicenseText.Text = "The APR-DRG grouper is licensed separately by its vendor.  Its license terms " +
				"are supplied with the vendor's grouper library (" + "aprlim.dll" + ") and govern " +
				"any use of the APR-DRG values it computes.\n\nThe grouper can only be used where " +
				"that library is installed under a valid license.";
			// 
			// CloseBtn
			// 
			this.CloseBtn.Location = new Point(176, 120);
			this.CloseBtn.Name = "CloseBtn";
			this.CloseBtn.Size = new Size(88, 24);
			this.CloseBtn.Text = "Close";
			this.CloseBtn.Click += new EventHandler(this.CloseBtn_Click);
			// 
			// Show3MLicense
			// 
			this.AcceptButton = this.CloseBtn;
			this.ClientSize = new Size(440, 156);
			this.Controls.Add(this.LicenseText);
			this.Controls.Add(this.CloseBtn);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Show3MLicense";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "APR-DRG License";
			this.ResumeLayout(false);
		}
	}
}
