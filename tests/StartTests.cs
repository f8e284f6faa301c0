using System.Reflection;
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

        /// <summary>
        /// Program Options: another SQL login and a new Short Query Timeout entered on the screen,
        /// then Save; the connection read again from the registry, as at a start, logs in with the new
        /// user, and the options read again from the database have the new timeout.
        /// </summary>
        [Fact]
        public void ProgramOptionsSavesTheConnectionAndTheOptions()
        {
            if (global.MainWindow == null || global.MainWindow.IsDisposed)
                new MainWindow();
            global.options.GetOptionsFromDatabase();
            using (WProgramOptions screen = new WProgramOptions())
            {
                screen.Show();
                Field<TextBox>(screen, "UserName").Text = "analyst";
                Field<NumericUpDown>(screen, "QueryShortTimeout").Value = 95;
                screen.Buttons.OkBtn.PerformClick();
            }
            // read again as the next start reads them
            global.options = new Options();
            WProgramOptions.GetDsnFromRegistry();
            global.options.GetOptionsFromDatabase();

            Assert.Equal("Data Source=127.0.0.1," + db.Port + ";Initial Catalog=qualityindicators;User ID=analyst;Password=qi;",
                global.ExtractStringFromSS(global.dbSecureConnString));
            Assert.Equal(95, global.options.QueryShortTimeout);
        }

        private static T Field<T>(WProgramOptions screen, string name)
        {
            return (T)typeof(WProgramOptions).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }
    }
}
