using System;
using System.Windows.Forms;
using System.Collections;
using System.Data.SqlClient;
using System.Data;

namespace QUALANIX
{
	/// <summary>
	/// Provider counterpart of AreaReportGenerator. The report is built from the flagged
	/// discharges (one bit column per indicator in discharge_main, NULL = not in the
	/// denominator), their predicted probabilities (discharge_expected) and the selected
	/// composites with their weights.
	/// </summary>
	public class ProviderReportGenerator : GReportGenerator
	{
		public ProviderReportGenerator() : base() { }

		/// <summary>
		/// Main method for running the provider report
		/// </summary>
		protected override void Run()
		{
			Buttons.NextBtn.Enabled = false;
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			try
			{
				conn.Open();
			}
			catch (SqlException e)
			{
				@global.Logger.ShowError("Connecting to the database", e);
				SpinStop();
				return;
			}

			/* Start Report */

			ShowReport.Text = "Clearing Previous Report";
			@global.Logger.iAmAt("Clearing previous report");
			ClearOldReports(conn);
			ShowReport.Text = "Getting Indicator Defs";
			this.indicators = GetIndicators(conn);

			ShowReport.Text = "Provider";
			BuildProviderReports(conn);

			ShowReport.Text = "Completed";
			ShowStratifiers.Text = "-";
			ShowStatus.Text = "-";
			ShowIndicator.Text = "-";
			ShowIndicatorProgress.Text = "-";
			SpinStop();
			Buttons.NextBtn.Enabled = true;

			if (conn != null && conn.State == ConnectionState.Open)
			{
				conn.Close();
			}
			if (@global.BatchMode)
			{
				this.DialogResult = DialogResult.Yes;
				this.Close();
			}
		}

		/// <summary>
		/// Build Provider Reports
		/// </summary>
		private void BuildProviderReports(SqlConnection conn)
		{
			SqlDataReader reader = null;
			string query = null;
			SqlCommand cmd;
			string indicatorName = "";

			if (this.CancelPressed) { return; }

			@global.Logger.iAmAt("Beginning of BuildProviderReports");

			try
			{
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}
				ShowIndicatorProgress.Text = "0 / " + this.indicators.Count;
				@global.Logger.Log("Provider indicators: " + this.indicators.Count);

				#region Setup Stratifiers

				@global.Logger.iAmAt("Getting Stratifiers");
				query = "SELECT name, column_name, lookup_table, strat_desc" +
					" FROM stratifiers strat" +
					" JOIN stratifier_groups sg ON sg.strat_id = strat.id" +
					" WHERE sg.group_target = 'Provider'" +
					" ORDER BY sg.group_number, sg.sort_order";

				cmd = new SqlCommand(query, conn);
				reader = cmd.ExecuteReader();

				// Each stratifier is a column of discharge_main. Where the stratifier names a
				// lookup table and label column, the label is shown, and the raw code where the
				// lookup has no row. "Hospital ID" always shows the id itself, since the rate steps
				// test for that name alone (GReportGenerator.allStrats).
				string dischargeStrats = "";
				string dischargeJoins = "";
				ArrayList stratList = new ArrayList();

				while (reader.Read())
				{
					string strat_name = reader.IsDBNull(0) ? null : reader.GetString(0);
					string column_name = reader.IsDBNull(1) ? null : reader.GetString(1);
					string lookupTable = reader.IsDBNull(2) ? null : reader.GetString(2);
					string valueColumnName = reader.IsDBNull(3) ? null : reader.GetString(3);

					// Unlike the area report, a bad row takes no strat slot, so the strat columns
					// always match the values selected.
					if (strat_name == null || column_name == null)
					{
						@global.Logger.Log("Error in stratifiers table - name = \"" + strat_name + "\" column = \"" + column_name + "\"");
						continue;
					}
					stratList.Add(strat_name);
					string alias = "strat_lookup" + stratList.Count;

					if (lookupTable != null && valueColumnName != null && strat_name != "Hospital ID")
					{
						dischargeJoins += " LEFT OUTER JOIN " + lookupTable + " " + alias + " ON " + alias + ".id = dm." + column_name;
						dischargeStrats += ", ISNULL(CAST(" + alias + "." + valueColumnName + " AS varchar(100)), CAST(dm." + column_name + " AS varchar(100)))";
					}
					else
					{
						dischargeStrats += ", dm." + column_name;
					}
				}
				reader.Close();

				bool haveStratifiers = stratList.Count > 0;
				dischargeStrats = dischargeStrats.TrimStart(commaspace);
				ShowStratifiers.Text = String.Join(", ", (string[])stratList.ToArray(typeof(string)));

				// Builds "strat1, strat2, ..., stratN"
				string stratColumns = "";
				for (int z = 1; z <= stratList.Count; z++)
				{
					stratColumns += (z > 1 ? ", " : "") + "strat" + z;
				}

				// Discharges are limited to the hospitals and to the years and quarters selected
				// for provider reports.
				string selection = " JOIN lookup_hospital hosp ON hosp.hospid = dm.hospid AND hosp.is_selected = 'Y'" +
					" JOIN lookup_year_quarter yq ON yq.year = dm.year AND yq.dqtr = dm.dqtr AND yq.is_selected_provider = 'Y'";

				if (debug.showProviderReportQueries)
				{
					@global.Logger.Log("Provider Query Parts:" +
						"\n\t dischargeStrats = " + dischargeStrats +
						"\n\t stratColumns = " + stratColumns +
						"\n\t dischargeJoins = " + dischargeJoins +
						"\n\t selection = " + selection +
						"\n\n");
				}

				#endregion

				#region Create the Report Instance

				int reportId = SetupHeader(conn, "Provider", stratList);
				if (reportId < 0)
				{
					return;
				}

				#endregion

				#region Main indicator loop

				int done = 0;
				foreach (Indicator indicator in this.indicators)
				{
					done++;
					if (CancelPressed) { return; }
					Spin();

					@global.Logger.LogHeading(indicator.module + indicator.indicatorNumber);
					indicatorName = indicator.colname + ":\t";
					ShowIndicatorProgress.Text = done + " / " + this.indicators.Count;
					ShowIndicator.Text = indicator.module + " " + indicator.indicatorNumber;

					// The flag is 1 for a case in the numerator and 0 for one in the denominator
					// only. The expected numerator sums each case's predicted probability and
					// expected_dse its binomial variance p(1 - p). mcmc indicators carry the
					// without-POA summary table when POA rate calculation is off
					// (GReportGenerator.GetIndicators), and then use the without-POA probability.
					string rate = indicator.summaryTable == "sum_provider_w_denom_wopoa" ? "de.rate_wopoa" : "de.rate";
					string flag = "dm." + indicator.colname;

					query =
						"INSERT INTO report_data (report_id, module, indicator_number, is_total_row, " +
						(haveStratifiers ? stratColumns + ", " : "") +
						" observed_numerator, observed_denominator, expected_numerator, expected_dse) " +
						" SELECT " + reportId + ", " + indicator.quotedModule + ", " + indicator.indicatorNumber + ", 'N', " +
						(haveStratifiers ? dischargeStrats + ", " : "") +
						" COALESCE(SUM(CAST(" + flag + " AS int)), 0), COUNT(*), " +
						(indicator.riskAdjustDischarge
							? " COALESCE(SUM(" + rate + "), 0), COALESCE(SUM(" + rate + " * (1 - " + rate + ")), 0)"
							: " 0, 0") +
						" FROM discharge_main dm " +
						selection +
						(indicator.riskAdjustDischarge
							? " LEFT OUTER JOIN discharge_expected de ON de.row_number = dm.row_number AND de.indicator_id = " + indicator.id
							: "") +
						dischargeJoins +
						" WHERE " + flag + " IS NOT NULL " +
						(haveStratifiers ? " GROUP BY " + dischargeStrats + " ORDER BY " + dischargeStrats : "");

					ShowStatus.Text = "Stratifying Discharges";
					if (Query(conn, "Stratify discharges", query, @global.options.QueryLongTimeout) < 0)
					{
						@global.Logger.ShowQuery("Provider Report", query);
					}
					Spin();

					// Total rows are built only when there are stratifiers to total across.
					if (haveStratifiers)
					{
						CalcTotalRow(conn, reportId, indicator);
					}
					@global.Logger.Log(indicatorName);
					indicatorName = "";
				}

				#endregion

				// Calculate the values for rate, expected_rate, lower, and upper
				CalcAllRates(conn, reportId);

				// Composite rows come last, so the rate steps above leave their smoothed_rate alone.
				ShowStatus.Text = "Calculating Composites";
				BuildComposites(conn, reportId, stratColumns);
			}
			catch (SqlException e)
			{
				@global.Logger.ShowQuery("Provider Report", query);
				@global.Logger.Log(indicatorName);
				@global.Logger.ShowError(e);
			}
			catch (Exception e)
			{
				@global.Logger.Log(indicatorName);
				@global.Logger.ShowError(e);
			}
			finally
			{
				// Closes a reader left open when an exception cut a read loop short.
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}

