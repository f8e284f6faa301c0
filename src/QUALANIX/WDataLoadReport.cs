/*
 * Shows the data load report as a wizard screen. ShowReport opens its own connection and writes a
 * summary, record warnings, file warnings and per-column statistics for the current load pass, and
 * optionally saves the report to a file. The constructor that takes a filename is for batch runs,
 * where the report is saved there and the screen closes itself.
 */
using System;

using System.ComponentModel;
using System.Drawing;

using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace QUALANIX {
    public class WDataLoadReport : GDataQualityReport {
        #region Private fields
        private string filename = null;
        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public WDataLoadReport() {

            InitializeComponent();

            helpPage = Help.Data_Load_Report;
            DefaultFilename = "data_load_report";
        }
        /// <summary>
        /// Constructor for batch mode
        /// </summary>
        public WDataLoadReport(string filename) {
            // Set before InitializeComponent; ShowReport saves to this file when it is not null.
            this.filename = filename;
            InitializeComponent();

            helpPage = Help.Data_Load_Report;
        }
        #endregion

        #region Primary Action: ShowReport()
        protected override void ShowReport() {

            SqlConnection loadConn = null;
            try {
                loadConn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                loadConn.Open();

                Section("Data Load Summary");
                PageCaption("Data has been loaded from your input file and is ready for Quality Indicators analysis.  The following sections show descriptive statistics of the data as it has been loaded. You may go back and change any of your data mapping and crosswalk options and reload the file to correct any errors.\n", 90);
                // Every section uses global.DataLoadPass, so they all describe the same load pass.
                ShowSummaryStats(loadConn, global.DataLoadPass);

                CR();
                Section("Record Warnings");
                // The same call runs twice with different levels: row-level warnings first, then
                // file-level.
                ShowWarnings(loadConn, global.DataLoadPass, WarningLevelsToDisplay.RowWarnings);
                CR();
                Section("File Warnings");
                ShowWarnings(loadConn, global.DataLoadPass, WarningLevelsToDisplay.FileWarnings);

                CR();
                Section("Variables");
                PageCaption("The following statistics describe the cleansed data that will be used for analysis.  It does not include data from any rows that were excluded during the data load. (either due to errors or user specified exclusions)\n", 90);
                ShowAllColumns(loadConn, true, global.DataLoadPass);

                loadConn.Close();

                if (filename != null)
                {
                    SaveToFile(filename);
                }

                // With no rows loaded the wizard can't move on from here; outside the wizard the
                // report still shows.
                if (global.options.LoadedRows < 1 && CalledFromWizard) {
                    Buttons.NextBtn.Enabled = false;
                    MessageBox.Show("No rows were loaded.  Check this report for errors, then go back and reload your file.");
                }
                if (global.BatchMode) {
                    Close();
                }
            }
            catch (SqlException e) {
                // Only SqlException is caught and shown. The finally block closes the connection,
                // and calling Close on a SqlConnection that is already closed does no harm.
                global.Logger.ShowError(e);
            }
            finally {
                if (loadConn != null)
                    loadConn.Close();
            }
        }
        #endregion

        #region Designer Functions

        /// <summary>
        /// Required method for designer support - Don't change; contents
        /// are maintained by Visual Studio
        /// </summary>

        private void InitializeComponent()
        {
            this.WorkArea.SuspendLayout();
            this.SuspendLayout();
            this.ReportBox.Location = new System.Drawing.Point(6, 3);
            this.ReportBox.Name = "ReportBox";
            this.ReportBox.Size = new System.Drawing.Size(705, 584);
            this.WorkArea.DockPadding.All = 46;
            this.WorkArea.Name = "WorkArea";
            this.WorkArea.Size = new System.Drawing.Size(720, 586);
            this.Buttons.Location = new System.Drawing.Point(0, 631);
            this.Buttons.Name = "Buttons";
            this.Buttons.Size = new System.Drawing.Size(858, 32);
            this.ProgressPanel.Name = "ProgressPanel";
            this.ProgressPanel.Size = new System.Drawing.Size(144, 583);
            this.Banner.Name = "Banner";
            this.Banner.Size = new System.Drawing.Size(1504, 46);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(858, 663);
            this.Name = "WDataLoadReport";
            this.Text = "Data Load Report";
            this.WorkArea.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }



}
