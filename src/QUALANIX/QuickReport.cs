/*
 * Shows the loaded file name, then reads the tallies once when the screen opens. It does not
 * refresh while the screen is open. GetTallies computes each rate in SQL and binds the result to
 * grid columns it builds itself, with fixed headers and order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace QUALANIX
{
	/// <summary>
	/// Quick Report (menu Reports): for every visible indicator the numerator, denominator and
	/// rate over all the loaded discharges, from the tallies indicators.total_numerator and
	/// total_denominator that flagging fills (RunIndicators) and each new load clears. A tally
	/// not yet counted shows as "-".
	/// </summary>
	public class QuickReport : QIScreen
	{
		private System.Windows.Forms.Label WindowTitleLabel;
		private System.Windows.Forms.Label SourceLabel;
		private System.Windows.Forms.DataGridView SummaryGrid;
		private System.ComponentModel.Container components = null;

		public QuickReport()
		{
			InitializeComponent();
			Buttons.NextBtn.Visible = false;
			Buttons.BackBtn.Visible = false;
			Buttons.CancelBtn.Text = "Close";
			helpPage = Help.Quick_Report;

			// A null file name is shown as "(none loaded)".
			SourceLabel.Text = "Source Data: " + (@global.options.LoadedInputFilename == null ? "(none loaded)" : @global.options.LoadedInputFilename);
			GetTallies();
		}

		private void GetTallies()
		{
			// The 1.0 factor makes the division decimal, so integer tallies of 3 and 4 give 0.75,
			// not 0. The CASE has no ELSE, so a zero or NULL denominator yields a NULL rate.
			string sqlCmd =
				"SELECT module + ' ' + CAST(indicator_number AS varchar(5)) AS indicator, name, target, " +
				" total_numerator, total_denominator, " +
				" CASE WHEN total_denominator > 0 THEN 1.0 * total_numerator / total_denominator END AS rate " +
				" FROM indicators WHERE is_visible = 'Y' " +
				" ORDER BY target, module, indicator_number";
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				DataTable table = new DataTable();
				SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd, conn);
				adapter.Fill(table);

				// Auto-generation is off, so only the columns built below appear, in this order.
				SummaryGrid.AutoGenerateColumns = false;
				// Pairs of data column name and header text, read two at a time.
				string[] columns = { "indicator", "Indicator", "name", "Name", "target", "Target",
					"total_numerator", "Numerator", "total_denominator", "Denominator", "rate", "Rate" };
				for (int c = 0; c < columns.Length; c += 2)
				{
					DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
					col.DataPropertyName = columns[c];
					col.HeaderText = columns[c + 1];
					// NULL tallies and rates show as "-".
					col.DefaultCellStyle.NullValue = "-";
					if (columns[c] == "rate")
					{
						col.DefaultCellStyle.Format = "N" + @global.options.ReportPrecision;
					}
					SummaryGrid.Columns.Add(col);
				}
				SummaryGrid.DataSource = table;
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("Quick Report", sqlCmd);
				@global.Logger.ShowError(ex);
			}
			finally
			{
				// The finally block closes the connection whether the fill succeeds or throws.
				if (conn != null && conn.State != ConnectionState.Closed)
				{
					conn.Close();
				}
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
			this.SourceLabel = new System.Windows.Forms.Label();
			this.SummaryGrid = new System.Windows.Forms.DataGridView();
			this.WorkArea.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.SummaryGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.SummaryGrid);
			this.WorkArea.Controls.Add(this.SourceLabel);
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Size = new System.Drawing.Size(770, 424);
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
			this.WindowTitleLabel.Text = "Quick Report";
			// 
			// SourceLabel
			// 
			this.SourceLabel.Location = new System.Drawing.Point(16, 40);
			this.SourceLabel.Name = "SourceLabel";
			this.SourceLabel.Size = new System.Drawing.Size(736, 18);
			this.SourceLabel.TabIndex = 1;
			// 
			// SummaryGrid
			// 
			this.SummaryGrid.AllowUserToAddRows = false;
			this.SummaryGrid.AllowUserToDeleteRows = false;
			this.SummaryGrid.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right;
			this.SummaryGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.SummaryGrid.Location = new System.Drawing.Point(16, 64);
			this.SummaryGrid.Name = "SummaryGrid";
			this.SummaryGrid.ReadOnly = true;
			this.SummaryGrid.RowHeadersVisible = false;
			this.SummaryGrid.Size = new System.Drawing.Size(736, 344);
			this.SummaryGrid.TabIndex = 2;
			// 
			// QuickReport
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(770, 504);
			this.Name = "QuickReport";
			this.Text = "Quick Report";
			this.WorkArea.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.SummaryGrid)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
