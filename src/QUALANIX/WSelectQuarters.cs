using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Wizard screen where the user ticks the discharge years and quarters the report covers. The
	/// choice is written to LOOKUP_YEAR_QUARTER, is_selected_area for Area reports and
	/// is_selected_provider for Provider reports, which the report generators read.
	/// </summary>
	public class WSelectQuarters : GWizardScreen
	{
		private System.Windows.Forms.Label WindowTitleLabel;
		private System.Windows.Forms.CheckedListBox QuarterList;
		private System.Windows.Forms.Button SelectAllBtn;
		private System.Windows.Forms.Button ClearAllBtn;
		private System.ComponentModel.IContainer components = null;

		// year and dqtr of each list item, kept as read so they are written back unchanged
		private ArrayList Years = new ArrayList();
		private ArrayList Quarters = new ArrayList();
		private string flagColumn;

		public WSelectQuarters()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			if (@global.Target == Target.Area)
			{
				helpPage = Help.Select_Date_Range_Area_Reports_;
				flagColumn = "is_selected_area";
				WindowTitleLabel.Text = "Select Report Period For Area Indicators";
			}
			else
			{
				helpPage = Help.Select_Date_Range_Provider_Reports_;
				flagColumn = "is_selected_provider";
				WindowTitleLabel.Text = "Select Date Range For Provider Indicators";
			}

			GetQuarters();

			SelectAllBtn.Click += new EventHandler(SelectAllBtn_Click);
			ClearAllBtn.Click += new EventHandler(ClearAllBtn_Click);
		}

		/// <summary>
		/// Lists every row of LOOKUP_YEAR_QUARTER, ticked as last saved. For Area reports a year
		/// without a census population year is marked, because it gives no population.
		/// </summary>
		public void GetQuarters()
		{
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			SqlDataReader reader = null;
			string sql = "SELECT year, dqtr, " + flagColumn + ", census_pop_year FROM lookup_year_quarter ORDER BY year, dqtr";
			try
			{
				conn.Open();
				reader = new SqlCommand(sql, conn).ExecuteReader();
				while (reader.Read())
				{
					string text = reader[0] + "  Quarter " + reader[1];
					if (@global.Target == Target.Area && reader.IsDBNull(3))
						text += "  (no census population)";
					bool selected = !reader.IsDBNull(2) && reader.GetString(2).Equals("Y");
					Years.Add(reader.GetValue(0));
					Quarters.Add(reader.GetValue(1));
					QuarterList.Items.Add(text, selected);
				}
			}
			catch (SqlException e)
			{
				@global.Logger.ShowQuery("Getting quarters", sql);
				@global.Logger.ShowError(e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
					reader.Close();
				if (conn.State == ConnectionState.Open)
					conn.Close();
			}
		}

		/// <summary>
		/// With no quarter selected the report would have no discharges.
		/// </summary>
		public override bool ValidateUserInput()
		{
			if (QuarterList.CheckedItems.Count == 0)
			{
				MessageBox.Show("Please select at least one quarter.");
				return false;
			}
			return true;
		}

		public override void CompleteScreen()
		{
			SaveQuarters();
		}

		/// <summary>
		/// Writes Y or N for every listed quarter.
		/// </summary>
		public void SaveQuarters()
		{
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			try
			{
				conn.Open();
				SqlCommand command = new SqlCommand("UPDATE lookup_year_quarter SET " + flagColumn + " = @sel " +
					" WHERE year = @year AND dqtr = @dqtr", conn);
				SqlParameter selPm = new SqlParameter("@sel", SqlDbType.Char, 1);
				command.Parameters.Add(selPm);
				SqlParameter yearPm = command.Parameters.AddWithValue("@year", 0);
				SqlParameter dqtrPm = command.Parameters.AddWithValue("@dqtr", 0);

				string chosen = "";
				for (int i = 0; i < QuarterList.Items.Count; i++)
				{
					bool sel = QuarterList.GetItemChecked(i);
					selPm.Value = sel ? "Y" : "N";
					yearPm.Value = Years[i];
					dqtrPm.Value = Quarters[i];
					command.ExecuteNonQuery();
					if (sel) chosen += Years[i] + "Q" + Quarters[i] + " ";
				}
				@global.Logger.Log("Selected quarters: " + chosen);
			}
			catch (SqlException e)
			{
				@global.Logger.ShowError(e);
			}
			finally
			{
				if (conn.State == ConnectionState.Open)
					conn.Close();
			}
		}

		private void SelectAllBtn_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < QuarterList.Items.Count; i++)
				QuarterList.SetItemChecked(i, true);
		}

		private void ClearAllBtn_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < QuarterList.Items.Count; i++)
				QuarterList.SetItemChecked(i, false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.WindowTitleLabel = new System.Windows.Forms.Label();
			this.QuarterList = new System.Windows.Forms.CheckedListBox();
			this.SelectAllBtn = new System.Windows.Forms.Button();
			this.ClearAllBtn = new System.Windows.Forms.Button();
			this.WorkArea.SuspendLayout();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Controls.Add(this.QuarterList);
			this.WorkArea.Controls.Add(this.SelectAllBtn);
			this.WorkArea.Controls.Add(this.ClearAllBtn);
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(640, 576);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 624);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(778, 32);
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 576);
			// 
			// WindowTitleLabel
			// 
			this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WindowTitleLabel.Location = new System.Drawing.Point(48, 8);
			this.WindowTitleLabel.Name = "WindowTitleLabel";
			this.WindowTitleLabel.Size = new System.Drawing.Size(480, 23);
			this.WindowTitleLabel.TabIndex = 0;
			// 
			// QuarterList
			// 
			this.QuarterList.CheckOnClick = true;
			this.QuarterList.Location = new System.Drawing.Point(48, 48);
			this.QuarterList.Name = "QuarterList";
			this.QuarterList.Size = new System.Drawing.Size(320, 424);
			this.QuarterList.TabIndex = 1;
			// 
			// SelectAllBtn
			// 
			this.SelectAllBtn.Location = new System.Drawing.Point(392, 48);
			this.SelectAllBtn.Name = "SelectAllBtn";
			this.SelectAllBtn.TabIndex = 2;
			this.SelectAllBtn.Text = "Select All";
			// 
			// ClearAllBtn
			// 
			this.ClearAllBtn.Location = new System.Drawing.Point(392, 80);
			this.ClearAllBtn.Name = "ClearAllBtn";
			this.ClearAllBtn.TabIndex = 3;
			this.ClearAllBtn.Text = "Clear All";
			// 
			// WSelectQuarters
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(778, 656);
			this.Name = "WSelectQuarters";
			this.Text = "Select Report Period";
			this.WorkArea.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
