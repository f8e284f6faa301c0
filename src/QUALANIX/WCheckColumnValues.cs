/*
 * Builds the data errors report screen for the current validation pass. The constructor sets the
 * help page, window title and default file name. ShowReport opens a SQL connection from the stored
 * secure connection string and writes, in this order, a heading and caption, the summary
 * statistics, all warnings, and a "Variables" section with per-column statistics. All three report
 * calls share that one connection and read the same @global.DataValidationPass, so they describe
 * the same pass.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

namespace QUALANIX
{
	public class WCheckColumnValues : GDataQualityReport
	{
        public WCheckColumnValues()
		{
            helpPage = Help.Data_Errors_Report;
			this.Text = "Data Errors Report";
            DefaultFilename = "data_quality";
		}

        /// <summary>
        /// A SqlException from one of the report sections is reported; the connection is closed
        /// either way.
        /// </summary>
        override protected void ShowReport()
        {
            // conn starts as null so the finally block can tell whether a connection object was
            // ever created before trying to close it.
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
                conn.Open();

                Section("Data Errors Report");
                PageCaption("The QI Wizard has scanned your input file and found the following warnings and errors.  No data has yet been loaded.  You may choose to exclude data based on the values of certain variables on the following screen.\n",75);

                ShowSummaryStats(conn, @global.DataValidationPass);

                Data("\n\n");

                ShowWarnings(conn, @global.DataValidationPass, WarningLevelsToDisplay.AllWarnings);

                Section("\nVariables");
                PageCaption("The following statistics describe the data within your file.  Your QI dataset may be different if rows are excluded during the data load.",75);

                ShowAllColumns(conn, false, @global.DataValidationPass);
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                @global.Logger.ShowError(e);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }
	}
}
