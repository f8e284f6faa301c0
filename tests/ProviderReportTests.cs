using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    [Collection("Database")]
    public class ProviderReportTests
    {
        private readonly Database db;

        public ProviderReportTests(Database db)
        {
            this.db = db;
        }

        /// <summary>
        /// After a load and the flag step, the wizard's choices as its screens save them, then the generator's
        /// own Run: IQI 30 (risk adjusted) and PDI 3, hospital H001 only, 2022 quarters 1 to 3, Hospital ID as
        /// the stratifier, the PSI composite.
        /// </summary>
        [Fact]
        public void ReportHasTheObservedExpectedAndRiskAdjustedRatesOfTheSelectedHospitalsAndQuarters()
        {
            db.LoadAndFlag();
            db.Sql("UPDATE indicators SET is_selected = CASE WHEN id IN (1, 3) THEN 'Y' ELSE 'N' END");
            db.Sql("UPDATE lookup_hospital SET is_selected = CASE WHEN hospid = 'H001' THEN 'Y' ELSE 'N' END");
            db.Sql("UPDATE lookup_year_quarter SET is_selected_provider = CASE WHEN year = 2022 AND dqtr < 4 THEN 'Y' ELSE 'N' END");
            db.Sql("DELETE stratifier_groups; INSERT INTO stratifier_groups (group_number, group_target, sort_order, strat_id) VALUES (1, 'Provider', 1, 7)");
            db.Sql("UPDATE composites SET is_selected = 'Y'");
            global.Target = Target.Provider;
            global.options.CalculateExpectedRates = global.options.CalculatePopRate = true;
            global.options.CalculateRiskAdjustedRates = global.options.CalculateSmoothedRates = true;
            global.options.RatesPer = 1;

            ProviderReportGenerator generator = new ProviderReportGenerator();
            typeof(ProviderReportGenerator).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(generator, null);

            // H001, quarters 1-3: IQI 30 denominator rows 1 (male, 70) and 2 (female, 55), row 1 died; each
            // predicted 1 / (1 + exp(2.944439 - 0.693147)) = 0.095238. Risk adjusted = 0.5 / 0.095238 * 0.05.
            string h001 = " FROM report_data WHERE module = 'IQI' AND indicator_number = 30 AND strat1 = 'H001'";
            Assert.Equal(1.0, db.Sql("SELECT observed_numerator" + h001));
            Assert.Equal(2.0, db.Sql("SELECT observed_denominator" + h001));
            Assert.Equal(0.5, (double)db.Sql("SELECT observed_rate" + h001), 6);
            Assert.Equal(0.095238, (double)db.Sql("SELECT expected_rate" + h001), 6);
            Assert.Equal(0.2625, (double)db.Sql("SELECT risk_adjusted_rate" + h001), 5);
            // H002 is not selected; PDI 3's only case (row 7) is in quarter 4, so it has an empty TOTAL row only.
            Assert.Equal(0L, Convert.ToInt64(db.Sql("SELECT COUNT(*) FROM report_data WHERE strat1 = 'H002' OR (module = 'PDI' AND observed_denominator IS NOT NULL)")));
            // The composite of H001 is the smoothed rate of its only selected component, IQI 30.
            Assert.Equal((double)db.Sql("SELECT smoothed_rate" + h001),
                (double)db.Sql("SELECT smoothed_rate FROM report_data WHERE composite_id = 1 AND strat1 = 'H001'"), 9);
        }

        /// <summary>
        /// The first test's choices, IQI 30 alone, then its own Run.
        /// </summary>
        private void Generate(params int[] stratIds)
        {
            db.LoadAndFlag();
            db.Sql("UPDATE indicators SET is_selected = CASE WHEN id = 1 THEN 'Y' ELSE 'N' END");
            db.Sql("UPDATE lookup_hospital SET is_selected = CASE WHEN hospid = 'H001' THEN 'Y' ELSE 'N' END");
            db.Sql("UPDATE lookup_year_quarter SET is_selected_provider = CASE WHEN year = 2022 AND dqtr < 4 THEN 'Y' ELSE 'N' END");
            db.Sql("DELETE stratifier_groups WHERE group_target = 'Provider'");
            for (int i = 0; i < stratIds.Length; i++)
                db.Sql("INSERT INTO stratifier_groups (group_number, group_target, sort_order, strat_id) VALUES (1, 'Provider', " + i + ", " + stratIds[i] + ")");
            db.Sql("UPDATE composites SET is_selected = 'Y'");
            global.Target = Target.Provider;
            Options o = global.options;
            o.CalculateObservedRates = o.CalculatePopRate = o.CalculateRiskAdjustedRates = o.CalculateSmoothedRates = o.CalculateTotals = true;
            o.CalculateExpectedRates = o.CalculateOERatio = o.ApplyCellSuppression = false;
            o.RatesPer = 1;
            typeof(ProviderReportGenerator).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new ProviderReportGenerator(), null);
        }

        /// <summary>
        /// IQI 30 taken as an observed-method indicator, by Hospital ID and Sex, with intervals: the TOTAL
        /// row (H001: 1 death of 2, each expected 0.095238) is smoothed with the observed standard error
        /// sqrt(0.5 x 0.5 / 2): w = 1 / (1 + 0.125), risk adjusted 0.2625, so 0.2625 w + 0.05 (1 - w).
        /// The male row keeps its O/E ratio 1 / 0.095238 = 10.5 and its interval high above it, 10.5 + 1.96
        /// x sqrt(0.095238 x 0.904762) / 0.095238 (it was cut to 1).
        /// </summary>
        [Fact]
        public void FinerStrataSmoothTheObservedMethodTotalAndKeepTheirIntervals()
        {
            db.Sql("UPDATE indicators SET risk_adj_method = 'obsv' WHERE id = 1");
            global.options.CalculateConfidenceInterval = true;
            try { Generate(7, 4); }
            finally { db.Sql("UPDATE indicators SET risk_adj_method = 'mcmc' WHERE id = 1"); }

            Assert.Equal(0.238889, (double)db.Sql("SELECT smoothed_rate FROM report_data WHERE module = 'IQI' AND is_total_row = 'Y'"), 6);
            Assert.Equal(16.5411, (double)db.Sql("SELECT risk_adj_ci_high FROM report_data WHERE module = 'IQI' AND is_total_row = 'N' AND observed_numerator = 1"), 4);
        }

        /// <summary>
        /// The report with indicators as columns, exported with SAS names: a heading for the composite
        /// column, and none for the O/E ratio, which the report does not have.
        /// </summary>
        [Fact]
        public void WideExportHasAHeadingForEachColumn()
        {
            global.options.CalculateConfidenceInterval = false;
            global.options.ShowIndicatorsAsColumns = debug.UseSASHeadersOnOutput = true;
            string file = Path.Combine(Path.GetTempPath(), "qualanix-wide-" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                Generate(7);
                using (StratifiedReports viewer = new StratifiedReports())
                {
                    Report report = (Report)((ComboBox)viewer.Controls.Find("ReportSelector", true)[0]).SelectedItem;
                    typeof(StratifiedReports).GetMethod("SaveReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] { report, file });
                }
            }
            finally { global.options.ShowIndicatorsAsColumns = debug.UseSASHeadersOnOutput = false; }
            string[] lines = File.ReadAllLines(file).SkipWhile(l => !l.StartsWith("Hospital ID")).ToArray();
            File.Delete(file);

            Assert.Equal("Hospital ID,Composite1,TPIQ30,PPIQ30,OPIQ30,ZRPPIQ30,RPIQ30,SPIQ30", lines[0]);
            Assert.StartsWith("H001,", lines[1]);
            Assert.Equal(8, lines[1].Split(',').Length);
        }
    }
}
