using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    [Collection("Database")]
    public class FlagTests
    {
        private readonly Database db;

        public FlagTests(Database db)
        {
            this.db = db;
        }

        /// <summary>Shows the Indicator Flags screen as the wizard does and waits for its run to end.</summary>
        private static RunIndicators RunFlagStep()
        {
            int logStart = Database.LogText.Length;
            RunIndicators screen = new RunIndicators();
            screen.SetLoadHandler();
            screen.Show();
            DateTime end = DateTime.Now.AddMinutes(3);
            while (!Database.LogText.Substring(logStart).Contains("Completed indicator queries") && !screen.WindowClosed && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return screen;
        }

        [Fact]
        public void Explore()
        {
            db.Sql(File.ReadAllText(Path.Combine(Database.Root, "tests/data/discharges.sql")));
            global.CommonAppDataFiles = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Console.WriteLine("CAD=" + global.CommonAppDataFiles + " PF=" + global.ProgramFiles);
            RunIndicators screen = RunFlagStep();
            Console.WriteLine("next=" + screen.Buttons.NextBtn.Enabled + " closed=" + screen.WindowClosed + " dr=" + screen.DialogResult);
            using (SqlConnection c = new SqlConnection(db.ConnectionString))
            {
                DataTable t = new DataTable();
                new SqlDataAdapter("SELECT row_number, age, sex, no_poa, IQI30, PSI9, PSI9_pal, NQI1, NQI1_pal, PDI3 FROM discharge_main ORDER BY row_number", c).Fill(t);
                foreach (DataRow r in t.Rows) Console.WriteLine(string.Join(" | ", r.ItemArray));
                t = new DataTable();
                new SqlDataAdapter("SELECT * FROM discharge_expected ORDER BY indicator_id, row_number", c).Fill(t);
                foreach (DataRow r in t.Rows) Console.WriteLine(string.Join(" | ", r.ItemArray));
            }
            File.WriteAllText("/tmp/jf/log.txt", Database.LogText);
            screen.Close();
        }
    }
}
