using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    [Collection("Database")]
    public class StartTests
    {
        private readonly Database db;

        public StartTests(Database db)
        {
            this.db = db;
        }

        [Fact]
        public void MainWindowLogsVersionConnectsAndReadsItsOptions()
        {
            db.Sql("UPDATE QI_OPTIONS SET bool_val = 'Y' WHERE name = 'Skip Splash Window'");
            db.Sql("UPDATE QI_OPTIONS SET int_val = 77 WHERE name = 'Short Query Timeout'");
            MainWindow window = new MainWindow();
            window.Show();
            Application.DoEvents();

            string log = Database.LogText;
            Assert.Contains("Quality Indicators Version " + global.ReleaseVersion, log);
            Assert.Contains("Starting program at", log);
            Assert.DoesNotContain("rror", log);
            Assert.Equal(77, global.options.QueryShortTimeout);
            window.Close();
        }
    }
}
