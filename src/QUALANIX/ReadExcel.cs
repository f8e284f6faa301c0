using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;

namespace QUALANIX
{
    /// <summary>
    /// reads an Excel File.
    /// </summary>
    public class ReadExcel : CFileReader
    {
        /// <summary>
        /// Set by no code shown; this reader never reads or writes either field.
        /// </summary>
        private int maxOccupiedCol;
        private int maxOccupiedRow;

        /// <summary>
        /// The reader's base class is built first, so the screen passed in is already stored before
        /// the header row is flagged to be skipped.
        /// </summary>
        public ReadExcel(string filename, Mapping mapping, FileReaderScreen screen)
            : base(filename, mapping, screen)
        {
            // skip header row
            screen.SkipFirstRow = true;
        }

        /// <summary>
        /// Returns office version - not supported, or 2003, 2007, 2010
        /// </summary>
        /// <returns> office version or "Not supported"</returns>
        public string GetOfficeVersion()
        {
            string msVersion = string.Empty;
            // Starts a hidden Excel instance only to read its version string, so Excel must be
            // installed or this call throws; the instance is quit once the version is read.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            excelApp.Visible = false;
            // Only these three version strings are recognised; any other installed version falls
            // to the default.
            switch (excelApp.Version)
            {
                case "11.0":
                    msVersion = "2003";
                    break;
                case "12.0":
                    msVersion = "2007";
                    break;
                case "14.0":
                    msVersion = "2010";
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
        /// Returns an array of the column names in the input file
        /// this array will be as large as the largest column number mapped to a qi_variable
        /// </summary>
        /// <returns>array of columns</returns>
        public override string[] ReadColumnNamesFromFile()
        {
            string connectionString;
            string queryString;

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(global.options.SelectedInputFilename);
            string msVersion = GetOfficeVersion();

            // connect to excel workbook using Jet drivers installed with Office.  These drivers
            // are required to read Excel 2007 files.
            connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;";

            // Only "2003" selects the Jet provider; every other answer, "Not supported" included,
            // uses ACE.
            if (msVersion == "2003")
            {
                // For office 2003
                connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;";
            }
            else
            {   
                //For office 2007
                connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;";
            }

            // Get extended properties for XLS and XLSX file types
            if (fileInfo.Name.ToLower().EndsWith(".xls"))
            {
                // Xls file type - we have to tell it its an excel 8.0 type file and the first record is not a header
                connectionString = connectionString + "Data Source=" + global.options.SelectedInputFilename +
                ";Extended Properties=\"Excel 8.0;IMEX=1;HDR=NO;\"";
            }
            else if (fileInfo.Name.ToLower().EndsWith(".xlsx"))
            {
                // Xlsx file type - we have to tell it its an excel 12.0 type file and the first record is not a header
                connectionString = connectionString + "Data Source=" + global.options.SelectedInputFilename +
                ";Extended Properties=\"Excel 12.0;IMEX=1;HDR=NO;\"";
            }
            
            OleDbConnection excelConnection = null;
            OleDbCommand excelCommand;
            OleDbDataReader excelReader = null;
            try
            {
                // connect to open up stream
                excelConnection = new OleDbConnection(connectionString);
                excelConnection.Open();

                // Create query string - select all records.
                queryString = "SELECT * FROM [" + (mapping.ExcelSheetName ?? string.Empty).Replace("]", string.Empty) + "]";

                // Open the File
                excelCommand = new OleDbCommand(queryString, excelConnection);
                // HDR=NO in the connection string means the sheet's first row comes back as data,
                // so the first Read below returns the header names.
                excelReader = excelCommand.ExecuteReader();

                // Read first row - get columns
                if (!excelReader.Read())
                {
                    // unable to open excel file
                    global.Logger.Log("Unable to open Excel file to read the first row");
                    // An empty sheet gives no first row; callers get null instead of an empty
                    // array.
                    return null;
                }

                // don't read more than MAXCOLS fields 
                string[] results = new String[excelReader.FieldCount <= global.MAXCOLS ? excelReader.FieldCount : global.MAXCOLS];
                // With more than MAXCOLS fields the extra ones are dropped, e.g. 300 fields with a
                // MAXCOLS of 256 yields 256 names.
                for (int i = 0; i < excelReader.FieldCount && i < global.MAXCOLS; i++)
                {
                    // A blank header cell stays null at its position, so later indexes still line
                    // up with the file's column numbers.
                    if (excelReader.IsDBNull(i))
                    {
                        results[i] = null;
                    }
                    else
                    {
                        // the columns may be junk. That's ok, this is really just getting the names. 
                        // They will be validated against qi_variables later. Junk will just be ignored.
                        results[i] = excelReader[i].ToString();
                    }
                }
                return results;
            }
            catch (OleDbException oe)
            {
                global.Logger.Log(oe.ToString());
                // Only OLE DB errors are logged and turned into null; other exceptions reach the
                // caller.
                return null;
            }
            finally
            {
                // The finally block runs on every return path, including the early return for an
                // empty sheet.
                if (excelReader != null && !excelReader.IsClosed)
                {
                    excelReader.Close();
                }

                if (excelConnection != null && excelConnection.State == System.Data.ConnectionState.Open)
                {
                    excelConnection.Close();
                }
            }
        }

        /// <summary>
        /// Loops through an Excel sheet.  The file can be of any size.
        /// </summary>
        public override bool LoopThroughFile()
        {
            string connectionString;
            string queryString;

            // Excel is started once more for each pass over the file, because the version is asked
            // for again.
            string msVersion = GetOfficeVersion();
            connectionString = "";
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(global.options.SelectedInputFilename);

            if (msVersion == "2003")
            {
                // For office 2003
                connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;";
            }
            else
            {
                //For office 2007
                connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;";
            }

            // Get extended properties for XLS and XLSX file types
            if (fileInfo.Name.ToLower().EndsWith(".xls"))
            {
                // Xls file type - we have to tell it its an excel 8.0 type file and the first record is not a header
                connectionString = connectionString + "Data Source=" + global.options.SelectedInputFilename +
                ";Extended Properties=\"Excel 8.0;IMEX=1;HDR=NO;\"";
            }
            else if (fileInfo.Name.ToLower().EndsWith(".xlsx"))
            {
                // Xlsx file type - we have to tell it its an excel 12.0 type file and the first record is not a header
                connectionString = connectionString + "Data Source=" + global.options.SelectedInputFilename +
                ";Extended Properties=\"Excel 12.0;IMEX=1;HDR=NO;\"";
            }

            OleDbConnection excelConnection = null;
            OleDbCommand excelCommand;
            OleDbDataReader excelReader = null;
            try
            {
                // connect to open up stream
                excelConnection = new OleDbConnection(connectionString);
                excelConnection.Open();

                // Create query string - select all records.
                queryString = "SELECT * FROM [" + (mapping.ExcelSheetName ?? string.Empty).Replace("]", string.Empty) + "]";

                // Open the File
                excelCommand = new OleDbCommand(queryString, excelConnection);
                excelReader = excelCommand.ExecuteReader();

                // Determine the input datatype of each column - this is required for date parsing later
                GetColumnInputDatatypes(excelReader);

                // set size of file for progress bar
                screen.SetFileSize(fileInfo.Length / 1024);

                // The pre-increment counts the row before the limit test: with MaxLinesToRead at
                // 10, the ninth row is processed and the loop stops when the tenth is counted. A
                // value of 0 means no limit.
                while (!CancelPressed && excelReader.Read() && ((++rowsRead) < debug.MaxLinesToRead || debug.MaxLinesToRead == 0))
                {
                    // Reports the record count on rows 1, 101, 201 and so on; the spinner and
                    // stats refresh only every 300 rows (1, 301, 601).
                    if (rowsRead % 100 == 1)
                    {
                        if (rowsRead % 300 == 1)
                        {
                            screen.Spin();

                            // we're only updating 3 times per second
                            screen.UpdateStatsDisplay(rowsRead);
                        }

                        // we're updating 33 times per second
                        screen.SetRecordsRead(rowsRead);
                    }

                    // Unlike the header read, every field is copied here with no MAXCOLS cap.
                    string[] results = new String[excelReader.FieldCount];
                    int colsCopied = 0;

                    // go through each column
                    for (int i = 0; i < excelReader.FieldCount; i++)
                    {
                        if (excelReader.IsDBNull(i))
                        {
                            results[i] = null;
                        }
                        else
                        {
                            string s = excelReader[i].ToString();
                            // An empty string or a lone "." counts as a missing value and is
                            // stored as null, the same as a database null.
                            if (s.Equals("") || s.Equals("."))
                            {
                                results[i] = null;
                            }
                            else
                            {
                                results[i] = excelReader[i].ToString();
                                // Counts only the cells that hold a real value, so a row with
                                // nothing but nulls, blanks and dots is treated as empty.
                                colsCopied++;
                            }
                        }
                    }

                    // bug 1130
                    if (colsCopied > 0)
                    {
                        // if it's not blank, give it to the Example Screen
                        screen.ProcessRow(rowsRead, results, results.Length);
                    }
                    else
                    {
                        // Empty rows are counted but never passed to ProcessRow, while their row
                        // numbers still advance rowsRead.
                        screen.emptyRowsRead++;
                    }
                }

                // Final updates so the display shows the true total and not the last multiple of
                // 100.
                screen.FinishWithFile();
                screen.SetRecordsRead(rowsRead);
                screen.UpdateStatsDisplay(rowsRead);

                return true;
            }
            catch (OleDbException oe)
            {
                global.Logger.Log(oe.ToString());
                return false;
            }
            finally
            {
                if (excelReader != null && !excelReader.IsClosed)
                {
                    excelReader.Close();
                }

                if (excelConnection != null && excelConnection.State == System.Data.ConnectionState.Open)
                {
                    excelConnection.Close();
                }
            }
        }

        /// <summary>
        /// Gets the Input Column datatypes (variant types for now) from the given reader.
        /// Be sure the first row has been read in.  We'll use these counts later to see if an
        /// what output datatype should be assigned to each column.
        /// </summary>
        /// <param name="rdr">File Data Reader that has the first row already read in.</param>
        public override void GetColumnInputDatatypes(OleDbDataReader rdr)
        {
            // With no screen or no column list there is nothing to record the types on, so the
            // method quietly does nothing.
            if (screen == null)
            {
                return;
            }

            if (screen.columns == null)
            {
                return;
            }

            global.Logger.Log("Getting column data types for " + rdr.FieldCount + " columns.");

            for (int i = 0; i < rdr.FieldCount; i++)
            {
                // The file may have more fields than the screen has column slots; the extra fields
                // are skipped.
                if (i < screen.columns.Length && screen.columns[i] != null)
                {
                    if (screen.columns[i].hasMapping)
                    {
                        // Only mapped columns get a type name, which the later date parsing reads.
                        screen.columns[i].inputDataType = rdr.GetDataTypeName(i);
                    }
                }
            }
        }
    }
}
