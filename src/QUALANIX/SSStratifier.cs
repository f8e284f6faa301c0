using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// A stratifier on WSelectStratifiers that can be dragged. The ones in the source panel stay
	/// there; a set makes its own copy when one is dropped on it. Dragging a copy to another set
	/// moves it, dragging it back to the source panel removes it.
	/// </summary>
	public class SSStratifier : Label
	{
		public const string DragFormat = "QUALANIX.SSStratifier";

		public short id;
		/// <summary>
		/// The set that holds this copy, or null for the stratifier in the source panel.
		/// </summary>
		public SSStratifierSet Set;
		private bool available;

		/// <summary>
		/// A stratifier whose input column was not mapped (available false) is greyed and cannot
		/// be dragged.
		/// </summary>
		public SSStratifier(string name, Int16 id, bool available, int numValues)
		{
			this.id = id;
			this.available = available;
			Text = name;
			Size = new Size(WSelectStratifiers.StratWidth, WSelectStratifiers.StratHeight);
			BorderStyle = BorderStyle.FixedSingle;
			TextAlign = ContentAlignment.MiddleLeft;
			BackColor = available ? Color.White : Color.Gainsboro;
			ForeColor = available ? Color.Black : Color.Gray;
			Cursor = available ? Cursors.Hand : Cursors.Default;
			MouseDown += new MouseEventHandler(StartDrag);
		}

		public bool IsInAStratGroup()
		{
			return Set != null;
		}

		private void StartDrag(object sender, MouseEventArgs e)
		{
			if (!available || e.Button != MouseButtons.Left)
				return;
			DoDragDrop(new DataObject(DragFormat, this), DragDropEffects.Move);
		}
	}
}
