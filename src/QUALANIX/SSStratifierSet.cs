using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// A group of stratifiers on WSelectStratifiers, and the drop target for them. The members
	/// are stacked in the order they were added, which is the order they are saved in.
	/// </summary>
	public class SSStratifierSet : Panel
	{
		public string target;

		private WSelectStratifiers screen;
		private ArrayList members = new ArrayList();
		private Label hint;

		private const int SetMargin = 10;
		private const int SetWidth = 410;

		public SSStratifierSet(string title, WSelectStratifiers screen)
		{
			this.screen = screen;
			BorderStyle = BorderStyle.FixedSingle;
			BackColor = Color.WhiteSmoke;

			hint = new Label();
			hint.Text = title.Length > 0 ? title : "Drag stratifiers here";
			hint.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Italic);
			hint.Location = new Point(SetMargin + WSelectStratifiers.StratWidth + SetMargin, SetMargin);
			hint.Size = new Size(SetWidth - WSelectStratifiers.StratWidth - 3 * SetMargin, WSelectStratifiers.StratHeight);
			hint.Parent = this;
			AcceptDrops(hint);
			AcceptDrops(this);
			LayoutMembers();
		}

		/// <summary>
		/// Adds a member by name; a name already in the set is not added twice.
		/// </summary>
		public void AddStratifier(string name)
		{
			foreach (SSStratifier m in members)
				if (m.Text.Equals(name))
					return;
			SSStratifier s = new SSStratifier(name, 0, true, -1);
			s.Set = this;
			s.Parent = this;
			AcceptDrops(s);
			members.Add(s);
			LayoutMembers();
			screen.ArrangeSets();
		}

		/// <summary>
		/// The member names in order, or null when the set is empty.
		/// </summary>
		public string[] GetStrats()
		{
			if (members.Count == 0)
				return null;
			string[] names = new string[members.Count];
			for (int i = 0; i < members.Count; i++)
				names[i] = ((SSStratifier) members[i]).Text;
			return names;
		}

		public void RemoveStrat(SSStratifier s)
		{
			members.Remove(s);
			s.Set = null;
			s.Parent = null;
			LayoutMembers();
			screen.ArrangeSets();
		}

		private void LayoutMembers()
		{
			int y = SetMargin;
			foreach (SSStratifier s in members)
			{
				s.Location = new Point(SetMargin, y);
				y += WSelectStratifiers.StratHeight + WSelectStratifiers.SpaceBetweenStratsInPanel;
			}
			// an empty set keeps room for one member, so there is somewhere to drop
			if (members.Count == 0)
				y += WSelectStratifiers.StratHeight + WSelectStratifiers.SpaceBetweenStratsInPanel;
			Size = new Size(SetWidth, y - WSelectStratifiers.SpaceBetweenStratsInPanel + SetMargin);
		}

		/// <summary>
		/// The set and everything on it take drops, so a stratifier can be dropped anywhere on the set.
		/// </summary>
		private void AcceptDrops(Control c)
		{
			c.AllowDrop = true;
			c.DragEnter += new DragEventHandler(SetDragEnter);
			c.DragDrop += new DragEventHandler(SetDragDrop);
		}

		private void SetDragEnter(object sender, DragEventArgs e)
		{
			e.Effect = e.Data.GetDataPresent(SSStratifier.DragFormat) ? DragDropEffects.Move : DragDropEffects.None;
		}

		/// <summary>
		/// A stratifier from another set is moved here; one from the source panel is copied here.
		/// </summary>
		private void SetDragDrop(object sender, DragEventArgs e)
		{
			try
			{
				SSStratifier s = e.Data.GetData(SSStratifier.DragFormat) as SSStratifier;
				if (s == null || s.Set == this)
					return;
				if (s.IsInAStratGroup())
					s.Set.RemoveStrat(s);
				AddStratifier(s.Text);
			}
			catch (Exception ex)
			{
				@global.Logger.ShowError(ex);
			}
		}
	}
}
