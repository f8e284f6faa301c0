using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    [Collection("Database")]
    public class HelpTests
    {
        // The screens read the database that the fixture starts.
        public HelpTests(Database db)
        {
        }

        private static void ClickMenu(MainWindow window, string item)
        {
            QUALANIXMenu menu = window.Controls.OfType<QUALANIXMenu>().First();
            Label label = menu.Controls.OfType<Label>().First(l => l.Text == item);
            typeof(QUALANIXMenu).GetMethod("ItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(menu, new object[] { label, EventArgs.Empty });
        }

        [Fact]
        public void HelpMenuAndHelpButtonAskTheHelpViewerAndTheWebsiteErrorIsShown()
        {
            // The menu's own window, not started: a second start-up in one process would prefix the
            // program's file paths twice. Its session log is put back afterwards.
            LogWindow log = global.Logger;
            MainWindow window = new MainWindow();
            TextWriter console = Console.Out;
            StringWriter asked = new StringWriter();
            Console.SetOut(asked);
            WEditHospitalTable screen = new WEditHospitalTable();
            try
            {
                ClickMenu(window, QUALANIXMenu.HelpUsingQI);
                screen.Show();
                screen.Buttons.HelpBtn.PerformClick();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(new[] {
                    "RH_ShowHelp parent=" + (int)window.Handle + " file=" + global.helpURL + " command=1 topic=" + Help.UseForDefault,
                    "RH_ShowHelp parent=" + (int)screen.Handle + " file=" + global.helpURL + " command=1 topic=" + Help.Hospital_Table },
                asked.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            screen.Close();

            // The website's program name is kept encrypted and the stand-in decodes nothing: the
            // program says so and goes on.
            ClickMenu(window, QUALANIXMenu.HelpWebsite);
            string text = Database.LogText;
            global.Logger = log;
            window.Dispose();
            Assert.Contains("Decryption is not available", text);
        }

        [Fact]
        public void SessionLogSavesAsRtfWithItsLines()
        {
            global.Logger.Log("A line for the saved session log");
            string file = Path.Combine(Path.GetTempPath(), "qi_session_log_" + Guid.NewGuid().ToString("N") + ".rtf");
            global.Logger.SaveRTF(file);
            string rtf = File.ReadAllText(file);
            File.Delete(file);
            Assert.StartsWith(@"{\rtf", rtf);
            Assert.Contains("A line for the saved session log", rtf);
        }
    }
}
