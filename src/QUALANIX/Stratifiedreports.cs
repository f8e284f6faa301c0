/*
 * Shows the stratified reports stored in the database one page at a time in a read-only grid, and
 * exports a chosen report to a CSV file; in batch mode it exports every report for the current
 * target. The constructor builds the button bar, creates the shared connection and loads the
 * report list. Selecting a report runs SwitchReports, which may first rebuild a wide per-target
 * table with one column set per indicator, then SetupColumns and Repaginate, and finally
 * FillDataGrid. Paging works by sort order: each loaded page records its last sort_order in
 * pageEnds, and the next page asks for rows beyond it. The status flags record which targets exist
 * and which were viewed or saved, and the Close handler uses them to decide whether to prompt
 * before closing.
 */
namespace QUALANIX{
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

	/// <summary>
    /// This class is the main Report Viewing Area.
    /// The top portion contains a drop down to select the report and
    /// the add new report button.
    /// The bottom portion specifies information that is known about the report
    /// The report contents are shown in a datagrid, which can be copied and pasted
    /// to other programs.
	/// </summary>
	public class StratifiedReports : QIScreen
	{
        private IContainer components;
		private System.Windows.Forms.DataGrid Data;
		/// <summary>
		/// Rebuilt on every page load in FillDataGrid. Its single table is named after the report's
		/// source table so that the grid's table style applies to it.
		/// </summary>
		private DataSet GridDataSet;
		private System.Windows.Forms.ComboBox ReportSelector;
		private System.Windows.Forms.Label DateLabel;
		private System.Windows.Forms.Label DateCreated;
		private System.Windows.Forms.Label ReportTitle;
		private System.Windows.Forms.Label SourceDataLabel;
		private System.Windows.Forms.Label SourceData;
		private System.Windows.Forms.Label RowsPerPageLabel;
		private System.Windows.Forms.ComboBox RowsPerPage;
		private System.Windows.Forms.GroupBox ControlsBox;
		private System.Windows.Forms.GroupBox ReportBox;
		/// <summary>
		/// Created in SetupButtons rather than by the designer. Every navigation, export, help and
		/// close action is wired to it there.
		/// </summary>
		private ReportButtons ReportButtons;
		private System.Windows.Forms.SaveFileDialog FilenameDialog;
		private System.Windows.Forms.Label IndicatorDefsLink;
		private System.Windows.Forms.Label LabelRowsInReport;
		private System.Windows.Forms.Label RowsInReport;
		private System.Windows.Forms.Label RatesPerLabel;
		private System.Windows.Forms.Label RatesPer;
		private System.Windows.Forms.Label SelectReportLabel;
		private System.Windows.Forms.Label SelectCtrlCLabel;

		/// <summary>
		/// Longest tail of the input file name shown in SourceData. Longer names are cut to their
		/// last 50 characters with a leading ellipsis, and the full name goes in a tooltip.
		/// </summary>
		private const int maxfilename = 50;
		/// <summary>
		/// Row limit for FillDataGrid's TOP clause. Repaginate replaces the 40 set here with the
		/// RowsPerPage selection.
		/// </summary>
		private int rowsPerPage = 40;
		/// <summary>
		/// One connection shared by every query on this screen. The constructor and SetupButtons
		/// close it when they are done. Report switches, page loads and exports open it on demand
		/// and leave it open until Dispose.
		/// </summary>
		private SqlConnection conn;
		/// <summary>
		/// Set by SwitchReports. Repaginate does nothing while it is null, and its numRows drives
		/// the page count.
		/// </summary>
		private Report currentReport;
		/// <summary>
		/// Held so that CloseBtn_Click can close the definitions window before the screen closes.
		/// </summary>
		private HelpIndicatorList IndicatorListWindow;

		// showind if we have at lease one area or provider report
		// We can't close the window if the user hasn't viewed all the reports
		private bool statusHasArea = false;
		/// <summary>
		/// Viewed flags are set in SwitchReports and saved flags in SaveReport. Like the has flags,
		/// each one only ever turns from false to true.
		/// </summary>
		private bool statusViewedArea = false;
		private bool statusSavedArea = false;
		private bool statusHasProvider = false;
		private bool statusViewedProvider = false;
		private bool statusSavedProvider = false;

		// Information about what rows are shown in the dataGrid
		private int currentPage;   // the current page
		private int numPages;      // the total number of paegs
		/// <summary>
		/// Indexed by page number and sized by Repaginate. An entry is filled only once
		/// FillDataGrid has loaded that page, and the query for the following page starts after it.
		/// </summary>
		private int[] pageEnds;    // the last row number for eadh page

		// The reports screen is the one where the user views the reports
		//  It is derived from the QIScreen because it has its own back and next buttons
		public StratifiedReports()
		{
			// InitializeComponent must run first, because SetupButtons fills the RowsPerPage combo
			// and the SourceData label that it creates.
			InitializeComponent();
			// The inherited QIScreen button bar is hidden; ReportButtons, docked at the bottom by
			// SetupButtons, takes its place.
			Buttons.Visible = false;

			try
			{
				@global.Logger.Log("Starting stratified reports screen");
				// SetupButtons selects the first rows-per-page entry, which raises
				// RowsPerPage_SelectedIndexChanged. With no report loaded yet, Repaginate and
				// FillDataGrid both return at once without touching the connection.
				SetupButtons();
				this.Data.HeaderFont = new Font(this.Font.FontFamily, this.Font.Size * 2);
				// This replaces any connection that SetupButtons opened and closed. It stays
				// closed until GetReports opens it.
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));

				// A precision outside 0 to 15 falls back to 6. NewFloatCol turns it into a format
				// string, so 6 gives N6 and a rate of 0.1234567 shows as 0.123457.
				if ((@global.options.ReportPrecision < 0) || (@global.options.ReportPrecision > 15))
				{
					@global.options.ReportPrecision = 6;
				}

