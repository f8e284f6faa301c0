/*
 * Shows one row for editing a hospital's county code and name, with its id, discharge count and
 * county shown as labels. The constructor fills the controls and keeps the starting code and name,
 * and while a box differs from its starting value its text turns blue. HospstcoNum turns the code
 * box into a number, with -1 for empty and -2 for unusable text. DataValid, DataChanged and the
 * code handler all compare against that number.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Editor for one row of the hospital table.
	/// </summary>
	public class HospitalEditor : System.Windows.Forms.UserControl
	{
		private int originalHospstco;
		private string originalName;


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public System.Windows.Forms.TextBox Hospstco;
		public System.Windows.Forms.TextBox HospName;
		public System.Windows.Forms.Label CountyName;
		public System.Windows.Forms.Label Hospid;
		public System.Windows.Forms.Label NumDischarges;

		private HospitalEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public HospitalEditor(String id, String name, int numDischarges, int stco, String county)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Hospid.Text = id;
			HospName.Text = name != null ? name : "";
			Hospstco.Text = stco > 0 ? stco.ToString() : "";
			CountyName.Text = stco > 0 ? (county != null ? county : "Unknown") : "";
			// Stored as the number, not the text, so DataChanged compares it with the parsed
			// value; a code of zero or below is stored as the -1 that its empty box parses to.
			originalHospstco = stco > 0 ? stco : -1;
			originalName = HospName.Text;
			NumDischarges.Text = numDischarges.ToString();

			// Subscribed only after the boxes are filled, so setting the starting text does not
			// run the handlers.
			this.HospName.TextChanged += new System.EventHandler(this.HospName_TextChanged);
			this.Hospstco.TextChanged += new System.EventHandler(this.Hospstco_TextChanged);
		}

		public bool DataValid()
		{
			int num = HospstcoNum();
			// Accepts an in-range code or an empty box; -2 is the only rejected result.
			if(num > 0 || num == -1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// For example, " 6037 " gives 6037, while an empty box or one holding only spaces gives
		/// -1. "0" gives -2, and so does "-1234": it fits the five-character box and parses, but
		/// falls outside 1 to 99999. Non-numeric text also gives -2.
		/// </summary>
		public int HospstcoNum()
		{
			String text = Hospstco.Text;
			if(text == null)
				return -1;
			text = text.Trim();
			if(text.Length == 0)
				return -1;
			try
			{
				int num = Int32.Parse(text);
				if(num > 0 && num < 100000)
					return num;
				else
					return -2;
			}
			catch
			{
				return -2;
			}
		}

		public String HospitalName()
		{
			String text = HospName.Text;
			if(text == null)
				return null;
			text = text.Trim();
			if(text.Length == 0)
				return null;
			return text;
		}

		public bool DataChanged()
		{
			// The name is compared untrimmed, so adding a trailing space counts as a change even
			// though HospitalName returns the same value.
			return HospstcoNum() != originalHospstco || !(HospName.Text == originalName);
		}

		#region Event Handler

		private void Hospstco_TextChanged(object sender, System.EventArgs e)
		{
			if(HospstcoNum() != originalHospstco)
				Hospstco.ForeColor = Color.Blue;
			else
				Hospstco.ForeColor = Color.Black;
			// The county label takes the code box's colour; its text is set only in the
			// constructor, so it still names the starting code's county.
			CountyName.ForeColor = Hospstco.ForeColor;
		}

		private void HospName_TextChanged(object sender, System.EventArgs e)
		{
			if(HospName.Text != originalName)
				HospName.ForeColor = Color.Blue;
			else
				HospName.ForeColor = Color.Black;
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.Hospstco = new System.Windows.Forms.TextBox();
			this.HospName = new System.Windows.Forms.TextBox();
			this.CountyName = new System.Windows.Forms.Label();
			this.Hospid = new System.Windows.Forms.Label();
			this.NumDischarges = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Hospstco
			// 
			this.Hospstco.Location = new System.Drawing.Point(453, -3);
			this.Hospstco.MaxLength = 5;
			this.Hospstco.Name = "Hospstco";
			this.Hospstco.Size = new System.Drawing.Size(116, 21);
			this.Hospstco.TabIndex = 1;
			// 
			// HospName
			// 
			this.HospName.Location = new System.Drawing.Point(70, -3);
			this.HospName.MaxLength = 50;
			this.HospName.Name = "HospName";
			this.HospName.Size = new System.Drawing.Size(249, 21);
			this.HospName.TabIndex = 2;
			// 
			// CountyName
			// 
			this.CountyName.AutoSize = true;
			this.CountyName.Location = new System.Drawing.Point(575, -1);
			this.CountyName.Name = "CountyName";
			this.CountyName.Size = new System.Drawing.Size(143, 15);
			this.CountyName.TabIndex = 3;
			this.CountyName.Text = "XX - Some County Name";
			// 
			// Hospid
			// 
			this.Hospid.AutoSize = true;
			this.Hospid.Location = new System.Drawing.Point(-3, -1);
			this.Hospid.Name = "Hospid";
			this.Hospid.Size = new System.Drawing.Size(11, 15);
			this.Hospid.TabIndex = 4;
			this.Hospid.Text = "-";
			// 
			// NumDischarges
			// 
			this.NumDischarges.AutoSize = true;
			this.NumDischarges.Location = new System.Drawing.Point(351, -1);
			this.NumDischarges.Name = "NumDischarges";
			this.NumDischarges.Size = new System.Drawing.Size(14, 15);
			this.NumDischarges.TabIndex = 5;
			this.NumDischarges.Text = "0";
			// 
			// QUALANIX.HospitalEditor
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Controls.Add(this.NumDischarges);
			this.Controls.Add(this.Hospid);
			this.Controls.Add(this.CountyName);
			this.Controls.Add(this.HospName);
			this.Controls.Add(this.Hospstco);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "HospitalEditor";
			this.Size = new System.Drawing.Size(729, 18);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
