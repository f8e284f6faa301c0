/*
 * Runs the database queries that set the indicator flags, as one wizard screen, and shows their
 * progress. Run works off the screen's thread. It opens a connection, and GetIndicatorFlagQueries
 * reads the ordered query list into IndicatorQueries and builds the not-run rows.
 * RunIndicatorFlags then executes each query in turn, moving its row from the not-run text to the
 * run text through ShowIndicatorList, and finishes with TallyIndicators and a per-task
 * elapsed-time log. Screen changes go through OnScreen or self-invoking helpers. Failures end in
 * CloseWithError or CloseWithTimeoutError, whose DialogResult Run checks before enabling Next.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

using System.Drawing;

using System.Windows.Forms;

using System.Data.SqlClient;
using RARates;


namespace QUALANIX {
    /// <summary>
    /// Summary description for RunIndicators.
    /// </summary>
    public class RunIndicators : GWizardScreen {

        #region tables and fields
        /// <summary>
        /// One row of indicator_sql with its display text and run results. Fields keep their
        /// defaults ("-", 0, -1) when the column is NULL or the query has not run.
        /// </summary>
        public class IndicatorQuery {
            public String module;
            public int indicator_number;
            public string text;
            public int numRows;
            /// <summary>
            /// Stays "-" when the statement reports -1 rows, as ExecuteNonQuery does for statements
            /// other than INSERT, UPDATE and DELETE.
            /// </summary>
            public String numRowsPrint = "-";
            public DateTime start;
            public DateTime finish;
            public String elapsed;
            public String ShowIndicator = "-";
            public String task = "-";
            public String clauseType;
            public String ShowClause = "-";
            public int clauseNum = 0;
            public int ruleId = 0;
            /// <summary>
            /// -1 when exclusion_number is NULL. The log adds " (n)" after an Exclusion clause only
            /// when this is above 0.
            /// </summary>
            public int exclusionNumber = -1;
            /// <summary>
            /// Length of this query's row in myNotRunQueries. ShowIndicatorList cuts that many
            /// characters off the front, so rows have to be removed in the order they were added;
            /// it is zeroed afterwards.
            /// </summary>
            public int notRunFormattedLength = 0;
        }
        /// <summary>
        /// IndicatorQuery items in the database's sort_order; RunIndicatorFlags runs them in this
        /// same order.
        /// </summary>
        private System.Collections.ArrayList IndicatorQueries = new System.Collections.ArrayList();

        /// <summary>
        /// Counts failed queries across the run; in batch mode a count above zero makes the result
        /// Cancel.
        /// </summary>
        private int ExceptionCount = 0;
        private const string DisplayQueryTableHeader = "Task\tIndicator\t#\tRule Type\tRows\tElapsed\n";
        private bool started = false;
        /// <summary>
        /// Set only when risk adjustment fails with "Timeout expired" in its message or in an inner
        /// message. It makes RunIndicatorFlags' catch choose CloseWithTimeoutError.
        /// </summary>
        private bool TimeoutError = false;
        private bool RiskAdjError = false;
        /// <summary>
        /// Tab stops for the query log columns: Time, Task, ID, Indicator, Rule Type, Rows.
        /// </summary>
        private int[] LoggerTabs = new int[5] { 50, 150, 250, 350, 470 };
        public string WindowTitle = "Generate Indicator Flags";
        private System.Windows.Forms.PictureBox WizardImage;
        private System.Windows.Forms.Label Heading;
        private System.Windows.Forms.GroupBox CurrentQueryBox;
        private System.Windows.Forms.Label OverallProgressLabel;
        private System.Windows.Forms.Label IndicatorLabel;
        private System.Windows.Forms.Label ShowOverall;
        private System.Windows.Forms.Label ShowIndicator;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RichTextBox IndicatorList;
        private System.Windows.Forms.Label TaskLabel;
        private System.Windows.Forms.Label ShowTask;
        private System.Windows.Forms.Label ShowRule;
        private System.Windows.Forms.Label QueriesToRunHeading;
        /// <summary>
        /// Tab stops for IndicatorList, one per tab in DisplayQueryTableHeader, so the six columns
        /// line up.
        /// </summary>
        private int[] DisplayQueryTableTabs = new int[5] { 90, 172, 200, 310, 370 };
        /// <summary>
        /// Rows still to run. They are built in GetIndicatorFlagQueries and trimmed from the front
        /// as each query finishes.
        /// </summary>
        private string myNotRunQueries = "";
        /// <summary>
        /// Rows of finished queries, with row count and elapsed time, shown above the not-run rows.
        /// </summary>
        private string myRunQueries = "";
        #endregion

        #region Constructor

        public RunIndicators() {
            InitializeComponent();
            helpPage = Help.Generate_Indicator_Flags;
        }
        #endregion
        #region Action

        //
        // Primary Action
        //
        protected override void Run() {

            // Marks the window as busy before any database work starts.
            OnScreen(delegate {
            this.Text = WindowTitle + " - RUNNING, Gathering information (DO NOT CLOSE)";

            ShowOverall.Text = "Gathering information";
            ShowOverall.Update();
            });
            SqlConnection flagConn = null;

            try
            {
                // This one connection is shared by the list read, the flag queries and the
                // tallies.
                flagConn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));

                flagConn.Open();
                GetIndicatorFlagQueries(flagConn);
                OnScreen(delegate {
                Text = WindowTitle + " - RUNNING, Gathering information (DO NOT CLOSE)";
                // Next stays disabled while the queries run, so the wizard can't move on with
                // half-set flags.
                Buttons.NextBtn.Enabled = false;
                });
                // With skipIndicatorFlagging set, the list is read and shown but nothing runs, and
                // Next is enabled straight away.
                if (!debug.skipIndicatorFlagging) {
                    RunIndicatorFlags(flagConn);
                }

                // The close helpers set these results when RunIndicatorFlags fails. Returning here
                // keeps Next disabled on a screen that is closing.
                if (DialogResult == Wizard.TimeoutError || DialogResult == Wizard.ErrorResult) {
                    return;
                }
                OnScreen(delegate {
                Buttons.NextBtn.Enabled = true;
                });

            }
            catch (Exception e) {
                // Runs on a worker thread, so a failure here (opening the connection, reading the
                // query list, an empty list) closes the screen with an error instead of ending
                // the program.
                global.Logger.ShowError(e);
                CloseWithError();
            }
            finally {
                // RunIndicatorFlags closes and reopens the connection around risk adjustment, so
                // it may already be closed here; the state check covers that.
                if (flagConn != null && flagConn.State == ConnectionState.Open) {
                    flagConn.Close();
                }
            }

        }


        //
        // Helpers
        //

        /// <summary>
        /// Update the Message labels to show that all is ok.
        /// </summary>
        public void showMessage (String msg) {
            // Re-invokes itself on the screen's thread when called from elsewhere, as
            // RANotificationReceived does during risk adjustment.
            if (InvokeRequired) { Invoke(new MethodInvoker(delegate { showMessage(msg); })); return; }
            ShowOverall.Text = msg;
            ShowOverall.Update();
        }//end ShowMessage

        /// <summary>
        /// Makes a change to the screen on the screen's own thread. Run works on a worker thread,
        /// and Mono's Windows Forms paints a control changed from another thread at once, while the
        /// screen's thread may be painting it too. Once a batch run has closed the screen there is
        /// no window to invoke on, and the change is made here.
        /// </summary>
        private void OnScreen(MethodInvoker change) {
            // Invoke needs a window handle, so without one the change runs directly on the calling
            // thread.
            if (InvokeRequired && IsHandleCreated) {
                Invoke(change);
            }
            else {
                change();
            }
        }

        /// <summary>
        /// called to close with an error result
        /// </summary>
        public void CloseWithError() {
            // Re-enters on the screen's thread, since Close must run on the thread that owns the
            // form.
            if (InvokeRequired) { Invoke(new MethodInvoker(CloseWithError)); return; }
            DialogResult = QUALANIX.Wizard.ErrorResult;
            Close();

        }

        /// <summary>
        /// called to close with a timeout error
        /// </summary>
        public void CloseWithTimeoutError() {
            if (InvokeRequired) { Invoke(new MethodInvoker(CloseWithTimeoutError)); return; }
            DialogResult = QUALANIX.Wizard.TimeoutError;
            Close();
        }


        /// <summary>
        /// Run a query to discover all the queries needed to calculate the indicator flags 
        /// </summary>
        private bool GetIndicatorFlagQueries(SqlConnection conn) {
            // Columns by position: 0 module, 1 indicator number (a child indicator takes its
            // parent's number), 2 query text, 3 task, 4 clause type, 5 rule id, 6 exclusion
            // number, 7 a debug value. A 'Flag' clause with pal_code 'SET_PAL_ONLY' and diag_set_1
            // other than 'PALLIAD' is relabelled 'POA Exclusion'. The LEFT JOINs keep queries with
            // no rule or indicator and leave those columns NULL.
            string sql = "SELECT sq.module, "
                + " COALESCE(ind.parent_indicator, ind.indicator_number), sq.sql, "
                + " task,"
                + " Case "
                + "  WHEN clause_type = 'Flag' AND (pal_code  = 'SET_PAL_ONLY' AND diag_set_1 != 'PALLIAD') THEN 'POA Exclusion' "
                + " ELSE clause_type "
                + " END clause_type, "
                + " sq.rule_id, exclusion_number, COALESCE(comorbidity_bit, bool_var) other_var "
                + " FROM indicator_sql sq  "
                + " LEFT OUTER JOIN indicator_rules rl ON rl.id = sq.rule_id "
                + " LEFT OUTER JOIN indicators ind ON ind.module = sq.module AND ind.indicator_number = sq.indicator_number "
                + " ORDER BY sq.sort_order ";

            SqlCommand cmd;
            SqlDataReader reader;
           
            try {
              
                if (conn.State != ConnectionState.Open) {
                    conn.Open();
                }
                cmd = new SqlCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // The last module and indicator number seen, so clause numbers restart for each
                // new indicator.
                String prevIndicator = null;
                int prevIndicatorNumber = -1;
                int clauseNumPerIndicator = 0;
                string otherVar = null;
 
                while (reader.Read()) {
                    IndicatorQuery qq = new IndicatorQuery();

                    if (!reader.IsDBNull(0)) {
                        qq.module = reader.GetString(0);
                    }
  
                    if (!reader.IsDBNull(1)) {
                        // GetInt16 needs a smallint column. Another type throws
                        // InvalidCastException, which is not a SqlException and so reaches Run's
                        // catch.
                        qq.indicator_number = reader.GetInt16(1);
                    }
                    
                    if (!reader.IsDBNull(2)) {
                        qq.text = reader.GetString(2);
                    }
                      
                    if (!reader.IsDBNull(3)) {
                        qq.task = reader.GetString(3);
                    }
                       
                    if (!reader.IsDBNull(4)) {
                        qq.clauseType = reader.GetString(4);
                    }

                    if (!reader.IsDBNull(5)) {
                        qq.ruleId = reader.GetInt16(5);

                    }
                    
                    if(!reader.IsDBNull(6)) {
                        // GetByte needs a tinyint column; as with GetInt16, another type throws
                        // past the SqlException catch below.
                        qq.exclusionNumber = reader.GetByte(6);
                    }

                    // get the other_var value only for debugging, if we need it
                    otherVar = reader.IsDBNull(7) ? null : reader.GetString(7);
                    // Values over 12 characters are cut to 10 plus "...", so a 15-character value
                    // becomes 13 characters; one of 12 or fewer stays whole.
                    if (otherVar != null && otherVar.Length > 12) {
                        otherVar = otherVar.Substring(0,10) + "...";
                    }

                    // count the rule clause number within the context of a particular indicator
                    if (prevIndicatorNumber != qq.indicator_number || prevIndicator != qq.module) {
                        // Example: rows for A 1, A 1, A 2 get clause numbers 1, 2, 1. The count
                        // restarts whenever module or number changes, so an indicator whose rows
                        // are not adjacent in sort_order starts again at 1.
                        prevIndicatorNumber = qq.indicator_number;
                        prevIndicator = qq.module;
                        clauseNumPerIndicator = 0;
                    }
                    qq.clauseNum = ++clauseNumPerIndicator;

                    // format the indicator
                    if (qq.module != null) {
                        // Without a module the debug value from column 7 is shown instead. If that
                        // is NULL too, the default "-" stays.
                        qq.ShowIndicator = qq.module + " " + qq.indicator_number;
                    } else if (otherVar != null) {
                        qq.ShowIndicator = otherVar;
                    }

                    // format the clause
                    qq.ShowClause = (qq.clauseType != null)
                        ? qq.clauseType + " " + qq.clauseNum
                        : "-";

                    // save a table to be displayed for display while executing the queries.
                    string display = null;
                    // Risk adjustment rows show the task name in the Rule Type column, matching
                    // how ShowIndicatorList writes them once run.
                    if (qq.task == "Risk Adjustment" && qq.clauseType == "MCMC") {
                        display = qq.task + "\t" + qq.ShowIndicator + "\t" + qq.clauseNum + "\t"
                            + qq.task + "\n";
                    } else {
                        display = qq.task + "\t" + qq.ShowIndicator + "\t" + qq.clauseNum + "\t"
                            + qq.clauseType + "\n";
                    }
                    // Keeps this row's length so ShowIndicatorList can strip it from the front of
                    // myNotRunQueries later.
                    qq.notRunFormattedLength = display.Length;
                    myNotRunQueries += display;
                    

                    IndicatorQueries.Add(qq);
                }
                reader.Close();


                // Log the query
                global.Logger.Log("Collected a list of " + IndicatorQueries.Count + " indicator queries to run.");

                // An empty list gives false, but Run ignores the return value. RunIndicatorFlags
                // then reads element 0, and Run closes the form with an error.
                if (IndicatorQueries.Count == 0) {
                    return false;
                }

                return true;

            }
            catch (SqlException e) {
                global.Logger.ShowError("Error getting queries: "+e.Message);
                // The SQL error is shown and false returned. IndicatorQueries keeps any rows read
                // before the failure.
                return false;
            }
        }

        /// <summary>
        /// Runs every query in order, reporting progress and timing per task. It stops early on
        /// Cancel or when the window closes. A SqlException on one query is counted and the loop
        /// goes on. Any other exception ends the run and is logged, and the form closes with an
        /// error or timeout result.
        /// </summary>
        private void RunIndicatorFlags(SqlConnection conn) {

            // the the table for display as we execute queries
            global.Logger.Log("Preparing to run " + IndicatorQueries.Count + " queries.");
            // With null, it only draws the header and every not-run row.
            ShowIndicatorList(null);



          
            // Create a table for displaying the "Elapsed time" to execute a collection of queries
            // The elapsed time reported will be for all queries for a particular task
            ArrayList displayCategories = new ArrayList();
            // Parallel lists: entry n of displayElapsed is the seconds spent on entry n of
            // displayCategories. The first entry is the data load time kept in global.
            ArrayList displayElapsed = new ArrayList();
            displayCategories.Add("Load Data");
            displayElapsed.Add(global.DataLoadElapsedSeconds);


            DateTime displayStart = DateTime.Now;
            // Timing starts with the first query's task, and each change of task closes one entry.
            string displayCategory = ((IndicatorQuery)IndicatorQueries[0]).task;

            // Errors in this run, for the progress text; ExceptionCount is raised alongside it for
            // batch mode.
            int numErrors = 0;
            try {

                DateTime now = DateTime.Now;
                global.Logger.Log("Starting indicator queries at " + now.ToShortTimeString() );

                if (conn.State != ConnectionState.Open) {
                    conn.Open();
                }
                global.Logger.Log("Currently the connection timeout is " + conn.ConnectionTimeout);

                int i = 0;
                global.Logger.Log("\nIndicator Queries");

                // Save tab stops to referesh later
                global.Logger.SaveTabs();
                global.Logger.SetTabs(LoggerTabs);
                global.Logger.Log("Time\tTask\tID\tIndicator\tRule Type\tRows");

           
                int numRun = 0;

                OnScreen(delegate {
                ShowIndicator.Text = "Running first query";
                });


                foreach (IndicatorQuery qq in IndicatorQueries) {
                    // Cancel or a closed window breaks out of the loop. The code after the loop
                    // still records timing, counts tallies and logs.
                    if (this.CancelPressed || this.WindowClosed) {
                        global.Logger.Log("Stopping indicator flag process because the user pressed Cancel");
                        break;
                    }
                    OnScreen(delegate {
                    ShowTask.Text = qq.task;
                    });
                    // Check if the task (displayCategory) has changed
                    // if so, record the elapsed time and start a new timer
                    if (qq.task != displayCategory) {
                        // Example: tasks A, A, B, B give entries Load Data, A (the time of both A
                        // queries), then B, which is added after the loop. A task that comes back
                        // later, as in A, B, A, gets a second entry.
                        TimeSpan diff = DateTime.Now - displayStart;
                        displayCategories.Add(displayCategory);
                        displayElapsed.Add(Math.Round(diff.TotalSeconds,2));
                        displayCategory = qq.task;
                        displayStart = DateTime.Now;

                    }

               

                    OnScreen(delegate {
                    ShowIndicator.Text = qq.ShowIndicator;
                    ShowRule.Text = qq.ShowClause;
                    });
                    
                    
                    // The query text comes straight from indicator_sql and runs on the shared
                    // connection with the configured timeout.
                    SqlCommand cmd = new SqlCommand(qq.text,conn);

                    try {
                        qq.start = DateTime.Now;
                        cmd.CommandTimeout = global.options.QueryFlagTimeout;

                        // For risk adjustment, cmd is not run; RiskAdj does the work. The shared
                        // connection is closed meanwhile and reopened afterwards, so the following
                        // queries find it open.
                        if (qq.task == "Risk Adjustment" && qq.clauseType == "MCMC") {
                            conn.Close();
                            RiskAdj ra = new RiskAdj();
                            // Status messages from RiskAdj reach the overall progress label
                            // through showMessage.
                            ra.QINotification += new QINotificationEventHandler(RANotificationReceived);
                            OnScreen(delegate {
                            ShowRule.Text = string.Format("{0} {1}", qq.task, qq.clauseNum);
                            });
                            try {
                                ra.CalculateRiskAdjustments();
                            }
                            catch (Exception eee) {
                                // These flags steer the outer catch: a timeout anywhere in the
                                // inner-exception chain closes with the timeout result, and any
                                // other risk adjustment failure closes with the error result.
                                // Rethrowing ends the whole run, not just this query, and skips
                                // reopening the connection.
                                RiskAdjError = true;
                                TimeoutError = false;
                                if (eee.Message.Contains("Timeout expired")) {
                                    TimeoutError = true;
                                }
                                else {
                                    Exception e = eee.InnerException;
                                    while (e != null) {
                                        if (e.Message.Contains("Timeout expired")) {
                                            TimeoutError = true;
                                        }
                                        e = e.InnerException;
                                    }
                                }
                                throw new Exception("Risk adjustment: ", eee);
                            }
                           
                            // A fixed count is recorded here instead of a row count from the
                            // database.
                            qq.numRows = 10000;
                            conn.Open();
                        }
                        else {
                            qq.numRows = cmd.ExecuteNonQuery();
                        }

                        if (qq.numRows >= 0) {
                            qq.numRowsPrint = qq.numRows.ToString();
                        }

                        qq.finish = DateTime.Now;
                        TimeSpan elapsed = qq.finish - qq.start;
                        // Rounded to one decimal, so 2.46 seconds shows as "2.5".
                        double inSeconds = Math.Round(elapsed.TotalSeconds,1);
                        qq.elapsed = String.Format("{0:0.0}", inSeconds);

                        String displayExclusion = null;
                        if (qq.clauseType != null && qq.clauseType.Equals("Exclusion") && qq.exclusionNumber > 0) {
                            displayExclusion = " (" + qq.exclusionNumber + ")";
                        }
                        global.Logger.Log(qq.elapsed 
                            + "\t" + qq.task 
                            + "\t" + qq.ruleId 
                            + "\t" + qq.ShowIndicator 
                            + "\t" + qq.clauseType 
                            + displayExclusion 
                            + "\t\t" + qq.numRowsPrint);
                        // Reached only when the query succeeded. It moves this query's row from
                        // the not-run text to the run text.
                        ShowIndicatorList(qq);
                        numRun ++;
                    }
                    catch (SqlException e) {
                        // Shown with the rule id, module, indicator number and clause of the
                        // failing query.
                        global.Logger.ShowError("SQL Error with rule # " + qq.ruleId + " (" + qq.module + qq.indicator_number + " " + qq.ShowClause + ") : " + e.Message);
                        numErrors ++;
                        ExceptionCount ++;
                    }

                    // Update the progress
                    string done = ++i + " / " + IndicatorQueries.Count + " queries completed";
                    // Example: after 7 of 40 queries with one failure, the label reads "7 / 40
                    // queries completed, 1 errors".
                    if(numErrors > 0) {
                        done += ", " + numErrors + " errors";
                    }
                    OnScreen(delegate {
                    // The label turns red at the first error and stays red for the rest of the
                    // run.
                    if (numErrors == 1) {
                        ShowOverall.ForeColor = Color.Red;
                    }
                    ShowOverall.Text = done;
                    });


                }//end foreach indicator query...
                TimeSpan finaldiff = DateTime.Now - displayStart;
                displayCategories.Add(displayCategory);
                displayElapsed.Add(Math.Round(finaldiff.TotalSeconds,2));


                // Count the indicator tallies the Quick Report shows, now that the flags are set.
                TallyIndicators(conn);

                // Log the database size - as a reference
                global.Logger.LogDbSize(conn, "After All Indicator Queries");

                OnScreen(delegate {
                if (numErrors == 0) {
                    ShowOverall.Text = "All " + IndicatorQueries.Count + " queries completed";
                }
                else {
                    ShowOverall.Text = "Queries completed.  " + numErrors + " errors occurred.  See the QI Session log.";
                    // Moves the label up by half its height and doubles the height, so the longer
                    // message takes two lines. With the designer height of 16 it moves up 8 and
                    // becomes 32.
                    ShowOverall.Location = new Point(ShowOverall.Location.X, ShowOverall.Location.Y - ShowOverall.Height / 2);
                    ShowOverall.Height *= 2; // use an extra row to show the message

                    ShowOverall.ForeColor = Color.Red;
                }
                });

                double totalElapsed = 0;
                double displayElapsedHours = 0;
                // Log the elapsed time
                global.Logger.LogHeading("Elapsed Time");
                global.Logger.Log("\tTask\tSeconds\tHours");
                for (int d = 0; d < displayCategories.Count; d++) {
                    double elapsedSeconds = (double)displayElapsed[d];
                    // Hours are taken to two places before the seconds are rounded to whole
                    // seconds. For example, 5400 seconds logs 5400 and 1.5.
                    displayElapsedHours = Math.Round(elapsedSeconds / 3600,2);
                    elapsedSeconds = Math.Round(elapsedSeconds, 0);
                    global.Logger.Log("\t" + (String)displayCategories[d] + "\t" + elapsedSeconds + "\t" + displayElapsedHours);
                    // The total adds the rounded seconds, so it can differ slightly from the sum
                    // of the unrounded times.
                    totalElapsed += elapsedSeconds;
                }

                // Write a total elapsed time
                displayElapsedHours = Math.Round(totalElapsed / 3600,2);
                totalElapsed = Math.Round(totalElapsed, 0);
                global.Logger.LogHeading("\tTotal\t" + totalElapsed + "\t" + displayElapsedHours);

                DateTime tnow = DateTime.Now;
                global.Logger.Log("\n\nCompleted indicator queries " 
                    + tnow.ToShortDateString() + " " 
                    + tnow.ToShortTimeString()
                    + "\n\n");
                OnScreen(delegate {
                ShowTask.Text = "-";
                ShowIndicator.Text = "-";
                ShowRule.Text = "";

                // In batch mode the screen closes itself when done, with OK or Cancel as the
                // outcome.
                if (global.BatchMode) {
                    DialogResult = DialogResult.OK;
                    // In batch mode, Cancel reports failure; ExceptionCount counts the queries
                    // that failed.
                    if (ExceptionCount > 0) {
                        DialogResult = DialogResult.Cancel;
                    }
                    Close();
                }
                });

            }
            catch (Exception e) {
                // A timeout closes with the timeout result without showing the exception; any
                // other failure is shown first.
                if (TimeoutError) {
                    CloseWithTimeoutError();
                }
                else if (RiskAdjError) {
                    global.Logger.ShowError(e);
                    CloseWithError();
                }
                else {
                    // Logged, and the screen closes with an error: the run stopped part-way, so
                    // Next must not go on as if every flag were set.
                    global.Logger.ShowError(e);
                    CloseWithError();
                }

 
            }
        }


        /// <summary>
        /// Handler for RiskAdj.QINotification; it passes the status text to the overall progress
        /// label.
        /// </summary>
        private void RANotificationReceived(object sender, QINotificationEventArgs e) {
            showMessage(e.Status);
        }




        /// <summary>
        /// Fills indicators.total_numerator and total_denominator, which each new load clears: the
        /// numerator counts the discharges flagged 1, the denominator every discharge with a flag
        /// (NULL = not in the denominator). Area denominators are populations, not discharges, so
        /// they stay NULL.
        /// </summary>
        private void TallyIndicators(SqlConnection conn) {
            // Ids and column names are read into lists and the reader is closed before the
            // updates, because without multiple active result sets a connection runs no other
            // command while a reader is open on it.
            ArrayList ids = new ArrayList();
            ArrayList colnames = new ArrayList();
            try {
                if (conn.State != ConnectionState.Open) {
                    conn.Open();
                }
                SqlCommand cmd = new SqlCommand("SELECT cast(id as int), colname FROM indicators WHERE is_visible = 'Y'", conn);
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read()) {
                    ids.Add(reader.GetInt32(0));
                    colnames.Add(reader.GetString(1));
                }
                reader.Close();

                for (int i = 0; i < ids.Count; i++) {
                    // One UPDATE per visible indicator, where colname names a column of
                    // discharge_main. Example: values 1, 0, NULL give num 1 and den 2. ISNULL
                    // turns a column of only NULLs into a numerator of 0.
                    cmd = new SqlCommand("UPDATE indicators SET total_numerator = ISNULL(t.num, 0), " +
                        " total_denominator = CASE WHEN target = 'Provider' THEN t.den END " +
                        " FROM (SELECT SUM(CAST(" + colnames[i] + " AS int)) num, COUNT(" + colnames[i] + ") den FROM discharge_main) t " +
                        " WHERE id = @id", conn);
                    cmd.CommandTimeout = global.options.QueryFlagTimeout;
                    cmd.Parameters.AddWithValue("@id", ids[i]);
                    cmd.ExecuteNonQuery();
                }
                global.Logger.Log("Counted the tallies of " + ids.Count + " indicators.");
            }
            catch (SqlException e) {
                // The failure is shown but not thrown, so RunIndicatorFlags goes on to log and
                // finish.
                global.Logger.ShowError("Error counting indicator tallies: " + e.Message);
            }
        }

        /// <summary>
        /// Redraws IndicatorList from the header, the finished rows and the not-run rows. For a
        /// finished query it builds the row with row count and elapsed time, drops its not-run row
        /// from the front of myNotRunQueries and appends the new row to myRunQueries.
        /// </summary>
        private void ShowIndicatorList(IndicatorQuery qq) {
            // Re-invokes itself on the screen's thread, since RunIndicatorFlags calls it from the
            // worker thread.
            if (InvokeRequired) { Invoke(new MethodInvoker(delegate { ShowIndicatorList(qq); })); return; }
            // Columns match this: "Task\tIndicator\t#\tRule Type\tRows\tElapsed\n";

            IndicatorList.SelectionTabs = DisplayQueryTableTabs;
            if (qq != null) {
                string exe = null;
                if (qq.task == "Risk Adjustment" && qq.clauseType == "MCMC") {
                    exe = qq.task
                        + "\t" + qq.ShowIndicator
                        + "\t" + qq.clauseNum
                        + "\t" + qq.task
                        + "\t" + qq.numRowsPrint
                        + "\t" + qq.elapsed + "\n";
                } else {
                    exe = qq.task
                        + "\t" + qq.ShowIndicator
                        + "\t" + qq.clauseNum
                        + "\t" + qq.clauseType
                        + "\t" + qq.numRowsPrint
                        + "\t" + qq.elapsed + "\n";
                }

                // remove the previous not run row
                myNotRunQueries = myNotRunQueries.Remove(0, qq.notRunFormattedLength);
                qq.notRunFormattedLength = 0;

                // add the running one to the run category and remove it from the not run category
                myRunQueries += exe;
 
            }
            // The whole text is replaced on each call, so the box shows run rows above not-run
            // rows.
            IndicatorList.Text = DisplayQueryTableHeader + myRunQueries + myNotRunQueries;
        }




        #endregion


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // components holds designer-created components and is released only when disposing is
            // true.
            if (disposing) {
                if (components != null) {
                    components.Dispose() ;
                }//end if
            }
            base.Dispose(disposing) ;
        }


        #region Designer Functions
        /// <summary>
        /// Required method for designer support - Don't change; contents
        /// are maintained by Visual Studio
        /// </summary>

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunIndicators));
            this.WizardImage = new System.Windows.Forms.PictureBox();
            this.Heading = new System.Windows.Forms.Label();
            this.OverallProgressLabel = new System.Windows.Forms.Label();
            this.CurrentQueryBox = new System.Windows.Forms.GroupBox();
            this.ShowRule = new System.Windows.Forms.Label();
            this.ShowTask = new System.Windows.Forms.Label();
            this.TaskLabel = new System.Windows.Forms.Label();
            this.ShowIndicator = new System.Windows.Forms.Label();
            this.IndicatorLabel = new System.Windows.Forms.Label();
            this.ShowOverall = new System.Windows.Forms.Label();
            this.IndicatorList = new System.Windows.Forms.RichTextBox();
            this.QueriesToRunHeading = new System.Windows.Forms.Label();
            this.WorkArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WizardImage)).BeginInit();
            this.CurrentQueryBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Size = new System.Drawing.Size(144, 1488);
            // 
            // WorkArea
            // 
            this.WorkArea.Controls.Add(this.QueriesToRunHeading);
            this.WorkArea.Controls.Add(this.CurrentQueryBox);
            this.WorkArea.Controls.Add(this.Heading);
            this.WorkArea.Controls.Add(this.IndicatorList);
            this.WorkArea.Controls.Add(this.WizardImage);
            this.WorkArea.Location = new System.Drawing.Point(120, 35);
            this.WorkArea.Size = new System.Drawing.Size(1632, 933);
            // 
            // Buttons
            // 
            this.Buttons.Location = new System.Drawing.Point(0, 560);
            this.Buttons.Size = new System.Drawing.Size(866, 32);
            // 
            // Banner
            // 
            this.Banner.Size = new System.Drawing.Size(4968, 46);
            // 
            // WizardImage
            // 
            this.WizardImage.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.WizardImage.Image = ((System.Drawing.Image)(resources.GetObject("WizardImage.Image")));
            this.WizardImage.Location = new System.Drawing.Point(481, 10);
            this.WizardImage.Name = "WizardImage";
            this.WizardImage.Size = new System.Drawing.Size(264, 514);
            this.WizardImage.TabIndex = 14;
            this.WizardImage.TabStop = false;
            // 
            // Heading
            // 
            this.Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Heading.Location = new System.Drawing.Point(40, 16);
            this.Heading.Name = "Heading";
            this.Heading.Size = new System.Drawing.Size(336, 24);
            this.Heading.TabIndex = 10;
            this.Heading.Text = "Generating Indicator Flags";
            this.Heading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // OverallProgressLabel
            // 
            this.OverallProgressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.OverallProgressLabel.Location = new System.Drawing.Point(8, 88);
            this.OverallProgressLabel.Name = "OverallProgressLabel";
            this.OverallProgressLabel.Size = new System.Drawing.Size(112, 16);
            this.OverallProgressLabel.TabIndex = 19;
            this.OverallProgressLabel.Text = "Overall Progress:";
            // 
            // CurrentQueryBox
            // 
            this.CurrentQueryBox.Controls.Add(this.ShowRule);
            this.CurrentQueryBox.Controls.Add(this.ShowTask);
            this.CurrentQueryBox.Controls.Add(this.TaskLabel);
            this.CurrentQueryBox.Controls.Add(this.ShowIndicator);
            this.CurrentQueryBox.Controls.Add(this.IndicatorLabel);
            this.CurrentQueryBox.Controls.Add(this.ShowOverall);
            this.CurrentQueryBox.Controls.Add(this.OverallProgressLabel);
            this.CurrentQueryBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.CurrentQueryBox.Location = new System.Drawing.Point(16, 56);
            this.CurrentQueryBox.Name = "CurrentQueryBox";
            this.CurrentQueryBox.Size = new System.Drawing.Size(440, 120);
            this.CurrentQueryBox.TabIndex = 20;
            this.CurrentQueryBox.TabStop = false;
            this.CurrentQueryBox.Text = "Current Query";
            // 
            // ShowRule
            // 
            this.ShowRule.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ShowRule.Location = new System.Drawing.Point(224, 56);
            this.ShowRule.Name = "ShowRule";
            this.ShowRule.Size = new System.Drawing.Size(176, 16);
            this.ShowRule.TabIndex = 25;
            this.ShowRule.Text = "-";
            // 
            // ShowTask
            // 
            this.ShowTask.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ShowTask.Location = new System.Drawing.Point(136, 24);
            this.ShowTask.Name = "ShowTask";
            this.ShowTask.Size = new System.Drawing.Size(168, 16);
            this.ShowTask.TabIndex = 24;
            this.ShowTask.Text = "-";
            // 
            // TaskLabel
            // 
            this.TaskLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.TaskLabel.Location = new System.Drawing.Point(8, 24);
            this.TaskLabel.Name = "TaskLabel";
            this.TaskLabel.Size = new System.Drawing.Size(112, 16);
            this.TaskLabel.TabIndex = 23;
            this.TaskLabel.Text = "Task:";
            // 
            // ShowIndicator
            // 
            this.ShowIndicator.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ShowIndicator.Location = new System.Drawing.Point(136, 56);
            this.ShowIndicator.Name = "ShowIndicator";
            this.ShowIndicator.Size = new System.Drawing.Size(56, 16);
            this.ShowIndicator.TabIndex = 22;
            this.ShowIndicator.Text = "-";
            // 
            // IndicatorLabel
            // 
            this.IndicatorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.IndicatorLabel.Location = new System.Drawing.Point(8, 56);
            this.IndicatorLabel.Name = "IndicatorLabel";
            this.IndicatorLabel.Size = new System.Drawing.Size(112, 16);
            this.IndicatorLabel.TabIndex = 21;
            this.IndicatorLabel.Text = "Indicator:";
            // 
            // ShowOverall
            // 
            this.ShowOverall.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ShowOverall.Location = new System.Drawing.Point(128, 88);
            this.ShowOverall.Name = "ShowOverall";
            this.ShowOverall.Size = new System.Drawing.Size(306, 16);
            this.ShowOverall.TabIndex = 20;
            this.ShowOverall.Text = "Gathering information";
            // 
            // IndicatorList
            // 
            this.IndicatorList.Location = new System.Drawing.Point(16, 200);
            this.IndicatorList.Name = "IndicatorList";
            this.IndicatorList.Size = new System.Drawing.Size(440, 304);
            this.IndicatorList.TabIndex = 21;
            this.IndicatorList.Text = "";
            // 
            // QueriesToRunHeading
            // 
            this.QueriesToRunHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.QueriesToRunHeading.Location = new System.Drawing.Point(8, 184);
            this.QueriesToRunHeading.Name = "QueriesToRunHeading";
            this.QueriesToRunHeading.Size = new System.Drawing.Size(112, 16);
            this.QueriesToRunHeading.TabIndex = 22;
            this.QueriesToRunHeading.Text = "Queries To Run";
            // 
            // RunIndicators
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(866, 592);
            this.Name = "RunIndicators";
            this.Text = "Generate Indicator Flags";
            this.WorkArea.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WizardImage)).EndInit();
            this.CurrentQueryBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
