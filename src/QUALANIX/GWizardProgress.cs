/*
 * Shows a side panel listing wizard steps as stacked labels below a title label. Heading, MenuItem
 * and MenuItemHighlighted each create a label at the shared position labelLoc and then move that
 * position down, so entries appear top to bottom in the order the methods are called. Items are
 * numbered from how many items already exist, and headings are not counted. Nothing here removes
 * labels or moves the position back up.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUALANIX {
	public class GWizardProgress : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label TitleLabel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds only item labels, not headings, so its count gives the next item's number.
		/// </summary>
		private ArrayList items = new ArrayList();
		private int YSpacing = 22;
		private int HeadingYSpacing = 12;
		/// <summary>
		/// Where the next label goes. It starts at y 32, below the title at y 8, and only ever
		/// grows.
		/// </summary>
		private Point labelLoc = new Point(3,32);
		private Size labelsize = new Size(150,19);

		private Font HeadingFont = new Font("Impact",8,FontStyle.Underline);
		private Font ItemFont = new Font("Impact",9,FontStyle.Regular);
		Color HeadingColor = Color.SlateBlue;
		Color SelectedColor = Color.DarkRed;
		Color ItemColor = Color.DarkSlateBlue;

		public GWizardProgress()
		{
			InitializeComponent();
			TitleLabel.Font = new Font("Impact",10,FontStyle.Underline,GraphicsUnit.Point,((System.Byte)(0)));
			TitleLabel.ForeColor =HeadingColor;
		}
		public void Heading(string text)
		{
			System.Windows.Forms.Label MenuEntry = new Label();

			// A heading gets extra space above it. With the position at 32, the heading lands at
			// 44 and the next entry at 66.
			labelLoc.Y += HeadingYSpacing;
			MenuEntry.Size = labelsize;
			MenuEntry.ForeColor = HeadingColor;
			MenuEntry.Font = HeadingFont;
			MenuEntry.Text = text;
			MenuEntry.Parent = this;
			MenuEntry.Show();
			MenuEntry.Location = labelLoc;
			labelLoc.Y += YSpacing;

		}
		public void MenuItem(string text)
		{
			System.Windows.Forms.Label MenuEntry = new Label();

			MenuEntry.Size = labelsize;
			// With two items already added, the text becomes "3. " followed by the given text.
			MenuEntry.Text = (items.Count+1) + ". " + text;
			MenuEntry.Parent = this;
			MenuEntry.Show();
			MenuEntry.Location = labelLoc;
			MenuEntry.ForeColor = ItemColor;
			MenuEntry.Font = ItemFont;
			items.Add(MenuEntry);
			labelLoc.Y += YSpacing;
		}
		public void MenuItemHighlighted(string text)
		{
			System.Windows.Forms.Label MenuEntry = new Label();

			MenuEntry.Size = labelsize;
			MenuEntry.Text = (items.Count+1) + ". " + text;
			MenuEntry.Parent = this;
			MenuEntry.Show();
			MenuEntry.Location = labelLoc;
			// Differs from MenuItem only in using SelectedColor.
			MenuEntry.ForeColor = SelectedColor;
			MenuEntry.Font = ItemFont;
			items.Add(MenuEntry);
			labelLoc.Y += YSpacing;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TitleLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// TitleLabel
			// 
			this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.TitleLabel.ForeColor = System.Drawing.Color.Navy;
			this.TitleLabel.Location = new System.Drawing.Point(16, 8);
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.TabIndex = 0;
			this.TitleLabel.Text = "Wizard Screens";
			// 
			// GWizardProgress
			// 
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.Controls.Add(this.TitleLabel);
			this.Name = "GWizardProgress";
			this.Size = new System.Drawing.Size(136, 296);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
