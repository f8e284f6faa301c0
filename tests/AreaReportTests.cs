using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    /// <summary>
    /// The Area report after a load and the flag step: the generator's own run, the viewer's CSV
    /// export, and the run with no indicator picked.
    /// </summary>
    [Collection("Database")]
    public class AreaReportTests
    {
        private readonly Database db;

        public AreaReportTests(Database db)
        {
            this.db = db;
        }

        /// <summary>
        /// The twelve discharges as a load leaves them, then the flag step. Area indicators PSI 21 and
        /// IQI 26 picked, 2022 as the period, County as the one stratifier; observed and risk
        /// adjusted rates.
        /// </summary>
        private void LoadFlagAndChoose()
        {
            db.LoadAndFlag();

            db.Sql("UPDATE indicators SET is_selected = 'Y' WHERE target = 'Area'");
            db.Sql("UPDATE lookup_year_quarter SET is_selected_area = CASE WHEN year = 2022 THEN 'Y' ELSE 'N' END");
            db.Sql("DELETE stratifier_groups WHERE group_target = 'Area'; INSERT INTO stratifier_groups (group_number, group_target, sort_order, strat_id) VALUES (1, 'Area', 0, 6)");

            Options o = global.options;
            o.CalculateObservedRates = true;
            o.CalculateRiskAdjustedRates = true;
            o.CalculatePopRate = true;
            o.CalculateExpectedRates = o.CalculateSmoothedRates = o.CalculateOERatio = o.CalculateConfidenceInterval = false;
            o.ApplyCellSuppression = false;
            o.CalculateTotals = true;
            o.RatesPer = 1;
            o.ShowIndicatorsAsColumns = o.ShowIndicatorNames = false;
            o.ShowGeoNames = true;
            o.UseTotalPopulation = false;
            o.ReportTitle = "Area Report";
        }

        private static void Generate()
        {
            global.Target = Target.Area;
            global.BatchMode = false;
            using (AreaReportGenerator generator = new AreaReportGenerator())
                typeof(AreaReportGenerator).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(generator, null);
        }

        private List<string> Rows(string sql)
        {
            List<string> rows = new List<string>();
            using (SqlConnection conn = new SqlConnection(db.ConnectionString))
            {
                conn.Open();
                SqlDataReader rdr = new SqlCommand(sql, conn).ExecuteReader();
                while (rdr.Read())
                {
                    string[] fields = new string[rdr.FieldCount];
                    for (int i = 0; i < fields.Length; i++)
                        fields[i] = rdr.IsDBNull(i) ? "" : rdr.GetValue(i) is double ? ((double)rdr.GetValue(i)).ToString("G6") : rdr.GetValue(i).ToString();
                    rows.Add(String.Join("|", fields));
                }
            }
            return rows;
        }

        /// <summary>
        /// Figures by hand from the loaded file. IQI 26 (age 45+, procedure 021...): K01, K02 live in
        /// Alder, K03, K04 in Birch; its population is age categories 3 and 4 (8 cells): Alder 8 x
        /// 1000, Birch 8 x 2000, Cedar 8 x 500; expected rate 0.002 and 0.004 half and half = 0.003;
        /// risk adjusted = observed / 0.003 x 0.002. PSI 21 (age 18+, principal T81...): only K05, of
        /// Cedar; population age categories 2 to 4 (12 cells), expected rate (0.001 x 8 + 0.002 x 4) /
        /// 12 = 1/750; risk adjusted = observed x 0.75.
        /// </summary>
        [Fact]
        public void AreaReportCountsTheLoadedDischargesPerCounty()
        {
            LoadFlagAndChoose();
            Generate();

            Assert.Equal(new List<string> { "Area Report|Area|1|County|Y|Y" },
                Rows("SELECT name, target, num_strats, strat_1_name, has_observed_rates, has_risk_adj_rates FROM report_list"));
            Assert.Equal(new List<string> {
                "IQI|26|Alder County|2|8000|0.00025|0.000166667",
                "IQI|26|Birch County|2|16000|0.000125|8.33333E-05",
                "IQI|26|Cedar County|0|4000|0|0",
                "IQI|26|TOTAL|4|28000|0.000142857|9.52381E-05",
                "PSI|21|Alder County|0|12000|0|0",
                "PSI|21|Birch County|0|24000|0|0",
                "PSI|21|Cedar County|1|6000|0.000166667|0.000125",
                "PSI|21|TOTAL|1|42000|2.38095E-05|1.78571E-05" },
                Rows("SELECT module, indicator_number, strat1, observed_numerator, observed_denominator, observed_rate, risk_adjusted_rate" +
                    " FROM report_data ORDER BY module, indicator_number, is_total_row, sort_order"));
        }
        /// <summary>
        /// Without risk adjustment the population still gives the denominators (it once gave 0).
        /// </summary>
        [Fact]
        public void ObservedRatesAloneTakeThePopulationAsDenominator()
        {
            LoadFlagAndChoose();
            global.options.CalculateRiskAdjustedRates = global.options.CalculatePopRate = false;
            Generate();

            Assert.Equal(new List<string> { "Alder County|2|8000|0.00025", "Birch County|2|16000|0.000125", "Cedar County|0|4000|0", "TOTAL|4|28000|0.000142857" },
                Rows("SELECT strat1, observed_numerator, observed_denominator, observed_rate FROM report_data WHERE module = 'IQI' ORDER BY sort_order"));
        }

        /// <summary>
        /// Risk adjustment by poverty category, whose table has no coefficients: PSI 21's population
        /// rows match none, and still give its denominators (they gave 0).
        /// </summary>
        [Fact]
        public void RowsWithoutCoefficientsKeepTheirPopulation()
        {
            LoadFlagAndChoose();
            global.options.UsePovcatRiskAdjustment = true;
            try { Generate(); }
            finally { global.options.UsePovcatRiskAdjustment = false; }

            Assert.Equal(new List<string> { "Alder County|0|12000|0", "Birch County|0|24000|0", "Cedar County|1|6000|0.000166667", "TOTAL|1|42000|2.38095E-05" },
                Rows("SELECT strat1, observed_numerator, observed_denominator, observed_rate FROM report_data WHERE module = 'PSI' ORDER BY sort_order"));
        }

        /// <summary>
        /// Quarter as the one stratifier, with confidence intervals. IQI 26 expects 84 cases a year
        /// (0.002 x 14000 + 0.004 x 14000), so 21 a quarter on the 28000 residents: 0.00075; quarters 1
        /// and 2 have 2 cases each, O/E 2 / 21. The TOTAL row, 84 expected of 112000, has the year's risk
        /// adjusted rate 4 / 84 x 0.002 and interval high, + 1.96 x 0.002 x sqrt(83.72) / 84, as by County
        /// (83.72 = 0.002 x 0.998 x 14000 + 0.004 x 0.996 x 14000).
        /// </summary>
        [Fact]
        public void QuarterRowsExpectAQuarterOfTheYear()
        {
            LoadFlagAndChoose();
            db.Sql("UPDATE stratifier_groups SET strat_id = 2 WHERE group_target = 'Area'");
            global.options.CalculateConfidenceInterval = true;
            Generate();

            Assert.Equal(new List<string> {
                "1|2|21|0.00075|0.0952381", "2|2|21|0.00075|0.0952381", "3|0|21|0.00075|0", "4|0|21|0.00075|0",
                "TOTAL|4|84|0.00075|9.52381E-05|0.000522232" },
                Rows("SELECT strat1, observed_numerator, expected_numerator, expected_rate, risk_adjusted_rate" +
                    ", CASE WHEN is_total_row = 'Y' THEN risk_adj_ci_high END FROM report_data WHERE module = 'IQI' ORDER BY sort_order")
                .ConvertAll(r => r.TrimEnd('|')));
        }

        /// <summary>
        /// Confidence intervals with expected rates only, no observed or risk adjusted rates: the
        /// interval step has nothing to compute, and no SQL error is logged (it ran an UPDATE with
        /// no SET list).
        /// </summary>
        [Fact]
        public void IntervalsWithExpectedRatesAloneLogNoError()
        {
            LoadFlagAndChoose();
            Options o = global.options;
            o.CalculateObservedRates = o.CalculateRiskAdjustedRates = false;
            o.CalculateExpectedRates = o.CalculateConfidenceInterval = true;
            Generate();

            string log = Database.LogText;
            Assert.DoesNotContain("Exception", log.Substring(log.LastIndexOf("Area indicators")));
            Assert.Equal("0.003", Rows("SELECT expected_rate FROM report_data WHERE module = 'IQI' AND is_total_row = 'Y'")[0]);
        }

        /// <summary>
        /// View Saved Reports opens the viewer on the saved report; its export writes the title lines,
        /// the column names and the rows of the grid with the same figures.
        /// </summary>
        [Fact]
        public void SavedReportOpensAgainAndExportsItsFigures()
        {
            LoadFlagAndChoose();
            Generate();
            global.Target = Target.Provider;
            string file = Path.Combine(Path.GetTempPath(), "qualanix-area-" + Guid.NewGuid().ToString("N") + ".csv");
            using (StratifiedReports viewer = new StratifiedReports())
            {
                System.Data.DataSet grid = (System.Data.DataSet)typeof(StratifiedReports).GetField("GridDataSet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
                Assert.Equal(8, grid.Tables[0].Rows.Count);
                System.Data.DataRow cedar = grid.Tables[0].Rows[2];
                Assert.Equal("PSI 21|Cedar County|1|6000", cedar["indicator"] + "|" + cedar["strat1"] + "|" + cedar["observed_numerator"] + "|" + cedar["observed_denominator"]);

                Report report = (Report)((ComboBox)viewer.Controls.Find("ReportSelector", true)[0]).SelectedItem;
                typeof(StratifiedReports).GetMethod("SaveReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] { report, file });
            }
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);

            Assert.Equal("Area Report", lines[0]);
            Assert.StartsWith("Area report created ", lines[1]);
            Assert.Equal("Module,Indicator Number,County,Observed Numerator,Observed Denominator,Observed Rate,Reference Pop Rate,Risk Adjusted Rate", lines[5]);
            List<string> rows = new List<string>();
            for (int i = 6; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split(',');
                for (int f = 3; f < fields.Length; f++)
                    fields[f] = Double.Parse(fields[f], System.Globalization.CultureInfo.InvariantCulture).ToString("G6");
                rows.Add(String.Join("|", fields));
            }
            Assert.Equal(new List<string> {
                "PSI|21|Alder County|0|12000|0|0.001|0",
                "PSI|21|Birch County|0|24000|0|0.001|0",
                "PSI|21|Cedar County|1|6000|0.000166667|0.001|0.000125",
                "PSI|21|TOTAL|1|42000|2.38095E-05|0.001|1.78571E-05",
                "IQI|26|Alder County|2|8000|0.00025|0.002|0.000166667",
                "IQI|26|Birch County|2|16000|0.000125|0.002|8.33333E-05",
                "IQI|26|Cedar County|0|4000|0|0.002|0",
                "IQI|26|TOTAL|4|28000|0.000142857|0.002|9.52381E-05" }, rows);
        }

        /// <summary>
        /// Select Stratifiers: Sex dragged from the right-hand panel onto the set that holds County,
        /// Year dragged onto it and back off; the report is then stratified by County and Sex.
        /// </summary>
        [Fact]
        public void StratifierDraggedOntoTheSetStratifiesTheReport()
        {
            LoadFlagAndChoose();
            global.Target = Target.Area;
            using (WSelectStratifiers screen = new WSelectStratifiers())
            {
                screen.Show();
                Control strats = screen.Controls.Find("StratsPanel", true)[0];
                SSStratifierSet set = screen.Controls.Find("StratGroupsPanel", true)[0].Controls.OfType<SSStratifierSet>().Single();
                Database.Drag(strats.Controls.OfType<SSStratifier>().First(s => s.Text == "Sex"), set);
                Database.Drag(strats.Controls.OfType<SSStratifier>().First(s => s.Text == "Year"), set);
                Database.Drag(set.Controls.OfType<SSStratifier>().First(s => s.Text == "Year"), strats);
                Assert.Equal(new[] { "County", "Sex" }, set.GetStrats());
                screen.CompleteScreen();
            }
            Generate();

            Assert.Equal(new List<string> { "2|County|Sex" }, Rows("SELECT num_strats, strat_1_name, strat_2_name FROM report_list"));
            Assert.Equal(new List<string> { "Alder County|Female|1|4000", "Alder County|Male|1|4000" },
                Rows("SELECT strat1, strat2, observed_numerator, observed_denominator FROM report_data WHERE module = 'IQI' AND strat1 = 'Alder County' ORDER BY sort_order"));
        }

        /// <summary>
        /// Going on with no indicator picked: the generator logs the failed read of the selected
        /// indicators' age range and makes no report (AreaReportGenerator, "Read() is not checked");
        /// the viewer then shows no report and can be closed.
        /// </summary>
        [Fact]
        public void NoIndicatorPickedMakesNoReport()
        {
            LoadFlagAndChoose();
            Generate();
            db.Sql("UPDATE indicators SET is_selected = 'N' WHERE target = 'Area'");
            Generate();

            Assert.Equal(0, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM report_list")));
            Assert.Equal(0, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM report_data")));
            string log = Database.LogText;
            Assert.Contains("InvalidOperationException", log.Substring(log.LastIndexOf("Area indicators: 0")));

            // the empty viewer: its grid loses the focus to the Close button
            using (StratifiedReports viewer = new StratifiedReports())
            {
                DataGrid grid = (DataGrid)viewer.Controls.Find("Data", true)[0];
                typeof(DataGrid).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { EventArgs.Empty });
            }
        }

        /// <summary>
        /// Select Indicators with two outer tabs in a row whose inner tabs have one name: each outer
        /// tab gets its own inner tab with its own indicator.
        /// </summary>
        [Fact]
        public void IndicatorTabsWithOneInnerNameUnderTwoOuterTabs()
        {
            global.Target = Target.Area;
            db.Sql("INSERT INTO indicator_tabs (level1, level2, module, indicator_number) VALUES ('Alphabetical', 'Area', 'IQI', 26), ('By Domain', 'Area', 'PSI', 21)");
            try
            {
                using (WSelectIndicators screen = new WSelectIndicators())
                    Assert.Equal(new[] { "Alphabetical: IQI 26", "By Domain: PSI 21" }, screen.MainTabControl.TabPages.OfType<OuterTab>()
                        .Where(o => o.tabtext != "By Module").SelectMany(o => o.control.TabPages.Cast<TabPage>()
                            .SelectMany(p => p.Controls.OfType<CheckBox>()).Select(c => o.tabtext + ": " + c.Text.Substring(0, 6))));
            }
            finally
            {
                db.Sql("DELETE indicator_tabs WHERE level1 <> 'By Module'");
            }
        }

        /// <summary>
        /// Select Stratifiers saved when an insert fails (an index that takes a stratifier once per
        /// target stands in for the constraint it breaks): Sex added to the County group is refused
        /// at the Sex group, and the groups saved before are all still there.
        /// </summary>
        [Fact]
        public void StratifierGroupsStayWhenTheirSaveFails()
        {
            global.Target = Target.Area;
            db.Sql("DELETE stratifier_groups WHERE group_target = 'Area'; INSERT INTO stratifier_groups (group_number, group_target, sort_order, strat_id) VALUES (1, 'Area', 0, 6), (2, 'Area', 0, 4)");
            db.Sql("CREATE UNIQUE INDEX test_strat_once ON stratifier_groups (group_target, strat_id)");
            try
            {
                using (WSelectStratifiers screen = new WSelectStratifiers())
                {
                    screen.Controls.Find("StratGroupsPanel", true)[0].Controls.OfType<SSStratifierSet>().First(s => s.GetStrats()[0] == "County").AddStratifier("Sex");
                    screen.CompleteScreen();
                }
            }
            finally
            {
                db.Sql("DROP INDEX test_strat_once");
            }
            Assert.Equal(new List<string> { "1|0|6", "2|0|4" }, Rows("SELECT group_number, sort_order, strat_id FROM stratifier_groups WHERE group_target = 'Area' ORDER BY group_number, sort_order"));
        }
    }
}
