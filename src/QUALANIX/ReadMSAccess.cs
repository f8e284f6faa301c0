using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;

namespace QUALANIX
{
    /// <summary>
    /// Reads a Microsoft Access File into the Database.
    /// </summary>
    public class ReadMSAccess : CFileReader
    {
        public ReadMSAccess(string filename, Mapping mapping, FileReaderScreen screen)
            : base(filename, mapping, screen)
        {
            // Access fields already carry names, so no data row is a header to skip.
            screen.SkipFirstRow = false;
        }

        /// <summary>
        /// Returns office version - not supported, or 2003, 2007
        /// </summary>
        /// <returns> office version or "Not supported"</returns>
        public static string GetOfficeVersion()
        {
            string msVersion = string.Empty;
            // Starts a hidden Excel instance to learn the Office version, so Excel must be present
            // even when reading Access files.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            excelApp.Visible = false;
            // Unlike the Excel reader, this version check does not recognise "14.0", so that
            // version is reported as "Not supported" and gets the ACE provider.
            switch (excelApp.Version)
            {
                case "11.0":
                    msVersion = "2003";
                    break;
                case "12.0":
                    msVersion = "2007";
                    break;
                default:
                    msVersion = "Not supported";
                    break;
            }
            excelApp.Quit();
            excelApp = null;

            return msVersion;
        }

        /// <summary>
        /// Gets the connection string for the input database using the installed Office version
        /// </summary>
        /// <returns>Connection string to MS Access database</returns>
        static string GetOfficeConnectionString()
        {
            return GetOfficeConnectionString(GetOfficeVersion());
        }

        /// <summary>
        /// Gets the connection string for a database given the database file and an msVersion
        /// </summary>
        /// <param name="MSOver">Version of MS Office installed</param>
        /// <returns>Connection string to MS Access database</returns>
        static string GetOfficeConnectionString(string MSOver)
        {
            // Complicated- depends on platform (64 bit can't mix & match x86 & x64 stuff)
            string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;"; ;

            // Any version other than "2003" gets the ACE provider.
            if (MSOver == "2003")
            {
                // For office 2003
                connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + global.options.SelectedInputFilename + ";";
            }
            else
            {   //For office 2007
                connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + global.options.SelectedInputFilename + ";";

            }

            return connectionString;
        }

        /// <summary>
        /// Returns an array of the column names in the input file
        /// this array will be as large as the largest column number mapped to a qi_variable
        /// </summary>
        /// <returns>array of columns</returns>
        public override string[] ReadColumnNamesFromFile()
        {
            global.Logger.Log("Reading column names from MS Access File [" + mapping.AccessTableName + "]");

            // Pick connection string 
            string connectionString = GetOfficeConnectionString();

            // Set query
            string queryString = "SELECT * FROM [" + (mapping.AccessTableName ?? string.Empty).Replace("]", string.Empty) + "]";

            // Set connection
            OleDbConnection accessConnection = new OleDbConnection(connectionString);
            OleDbDataReader accessReader = null;
            try
            {
                // Connect to open up stream
                accessConnection.Open();

                // Prepare query
                OleDbCommand accessCommand = new OleDbCommand(queryString, accessConnection);

                // Get first backup so you can pull off the names.
                accessReader = accessCommand.ExecuteReader();
                // Column names come from the table schema, so no row has to be read; an empty
                // table still gives its names.
                String[] results = new String[accessReader.FieldCount];
                for (int i = 0; i < accessReader.FieldCount; i++)
                {
                    results[i] = accessReader.GetName(i);
                }
                // Stops the spinner only when the names were read; the error path leaves it
                // running.
                screen.SpinStop();
                return results;
            }
            catch (Exception ex)
            {
                global.Logger.ShowError("Reading header info for MS Access file", ex);
                return null;
            }
            finally
            {
                if (accessReader != null && !accessReader.IsClosed)
                {
                    accessReader.Close();
                }

                if (accessConnection != null && accessConnection.State == System.Data.ConnectionState.Open)
                {
                    accessConnection.Close();
                }
            }
        }

        /// <summary>
        /// Loops through an MS Access table, giving each row to the examples screen.
        /// The file can be of any size.
        /// </summary>
        public override bool LoopThroughFile()
        {
            global.Logger.Log("Reading MS Access Table [" + mapping.AccessTableName + "]");

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(global.options.SelectedInputFilename);

            // Pick Connection String 
            string connectionString = GetOfficeConnectionString();

            // Set query
            string queryString = "SELECT * FROM [" + (mapping.AccessTableName ?? string.Empty).Replace("]", string.Empty) + "]";

            // Set connection
            OleDbConnection accessConnection = new OleDbConnection(connectionString);
            OleDbDataReader accessReader = null;
            try
            {
                // Connect to open up stream
                accessConnection.Open();

                // Prepare query
                OleDbCommand accessCommand = new OleDbCommand(queryString, accessConnection);

                // Open
                accessReader = accessCommand.ExecuteReader();

                // Check for larger than MAXCOLS input cols and warn if so.
                if (accessReader.FieldCount > global.MAXCOLS)
                {
                    global.Logger.ShowError("The file has " + accessReader.FieldCount +
                        " columns, but this program only supports up to " + global.MAXCOLS +
                        ".  The extra columns will not be read.");
                    // Flags that columns past MAXCOLS are being dropped, so the screen can report
                    // it.
                    screen.someRowsWereTruncated = true;
                }

                // Set size of file for progress bar and time to complete estimation
                screen.SetFileSize(fileInfo.Length / 1024);

                while (!CancelPressed && accessReader.Read() && ((++rowsRead) < debug.MaxLinesToRead || debug.MaxLinesToRead == 0))
                {
                    // The record count updates every 300 rows (1, 301, ...); the spinner and stats
                    // every 900.
                    if (rowsRead % 300 == 1)
                    {
                        if (rowsRead % 900 == 1)
                        {
                            screen.Spin();

                            // we're only updating 3 times per second
                            screen.UpdateStatsDisplay(rowsRead);
                        }

                        // we're updating 100 times per second
                        screen.SetRecordsRead(rowsRead);
                    }

                    // The array has FieldCount slots, but only the first MAXCOLS are filled; any
                    // later slots stay null and are still passed on.
                    String[] results = new String[accessReader.FieldCount];
                    for (int i = 0; i < accessReader.FieldCount && i < global.MAXCOLS; i++)
                    {
                        if (accessReader.IsDBNull(i))
                        {
                            results[i] = null;
                        }
                        else
                        {
                            results[i] = accessReader[i].ToString();
                        }
                    }

                    // Give the example screen the chance to add mapping suggestions
                    screen.ProcessRow(rowsRead, results, results.Length);
                }

                screen.FinishWithFile();
                screen.SetRecordsRead(rowsRead);
                screen.UpdateStatsDisplay(rowsRead);
                return true;
            }
            catch (SqlException sx)
            {
                global.Logger.ShowError("SQL error reading header info for MS Access file", sx);
                return false;
            }
            catch (Exception ex)
            {
                global.Logger.ShowError("Reading header info for MS Access file", ex);
                return false;
            }
            finally
            {
                if (accessReader != null)
                {
                    accessReader.Close();
                }

                if (accessConnection != null && accessConnection.State == System.Data.ConnectionState.Open)
                {
                    accessConnection.Close();
                }

            }
        }

    }
}