				ShowIndicator.Text = "-";
				ShowStatus.Text = "-";
			}
		}

		/// <summary>
		/// One row per selected composite and stratum (TOTAL rows included), with module and
		/// indicator_number NULL. The score, kept in smoothed_rate where the viewer reads it, is
		/// the weighted mean of the components' smoothed rates in that stratum, over the
		/// components that have one. Weights and selection come from WCompositeMeasures.
		/// </summary>
		private void BuildComposites(SqlConnection conn, int reportId, string stratColumns)
		{
			if (!@global.options.CalculateSmoothedRates)
			{
				@global.Logger.Log("Composites are not calculated: they need smoothed rates.");
				return;
			}
			string strats = "";
			if (stratColumns != "")
			{
				strats = ", rd." + stratColumns.Replace(", ", ", rd.");
			}

			Query(conn, "Composites",
				"INSERT INTO report_data (report_id, composite_id, is_total_row" +
				(stratColumns != "" ? ", " + stratColumns : "") + ", smoothed_rate) " +
				" SELECT " + reportId + ", cw.composite_id, rd.is_total_row" + strats +
				", SUM(cw.weight * rd.smoothed_rate) / SUM(cw.weight) " +
				" FROM report_data rd " +
				" JOIN composite_weights cw ON cw.module = rd.module AND cw.indicator_number = rd.indicator_number " +
				" JOIN composites comp ON comp.id = cw.composite_id AND comp.is_selected = 'Y' " +
				" WHERE rd.report_id = " + reportId + " AND rd.smoothed_rate IS NOT NULL AND cw.weight > 0 " +
				" GROUP BY cw.composite_id, rd.is_total_row" + strats +
				" ORDER BY cw.composite_id, rd.is_total_row" + strats);
		}
	}
}
