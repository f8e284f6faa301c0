namespace QUALANIX
{
	/// <summary>
	/// Welcome screen of the sampling tool (Wizard.SampleTool).
	/// </summary>
	public class WSampleSplash : GWizardScreen
	{
		public WSampleSplash()
		{
			this.Text = "Quality Indicators Sampling Wizard";
			helpPage = Help.Quality_Indicators_Sampling_Wizard;
		}
	}
}