				// Selecting the last report inside GetReports raises ReportChanged. By the time
				// this call returns, the newest report has already been switched to and its first
				// page loaded.
				GetReports();
				// With no report the grid has no binding, and Mono's grid ends the edit of its
				// binding when it loses the focus (to the Close button): it gets an empty one.
				if (ReportSelector.Items.Count == 0)
				{
					this.Data.SetDataBinding(new DataSet(), "");
				}
			}
			catch (SqlException e)
			{
				// SQL errors during setup are shown and not rethrown, so the screen still opens,
				// possibly with an empty or partial report list.
				@global.Logger.ShowSQLError("Stratified Report", e);
			}
			catch (Exception e)
			{
				@global.Logger.ShowError(e.Message);
			}
			finally
			{
				// Closes the connection that GetReports and the first report load opened; later
				// handlers reopen it when they need it.
				if ((conn != null) && (conn.State != ConnectionState.Closed))
				{
					conn.Close();
				}
			}
		}
		#region BatchSaveFile 

		/// <summary>
		/// In batch mode the reports are written to the batch file as soon as the screen loads.
		/// </summary>
		public override void KickOffRunThread(object obj, EventArgs pa)
		{
			// Outside batch mode this does nothing and the screen waits for the user.
			if (@global.BatchMode)
			{
				BatchSaveFile();
			}
		}

		/// <summary>
		/// Batch Save File allows users to export the reports pragmatically without having to navigate the UI.
		/// Works almost identical to the SaveReport function.
		/// </summary>
		public void BatchSaveFile()
		{
		#region Disable Buttons
			// Every button but Close is disabled, so the user cannot page, export or open help
			// during the batch save.
			this.ReportButtons.ExportAllBtn.Enabled = false;
			this.ReportButtons.ExportSelected.Enabled = false;
			this.ReportButtons.BackBtn.Enabled = false;
			this.ReportButtons.NextBtn.Enabled = false;
			this.ReportButtons.HelpBtn.Enabled = false;
			this.ReportButtons.CancelBtn.Click += new EventHandler(this.CloseBtn_Click);
		#endregion

			// With no reports, the screen is asked to close, and nothing is saved.
			if (this.ReportSelector.Items.Count == 0)
			{
				@global.Logger.Log("There are no reports");
				// With no reports every status flag is still false, so CloseBtn_Click shows no
				// prompt and closes at once.
				this.CloseBtn_Click(null, null);
				return;
			}

			// Without a batch file name nothing is written, and the screen closes with
			// Wizard.ErrorResult through CloseWithError.
			if (@global.options.BatchFilename == null)
			{
				@global.Logger.ShowError("Error - cannot save report because filename is not set.");
				this.CloseWithError();
				return;

			}

			// Only reports whose target text matches the global Target are written, and every
			// match is given the same BatchFilename. Reports for the other target are skipped.
			foreach (Report Report in this.ReportSelector.Items)
			{
                if (Report.target.Equals("Provider") && @global.Target == Target.Provider)
				{
					SaveReport(Report, @global.options.BatchFilename);
				}

				if (Report.target.Equals("Area") && @global.Target == Target.Area)
				{
					SaveReport(Report, @global.options.BatchFilename);
				}
			}

			@global.Logger.Log("Finished Saving Reports in Batch mode.  Closing report screen.");
			// A completed batch closes with Wizard.NextResult, unlike the ErrorResult used by
			// CloseWithError.
			this.DialogResult = Wizard.NextResult;
			this.Close(); 
		}
		#endregion
		#region CloseWithError 

		/// <summary>
		/// Closes down the reports screen on an error.
		/// </summary>
		public void CloseWithError()
		{
			this.DialogResult = Wizard.ErrorResult;
			this.Close();
		}
		#endregion
		#region SetupButtons 

		// This routine puts the buttons on the page and their associated
		// event handlers
		public void SetupButtons()
		{
			this.ReportButtons = new ReportButtons();
			this.ReportButtons.Parent = this;
			this.ReportButtons.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ReportButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ReportButtons.Location = new System.Drawing.Point(0, 424);
			this.ReportButtons.Name = "ReportButtons";

			// Only the Provider target shows the Composites button; for Area it is hidden.
			if (@global.Target == Target.Provider)
			{
				this.ReportButtons.Size = new System.Drawing.Size(570, 32);
				this.ReportButtons.ExportSelected.Text = "Composites";

				try
				{
					conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
					conn.Open();
					// Counts the report_data rows that use any of strata 4 to 10.
					string sql =
						"Select count(*) from report_data where strat4 is not null or strat5 is not null " +
						" or strat6 is not null or strat7 is not null " +
						" or strat8 is not null or strat9 is not null " +
						" or strat10 is not null";
					int rowsUsingStrats4To10;
					SqlCommand cmd;
					cmd = new SqlCommand(sql, conn);
					rowsUsingStrats4To10 = (int)cmd.ExecuteScalar();
					// A count of 0 to 3 leaves Composites enabled; 4 or more disables it.
					if (rowsUsingStrats4To10 > 3)
					{
						this.ReportButtons.ExportSelected.Enabled = false;
					}
					else
					{
					this.ReportButtons.ExportSelected.Enabled = true;
					}
						
				}
				catch (SqlException e)
				{
					// A failed count leaves Enabled unchanged and only shows the error.
					@global.Logger.ShowError(e);
				}
				finally
				{
					if ((conn != null) && (conn.State == ConnectionState.Open))
					{
						conn.Close();
					}
				}
			}
			else
			{
				this.ReportButtons.ExportSelected.Visible = false;
			}

			this.ReportButtons.Visible = true;
			// The cancel button is relabelled Close; on this screen it runs CloseBtn_Click.
			this.ReportButtons.CancelBtn.Text = "Close";

			string TitlebarFilename = @global.options.LoadedInputFilename;
			if (TitlebarFilename != null) 
			{
                // Example: a 72-character path shows as "..." followed by its last 50 characters,
                // and the tooltip holds the full path.
                if (TitlebarFilename.Length <= maxfilename) 
				{
                    this.SourceData.Text = TitlebarFilename;
				}
				else
				{
                    this.SourceData.Text = "..." + TitlebarFilename.Substring(TitlebarFilename.Length - maxfilename);
					ToolTip tp = new ToolTip();
                    tp.SetToolTip(this.SourceData, TitlebarFilename);
				}
			}

			// Add the event handlers
			this.ReportButtons.ExportAllBtn.Click += new EventHandler(this.ExportAllBtn_Click);
			this.ReportButtons.ExportSelected.Click += new EventHandler(this.ExportSelected_Click);
			this.ReportButtons.BackBtn.Click += new EventHandler(this.BackBtn_Click);
			this.ReportButtons.NextBtn.Click += new EventHandler(this.NextBtn_Click);
			this.ReportButtons.HelpBtn.Click += new EventHandler(this.HelpBtn_Click);
			this.ReportButtons.CancelBtn.Click += new EventHandler(this.CloseBtn_Click);

			// We are displaying by rows per page counts
			RowsPerPage.Items.Add(20);
			RowsPerPage.Items.Add(100);
			RowsPerPage.Items.Add(500);
			RowsPerPage.Items.Add(2000);
			RowsPerPage.Items.Add(10000);
			RowsPerPage.Items.Add(50000);
			// Selecting index 0 makes 20 rows the starting page size and raises
			// RowsPerPage_SelectedIndexChanged immediately.
			RowsPerPage.SelectedIndex = 0;
		}
		#endregion
		#region ShowCurrentPage 

		/// <summary>
		/// Only updates the page label; callers load the rows themselves through FillDataGrid.
		/// </summary>
		private void ShowCurrentPage()
		{
			@global.Logger.iAmAt("ShowCurrentPage()");

			if (numPages > 0)
			{
				// currentPage is zero-based, so the first of 3 pages reads "Page 1 of 3". A report
				// with zero rows has zero pages and shows "Empty Report".
				ReportButtons.NowShowing.Text = "Page " + (currentPage + 1) + " of " + numPages;
			}
			else
			{
				ReportButtons.NowShowing.Text = "Empty Report";
			}
		}
		#endregion

		#region Repaginate 
		// This is called when the user wants to change the 
		// number of rows on the page or when a new report is put in.
		private void Repaginate()
		{
			@global.Logger.iAmAt("Repaginate()");
			if (currentReport == null)
			{
				return;
			}

			// set the rows/page.  If it doesn't have one set then use the default
			if (RowsPerPage.SelectedItem == null)
			{
				// With nothing selected, the saved option is used and the matching entry is
				// selected if the list has one. Selecting it raises SelectedIndexChanged, which
				// runs Repaginate and FillDataGrid again.
				this.rowsPerPage = @global.options.RowPerReportPage;
				for (int i = 0; i < RowsPerPage.Items.Count; i++)
				{
					if (RowsPerPage.Items[i].ToString().Equals(this.rowsPerPage.ToString()))
					{
						RowsPerPage.SelectedIndex = i;
					}
				}
			}
			else 
			{
				// The combo holds boxed ints added in SetupButtons, so the unboxing cast holds.
				// The choice is saved back to the options as the new default.
				this.rowsPerPage = (int)RowsPerPage.SelectedItem;
				@global.options.RowPerReportPage = rowsPerPage;
			}

			// Setup the page a new page counts
			this.numPages = Convert.ToInt32(Math.Ceiling((currentReport.numRows * 1.0) / rowsPerPage));
			// Any change returns to the first page and discards the old page ends, since they
			// belong to the old page size or the old report.
			this.currentPage = 0;
			pageEnds = new int[this.numPages];

			// Paint the new range
			ShowCurrentPage();
		}
		#endregion

		#region GetReports 
		/// <summary>
		/// This gets the list of reports that we are potentially going to show.
		/// This also set up statusHasArea and statusHasProvider which is used in
		/// the Close Reporting routine to decide if it can close or not.
		/// </summary>
		private void GetReports()
		{
			@global.Logger.iAmAt("GetReports()");
			SqlCommand cmd          = null;
			SqlDataReader dr        = null;

			try
			{
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}

				// now get all the strat names for the reports
				string strat_names = "strat_1_name";
				for (int i = 2; i <= 10; i++)
				{
					strat_names += ", strat_" + i.ToString() + "_name";
				}

				// get the reports
                String sql =
                    "SELECT id, name, target, num_strats, strats, date_generated, " +
                    "has_observed_rates, has_expected_rates, has_risk_adj_rates, has_smoothed_rates, has_conf_interval, has_cell_suppression, " +
                    "rates_per, supression_size, population_date, indicators_as_columns, show_indicator_names, has_oe_ratio, has_pop_rates,  "
                    + strat_names    
                    + " FROM report_list ORDER BY date_generated, id";

				// Rows are ordered by generation date and then id, so the last item added to the
				// selector is the newest report.
				cmd = new SqlCommand(sql, conn);
				dr = cmd.ExecuteReader();

				while (dr.Read())
				{
					// These ordinals must stay in step with the SELECT list above: 0 to 18 are
					// fixed columns and 19 to 28 are the ten stratum names.
					int Pid = dr.GetInt32(0);
					string Pname = dr.GetString(1);
					string Ptarget = dr.GetString(2);

					Report Rep = new Report(Pid, Pname, Ptarget);

					// num_strats, supression_size and population_date are read with GetInt16 and
					// rates_per with GetInt32. The column types must match these getters, or the
					// reads throw.
					Rep.numStrats = dr.GetInt16(3);
					Rep.stratString = dr.GetString(4);

					Rep.createdDate = dr.GetDateTime(5);

					// A flag column counts as true only when it holds exactly "Y"; any other text,
					// including a lowercase y, is false.
					Rep.hasObservedRates = "Y".Equals(dr.GetString(6));
					Rep.hasExpectedRates = "Y".Equals(dr.GetString(7));
					Rep.hasRiskAdjRates = "Y".Equals(dr.GetString(8));
					Rep.hasSmoothedRates = "Y".Equals(dr.GetString(9));
					Rep.hasConfInterval = "Y".Equals(dr.GetString(10));
					Rep.hasCellSuppression = "Y".Equals(dr.GetString(11));

					Rep.ratesPer = dr.GetInt32(12);
					Rep.suppressionSize = dr.GetInt16(13);
					// A NULL population date is kept as 0.
					Rep.populationDate = 0;
					if (!dr.IsDBNull(14))
					{
						Rep.populationDate = dr.GetInt16(14);
					}

					Rep.indicatorsAsColumns = "Y".Equals(dr.GetString(15));
					Rep.showIndicatorNames = "Y".Equals(dr.GetString(16));

					Rep.hasOERatio = "Y".Equals(dr.GetString(17));
					Rep.hasPopRates = "Y".Equals(dr.GetString(18));

					int stratStart = 19;
					string[] strats = new string[10];
					for (int i = 0; i < 10; i++)
					{
						// Unused stratum names are NULL in the table and stay null in the array.
						if (dr.IsDBNull(stratStart + i))
						{
							strats[i] = null;
						}
						else
						{
							strats[i] = dr.GetString(stratStart + i);
						}
					}
					Rep.strats = strats;

					// Records which targets exist so that CloseBtn_Click knows which reports to
					// ask about.
					statusHasArea |= Ptarget.Equals("Area");
					statusHasProvider |= Ptarget.Equals("Provider");
					ReportSelector.Items.Add(Rep);
				}

				dr.Close();

				// Selects the newest report, which raises ReportChanged to show it. With an empty
				// list this index is -1 and nothing loads.
				ReportSelector.SelectedIndex = ReportSelector.Items.Count - 1;
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
			catch (Exception ex)
			{
				@global.Logger.ShowError(ex);
			}
			finally
			{
				// Closes the reader if a failure left it open; the connection is left for the
				// caller to close.
				if (dr != null)
				{
					if (!dr.IsClosed)
					{
						dr.Close();
					}
				}
			}
		}
		#endregion

		#region SwitchReports 

		/// <summary>
		/// This is called when the user switches from area to provider report
		/// It grabs the new report from the database (via dataconn)
		/// Then asks FillDataGrid to show it it on the grid.
		/// </summary>
		private void SwitchReports()
		{
			@global.Logger.iAmAt("SwitchReports()");

			// Runs on every change of selection, including the one GetReports makes.
			if (ReportSelector.SelectedItem == null)
			{
				@global.Logger.ShowError("RefreshDataGrid Called with nothing selected");
				return;
			}

			currentReport = (Report)ReportSelector.SelectedItem;
			if (currentReport == null)
			{
				return;
			}

			// Viewing a report marks its target as viewed for the close prompts.
			statusViewedArea = statusViewedArea || currentReport.target.Equals("Area");
			statusViewedProvider = statusViewedProvider || currentReport.target.Equals("Provider");

			ReportTitle.Text = currentReport.name;
			DateCreated.Text = currentReport.createdDate.ToString();

			SqlCommand cmd = null;
			// Wide reports have headers running to three lines, such as name, Observed, Rate, so
			// the header font is three times the form font; the long layout uses twice.
			if (currentReport.indicatorsAsColumns)
			{
				this.Data.HeaderFont = new Font(this.Font.FontFamily, this.Font.Size * 3);
			}
			else
			{
				this.Data.HeaderFont = new Font(this.Font.FontFamily, this.Font.Size * 2);
			}

			try
			{
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}

				// The wide table must be rebuilt before the count below. The count is taken from
				// sourceTable, which for a wide report is report_data_Area or
				// report_data_Provider.
				if (currentReport.indicatorsAsColumns)
				{
					SummarizeIntoColumnarReport(conn, currentReport);
					currentReport.sourceTable = "report_data_" + currentReport.target;
				}

				//get the number of rows in this report
				string sql = "SELECT count(*) AS row_count FROM " + currentReport.sourceTable + " WHERE report_id = " + currentReport.id;

				// Example: report 12 counts the rows of its source table WHERE report_id = 12. The
				// count becomes numRows, which Repaginate divides into pages.
				cmd = new SqlCommand(sql, conn);
				SqlDataReader dr = cmd.ExecuteReader();

				if (!dr.Read())
				{
					@global.Logger.Log("No rows in the report\n");
					MessageBox.Show("This report has no data.");
				}
				else 
				{
					currentReport.numRows = dr.GetInt32(0);
				}
				dr.Close();

				RowsInReport.Text = currentReport.numRows.ToString();

                // Example: ratesPer 1000 on a Provider report reads "1000 cases". A value of 1 or
                // less drops the number and shows " case" or " population".
                if (currentReport.ratesPer > 1)
                {
                    RatesPer.Text = currentReport.ratesPer.ToString() + (currentReport.target.Equals("Provider") ? " cases" : " population");
                }
                else
                {
                    RatesPer.Text = currentReport.target.Equals("Provider") ? " case" : " population";
                }

				// Set the data grid up with the correct columns
				SetupColumns(currentReport);

				// Calculate the pagenation information for this report
				Repaginate();
			}
			catch (SqlException ex)
			{
				// Errors are shown but not rethrown, and ReportChanged still calls FillDataGrid
				// afterwards.
				@global.Logger.ShowError(ex);
			}
		}
		#endregion
		#region GetIndicatorsForReport 

		/// <summary>
		/// Gets a list of indicators for this report
		/// It is used in the widened approach, so the indicators can be shown as columns.
		/// </summary>
		// .PARAMETER conn : a referene to the sql connection
		// .PARAMETER rep : the report that we are currently using.
		private ArrayList GetIndicatorsForReport(SqlConnection conn, Report rep)
		{
			@global.Logger.iAmAt("GetIndicatorsForReport()");

			ArrayList Inds = new ArrayList();
			SqlDataReader dr = null;

			try
			{
				// The list is cached on the report, so later calls from SetupColumns, FillDataGrid
				// and SaveReport reuse it without querying again.
				if (rep.Inds != null)
				{
					return rep.Inds;
				}

				// get the module/indicator name pair for each row in the report
				string where = null;

				// The first query lists each distinct pair of module and indicator number used by
				// the report's rows.
				string sql = "SELECT DISTINCT module, indicator_number FROM report_data  WHERE report_id = " + rep.id + " AND indicator_number IS NOT NULL";
				@global.Logger.ShowQuery("Getting indicators for report", sql);

				SqlCommand cmd = new SqlCommand(sql, conn);
				dr = cmd.ExecuteReader();
				// Each pair adds an OR clause. Two pairs give "OR (module = 'A' AND
				// indicator_number = 3)OR (module = 'B' AND indicator_number = 5)".
				while (dr.Read())
				{
					string module = dr.GetString(0);
					int num = dr.GetInt16(1);
					where = where + "OR (module = '" + module + "' AND indicator_number = " + num + ")";
				}
				dr.Close();

				// get the metadata for those indicators, which will allow us to form the column headers
				sql = "SELECT module, indicator_number, target, colname,  has_rates, risk_adjust_discharge, risk_adjust_pop  FROM indicators  WHERE 1 = 2 " + where + " ORDER BY 1, 2";
				cmd = new SqlCommand(sql, conn);
				dr = cmd.ExecuteReader();

				while (dr.Read())
				{
					// Fields are passed in SELECT order; has_rates and the two risk-adjust columns
					// arrive as strings.
					Indicator ind = new Indicator(dr.GetString(0), dr.GetInt16(1), dr.GetString(2), dr.GetString(3), dr.GetString(4), dr.GetString(5), dr.GetString(6));
					Inds.Add(ind);
				}

				// The list is cached only after both queries succeed. On a SqlException the partly
				// filled list is returned uncached, so the next call queries again.
				rep.Inds = Inds;

			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
			finally
			{
				if (dr != null)
				{
					if (!dr.IsClosed)
					{
						dr.Close();
					}
				}
			}

			return Inds;
		}
		#endregion
		#region SummarizeIntoColumnarReport 
		/// <summary>
		/// Rebuilds the wide table report_data_&lt;target&gt; for one report. It empties the table,
		/// inserts one row per distinct total flag and stratum combination, and then copies each
		/// indicator's statistics into that indicator's named columns. For Provider reports it also
		/// fills the four composite columns. Because the table is emptied each time, it holds only
		/// the most recently switched-to wide report of that target.
		/// </summary>
		private void SummarizeIntoColumnarReport(SqlConnection conn, Report rep)
		{
			@global.Logger.iAmAt("SummarizeIntoColumnarReort()");

			try
			{
				string sql;
				SqlCommand cmd;
				int rows;

				// obtain the relevant metadata for the indicators
				ArrayList Inds = GetIndicatorsForReport(conn, rep);

				// Emptying the table first matters: the INSERT below adds this report's rows, and
				// without the truncate, switching to the same report twice would insert them a
				// second time.
				sql = "TRUNCATE TABLE report_data_" + rep.target;
				cmd = new SqlCommand(sql, conn);
				cmd.ExecuteNonQuery();

				// create a row for each indicator
				bool valuesOk = true; // assume max 10 strata
				if (!valuesOk)
				{
					@global.Logger.ShowError("Error - max strats = 10 assumed in summarize()");
				}

				// Inserts one row per distinct combination of report_id, is_total_row and strat1
				// to strat10; the indicator columns are left to the updates that follow.
				sql = "INSERT INTO report_data_" + rep.target +
					"(report_id, is_total_row, " +
					" strat1, strat2, strat3, strat4, strat5, " +
					" strat6, strat7, strat8, strat9, strat10) " +
					" SELECT DISTINCT " +
					" report_id, is_total_row, " +
					" strat1, strat2, strat3, strat4, strat5, " +
					" strat6, strat7, strat8, strat9, strat10 " +
					" FROM report_data " +
					" WHERE report_id = " + rep.id;

				@global.Logger.ShowQuery("Create wide report rows", sql);

				cmd = new SqlCommand(sql, conn);
				rows = cmd.ExecuteNonQuery();
				@global.Logger.Log("Wrote " + rows + " rows to the wide " + rep.target + " report.");


				// now update each indicator's row to tack on its information
				foreach (Indicator Ind in Inds)
				{
					@global.Logger.iAmAt("Updating wide report for indicator " + Ind.name);
					// Example: an indicator with colname X that has rates, with no report options
					// set, yields SET X_observed_numerator = rd.observed_numerator,
					// X_observed_denominator = rd.observed_denominator, X_observed_rate =
					// rd.observed_rate.
					sql =
						"UPDATE report_data_" + rep.target + " SET " +
						Ind.colname + "_observed_numerator   = rd.observed_numerator ";

					// The denominator and observed rate are copied only for indicators with rates.
					// The confidence limits, O/E ratio and reference rate also need the matching
					// report option.
					if (Ind.hasRates)
					sql +=
						", " + Ind.colname + "_observed_denominator = rd.observed_denominator , " +
						Ind.colname + "_observed_rate = rd.observed_rate ";

					if (Ind.hasRates && rep.hasConfInterval)
					sql +=
						", " + Ind.colname + "_observed_ci_low = rd.observed_ci_low , " +
						Ind.colname + "_observed_ci_high = rd.observed_ci_high ";

					if (Ind.hasRates && rep.hasOERatio)
					sql += ", " + Ind.colname + "_oe_ratio = rd.oe_ratio ";

					if (Ind.hasRates && rep.hasPopRates)
					sql += ", " + Ind.colname + "_pop_rate = rd.pop_rate ";

					// Expected, risk-adjusted and smoothed rates are copied for any risk-adjusted
					// indicator, whatever the report's rate options; display and export choose
					// among them later.
					if (Ind.riskAdjustDischarge || Ind.riskAdjustPop)
					sql +=
						", " + Ind.colname + "_expected_rate = rd.expected_rate , " +
						Ind.colname + "_risk_adjusted_rate = rd.risk_adjusted_rate , " +
						Ind.colname + "_smoothed_rate = rd.smoothed_rate ";

					// Both conditions must hold for the risk-adjusted limits to be copied.
					if (rep.hasConfInterval)
					if (Ind.riskAdjustDischarge || Ind.riskAdjustPop)
					sql +=
						", " + Ind.colname + "_risk_adj_ci_low = rd.risk_adj_ci_low , " +
						Ind.colname + "_risk_adj_ci_high = rd.risk_adj_ci_high ";

                    // Every key column is wrapped in COALESCE with the same placeholder on both
                    // sides, so a NULL stratum matches a NULL stratum. A plain = is never true for
                    // NULL and would leave total and unstratified rows unfilled.
                    sql +=
                        " FROM report_data_" + rep.target +
                        " JOIN report_data rd ON report_data_" + rep.target + ".report_id = rd.report_id AND" +
						" COALESCE(report_data_" + rep.target + ".is_total_row, '@!') = COALESCE(rd.is_total_row, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat1, '@!') = COALESCE(rd.strat1, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat2, '@!') = COALESCE(rd.strat2, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat3, '@!') = COALESCE(rd.strat3, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat4, '@!') = COALESCE(rd.strat4, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat5, '@!') = COALESCE(rd.strat5, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat6, '@!') = COALESCE(rd.strat6, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat7, '@!') = COALESCE(rd.strat7, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat8, '@!') = COALESCE(rd.strat8, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat9, '@!') = COALESCE(rd.strat9, '@!') AND" +
						" COALESCE(report_data_" + rep.target + ".strat10, '@!') = COALESCE(rd.strat10, '@!') ";
                    // Restricts the joined rows to this indicator's module and number, so each
                    // wide row receives only this indicator's values.
                    sql +=
						" WHERE rd.indicator_number = " + Ind.indicatorNumber +
						" AND rd.module = '" + Ind.module + "'";

					cmd = new SqlCommand(sql, conn);
					rows = cmd.ExecuteNonQuery();
					@global.Logger.Log("Updated " + rows + " for " + Ind.colname);
				}



				// if a provider report, then update the Composite rows
				if (rep.target == "Provider")
				{
					// Only ids 1 to 4 are filled here. SetupColumns and SaveReport build column
					// names as Composite plus the id read from the composites table.
					for (int i = 1; i <= 4; i++)
					{
						sql =
							"UPDATE report_data_" + rep.target + " SET" +
							" Composite" + i + " = rd.smoothed_rate ";

						sql +=
							" FROM report_data_" + rep.target +
							" JOIN report_data rd ON report_data_" + rep.target + ".report_id = rd.report_id AND" +
							" COALESCE(report_data_" + rep.target + ".is_total_row, '@!') = COALESCE(rd.is_total_row, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat1, '@!') = COALESCE(rd.strat1, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat2, '@!') = COALESCE(rd.strat2, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat3, '@!') = COALESCE(rd.strat3, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat4, '@!') = COALESCE(rd.strat4, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat5, '@!') = COALESCE(rd.strat5, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat6, '@!') = COALESCE(rd.strat6, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat7, '@!') = COALESCE(rd.strat7, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat8, '@!') = COALESCE(rd.strat8, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat9, '@!') = COALESCE(rd.strat9, '@!') AND" +
							" COALESCE(report_data_" + rep.target + ".strat10, '@!') = COALESCE(rd.strat10, '@!') ";
                        sql +=
								" WHERE rd.composite_id = " + i;

						@global.Logger.ShowQuery("Update composite data", sql);

						cmd = new SqlCommand(sql, conn);
						rows = cmd.ExecuteNonQuery();
						@global.Logger.Log("Updated " + rows + " for composite " + i);
					}
				}
			}
			catch (SqlException ex)
			{
				// SQL errors are shown and not rethrown, so SwitchReports goes on to count
				// whatever the wide table holds.
				@global.Logger.ShowError(ex);
			}
		}
		#endregion

        #region FillDataGrid

		/// <summary>
		/// Reads the current page of the selected report from the database
		/// and binds it to the data grid.
		/// </summary>
        private void FillDataGrid()
        {
            @global.Logger.iAmAt("FillDataGrid()");
            SqlCommand cmd = null;

            try
            {
                string sql;
                // Returns quietly when nothing is selected, which is the case during construction.
                Report rep = (Report)ReportSelector.SelectedItem;
                if (rep == null)
                {
                    return;
                }

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                // build the list of strat columns
                string stratlist = null;
                for (int i = 1; i < rep.numStrats; i++)
                {
                    stratlist = stratlist + "strat" + i + ", ";
                }
                if (rep.numStrats > 0)
                {
                    stratlist = stratlist + "strat" + rep.numStrats;
                }

                string indicatorColumns = "";
                string statColumns = "";
                string columns;
                string from;

                // Long layout: one row per indicator or composite, joined to indicators and
                // composites for a display code and a name.
                if (!rep.indicatorsAsColumns)
                {
                    from =
                        "FROM report_data rd " +
                        " LEFT OUTER JOIN indicators ind ON ind.module = rd.module AND ind.indicator_number = rd.indicator_number " +
                        " LEFT OUTER JOIN composites comp ON comp.id = rd.composite_id ";
                    // Composite rows show the composite's short name. Indicator rows show the
                    // module and number, so module AB with number 7 gives "AB 7".
                    indicatorColumns =
                        ", ISNULL(comp.short_name, rd.module + ' ' + cast(rd.indicator_number as varchar(3))) AS indicator, " +
                        " ISNULL(comp.name, ind.name) AS name ";
                    // Every statistic column is fetched whatever the report options; SetupColumns
                    // decides which of them are styled.
                    statColumns =
                        ", observed_numerator, observed_denominator, observed_rate  " +
                        ", expected_rate, risk_adjusted_rate, smoothed_rate " +
                        ", observed_ci_low, observed_ci_high " +
                        ", risk_adj_ci_low, risk_adj_ci_high " +
                        ", oe_ratio, pop_rate ";
                    columns = indicatorColumns + (stratlist != null ? ", " + stratlist : "") + ", rd.module, rd.indicator_number " + statColumns;
                }
                else
                {
                    // Wide layout: the column list follows the same indicator metadata that
                    // SummarizeIntoColumnarReport used to fill the wide table.
                    ArrayList Inds = GetIndicatorsForReport(conn, rep);

                    // Provider wide tables carry the four composite columns, so these are read
                    // before the indicator columns.
                    if (rep.target == "Provider")
                    {
                        statColumns += ", Composite1, Composite2, Composite3, Composite4";
                    }

                    foreach (Indicator Ind in Inds)
                    {
                        string name = Ind.colname;
                        statColumns += ", " + name + "_observed_numerator ";
                        if (Ind.hasRates)
                        {
                            statColumns += ", " + name + "_observed_denominator ";
                        }
                        if (Ind.hasRates)
                        {
                            statColumns += ", " + name + "_observed_denominator ";
                        }
                        if (Ind.hasRates && rep.hasObservedRates)
                        {
                            statColumns += ", " + name + "_observed_rate ";
                        }
                        if (Ind.hasRates && rep.hasOERatio)
                        {
                            statColumns += ", " + name + "_oe_ratio ";
                        }
                        if (Ind.hasRates && rep.hasPopRates)
                        {
                            statColumns += ", " + name + "_pop_rate ";
                        }
                        if (Ind.hasRates && rep.hasObservedRates && rep.hasConfInterval)
                        {
                            statColumns += ", " + name + "_observed_ci_low ";
                            statColumns += ", " + name + "_observed_ci_high ";
                        }
                        if (rep.hasExpectedRates)
                        {
                            if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
                                statColumns += ", " + name + "_expected_rate ";
                        }
                        if (rep.hasRiskAdjRates)
                        {
                            if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
                                statColumns += ", " + name + "_risk_adjusted_rate ";
                        }
                        if (rep.hasConfInterval && rep.hasRiskAdjRates)
                        {
                            if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
                            {
                                statColumns += ", " + name + "_risk_adj_ci_low ";
                                statColumns += ", " + name + "_risk_adj_ci_high ";
                            }
                        }
                        if (rep.hasSmoothedRates)
                        {
                            if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
                                statColumns += ", " + name + "_smoothed_rate ";
                        }
                    }

                    from = " FROM " + rep.sourceTable;
                    columns = indicatorColumns + (stratlist != null ? ", " + stratlist : "") + (rep.indicatorsAsColumns ? statColumns : ", module, indicator_number " + statColumns);
                }

                // rows are paged by the sort order of the last row on the previous page
                int lastSortOrder = currentPage < 1 ? -1 : pageEnds[currentPage - 1];

                // Example: report 12, 20 rows per page, page 1 after a first page ending at
                // sort_order 57 gives "SELECT top 20 sort_order ... WHERE report_id = 12 AND
                // sort_order > 57 ORDER BY sort_order". sort_order must stay the first column,
                // because the last row's first item is read back as the page end.
                sql = "SELECT  top " + rowsPerPage + "  sort_order " + columns + from +
                    " WHERE report_id = " + rep.id +
                    " AND sort_order > " + lastSortOrder;
                sql += " ORDER BY sort_order";

                @global.Logger.ShowQuery("Display report page", sql);
                cmd = new SqlCommand(sql, conn);

                SqlDataAdapter da = new SqlDataAdapter();
                // Mapping the default table name to sourceTable gives the filled DataTable that
                // name. It then matches the MappingName that SetupColumns gives the table style,
                // so the column styles apply.
                da.TableMappings.Add("Table", rep.sourceTable);
                cmd.CommandType = CommandType.Text;
                da.SelectCommand = cmd;
                try
                {
                    // A fresh DataSet for each page drops the previous page's rows before binding.
                    GridDataSet = new DataSet(rep.sourceTable);
                    da.Fill(GridDataSet);
                    this.Data.SetDataBinding(GridDataSet, rep.sourceTable);
                }
                catch (Exception e)
                {
                    @global.Logger.ShowError(e);
                    return;
                }

                // Records the sort_order of the last row on this page. An empty page records
                // nothing, so an empty report never indexes the zero-length pageEnds.
                int rowCount = GridDataSet.Tables[0].Rows.Count;
                int lastRow = 0;
                if (rowCount > 0)
                {
                    lastRow = (int)GridDataSet.Tables[0].Rows[rowCount - 1].ItemArray[0];
                    pageEnds[currentPage] = lastRow;
                }
            }
            catch (SqlException ex)
            {
                @global.Logger.ShowError(ex);
            }
        }
        #endregion

        #region NewFloatCol

		/// <summary>
		/// Creates one float column for the data grid.
		/// </summary>
		// .PARAMETER colname : the name in the resulting data set that we will map the column to
		// .PARAMETER label : the name that will show at the top of the column
		private DataGridTextBoxColumn NewFloatCol(string colname, string label)
		{
			@global.Logger.iAmAt("NewFloatCol()");
			DataGridTextBoxColumn col;

			col = new DataGridTextBoxColumn();
			// Example: precision 6 gives format N6, so 12.5 shows as 12.500000 with group
			// separators; nulls show as a dash.
			col.Format = "N" + @global.options.ReportPrecision;
			col.MappingName = colname;
			col.HeaderText = label;
			col.NullText = "-";
			col.Width = 100;
			col.Alignment = HorizontalAlignment.Right;
			return col;
		}
		#endregion

		#region NewIntCol 

		/// <summary>
		/// Creates one int column for the display grid.  This is used for number of denominators,
		/// populations, etc.
		/// </summary>
		// .PARAMETER col_name : the name of the column in the result set.  It is mapped to its value in the reuslt set.
		// .PARAMETER label : the label used for the column in the grid.
		private DataGridTextBoxColumn NewIntCol(string colname, string label)
		{
			// No format string is set, so values show as the data set holds them, and nulls show
			// as a dash.
			DataGridTextBoxColumn col = new DataGridTextBoxColumn();
			col.MappingName = colname;
			col.HeaderText = label;
			col.NullText = "-";
			col.Width = 80;
			col.Alignment = HorizontalAlignment.Right;
			return col;
		}
		#endregion
		#region SetupColumns 

		/// <summary>
		/// Sets up the display grid with the proper columns.  First it will create the indicator and 
		/// measure columns.  Then it will create the strat columns.  Then it will create columns to hold the 
		/// statistics for each report
		/// </summary>
		// .PARAMETER rep : Report that we are currently preparing to show.
		private void SetupColumns(Report rep)
		{
			@global.Logger.iAmAt("SetupColumns()");
			DataGridTextBoxColumn col;
			DataGridTableStyle table = new DataGridTableStyle();

			// Bold header font for this style. The grid ends up with this single style, which
			// replaces the one for the previous report.
			table.HeaderFont = new Font(table.HeaderFont, FontStyle.Bold);

			// create the first two colums, indicator names
			if (!rep.indicatorsAsColumns)
			{
				col = new DataGridTextBoxColumn();
				col.MappingName = "indicator";
				col.NullText = "err";
				col.HeaderText = (rep.indicatorsAsColumns ? "\n\n" : "\n") + "Indicator";
				col.Width = 60;
				table.GridColumnStyles.Add(col);

				if (rep.showIndicatorNames)
				{
					col = new DataGridTextBoxColumn();
					col.MappingName = "name";
					col.NullText = "err";
					col.HeaderText = "\nName";
					col.Width = 150;
					table.GridColumnStyles.Add(col);
				}
			}

			// Stratum columns map to strat1, strat2 and so on, and take their headers from the
			// report's stratum names, so strats must hold at least numStrats entries. In wide
			// reports the extra leading newline lines them up with the three-line indicator
			// headers.
			for (int i = 0; i < rep.numStrats; i++)
			{
				col = new DataGridTextBoxColumn();
				col.MappingName = "strat" + (i + 1);
				col.HeaderText = (rep.indicatorsAsColumns ? "\n\n" : "\n") + rep.strats[i];
				col.NullText = null;
				col.Width = 80;
				table.GridColumnStyles.Add(col);
			}

            // In the long layout, observed numerator and denominator always appear. Each rate
            // column follows its report flag, and the risk-adjusted limits need both risk-adjusted
            // rates and confidence intervals.
            if (!rep.indicatorsAsColumns)
			{
				table.GridColumnStyles.Add(NewIntCol("observed_numerator", "Observed\nNumerator"));
				table.GridColumnStyles.Add(NewIntCol("observed_denominator", "Observed\nDenominator"));

				if (rep.hasObservedRates) table.GridColumnStyles.Add(NewFloatCol("observed_rate", "Observed\nRate"));
				if (rep.hasExpectedRates) table.GridColumnStyles.Add(NewFloatCol("expected_rate", "Expected\nRate"));
				if (rep.hasOERatio) table.GridColumnStyles.Add(NewFloatCol("oe_ratio", "O/E\nRatio"));
				if (rep.hasPopRates) table.GridColumnStyles.Add(NewFloatCol("pop_rate", "Reference\nPop. Rate"));
				if (rep.hasRiskAdjRates) table.GridColumnStyles.Add(NewFloatCol("risk_adjusted_rate", "Risk Adjusted\nRate"));
				if (rep.hasSmoothedRates) table.GridColumnStyles.Add(NewFloatCol("smoothed_rate", "Smoothed\nRate"));
				if (rep.hasRiskAdjRates && rep.hasConfInterval)
				{
					table.GridColumnStyles.Add(NewFloatCol("risk_adj_ci_low", "Risk Adj. Conf.\nInt. Low"));
					table.GridColumnStyles.Add(NewFloatCol("risk_adj_ci_high", "Risk Adj. Conf.\nInt. High"));
				}
			}
			else
			{
				// Wide layout: one column for each composite found in report_data, headed by its
				// short name, followed by each indicator's columns in indicator-list order. The
				// reader uses conn as SwitchReports left it open.
				ArrayList Inds = GetIndicatorsForReport(conn, rep);

				string sql =
					"SELECT DISTINCT id, comp.short_name " +
					" FROM report_data rd" +
					" JOIN composites comp ON comp.id = rd.composite_id" +
					" ORDER BY comp.short_name ";

				@global.Logger.ShowQuery("Get composites for wide report", sql);

				SqlCommand cmd = new SqlCommand(sql, conn);
				SqlDataReader dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					// The mapping Composite plus the composite id points at the matching Composite
					// column of the wide table.
					table.GridColumnStyles.Add(NewFloatCol("Composite" + dr[0].ToString(), dr[1].ToString()));
				}
				dr.Close();

				// Each column maps to the indicator's colname plus a suffix, and its header puts
				// colname on its own line above the measure.
				foreach (Indicator Ind in Inds)
				{
					string name = Ind.colname;
					table.GridColumnStyles.Add(NewIntCol(name + "_observed_numerator", name + "\nObserved\nNumerator"));
					if (Ind.hasRates)
					{
						table.GridColumnStyles.Add(NewIntCol(name + "_observed_denominator", Ind + "\nObserved\nDenominator"));
					}

					if (Ind.hasRates && rep.hasObservedRates)
					{
						table.GridColumnStyles.Add(NewFloatCol(name + "_observed_rate", name + "\nObserved\nRate"));
					}

					if (rep.hasExpectedRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
							table.GridColumnStyles.Add(NewFloatCol(name + "_expected_rate", name + "\nExpected\nRate"));
					}

					if (rep.hasOERatio)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
							table.GridColumnStyles.Add(NewFloatCol(name + "_oe_ratio", name + "\nO/E Ratio"));
					}

					if (rep.hasPopRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
							table.GridColumnStyles.Add(NewFloatCol(name + "_pop_rate", name + "\nReference\nPop Rate"));
					}

					if (rep.hasRiskAdjRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
							table.GridColumnStyles.Add(NewFloatCol(name + "_risk_adjusted_rate", name + "\nRisk Adjusted\nRate"));
					}

					if (rep.hasConfInterval && rep.hasRiskAdjRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
						{
							table.GridColumnStyles.Add(NewFloatCol(name + "_risk_adj_ci_low", name + "\nRisk Adj. Conf.\nInt Low"));
							table.GridColumnStyles.Add(NewFloatCol(name + "_risk_adj_ci_high", name + "\nRisk Adj. Conf.\nInt High"));
						}
					}

					if (rep.hasSmoothedRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
							table.GridColumnStyles.Add(NewFloatCol(name + "_smoothed_rate", name + "\nSmoothed\nRate"));
					}
				}
			}

			// The style's MappingName must equal the DataTable name that FillDataGrid produces, or
			// the grid does not use this style.
			table.MappingName = rep.sourceTable;

			Data.TableStyles.Clear();
			Data.TableStyles.Add(table);
		}
		#endregion

		#region SaveReport

		private void SaveReport(Report rep, string fn)
		{
			@global.Logger.iAmAt("SaveReport()");
			if (rep == null) 
			{
				MessageBox.Show("You have no report selected");
				return;
			}

			string tsql;
			string header = "";
			string sasHeader = "";
			ArrayList hlist = new ArrayList();

			// The first three lines give the report name, its target and creation time, and its
			// rate basis. The rate basis is taken from the RatesPer label, which SwitchReports
			// filled for the displayed report.
			hlist.Add(rep.name);
			hlist.Add(rep.target + " report created " + rep.createdDate);
			hlist.Add(rep.name + ", Rates Per " + RatesPer.Text + "\n");

			// Saving marks the target as saved, which feeds the close prompts.
			statusSavedArea = statusSavedArea || rep.target.Equals("Area");
			statusSavedProvider = statusSavedProvider || rep.target.Equals("Provider");

			//build up the header line
			hlist.Add("");
			string stratColumns = "";
			// Long-layout exports start with module, indicator number and, optionally, name,
			// matching the first SELECT items built below.
			if (!rep.indicatorsAsColumns)
			{
				header += "Module,Indicator Number,";
				if (rep.showIndicatorNames)
				{
					header += "Name,";
				}
			}

			// The header gets every stratum name, and stratColumns becomes strat1 to stratN.
			// Example: numStrats 3 with names Age, Sex, Region gives the header "Age,Sex,Region,"
			// and the columns "strat1,strat2,strat3".
			if (rep.numStrats > 0)
			{
				header = header + rep.strats[0] + ",";
			}

			for (int i = 1; i < rep.numStrats; i++)
			{
				@global.Logger.Log(rep.strats[i]);
				header = header + rep.strats[i] + ",";
				stratColumns = stratColumns + "strat" + i + ",";
			}

			if (rep.numStrats > 0)
			{
				stratColumns = stratColumns + "strat" + rep.numStrats;
			}

			string columns = "";
			if (!rep.indicatorsAsColumns)
			{
				// The header and the column list are built from the same flags in the same order,
				// so each header name sits above its own value.
				header +=
					"Observed Numerator,Observed Denominator" +
					(rep.hasObservedRates ? ",Observed Rate" : "") +
					(rep.hasExpectedRates ? ",Expected Rate" : "") +
					(rep.hasOERatio ? ",O-E Ratio" : "") +
					(rep.hasPopRates ? ",Reference Pop Rate" : "") +
					(rep.hasRiskAdjRates ? ",Risk Adjusted Rate" : "") +
					(rep.hasRiskAdjRates && rep.hasConfInterval ? ",Risk Adj Conf Int. Low,Risk Adj Conf Int. High" : "") +
					(rep.hasSmoothedRates ? ",Smoothed Rate" : "");

				columns =
					" observed_numerator, observed_denominator " +
					(rep.hasObservedRates ? ", observed_rate " : "") +
					(rep.hasExpectedRates ? ", expected_rate " : "") +
					(rep.hasOERatio ? ", oe_ratio " : "") +
					(rep.hasPopRates ? ", pop_rate " : "") +
					(rep.hasRiskAdjRates ? ", risk_adjusted_rate  " : "") +
					(rep.hasRiskAdjRates && rep.hasConfInterval ? ", risk_adj_ci_low, risk_adj_ci_high" : "") +
					(rep.hasSmoothedRates ? ", smoothed_rate " : "");
			}
			else
			{
				// sasHeader starts from the same stratum names and differs from header only in the
				// indicator column names.
				sasHeader = header;

				// Composite columns come first, one per composite id found in report_data. Each is
				// followed by a comma that joins it to the first indicator's columns.
				tsql = "SELECT DISTINCT id, comp.short_name " +
					" FROM report_data rd" +
					" JOIN composites comp ON comp.id = rd.composite_id" +
					" ORDER BY comp.short_name ";

				@global.Logger.ShowQuery("Get composites for wide report", tsql);

				SqlCommand cmd = new SqlCommand(tsql, conn);

				// The constructor's cleanup may have closed the connection, so it is reopened
				// here.
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}

				SqlDataReader dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					columns = columns + "Composite" + dr[0].ToString() + ",";
					header = header + dr[1].ToString() + ",";
					sasHeader = sasHeader + "Composite" + dr[0].ToString() + ",";
				}
				dr.Close();

				ArrayList Inds = GetIndicatorsForReport(conn, rep);
				// firstind puts a separator before every indicator but the first, which keeps
				// columns, header and sasHeader aligned.
				bool firstind = true;

				foreach (Indicator Ind in Inds)
				{
					if (firstind == false)
					{
						columns += ", ";
						header += ",";
						sasHeader += ",";
					}
					firstind = false;

					string colname = Ind.colname;
					// SAS-style names join the target's first letter, the module's first two
					// letters and the last two digits of the indicator number, found by adding
					// 1000 and taking characters 2 and 3. Example: target Area, module XY and
					// indicator 7 give 1007, then "AXY07", and the numerator column is named
					// TAXY07. Indicators 7 and 107 both end in 07, and the module must have at
					// least two characters.
					int temp_ind = Ind.indicatorNumber + 1000;
					string index = temp_ind.ToString();
					//for SAS variables with more than 8 chars:
					string sascolname = rep.target.Substring(0, 1) + Ind.module.Substring(0, 2) + index.Substring(2, 2);

					columns += colname + "_observed_numerator ";
					header += colname + " Observed Numerator";
					sasHeader += "T" + sascolname;

					if (Ind.hasRates)
					{
						columns += ", " + colname + "_observed_denominator ";
						header += "," + colname + " Observed Denominator";
						sasHeader += ",P" + sascolname;
					}

					if (Ind.hasRates && rep.hasObservedRates)
					{
						columns += ", " + colname + "_observed_rate ";
						header += "," + colname + " Observed Rate";
						sasHeader += ",O" + sascolname;
					}

					if (rep.hasExpectedRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
						{
							columns += ", " + colname + "_expected_rate ";
							header += "," + colname + " Expected Rate";
							sasHeader += ",E" + sascolname;
						}
					}

					// Exported only for indicators that have rates and are risk adjusted, when the
					// report asks for them.
					if (Ind.hasRates && rep.hasOERatio)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
						{
							columns += ", " + colname + "_oe_ratio ";
							header += "," + colname + " O-E Ratio";
							sasHeader += ",ZOE" + sascolname;
						}
					}

					if (Ind.hasRates && rep.hasPopRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
						{
							columns += ", " + colname + "_pop_rate ";
							header += "," + colname + " Reference Pop Rate";
							sasHeader += ",ZRP" + sascolname;
						}
					}

					if (rep.hasRiskAdjRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
						{
							columns += ", " + colname + "_risk_adjusted_rate ";
							header += "," + colname + " Risk Adjusted Rate";
							sasHeader += ",R" + sascolname;
						}
					}

					if (rep.hasConfInterval && rep.hasRiskAdjRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
						{
							columns += ", " + colname + "_risk_adj_ci_low ";
							columns += ", " + colname + "_risk_adj_ci_high ";
							header += "," + colname + " Risk Adj Conf Int Low";
							sasHeader += ",L" + sascolname;
							header += "," + colname + " Risk Adj Conf Int High";
							sasHeader += ",U" + sascolname;
						}
					}

					if (rep.hasSmoothedRates)
					{
						if (Ind.riskAdjustPop || Ind.riskAdjustDischarge)
						{
							columns += ", " + colname + "_smoothed_rate ";
							header += "," + colname + " Smoothed Rate";
							sasHeader += ",S" + sascolname;
						}
					}
				}
			}

            // Example, for a long report with names and two strata: "SELECT ISNULL(rd.module,
            // comp.module), ISNULL(comp.short_name, ...), ISNULL(ind.name, comp.name), strat1,
            // strat2, observed_numerator, ... FROM <sourceTable> AS rd" with both joins, filtered
            // by report id and ordered by sort_order. The composites join is added only in the
            // long layout, and the indicators join only when names are shown.
            tsql =
                "SELECT " +
                (!rep.indicatorsAsColumns ? " ISNULL(rd.module, comp.module),  ISNULL(comp.short_name, CAST(rd.indicator_number AS varchar(10))), " : "") +
                (!rep.indicatorsAsColumns && rep.showIndicatorNames ? " ISNULL(ind.name, comp.name), " : "") +
                stratColumns + (stratColumns.Equals("") ? "" : ", ") +
                columns +
                " FROM " + rep.sourceTable + " AS rd " +
                (!rep.indicatorsAsColumns && rep.showIndicatorNames ? " LEFT OUTER JOIN indicators ind ON ind.module = rd.module AND ind.indicator_number = rd.indicator_number " : "") +
                (!rep.indicatorsAsColumns ? " LEFT OUTER JOIN composites comp ON comp.id = rd.composite_id " : "") +
                " WHERE report_id = " + rep.id +
                " ORDER BY sort_order";

			@global.Logger.ShowQuery("export query", tsql);

            // When the debug option is on, the SAS names replace the readable header line.
            if (debug.UseSASHeadersOnOutput)
            {
                header = sasHeader;
            }

            // Without the header option, the preamble is dropped and only the column header line
            // is passed on.
            if (!@global.options.IncludeHeaderInExportedFiles)
            {
                hlist = new ArrayList();
            }

            hlist.Add(header);

			// The query has no TOP and no page filter, so the whole report is passed for writing
			// rather than the grid's current page.
			FileWriter.WriteFileFromQuery(conn, tsql, hlist, fn);

			@global.Logger.Log("Finished writing file " + fn);
		}
		#endregion
		#region ReportChanged 

		// This is the event handler when the report is changed
		private void ReportChanged(object sender, EventArgs e)
		{
			@global.Logger.iAmAt("ReportChanged()");
			// Switching must come first, because it sets the columns, row count and pages that
			// FillDataGrid relies on.
			SwitchReports();
			FillDataGrid();
		}
		#endregion

		#region BackBtn_Click 

		// Button event handlers
		// .PARAMETER void : event arguments
		private void BackBtn_Click(object sender, EventArgs e)
		{
			// Going back reuses the page end recorded for the page before the target, so no
			// recount is needed.
			if (this.currentPage > 0)
			{
				this.currentPage--;
				ShowCurrentPage();
				FillDataGrid();
			}
		}
		#endregion
        #region CloseBtn_Click

		// closes the report form
		// .PARAMETER void : event arguments
		private void CloseBtn_Click(object sender, EventArgs e)
		{
			@global.Logger.iAmAt("CloseBtn_Click()");
			
			// Closes the indicator definitions window if one is still referenced.
			if (IndicatorListWindow != null)
			{
			    IndicatorListWindow.Close();
			}

			IndicatorListWindow = null;

			// No means close. Each check below can overwrite res, so when both targets need a
			// prompt the user is asked twice, and the Provider answer replaces the Area answer.
			DialogResult res = DialogResult.No;
			if (statusHasArea)
			{
				// The Area prompt appears when the Area report was not viewed, or when it was
				// viewed but not saved while the Provider report was saved.
				if (!statusViewedArea)
					res = MessageBox.Show("You haven't viewed the area report.\nWould you like view it now?", "Close Window", MessageBoxButtons.YesNoCancel);
				else if (statusSavedProvider && !statusSavedArea)
					res = MessageBox.Show("You've saved the provider report, but not the area report.\nWould you like to go back to the area report now?", "Close Window", MessageBoxButtons.YesNoCancel);
			}

			if (statusHasProvider)
			{
				if (!statusViewedProvider)
					res = MessageBox.Show("You haven't viewed the provider report.\nWould you like to view it now?", "Close Window", MessageBoxButtons.YesNoCancel);
				else if (statusSavedArea && !statusSavedProvider)
					res = MessageBox.Show("You've saved the area report, but not the provider report.\nWould you like to go back to the provider report now?", "Close Window", MessageBoxButtons.YesNoCancel);
			}

			// No closes the form; Cancel leaves it open as it is.
			if (res == DialogResult.No)
			{
				this.Close();
			}

			if (res == DialogResult.Yes)
			{
				// Yes moves the selection between indexes 0 and 1, so 0 becomes 1 and 1 becomes 0.
				// The change raises ReportChanged to show that report.
				ReportSelector.SelectedIndex = (ReportSelector.SelectedIndex + 1) % 2;
			}
		}
		#endregion

		#region NextBtn_Click 

		// Button event handlers
		// .PARAMETER void : event arguments
		private void NextBtn_Click(object sender, EventArgs e)
		{
			// Stops at the last page: with 3 pages the index never passes 2.
			if ((this.currentPage + 1) < numPages)
			{
				this.currentPage++;
				ShowCurrentPage();
				FillDataGrid();
			}
		}
		#endregion

		#region HelpBtn_Click 

		// Button event handlers
		// .PARAMETER void : event arguments
		private void HelpBtn_Click(object sender, EventArgs e)
		{
			// Opens the report-viewing help topic, passing this form's window handle as an int.
			Help.Show(Help.View_Report, (int)this.Handle);
		}
		#endregion
		#region ExportAllBtn_Click 

		/// <summary>
		/// This Button will export the entire report to a flat csv file
		/// </summary>
		// .PARAMETER void : event arguments
		private void ExportAllBtn_Click(object sender, EventArgs e)
		{
			@global.Logger.iAmAt("ExportAllBtn_Click()");
			Report rep = (Report)this.ReportSelector.SelectedItem;
			if (rep == null)
			{
				MessageBox.Show("You have no report selected");
				return;
			}

			// The dialog opens in the working directory.
			FilenameDialog.InitialDirectory = @global.WorkingDirectory;
			DialogResult res = FilenameDialog.ShowDialog();
			// Cancel or an empty name exports nothing.
			if ((res != DialogResult.Cancel) && (!FilenameDialog.FileName.Equals("")))
			{
				String filename = FilenameDialog.FileName;

				// The last four characters must be exactly ".csv". The check is case-sensitive, so
				// report.CSV is refused.
				if (filename.Substring(filename.Length - 4, 4) != ".csv")
				{
					MessageBox.Show("Only a file extension of 'csv' is allowed");
					return;
				}

				// HasSpecialChar passes a name back through filename, and a true result stops the
				// export before anything is written.
				bool specialChar = @global.options.HasSpecialChar(filename, out filename);

				if (specialChar)
				{
					MessageBox.Show("Special characters not allowed in file name");
					return;
				}

				@global.Logger.Log("Writing to " + filename);
				this.SaveReport(rep, filename);
			}
		}
		#endregion


		#region ExportSelected_Click 

		/// <summary>
		/// Button Event that shows the Composite Window,
		/// The window that is dependent on the selections made in the Providers window.
		/// These are Severity Measures.
		/// </summary>
		// .PARAMETER void : event arguments
		private void ExportSelected_Click(object sender, EventArgs e)
		{
			// The screen's parent must be a MainWindow, or this cast throws; the composite window
			// is shown modally over it.
			MainWindow parent = (MainWindow)this.Parent;
			@global.Logger.Log("Composites pressed");

			CompositeReport comp = new CompositeReport();
			comp.ShowDialog(parent);

			parent = null;
		}
		#endregion

		#region RowsPerPage_SelectedIndexChanged 

		// .PARAMETER sender : the c# object that is calling this function
		// .PARAMETER e : event arguments
		private void RowsPerPage_SelectedIndexChanged(object sender, EventArgs e)
		{
			@global.Logger.iAmAt("RowsPerPage_SelectedIndexChanged()");
			// A new page size recomputes the pages, returns to the first page and loads it.
			Repaginate();
			FillDataGrid();
		}
		#endregion

		#region IndicatorDefsLink_Click 

		/// <summary>
		/// This initializes the help window which shows indicator definitions.
		/// </summary>
		// .PARAMETER void : event arguments
		private void IndicatorDefsLink_Click(object sender, EventArgs e)
		{
			// ShowDialog blocks until the definitions window closes; the reference stays set until
			// CloseBtn_Click clears it.
			IndicatorListWindow = new HelpIndicatorList();
			IndicatorListWindow.ShowDialog(this.Parent);
		}
		#endregion


		#region Dispose 

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The connection that the report switches and exports leave open is disposed here.
			if (conn != null)
			{
				conn.Dispose();
				conn = null;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
        #endregion

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StratifiedReports));
			this.ControlsBox = new System.Windows.Forms.GroupBox();
			this.SelectCtrlCLabel = new System.Windows.Forms.Label();
			this.SelectReportLabel = new System.Windows.Forms.Label();
			this.IndicatorDefsLink = new System.Windows.Forms.Label();
			this.RowsPerPageLabel = new System.Windows.Forms.Label();
			this.RowsPerPage = new System.Windows.Forms.ComboBox();
			this.ReportSelector = new System.Windows.Forms.ComboBox();
			this.Data = new System.Windows.Forms.DataGrid();
			this.ReportBox = new System.Windows.Forms.GroupBox();
			this.RatesPer = new System.Windows.Forms.Label();
			this.RatesPerLabel = new System.Windows.Forms.Label();
			this.RowsInReport = new System.Windows.Forms.Label();
			this.LabelRowsInReport = new System.Windows.Forms.Label();
			this.SourceData = new System.Windows.Forms.Label();
			this.SourceDataLabel = new System.Windows.Forms.Label();
			this.ReportTitle = new System.Windows.Forms.Label();
			this.DateCreated = new System.Windows.Forms.Label();
			this.DateLabel = new System.Windows.Forms.Label();
			this.FilenameDialog = new System.Windows.Forms.SaveFileDialog();
			this.WorkArea.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
			this.ControlsBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Data)).BeginInit();
			this.ReportBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.ControlsBox);
			this.WorkArea.Controls.Add(this.Data);
			this.WorkArea.Controls.Add(this.ReportBox);
			this.WorkArea.Size = new System.Drawing.Size(816, 600);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 648);
			this.Buttons.Size = new System.Drawing.Size(810, 32);
			// 
			// Banner
			// 
			this.Banner.Image = ((System.Drawing.Image)(resources.GetObject("Banner.Image")));
			this.Banner.Size = new System.Drawing.Size(1016, 46);
			// 
			// ControlsBox
			// 
			this.ControlsBox.Controls.Add(this.SelectCtrlCLabel);
			this.ControlsBox.Controls.Add(this.SelectReportLabel);
			this.ControlsBox.Controls.Add(this.IndicatorDefsLink);
			this.ControlsBox.Controls.Add(this.RowsPerPageLabel);
			this.ControlsBox.Controls.Add(this.RowsPerPage);
			this.ControlsBox.Controls.Add(this.ReportSelector);
			this.ControlsBox.Location = new System.Drawing.Point(544, 8);
			this.ControlsBox.Name = "ControlsBox";
			this.ControlsBox.Size = new System.Drawing.Size(248, 136);
			this.ControlsBox.TabIndex = 13;
			this.ControlsBox.TabStop = false;
			this.ControlsBox.Text = "Controls";
			// 
			// SelectCtrlCLabel
			// 
			this.SelectCtrlCLabel.ForeColor = System.Drawing.Color.DarkBlue;
			this.SelectCtrlCLabel.Location = new System.Drawing.Point(16, 112);
			this.SelectCtrlCLabel.Name = "SelectCtrlCLabel";
			this.SelectCtrlCLabel.Size = new System.Drawing.Size(216, 16);
			this.SelectCtrlCLabel.TabIndex = 15;
			this.SelectCtrlCLabel.Text = "Select cells then use <Ctrl>-C to copy";
			this.SelectCtrlCLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// SelectReportLabel
			// 
			this.SelectReportLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SelectReportLabel.Location = new System.Drawing.Point(16, 16);
			this.SelectReportLabel.Name = "SelectReportLabel";
			this.SelectReportLabel.Size = new System.Drawing.Size(104, 23);
			this.SelectReportLabel.TabIndex = 14;
			this.SelectReportLabel.Text = "Select Report:";
			this.SelectReportLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// IndicatorDefsLink
			// 
			this.IndicatorDefsLink.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.IndicatorDefsLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.IndicatorDefsLink.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.IndicatorDefsLink.Location = new System.Drawing.Point(24, 88);
			this.IndicatorDefsLink.Name = "IndicatorDefsLink";
			this.IndicatorDefsLink.Size = new System.Drawing.Size(208, 23);
			this.IndicatorDefsLink.TabIndex = 13;
			this.IndicatorDefsLink.Text = "Show Indicator Definitions Window";
			this.IndicatorDefsLink.Click += new System.EventHandler(this.IndicatorDefsLink_Click);
			// 
			// RowsPerPageLabel
			// 
			this.RowsPerPageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.RowsPerPageLabel.Location = new System.Drawing.Point(16, 48);
			this.RowsPerPageLabel.Name = "RowsPerPageLabel";
			this.RowsPerPageLabel.Size = new System.Drawing.Size(104, 23);
			this.RowsPerPageLabel.TabIndex = 11;
			this.RowsPerPageLabel.Text = "Rows Per Page:";
			this.RowsPerPageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// RowsPerPage
			// 
			this.RowsPerPage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RowsPerPage.Location = new System.Drawing.Point(168, 48);
			this.RowsPerPage.Name = "RowsPerPage";
			this.RowsPerPage.Size = new System.Drawing.Size(64, 23);
			this.RowsPerPage.TabIndex = 12;
			this.RowsPerPage.SelectedIndexChanged += new System.EventHandler(this.RowsPerPage_SelectedIndexChanged);
			// 
			// ReportSelector
			// 
			this.ReportSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ReportSelector.Location = new System.Drawing.Point(144, 16);
			this.ReportSelector.Name = "ReportSelector";
			this.ReportSelector.Size = new System.Drawing.Size(88, 23);
			this.ReportSelector.TabIndex = 3;
			this.ReportSelector.SelectedIndexChanged += new System.EventHandler(this.ReportChanged);
			// 
			// Data
			// 
			this.Data.BackgroundColor = System.Drawing.Color.WhiteSmoke;
			this.Data.CaptionBackColor = System.Drawing.Color.AliceBlue;
			this.Data.CaptionVisible = false;
			this.Data.DataMember = "";
			this.Data.FlatMode = true;
			this.Data.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.Data.Location = new System.Drawing.Point(8, 152);
			this.Data.Name = "Data";
			this.Data.ReadOnly = true;
			this.Data.Size = new System.Drawing.Size(784, 440);
			this.Data.TabIndex = 2;
			// 
			// ReportBox
			// 
			this.ReportBox.Controls.Add(this.RatesPer);
			this.ReportBox.Controls.Add(this.RatesPerLabel);
			this.ReportBox.Controls.Add(this.RowsInReport);
			this.ReportBox.Controls.Add(this.LabelRowsInReport);
			this.ReportBox.Controls.Add(this.SourceData);
			this.ReportBox.Controls.Add(this.SourceDataLabel);
			this.ReportBox.Controls.Add(this.ReportTitle);
			this.ReportBox.Controls.Add(this.DateCreated);
			this.ReportBox.Controls.Add(this.DateLabel);
			this.ReportBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ReportBox.Location = new System.Drawing.Point(8, 8);
			this.ReportBox.Name = "ReportBox";
			this.ReportBox.Size = new System.Drawing.Size(528, 136);
			this.ReportBox.TabIndex = 1;
			this.ReportBox.TabStop = false;
			this.ReportBox.Text = "Report";
			// 
			// RatesPer
			// 
			this.RatesPer.Location = new System.Drawing.Point(96, 96);
			this.RatesPer.Name = "RatesPer";
			this.RatesPer.Size = new System.Drawing.Size(152, 23);
			this.RatesPer.TabIndex = 14;
			// 
			// RatesPerLabel
			// 
			this.RatesPerLabel.AutoSize = true;
			this.RatesPerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.RatesPerLabel.Location = new System.Drawing.Point(8, 96);
			this.RatesPerLabel.Name = "RatesPerLabel";
			this.RatesPerLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.RatesPerLabel.Size = new System.Drawing.Size(74, 15);
			this.RatesPerLabel.TabIndex = 13;
			this.RatesPerLabel.Text = "Rates Per:";
			// 
			// RowsInReport
			// 
			this.RowsInReport.Location = new System.Drawing.Point(376, 72);
			this.RowsInReport.Name = "RowsInReport";
			this.RowsInReport.Size = new System.Drawing.Size(80, 23);
			this.RowsInReport.TabIndex = 12;
			// 
			// LabelRowsInReport
			// 
			this.LabelRowsInReport.AutoSize = true;
			this.LabelRowsInReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LabelRowsInReport.Location = new System.Drawing.Point(272, 72);
			this.LabelRowsInReport.Name = "LabelRowsInReport";
			this.LabelRowsInReport.Size = new System.Drawing.Size(109, 15);
			this.LabelRowsInReport.TabIndex = 11;
			this.LabelRowsInReport.Text = "Rows in Report:";
			// 
			// SourceData
			// 
			this.SourceData.Location = new System.Drawing.Point(96, 48);
			this.SourceData.Name = "SourceData";
			this.SourceData.Size = new System.Drawing.Size(376, 23);
			this.SourceData.TabIndex = 10;
			// 
			// SourceDataLabel
			// 
			this.SourceDataLabel.AutoSize = true;
			this.SourceDataLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SourceDataLabel.Location = new System.Drawing.Point(8, 48);
			this.SourceDataLabel.Name = "SourceDataLabel";
			this.SourceDataLabel.Size = new System.Drawing.Size(90, 15);
			this.SourceDataLabel.TabIndex = 9;
			this.SourceDataLabel.Text = "Source Data:";
			// 
			// ReportTitle
			// 
			this.ReportTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ReportTitle.Location = new System.Drawing.Point(8, 16);
			this.ReportTitle.Name = "ReportTitle";
			this.ReportTitle.Size = new System.Drawing.Size(368, 23);
			this.ReportTitle.TabIndex = 8;
			// 
			// DateCreated
			// 
			this.DateCreated.Location = new System.Drawing.Point(96, 72);
			this.DateCreated.Name = "DateCreated";
			this.DateCreated.Size = new System.Drawing.Size(152, 23);
			this.DateCreated.TabIndex = 7;
			// 
			// DateLabel
			// 
			this.DateLabel.AutoSize = true;
			this.DateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DateLabel.Location = new System.Drawing.Point(8, 72);
			this.DateLabel.Name = "DateLabel";
			this.DateLabel.Size = new System.Drawing.Size(95, 15);
			this.DateLabel.TabIndex = 6;
			this.DateLabel.Text = "Date Created:";
			// 
			// FilenameDialog
			// 
			this.FilenameDialog.DefaultExt = "csv";
			this.FilenameDialog.Filter = "Comma Separated (*.csv)|*.csv";
			this.FilenameDialog.Title = "Save Report";
			// 
			// StratifiedReports
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(810, 680);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "StratifiedReports";
			this.Text = "Reports";
			this.WorkArea.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
			this.ControlsBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.Data)).EndInit();
			this.ReportBox.ResumeLayout(false);
			this.ReportBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
