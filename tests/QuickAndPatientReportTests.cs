using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    /// <summary>
    /// Quick Report and Patient Level Report after a load and the flag step.
    /// </summary>
    [Collection("Database")]
    public class QuickAndPatientReportTests
    {
        private readonly Database db;

        public QuickAndPatientReportTests(Database db)
        {
            this.db = db;
            db.LoadAndFlag();
        }

        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static DataRow Row(DataTable table, string column, object value)
        {
            return table.Select(column + " = '" + value + "'")[0];
        }

        [Fact]
        public void QuickReportShowsTheTalliesOfTheFlagStepAndNoneAfterANewLoad()
        {
            DataTable table = (DataTable)Field<DataGridView>(new QuickReport(), "SummaryGrid").DataSource;

            // By hand: IQI 30 flags 1 (rows 1, 4) and 0 (row 2); PSI 21 is an area indicator with no
            // discharge denominator.
            DataRow iqi30 = Row(table, "indicator", "IQI 30");
            Assert.Equal(2, Convert.ToInt32(iqi30["total_numerator"]));
            Assert.Equal(3, Convert.ToInt32(iqi30["total_denominator"]));
            Assert.Equal(2.0 / 3, Convert.ToDouble(iqi30["rate"]), 6);
            DataRow psi21 = Row(table, "indicator", "PSI 21");
            Assert.Equal(1, Convert.ToInt32(psi21["total_numerator"]));
            Assert.Equal(DBNull.Value, psi21["rate"]);

            // A new load clears the tallies (WDataLoad) until the flag step counts them again.
            db.Sql("UPDATE indicators SET total_numerator = null, total_denominator = null");
            DataTable cleared = (DataTable)Field<DataGridView>(new QuickReport(), "SummaryGrid").DataSource;
            Assert.Equal(DBNull.Value, Row(cleared, "indicator", "IQI 30")["total_numerator"]);
        }

        [Fact]
        public void PatientReportListsTheFlaggedOrUnflaggedCasesOfTheChosenIndicator()
        {
            PatientReporting report = new PatientReporting();
            ComboBox indicator = Field<ComboBox>(report, "IndicatorSelect");
            ComboBox cases = Field<ComboBox>(report, "CaseSelect");
            DataGridView grid = Field<DataGridView>(report, "CaseGrid");

            // IQI 30: flagged cases are rows 1 and 4, each with its predicted probability.
            indicator.SelectedIndex = indicator.FindString("IQI 30");
            DataTable flagged = (DataTable)grid.DataSource;
            Assert.Equal(new object[] { 1, 4 }, new object[] { flagged.Rows[0]["Row"], flagged.Rows[1]["Row"] });
            Assert.Equal(0.095238, (double)flagged.Rows[1]["Predicted Probability"], 6);  // 66, male

            cases.SelectedItem = global.unflagged;
            DataTable unflagged = (DataTable)grid.DataSource;
            Assert.Equal(1, unflagged.Rows.Count);
            Assert.Equal(2, unflagged.Rows[0]["Row"]);

            // PDI 3 is not risk adjusted: no predicted probability column.
            cases.SelectedItem = global.flagged;
            indicator.SelectedIndex = indicator.FindString("PDI 3");
            DataTable pdi3 = (DataTable)grid.DataSource;
            Assert.Equal(7, pdi3.Rows[0]["Row"]);
            Assert.False(pdi3.Columns.Contains("Predicted Probability"));

            // With no discharges loaded the list is empty.
            db.Sql("DELETE discharge_main");
            Assert.Equal(0, ((DataTable)Field<DataGridView>(new PatientReporting(), "CaseGrid").DataSource).Rows.Count);
        }
    }
}
