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
            if (global.Logger.IsDisposed)
                global.Logger = new LogWindow();
        }

        [Fact]
        public void WrongArgumentIsLoggedAndNothingRuns()
        {
            int logStart = Database.LogText.Length;
            Assert.True(new CommandLineProcessor(new string[] { "-load", "discharges.csv" }).RunCommandLine());
            string log = Database.LogText.Substring(logStart);
            Assert.Contains("Missing file name after -load", log);
            Assert.Contains("Usage: -load <input file> <mapping.qim>", log);
            Assert.DoesNotContain("Check Readability", log);
        }
    }
}
