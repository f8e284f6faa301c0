/*
 * Checks what follows a load of the twelve discharges. Before each test, the constructor writes
 * the discharge rows and marks the file as loaded. Each test then drives one screen or the Mapping
 * class and checks the file it writes. The export tests show WSaveData and pump messages until its
 * DialogResult turns Yes, and the report test pumps until its RTF file exists. Each instance owns
 * a fresh temporary folder that Dispose deletes with all its contents. The "Database" collection
 * fixture shares one database across the classes, so each test rewrites the tables it reads.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    /// <summary>
    /// What comes after a load: the export of the loaded data (WSaveData), the mapping file it
    /// saves and a new load reads back (Mapping), and the data load report saved as RTF
    /// (WDataLoadReport).
    /// </summary>
    [Collection("Database")]
    public class ExportTests : IDisposable
    {
        private readonly Database db;
        /// <summary>
        /// The GUID keeps each instance's folder apart from other tests and earlier runs, so the
        /// recursive delete in Dispose removes only this test's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "qualanix-export-" + Guid.NewGuid().ToString("N"));
        private static readonly string InputFile = Path.Combine(Database.Root, "tests/data/discharges.csv");

        public ExportTests(Database db)
        {
            this.db = db;
            Directory.CreateDirectory(folder);
            // xUnit builds a new instance for every test, so the discharge script runs before each
            // one, whatever earlier tests did to discharge_main.
            db.Sql(File.ReadAllText(Path.Combine(Database.Root, "tests/data/discharges.sql")));
            // Another test class may have closed the session log; a new LogWindow keeps
            // Database.LogText readable for the "Saved 12 records" check.
            if (global.Logger.IsDisposed)
                global.Logger = new LogWindow();
            // Sets the loaded file and its twelve rows as a finished wizard load of discharges.csv
            // would leave them.
            global.options.LoadedInputFilename = InputFile;
            global.options.LoadedRows = 12;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Pumps the message queue every 20 ms so the screen's handlers can run on this thread.
        /// Returns once done() is true or a minute has passed; callers assert afterwards, so a
        /// timeout fails an assertion instead of hanging.
        /// </summary>
        private static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void ExportWritesTheDischargesWithTheirFlags()
        {
            // the flag step's IQI 30 result: K01 and K04 died after a heart procedure, K02 did not
            db.Sql("UPDATE discharge_main SET IQI30 = CASE WHEN row_number IN (1, 4) THEN 1 WHEN row_number = 2 THEN 0 END");
            // Exports only discharge data, diagnoses and procedures, and indicator flags, so the
            // headings checked below are present.
            global.options.ExportDischargeData = true;
            global.options.ExportProcsAndDiags = true;
            global.options.ExportIndicatorFlags = true;
            global.options.ExportComorbidities = global.options.ExportExpectedRates = global.options.ExportPatientId = false;
            global.options.ExportTempFlags = global.options.ExportPOAFlags = false;
            string file = Path.Combine(folder, "export.csv");

            WSaveData screen = new WSaveData(file);
            // the export runs on a worker thread; what it shows is changed on the screen's thread
            System.Threading.Thread screenThread = System.Threading.Thread.CurrentThread;
            // The handler uses |= so the flag stays set: one change off the screen's thread fails
            // the test even if later changes come from the right thread.
            bool shownOffThread = false;
            screen.Controls.Find("DataSaved", true)[0].TextChanged += delegate {
                shownOffThread |= System.Threading.Thread.CurrentThread != screenThread;
            };
            screen.Show();
            PumpUntil(() => screen.DialogResult == DialogResult.Yes);
            Assert.Equal(DialogResult.Yes, screen.DialogResult);
            Assert.False(shownOffThread);

            string[] lines = File.ReadAllLines(file);
            // One heading line plus one line per discharge: 1 + 12 = 13.
            Assert.Equal(13, lines.Length);
            string[] heading = lines[0].Split(',');
            // Skip(1) drops the input heading, so input[i] lines up with export line i + 1.
            string[][] input = File.ReadAllLines(InputFile).Skip(1).Select(l => l.Split(',')).ToArray();
            for (int i = 0; i < 12; i++)
            {
                string[] row = lines[i + 1].Split(',');
                Assert.Equal(heading.Length, row.Length);
                // Finds each field by its heading name, so the checks don't depend on the export's
                // column order. An absent heading gives index -1, and row[-1] throws.
                Func<string, string> field = name => row[Array.IndexOf(heading, name)];
                // input columns: KEY,HOSPID,AGE,...,LOS (11),...,DX1 (18),DX2,DXPOA1,DXPOA2,PR1 (22),PRDAY1
                Assert.Equal(input[i][0], field("Key"));
                Assert.Equal(input[i][1], field("Hospital ID"));
                Assert.Equal(input[i][11], field("Length of Stay"));
                Assert.Equal(input[i][18], field("DX1"));
                Assert.Equal(input[i][19], field("DX2"));
                Assert.Equal(input[i][22], field("PR1"));
                Assert.Equal(input[i][23], field("PRDAY1"));
                // Indexes 0, 3 and 1 are row_numbers 1, 4 and 2 of the UPDATE above. Every other
                // row's IQI30 is NULL, which is written as an empty field.
                Assert.Equal(i == 0 || i == 3 ? "1" : i == 1 ? "0" : "", field("IQI30"));
            }
            // K12's age of "abc" was loaded as missing
            Assert.Equal("", lines[12].Split(',')[Array.IndexOf(heading, "Age")]);
            Assert.Contains("Saved 12 records to '" + file + "'", Database.LogText);
        }

        [Fact]
        public void PoaFlagsExportedWithoutDischargeDataStayUnderTheirHeadings()
        {
            // K02's present-on-admission flag for IQI 8
            db.Sql("UPDATE discharge_main SET IQI8_pal = CASE WHEN row_number = 2 THEN 1 END");
            global.options.ExportPOAFlags = true;
            // POA flags are the only export, so the field-count check shows their columns stay
            // under their headings with no discharge columns before them.
            global.options.ExportDischargeData = global.options.ExportProcsAndDiags = global.options.ExportIndicatorFlags = false;
            global.options.ExportComorbidities = global.options.ExportExpectedRates = global.options.ExportPatientId = false;
            global.options.ExportTempFlags = false;
            string file = Path.Combine(folder, "poa.csv");

            WSaveData screen = new WSaveData(file);
            screen.Show();
            PumpUntil(() => screen.DialogResult == DialogResult.Yes);
            Assert.Equal(DialogResult.Yes, screen.DialogResult);

            string[] lines = File.ReadAllLines(file);
            string[] heading = lines[0].Split(',');
            Assert.Equal(13, lines.Length);
            Assert.All(lines, l => Assert.Equal(heading.Length, l.Split(',').Length));
            // lines[2] is the second discharge, K02, the one the UPDATE marked. Trim matches the
            // heading even if it is padded with spaces.
            Assert.Equal("1", lines[2].Split(',')[Array.FindIndex(heading, h => h.Trim() == "IQI8_POA")]);
        }

        [Fact]
        public void SavedMappingLoadsBackAndMapsTheFileAgain()
        {
            // the mapping and crosswalk of a load of discharges.csv, as the mapping screens leave them
            db.Sql("DELETE FROM stage_columns; DELETE FROM stage_values; " +
                "INSERT INTO stage_columns (column_number, column_heading, target_column) VALUES " +
                "(1, 'KEY', 'Key'), (3, 'AGE', 'Age'), (4, 'SEX', 'Sex'), (18, 'PATID', NULL); " +
                "INSERT INTO stage_values (target_column, value, num_occurrences, dataset_value_id) VALUES " +
                "('Sex', '1', 6, 1), ('Sex', '2', 6, 2), ('Sex', NULL, 0, 0)");
            // A fresh Mapping set as by-name for a comma-separated file; SaveMapping reads the
            // staged columns and values through conn.
            global.CurrentMapping = new Mapping();
            global.CurrentMapping.FileType = Mapping.GetFileType(InputFile);
            global.CurrentMapping.MappingType = MappingType.ByName;
            string file = Path.Combine(folder, "discharges.qim");
            using (SqlConnection conn = new SqlConnection(db.ConnectionString))
            {
                conn.Open();
                Assert.False(global.CurrentMapping.ColumnsContainUnmappableCharacters(conn));
                global.CurrentMapping.SaveMapping(file, conn);

                // a new load: the file's own column names, nothing mapped or crosswalked yet
                new SqlCommand("UPDATE stage_columns SET target_column = NULL; DELETE FROM stage_values", conn).ExecuteNonQuery();
                Mapping mapping = new Mapping(file);
                Assert.True(mapping.IsValidForFile(InputFile));
                Assert.Equal(FileType.CommaSeparatedText, mapping.FileType);
                // Four columns were staged but PATID had no target, and the count of 3 shows only
                // mapped columns were saved.
                Assert.Equal(3, mapping.NumCols());
                Assert.True(mapping.MatchColumnMappingWithColumnsInDatabase(conn));
                Assert.True(mapping.MergeValuesMapInWithDatabase(conn));
            }
            Assert.Equal("Age", db.Sql("SELECT target_column FROM stage_columns WHERE column_heading = 'AGE'"));
            // PATID was saved without a target, and merging the mapping back leaves it unmapped.
            Assert.Equal(DBNull.Value, db.Sql("SELECT target_column FROM stage_columns WHERE column_heading = 'PATID'"));
            Assert.Equal(2, Convert.ToInt32(db.Sql("SELECT dataset_value_id FROM stage_values WHERE target_column = 'Sex' AND value = '2'")));
            // The crosswalk entry for a NULL value, with id 0, comes back as well as the two real
            // Sex codes.
            Assert.Equal(0, Convert.ToInt32(db.Sql("SELECT dataset_value_id FROM stage_values WHERE target_column = 'Sex' AND value IS NULL")));
        }

        [Fact]
        public void DataLoadReportIsSavedAsRtf()
        {
            // what the load of discharges.csv wrote for its report (pass 2)
            db.Sql("DELETE FROM dataset_column_errors; DELETE FROM dataset_column_statistics; " +
                "INSERT INTO dataset_column_errors (target_column, pass, severity, num_rows, message) VALUES " +
                "(NULL, 2, 3, 12, 'Total Rows Loaded'), " +
                "('Age', 2, 2, 1, 'Numeric value is not a valid integer - changed to blank'); " +
                "INSERT INTO dataset_column_statistics (target_column, pass, null_rows, percent_null, min_val, max_val) VALUES " +
                "('Age', 2, 1, 0.0833, 0, 80)");
            string file = Path.Combine(folder, "data_load_report.rtf");

            WDataLoadReport report = new WDataLoadReport(file);
            // Shown outside the wizard; the test waits for the report to write the file given to
            // its constructor.
            report.CalledFromWizard = false;
            report.Show();
            PumpUntil(() => File.Exists(file));
            report.Close();

            string rtf = File.ReadAllText(file);
            // "{\rtf1" opens every RTF document.
            Assert.StartsWith(@"{\rtf1", rtf);
            // Tabs separate the report's columns in the RTF text. This is how the summary row's
            // label and its count of 12 appear.
            Assert.Contains("Total Rows Loaded\t12", rtf);
            Assert.Contains("Age\t1\tNumeric value is not a valid integer - changed to blank", rtf);
            Assert.Contains("Age", rtf);
            Assert.Contains("80", rtf);
        }
    }
}
