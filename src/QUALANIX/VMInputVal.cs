using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// One crosswalk row: an input value, how often it occurs, and the QI value chosen for it.
	/// </summary>
	public class VMInputVal : Panel
	{
		/// <summary>
		/// No QI value chosen; WCrosswalk leaves such values unmapped.
		/// </summary>
		public const int NoChoice = -100;

		public string inputValue;		// null = missing value
		private int numOccurrences;
		private int matchedId;
		private ArrayList datasetVals;
		private ComboBox choice;

		public VMInputVal(string inputValue, int numOccurrences, int matchedId, ArrayList datasetVals)
		{
			this.inputValue = inputValue;
			this.numOccurrences = numOccurrences;
			this.matchedId = matchedId;
			this.datasetVals = datasetVals;
		}

		public void DrawThyself()
		{
			this.Controls.Clear();

			Label val = new Label();
			val.Text = (inputValue == null ? "(missing)" : "\"" + inputValue + "\"") + "   (" + numOccurrences.ToString("n0") + ")";
			val.Location = new Point(0, 3);
			val.Size = new Size(300, 20);
			this.Controls.Add(val);

			choice = new ComboBox();
			choice.DropDownStyle = ComboBoxStyle.DropDownList;
			choice.Location = new Point(310, 0);
			choice.Size = new Size(400, 21);
			foreach (VMQIValue qv in datasetVals)
			{
				int index = choice.Items.Add(qv);
				if (qv.id == matchedId)
					choice.SelectedIndex = index;
			}
			this.Controls.Add(choice);

			this.Size = new Size(720, 24);
		}

		/// <summary>
		/// Id of the chosen QI value, or NoChoice.
		/// </summary>
		public int MatchedValueId()
		{
			if (choice == null)
				return matchedId;
			VMQIValue qv = choice.SelectedItem as VMQIValue;
			return (qv == null) ? NoChoice : qv.id;
		}
	}
}
