/*
 * Loads the visible indicators once into a DataTable whose row order matches the indicator
 * drop-down, so a selected index also picks that indicator's row. Changing either drop-down runs
 * ShowCases, which rebinds CaseGrid. Moving its current cell then runs ShowCaseDetails, which
 * reads the diagnoses and procedures of that row number into DetailsGrid. Each query opens and
 * disposes its own connection. A SqlException is logged together with its query text rather than
 * thrown, leaving the grids as they were.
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
	/// Patient Level Report (menu Reports): the discharges of one indicator, either its flagged
	/// cases (flag 1) or its unflagged ones (flag 0, in the denominator only), at most
	/// numRowsToShowInDischargeReport of them, with each case's predicted probability from
	/// discharge_expected. Selecting a case shows its diagnoses and procedures.
	/// </summary>
	public class PatientReporting : QIScreen
	{
		private System.Windows.Forms.Label WindowTitleLabel;
		private System.Windows.Forms.Label IndicatorLabel;
		private System.Windows.Forms.ComboBox IndicatorSelect;
		private System.Windows.Forms.ComboBox CaseSelect;
		private System.Windows.Forms.Label ShowRowCount;
		private System.Windows.Forms.DataGridView CaseGrid;
		private System.Windows.Forms.Label CaseDetailsLabel;
		private System.Windows.Forms.DataGridView DetailsGrid;
		private System.ComponentModel.Container components = null;

		// the indicator rows in the order of IndicatorSelect's items
		private DataTable indicators = new DataTable();

		public PatientReporting()
		{
			InitializeComponent();
			Buttons.NextBtn.Visible = false;
			Buttons.BackBtn.Visible = false;
			Buttons.CancelBtn.Text = "Close";
			helpPage = Help.Patient_Level_Report;

			// Setting CaseSelect's index fires ShowCases while IndicatorSelect is still empty, so
			// the guard there returns. The first real listing comes when GetIndicators selects
			// indicator 0.
			CaseSelect.Items.Add(@global.flagged);
			CaseSelect.Items.Add(@global.unflagged);
			CaseSelect.SelectedIndex = 0;
			GetIndicators();
		}

		private SqlConnection OpenConnection()
		{
			// The caller owns the returned open connection and disposes it with a using block.
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			conn.Open();
			return conn;
		}

		private void GetIndicators()
		{
			// The id is cast to int so that it fits the SqlDbType.Int parameter that ShowCases
			// binds it to.
			string sqlCmd = "SELECT cast(id as int) AS id, module + ' ' + CAST(indicator_number AS varchar(5)) + '  ' + name AS label, " +
				" colname, risk_adjust_discharge, risk_adj_method " +
				" FROM indicators WHERE is_visible = 'Y' ORDER BY module, indicator_number";
			try
			{
				using (SqlConnection conn = OpenConnection())
				{
					new SqlDataAdapter(sqlCmd, conn).Fill(indicators);
				}
				// Items are added in row order, which keeps IndicatorSelect.SelectedIndex a valid
				// index into indicators.
				foreach (DataRow row in indicators.Rows)
				{
					IndicatorSelect.Items.Add(row["label"].ToString());
				}
				// With no visible indicators nothing is selected, and ShowCases never runs.
				if (IndicatorSelect.Items.Count > 0)
				{
					IndicatorSelect.SelectedIndex = 0;
				}
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("Patient level report indicators", sqlCmd);
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Lists the cases of the selected indicator. The predicted probability is the one the
		/// provider report uses: without POA for mcmc indicators when POA rate calculation is off.
		/// </summary>
		private void ShowCases(object sender, System.EventArgs e)
		{
			// This also guards the call made during construction, before the indicator list
			// exists.
			if (IndicatorSelect.SelectedIndex < 0 || CaseSelect.SelectedIndex < 0)
			{
				return;
			}
			DataRow ind = indicators.Rows[IndicatorSelect.SelectedIndex];
			// Any item other than the flagged text gives false, which is sent as bit 0.
			bool flagged = (string)CaseSelect.SelectedItem == @global.flagged;
			bool riskAdjusted = ind["risk_adjust_discharge"].ToString() == "Y";
			// Without risk adjustment neither the probability column nor the discharge_expected
			// join is added, so rate goes unused.
			string rate = (!@global.options.UsePOARateCalc && ind["risk_adj_method"].ToString() == "mcmc") ? "de.rate_wopoa" : "de.rate";

			// A NULL flag never equals @flag, so discharges outside the denominator never appear
			// in either list.
			string sqlCmd = "SELECT TOP " + @global.numRowsToShowInDischargeReport +
				" dm.row_number AS [Row], dm.hospid AS [Hospital], dm.age AS [Age], dm.sex AS [Sex], dm.race AS [Race], dm.payer AS [Payer]" +
				(riskAdjusted ? ", " + rate + " AS [Predicted Probability]" : "") +
				" FROM discharge_main dm " +
				(riskAdjusted ? " LEFT OUTER JOIN discharge_expected de ON de.row_number = dm.row_number AND de.indicator_id = @id " : "") +
				" WHERE dm." + ind["colname"] + " = @flag " +
				" ORDER BY dm.row_number";
			try
			{
				DataTable cases = new DataTable();
				using (SqlConnection conn = OpenConnection())
				{
					SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd, conn);
					adapter.SelectCommand.CommandTimeout = @global.options.QueryLongTimeout;
					// @id is always bound, though the query only refers to it when the join is
					// present.
					adapter.SelectCommand.Parameters.Add("@id", SqlDbType.Int).Value = ind["id"];
					adapter.SelectCommand.Parameters.Add("@flag", SqlDbType.Bit).Value = flagged;
					adapter.Fill(cases);
				}
				// binding the cases selects the first and shows its details, so the old details go first
				DetailsGrid.DataSource = null;
				CaseDetailsLabel.Text = "Case Details";
				CaseGrid.DataSource = cases;
				// Reaching the limit is taken as a cut list. With a limit of 500 and 500 rows
				// returned, this reads "500 cases shown (the first 500)".
				ShowRowCount.Text = cases.Rows.Count + " cases shown" +
					(cases.Rows.Count >= @global.numRowsToShowInDischargeReport ? " (the first " + @global.numRowsToShowInDischargeReport + ")" : "");
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("Patient level report", sqlCmd);
				@global.Logger.ShowError(ex);
			}
		}

		private void CaseGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			// The column exists only for risk-adjusted indicators. A ReportPrecision of 4 gives
			// format N4, for example 0.1234.
			if (CaseGrid.Columns.Contains("Predicted Probability"))
			{
				CaseGrid.Columns["Predicted Probability"].DefaultCellStyle.Format = "N" + @global.options.ReportPrecision;
			}
		}

		/// <summary>
		/// Case details: the diagnoses (with POA) and procedures (with day) of the selected case.
		/// </summary>
		private void ShowCaseDetails(object sender, System.EventArgs e)
		{
			// Columns are absent while the grid is unbound or being rebound, so the "Row" lookup
			// below needs this check.
			if (CaseGrid.CurrentRow == null || !CaseGrid.Columns.Contains("Row"))
			{
				return;
			}
			// the help topic follows the column: predicted probability or the case list
			helpPage = CaseGrid.CurrentCell != null && CaseGrid.CurrentCell.OwningColumn.Name == "Predicted Probability"
				? Help.Predicted_Probability_ : Help.Patient_Level_Report;

			// "Row" holds dm.row_number, the key shared by the diagnosis and procedure tables.
			object rowNumber = CaseGrid.CurrentRow.Cells["Row"].Value;
			// Diagnoses have no day and procedures no POA. ORDER BY 1, 2 sorts by the type text,
			// then the number, so all diagnoses come before the procedures.
			string sqlCmd = "SELECT 'Diagnosis' AS [Type], num AS [Number], code AS [Code], poa AS [POA], NULL AS [Day] " +
				" FROM discharge_diagnoses WHERE row_number = @row " +
				" UNION ALL SELECT 'Procedure', num, code, NULL, prday FROM discharge_procedures WHERE row_number = @row " +
				" ORDER BY 1, 2";
			try
			{
				DataTable details = new DataTable();
				using (SqlConnection conn = OpenConnection())
				{
					SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd, conn);
					adapter.SelectCommand.Parameters.Add("@row", SqlDbType.Int).Value = rowNumber;
					adapter.Fill(details);
				}
				DetailsGrid.DataSource = details;
				CaseDetailsLabel.Text = "Case Details - row " + rowNumber;
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("Case details", sqlCmd);
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// This topic holds until the current cell changes again, since ShowCaseDetails then resets
		/// helpPage.
		/// </summary>
		private void DetailsGrid_Enter(object sender, System.EventArgs e)
		{
			helpPage = Help.Case_Details_;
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
			this.IndicatorLabel = new System.Windows.Forms.Label();
			this.IndicatorSelect = new System.Windows.Forms.ComboBox();
			this.CaseSelect = new System.Windows.Forms.ComboBox();
			this.ShowRowCount = new System.Windows.Forms.Label();
			this.CaseGrid = new System.Windows.Forms.DataGridView();
			this.CaseDetailsLabel = new System.Windows.Forms.Label();
			this.DetailsGrid = new System.Windows.Forms.DataGridView();
			this.WorkArea.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.CaseGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DetailsGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.DetailsGrid);
			this.WorkArea.Controls.Add(this.CaseDetailsLabel);
			this.WorkArea.Controls.Add(this.CaseGrid);
			this.WorkArea.Controls.Add(this.ShowRowCount);
			this.WorkArea.Controls.Add(this.CaseSelect);
			this.WorkArea.Controls.Add(this.IndicatorSelect);
			this.WorkArea.Controls.Add(this.IndicatorLabel);
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Size = new System.Drawing.Size(770, 504);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 552);
			this.Buttons.Size = new System.Drawing.Size(770, 32);
			// 
			// WindowTitleLabel
			// 
			this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.WindowTitleLabel.Location = new System.Drawing.Point(16, 8);
			this.WindowTitleLabel.Name = "WindowTitleLabel";
			this.WindowTitleLabel.Size = new System.Drawing.Size(400, 24);
			this.WindowTitleLabel.TabIndex = 0;
			this.WindowTitleLabel.Text = "Patient Level Report";
			// 
			// IndicatorLabel
			// 
			this.IndicatorLabel.Location = new System.Drawing.Point(16, 44);
			this.IndicatorLabel.Name = "IndicatorLabel";
			this.IndicatorLabel.Size = new System.Drawing.Size(64, 18);
			this.IndicatorLabel.TabIndex = 1;
			this.IndicatorLabel.Text = "Indicator:";
			// 
			// IndicatorSelect
			// 
			this.IndicatorSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.IndicatorSelect.Location = new System.Drawing.Point(88, 40);
			this.IndicatorSelect.Name = "IndicatorSelect";
			this.IndicatorSelect.Size = new System.Drawing.Size(400, 21);
			this.IndicatorSelect.TabIndex = 2;
			this.IndicatorSelect.SelectedIndexChanged += new System.EventHandler(this.ShowCases);
			// 
			// CaseSelect
			// 
			this.CaseSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CaseSelect.Location = new System.Drawing.Point(504, 40);
			this.CaseSelect.Name = "CaseSelect";
			this.CaseSelect.Size = new System.Drawing.Size(248, 21);
			this.CaseSelect.TabIndex = 3;
			this.CaseSelect.SelectedIndexChanged += new System.EventHandler(this.ShowCases);
			// 
			// ShowRowCount
			// 
			this.ShowRowCount.Location = new System.Drawing.Point(16, 70);
			this.ShowRowCount.Name = "ShowRowCount";
			this.ShowRowCount.Size = new System.Drawing.Size(736, 18);
			this.ShowRowCount.TabIndex = 4;
			// 
			// CaseGrid
			// 
			this.CaseGrid.AllowUserToAddRows = false;
			this.CaseGrid.AllowUserToDeleteRows = false;
			this.CaseGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.CaseGrid.Location = new System.Drawing.Point(16, 92);
			this.CaseGrid.MultiSelect = false;
			this.CaseGrid.Name = "CaseGrid";
			this.CaseGrid.ReadOnly = true;
			this.CaseGrid.RowHeadersVisible = false;
			this.CaseGrid.Size = new System.Drawing.Size(736, 230);
			this.CaseGrid.TabIndex = 5;
			this.CaseGrid.CurrentCellChanged += new System.EventHandler(this.ShowCaseDetails);
			this.CaseGrid.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.CaseGrid_DataBindingComplete);
			// 
			// CaseDetailsLabel
			// 
			this.CaseDetailsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CaseDetailsLabel.Location = new System.Drawing.Point(16, 330);
			this.CaseDetailsLabel.Name = "CaseDetailsLabel";
			this.CaseDetailsLabel.Size = new System.Drawing.Size(736, 18);
			this.CaseDetailsLabel.TabIndex = 6;
			this.CaseDetailsLabel.Text = "Case Details";
			// 
			// DetailsGrid
			// 
			this.DetailsGrid.AllowUserToAddRows = false;
			this.DetailsGrid.AllowUserToDeleteRows = false;
			this.DetailsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.DetailsGrid.Location = new System.Drawing.Point(16, 352);
			this.DetailsGrid.Name = "DetailsGrid";
			this.DetailsGrid.ReadOnly = true;
			this.DetailsGrid.RowHeadersVisible = false;
			this.DetailsGrid.Size = new System.Drawing.Size(736, 136);
			this.DetailsGrid.TabIndex = 7;
			this.DetailsGrid.Enter += new System.EventHandler(this.DetailsGrid_Enter);
			// 
			// PatientReporting
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(770, 584);
			this.Name = "PatientReporting";
			this.Text = "Patient Level Report";
			this.WorkArea.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.CaseGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DetailsGrid)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
