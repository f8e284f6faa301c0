namespace QUALANIX
{
	/// <summary>
	/// Sample Parameters screen of the sampling tool (Wizard.SampleTool).
	/// </summary>
	public class WSampleParameters : GWizardScreen
	{
		public WSampleParameters()
		{
			this.Text = "Select Sampling Parameters";
			helpPage = Help.Select_Sampling_Parameters;
		}
	}
}
