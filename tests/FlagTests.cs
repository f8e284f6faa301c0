using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QUALANIX.Tests
{
    /// <summary>
    /// The "Indicator Flags" step of the data load (RunIndicators, with the risk adjustment at its
    /// MCMC row) and the main window's Ctrl+P / Ctrl+Q runs, on the discharges a load leaves.
    /// </summary>
    [Collection("Database")]
    public class FlagTests : IDisposable
    {
        private readonly Database db;
        private readonly Form logHost;

        public FlagTests(Database db)
        {
            this.db = db;
            db.Sql(File.ReadAllText(Path.Combine(Database.Root, "tests/data/discharges.sql")));
            // the program's connection is the test database's (a main window shown by another test
            // reads it again from the registry, which other test runs on this machine share)
            global.dbSecureConnString.Clear();
            foreach (char c in db.ConnectionString)
                global.dbSecureConnString.AppendChar(c);
            // The screens run in front of the session log, shown as in the main window, which the
            // flag step writes to from its worker thread.
            logHost = new Form { Size = new System.Drawing.Size(700, 400) };
            logHost.Controls.Add(global.Logger = new LogWindow { Dock = DockStyle.Fill });
            logHost.Show();
        }

        public void Dispose()
        {
            // hidden, not closed: the session log stays for the tests that follow
            logHost.Hide();
        }

        private static double Logistic(double logit)
        {
            return Math.Exp(logit) / (1 + Math.Exp(logit));
        }

        /// <summary>
        /// Shows the screen as the wizard does (its Load starts Run on a worker thread) and pumps
        /// the screen's messages until the run has ended.
        /// </summary>
        private static RunIndicators RunFlagStep()
        {
            int logStart = Database.LogText.Length;
            RunIndicators screen = new RunIndicators();
            screen.SetLoadHandler();
            screen.Show();
            DateTime end = DateTime.Now.AddMinutes(2);
            while (!(Database.LogText.Substring(logStart).Contains("Completed indicator queries") && screen.Buttons.NextBtn.Enabled)
                && !screen.WindowClosed && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return screen;
        }

        private object Expected(string column, int indicatorId, int row)
        {
            return db.Sql("SELECT " + column + " FROM discharge_expected WHERE indicator_id = " + indicatorId + " AND row_number = " + row);
        }

        [Fact]
        public void FlagStepSetsFlagsAndRiskAdjustsDischarges()
        {
            RunIndicators screen = RunFlagStep();
            Assert.True(screen.Buttons.NextBtn.Enabled, "the flag step did not finish");
            screen.Close();

            // K01: 70, male, heart procedure, died: IQI 30 numerator; secondary D62 not POA: PSI 9 numerator.
            Assert.Equal(true, db.Sql("SELECT IQI30 FROM discharge_main WHERE row_number = 1"));
            Assert.Equal(true, db.Sql("SELECT PSI9 FROM discharge_main WHERE row_number = 1"));
            // K03 is transferred out (excluded from IQI 30); K04: 66, male, heart failure (I509) POA.
            Assert.Equal(DBNull.Value, db.Sql("SELECT IQI30 FROM discharge_main WHERE row_number = 3"));
            Assert.Equal(false, db.Sql("SELECT PSI9 FROM discharge_main WHERE row_number = 4"));
            Assert.Equal(true, db.Sql("SELECT NQI1 FROM discharge_main WHERE row_number = 9"));

            // IQI 30 (id 1), K01: intercept + age 65+ (QI50_IQI_30_*.csv); died, so weight 1.
            Assert.Equal(Logistic(-2.944439 + 0.693147), (double)Expected("rate", 1, 1), 9);
            Assert.Equal(Logistic(-2.944439 + 0.693147), (double)Expected("rate_wopoa", 1, 1), 9);
            Assert.Equal(1, Convert.ToInt32(Expected("wtd_num", 1, 1)));
            // PSI 9 (id 2), K04: intercept + heart failure (covariate 63); no outcome, weight 1.
            Assert.Equal(Logistic(-2.197225 + 0.693147), (double)Expected("rate", 2, 4), 9);
            Assert.Equal(0, Convert.ToInt32(Expected("wtd_num", 2, 4)));
            Assert.Equal(1.0, (double)Expected("weight", 2, 4), 9);
            // every discharge in an indicator's denominator has one row: IQI 30 3, PSI 9 5, NQI 1 2
            Assert.Equal(10, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_expected")));
            Assert.Equal(5, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_expected WHERE indicator_id = 2")));
        }

        [Fact]
        public void FailingFlagQueryIsLoggedAndTheRunGoesOn()
        {
            db.Sql("INSERT INTO indicator_sql (sort_order, task, module, indicator_number, clause_type, rule_id, sql) " +
                "VALUES (105, 'Indicator Flags', 'IQI', 30, 'Exclusion', 1, 'UPDATE discharge_main SET IQI30 = NULL WHERE no_such_column = 1')");
            try
            {
                int logStart = Database.LogText.Length;
                RunIndicators screen = RunFlagStep();
                Assert.True(screen.Buttons.NextBtn.Enabled, "the flag step did not finish");
                screen.Close();

                string log = Database.LogText.Substring(logStart);
                Assert.Contains("SQL Error with rule # 1 (IQI30 Exclusion 4)", log);
                // the rules after it ran: PSI 9 flags and the risk adjustment
                Assert.Equal(true, db.Sql("SELECT PSI9 FROM discharge_main WHERE row_number = 1"));
                Assert.Equal(10, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_expected")));
            }
            finally
            {
                db.Sql("DELETE FROM indicator_sql WHERE sort_order = 105");
            }
        }

        [Fact]
        public void FlagQueryThatCannotRunClosesTheStepWithAnError()
        {
            // A rule with no SQL text: the command refuses it with an InvalidOperationException,
            // not a SqlException, and the run stops there.
            db.Sql("INSERT INTO indicator_sql (sort_order, task, module, indicator_number, clause_type, rule_id, sql) " +
                "VALUES (105, 'Indicator Flags', 'IQI', 30, 'Exclusion', 1, '')");
            try
            {
                RunIndicators screen = RunFlagStep();
                Assert.True(screen.WindowClosed, "the flag step stayed open after its run stopped");
                Assert.Equal(DialogResult.Abort, screen.DialogResult); // the wizard's error result
                Assert.False(screen.Buttons.NextBtn.Enabled);
            }
            finally
            {
                db.Sql("DELETE FROM indicator_sql WHERE sort_order = 105");
            }
        }

        [Fact]
        public void CtrlPAndCtrlQRewriteTheirIndicatorsExpectedRates()
        {
            RunFlagStep().Close();
            db.Sql("UPDATE discharge_expected SET rate = 0");

            MainWindow window = new MainWindow();
            MethodInfo keyUp = typeof(MainWindow).GetMethod("MainWindow_KeyUp", BindingFlags.NonPublic | BindingFlags.Instance);
            // The two message boxes of each run are read and closed as they open.
            List<string> messages = new List<string>();
            Timer closer = new Timer { Interval = 50 };
            closer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            closer.Start();
            try
            {
                keyUp.Invoke(window, new object[] { window, new KeyEventArgs(Keys.Control | Keys.P) });
                Assert.Equal(new[] { "start PSI9.", "PSI9 finished." }, messages);
                Assert.Equal(5, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_expected WHERE indicator_id = 2")));
                Assert.Equal(Logistic(-2.197225 + 0.810930), (double)Expected("rate", 2, 2), 9);
                Assert.Equal(0.0, (double)Expected("rate", 1, 1));

                keyUp.Invoke(window, new object[] { window, new KeyEventArgs(Keys.Control | Keys.Q) });
                Assert.Equal(new[] { "start PSI9.", "PSI9 finished.", "start IQI30.", "IQI30 finished." }, messages);
                Assert.Equal(3, Convert.ToInt32(db.Sql("SELECT COUNT(*) FROM discharge_expected WHERE indicator_id = 1")));
                Assert.Equal(Logistic(-2.944439 + 0.693147), (double)Expected("rate", 1, 1), 9);
            }
            finally
            {
                closer.Stop();
            }
        }
    }
}
