using System;
using System.Windows.Forms;
namespace QUALANIX
{
  public partial class SplashScreen : Form
  {
    public SplashScreen()
		{
			InitializeComponent();
			// Set the dialog results to true.  This is used to see if the
			// show at startup checkbox needs to be enabled.
			DialogResult = DialogResult.No;
		}
		private void ShowAtStartup_CheckedChanged(object sender, EventArgs e)
		{
			// The option stores the inverse of the checkbox: checked means do not skip.
			@global.options.SkipSplash = !ShowAtStartup.Checked;			
		}
		private void QI_Start_Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
      // Send the dialog results back to the calling form so it
      // can act on the hit of the start wizard link.
      DialogResult = DialogResult.Yes;
      // Yes tells the caller to start the wizard; the Close button returns Cancel and the
      // constructor default is No.
      Close();
		}
	}
}
