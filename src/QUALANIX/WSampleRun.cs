namespace QUALANIX
{
	/// <summary>
	/// Run Sample screen of the sampling tool (Wizard.SampleTool).
	/// </summary>
	public class WSampleRun : GWizardScreen
	{
		public WSampleRun()
		{
			this.Text = "Run Sample";
			helpPage = Help.Run_Sample;
		}
	}
}
