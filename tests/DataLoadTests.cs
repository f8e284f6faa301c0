using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    /// <summary>
    /// The Import Data Wizard's screens (Wizard.DataLoadScreens, from Select Input File to the Data
    /// Load Report) on tests/data/discharges.csv: twelve discharges, K12 with the age "abc".
    /// </summary>
    [Collection("Database")]
    public class DataLoadTests
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly Database db;

        public DataLoadTests(Database db)
        {
            this.db = db;
            // the wizard runs in the main window, which reads the options and shows what is loaded
            if (global.MainWindow == null || global.MainWindow.IsDisposed)
                new MainWindow();
            // as the main window does when it starts
            global.options.GetOptionsFromDatabase();
            global.options.SelectedInputFilename = Path.Combine(Database.Root, "tests/data/discharges.csv");
            global.options.MappingFilename = null;
            global.UseOptionsFileAndSkipScreens = false;
            // the control files beside the program, named as the main window names them
            global.AprFilename = Bin + "\\gapr.ctl";
            global.AprMapFilename = Bin + "\\umap.ctl";
        }

        private static string ReportText(Control c)
        {
            if (c is RichTextBox)
                return c.Text;
            return string.Concat(c.Controls.Cast<Control>().Select(ReportText));
        }

        /// <summary>
        /// Shows a screen as the wizard does, waits for its work (a file screen reads the file on a
        /// worker thread, a report is built when shown), does what the user does there, presses Next
        /// and returns the report text.
        /// </summary>
        private static string Step(QIScreen screen, Action user = null)
        {
            screen.SetLoadHandler();
            screen.Buttons.NextBtn.Enabled = false;
            screen.Show();
            DateTime end = DateTime.Now.AddMinutes(2);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            while (DateTime.Now < end && (screen is FileReaderScreen && !screen.Buttons.NextBtn.Enabled
                || screen is GDataQualityReport && ReportText(screen) == ""));
            if (user != null)
                user();
            string text = ReportText(screen);
            Assert.True(screen.ValidateUserInput(), screen.GetType().Name);
            screen.CompleteScreen();
            screen.Close();
            return text;
        }

        /// <summary>
        /// Runs the screens with the grouper option as given; returns the two reports and the
        /// Data Mapping Quick Check.
        /// </summary>
        private static string[] Load(bool grouper)
        {
            global.options.DefaultAPRDRG = grouper;
            Step(new WSelectFile());
            Step(new WSelectFileOptions());
            Assert.Equal(grouper, global.CurrentMapping.Use3MGrouper);
            Step(new WVerifyFile());
            Step(new WDataMapper());
            string summary = Step(new WCheckColumnsReport());
            Step(new WPrepareCrosswalk());
            string errors = Step(new WCheckColumnValues());
            Step(new WCrosswalk());
            Step(new WDataLoad());
            // the report stops on a message box when nothing was loaded
            Assert.True(global.options.LoadedRows > 0, "no rows loaded");
            return new string[] { errors, Step(new WDataLoadReport()), summary };
        }

        [Fact]
        public void WizardLoadsCsvAndReportsTheBadAge()
        {
            string[] reports = Load(false);

            Assert.Matches(@"Age\s+1\s+Numeric value is not a valid number", reports[0]);
            Assert.Matches(@"Total Rows Loaded\s+12\s+Total Rows Excluded\s+0", reports[1]);
            Assert.Equal(12, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_main")));
            Assert.Equal(70, Convert.ToInt32(db.Sql("SELECT age FROM discharge_main WHERE KEY_ID = 'K01'")));
            Assert.Equal(DBNull.Value, db.Sql("SELECT age FROM discharge_main WHERE KEY_ID = 'K12'"));
            Assert.Equal("I214", db.Sql("SELECT code FROM discharge_diagnoses d JOIN discharge_main m ON m.row_number = d.row_number WHERE KEY_ID = 'K01' AND num = 1"));
            // the main window, under "Currently Loaded"
            Assert.Equal(global.options.SelectedInputFilename, global.MainWindow.Controls.Find("FileLoaded", true)[0].Text);
            Assert.Equal("12", global.MainWindow.Controls.Find("RowsLoaded", true)[0].Text);
        }

        /// <summary>
        /// Runs the screens to the Data Mapping Quick Check, with Age in Days dragged from the QI
        /// variables onto the given column on the Data Mapping screen; returns the Quick Check.
        /// </summary>
        private static string DragAgeInDaysOnto(int column, bool grouper)
        {
            global.options.DefaultAPRDRG = grouper;
            Step(new WSelectFile());
            Step(new WSelectFileOptions());
            Step(new WVerifyFile());
            WDataMapper mapper = new WDataMapper();
            Step(mapper, delegate {
                DMInputColumn target = ((DMListOfInputVariablesWindow)mapper.Controls.Find("InputVars", true)[0]).Cols.First(c => c.column_number == column);
                Database.Drag(mapper.Controls.Find("DMQIVariable", true).First(v => v.Text == "Age in Days"), target.Controls.Find("MyBox", false)[0]);
            });
            return Step(new WCheckColumnsReport());
        }

        /// <summary>
        /// Data Mapping: Age in Days dragged onto column 1 (KEY), which Key was matched to; the next
        /// screen's summary shows the new mapping.
        /// </summary>
        [Fact]
        public void QIVariableDraggedOntoAColumnMapsIt()
        {
            string summary = DragAgeInDaysOnto(1, false);

            Assert.Matches(@"Key\s+No Input Variable", summary);
            Assert.Matches(@"Age in Days\s+KEY \(1\)", summary);
        }

        /// <summary>
        /// With the grouper, Sex (which the grouper needs) left without a column: the Quick Check's
        /// list holds it as required, as its count does, so Next is blocked.
        /// </summary>
        [Fact]
        public void GrouperVariableLeftUnmappedIsRequired()
        {
            string summary = DragAgeInDaysOnto(4, true);

            Assert.Matches(@"Unmapped Required QI Variables:\s+1\n", summary);
            Assert.Matches(@"Sex\s+No Input Variable\s+No analysis can be performed", summary);
        }

        [Fact]
        public void GrouperFillsAprDrgSeverityAndMortality()
        {
            // the Quick Check counts the required variables that its list and Next go by
            Assert.Matches(@"Unmapped Required QI Variables:\s+0\n", Load(true)[2]);

            // The stand-in groups from its arguments: APR-DRG 1 + (sum of the principal diagnosis'
            // characters) % 999, severity from the number of diagnoses, mortality one higher from 65.
            Assert.Equal(new object[] { 225, 2, 3 }, new object[] {
                Convert.ToInt32(db.Sql("SELECT apr_drg FROM discharge_main WHERE KEY_ID = 'K01'")),
                Convert.ToInt32(db.Sql("SELECT severity FROM discharge_main WHERE KEY_ID = 'K01'")),
                Convert.ToInt32(db.Sql("SELECT riskmort FROM discharge_main WHERE KEY_ID = 'K01'")) });
            Assert.Equal(274, Convert.ToInt32(db.Sql("SELECT apr_drg FROM discharge_main WHERE KEY_ID = 'K02'")));
            Assert.Equal(0, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_main WHERE apr_drg IS NULL OR severity IS NULL OR riskmort IS NULL")));
        }

        [Fact]
        public void MissingGrouperControlFileIsReportedAndTheLoadGoesOn()
        {
            global.AprFilename = Path.Combine(Bin, "missing", "gapr.ctl");
            int logStart = Database.LogText.Length;
            Load(true);

            Assert.Contains("Error opening grouper: Missing or invalid APR ROT file - " + global.AprFilename, Database.LogText.Substring(logStart));
            Assert.Equal(12, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_main")));
            Assert.Equal(0, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_main WHERE apr_drg IS NOT NULL")));
        }

        /// <summary>
        /// The Data Errors Report on a summary row (no column) that has no row count, which the
        /// table allows as it does for a column's row.
        /// </summary>
        [Fact]
        public void SummaryRowWithoutACountIsReported()
        {
            db.Sql("DELETE FROM dataset_column_errors; INSERT INTO dataset_column_errors (target_column, pass, severity, num_rows, message) VALUES (NULL, "
                + global.DataValidationPass + ", 2, NULL, 'Input file has no header row')");

            Assert.Contains("Input file has no header row", Step(new WCheckColumnValues()));
        }
    }
}
