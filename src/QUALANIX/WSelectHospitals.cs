/*
 * Shows a checked list of hospitals read from lookup_hospital, ticking those whose is_selected is
 * 'Y'. The list is loaded once, in the constructor, and hospids is kept in parallel with the list
 * items: entry i is the hospid of item i. CompleteScreen relies on that pairing to write 'Y' or
 * 'N' for each listed hospital with one reused parameterized UPDATE. Each database method opens
 * its own connection and closes it in finally.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace QUALANIX
{
	/// <summary>
	/// Provider wizard screen where the user ticks the hospitals to report on; on completion
	/// lookup_hospital.is_selected is written 'Y'/'N' for every listed hospital, and the provider
	/// report takes only the discharges of 'Y' hospitals.
	/// </summary>
	public class WSelectHospitals : GWizardScreen
	{
		private System.Windows.Forms.Label WindowTitleLabel;
		private System.Windows.Forms.Label Instructions;
		private System.Windows.Forms.CheckedListBox HospitalList;
		private System.Windows.Forms.Button SelectAllBtn;
		private System.Windows.Forms.Button ClearAllBtn;
		private System.ComponentModel.Container components = null;

		// hospids in the order of HospitalList's items
		private ArrayList hospids = new ArrayList();

		public WSelectHospitals()
		{
			InitializeComponent();
			helpPage = Help.Select_Hospitals_Provider_Reports_Only_;

			// Runs once, so a hospital table loaded after this screen is built does not appear
			// until the screen is built again.
			GetHospitals();
		}

		/// <summary>
		/// Lists the hospitals with discharges first, as the hospital table editor does, up to
		/// the configured maximum; a hospital past it keeps its earlier selection.
		/// </summary>
		private void GetHospitals()
		{
			// Kept in case the failure comes before the query text is assigned, so the logged
			// query is never null.
			string sqlCmd = "not set";
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				// sign() puts hospitals with discharges before those with zero. For example, rows
				// with 12, 0 and 5 discharges list the 12 and the 5 (by name) first, then the 0.
				sqlCmd = "SELECT h.hospid, h.name, c.county_desc, h.num_discharges, h.is_selected " +
					" FROM lookup_hospital h " +
					" LEFT OUTER JOIN lookup_county c ON h.hospstco = c.fips_stco " +
					" ORDER BY sign(num_discharges) DESC, h.name, h.hospid ";

				SqlCommand cmd = new SqlCommand(sqlCmd, conn);
				cmd.CommandTimeout = @global.options.QueryLongTimeout;
				SqlDataReader reader = cmd.ExecuteReader();

				while (reader.Read())
				{
					// The cap is checked before adding, so at most MaxHosptitalsCheck rows are
					// listed. With 200 hospitals and a cap of 150, the last 50 are never shown or
					// updated.
					if (hospids.Count >= @global.options.MaxHosptitalsCheck)
					{
						@global.Logger.ShowError("You have more hospitals than can be displayed on this screen.  (" +
							@global.options.MaxHosptitalsCheck + ")");
						@global.Logger.ShowError("You can increase this from your program options page. ");
						break;
					}
					string id = (string)reader["hospid"];
					string name = reader["name"] != DBNull.Value ? (string)reader["name"] : "";
					string county = reader["county_desc"] != DBNull.Value ? " (" + (string)reader["county_desc"] + ")" : "";
					int num_discharges = reader["num_discharges"] != DBNull.Value ? (int)reader["num_discharges"] : 0;
					// Only the exact text "Y" counts as ticked; NULL or any other value shows
					// unticked.
					bool selected = reader["is_selected"] != DBNull.Value && reader["is_selected"].ToString() == "Y";

					// Both lists grow together, which keeps the index pairing CompleteScreen
					// needs.
					hospids.Add(id);
					HospitalList.Items.Add(id + "  " + name + county + "  -  " + num_discharges + " discharges", selected);
				}
				reader.Close();
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("getting hospital data", sqlCmd);
				@global.Logger.ShowError(ex);
			}
			catch (Exception ex)
			{
				@global.Logger.ShowError(ex);
			}
			finally
			{
				if (conn != null && conn.State != ConnectionState.Closed)
				{
					conn.Close();
				}
			}
		}

		public override bool ValidateUserInput()
		{
			// The list is also empty when GetHospitals failed.
			if (HospitalList.Items.Count == 0)
			{
				MessageBox.Show("The hospital table is empty.  Load it from the Hospital Table window first.", "Select Hospitals");
				return false;
			}
			if (HospitalList.CheckedItems.Count == 0)
			{
				MessageBox.Show("Please select at least one hospital.", "Select Hospitals");
				return false;
			}
			return true;
		}

		public override void CompleteScreen()
		{
			string sqlCmd = "UPDATE lookup_hospital SET is_selected = @sel WHERE hospid = @hospid";
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				SqlCommand cmd = new SqlCommand(sqlCmd, conn);
				cmd.CommandTimeout = @global.options.QueryShortTimeout;
				// The parameters are created once, and only their values change on each pass of
				// the loop.
				SqlParameter pSel = new SqlParameter("@sel", SqlDbType.Char, 1);
				SqlParameter pHospid = new SqlParameter("@hospid", SqlDbType.VarChar, 12);
				cmd.Parameters.Add(pSel);
				cmd.Parameters.Add(pHospid);

				for (int i = 0; i < hospids.Count; i++)
				{
					// Unticked hospitals get "N", so a hospital the user cleared loses its earlier
					// 'Y'. Example: three rows with only the second ticked write N, Y, N.
					pSel.Value = HospitalList.GetItemChecked(i) ? "Y" : "N";
					pHospid.Value = hospids[i];
					cmd.ExecuteNonQuery();
				}
				// Reached only when every update succeeded.
				@global.Logger.Log(HospitalList.CheckedItems.Count + " hospitals selected for the provider report.");
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("save hospital selection", sqlCmd);
				@global.Logger.ShowError(ex);
			}
			finally
			{
				if (conn != null && conn.State != ConnectionState.Closed)
				{
					conn.Close();
				}
			}
			// Runs even after a caught SqlException, because that catch does not return.
			base.CompleteScreen();
		}

		private void SelectAllBtn_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < HospitalList.Items.Count; i++)
			{
				HospitalList.SetItemChecked(i, true);
			}
		}

		private void ClearAllBtn_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < HospitalList.Items.Count; i++)
			{
				HospitalList.SetItemChecked(i, false);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.WindowTitleLabel = new System.Windows.Forms.Label();
			this.Instructions = new System.Windows.Forms.Label();
			this.HospitalList = new System.Windows.Forms.CheckedListBox();
			this.SelectAllBtn = new System.Windows.Forms.Button();
			this.ClearAllBtn = new System.Windows.Forms.Button();
			this.WorkArea.SuspendLayout();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.ClearAllBtn);
			this.WorkArea.Controls.Add(this.SelectAllBtn);
			this.WorkArea.Controls.Add(this.HospitalList);
			this.WorkArea.Controls.Add(this.Instructions);
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Size = new System.Drawing.Size(626, 424);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 472);
			this.Buttons.Size = new System.Drawing.Size(770, 32);
			// 
			// WindowTitleLabel
			// 
			this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.WindowTitleLabel.Location = new System.Drawing.Point(16, 8);
			this.WindowTitleLabel.Name = "WindowTitleLabel";
			this.WindowTitleLabel.Size = new System.Drawing.Size(400, 24);
			this.WindowTitleLabel.TabIndex = 0;
			this.WindowTitleLabel.Text = "Select Hospitals";
			// 
			// Instructions
			// 
			this.Instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Instructions.Location = new System.Drawing.Point(16, 40);
			this.Instructions.Name = "Instructions";
			this.Instructions.Size = new System.Drawing.Size(592, 36);
			this.Instructions.TabIndex = 1;
			this.Instructions.Text = "Check the hospitals to include in the provider report.  Only their discharges are counted.";
			// 
			// HospitalList
			// 
			this.HospitalList.CheckOnClick = true;
			this.HospitalList.Location = new System.Drawing.Point(16, 80);
			this.HospitalList.Name = "HospitalList";
			this.HospitalList.Size = new System.Drawing.Size(592, 289);
			this.HospitalList.TabIndex = 2;
			// 
			// SelectAllBtn
			// 
			this.SelectAllBtn.BackColor = System.Drawing.Color.LightSteelBlue;
			this.SelectAllBtn.Location = new System.Drawing.Point(16, 382);
			this.SelectAllBtn.Name = "SelectAllBtn";
			this.SelectAllBtn.Size = new System.Drawing.Size(96, 23);
			this.SelectAllBtn.TabIndex = 3;
			this.SelectAllBtn.Text = "Select All";
			this.SelectAllBtn.UseVisualStyleBackColor = false;
			this.SelectAllBtn.Click += new System.EventHandler(this.SelectAllBtn_Click);
			// 
			// ClearAllBtn
			// 
			this.ClearAllBtn.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClearAllBtn.Location = new System.Drawing.Point(128, 382);
			this.ClearAllBtn.Name = "ClearAllBtn";
			this.ClearAllBtn.Size = new System.Drawing.Size(96, 23);
			this.ClearAllBtn.TabIndex = 4;
			this.ClearAllBtn.Text = "Clear All";
			this.ClearAllBtn.UseVisualStyleBackColor = false;
			this.ClearAllBtn.Click += new System.EventHandler(this.ClearAllBtn_Click);
			// 
			// WSelectHospitals
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(770, 504);
			this.Name = "WSelectHospitals";
			this.Text = "Select Hospitals";
			this.WorkArea.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
