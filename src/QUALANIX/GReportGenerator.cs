/*
 * Prepares the rows of one report in the SQL Server table report_data and shows progress on a
 * wizard screen. GetIndicators loads the selected indicators for the current target. SetupHeader
 * writes the report_list entry and fills allStrats, the stratifier list that the risk-adjustment,
 * smoothing, interval and truncation steps read to choose their formulas, so it must run before
 * CalcAllRates. CalcAllRates then runs the rate steps in a fixed order, because each step reads
 * columns an earlier step wrote. Most steps catch SqlException, log it and return, so one failed
 * statement leaves later steps to run on incomplete data.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace QUALANIX
{
	/// <summary>
	/// Wizard screen holding the progress labels, the spinner and the SQL steps that turn counts in
	/// report_data into rates for a single report id.
	/// </summary>
	public class GReportGenerator : GWizardScreen
	{
		protected System.ComponentModel.IContainer components;

		protected System.Windows.Forms.Label ProgressLabel;
		protected System.Windows.Forms.PictureBox PrettySidePicture;
		protected System.Windows.Forms.Label TitleLabel;
		protected System.Windows.Forms.GroupBox ProgressBox;
		protected System.Windows.Forms.Label WorkingSpinner;
		protected System.Windows.Forms.Label WhatIsThisScreenFor;
		protected System.Windows.Forms.Label ReportLabel;
		protected System.Windows.Forms.Label IndicatorsLabel;
		protected System.Windows.Forms.Label StratsLabel;
		protected System.Windows.Forms.Label ShowReport;
		protected System.Windows.Forms.Label ShowIndicator;
		protected System.Windows.Forms.Label ShowStatus;
		protected System.Windows.Forms.Label ShowStratifiers;
		protected System.Windows.Forms.Label CurrentIndicatorLabel;
		protected System.Windows.Forms.Label ShowIndicatorProgress;

		protected ArrayList indicators;
		protected int rowsRead;
		private int procstrat = 0;

		/// <summary>
		/// Characters trimmed from the end of the comma-joined column, parameter and stratifier
		/// lists that SetupHeader builds.
		/// </summary>
		protected char[] commaspace = new char[] { ',', ' ' };
		private int defx = @global.MAXCOLS;
		/// <summary>
		/// Each stratifier name from SetupHeader followed by ", ", so "County" alone becomes
		/// "County, ". It stays empty until SetupHeader runs. The literals "", "County, " and
		/// "Hospital ID, " select the whole-row formulas, and any other value selects the
		/// total-row-only formulas.
		/// </summary>
		private string allStrats = "";

		private int spinnerIndex = 0;
		private string[] spinnerChars = new string[] { "-", "\\", "|", "/" };
		/// <summary>
		/// Every long step calls this so the screen shows activity between SQL statements.
		/// </summary>
		protected void Spin()
		{
			// The index wraps modulo the four characters: from index 3, (3 + 1) % 4 = 0 shows "-"
			// again.
			spinnerIndex = (spinnerIndex + 1) % spinnerChars.Length;
			WorkingSpinner.Text = spinnerChars[spinnerIndex];
		}
		protected void SpinStop()
		{
			WorkingSpinner.Text = "";
		}

		public GReportGenerator()
		{
			InitializeComponent();
			// Area reports and provider reports open different help pages.
			helpPage = @global.Target == Target.Area ? Help.Generating_Report : Help.Generating_Report_Provider_Report_Wizard;
		}
		/// <summary>
		/// Logs the cancellation after the base screen has handled it.
		/// </summary>
		public override void CancelScreen()
		{
			base.CancelScreen();
			@global.Logger.Log("\nCancelling Report Generation\n");
		}
		/// <summary>
		/// Returns one Indicator for each indicator row marked selected and visible for the current
		/// target, either 'Provider' or 'Area'. On a SqlException it logs the query and the
		/// message, then returns the indicators read so far, which may be none.
		/// </summary>
		protected ArrayList GetIndicators(SqlConnection conn)
		{
			string query = null;
			SqlCommand selectCommand;
			SqlDataReader rdr;
			ArrayList selected = new ArrayList();

			// fetch the indicators selected for this report
			try
			{
				// Column order matters, because the reader below fetches values by ordinal from 0
				// to 12. The cast makes id readable with GetInt32.
				query = 
					"SELECT module, indicator_number, cast(id as int)" +
					", target, colname, summary_table" +
					", summarize_num, summarize_den, risk_adjust_discharge, risk_adjust_pop" +
					", is_composite, is_selected, risk_adj_method " +
					"FROM indicators " +
					" WHERE is_selected = 'Y' AND is_visible = 'Y' " +
					" AND target = " + (@global.Target == Target.Provider ? "'Provider'" : "'Area'");

				selectCommand = new SqlCommand(query, conn);

				rdr = selectCommand.ExecuteReader();

				while (rdr.Read())
				{
					// Column 5 is the normal summary table. It is replaced by the without-POA
					// provider table only when POA rate calculation is off and risk_adj_method
					// (column 12) is 'mcmc'. For example, with the option off, 'mcmc' gives
					// sum_provider_w_denom_wopoa and 'obsv' keeps column 5. CalcPopRate switches
					// to the without-POA rates under the same condition.
					string summaryTable = ((@global.options.UsePOARateCalc) || (rdr.GetString(12) != "mcmc")) ? rdr.GetString(5) : ("sum_provider_w_denom_wopoa");

					// Columns 0 to 11 go to the constructor in order, with the chosen summary
					// table in place of column 5. Column 12 is used only for that choice. GetInt16
					// requires indicator_number to be a smallint column.
					Indicator ind = new Indicator(rdr.GetString(0), rdr.GetInt16(1), rdr.GetInt32(2), rdr.GetString(3),
						rdr.GetString(4), summaryTable, rdr.GetString(6), rdr.GetString(7), rdr.GetString(8)
					, rdr.GetString(9), rdr.GetString(10), rdr.GetString(11));

					selected.Add(ind);
				}
				rdr.Close();

				// The count is logged only on success; an error skips this line.
				@global.Logger.Log(selected.Count + " indicators are selected for this report.");
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("Get indicators", query);
				@global.Logger.ShowError(ex.Message);
			}

			return selected;
		}

		/// <summary>
		/// Empties the working and report tables, including report_list, so SetupHeader afterwards
		/// starts numbering at 1. Query does not catch errors, so a SqlException stops the sequence
		/// at the failing statement, and the statements before it stay applied.
		/// </summary>
		protected void ClearOldReports(SqlConnection conn)
		{
			// no saving old reports - clear them out
			try
			{
				if (conn.State != ConnectionState.Open)
					conn.Open();

				// clear reports
				Query(conn, "TRUNCATE TABLE area_report_control");
				Query(conn, "TRUNCATE TABLE area_stratified_populations ");
				Query(conn, "TRUNCATE TABLE area_stratified_discharges ");
				Query(conn, "TRUNCATE TABLE area_population_temp ");
				Query(conn, "TRUNCATE TABLE report_data");
				Query(conn, "DELETE report_data_area");
				Query(conn, "DELETE report_data_provider");
				Query(conn, "DELETE report_list");
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Runs every enabled rate step for one report. Suppression comes first, so deleted cells
		/// never get rates. pop_rate must exist before risk adjustment, and risk_adjusted_rate and
		/// observed_se must exist before intervals and smoothing. Clamping to 0..1 happens on
		/// fractions before RatesPer scales them, so a scaled value such as 500 per 1000 is never
		/// clamped back to 1.
		/// </summary>
		protected void CalcAllRates(SqlConnection conn, int reportId)
		{
			try
			{
				Spin();

				// do these calculations first
				if (@global.options.ApplyCellSuppression)
				{
					// CalcCellSuppress checks the same option again and also returns when the size
					// is below 1.
					CalcCellSuppress(conn, reportId);
				}
				Spin();

				// Always runs, because every later formula reads observed_rate or expected_rate.
				CalcObservedAndExpected(conn, reportId);
				Spin();

				if (@global.options.CalculatePopRate)
				{
					CalcPopRate(conn, reportId);
				}
				Spin();


				// Smoothing alone also needs this step, since every smoothed formula reads
				// risk_adjusted_rate.
				if (@global.options.CalculateRiskAdjustedRates || @global.options.CalculateSmoothedRates)
				{
					// calculates the risk adjusted rates
					CalcRiskAdjust(conn, reportId);
				}
				Spin();

				if (@global.options.CalculateOERatio)
				{
					// calculate the O/E ratio
					CalcOERatio(conn, reportId);
				}
				Spin();

				// The intervals write observed_se, which the 'obsv' smoothing formula reads in the
				// next step.
				if (@global.options.CalculateConfidenceInterval)
				{
					// calculates the confidence interval error bars
					CalcConfidenceIntervals(conn, reportId);
				}
				Spin();

				// calculate the smoothed rates
				if (@global.options.CalculateSmoothedRates)
				{
					CalcSmoothedRates(conn, reportId);
				}
				Spin();

				// and Truncate
				CalcTruncateRates(conn, reportId);
				// Truncation changes expected_rate and interval bounds, so the refresh recomputes
				// the values derived from them.
				Spin();

				// Might have nulled-out some fo the observed_rate fields in truncation
				CalcRefreshRates(conn, reportId);
				Spin();

				// multiply everything by @global.options.RatesPer
				if (@global.options.RatesPer != 1)
				{
					// Scaling is the last change to the rates. Running it twice would multiply the
					// rates twice.
					CalcRatesPer(conn, reportId);
				}
				Spin();

				// Find cases where observed_denominator is null but has observed_numerator.
				// These cases will have no rates/oe ratios but will have discharges.
				// Log an error.
				string query = " SELECT COUNT(*) FROM report_data rd " +
					" JOIN indicators ind ON ind.indicator_number = rd.indicator_number " +
					" AND ind.module = rd.module " +
					" WHERE rd.report_id = " + reportId +
					" AND rd.observed_numerator > 0 AND rd.observed_denominator IS NULL AND ind.has_rates = 'Y'";

				// The query counts rows of rate-bearing indicators that have a positive numerator
				// but no denominator; such rows got no observed rate above.
				SqlCommand count = new SqlCommand(query, conn);

				// COUNT(*) comes back as int, so the direct cast holds.
				int c = (int)count.ExecuteScalar();
				Spin();

				// The condition is only reported; the report is still produced with those rows
				// lacking rates.
				if (c > 0)
				{
					@global.Logger.ShowError("Data Error: Observed outcomes found in " + c +
						" stratified cells that do not have populations from the census data.");

				}
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Sets observed_rate and expected_rate for every row of the report, then copies
		/// parent_indicator from indicators. A row whose divisor is 0 keeps its previous value in
		/// that column.
		/// </summary>
		protected void CalcObservedAndExpected(SqlConnection conn, int reportId)
		{
			try
			{
				SqlCommand command;
				string str;

				// The 1.0 factor forces decimal division. Integer division would turn 3 / 400 into
				// 0. The expected divisor is pcount when it is not null, otherwise
				// observed_denominator: expected_numerator 8 with no pcount and denominator 400
				// gives 0.02.
				str = " UPDATE report_data SET " +
					"  observed_rate = (1.0 * observed_numerator / observed_denominator) " +
					" WHERE report_id = " + reportId + " AND observed_denominator <> 0 " +
					" ; UPDATE report_data SET " +
					"  expected_rate = (1.0 * expected_numerator / ISNULL(pcount, observed_denominator)) " +
					" WHERE report_id = " + reportId + " AND ISNULL(pcount, observed_denominator) <> 0" +
					" ; UPDATE report_data SET parent_indicator = ind.parent_indicator " +
					" FROM report_data JOIN indicators ind" +
					" ON report_data.module = ind.module AND ind.indicator_number = report_data.indicator_number" +
					" WHERE report_id = " + reportId + " AND ind.parent_indicator is not null " +
					" ; ";
				ShowStatus.Text = "Calculating Rates";

				command = new SqlCommand(str, conn);
				command.ExecuteNonQuery();

				// Nulling expected_rate for PDI 6 also keeps those rows out of risk adjustment,
				// O/E and smoothing, since those updates need expected_rate <> 0, and NULL <> 0 is
				// not true.
				str = " ; UPDATE report_data SET  expected_rate = null WHERE report_id = " + reportId + " AND expected_rate is not null AND (module = 'PDI' AND indicator_number = 6);";
				ShowStatus.Text = "Suppressing PDI6";

				command = new SqlCommand(str, conn);
				command.ExecuteNonQuery();
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Does nothing unless totals are enabled. It inserts one 'TOTAL' row per call, summing the
		/// non-total rows of the given indicator. The rate steps then treat it like any other row,
		/// so it must exist before they run in order to get rates.
		/// </summary>
		protected void CalcTotalRow(SqlConnection conn, int reportId, Indicator ind)
		{
			if (!@global.options.CalculateTotals)
				return;

			try
			{

				SqlCommand command;
				string str;

				// An aggregate without GROUP BY always returns one row, so a total row is inserted
				// even when no source rows exist, with NULL sums. A repeated call adds another
				// total row.
				str =
					"INSERT INTO report_data (report_id, module, indicator_number, is_total_row, strat1, " +
					" observed_numerator, observed_denominator, expected_numerator, expected_dse) " +
					"SELECT " + reportId +
					", " + ind.quotedModule + ", " + ind.indicatorNumber + ", 'Y', 'TOTAL', " +
					" SUM(observed_numerator), SUM(observed_denominator) " +
					", SUM(expected_numerator), sum(expected_dse) " +
					"  FROM report_data " +
					" WHERE report_id = " + reportId + " AND module = " + ind.quotedModule + " AND indicator_number = " + ind.indicatorNumber +
					" AND is_total_row = 'N'";

				command = new SqlCommand(str, conn);

				Spin();
				command.ExecuteNonQuery();
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Multiplies the listed rate and interval columns by RatesPer: 0.0125 with RatesPer 1000
		/// becomes 12.5. NULL values stay NULL. pop_rate and oe_ratio are not in the list.
		/// </summary>
		protected void CalcRatesPer(SqlConnection conn, int reportId)
		{
			try
			{

				SqlCommand command;
				string str;

				int ratesPer = @global.options.RatesPer;

				if (ratesPer != 1)
				{

					// Only the report id is passed as a parameter. RatesPer is an int and is
					// written into the text.
					str =
						"UPDATE report_data " +
						" SET observed_rate = observed_rate * " + ratesPer +
						", expected_rate = expected_rate * " + ratesPer +
						", risk_adjusted_rate = risk_adjusted_rate * " + ratesPer +
						", smoothed_rate = smoothed_rate * " + ratesPer +
						", observed_ci_low = observed_ci_low * " + ratesPer +
						", observed_ci_high = observed_ci_high * " + ratesPer +
						", risk_adj_ci_low = risk_adj_ci_low * " + ratesPer +
						", risk_adj_ci_high = risk_adj_ci_high * " + ratesPer +
						" WHERE report_id = @REPORTID";

					command = new SqlCommand(str, conn);
					command.Parameters.AddWithValue("@REPORTID", reportId);

					command.ExecuteNonQuery();
				}
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// The column is clamped to the range 0 to 1. An area report by quarter needs no division
		/// here: its expected numerators are already per quarter (AreaReportGenerator), and
		/// provider expected values are sums over discharges.
		/// </summary>
		protected void TruncateRate(SqlConnection conn, int reportId, string colname)
		{
			string query;
			SqlCommand command;

			// colname is concatenated into the statement, so it must be a column name of
			// report_data. Errors are not caught here and reach the caller's handler.
			Spin();
			query = "UPDATE report_data SET " + colname + " = 0  " +
			"WHERE report_id = " + reportId + " AND " + colname + " < 0";

			command = new SqlCommand(query, conn);
			int n = command.ExecuteNonQuery();
			if (n > 0)
				@global.Logger.Log("Adjusted " + colname + " = 0 for " + n + " rows");

			Spin();
			// Values above 1 become 1, so an expected_rate of 1.2 is stored as 1. A value of
			// -0.003 was already set to 0 by the statement above.
			query = "UPDATE report_data SET " + colname + " = 1 " +
				" WHERE report_id = " + reportId + " AND " + colname + "> 1";

			command = new SqlCommand(query, conn);
			n = command.ExecuteNonQuery();
			if (n > 0)
				@global.Logger.Log("Adjusted " + colname + " = 1 for " + n + " rows");
		}

		/// <summary>
		/// True with no stratifier, or with County or Hospital ID alone: every row then holds a rate
		/// that is clamped at 1. Finer strata hold a plain O/E ratio that may exceed 1.
		/// </summary>
		private bool ClampsEveryRowAtOne
		{
			get { return (allStrats == "County, ") || (allStrats == "Hospital ID, ") || (allStrats == ""); }
		}

		/// <summary>
		/// Clamps negative values to 0 on every row. The clamp at 1 applies to every row only when
		/// ClampsEveryRowAtOne holds; otherwise it applies to total rows only.
		/// </summary>
		protected void TruncateRateConditional(SqlConnection conn, int reportId, string colname)
		{
			Spin();
			string query;
			SqlCommand command;

			query = "UPDATE report_data SET " + colname + " = 0  " +
				"WHERE report_id = " + reportId + " AND " + colname + " < 0";

			command = new SqlCommand(query, conn);
			int n = command.ExecuteNonQuery();
			if (n > 0)
				@global.Logger.Log("Adjusted " + colname + " = 0 for " + n + " rows");

			Spin();
			// For example, allStrats "County, Age, " leaves a stratified O/E value of 1.4
			// unchanged and clamps only the total row.
			if (ClampsEveryRowAtOne)
			{
				query = "UPDATE report_data SET " + colname + " = 1 " +
					" WHERE report_id = " + reportId + " AND " + colname + "> 1";

				command = new SqlCommand(query, conn);
				n = command.ExecuteNonQuery();
				if (n > 0)
					@global.Logger.Log("Adjusted " + colname + " = 1 for " + n + " rows");
			}
			else
			{
				query = "UPDATE report_data SET " + colname + " = 1 " +
					" WHERE report_id = " + reportId + " AND " + colname + "> 1 AND is_total_row = 'Y'";
				command = new SqlCommand(query, conn);
				n = command.ExecuteNonQuery();
				if (n > 0)
					@global.Logger.Log("Adjusted " + colname + " = 1 for " + n + " rows");
			}
		}

		/// <summary>
		/// Risk-adjusted rate and its upper CI bound use the conditional clamp, since they follow
		/// the O/E scale on stratified rows. All other columns are clamped unconditionally.
		/// </summary>
		protected void CalcTruncateRates(SqlConnection conn, int reportId)
		{
			try
			{
				// observed_rate and smoothed_rate are not clamped here. Smoothed rates are clamped
				// inside CalcSmoothedRates.
				TruncateRate(conn, reportId, "expected_rate");

				// The trailing space in this column name does no harm, because the name is
				// concatenated into SQL.
				TruncateRateConditional(conn, reportId, "risk_adjusted_rate ");

				TruncateRate(conn, reportId, "observed_ci_high");
				TruncateRate(conn, reportId, "observed_ci_low");

				TruncateRateConditional(conn, reportId, "risk_adj_ci_high");
				TruncateRate(conn, reportId, "risk_adj_ci_low");
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Deletes the small cells of the report before any rate is computed. A row goes when its
		/// numerator, its denominator or their difference is below the configured size.
		/// </summary>
		protected void CalcCellSuppress(SqlConnection conn, int reportId)
		{
			// The option is tested here as well as in CalcAllRates, so a direct call is also
			// guarded.
			if (!@global.options.ApplyCellSuppression || @global.options.CellSuppressionSize < 1)
				return;

			try
			{
				SqlCommand command;
				string str;
				int n;
				int min = @global.options.CellSuppressionSize;

				// Cell SUPPRESSION
				// delete cells
				str =
					"DELETE report_data WHERE report_id = @REPORTID" +
					" AND ( observed_numerator < @MIN" +
					" OR observed_denominator < @MIN" +
					" OR observed_denominator - observed_numerator < @MIN)";

				// With a size of 11, numerator 5 is deleted, and so is numerator 395 over
				// denominator 400, since 400 - 395 = 5. A comparison against NULL is not true, so
				// a NULL column alone deletes nothing.
				command = new SqlCommand(str, conn);
				command.Parameters.AddWithValue("@REPORTID", reportId);
				command.Parameters.AddWithValue("@MIN", min);
				n = command.ExecuteNonQuery();

				@global.Logger.Log("Cell supression (size = " + min + ") deleted " + n + " cells.");
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Without stratifiers, or with County or Hospital ID alone, every row gets observed /
		/// expected * pop_rate. For example, 0.03 / 0.02 * 0.01 = 0.015. Otherwise only total rows
		/// get that value, and stratified rows keep the plain ratio 1.5. Rows whose expected_rate
		/// is 0 or NULL are left unchanged.
		/// </summary>
		protected void CalcRiskAdjust(SqlConnection conn, int reportId)
		{
			try
			{
				SqlCommand command;
				string str;

				// no risk adjustment at the county level or hospital level
				if ((allStrats == "County, ") || (allStrats == "Hospital ID, ") || (allStrats == ""))
				{
					// This condition is the same test as ClampsEveryRowAtOne.
					str = " UPDATE report_data " +
						" SET risk_adjusted_rate = observed_rate / expected_rate * pop_rate " +
						" FROM report_data " +
						" WHERE expected_rate <> 0 AND report_id = " + reportId;

					command = new SqlCommand(str, conn);
					command.ExecuteNonQuery();
				}

				// same risk adjustment for all other (lower) levels as the "Total" level
				else
				{
					str = " UPDATE report_data " +
						" SET risk_adjusted_rate = " +
						" Case When is_total_row = 'Y' " +
						" Then observed_rate / expected_rate * pop_rate " +
						" Else observed_rate / expected_rate " +
						" End " +
						" FROM report_data " +
						" WHERE expected_rate <> 0 AND report_id = " + reportId;

					command = new SqlCommand(str, conn);
					command.ExecuteNonQuery();
				}
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Stores observed / expected for rows with a nonzero expected rate, for example 0.03 /
		/// 0.02 = 1.5. It does not depend on the stratifiers.
		/// </summary>
		protected void CalcOERatio(SqlConnection conn, int reportId)
		{
			try
			{
				SqlCommand command;
				string str;

				str = " UPDATE report_data " +
					" SET oe_ratio = observed_rate / expected_rate " +
					" FROM report_data " +
					" WHERE expected_rate <> 0 AND report_id = " + reportId;

				command = new SqlCommand(str, conn);
				command.ExecuteNonQuery();
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Copies pop_rate and signal from indicator_rates for each indicator of the report. A row
		/// with has_poa 'X' joins every ra_parameters row. Only positive population rates are used.
		/// The has_povcat filter keeps rows marked 'X' plus those matching the poverty-category
		/// option.
		/// </summary>
		protected void CalcPopRate(SqlConnection conn, int reportId)
		{
			SqlCommand command;
			string str = null;

			try
			{
				str = " UPDATE report_data " +
					" SET pop_rate = pop.pop_rate, signal = pop.signal " +
					" FROM report_data " +
					" JOIN indicator_rates pop " +
					"      ON report_data.module = pop.module " +
					"     AND report_data.indicator_number = pop.indicator_number " +
					" JOIN ra_parameters parm ON parm.has_poa = pop.has_poa OR pop.has_poa = 'X' " +
					" WHERE pop.pop_rate > 0 " +
					" AND ( has_povcat = 'X' OR has_povcat = " + (@global.options.UsePovcatRiskAdjustment ? "'Y'" : "'N'") + ")" +
					" AND report_id = " + reportId + "";

				// Rows with no matching positive pop_rate keep their previous pop_rate, and the
				// risk-adjusted and smoothed formulas that read it follow from that.
				command = new SqlCommand(str, conn);
				command.ExecuteNonQuery();

				// Without POA rate calculation, mcmc indicators are overwritten with the
				// without-POA columns. This must run after the general update so it wins for those
				// rows. GetIndicators switches the summary table for the same condition.
				if (!@global.options.UsePOARateCalc)
				{
					str = " UPDATE report_data " +
						" SET pop_rate = pop.pop_rate_wopoa, signal = pop.signal_wopoa " +
						" FROM report_data " +
						" JOIN indicator_rates pop " +
						"      ON report_data.module = pop.module " +
						"     AND report_data.indicator_number = pop.indicator_number " +
						" JOIN ra_parameters parm ON parm.has_poa = pop.has_poa OR pop.has_poa = 'X' " +
						" JOIN indicators ON report_data.module = indicators.module " +
						" AND report_data.indicator_number = indicators.indicator_number " +
						" WHERE indicators.risk_adj_method = 'mcmc' " +
						" AND pop.pop_rate_wopoa > 0 " +
						" AND ( has_povcat = 'X' OR has_povcat = " + (@global.options.UsePovcatRiskAdjustment ? "'Y'" : "'N'") + ")" +
						" AND report_id = " + reportId + "";

					command = new SqlCommand(str, conn);
					command.ExecuteNonQuery();
				}
			}
			catch (SqlException ex)
			{
				// The failing statement text is logged with the error, whichever of the two
				// statements failed.
				@global.Logger.ShowSQLError(str, ex);
			}
		}

		/// <summary>
		/// Shrinks the risk-adjusted rate toward pop_rate with a weight w = signal / (signal +
		/// (pop_rate / expected_rate / denominator * sqrt(expected_dse))^2). Each row needs a
		/// nonzero denominator, expected rate and dse. Without stratifiers, or with County or
		/// Hospital ID alone, every row is smoothed. Otherwise only total rows are.
		/// </summary>
		protected void CalcSmoothedRates(SqlConnection conn, int reportId)
		{
			string query = null;
			try
			{
				if (@global.options.CalculateSmoothedRates)
				{
					// Same test as ClampsEveryRowAtOne. It decides whether stratified rows are
					// smoothed at all.
					if ((allStrats == "County, ") || (allStrats == "Hospital ID, ") || (allStrats == ""))
					{
						// calculates the smoothed rates all levels
						query = " UPDATE report_data " +
 " SET smoothed_rate = risk_adjusted_rate *\r\n(\r\n\tsignal\r\n\t/\r\n\t\t(\r\n\t\t\tsignal\r\n\t\t\t+\r\n\t\t\t\t\r\n\t\t\t\t\tSQUARE(\r\n\t\t\t\t\t\t\tpop_rate \r\n\t\t\t\t\t\t\t/ \r\n\t\t\t\t\t\t\texpected_rate\r\n\t\t\t\t\t\t\t/ \r\n\t\t\t\t\t\t\tobserved_denominator \r\n\t\t\t\t\t\t\t* \r\n\t\t\t\t\t\t\tSQRT(expected_dse)\r\n\t\t\t\t\t\t\t)\r\n\r\n\t\t\t\t\t\t\r\n\t\t)\r\n)\r\n+\t(\r\n\t\t(\t\r\n\t\t\t1-\r\n\t\t\t\t(\r\n\t\t\t\t\tsignal\r\n\t\t\t\t\t/\r\n\t\t\t\t\t\t(\r\n\t\t\t\t\t\t\tsignal\r\n\t\t\t\t\t\t\t+\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\tSQUARE(\r\n\t\t\t\t\t\t\t\t\t\t\t\tpop_rate \r\n\t\t\t\t\t\t\t\t\t\t\t\t/\r\n\t\t\t\t\t\t\t\t\t\t\t\texpected_rate \r\n\t\t\t\t\t\t\t\t\t\t\t\t/ \r\n\t\t\t\t\t\t\t\t\t\t\t\tobserved_denominator \r\n\t\t\t\t\t\t\t\t\t\t\t\t* \r\n\t\t\t\t\t\t\t\t\t\t\t\tSQRT(expected_dse)\r\n\t\t\t\t\t\t\t\t\t\t\t)\r\n\t\t\t\t\t\t\t\t\t\t\r\n\r\n\t\t\t\t\t\t)\r\n\t\t\t\t)\r\n\t\t)\r\n\t\t*\r\n\t\tpop_rate)" +
" FROM report_data " +
" JOIN indicators ind On report_data.module = ind.module and report_data.indicator_number = ind.indicator_number " +
" WHERE report_id = " + reportId +
" AND observed_denominator <> 0 AND expected_rate <> 0 AND expected_dse <> 0 " +
" And ind.risk_adj_method = 'mcmc'";

						// The 'mcmc' formula is w * RA + (1 - w) * pop. With signal 0.0001, pop
						// 0.01, expected 0.02, denominator 400 and dse 16: 0.5 / 400 * 4 = 0.005,
						// squared 0.000025, w = 0.8. Then 0.8 * 0.015 + 0.2 * 0.01 = 0.014.
						ShowStatus.Text = "Calculating Smoothed Rates ";
						Query(conn, query);

						// 'obsv' indicators use weight 1 / (1 + observed_se^2) and read
						// observed_se from CalcConfidenceIntervals, which CalcAllRates runs just
						// before. A NULL observed_se makes the result NULL.
						query = " UPDATE report_data " +
							" SET smoothed_rate = (risk_adjusted_rate * ( 1.0 / (1.0 + square(observed_se)))) +" +
							" (1.0 -  1.0 / (1.0 + square(observed_se))) * pop_rate " +
							" FROM report_data " +
							" JOIN indicators ind On report_data.module = ind.module and report_data.indicator_number = ind.indicator_number " +
							" WHERE report_id = " + reportId +
							" AND observed_denominator <> 0 AND expected_rate <> 0 AND expected_dse <> 0 " +
							" And ind.risk_adj_method = 'obsv'";

						ShowStatus.Text = "Calculating Smoothed Rates ";
						Query(conn, query);

						// Other methods use pop + w * (RA - pop), the same shrinkage as the 'mcmc'
						// form: 0.01 + 0.8 * 0.005 = 0.014.
						query = " UPDATE report_data SET " +
							" smoothed_rate = pop_rate +  " +
							" signal / (signal + SQUARE((pop_rate / expected_rate) * ( 1.0 / observed_denominator) * SQRT(expected_dse))) * (risk_adjusted_rate - pop_rate) " +
							" FROM report_data " +
							" JOIN indicators ind On report_data.module = ind.module and report_data.indicator_number = ind.indicator_number " +
							" WHERE report_id = " + reportId +
							" AND observed_denominator <> 0 AND expected_rate <> 0 AND expected_dse <> 0 " +
							" AND ind.risk_adj_method != 'mcmc' AND ind.risk_adj_method != 'obsv'";

						ShowStatus.Text = "Calculating Smoothed Rates ";
						Query(conn, query);
					}
					else
					{

						// Stratified case: the same three methods, restricted to total rows.
						// Non-total rows keep whatever smoothed_rate they held.
						query = " UPDATE report_data " +
							" SET smoothed_rate = pop_rate + " +
							"  signal / (signal + SQUARE(pop_rate / expected_rate / observed_denominator * SQRT(expected_dse))) * (risk_adjusted_rate - pop_rate) " +
							" FROM report_data " +
							" JOIN indicators ind On report_data.module = ind.module and report_data.indicator_number = ind.indicator_number " +
							" WHERE report_id = " + reportId +
							" AND observed_denominator <> 0 AND expected_rate <> 0 AND expected_dse <> 0 " +
							" And ind.risk_adj_method = 'mcmc' AND is_total_row = 'Y' ";

						ShowStatus.Text = "Calculating Smoothed Rates ";
						Query(conn, query);

						query = " UPDATE report_data SET " +
							" smoothed_rate = pop_rate +  " +
							" signal / (signal + SQUARE((pop_rate / expected_rate) * ( 1.0 / observed_denominator) * SQRT(expected_dse))) * (risk_adjusted_rate - pop_rate) " +
							" FROM report_data " +
							" JOIN indicators ind On report_data.module = ind.module and report_data.indicator_number = ind.indicator_number " +
							" WHERE report_id = " + reportId +
							" AND observed_denominator <> 0  AND expected_rate <> 0 AND expected_dse <> 0 " +
							" AND ind.risk_adj_method != 'mcmc' AND ind.risk_adj_method != 'obsv' " +
							" AND is_total_row = 'Y'";

						ShowStatus.Text = "Calculating Smoothed Rates ";
						Query(conn, query);

						query = " UPDATE report_data " +
							" SET smoothed_rate = (risk_adjusted_rate * ( 1.0 / (1.0 + square(observed_se)))) +" +
							" (1.0 -  1.0 / (1.0 + square(observed_se))) * pop_rate " +
							" FROM report_data " +
							" JOIN indicators ind On report_data.module = ind.module and report_data.indicator_number = ind.indicator_number " +
							" WHERE report_id = " + reportId +
							" AND observed_denominator <> 0 AND expected_rate <> 0 AND expected_dse <> 0 " +
							" And ind.risk_adj_method = 'obsv' AND is_total_row = 'Y' ";

						ShowStatus.Text = "Calculating Smoothed Rates ";
						Query(conn, query);
					}

					// These clean-ups run in both cases. They clamp negatives to 0, blank child
					// indicators (those with a parent_indicator) and clamp values above 1. The
					// two-argument Query throws on error, and the catch below logs the statement
					// that failed.
					query = "UPDATE report_data SET smoothed_rate = 0  " +
					"WHERE report_id = " + reportId + " AND smoothed_rate < 0";

					int n = Query(conn, query);
					if (n > 0) @global.Logger.Log("Adjusted smoothed = 0 for " + n + " rows");

					// Don't necessarily have smoothed rates for all indicators
					query = "UPDATE report_data SET smoothed_rate = null  " +
						"WHERE report_id = " + reportId + " AND parent_indicator is not null";

					n = Query(conn, query);
					if (n > 0) @global.Logger.Log("Adjusted smoothed = missing for " + n + " rows");

					query = "UPDATE report_data SET smoothed_rate = 1  " +
					" WHERE report_id = " + reportId + " AND smoothed_rate > 1";

					n = Query(conn, query);
					if (n > 0) @global.Logger.Log("Adjusted smoothed rate = 1 for " + n + " rows");
				}
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowSQLError(query, ex);
			}
		}

		/// <summary>
		/// Reruns the derived steps after truncation so they use the clamped expected_rate, then
		/// truncates again. An expected_rate clamped from 1.2 to 1 therefore gives a new
		/// risk-adjusted rate, O/E ratio, intervals and smoothed rate. Observed, expected and
		/// population rates are not recomputed.
		/// </summary>
		protected void CalcRefreshRates(SqlConnection conn, int reportId)
		{
			Spin();
			if (@global.options.CalculateRiskAdjustedRates || @global.options.CalculateSmoothedRates)
			{
				// calculates the risk adjusted rates
				CalcRiskAdjust(conn, reportId);
			}
			Spin();

			if (@global.options.CalculateOERatio)
			{
				// calculate the O/E ratio
				CalcOERatio(conn, reportId);
			}
			Spin();

			if (@global.options.CalculateConfidenceInterval)
			{
				// calculates the confidence interval error bars
				CalcConfidenceIntervals(conn, reportId);
			}
			Spin();

			// calculate the smoothed rates
			if (@global.options.CalculateSmoothedRates)
			{
				CalcSmoothedRates(conn, reportId);
			}
			Spin();


			// The second truncation clamps the values that were just recomputed.
			CalcTruncateRates(conn, reportId);
			Spin();
		}

		/// <summary>
		/// Returns without work unless at least one of the risk-adjusted or observed
		/// options is on. The z multiplier is 90% only when exactly 90 is chosen; every other value
		/// uses 95%.
		/// </summary>
		protected void CalcConfidenceIntervals(SqlConnection conn, int reportId)
		{
            // The option is rechecked because CalcRefreshRates calls this method directly.
            if (!@global.options.CalculateConfidenceInterval)
                return;

			SqlCommand command;
			string str;
			int n;

			bool calcRiskAdj = @global.options.CalculateRiskAdjustedRates;
			bool calcObserved = @global.options.CalculateObservedRates;

			// Returning here also guarantees that the SET list built below is never empty.
			if (!(calcRiskAdj || calcObserved))
				return;

            // The multiplier constants are defined elsewhere; only the choice between them is made
            // here.
            double confInterval = @global.options.ConfidenceIntervalPercent == 90
                ? @global.ConfInterval_90Pct
                : @global.ConfInterval_95Pct;


			try
			{

				if (calcRiskAdj)
				{
					// Same test as ClampsEveryRowAtOne. It decides whether stratified rows get the
					// pop-scaled error.
					if ((allStrats == "County, ") || (allStrats == "Hospital ID, ") || (allStrats == ""))
					{
						// Risk-adjusted SE = sqrt(expected_dse) / denominator * pop / expected.
						// Example: dse 16, denominator 400, pop 0.01, expected 0.02 gives 0.005.
						str = "UPDATE report_data " +
							" SET expected_se = SQRT(expected_dse) / observed_denominator " +
							" * pop_rate / expected_rate " +
							" FROM report_data " +
							" WHERE expected_dse IS NOT NULL AND observed_denominator > 0 AND expected_rate > 0 AND report_id = " + reportId;

						command = new SqlCommand(str, conn);
						n = command.ExecuteNonQuery();

						// For 'obsv' indicators the error above is overwritten with the binomial
						// error of the observed rate. Observed 0.02 with denominator 400 gives
						// sqrt(0.02 * 0.98 / 400) = 0.007.
						str = "UPDATE report_data " +
							" SET expected_se = SQRT((Observed_rate * (1 - observed_rate)) / observed_denominator) " +
							"  FROM report_data " +
							"  rd " +
							"  Join indicators ind ON ind.module = rd.module AND ind.indicator_number = rd.indicator_number" +
							" WHERE  risk_adj_method = 'obsv' " +
							" AND observed_denominator > 0 AND expected_rate > 0 AND rd.report_id = " + reportId;

						command = new SqlCommand(str, conn);
						n = command.ExecuteNonQuery();
					}
					else
					{
						// Total rows keep the pop-scaled error. Stratified rows drop the pop_rate
						// factor to match their plain O/E scale: dse 16, denominator 400, expected
						// 0.02 gives 0.5.
						str = "UPDATE report_data " +
							" SET expected_se = " +
							" Case When is_total_row = 'Y' " +
							" Then SQRT(expected_dse) / observed_denominator * pop_rate / expected_rate " +
							" Else SQRT(expected_dse) / observed_denominator * 1.0 / expected_rate " +
							" End " +
							" FROM report_data " +
							" WHERE expected_dse IS NOT NULL AND observed_denominator > 0 AND expected_rate > 0 AND report_id = " + reportId;

						command = new SqlCommand(str, conn);
						n = command.ExecuteNonQuery();
						// In the stratified case only the total rows of 'obsv' indicators get the
						// binomial error.
						str = "UPDATE report_data " +
							" SET expected_se = SQRT((Observed_rate * (1 - observed_rate)) / observed_denominator) " +
							"  FROM report_data " +
							"  rd " +
							"  Join indicators ind ON ind.module = rd.module AND ind.indicator_number = rd.indicator_number" +
							" WHERE  risk_adj_method = 'obsv' " +
							" AND observed_denominator > 0 AND expected_rate > 0 " +
							" AND is_total_row = 'Y' AND rd.report_id = " + reportId;

						command = new SqlCommand(str, conn);
						n = command.ExecuteNonQuery();
					}
				}

				if (calcObserved)
				{
					// Binomial standard error of the observed rate for every row with a nonzero
					// denominator. Smoothing later reads it for 'obsv' indicators.
					str = "UPDATE report_data " +
						" SET observed_se = SQRT((Observed_rate * (1 - observed_rate)) / observed_denominator) " +
						" WHERE report_id = " + reportId + " AND observed_denominator <> 0";

					command = new SqlCommand(str, conn);
					n = command.ExecuteNonQuery();
				}

				// The SET list is assembled from whichever parts are enabled. A comma is inserted
				// only when both parts are present.
				str = "UPDATE report_data SET ";

				// The interval is rate ± se times the chosen multiplier. Both bounds are written
				// together, so they share one multiplier.
				if (calcObserved)
				{
					str += " observed_ci_low = observed_rate - observed_se * " + confInterval +
						",  observed_ci_high = observed_rate + observed_se * " + confInterval;
				}

				if (calcRiskAdj)
				{
					// The comma goes in only when the observed part came first, so the statement
					// is valid whichever single option is on.
					str += (calcObserved ? ", " : "") + " risk_adj_ci_low = risk_adjusted_rate - expected_se * " + confInterval +
						",  risk_adj_ci_high = risk_adjusted_rate + expected_se * " + confInterval;
				}

				// Every row of the report is updated. A NULL rate or error gives NULL bounds.
				str += " WHERE report_id = " + reportId;

				// The assembled statement is logged only when query tracing is on.
				if (debug.showEveryQuery) @global.Logger.Log("QUERY: \n\n" + str + "\n");

				command = new SqlCommand(str, conn);
				n = command.ExecuteNonQuery();

				// restrict to the interval 0.0 -- 1.0
				str = "";

				// Several UPDATE statements are sent in one batch separated only by spaces. The
				// observed bounds are always clamped to 0 and 1.
				if (calcObserved)
				{
					str += " UPDATE report_data SET observed_ci_low = 0 WHERE observed_ci_low < 0 AND report_id = " + reportId +
						" UPDATE report_data SET observed_ci_high = 1 WHERE observed_ci_high > 1 AND report_id = " + reportId;
				}

				if (calcRiskAdj)
				{
					// The suffix attaches to the last statement only, so risk_adj_ci_low is
					// clamped on every row. risk_adj_ci_high is clamped on every row or only on
					// total rows, matching TruncateRateConditional.
					str += " UPDATE report_data SET risk_adj_ci_low = 0 WHERE risk_adj_ci_low < 0 AND report_id = " + reportId +
						" UPDATE report_data SET risk_adj_ci_high = 1 WHERE risk_adj_ci_high > 1 AND report_id = " + reportId +
						(ClampsEveryRowAtOne ? "" : " AND is_total_row = 'Y'");
				}

				command = new SqlCommand(str, conn);
				n = command.ExecuteNonQuery();

				// Only a positive count from the batch is logged.
				if (n > 0)
					@global.Logger.Log("Adjusted " + n + " confidence intervals for < 0 and > 1");
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		/// <summary>
		/// Uses the short timeout from the options.
		/// </summary>
		protected int Query(SqlConnection conn, string msg, string query)
		{
			return Query(conn, msg, query, @global.options.QueryShortTimeout);
		}

		/// <summary>
		/// Runs one statement and logs its row count and duration rounded to 0.1 s. It catches
		/// every exception, logs it with msg and returns -1, so callers see failure only through
		/// that value and never through an exception.
		/// </summary>
		protected int Query(SqlConnection conn, string msg, string query, int timeout)
		{
			try
			{
				Spin();

				// DateTime.Now resolution is enough here because the duration is rounded to tenths
				// of a second.
				DateTime startTime = DateTime.Now;

				if (debug.showEveryQuery)
				{
					@global.Logger.ShowQuery(msg, query);
				}

				SqlCommand command = new SqlCommand(query, conn);
				command.CommandTimeout = timeout;
				int n = command.ExecuteNonQuery();

				var duration = DateTime.Now - startTime;
				var durationSeconds = Math.Round(duration.TotalSeconds, 1);
				var durationSecondsString = string.Format("{0:0.0}", durationSeconds);

				@global.Logger.Log("-- " + msg + " rows: " + n + " (" + durationSecondsString + "s)");

				// The long-query warning is shown only while query tracing is on.
				if (durationSeconds > debug.queryDurationWarning && debug.showEveryQuery)
				{
					@global.Logger.ShowError("--- LONG QUERY " + durationSecondsString + "\n\n");
				}

				if (debug.showEveryQuery)
				{
					@global.Logger.Log("");
				}

				return n;
			}
			catch (Exception ex)
			{
				// A timeout also ends up here, returning -1 like any other error.
				@global.Logger.ShowError("Error with " + msg + ": " + ex.Message);
				return -1;
			}
		}
		/// <summary>
		/// Unlike the overloads above, this one does not catch errors. Exceptions propagate to the
		/// caller's handler, as in ClearOldReports and CalcSmoothedRates.
		/// </summary>
		protected int Query(SqlConnection conn, string query)
		{
			Spin();

			if (debug.showEveryQuery)
			{
				@global.Logger.ShowQuery("Report Generation", query);
			}
			// The short timeout applies here too, so a slow statement on a large table can fail by
			// timeout.
			SqlCommand command = new SqlCommand(query, conn);
			command.CommandTimeout = @global.options.QueryShortTimeout;
			int n = command.ExecuteNonQuery();

			return n;
		}

		/// <summary>
		/// Creates the report_list row for a new report and returns its id, or -1 on any error. It
		/// also resets and fills allStrats, which the later rate steps read. allStrats stays set
		/// even when the insert fails.
		/// </summary>
		protected int SetupHeader(SqlConnection conn, string target, ArrayList stratNames)
		{
			@global.Logger.iAmAt("In Setup Report Header -- GreportGenerator.SetupHeader() -- Target=" + target);

			SqlDataReader rdr = null;
			SqlCommand cmd;
			string query;
			object obj;
			int id;

			try
			{
				if (conn.State != ConnectionState.Open)
					conn.Open();

				// Find the largest ID number in the report_list so far
				query = "SELECT MAX(id) FROM report_list";

				// MAX over an empty table returns DBNull, which leads to id 1. Otherwise the id is
				// the maximum plus one: a maximum of 7 gives 8.
				cmd = new SqlCommand(query, conn);
				obj = cmd.ExecuteScalar();

				if (obj == System.DBNull.Value)
					id = 1;
				else
					id = (int)obj + 1;

				@global.Logger.Log("\nCreating " + target + " report id = " + id);

				SqlParameter p_id = new SqlParameter("@id", SqlDbType.Int);
				SqlParameter p_name = new SqlParameter("@name", SqlDbType.VarChar, 100);
				SqlParameter p_target = new SqlParameter("@target", SqlDbType.VarChar, 30);
				SqlParameter p_num_strats = new SqlParameter("@num_strats", SqlDbType.Int);
				SqlParameter p_strats = new SqlParameter("@strats", SqlDbType.VarChar, 300);
				SqlParameter p_dategen = new SqlParameter("@date_generated", SqlDbType.DateTime);
				SqlParameter p_srcdatafilename = new SqlParameter("@source_data_filename", SqlDbType.VarChar, 200);
				SqlParameter p_loadedFrom = new SqlParameter("@loaded_from", SqlDbType.VarChar, 10);

				SqlParameter p_observedRates = new SqlParameter("@has_observed_rates", SqlDbType.VarChar, 1);
				SqlParameter p_expectedRates = new SqlParameter("@has_expected_rates", SqlDbType.VarChar, 1);
				SqlParameter p_poprate = new SqlParameter("@has_pop_rates", SqlDbType.VarChar, 1);
				SqlParameter p_oe_ratio = new SqlParameter("@has_oe_ratio", SqlDbType.VarChar, 1);
				SqlParameter p_riskAdj = new SqlParameter("@has_risk_adj_rates", SqlDbType.VarChar, 1);
				SqlParameter p_smoothed = new SqlParameter("@has_smoothed_rates", SqlDbType.VarChar, 1);
				SqlParameter p_confInt = new SqlParameter("@has_conf_interval", SqlDbType.VarChar, 1);
				SqlParameter p_suppress = new SqlParameter("@has_cell_suppression", SqlDbType.VarChar, 1);

				SqlParameter p_indcols = new SqlParameter("@indicators_as_columns", SqlDbType.VarChar, 1);
				SqlParameter p_indnames = new SqlParameter("@show_indicator_names", SqlDbType.VarChar, 1);
				SqlParameter p_ratesper = new SqlParameter("@rates_per", SqlDbType.Int);
				SqlParameter p_suppress_size = new SqlParameter("@supression_size", SqlDbType.SmallInt);

				int i;

				// The column list and the VALUES list are built in step. Each one ends with ", "
				// so stratifier entries can be appended.
				query =
					"INSERT INTO report_list" +
					"(id, name, target, num_strats, strats" +
					", has_observed_rates, has_expected_rates, has_risk_adj_rates, has_smoothed_rates, has_conf_interval" +
					", has_cell_suppression, indicators_as_columns, show_indicator_names, has_pop_rates, has_oe_ratio" +
					", rates_per, supression_size" +
					", date_generated, source_data_filename, loaded_from, ";

				string valuesPart = "VALUES (@id, @name, @target, @num_strats, @strats" +
					", @has_observed_rates, @has_expected_rates, @has_risk_adj_rates, @has_smoothed_rates, @has_conf_interval" +
					", @has_cell_suppression, @indicators_as_columns, @show_indicator_names, @has_pop_rates, @has_oe_ratio" +
					", @rates_per, @supression_size" +
					", @date_generated, @source_data_filename, @loaded_from, ";

				allStrats = "";

				// One strat_N_name column and parameter per stratifier, counted from 1. ["County",
				// "Age"] adds strat_1_name and strat_2_name, and allStrats becomes "County, Age,
				// ".
				for (i = 0; i < stratNames.Count; i++)
				{
					query += "strat_" + (i + 1) + "_name, ";
					valuesPart += "@strat_" + (i + 1) + "_name, ";

					allStrats += stratNames[i].ToString() + ", ";
				}
				// Removes the trailing ", ". With no stratifiers, this also ends the list cleanly
				// after loaded_from.
				query = query.TrimEnd(commaspace);
				valuesPart = valuesPart.TrimEnd(commaspace);

				p_id.Value = id;
				p_name.Value = @global.options.ReportTitle;
				p_target.Value = target;
				p_num_strats.Value = stratNames.Count;
				// Stored without the trailing separator, for example "County, Age". allStrats
				// itself keeps it for the comparisons elsewhere.
				p_strats.Value = allStrats.TrimEnd(commaspace);
				p_dategen.Value = System.DateTime.Now;

				p_loadedFrom.Value = "Wizard";
                // Without a loaded file name the header records "(unknown)".
                if (@global.options.LoadedInputFilename == null)
                {
                    p_srcdatafilename.Value = "(unknown)";
                }
                else
                {
                    p_srcdatafilename.Value = @global.options.LoadedInputFilename;
                }

				// Both lists are closed with parentheses here, after trimming.
				query = query + ") " + valuesPart + ")";

				@global.Logger.ShowQuery("Create Report Entry", query);

				// Parameters are matched by name, so their order of addition does not have to
				// follow the column order.
				cmd = new SqlCommand(query, conn);
				cmd.Parameters.Add(p_id);
				cmd.Parameters.Add(p_name);
				cmd.Parameters.Add(p_target);
				cmd.Parameters.Add(p_num_strats);
				cmd.Parameters.Add(p_strats);
				cmd.Parameters.Add(p_dategen);
				cmd.Parameters.Add(p_loadedFrom);
				cmd.Parameters.Add(p_srcdatafilename);

				cmd.Parameters.Add(p_observedRates);
				cmd.Parameters.Add(p_oe_ratio);
				cmd.Parameters.Add(p_poprate);
				cmd.Parameters.Add(p_expectedRates);
				cmd.Parameters.Add(p_riskAdj);
				cmd.Parameters.Add(p_smoothed);
				cmd.Parameters.Add(p_confInt);
				cmd.Parameters.Add(p_suppress);

				cmd.Parameters.Add(p_indcols);
				cmd.Parameters.Add(p_indnames);
				cmd.Parameters.Add(p_ratesper);
				cmd.Parameters.Add(p_suppress_size);

				// Values are set after the parameters are added, which works because they are read
				// only when the command executes. Each flag is stored as 'Y' or 'N'.
				p_observedRates.Value = @global.options.CalculateObservedRates ? "Y" : "N";
				p_expectedRates.Value = @global.options.CalculateExpectedRates ? "Y" : "N";
				p_oe_ratio.Value = @global.options.CalculateOERatio ? "Y" : "N";
				p_poprate.Value = @global.options.CalculatePopRate ? "Y" : "N";
				p_riskAdj.Value = @global.options.CalculateRiskAdjustedRates ? "Y" : "N";
				p_smoothed.Value = @global.options.CalculateSmoothedRates ? "Y" : "N";
				p_confInt.Value = @global.options.CalculateConfidenceInterval ? "Y" : "N";
				p_suppress.Value = @global.options.ApplyCellSuppression ? "Y" : "N";

				p_indcols.Value = @global.options.ShowIndicatorsAsColumns ? "Y" : "N";
				p_indnames.Value = @global.options.ShowIndicatorNames ? "Y" : "N";
				p_ratesper.Value = @global.options.RatesPer;
				p_suppress_size.Value = @global.options.CellSuppressionSize;

				// These parameters take their SQL type from the stratifier values.
				for (i = 0; i < stratNames.Count; i++)
				{
					cmd.Parameters.Add("@strat_" + (i + 1) + "_name", stratNames[i]);
				}

				// The insert runs only after every parameter is bound. A failure falls to the
				// handlers below, which log it and return -1.
				cmd.ExecuteNonQuery();

				return id;
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
				return -1;
			}
			catch (Exception e)
			{
				@global.Logger.ShowError(e);
				return -1;
			}
			finally
			{
				if ((rdr != null) && (!rdr.IsClosed))
					rdr.Close();
			}
		}

		/// <summary>
		/// Disposes the designer container only when disposing explicitly, then the base screen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: the title, the description and the spinner sit in WorkArea. The
		/// Progress group box holds the report, indicator, stratifier and status labels. The side
		/// picture comes from the class resources.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GReportGenerator));
			this.ReportLabel = new System.Windows.Forms.Label();
			this.IndicatorsLabel = new System.Windows.Forms.Label();
			this.ShowReport = new System.Windows.Forms.Label();
			this.ProgressLabel = new System.Windows.Forms.Label();
			this.ShowIndicator = new System.Windows.Forms.Label();
			this.ShowStatus = new System.Windows.Forms.Label();
			this.PrettySidePicture = new System.Windows.Forms.PictureBox();
			this.TitleLabel = new System.Windows.Forms.Label();
			this.WhatIsThisScreenFor = new System.Windows.Forms.Label();
			this.ProgressBox = new System.Windows.Forms.GroupBox();
			this.ShowIndicatorProgress = new System.Windows.Forms.Label();
			this.CurrentIndicatorLabel = new System.Windows.Forms.Label();
			this.StratsLabel = new System.Windows.Forms.Label();
			this.ShowStratifiers = new System.Windows.Forms.Label();
			this.WorkingSpinner = new System.Windows.Forms.Label();
			this.WorkArea.SuspendLayout();
			this.ProgressBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.WorkArea.Controls.Add(this.WorkingSpinner);
			this.WorkArea.Controls.Add(this.ProgressBox);
			this.WorkArea.Controls.Add(this.WhatIsThisScreenFor);
			this.WorkArea.Controls.Add(this.TitleLabel);
			this.WorkArea.DockPadding.All = 46;
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(368, 440);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 488);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(722, 32);
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 440);
			// 
			// Banner
			// 
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(936, 46);
			// 
			// ReportLabel
			// 
			this.ReportLabel.AutoSize = true;
			this.ReportLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.ReportLabel.ForeColor = System.Drawing.Color.Black;
			this.ReportLabel.Location = new System.Drawing.Point(16, 24);
			this.ReportLabel.Name = "ReportLabel";
			this.ReportLabel.Size = new System.Drawing.Size(47, 17);
			this.ReportLabel.TabIndex = 0;
			this.ReportLabel.Text = "Report:";
			// 
			// IndicatorsLabel
			// 
			this.IndicatorsLabel.AutoSize = true;
			this.IndicatorsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.IndicatorsLabel.ForeColor = System.Drawing.Color.Black;
			this.IndicatorsLabel.Location = new System.Drawing.Point(16, 56);
			this.IndicatorsLabel.Name = "IndicatorsLabel";
			this.IndicatorsLabel.Size = new System.Drawing.Size(64, 17);
			this.IndicatorsLabel.TabIndex = 1;
			this.IndicatorsLabel.Text = "Indicators:";
			// 
			// ShowReport
			// 
			this.ShowReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ShowReport.ForeColor = System.Drawing.Color.Black;
			this.ShowReport.Location = new System.Drawing.Point(160, 24);
			this.ShowReport.Name = "ShowReport";
			this.ShowReport.Size = new System.Drawing.Size(88, 23);
			this.ShowReport.TabIndex = 4;
			this.ShowReport.Text = "-";
			// 
			// ProgressLabel
			// 
			this.ProgressLabel.AutoSize = true;
			this.ProgressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.ProgressLabel.ForeColor = System.Drawing.Color.Black;
			this.ProgressLabel.Location = new System.Drawing.Point(16, 192);
			this.ProgressLabel.Name = "ProgressLabel";
			this.ProgressLabel.Size = new System.Drawing.Size(91, 17);
			this.ProgressLabel.TabIndex = 5;
			this.ProgressLabel.Text = "Current Status:";
			// 
			// ShowIndicator
			// 
			this.ShowIndicator.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ShowIndicator.ForeColor = System.Drawing.Color.Black;
			this.ShowIndicator.Location = new System.Drawing.Point(160, 80);
			this.ShowIndicator.Name = "ShowIndicator";
			this.ShowIndicator.Size = new System.Drawing.Size(88, 23);
			this.ShowIndicator.TabIndex = 11;
			// 
			// ShowStatus
			// 
			this.ShowStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ShowStatus.ForeColor = System.Drawing.Color.Black;
			this.ShowStatus.Location = new System.Drawing.Point(160, 192);
			this.ShowStatus.Name = "ShowStatus";
			this.ShowStatus.Size = new System.Drawing.Size(160, 40);
			this.ShowStatus.TabIndex = 12;
			this.ShowStatus.Text = "-";
			this.ShowStatus.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// PrettySidePicture
			// 
			this.PrettySidePicture.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.PrettySidePicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PrettySidePicture.Image = (System.Drawing.Image)resources.GetObject("PrettySidePicture.Image");
			this.PrettySidePicture.Location = new System.Drawing.Point(512, 48);
			this.PrettySidePicture.Name = "PrettySidePicture";
			this.PrettySidePicture.Size = new System.Drawing.Size(216, 440);
			this.PrettySidePicture.TabIndex = 8;
			this.PrettySidePicture.TabStop = false;
			// 
			// TitleLabel
			// 
			this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.TitleLabel.ForeColor = System.Drawing.Color.Black;
			this.TitleLabel.Location = new System.Drawing.Point(16, 8);
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.Size = new System.Drawing.Size(288, 32);
			this.TitleLabel.TabIndex = 13;
			this.TitleLabel.Text = "Generating Report";
			// 
			// WhatIsThisScreenFor
			// 
			this.WhatIsThisScreenFor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
			this.WhatIsThisScreenFor.Location = new System.Drawing.Point(16, 72);
			this.WhatIsThisScreenFor.Name = "WhatIsThisScreenFor";
			this.WhatIsThisScreenFor.Size = new System.Drawing.Size(328, 56);
			this.WhatIsThisScreenFor.TabIndex = 14;
			this.WhatIsThisScreenFor.Text = "The wizard is preparing your report(s) in the database.  When this is completed, you will have the opportunity to view and export the report.";
			// 
			// ProgressBox
			// 
			this.ProgressBox.Controls.Add(this.ShowIndicatorProgress);
			this.ProgressBox.Controls.Add(this.CurrentIndicatorLabel);
			this.ProgressBox.Controls.Add(this.StratsLabel);
			this.ProgressBox.Controls.Add(this.ShowStratifiers);
			this.ProgressBox.Controls.Add(this.ReportLabel);
			this.ProgressBox.Controls.Add(this.ShowReport);
			this.ProgressBox.Controls.Add(this.IndicatorsLabel);
			this.ProgressBox.Controls.Add(this.ShowIndicator);
			this.ProgressBox.Controls.Add(this.ProgressLabel);
			this.ProgressBox.Controls.Add(this.ShowStatus);
			this.ProgressBox.ForeColor = System.Drawing.Color.Blue;
			this.ProgressBox.Location = new System.Drawing.Point(16, 144);
			this.ProgressBox.Name = "ProgressBox";
			this.ProgressBox.Size = new System.Drawing.Size(336, 248);
			this.ProgressBox.TabIndex = 15;
			this.ProgressBox.TabStop = false;
			this.ProgressBox.Text = "Progress";
			// 
			// ShowIndicatorProgress
			// 
			this.ShowIndicatorProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ShowIndicatorProgress.ForeColor = System.Drawing.Color.Black;
			this.ShowIndicatorProgress.Location = new System.Drawing.Point(160, 56);
			this.ShowIndicatorProgress.Name = "ShowIndicatorProgress";
			this.ShowIndicatorProgress.Size = new System.Drawing.Size(88, 23);
			this.ShowIndicatorProgress.TabIndex = 18;
			this.ShowIndicatorProgress.Text = "0";
			// 
			// CurrentIndicatorLabel
			// 
			this.CurrentIndicatorLabel.AutoSize = true;
			this.CurrentIndicatorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.CurrentIndicatorLabel.ForeColor = System.Drawing.Color.Black;
			this.CurrentIndicatorLabel.Location = new System.Drawing.Point(16, 80);
			this.CurrentIndicatorLabel.Name = "CurrentIndicatorLabel";
			this.CurrentIndicatorLabel.Size = new System.Drawing.Size(104, 17);
			this.CurrentIndicatorLabel.TabIndex = 17;
			this.CurrentIndicatorLabel.Text = "Current Indicator:";
			// 
			// StratsLabel
			// 
			this.StratsLabel.AutoSize = true;
			this.StratsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.StratsLabel.ForeColor = System.Drawing.Color.Black;
			this.StratsLabel.Location = new System.Drawing.Point(16, 112);
			this.StratsLabel.Name = "StratsLabel";
			this.StratsLabel.Size = new System.Drawing.Size(63, 17);
			this.StratsLabel.TabIndex = 16;
			this.StratsLabel.Text = "Stratifiers:";
			// 
			// ShowStratifiers
			// 
			this.ShowStratifiers.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ShowStratifiers.ForeColor = System.Drawing.Color.Black;
			this.ShowStratifiers.Location = new System.Drawing.Point(160, 112);
			this.ShowStratifiers.Name = "ShowStratifiers";
			this.ShowStratifiers.Size = new System.Drawing.Size(160, 48);
			this.ShowStratifiers.TabIndex = 15;
			// 
			// WorkingSpinner
			// 
			this.WorkingSpinner.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.WorkingSpinner.ForeColor = System.Drawing.Color.Black;
			this.WorkingSpinner.Location = new System.Drawing.Point(336, 32);
			this.WorkingSpinner.Name = "WorkingSpinner";
			this.WorkingSpinner.Size = new System.Drawing.Size(40, 32);
			this.WorkingSpinner.TabIndex = 17;
			this.WorkingSpinner.Text = "/";
			// 
			// GReportGenerator
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(722, 520);
			this.Controls.Add(this.PrettySidePicture);
			this.Name = "ReportGenerator";
			this.Text = "Generate Report";
			this.Controls.SetChildIndex(this.PrettySidePicture, 0);
			this.Controls.SetChildIndex(this.WorkArea, 0);
			this.Controls.SetChildIndex(this.Buttons, 0);
			this.Controls.SetChildIndex(this.Banner, 0);
			this.Controls.SetChildIndex(this.ProgressPanel, 0);
			this.WorkArea.ResumeLayout(false);
			this.ProgressBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
