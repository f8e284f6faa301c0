using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// A tab inside an OuterTab that lists one checkbox per indicator. The ticks are kept in the
	/// indicators' isSelected, so an indicator shown on several tabs stays the same on all of
	/// them: each tab copies the ticks back from the indicators when it paints.
	/// </summary>
	public class InnerTab : TabPage
	{
		public static Font boldFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);

		/// <summary>
		/// The "All &lt;module&gt;" checkbox on the All Indicators tab, for tabs under "By Module";
		/// null for the others.
		/// </summary>
		public CheckBox checkAllOnSelectAllTab;

		private WSelectIndicators screen;
		private ArrayList indicators = new ArrayList();
		private ArrayList checkBoxes = new ArrayList();
		// set while the checkboxes are being brought in line with the indicators, so that the
		// CheckedChanged events this causes do not change the selection
		private bool syncing = false;

		private const int FirstCbY = 10;
		private const int CbIncY = 22;

		/// <summary>
		/// Adds itself to the outer tab's tab control.
		/// </summary>
		public InnerTab(string text, OuterTab outer, WSelectIndicators screen)
		{
			this.screen = screen;
			Text = text;
			BackColor = Color.AliceBlue;
			AutoScroll = true;
			outer.control.TabPages.Add(this);
			Paint += new PaintEventHandler(InnerTab_Paint);
		}

		/// <summary>
		/// Adds a checkbox for the indicator below the ones already on the tab.
		/// </summary>
		public void Add(Indicator ind)
		{
			CheckBox cb = new CheckBox();
			cb.Text = ind.module + " " + ind.indicatorNumber + "   " + ind.name;
			cb.Location = new Point(10, FirstCbY + indicators.Count * CbIncY);
			cb.Size = new Size(580, 20);
			cb.Checked = ind.isSelected;
			cb.Tag = ind;
			cb.CheckedChanged += new EventHandler(IndicatorCheckChanged);
			cb.Parent = this;
			indicators.Add(ind);
			checkBoxes.Add(cb);
		}

		private void IndicatorCheckChanged(object sender, EventArgs e)
		{
			if (syncing) return;
			CheckBox cb = (CheckBox) sender;
			((Indicator) cb.Tag).isSelected = cb.Checked;
			screen.UpdateIndicatorCountDisplay();
		}

		/// <summary>
		/// The "All" checkbox on the All Indicators tab selects or clears every indicator of this tab.
		/// </summary>
		public void OtherAllCheckChanged(object sender, EventArgs e)
		{
			if (syncing) return;
			bool check = ((CheckBox) sender).Checked;
			foreach (Indicator ind in indicators)
				ind.isSelected = check;
			InnerTab_Paint(null, null);
			screen.UpdateIndicatorCountDisplay();
		}

		/// <summary>
		/// Ticks the "All" checkbox when every indicator of this tab is selected, and clears it
		/// otherwise.
		/// </summary>
		public void updateSelectAll()
		{
			if (checkAllOnSelectAllTab == null) return;
			bool all = indicators.Count > 0;
			foreach (Indicator ind in indicators)
				all = all && ind.isSelected;
			syncing = true;
			checkAllOnSelectAllTab.Checked = all;
			syncing = false;
		}

		/// <summary>
		/// Copies the selection of the indicators into the checkboxes. Also called directly, with
		/// nulls, after the selection was changed elsewhere.
		/// </summary>
		public void InnerTab_Paint(object sender, PaintEventArgs e)
		{
			syncing = true;
			foreach (CheckBox cb in checkBoxes)
			{
				bool sel = ((Indicator) cb.Tag).isSelected;
				if (cb.Checked != sel)
					cb.Checked = sel;
			}
			syncing = false;
		}
	}
}
