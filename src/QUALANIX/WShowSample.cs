namespace QUALANIX
{
	/// <summary>
	/// View Sample screen of the sampling tool (Wizard.SampleTool).
	/// </summary>
	public class WShowSample : GWizardScreen
	{
		public WShowSample()
		{
			this.Text = "View Sample";
			helpPage = Help.View_Sample;
		}
	}
}
