/*
 * Runs the command line processor's batch jobs the way the main window does, then checks the log
 * and the database. One test passes -load with only an input file and expects the usage text and
 * no load step. The other writes a by-name mapping into a fresh temp folder, runs a full load with
 * it, and checks the loaded rows, the expected rates and the data load report. Both use the shared
 * Database fixture and the global logger.
 */
using System;
using System.IO;
using Xunit;

namespace QUALANIX.Tests
{
    /// <summary>
    /// The command line's batch jobs (CommandLineProcessor), as MainWindow runs them.
    /// </summary>
    [Collection("Database")]
    public class CommandLineTests
    {
        private readonly Database db;

        public CommandLineTests(Database db)
        {
            this.db = db;
            // If an earlier test disposed the shared logger, a new LogWindow is made so this
            // class's runs still have a log to write to.
            if (global.Logger.IsDisposed)
                global.Logger = new LogWindow();
        }

        [Fact]
        public void WrongArgumentIsLoggedAndNothingRuns()
        {
            // Only text logged after this point is checked, so messages left by earlier tests in
            // the shared log do not count.
            int logStart = Database.LogText.Length;
            // With no mapping file after -load, RunCommandLine is expected to return true, the
            // value the load test below treats as errors reported.
            Assert.True(new CommandLineProcessor(new string[] { "-load", "discharges.csv" }).RunCommandLine());
            string log = Database.LogText.Substring(logStart);
            Assert.Contains("Missing file name after -load", log);
            Assert.Contains("Usage: -load <input file> <mapping.qim>", log);
            // No "Check Readability" in the log shows that the load never started.
            Assert.DoesNotContain("Check Readability", log);
        }

        [Fact]
        public void LoadFlagsRiskAdjustsAndWritesTheDataLoadReport()
        {
            string folder = Path.Combine(Path.GetTempPath(), "qualanix-cl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // A mapping by column heading for tests/data/discharges.csv, with its codes as
                // they are.
                string qim = Path.Combine(folder, "discharges.qim");
                string[] columns = { "KEY:Key", "HOSPID:Hospital ID", "AGE:Age", "SEX:Sex", "ATYPE:Admission Type",
                    "ASOURCE:Admission Source", "POINTOFORIGIN:Point of Origin", "DISP:Discharge Disposition",
                    "YEAR:Discharge Year", "DQTR:Discharge Quarter", "DX1:Principal Diagnosis", "DX2:Diagnosis Code 2",
                    "DXPOA1:Present on Admission 1", "DXPOA2:Present on Admission 2", "PR1:Principal Procedure" };
                using (StreamWriter w = new StreamWriter(qim))
                {
                    w.WriteLine("QIMVERSION:" + Mapping.CurrentQimVersion);
                    w.WriteLine("MAPPINGTYPE:ByName");
                    w.WriteLine("FILETYPE:CommaSeparatedText");
                    w.WriteLine("QUOTEDELIMITEDSTRINGS:False");
                    w.WriteLine("FIRSTROWISCOLUMNHEADINGS:True");
                    w.WriteLine("USE3MGROUPER:False");
                    foreach (string c in columns)
                        w.WriteLine("COLUMN:" + c);
                    // Each VALUE line maps a code to itself: "Sex:1" becomes "VALUE:Sex:1:1",
                    // repeating the part after the first colon.
                    foreach (string v in new string[] { "Sex:1", "Sex:2", "Admission Type:1", "Admission Type:4",
                        "Admission Source:1", "Admission Source:5", "Point of Origin:1", "Point of Origin:5",
                        "Discharge Disposition:1", "Discharge Disposition:2", "Discharge Disposition:20" })
                        w.WriteLine("VALUE:" + v + ":" + v.Substring(v.IndexOf(':') + 1));
                }
                string report = Path.Combine(folder, "data_load_report.rtf");

                // The batch screens are shown over the main window; the tests keep their own log.
                LogWindow logger = global.Logger;
                new MainWindow();
                global.Logger = logger;
                bool keepOpen = new CommandLineProcessor(new string[] { "-load",
                    Path.Combine(Database.Root, "tests/data/discharges.csv"), qim, report }).RunCommandLine();

                Assert.False(keepOpen, "the batch load reported errors");
                Assert.False(global.BatchMode);
                // LoadedRows must match the rows in discharge_main and be above zero, so an empty
                // load cannot pass.
                Assert.Equal(Convert.ToInt32(db.Sql("SELECT count(*) FROM discharge_main")), global.options.LoadedRows);
                Assert.True(global.options.LoadedRows > 0);
                Assert.True(Convert.ToInt32(db.Sql("SELECT count(*) FROM discharge_expected")) > 0, "no expected rates");
                Assert.True(File.Exists(report), "no data load report");
            }
            finally
            {
                // Deleting recursively removes the mapping and the report too, even when an
                // assertion has failed.
                Directory.Delete(folder, true);
            }
        }
    }
}
