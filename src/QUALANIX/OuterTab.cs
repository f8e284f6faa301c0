using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// A top level tab of WSelectIndicators, one for each indicator_tabs.level1. It holds its own
	/// tab control, in which the InnerTabs for the level2 values are placed.
	/// </summary>
	public class OuterTab : TabPage
	{
		public string tabtext;
		public TabControl control;

		/// <summary>
		/// Adds itself to mainTabControl.
		/// </summary>
		public OuterTab(string text, TabControl mainTabControl)
		{
			tabtext = text;
			Text = text;
			BackColor = Color.AliceBlue;

			control = new TabControl();
			control.Dock = DockStyle.Fill;
			control.Multiline = true;
			Controls.Add(control);

			mainTabControl.TabPages.Add(this);
		}
	}
}
