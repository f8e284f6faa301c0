using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Crosswalk panel of one ENUM QI variable: a heading, then one row (VMInputVal) for each
	/// distinct input value, where the user picks the QI value it stands for.
	/// </summary>
	public class VMInputColumn : Panel
	{
		private const int RowHeight = 26;
		private const int PanelWidth = 760;

		private string targetColumn;
		private bool required;
		private string warningMsg;
		private int columnNumber;
		private string columnHeading;
		private ArrayList datasetVals = new ArrayList();
		private ArrayList inputVals = new ArrayList();

		public VMInputColumn(string targetColumn, bool required, string warningMsg, int columnNumber, string columnHeading)
		{
			this.targetColumn = targetColumn;
			this.required = required;
			this.warningMsg = warningMsg;
			this.columnNumber = columnNumber;
			this.columnHeading = columnHeading;
			this.BorderStyle = BorderStyle.FixedSingle;
		}

		public string TargetColumn
		{
			get { return targetColumn; }
		}

		/// <summary>
		/// The VMInputVal rows, one per distinct input value.
		/// </summary>
		public ArrayList InputVals
		{
			get { return inputVals; }
		}

		/// <summary>
		/// Adds one QI value the input values can be mapped to.
		/// </summary>
		public void AddDatasetVal(VMQIValue v)
		{
			datasetVals.Add(v);
		}

		/// <summary>
		/// Adds one distinct input value (null = missing) with its count and its current QI value id.
		/// </summary>
		public void AddInputVal(string value, int numOccurrences, int matchedId)
		{
			inputVals.Add(new VMInputVal(value, numOccurrences, matchedId, datasetVals));
		}

		/// <summary>
		/// Builds the heading and the value rows and sizes the panel to hold them.
		/// </summary>
		public void DrawThyself()
		{
			this.Controls.Clear();
			int y = 4;

			Label heading = new Label();
			heading.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
			heading.ForeColor = required ? Color.DarkRed : Color.DarkBlue;
			heading.Text = targetColumn + (required ? " (required)" : "") + "  -  input column " +
				(columnNumber > 0 ? columnNumber.ToString() : "?") +
				(columnHeading != null ? ": " + columnHeading : "");
			heading.Location = new Point(4, y);
			heading.Size = new Size(PanelWidth - 10, 20);
			this.Controls.Add(heading);
			y += 22;

			if (warningMsg != null && warningMsg.Length > 0)
			{
				Label warning = new Label();
				warning.ForeColor = Color.Red;
				warning.Text = warningMsg;
				warning.Location = new Point(4, y);
				warning.Size = new Size(PanelWidth - 10, 20);
				this.Controls.Add(warning);
				y += 22;
			}

			if (inputVals.Count == 0)
			{
				Label none = new Label();
				none.Text = "No values were found in the input file.";
				none.Location = new Point(24, y);
				none.Size = new Size(PanelWidth - 30, 20);
				this.Controls.Add(none);
				y += 22;
			}

			foreach (VMInputVal v in inputVals)
			{
				v.DrawThyself();
				v.Location = new Point(24, y);
				this.Controls.Add(v);
				y += RowHeight;
			}

			this.Size = new Size(PanelWidth, y + 4);
		}
	}
}
