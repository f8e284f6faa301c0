/*
 * Loads a discharge data file into the discharge tables of a SQL Server database, checking and
 * recoding each value and keeping error counts for each column. ProcessFile reads the header,
 * calls PrepareToReadFile, then runs the reader's loop, which hands rows to the ProcessRow
 * override. PrepareToReadFile clears the old data, loads the ENUM crosswalks, and builds empty
 * DataTables and SqlBulkCopy objects from SELECTs on the target tables. ProcessRow puts each value
 * in its Column object's parmValue, then copies an accepted row into the main, patient ID,
 * diagnosis and procedure DataTables, which are bulk-copied and cleared in batches. FinishWithFile
 * writes the last batch, and WriteStats turns the Column counters into rows of
 * dataset_column_errors.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data;

namespace QUALANIX
{
    /// <summary>
    /// Holds the state of one load run. The counters, bulk copy objects and DataTables are set up
    /// by PrepareToReadFile and reused for every batch, and none of the counters is reset after
    /// construction.
    /// </summary>
    public class WDataLoad : FileReaderScreen
    {
        /// <summary>
        /// Counted in ProcessRow when a row has fewer values than there are columns; the row is
        /// still processed after padding, and WriteStats reports the total only when it is above
        /// zero.
        /// </summary>
        private int RowsWithTooFewValues = 0;
        /// <summary>
        /// Rows with more values than columns; the extra values are never read, because the column
        /// loop only indexes positions below columns.Length.
        /// </summary>
        private int RowsWithTooManyValues = 0;
        /// <summary>
        /// Every non-header row that reaches ProcessRow, loaded or rejected; WriteStats reports
        /// TotalRowsParsed minus TotalRowsLoaded as the excluded rows.
        /// </summary>
        private int TotalRowsParsed = 0;

        /// <summary>
        /// Starts from AprEnabled and the mapping's Use3MGrouper flag, and PrepareToReadFile turns
        /// it off when the grouper fails to open; it gates Group for each row and the grouper
        /// totals in WriteStats.
        /// </summary>
        bool UseAPRDRG;
        /// <summary>
        /// Created only when UseAPRDRG is true at setup; FinishWithFile closes it whenever it is
        /// non-null, whether or not Open succeeded.
        /// </summary>
        APRDRG_Grouper grouper;

        /// <summary>
        /// One bulk copy for each destination table, each paired with the DataTable below that
        /// buffers its rows between saves; idBcp stays null when no mapped column targets
        /// discharge_patient_id, and ProcessRow and SaveDataToDatabase test that null.
        /// </summary>
        SqlBulkCopy mainBcp;
        SqlBulkCopy idBcp;
        SqlBulkCopy diagsBcp;
        SqlBulkCopy procsBcp;

        /// <summary>
        /// Filled from a SELECT on a table that was just cleared, so each gets the destination's
        /// column names and types but no rows; ProcessRow appends rows, and each bulk write clears
        /// them.
        /// </summary>
        DataTable mainDt;
        DataTable idDt;
        DataTable procsDt;
        DataTable diagsDt;

        /// <summary>Array contain pointers to the column info for procedures for input row</summary>
        Column[] procCols;
        /// <summary>Array contain pointers to the column info for POA values for procedures for input row</summary>
        Column[] prdayCols;
        /// <summary>Array contain pointers to the column info for POA values for diagnoses for input row</summary>
        Column[] diagPOACols;
        /// <summary>Array contain pointers to the column info for diagnoses for input row</summary>
        Column[] diagCols;

        /// <summary>
        /// These totals build up across batches and are raised only after a WriteToServer returns;
        /// the periodic progress line in ProcessRow prints them.
        /// </summary>
        private int procsWritten = 0; // count of procs written to db
        private int DiagsWritten = 0; // count of diags written to db
        private int mainWritten = 0;  // count of main rows written to db
        private int idWritten = 0;    // count of id rows written to db

        /// <summary>
        /// The Show* labels display the running totals set by UpdateStatsDisplay; the other labels
        /// are fixed captions laid out in InitializeComponent.
        /// </summary>
        private Label LoadedLabel;
        private Label NotLoadedLabel;
        private Label PercentLoadedLabel;
        private Label ExceptionsLabel;
        private Label ShowLoaded;
        private Label ShowNotLoaded;
        private Label ShowPercentLoaded;
        private Label label1;
        private Label ShowExceptions;
        /// <summary>
        /// Counts down by the batch size after each save, and when it reaches zero or below a
        /// progress line is logged and it is reset. Example: with 50000 rows between messages and
        /// batches of 10000, every fifth save logs a line.
        /// </summary>
        private int rowsToNextLogMessage = global.options.NumRowsBetweenLogMessages;
        /// <summary>
        /// Rows lost to database errors: SaveDataToDatabase adds the main row count of a whole
        /// failed batch, and ProcessRow adds one for each row whose own handling throws a
        /// SqlException or DataException.
        /// </summary>
        private long totalExceptions = 0;
        /// <summary>
        /// Rows rejected by validation; each rejecting return in ProcessRow adds exactly one before
        /// leaving, so a row is never counted twice here.
        /// </summary>
        private long totalRowsNotLoaded = 0;

        /// <summary>
        /// Set at construction, so the elapsed time and the rows per second logged at the end
        /// include the delete and setup work as well as the row loop.
        /// </summary>
        DateTime startTime; // when process started

        /// <summary>
        /// Sets the captions, help page and grouper flag only; all database work waits for
        /// PrepareToReadFile.
        /// </summary>
        public WDataLoad()
        {
            this.InitializeComponent();

            helpPage = Help.Load_Data_;

            TitleLabel.Text = "Loading Discharge Data";
            this.Text = "Load Data";

            // Evaluated once here; PrepareToReadFile can still clear it if the grouper library
            // cannot be opened.
            UseAPRDRG = global.AprEnabled && global.CurrentMapping.Use3MGrouper;

            WhatIsThisScreenFor.Text = "Uploading clean discharge data for analysis";

            // start timer
            startTime = DateTime.Now;

        }

        #region File Reader Virtual Procedures

        /// <summary>Reads a CSV file from the beginning</summary>
        /// <returns>Whether the file was read successfully</returns>
        protected override bool ProcessFile(CFileReader reader)
        {
            // The header is read first, the database and tables are prepared next, and only then
            // are rows looped; the method returns true whatever happens, and PrepareToReadFile
            // logs its own failures instead of throwing.
            reader.ReadColumnNamesFromFile();
            this.PrepareToReadFile();
            reader.LoopThroughFile();
            return true;
        }

        /// <summary>gets mapping for a database column from database</summary>
        private void GetMappingForColumn(int columnIndex)
        {
            // Builds the crosswalk for one input column. Each stage value text maps to its
            // dataset_value_id, and the column is flagged hasRetainValue when any entry maps to
            // 1099.
            Column col = columns[columnIndex];

            // Cleared first so that only a 1099 entry returned by this query can set the flag.
            col.hasRetainValue = false;

            try
            {
                // columnIndex is zero-based while column_number is compared one-based, so index 0
                // selects column_number 1; only ENUM targets are returned.
                string query = "SELECT  sv.value, sv.dataset_value_id  FROM dataset_columns ds  JOIN stage_columns sc ON ds.target_column = sc.target_column  JOIN stage_values sv ON sv.target_column = sc.target_column  WHERE target_type = 'ENUM'  AND sc.column_number = " + (columnIndex + 1);

                SqlCommand cmd = new SqlCommand(query, conn);

                SqlDataReader rdr = cmd.ExecuteReader();

                // A new table replaces any earlier mapping for this column; if ExecuteReader
                // throws, this line is never reached and col.mapping keeps its old value.
                col.mapping = new Hashtable();
                while (rdr.Read())
                {
                    String val;
                    int key = 0;
                    // A NULL stage value is stored under the key "-NULL-", which ProcessRow looks
                    // up for an empty input value, so an empty cell can be crosswalked like any
                    // other text.
                    if (rdr.IsDBNull(0))
                    {
                        val = "-NULL-";
                    }
                    else
                    {
                        val = rdr.GetString(0);
                    }

                    // A NULL id becomes 0, which ProcessRow treats as the mapping that blanks the
                    // value.
                    if (rdr.IsDBNull(1))
                    {
                        key = 0;
                    }
                    else
                    {
                        // GetInt16 needs the id column to be a smallint; the short is widened to
                        // int before it is boxed into the Hashtable, so the (int) unboxing in
                        // ProcessRow matches.
                        key = rdr.GetInt16(1);
                    }
                    // Hashtable.Add throws ArgumentException on a repeated value text; the handler
                    // below catches only SqlException, so that error goes on to
                    // PrepareToReadFile's general handler and ends setup there.
                    col.mapping.Add(val, key);

                    // A 1099 entry marks the column as keeping its text: the main SELECT then
                    // gains a <column>_text column, and ProcessRow stores the input text there.
                    if (key == 1099)
                    {
                        col.hasRetainValue = true;
                    }
                }
                rdr.Close();
            }
            catch (SqlException exp)
            {
                // Errors are shown but not rethrown, so setup goes on with whatever mapping this
                // column has.
                global.Logger.ShowError(exp);
            }
        }

        /// <summary> Setup prepared query for inserts to database table and and prepares columns for table.  Called before reading first row. </summary>
        public override void PrepareToReadFile()
        {
            // prepare database to load file

            try
            {
                // delete existing discharge tables before loading data
                this.DeleteDischargeTable(conn);

                // DeleteDischargeTable has just emptied the discharge tables; the Fill calls below
                // select every row, so they return only a column layout because the tables are
                // empty.
                Status1.Text = "Getting Column List";

                // read columns that are defined in database
                if (!this.GetColumnsFromDatabase(conn))
                    return;  // return if could not get columns

                this.Get_mdc_from_drg_values(conn);

                this.SetKeyColumnLocations();  // find first thirteen columns that define proper columns in datafile, regardless of actual file layout

                // get mapping info for all columns that have a mapping to the target dataset
                for (int i = 0; i < columns.Length; i++)
                {
                    // Only mapped ENUM columns get a crosswalk, and ProcessRow looks up
                    // col.mapping for every ENUM value it handles.
                    if (columns[i].hasMapping && columns[i].qiDataType.Equals("ENUM"))
                    {
                        this.GetMappingForColumn(i);
                    }
                }

                // show the user the mappings between input and output column names
                this.ShowInputMapping(columns);

                // Lists row_number plus every mapped or calculated discharge_main column, with a
                // <column>_text partner for retain columns; ProcessRow fills the main DataRow with
                // the same filter, so the two loops must change together.
                string mainQuery = "SELECT row_number ";
                foreach (Column col in datasetColumns.Values)
                {
                    if (col.hasMapping || col.calculated == true)
                    {
                        if (col.databaseTable.Equals("discharge_main"))
                        {
                          mainQuery += ", " + col.databaseColumn;
                            if (col.hasRetainValue)
                            {
                                mainQuery += ", " + col.databaseColumn + "_text";
                            }
                        }
                    }
                }
                mainQuery += " FROM discharge_main ";  // no records returned

                global.Logger.ShowQuery("Main data adapter", mainQuery);


                // The same approach for discharge_patient_id, but only mapped columns count;
                // calculated columns never go to this table.
                string idQuery = "SELECT row_number ";
                int idCols = 0;
                foreach (Column col in datasetColumns.Values)
                {
                    if (col.hasMapping && col.databaseTable.Equals("discharge_patient_id"))
                    {
                        idQuery += ", " + col.databaseColumn;
                        idCols++;
                    }
                }
                idQuery += " FROM discharge_patient_id ";
                // With no mapped ID columns the query is dropped, which leaves idBcp and idDt null
                // and skips the ID table in every later step.
                if (idCols == 0)
                {
                    idQuery = null;
                }

                global.Logger.Log("Starting data load.  3M APRDRG = " + UseAPRDRG);
                string grouperName;

                if (UseAPRDRG)
                {
                    grouper = new APRDRG_Grouper(); // set up APR-DRG module

                    // Open returns null on success and an error text otherwise.
                    grouperName = grouper.Open(global.AprFilename, global.AprMapFilename); // open DLL and MapFile

                    if (grouperName != null)
                    {
                        global.Logger.ShowError("Error opening grouper: " + grouperName);
                        // Turning the flag off skips Group for every row and the grouper totals in
                        // WriteStats.
                        UseAPRDRG = false;
                    }
                    else
                    {
                        global.Logger.Log("APRDRG Grouper has been opened");
                    }


                  grouper.LogGrouperVersionInfo();

                  // Receives the dataset columns and the birth weight option before any row is
                  // grouped.
                  grouper.SetupGrouper(datasetColumns, global.options.BirthWeightOption);
                }


                SqlDataAdapter mainAdapter;

                // create empty datatable using recordset
                // Main Table
                try
                {
                    mainAdapter = new SqlDataAdapter(mainQuery, conn);
                
                    mainDt = new DataTable();
                    // Filling from the emptied table yields zero rows but gives mainDt the columns
                    // of the SELECT list, which both the row builder and the bulk copy mappings
                    // below rely on.
                    mainAdapter.Fill(mainDt);
                }
                catch (SqlException ex)
                {
                    global.Logger.ShowError("SQL exception creating datatable object from query", ex);
                    // Marks the run as cancelled; FinishWithFile then skips refreshing the
                    // current-file display.
                    this.CancelPressed = true;
                }
                catch (Exception ex)
                {

                    global.Logger.ShowError("Creating datatable object from query", ex);
                    this.CancelPressed = true;
                }

                global.Logger.ShowQuery("Data adapter query", mainQuery);
                Status1.Text = "Loading Data";

                global.Logger.LogWithTimeStamp("Starting data load");

                // set up bulk copy with data adapter
                mainBcp = new SqlBulkCopy(conn);
                // Each mapping pairs a DataTable column with the destination column of the same
                // name, so the bulk copy does not depend on column order.
                mainBcp.DestinationTableName = "discharge_main";
                foreach (DataColumn col in mainDt.Columns)
                {
                    mainBcp.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                }

               
                if (debug.showMappingDetails)
                {
                    global.Logger.Log("\n\nCOLUMN MAPPINGS\n");
                    foreach (SqlBulkCopyColumnMapping mapping in mainBcp.ColumnMappings)
                    {
                        global.Logger.Log(mapping.SourceColumn + ", " + mapping.DestinationColumn + ", " + mapping.SourceOrdinal + ", " + mapping.DestinationOrdinal);
                    }
                    global.Logger.Log("\n\n");
                }

                // Patient ID table
                SqlDataAdapter idAdapter;
               // idQuery is null exactly when no ID columns are mapped, and then idBcp and idDt
               // stay null.
               if (idQuery != null)
                {
                    try
                    {
               idAdapter = new SqlDataAdapter(idQuery, conn);
                idDt = new DataTable();
                       idAdapter.Fill(idDt);
                    }
                    catch (SqlException ex)
                    {
                        global.Logger.ShowError("SQL exception creating datatable object from query", ex);
                        this.CancelPressed = true;
                    }
                    catch (Exception ex)
                    {

                        global.Logger.ShowError("Creating datatable object from query", ex);
                        this.CancelPressed = true;
                    }
                
                    global.Logger.ShowQuery("Data adapter query for id table", idQuery);

              
                
                // Created after the fill so its mappings can copy the column names of idDt.
                idBcp = new SqlBulkCopy(conn);
                    idBcp.DestinationTableName = "discharge_patient_id";
                    foreach (DataColumn col in idDt.Columns)
                    {
                        idBcp.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                    }
                }
                else
                {
                    global.Logger.Log("Patient ID table not used");
                }

                // procedures and diagnoses table
                string diagsQuery = "SELECT row_number, num, code, poa FROM discharge_diagnoses";
                // Diagnoses and procedures have fixed four-column layouts: the discharge's
                // row_number, the slot number num, the code, and the poa or prday value paired
                // with that slot.
                string procsQuery = "SELECT row_number, num, code, prday FROM discharge_procedures";
                try
                {
                    SqlDataAdapter procsAdapter = new SqlDataAdapter(procsQuery, conn);
                    procsDt = new DataTable();
                    procsAdapter.Fill(procsDt);

                    SqlDataAdapter diagsAdapter = new SqlDataAdapter(diagsQuery, conn);
                    diagsDt = new DataTable();
                    diagsAdapter.Fill(diagsDt);

                    // Mappings are spelled out by name and match the four columns selected above.
                    procsBcp = new SqlBulkCopy(conn);
                    procsBcp.DestinationTableName = "discharge_procedures";
                    procsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("row_number", "row_number"));
                    procsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("num", "num"));
                    procsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("code", "code"));
                    procsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("prday", "prday"));

                    diagsBcp = new SqlBulkCopy(conn);
                    diagsBcp.DestinationTableName = "discharge_diagnoses";
                    diagsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("row_number", "row_number"));
                    diagsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("num", "num"));
                    diagsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("code", "code"));
                    diagsBcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping("poa", "poa"));

                    // proc and diag column pointers
                    prdayCols = new Column[global.MAXPROCS + 1];
                    // Sized one above the maximum so slot numbers 1 to MAX index directly; element
                    // 0 stays null, and the loops in ProcessRow start at 1.
                    procCols = new Column[global.MAXPROCS + 1];

                    diagPOACols = new Column[global.MAXDIAGS + 1];
                    diagCols = new Column[global.MAXDIAGS + 1];

                    // Every slot starts null, so a slot with no input column is skipped when rows
                    // are built.
                    for (int i = 0; i <= global.MAXPROCS; i++)
                    {
                        this.prdayCols[i] = null;
                        this.procCols[i] = null;
                    }

                    for (int i = 0; i <= global.MAXDIAGS; i++)
                    {
                        diagCols[i] = null;
                        diagPOACols[i] = null;
                    }

                    // Each input column lands in at most one array, checked in the order
                    // diagnosis, procedure, prday, POA; a slot number outside 1 to MAX leaves the
                    // column out of all four. Example: a column with dxNum 3 becomes diagCols[3].
                    foreach (Column col in this.columns)
                    {
                        if ((col.dxNum > 0) && (col.dxNum <= global.MAXDIAGS))
                        {
                            this.diagCols[col.dxNum] = col;
                        }
                        else if ((col.prNum > 0) && (col.prNum <= global.MAXPROCS))
                        {
                            this.procCols[col.prNum] = col;
                        }
                        else if ((col.prdayNum > 0) && (col.prdayNum <= global.MAXPROCS))
                        {
                            this.prdayCols[col.prdayNum] = col;
                        }
                        else if ((col.dxPOANum > 0) && (col.dxPOANum <= global.MAXDIAGS))
                        {
                            this.diagPOACols[col.dxPOANum] = col;
                        }
                    }

                }
                catch (SqlException exp)
                {
                    // A failure here is logged and the remaining array setup is skipped.
                    global.Logger.ShowError("Setting up discharge procedures and diagnoses mappings", exp);
                }
            }
            catch (SqlException exp)
            {
                // These outer handlers catch failures from any earlier step, including the delete,
                // the crosswalk loads and the adapters, and the rest of setup is skipped.
                global.Logger.ShowError("SQL exception setting up discharge procedures and diagnoses mappings", exp);
            }
            catch (Exception exp)
            {
                global.Logger.ShowError("Setting up discharge procedures and diagnoses mappings", exp);
            }
        }

        /// <summary> Saves datatables to database. </summary>
        private bool SaveDataToDatabase()
        {

            // Captured before the first write so that on failure the whole batch's main row count
            // goes into totalExceptions.
            int datasetRows = 0;
            try
            {
                datasetRows = mainDt.Rows.Count;
                // Main rows are written first, then diagnoses, procedures and patient IDs; each
                // counter rises only after its own WriteToServer returns, and each table is
                // cleared so the next batch starts empty.
                mainBcp.WriteToServer(mainDt);
                mainWritten += mainDt.Rows.Count;
                mainDt.Clear();

                diagsBcp.WriteToServer(diagsDt);
                DiagsWritten += diagsDt.Rows.Count;
                diagsDt.Clear();

                procsBcp.WriteToServer(procsDt);
                procsWritten += procsDt.Rows.Count;
                procsDt.Clear();

                // idBcp is null when the patient ID table is not used, and idDt is null then too.
                if (idBcp != null)
                {
                    idBcp.WriteToServer(idDt);
                    idWritten += idDt.Rows.Count;
                    idDt.Clear();
                }

                return true;
            }
            catch (SqlException exp)
            {
                global.Logger.ShowError("SQL exceoption error saving data to database: " + exp.Message);

                // The error is counted per discharge: the batch's main rows are added, not its
                // diagnosis or procedure rows.
                totalExceptions += datasetRows;
                ShowExceptions.ForeColor = System.Drawing.Color.Red;
                ShowExceptions.Text = totalExceptions.ToString();

                // All buffers are cleared, so the failed batch is dropped instead of being sent
                // again with the next one.
                mainDt.Clear();
                diagsDt.Clear();
                procsDt.Clear();
                if (idDt != null)
                    idDt.Clear();
                return false;
            }
            catch (Exception exp)
            {
                // Non-SQL errors get the same counting and clearing as SQL errors.
                global.Logger.ShowError("Error saving data to database: " + exp.Message);

                totalExceptions += datasetRows;
                ShowExceptions.ForeColor = System.Drawing.Color.Red;
                ShowExceptions.Text = totalExceptions.ToString();

                mainDt.Clear();
                diagsDt.Clear();
                procsDt.Clear();
                if (idDt != null)
                    idDt.Clear();
                return false;
            }
        }

        /// <summary>Reads input file line by line, validating the values, counting the number of invalid records, and writing valid records to a dataset</summary>
        /// This method validates each value of each row, nulling them out if they are invalid.  Empty strings are converted to nulls.  Invalid dates are converted to nulls.
        /// If an integer value has a non-digit character it is converted to a null.  If it is an enumerated type, then it is checked to be sure it is in the GetMappingForColumn hashtable.
        /// Columns can also be marked as required.  If so, any invalid value in that column will cause the ENTIRE ROW to be ignored.
        /// Once a row has been validated it is added to the dataset to be commited at once after several rows
        public override void ProcessRow(int row_number, String[] vals, int numvals)
        {
            // Skip header row if specified
            if ((this.SkipFirstRow == true) && (row_number == 1))
            {
                // The header line leaves before any counter moves, so it counts neither as read
                // nor as parsed.
                return;
            }

            this.rowsRead++;
            TotalRowsParsed++;

            // count rows with too few values, or too many values
            if (vals.Length != columns.Length)
            {
                // A length mismatch is only counted; the row is processed either way.
                if (vals.Length < columns.Length)
                {
                    RowsWithTooFewValues++;
                }
                else
                {
                    RowsWithTooManyValues++;
                }
            }
            // A short row is padded with missing values, so every mapped column can be indexed.
            if (vals.Length < columns.Length)
                Array.Resize(ref vals, columns.Length);


            // icdver stays 0 unless both year and quarter parse as integers; the -1 defaults mark
            // year and quarter as unparsed.
            int icdver = 0;
            int year = -1;
            int quarter = -1;
            bool validYear;
            bool validQuarter;

            // get discharge year and quarter for comparing with icdVer
            if ((vals[dyearColumn] != null) && (vals[dqtrColumn] != null))
            {
                validYear = IsInteger(vals[dyearColumn], out year);
                validQuarter = IsInteger(vals[dqtrColumn], out quarter);
                if (validYear)
                {
                    if (validQuarter)
                    {
                        // Each year from 1995 to 2014 gives one value for quarters below 4 and the
                        // next value for quarter 4, and 1994 gives 12 in every quarter. Example:
                        // 2003 Q2 gives 20 and 2003 Q4 gives 21; a year before 1994 matches no
                        // case and keeps 0.
                        switch (year) // convert year to icdver by going across
                        {
                            case 1994: // year doesn't change until Q4 in the transition
                                icdver = 12;
                                break;
                            case 1995:
                                if (quarter < 4) icdver = 12; else icdver = 13;
                                break;
                            case 1996:
                                if (quarter < 4) icdver = 13; else icdver = 14;
                                break;
                            case 1997:
                                if (quarter < 4) icdver = 14; else icdver = 15;
                                break;
                            case 1998:
                                if (quarter < 4) icdver = 15; else icdver = 16;
                                break;
                            case 1999:
                                if (quarter < 4) icdver = 16; else icdver = 17;
                                break;
                            case 2000:
                                if (quarter < 4) icdver = 17; else icdver = 18;
                                break;
                            case 2001:
                                if (quarter < 4) icdver = 18; else icdver = 19;
                                break;
                            case 2002:
                                if (quarter < 4) icdver = 19; else icdver = 20;
                                break;
                            case 2003:
                                if (quarter < 4) icdver = 20; else icdver = 21;
                                break;
                            case 2004:
                                if (quarter < 4) icdver = 21; else icdver = 22;
                                break;
                            case 2005:
                                if (quarter < 4) icdver = 22; else icdver = 23;
                                break;
                            case 2006:
                                if (quarter < 4) icdver = 23; else icdver = 24;
                                break;
                            case 2007:
                                if (quarter < 4) icdver = 24; else icdver = 25;
                                break;
                            case 2008:
                                if (quarter < 4) icdver = 25; else icdver = 26;
                                break;
                            case 2009:
                                if (quarter < 4) icdver = 26; else icdver = 27;
                                break;
                            case 2010:
                                if (quarter < 4) icdver = 27; else icdver = 28;
                                break;
                            case 2011:
                                if (quarter < 4) icdver = 28; else icdver = 29;
                                break;
                            case 2012:
                                if (quarter < 4) icdver = 29; else icdver = 30;
                                break;
                            case 2013:
                                if (quarter < 4) icdver = 30; else icdver = 31;
                                break;
                            case 2014:
                                if (quarter < 4) icdver = 31; else icdver = 32;
                                break;

                       }

                        if (year > 2014) icdver = 32; // all years after 2014 have the same icdver
                    } // end if quarter is valid integer

                } // end if year is valid integer
            } // end if year and quarter values are not null


            // Reassigned on every row, including 0 when year or quarter is missing, so no value
            // carries over from the previous row.
            icdverColumn.parmValue = icdver; // set the icdVer for the row

            int drgver = -1;
            int mdc = -1;
            bool validDrgver = false;
            bool validMdc = false;

            // A negative column number means the file has no such column; the parse is then
            // skipped and validDrgver or validMdc stays false.
            if (drgverColumnNum >= 0)
                validDrgver = IsInteger(vals[drgverColumnNum], out drgver);
            if (mdcColumnNum >= 0)
                validMdc = IsInteger(vals[mdcColumnNum], out mdc);

            // The DRG is used only when drgver parses, the drgver value is present and a DRG
            // column exists. Inside, an MDC that parses and is found in mdcList is kept; a
            // missing, non-numeric or unlisted MDC is replaced by the value derived from the DRG
            // and drgver.
            if ((validDrgver) && (vals[drgverColumnNum] != null) && (drgColumnNum >= 0))
            {
                // if vals[drgver] >= 25 then the drg code is an MS-DRG
                if (mdcColumnNum >= 0 && (!validMdc || !mdcList.Contains(Convert.ToString(mdc))))
                {
                    //Don't overwrite valid mdc's so user mdc's that may be legal under some drg schemes will still be loaded
                    vals[mdcColumnNum] = Convert_drgToMDC(vals[drgColumnNum], drgver.ToString()); // using drg get MDC

                }

                // Example: with drgver 25 or above the DRG text moves to msdrgColumn and the input
                // is blanked, so the drg column itself is stored empty; with drgver 24 the input
                // stays and drgColumn takes it.
                if (drgver >= 25)
                {
                    // drg version is 25 or higher, MS-DRG
                    this.msdrgColumn.parmValue = vals[drgColumnNum];
                    vals[drgColumnNum] = null;
                }
                else
                {
                    // drg version is less than 25
                    this.msdrgColumn.parmValue = null;
                    this.drgColumn.parmValue = vals[drgColumnNum];
                }
            }
            else
            {
                // Without a usable drgver the DRG input is blanked and no MS-DRG is set; a drgver
                // that did parse is blanked as well, so both are stored empty for this row.
                if (drgColumnNum >= 0)
                {
                    vals[drgColumnNum] = null;
                }
                this.msdrgColumn.parmValue = null;
                if (validDrgver)
                    vals[drgverColumnNum] = null;
            }

            // Counts a null warning when neither DRG form has a value; WriteStats reports it as
            // "Null value not expected".
            if ((this.drgColumn.parmValue == null) && (this.msdrgColumn.parmValue == null))
            {
                this.drgColumn.Count_of_On_Null_Warnings++;
            }
            if ((drgverColumnNum < 0) || (vals[drgverColumnNum] == null))
            {
                this.drgverColumn.Count_of_On_Null_Warnings++;
            }

            // The MS-DRG text is parsed into msdrgColumn.myNum; a number above its maximum is
            // blanked and counted, and WriteStats reports that count under the drg column.
            if ((this.msdrgColumn.parmValue != null) && IsInteger(this.msdrgColumn.parmValue.ToString(), out this.msdrgColumn.myNum))
            {
                if (this.msdrgColumn.myNum > this.msdrgColumn.maxAllowedValue)
                {
                    this.msdrgColumn.parmValue = DBNull.Value;  // just make it null
                    this.msdrgColumn.Null_Due_To_Int_Value_Greater_Than_Max++;
                }
            }



            /************* loop through columns [parse row ->Validate ->add row to table] *******/
            bool count_as_valid_row = true;  // set to false if a POA field has a value

            // col_number follows the position in columns, which is also the index into vals,
            // because foreach walks the array in order.
            int col_number;
            col_number = -1;

            foreach (Column col in columns) // find next column that has a mapping
            {
                col_number++;

                // Unmapped columns are neither checked nor written.
                if (col.hasMapping)
                {
                    // check for special characters in input
                    bool specialCharFound = global.options.HasSpecialChar(vals[col_number]);
                    // A value with a special character is blanked before any other check, so it
                    // then takes the missing-value path below, where a required column rejects the
                    // row.
                    if (specialCharFound)
                    {
                        col.SpecialCharacter_Found_In_String++;
                        vals[col_number] = null;
                    }

                    // check/modify all POA values

                    if ((col.targetColumn.Length > 20) && (col.targetColumn.Substring(0, 20) == "Present on Admission") && (vals[col.columnNumber - 1] != null))
                    {
                        // POA columns are those whose target name is longer than 20 characters and
                        // starts with "Present on Admission". Y and W in either case become "1";
                        // E, X, N and U in either case, "0", "1" and a single space become "0";
                        // anything else is blanked and counted as unmapped. The recoded text then
                        // goes through the normal type handling below.
                        switch (vals[col.columnNumber - 1])
                        {
                            case "Y":
                                vals[col.columnNumber - 1] = "1";
                                break;

                            case "y":
                                vals[col.columnNumber - 1] = "1";
                                break;

                            case "E":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "e":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "X":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "x":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "1":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "W":
                                vals[col.columnNumber - 1] = "1";
                                break;

                            case "w":
                                vals[col.columnNumber - 1] = "1";
                                break;

                            case "N":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "n":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "U":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "u":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            case "0":
                            case " ":
                                vals[col.columnNumber - 1] = "0";
                                break;

                            default:
                                vals[col.columnNumber - 1] = null;
                                col.Null_Due_To_No_Mapping++;
                                break;

                        } //switch


                        // if POA column has a value and count_as_valid_row is still true - make count_as_valid_row false
                        if ((count_as_valid_row == true) && (vals[col.columnNumber - 1] != null))
                            count_as_valid_row = false;

                    } // end if column is a POA column and vals isn't null

                    // Reset for every mapped column so a value from the previous row never carries
                    // into this one; a bad optional date depends on this reset to end up null.
                    col.parmValue = System.DBNull.Value;

                    String str = null;
                    // Whitespace-only text counts as missing, and other text is trimmed. Example:
                    // "  A1 " becomes "A1", while "   " becomes null.
                    if ((vals != null) && (col_number < vals.Length) && (vals[col_number] != null) && (vals[col_number].Trim().Length > 0))
                    {
                        str = vals[col_number].Trim();
                    }

                    // For a crosswalk with a "-NULL-" entry, a missing value is looked up as
                    // "-NULL-", so the crosswalk decides whether it is kept, blanked or rejects
                    // the row.
                    if ((str == null) && (col.mapping != null) && (col.mapping.ContainsKey("-NULL-")))
                    {
                        str = "-NULL-";
                    }

                    // A missing value in a required column rejects the whole row before anything
                    // is added to the DataTables; otherwise it becomes "" or 0 under
                    // setNullsToZero, or DBNull.
                    if (str == null)
                    {
                        // single column used for itemization not required
                        if (col.isRequired == true)
                        {
                            col.Exclude_Due_To_Empty_Required_Value++;
                            this.totalRowsNotLoaded++;
                            return;
                        }
                        else
                        {
                            // not required
                            if (col.setNullsToZero)
                            {
                                if (col.qiDataType == "STRING")
                                    col.parmValue = "";
                                else
                                    col.parmValue = 0;

                                // myStr set to null keeps this slot out of the diagnosis and
                                // procedure rows, and myNum -1 marks the number as unused.
                                col.myNum = -1;
                                col.myStr = null;
                            }
                            else
                            {
                                col.parmValue = System.DBNull.Value;
                                col.myNum = -1;
                                col.myStr = null;
                            }
                        }
                    }
                    else
                    {
                        if (!col.Has_Some_Values)
                        {
                            col.Has_Some_Values = true; // used to check for existence of leading zero in icd codes
                        }

                        // A decimal point is only counted, and only when checkForDecimalPoints is
                        // set; the value is not changed.
                        if ((col.checkForDecimalPoints == true) && (str.IndexOf('.') > -1))
                        {
                            col.Found_Decimal_In_Value++;
                        }

                        /************************** process string values ***********************/
                        if (col.qiDataType.Equals("STRING"))
                        {
                            // Once any value begins with "0" the flag is cleared for good;
                            // WriteStats warns only if it is still set for a column that had
                            // values.
                            if (col.Failed_To_Find_At_Least_One_Leading_Zero && str != null && str.StartsWith("0"))
                                col.Failed_To_Find_At_Least_One_Leading_Zero = false;

                            // A positive maxStringLength cuts long values. Example: with 5,
                            // "ABCDEFG" is stored as "ABCDE" and counted; 0 or less turns the
                            // limit off.
                            if ((str != null) && col.maxStringLength > 0)
                            {
                                if (str.Length > col.maxStringLength)
                                {
                                    col.Truncated_Due_To_Data_length++;
                                    str = str.Substring(0, col.maxStringLength);
                                }
                            }

                            // A short string is only counted; it is still stored.
                            if ((str != null) && (str.Length < col.minStringLength))
                            {
                                col.String_Less_Than_Min_Length++;
                            }

                            if ((str != null) && str.Contains("\""))
                            {
                                // count the number of quote characters if exist in string
                                col.Quote_Character_Found_In_String++;
                            }

                            // the parmValue gets null or a value
                            col.parmValue = str;
                            // myStr feeds the diagnosis and procedure DataTables, which take the
                            // code from here and not from parmValue.
                            col.myStr = str;

                        }
                        else if (col.qiDataType.Equals("DATE"))
                        {
                            /************************** process dates ***********************/
                            try
                            {
                                // Convert.ToDateTime parses with the current culture, and text it
                                // cannot parse throws FormatException, which lands in the catch.
                                col.myDate = Convert.ToDateTime(str);
                                col.parmValue = col.myDate;
                            }
                            catch
                            {
                                // parmValue still holds the DBNull set at the top of the column,
                                // so a bad optional date is stored as null.
                                if (col.isRequired)
                                {
                                    col.Exclude_Due_To_DateFormat++;
                                    this.totalRowsNotLoaded++;
                                    return;
                                }
                                else
                                {
                                    col.Null_Due_To_DateFormat++;
                                }
                            }
                        }

                        /************************** process integer values ***********************/
                        bool outOfAllowedIntRange = false, goodInt = false;
                        // Example: with min 0 and max 120, "45" is stored as 45, "130" and "-3"
                        // are out of range, and "4x" fails to parse.
                        if (col.qiDataType.Equals("INTEGER"))
                        {
                            /* check for integer.  Validate and convert by reference */
                            goodInt = this.IsInteger(str, out col.myNum);
                            outOfAllowedIntRange = (goodInt && (col.myNum > col.maxAllowedValue));
                            bool outOfLowRange = (goodInt && (col.myNum < col.minAllowedValue));
                            if (goodInt && !outOfLowRange && !outOfAllowedIntRange)
                            {
                                // good value
                                col.parmValue = col.myNum;
                            }
                            else
                            {
                                // missing or out of range
                                if ((col.isRequired) && (!col.setNullsToZero))
                                {


                                    // A required column without setNullsToZero rejects the row and
                                    // counts the reason: not an integer, below the minimum, or
                                    // above the maximum. A required column with setNullsToZero
                                    // goes on below and stores 0.
                                    if (!goodInt)
                                    {
                                        col.Exclude_Due_To_Nonnumeric_Required_Value++;
                                    }
                                    else if (outOfLowRange)
                                    {
                                        col.Exclude_Due_To_Int_Value_Less_Than_Min++;
                                    }
                                    else
                                    {
                                        col.Exclude_Due_To_Int_Value_Greater_Than_Max++;
                                    }
                                    this.totalRowsNotLoaded++;
                                    return;
                                }


                                // Otherwise the same reason is counted as a blanking instead of an
                                // exclusion.
                                if (!goodInt)
                                {
                                    col.Null_Due_To_Nonnumeric_Value++;
                                }
                                else if (outOfLowRange)
                                {
                                    col.Null_Due_To_Int_Value_Less_Than_Min++;
                                }
                                else
                                {
                                    col.Null_Due_To_Int_Value_Greater_Than_Max++;
                                }


                                if (col.setNullsToZero)
                                {
                                    col.parmValue = 0;
                                }
                                else
                                {
                                    col.parmValue = System.DBNull.Value;
                                }
                                col.myNum = -10000;  // reset num value because was not used.  This will ensure that numbers like 50 are not thrown out as max diags were found. 
                            }
                        }

                        /************************** process enumerated type values ***********************/
                        else if (col.qiDataType.Equals("ENUM"))
                        {
                            // The crosswalk is keyed by the trimmed input text with the
                            // Hashtable's default comparer, so matching is exact and
                            // case-sensitive.
                            if (col.mapping.ContainsKey(str) == false)
                            {
                                col.Null_Due_To_No_Mapping++;

                                // An unmapped required value counts under both
                                // Null_Due_To_No_Mapping and Exclude_Due_To_Empty_Required_Value.
                                if (col.isRequired)
                                {
                                    col.Exclude_Due_To_Empty_Required_Value++;
                                    this.totalRowsNotLoaded++;
                                    return;
                                }
                                else
                                {
                                    if (col.setNullsToZero)
                                        col.parmValue = 0;
                                    else
                                        col.parmValue = System.DBNull.Value;

                                    col.myNum = -1; //prevent match with maximum # of diags
                                }
                            }
                            else
                            {
                                // Mapped values are boxed ints from GetMappingForColumn; 0, 1099
                                // and -1 are handled specially, and any other value is a code to
                                // store.
                                int codeValue = (int)col.mapping[str];
                                switch (codeValue)
                                {
                                    // null mapping
                                    case 0:
                                        {
                                            // Code 0 blanks the value: a required column rejects
                                            // the row, and otherwise it counts as a null mapping
                                            // but stores 0.
                                            if (col.isRequired)
                                            {
                                                col.Exclude_Due_To_Empty_Required_Value++;
                                                this.totalRowsNotLoaded++;
                                                return;
                                            }
                                            else
                                            {
                                                col.Null_Due_To_Mapping++;
                                                // clear retain text because we never found the text using 1099
                                                if (col.hasRetainValue)
                                                {
                                                    col.retainedParmValue = System.DBNull.Value;
                                                }
                                                // allow code to be nulled out, but still write a zero for a member
                                                col.myNum = 0;
                                                col.parmValue = 0;
                                            }
                                        }
                                        break;

                                    // retain mapping selected
                                    case 1099:
                                        {
                                            // indicate a row should be ignored if missing
                                            if (col.isRequired)
                                            {
                                                // A value mapped to 1099 still rejects the row when
                                                // the column is required.
                                                col.Exclude_Due_To_Empty_Required_Value++;
                                                this.totalRowsNotLoaded++;
                                                return;
                                            }

                                            // copy field value to retain
                                            if (str == null)
                                            {
                                                col.retainedParmValue = System.DBNull.Value;
                                            }
                                            else
                                            {
                                                // trim to database max
                                                if (str.Length > 20)
                                                {
                                                    str = str.Substring(0, 20);
                                                }

                                                // Example: a 25-character input keeps its first 20
                                                // characters here; the main row then gets 0 in the
                                                // coded column and this text in <column>_text.
                                                col.retainedParmValue = str;
                                            }

                                            // allow code to be nulled out, but still write a zero for a member
                                            col.parmValue = 0;
                                            col.myNum = 0;
                                        }
                                        break;

                                    // -1 rejects the row outright, whether or not the column is
                                    // required.
                                    case -1:
                                        {
                                            // row to be thrown out
                                            col.Exclude_Due_To_Mapping++;
                                            this.totalRowsNotLoaded++;
                                            return;
                                        }

                                    default:
                                        {
                                            // A code outside the column's min and max is logged
                                            // with its input text and counted; only a required
                                            // column rejects the row here.
                                            if ((codeValue < col.minAllowedValue) || (codeValue > col.maxAllowedValue))
                                            {
                                                col.Null_Due_To_No_Mapping++;
                                                global.Logger.Log("Invalid mapping for " + col.targetColumn + "(" + col.minAllowedValue + ", " + col.maxAllowedValue + "): " + str + " -> " + codeValue);

                                                if (col.isRequired)
                                                {
                                                    col.Exclude_Due_To_Empty_Required_Value++;
                                                    this.totalRowsNotLoaded++;
                                                    return;
                                                }
                                            }

                                            // A normal code clears retained text left over from an
                                            // earlier row, so <column>_text is null unless the
                                            // value mapped to 1099.
                                            if (col.hasRetainValue)
                                            {
                                                col.retainedParmValue = System.DBNull.Value;
                                            }


                                            col.parmValue = codeValue;
                                            col.myNum = codeValue;
                                        }
                                        break;
                                } // end switch
                            }
                        } // end else if qiDataType == ENUM
                    } // end if str != null
                }
            } // end foreach columns
            /*************** end loop through columns parsing row ->Validate ->add values********/

            /******************************* final adjustments before adding row to datatable ********/
            try
            {
                // Grouping runs after every column has its parmValue for this row and before the
                // DataTables are filled.
                if (UseAPRDRG)
                {
                    grouper.Group(count_as_valid_row); // calculates APR-DRG  and SOI/ROM if enabled.
                }

                // count_as_valid_row - indicates if any POA field has a value

                try
                {
                    /************** Populate ADO datatable objects *******************/

                    // all rows for each discharge
                    DataRow tableRow = mainDt.NewRow();
                    // The reader's row_number keys this discharge across all four tables.
                    tableRow.BeginEdit();
                    tableRow["row_number"] = row_number;
                    // Uses the same filter as the main SELECT built in PrepareToReadFile; a column
                    // missing from that list would make the DataRow indexer throw.
                    foreach (Column col in datasetColumns.Values)
                    {
                        if (col.hasMapping || col.calculated == true)
                        {
                            if (col.databaseTable.Equals("discharge_main"))
                            {
                                if (col.parmValue != null)
                                {
                                    tableRow[col.databaseColumn] = col.parmValue;
                                }
                                else
                                {
                                    tableRow[col.databaseColumn] = System.DBNull.Value;
                                }

                                if (col.hasRetainValue)
                                {
                                    // Retain columns also fill <column>_text from
                                    // retainedParmValue, matching the extra column the main SELECT
                                    // added for them.
                                    tableRow[col.databaseColumn + "_text"] = col.retainedParmValue;
                                }
                            }
                        }
                    } // end foreach


                    tableRow.EndEdit();
                    // Added only after all fields are set; a rejected row has already returned and
                    // never gets here.
                    mainDt.Rows.Add(tableRow);


                    // Patient ID
                    if (idBcp != null)
                    {
                        // Patient ID rows use only mapped columns, matching the ID SELECT.
                        DataRow idRow = idDt.NewRow();
                        idRow.BeginEdit();
                        idRow["row_number"] = row_number;
                        foreach (Column col in datasetColumns.Values)
                        {
                            if (col.hasMapping && col.databaseTable.Equals("discharge_patient_id"))
                            {
                                if (col.parmValue != null)
                                {
                                    idRow[col.databaseColumn] = col.parmValue;
                                }
                                else
                                {
                                    idRow[col.databaseColumn] = System.DBNull.Value;
                                }
                            }
                        }
                        idRow.EndEdit();
                        idDt.Rows.Add(idRow);
                    }


                    // all procedures & POA Flags (Day)
                    for (int i = 1; i <= global.MAXPROCS; i++)
                    {
                        // One row for each filled procedure slot, with num set to the slot number.
                        // Example: codes in slots 1 and 3 give two rows, num 1 and 3; prday comes
                        // from that slot's paired column, or is null when there is none.
                        if ((this.procCols[i] != null) && (this.procCols[i].myStr != null))
                        {
                            DataRow procRow = procsDt.NewRow();
                            procRow["row_number"] = row_number;
                            procRow["num"] = i;
                            procRow["code"] = this.procCols[i].myStr;
                            if (this.prdayCols[i] != null)
                            {
                                procRow["prday"] = this.prdayCols[i].parmValue;
                            }
                            else
                            {
                                procRow["prday"] = DBNull.Value;
                            }
                            procsDt.Rows.Add(procRow);
                        }
                    }

                    // all diagnoses
                    for (int i = 1; i <= global.MAXDIAGS; i++)
                    {
                        // Diagnoses follow the same pattern, with poa taken from the paired POA
                        // column of the same slot.
                        if ((this.diagCols[i] != null) && (this.diagCols[i].myStr != null))
                        {
                            DataRow diagRow = diagsDt.NewRow();
                            diagRow["row_number"] = row_number;
                            diagRow["num"] = i;
                            diagRow["code"] = this.diagCols[i].myStr;
                            if (this.diagPOACols[i] != null)
                            {
                                diagRow["poa"] = this.diagPOACols[i].parmValue;
                            }
                            else
                            {
                                diagRow["poa"] = DBNull.Value;
                            }
                            diagsDt.Rows.Add(diagRow);
                        }
                    } // end all diagnoses

                    // batch load
                    if (TotalRowsLoaded % global.NumberOfRowsToUpdateAtAtime == 0)
                    {
                        // TotalRowsLoaded is tested before it is raised, so saves follow loaded
                        // rows 1, N+1, 2N+1 and so on: the first row goes alone, then N rows per
                        // batch. Example: with N 1000, saves come after loaded rows 1, 1001 and
                        // 2001.
                        SaveDataToDatabase();
                        // Progress messages follow saves, so their spacing is rounded up to whole
                        // batches.
                        rowsToNextLogMessage -= global.NumberOfRowsToUpdateAtAtime;
                        if (rowsToNextLogMessage <= 0)
                        {

                            global.Logger.LogWithTimeStamp(mainWritten + " rows saved.  (" + DiagsWritten + " diags, " + procsWritten + " procs)", startTime);
                          
                            rowsToNextLogMessage = global.options.NumRowsBetweenLogMessages;
                        }
                    }

                    // Raised only when the DataTables took the row; an exception above skips it,
                    // so the row is not counted as loaded.
                    TotalRowsLoaded++;
                }
                catch (SqlException exp)
                {
                    global.Logger.ShowError(exp);
                }
                catch (Exception exp)
                {
                    global.Logger.ShowError(exp);
                }



                // Update the summary stats
                foreach (Column col in datasetColumns.Values)
                {
                    // The per-column summary runs for every row that got this far, even when its
                    // DataTable insert failed.
                    if (col.hasMapping)
                    {
                        if (col.parmValue == System.DBNull.Value)
                        {
                            // The drg column is counted as null only when msdrgColumn.parmValue is
                            // DBNull.Value; any other column is counted whenever its value is
                            // DBNull.
                            if ((col.databaseColumn != "drg") || (this.msdrgColumn.parmValue == System.DBNull.Value))
                            {
                                col.Null_Value++;
                            }
                        }
                        else if (col.qiDataType.Equals("INTEGER"))
                        {
                            // Tracks the largest and smallest myNum seen in integer columns whose
                            // value is not DBNull.
                            if (col.myNum > col.MaxValueRead)
                            {
                                col.MaxValueRead = col.myNum;
                            }
                            if (col.myNum < col.MinValueRead)
                            {
                                col.MinValueRead = col.myNum;
                            }
                        }
                    }
                }
            }
            catch (SqlException exp)
            {
                global.Logger.ShowError("SQL Error saving row " + row_number + ": " + exp.Message);
                // Only the first 20 row errors dump column values to the log, which keeps the log
                // bounded.
                if (totalExceptions < 20) ShowRowContents();
                totalExceptions++;
            }
            catch (DataException exp)
            {
                global.Logger.ShowError("Data error saving row " + row_number + ": " + exp.Message);
                if (totalExceptions < 20) ShowRowContents();
                totalExceptions++;
            }
        }

        /// <summary>Saves the remaining rows and writes summary stats to database</summary>
        public override void FinishWithFile()
        {

            // save final rows
            try
            {
                // The last partial batch is still in the DataTables and is written here, before
                // the stats.
                global.Logger.Log("Saving remaining rows");
                SaveDataToDatabase();
            }
            catch (SqlException exp)
            {
                global.Logger.ShowError("SQL exception saving remaining rows", exp);
            }
            catch (Exception exp)
            {
                global.Logger.ShowError("Saving remaining rows", exp);
            }


            // write final stats to database
            Status1.Text = "Saving Stats";
            this.WriteStats();
            global.Logger.Log("Saving remaining rows2");

            Status1.Text = "Finished";
            // LoadedRows is what the next run's DeleteDischargeTable reads as the old row count
            // for its chunked delete.
            global.options.LoadedRows = this.TotalRowsLoaded;
            global.options.LoadedInputFilename = global.options.SelectedInputFilename;
            global.options.SaveLoadedFilenameToDatbase(conn);

            // Skipped when setup set CancelPressed.
            if (!CancelPressed)
            {
                global.MainWindow.ShowCurrentFile();
            }

            TimeSpan elapsed = DateTime.Now - startTime;
            double sec = Math.Round(elapsed.TotalSeconds, 2);
            // Computed before the check below; with sec at 0 the double division gives Infinity or
            // NaN without throwing, and the log line is then left out. Example: 12000 rows in 8.5
            // seconds gives 1411.76 per second.
            double perSec = Math.Round((this.TotalRowsLoaded / sec), 2);

            global.DataLoadElapsedSeconds = sec;

            if ((sec > 0) && (this.TotalRowsLoaded > 0))
            {
                global.Logger.Log(this.TotalRowsLoaded + " rows loaded in " + sec + " seconds.  (" + perSec + " per second)");
            }

            global.Logger.LogDbSize(conn, "After Data Load");

            // The grouper library is closed once the file is done.
            if (grouper != null)
                grouper.Close();

            // In batch mode the screen closes itself with the wizard's next result instead of
            // waiting for the user.
            if (global.BatchMode == true)
            {
                this.DialogResult = Wizard.NextResult;
                this.Close();
            }
        }

        /// <summary>Update the screen stats, such as number rows read and number rows written to database so far</summary>
        public override void UpdateStatsDisplay(long numrows)
        {
            // Percent loaded is loaded divided by loaded plus not loaded, formatted with {0:#.#%};
            // the guard on TotalRowsLoaded keeps the denominator above zero. Example: 955 loaded
            // and 45 rejected show 95.5%.
            ShowNotLoaded.Text = totalRowsNotLoaded.ToString();
            ShowLoaded.Text = this.TotalRowsLoaded.ToString("n0");
            if (TotalRowsLoaded > 0)
            {
                ShowPercentLoaded.Text = String.Format("{0:#.#%}", (((double)this.TotalRowsLoaded) / (((double)totalRowsNotLoaded) + ((double)this.TotalRowsLoaded))));
            }

            // Once any database error happens, the count and its caption turn red and stay red.
            if (totalExceptions > 0)
            {
                ShowExceptions.ForeColor = System.Drawing.Color.Red;
                ShowExceptions.Text = totalExceptions.ToString();
                ExceptionsLabel.ForeColor = System.Drawing.Color.Red;
            }
        }


        /// <summary>Writes the error counters to the database.  Called after all rows are loaded.</summary>

        protected void WriteStats()
        {

            // Runs WriteColumnStats, deletes this pass's old rows from dataset_column_errors, then
            // inserts file totals, per-column messages and grouper totals. The parameter objects
            // are created once and reused, with only their Values changed between ExecuteNonQuery
            // calls.
            try
            {
                global.options.LoadedRows = TotalRowsLoaded;

                SqlParameter target_col = new SqlParameter("@target_column", SqlDbType.VarChar, 50);
                SqlParameter pass = new SqlParameter("@pass", SqlDbType.SmallInt);
                SqlParameter severity = new SqlParameter("@severity", SqlDbType.SmallInt);
                SqlParameter numrows = new SqlParameter("@num_rows", SqlDbType.Int);
                SqlParameter message = new SqlParameter("@message", SqlDbType.VarChar, 100);
                SqlParameter minval = new SqlParameter("@min_val", SqlDbType.Int);
                SqlParameter maxval = new SqlParameter("@max_val", SqlDbType.Int);
                SqlParameter null_rows = new SqlParameter("@null_rows", SqlDbType.Int);
                SqlParameter total_bad_rows = new SqlParameter("@total_bad_rows", SqlDbType.Int);

                pass.Value = global.DataLoadPass;

                WriteColumnStats(conn, global.DataLoadPass);
                SqlCommand cmd;
                // A SqlParameter can belong to only one command's collection at a time, so pass is
                // cleared from the delete command before it is added to the insert command.
                cmd = new SqlCommand("DELETE dataset_column_errors WHERE pass = @pass", conn);
                cmd.Parameters.Add(pass);
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();

                string query = "INSERT INTO dataset_column_errors" +
                    " (target_column, pass, severity, num_rows, message)" +
                    " VALUES (@target_column, @pass, @severity, @num_rows, @message)";

                cmd.Parameters.Clear();
                cmd = new SqlCommand(query, conn);

                cmd.Parameters.Add(target_col);
                cmd.Parameters.Add(pass);
                cmd.Parameters.Add(severity);
                cmd.Parameters.Add(numrows);
                cmd.Parameters.Add(message);

                // Severities written here: 0 for totals, special characters and crosswalk info; 1
                // for row exclusions, database errors and grouper messages; 2 for values blanked
                // or shortened; 3 for warnings.
                severity.Value = 0;
                target_col.Value = System.DBNull.Value;//blank for these totals
                message.Value = "Total Rows Loaded";
                numrows.Value = TotalRowsLoaded;
                cmd.ExecuteNonQuery();

                message.Value = "Total Rows Excluded";
                // Example: 1000 parsed rows with 970 loaded give 30 excluded.
                numrows.Value = (TotalRowsParsed - TotalRowsLoaded);
                cmd.ExecuteNonQuery();

                message.Value = "Number of variables per record";
                numrows.Value = columns.Length;
                cmd.ExecuteNonQuery();

                // Lines for malformed rows are written only when such rows occurred, and the
                // message includes the expected column count.
                if (RowsWithTooManyValues > 0)
                {
                    message.Value = "Records with extra values (more than " + columns.Length + ")";
                    numrows.Value = RowsWithTooManyValues;
                    cmd.ExecuteNonQuery();
                }

                if (RowsWithTooFewValues > 0)
                {
                    message.Value = "Records with missing values (less than " + columns.Length + ")";
                    numrows.Value = RowsWithTooFewValues;
                    cmd.ExecuteNonQuery();
                }

                severity.Value = 1;
                if (totalExceptions > 0)
                {
                    message.Value = "Records not loaded due to database errors";
                    numrows.Value = totalExceptions;
                    cmd.ExecuteNonQuery();
                }

                //Messages for entire columns
                for (int i = 0; i < columns.Length; i++)
                {
                    // Messages are written only for mapped columns; target_col is set once per
                    // column, and each counter above zero writes one row.
                    if (this.columns[i].hasMapping)
                    {
                        Column col;
                        col = columns[i];

                        target_col.Value = col.targetColumn;
                        severity.Value = 0;
                        if (col.SpecialCharacter_Found_In_String > 0)
                        {
                            message.Value = "Special character not expected - set to missing";
                            numrows.Value = col.SpecialCharacter_Found_In_String;
                            cmd.ExecuteNonQuery();
                        }


                        severity.Value = 1;
                        if (col.Exclude_Due_To_Empty_Required_Value > 0)
                        {
                            message.Value = "Required field empty - Rows not loaded";
                            numrows.Value = col.Exclude_Due_To_Empty_Required_Value;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Exclude_Due_To_Nonnumeric_Required_Value > 0)
                        {
                            message.Value = "Required numeric value is not a valid integer - Rows not loaded";
                            numrows.Value = col.Exclude_Due_To_Nonnumeric_Required_Value;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Exclude_Due_To_Int_Value_Less_Than_Min > 0)
                        {
                            message.Value = "Required numeric value less than " + col.minAllowedValue + " - Rows not loaded";
                            numrows.Value = col.Exclude_Due_To_Int_Value_Less_Than_Min;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Exclude_Due_To_Int_Value_Greater_Than_Max > 0)
                        {
                            message.Value = "Required numeric value greater than " + col.maxAllowedValue + " - Rows not loaded";
                            numrows.Value = col.Exclude_Due_To_Int_Value_Greater_Than_Max;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Exclude_Due_To_DateFormat > 0)
                        {
                            message.Value = "Date format error in required column - Rows not loaded";
                            numrows.Value = col.Exclude_Due_To_DateFormat;
                            cmd.ExecuteNonQuery();
                        }

                        severity.Value = 2;
                        if (col.Null_Due_To_Nonnumeric_Value > 0)
                        {
                            message.Value = "Numeric value is not a valid integer - changed to blank";
                            numrows.Value = col.Null_Due_To_Nonnumeric_Value;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Null_Due_To_No_Mapping > 0)
                        {
                            // POA columns, found with the same "Present on Admission" prefix test
                            // as in ProcessRow, get their own message for values the recoding
                            // blanked.
                            if (col.targetColumn.Length > 20 && col.targetColumn.Substring(0, 20) == "Present on Admission")
                            {
                                message.Value = "Invalid POA code - changed to blank";
                                numrows.Value = col.Null_Due_To_No_Mapping;
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                message.Value = "Input value has no mapping defined - changed to blank";
                                numrows.Value = col.Null_Due_To_No_Mapping;
                                cmd.ExecuteNonQuery();
                            }
                        }

                        if (col.Null_Due_To_Int_Value_Less_Than_Min > 0)
                        {
                            message.Value = "Value less than minimum (" + col.minAllowedValue + ") - changed to a blank";
                            numrows.Value = col.Null_Due_To_Int_Value_Less_Than_Min;
                            cmd.ExecuteNonQuery();
                        }

                        // The MS-DRG maximum counter is reported along with the drg column but
                        // under msdrgColumn's target name, and target_col is then restored for the
                        // remaining messages.
                        if (col.databaseColumn == "drg" && this.msdrgColumn.Null_Due_To_Int_Value_Greater_Than_Max > 0)
                        {
                            message.Value = "Value greater than max (" + this.msdrgColumn.maxAllowedValue + ") - changed to a blank";
                            numrows.Value = msdrgColumn.Null_Due_To_Int_Value_Greater_Than_Max;
                            target_col.Value = msdrgColumn.targetColumn;
                            cmd.ExecuteNonQuery();
                            target_col.Value = col.targetColumn;
                        }

                        if (col.Null_Due_To_Int_Value_Greater_Than_Max > 0)
                        {
                            message.Value = "Value greater than max (" + col.maxAllowedValue + ") - changed to a blank";
                            numrows.Value = col.Null_Due_To_Int_Value_Greater_Than_Max;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Null_Due_To_DateFormat > 0)
                        {
                            message.Value = "Date format error in required column. - changed to a blank";
                            numrows.Value = col.Null_Due_To_DateFormat;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Truncated_Due_To_Data_length > 0)
                        {
                            message.Value = "String value over than " + col.maxStringLength + " characters has been shortened";
                            numrows.Value = col.Truncated_Due_To_Data_length;
                            cmd.ExecuteNonQuery();
                        }


                        severity.Value = 3;
                        if (col.String_Less_Than_Min_Length > 0)
                        {
                            message.Value = "String value less than " + col.minStringLength + " characters";
                            numrows.Value = col.String_Less_Than_Min_Length;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Found_Decimal_In_Value > 0)
                        {
                            message.Value = "Unexpected decimal point found";
                            numrows.Value = col.Found_Decimal_In_Value;
                            cmd.ExecuteNonQuery();
                        }


                        if (col.Count_of_Null_With_NonNull_Predecesssors > 0)
                        {
                            // indexOfOtherColumnToCheckOnNotNull indexes columns and names the
                            // column that was expected to have a value.
                            message.Value = "Column has a value, but '" + columns[col.indexOfOtherColumnToCheckOnNotNull].targetColumn + "' column does not (warning)";
                            numrows.Value = col.Count_of_Null_With_NonNull_Predecesssors;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Quote_Character_Found_In_String > 0)
                        {
                            message.Value = "Doublequote character (\") found in string";
                            numrows.Value = col.Quote_Character_Found_In_String;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Count_of_On_Null_Warnings > 0)
                        {
                            message.Value = "Null value not expected (warning)";
                            numrows.Value = col.Count_of_On_Null_Warnings;
                            cmd.ExecuteNonQuery();
                        }

                        // Written without a row count because it describes the column as a whole.
                        if (col.Failed_To_Find_At_Least_One_Leading_Zero && col.Has_Some_Values)
                        {
                            message.Value = "Column of ICD-9-CM codes does not have any leading zeros (warning)";
                            numrows.Value = DBNull.Value;
                            cmd.ExecuteNonQuery();
                        }

                        severity.Value = 0;
                        // isEnumType gates the crosswalk messages, which are written at severity
                        // 0.
                        if (col.isEnumType)
                        {
                            if (col.Null_Due_To_Mapping > 0)
                            {
                                message.Value = "Value mapped to null based on crosswalk (info)";
                                numrows.Value = col.Null_Due_To_Mapping;
                                cmd.ExecuteNonQuery();
                            }

                            if (col.Exclude_Due_To_Mapping > 0)
                            {
                                message.Value = "Rows excluded because the value a crosswalk selection";
                                numrows.Value = col.Exclude_Due_To_Mapping;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }

                // output Grouper library messages and count totals
                if (UseAPRDRG)
                {
                    // Each grouper error text becomes its own message with its count, filed under
                    // the target "APR-DRG".
                    severity.Value = 1;
                    target_col.Value = "APR-DRG";
                    Hashtable totals = grouper.GetErrorTotals();
                    foreach (string key in totals.Keys)
                    {
                        message.Value = key;
                        numrows.Value = (int)totals[key];
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException exp)
            {
                // A SQL failure stops the remaining inserts; rows already inserted stay.
                global.Logger.ShowError(exp);
            }
        }


        /// <summary>Running a delete query</summary>
        /// <returns>True on success, false on failure</returns>
        private bool RunDeleteQuery(SqlConnection conn, String msg, String query)
        {
            // Opens the connection if needed, then runs one statement; both steps log and return
            // false on failure instead of throwing, so a caller can go on to its next statement.
            try
            {
                Status1.Text = msg;
                this.Spin();

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
            }
            catch (SqlException exp)
            {
                global.Logger.ShowError("SQL Exception opening connection for " + msg, exp);
                return false;
            }
            catch (Exception exp)
            {
                global.Logger.ShowError("Opening SQL connection for " + msg, exp);
                return false;
            }

            try
            {
                Status1.Text = msg;

                SqlCommand cmd = new SqlCommand(query, conn);
                // Uses QueryLongTimeout in place of SqlCommand's default 30-second timeout.
                cmd.CommandTimeout = global.options.QueryLongTimeout;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (SqlException exp)
            {
                global.Logger.ShowError(msg, exp);
                return false;
            }
            catch (Exception exp)
            {
                global.Logger.ShowError(msg, exp);
                return false;
            }
        }


        /// <summary>Delete existing discharge tables before load</summary>
        protected void DeleteDischargeTable(SqlConnection conn)
        {

            // The old row count comes from LoadedRows as the previous load recorded it. Before
            // deleting, LoadedRows is set to -1 and the filename cleared, so a later run that
            // reads -1 skips the chunk loop and relies on the final DELETE for everything.
            try
            {
                // delete existing data ---------------

                Status1.Text = "Counting Old Records";

                int rows, approxOldRows;

                approxOldRows = rows = global.options.LoadedRows;
                string rowCountApprox = "unknown";
                global.options.LoadedRows = -1; // special code to indicate running delete
                global.options.LoadedInputFilename = null;
                global.options.SaveLoadedFilenameToDatbase(conn);
                global.MainWindow.ShowCurrentFile();

                rowCountApprox = approxOldRows + " (approx)";

                // Clear aggregated numerator and denominator counts
                // these need to be reset or the columns for a denominator always read -1 on the Quarterly Summary Report screen


                // Delete procedures --------------

                Status1.Text = "Deleting Old Data";

                global.options.ClearLoadedFilename(conn);

                global.Logger.Log("Deleting discharge procedure and diagnosis tables");
                // Each call's result is ignored, so a failing statement is logged and the next one
                // still runs.
                RunDeleteQuery(conn, "Clear Indicator Tallies", "UPDATE indicators SET total_denominator = null, total_numerator = null");
                RunDeleteQuery(conn, "Delete discharge procedures", "TRUNCATE TABLE discharge_procedures");
                RunDeleteQuery(conn, "Delete discharge patient ID table", "TRUNCATE TABLE discharge_patient_id");
                RunDeleteQuery(conn, "Delete discharge procedures", "TRUNCATE TABLE discharge_diagnoses");
                RunDeleteQuery(conn, "Delete discharge temp table 1", "TRUNCATE TABLE sum_discharge_temp");
                RunDeleteQuery(conn, "Delete discharge temp table 2", "TRUNCATE TABLE sum_discharge_temp_2");

                global.Logger.Log("Deleting discharge expected rates");

                // delete expected -------------
                RunDeleteQuery(conn, "Delete old expected rates", "TRUNCATE TABLE discharge_expected");

                // handle discharges in many passes to prevent the delete from getting too big from log file
                int numRowsDeleted = 0;
                global.Logger.Log("Deleting discharge table");

                // Each pass deletes rows numbered below the running total. Example: with 250000
                // old rows and 100000 per pass, passes delete row_number below 100000 and then
                // below 200000, and the final DELETE takes the rest.
                while (numRowsDeleted + global.numRowsToDeleteAtATime < rows)
                {
                    numRowsDeleted += global.numRowsToDeleteAtATime;
                    string query = "DELETE discharge_main WHERE row_number < " + numRowsDeleted;
                    RunDeleteQuery(conn, "Delete discharges", query);
                    Status2.Text = numRowsDeleted + " / " + rowCountApprox;
                    this.Refresh();
                }

                // Always runs, removing whatever the chunks left, which is everything when the old
                // count is small, unknown or -1.
                RunDeleteQuery(conn, "Delete Remaining Rows", "DELETE discharge_main");
                Status2.Text = "-";


                // Delete appropriate area level summary rows
                global.Logger.Log("Deleting area summary");
                RunDeleteQuery(conn, "Delete Area Den", "TRUNCATE TABLE sum_area_w_denominator");
                RunDeleteQuery(conn, "Delete Area Num", "TRUNCATE TABLE sum_area_numerator");
                RunDeleteQuery(conn, "Delete Area Keys", "DELETE sum_area_keys");

                // Delete appropriate provider level summary rows
                global.Logger.Log("Deleting provider summary");
                RunDeleteQuery(conn, "Delete Provider Den", "TRUNCATE TABLE sum_provider_w_denominator");
                RunDeleteQuery(conn, "Delete Provider Num", "TRUNCATE TABLE sum_provider_numerator");
                RunDeleteQuery(conn, "Delete Provider Keys", "DELETE sum_provider_keys");

                Status1.Text = "-";
            }
            catch (SqlException exp)
            {
                global.Logger.ShowError(exp);
            }
        }


        /// <summary>Shows all the columns of a row for debugging</summary>
        private void ShowRowContents()
        {
            // Lists databaseColumn=parmValue for every input column, padded to 20 characters, five
            // to a log line, showing the values left by the row that failed.
            String str = "";
            int num = 0;
            foreach (Column col in columns)
            {
                string value;
                value = (col.databaseColumn + "=" + col.parmValue.ToString());

                num++;
                str += value.PadRight(20, ' ');
                if ((num % 5) == 0)
                    str += "\n";
            }

            global.Logger.Log(str);

        }

        /// <summary>Writes a simple listing of all column mapping details to the status box</summary>
        private void ShowInputMapping(Column[] columns)
        {
            // Logs each input column as number:heading -> target, three to a line using the tab
            // stops set here, then lists the dataset variables that no input column maps to,
            // sorted by name.
            global.Logger.LogHeading("Input Column Mapping");
            global.Logger.Log("Column Number : Heading -> Target");
            int[] tabs = { 10, 220, 440 };
            global.Logger.SetTabs(tabs);

            String str = "";

            int countr;
            for (countr = 0; countr < columns.Length; countr++)
            {
                Column col;
                col = columns[countr];

                // clean heading
                String colTitle = (countr + 1) + ":" + col.sourceColumnHeading;
                // Headings are cut to 22 characters: longer titles keep 19 and get "...". Example:
                // "12:PRINCIPAL_DIAGNOSIS" (22 characters) stays, while
                // "12:PRINCIPAL_DIAGNOSIS_CODE" becomes "12:PRINCIPAL_DIAGNO...".
                if (colTitle.Length > 22)
                {
                    colTitle = colTitle.Remove(19) + "...";
                }
                str = str + "\t" + colTitle + " -> " + (columns[countr].hasMapping ? columns[countr].targetColumn : "Not Used");

                if ((countr % 3) == 2) // three columns per line
                {
                    global.Logger.Log(str);
                    str = "";

                }
            }

            // Writes the last partial line; when the column count is a multiple of three this
            // writes an empty line.
            global.Logger.Log(str);

            global.Logger.LogHeading("Variables with no input:");
            str = "\t";
            int unmappedCount = 0;

            // The keys are copied into an array and sorted so the unmapped variables are listed by
            // name.
            String[] sortedColumnKeys = new String[datasetColumns.Keys.Count];

            countr = 0;
            foreach (String key in datasetColumns.Keys)
            {
                sortedColumnKeys[countr++] = key;
            }
            Array.Sort(sortedColumnKeys);

            for (countr = 0; countr < sortedColumnKeys.Length; countr++)
            {
                String key = sortedColumnKeys[countr];
                Column col = (Column)datasetColumns[key];

                if (!col.hasMapping)
                {
                    str = str + key + ",   ";
                    unmappedCount++;
                    // The first line ends after the fifth key and later lines after every sixth,
                    // because unmappedCount starts at 1.
                    if ((unmappedCount % 6) == 5)
                    {
                        global.Logger.Log(str);
                        str = "\t";
                    }
                }



            }

            global.Logger.Log(str);
        }

        #endregion
        /// <summary>
        /// metheod created for Visual studio  'design mode'
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadedLabel = new System.Windows.Forms.Label();
            this.NotLoadedLabel = new System.Windows.Forms.Label();
            this.PercentLoadedLabel = new System.Windows.Forms.Label();
            this.ExceptionsLabel = new System.Windows.Forms.Label();
            this.ShowLoaded = new System.Windows.Forms.Label();
            this.ShowNotLoaded = new System.Windows.Forms.Label();
            this.ShowPercentLoaded = new System.Windows.Forms.Label();
            this.ShowExceptions = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.WarningsBox.SuspendLayout();
            // 
            // FileSizeDisplayLabel
            // 
            this.FileSizeDisplayLabel.Name = "FileSizeDisplayLabel";
            // 
            // RecordsReadLabel
            // 
            this.RecordsReadLabel.Name = "RecordsReadLabel";
            // 
            // FileSizeDisplay
            // 
            this.FileSizeDisplay.Name = "FileSizeDisplay";
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.Name = "ProgressLabel";
            // 
            // RecordsRead
            // 
            this.RecordsRead.Name = "RecordsRead";
            // 
            // TitleLabel
            // 
            this.TitleLabel.Name = "TitleLabel";
            // 
            // WarningsBox
            // 
            this.WarningsBox.Controls.Add(this.label1);
            this.WarningsBox.Controls.Add(this.ShowExceptions);
            this.WarningsBox.Controls.Add(this.ShowPercentLoaded);
            this.WarningsBox.Controls.Add(this.ShowNotLoaded);
            this.WarningsBox.Controls.Add(this.ShowLoaded);
            this.WarningsBox.Controls.Add(this.ExceptionsLabel);
            this.WarningsBox.Controls.Add(this.PercentLoadedLabel);
            this.WarningsBox.Controls.Add(this.NotLoadedLabel);
            this.WarningsBox.Controls.Add(this.LoadedLabel);
            this.WarningsBox.Name = "WarningsBox";
            this.WarningsBox.Size = new System.Drawing.Size(344, 168);
            // 
            // WorkingSpinner
            // 
            this.WorkingSpinner.Name = "WorkingSpinner";
            // 
            // Status1
            // 
            this.Status1.Name = "Status1";
            // 
            // Status2
            // 
            this.Status2.Name = "Status2";
            // 
            // FilenameLabel
            // 
            this.FilenameLabel.Name = "FilenameLabel";
            // 
            // FilenameDisplay
            // 
            this.FilenameDisplay.Name = "FilenameDisplay";
            // 
            // WhatIsThisScreenFor
            // 
            this.WhatIsThisScreenFor.Name = "WhatIsThisScreenFor";
            // 
            // WorkArea
            // 
            this.WorkArea.DockPadding.All = 46;
            this.WorkArea.Name = "WorkArea";
            // 
            // Buttons
            // 
            this.Buttons.Name = "Buttons";
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Name = "ProgressPanel";
            // 
            // Banner
            // 
            this.Banner.Name = "Banner";
            // 
            // LoadedLabel
            // 
            this.LoadedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LoadedLabel.ForeColor = System.Drawing.Color.Black;
            this.LoadedLabel.Location = new System.Drawing.Point(24, 24);
            this.LoadedLabel.Name = "LoadedLabel";
            this.LoadedLabel.Size = new System.Drawing.Size(136, 23);
            this.LoadedLabel.TabIndex = 0;
            this.LoadedLabel.Text = "Records Loaded:";
            // 
            // NotLoadedLabel
            // 
            this.NotLoadedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NotLoadedLabel.ForeColor = System.Drawing.Color.Black;
            this.NotLoadedLabel.Location = new System.Drawing.Point(24, 48);
            this.NotLoadedLabel.Name = "NotLoadedLabel";
            this.NotLoadedLabel.Size = new System.Drawing.Size(136, 23);
            this.NotLoadedLabel.TabIndex = 1;
            this.NotLoadedLabel.Text = "Records Not Loaded:";
            // 
            // PercentLoadedLabel
            // 
            this.PercentLoadedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PercentLoadedLabel.ForeColor = System.Drawing.Color.Black;
            this.PercentLoadedLabel.Location = new System.Drawing.Point(24, 72);
            this.PercentLoadedLabel.Name = "PercentLoadedLabel";
            this.PercentLoadedLabel.Size = new System.Drawing.Size(136, 23);
            this.PercentLoadedLabel.TabIndex = 2;
            this.PercentLoadedLabel.Text = "Percent Loaded:";
            // 
            // ExceptionsLabel
            // 
            this.ExceptionsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExceptionsLabel.ForeColor = System.Drawing.Color.Black;
            this.ExceptionsLabel.Location = new System.Drawing.Point(24, 120);
            this.ExceptionsLabel.Name = "ExceptionsLabel";
            this.ExceptionsLabel.Size = new System.Drawing.Size(160, 23);
            this.ExceptionsLabel.TabIndex = 3;
            this.ExceptionsLabel.Text = "Database Error Messages:";
            // 
            // ShowLoaded
            // 
            this.ShowLoaded.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowLoaded.ForeColor = System.Drawing.Color.Black;
            this.ShowLoaded.Location = new System.Drawing.Point(184, 24);
            this.ShowLoaded.Name = "ShowLoaded";
            this.ShowLoaded.Size = new System.Drawing.Size(136, 23);
            this.ShowLoaded.TabIndex = 4;
            this.ShowLoaded.Text = "-";
            this.ShowLoaded.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ShowNotLoaded
            // 
            this.ShowNotLoaded.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowNotLoaded.ForeColor = System.Drawing.Color.Black;
            this.ShowNotLoaded.Location = new System.Drawing.Point(184, 48);
            this.ShowNotLoaded.Name = "ShowNotLoaded";
            this.ShowNotLoaded.Size = new System.Drawing.Size(136, 23);
            this.ShowNotLoaded.TabIndex = 5;
            this.ShowNotLoaded.Text = "-";
            this.ShowNotLoaded.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ShowPercentLoaded
            // 
            this.ShowPercentLoaded.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowPercentLoaded.ForeColor = System.Drawing.Color.Black;
            this.ShowPercentLoaded.Location = new System.Drawing.Point(184, 69);
            this.ShowPercentLoaded.Name = "ShowPercentLoaded";
            this.ShowPercentLoaded.Size = new System.Drawing.Size(136, 23);
            this.ShowPercentLoaded.TabIndex = 6;
            this.ShowPercentLoaded.Text = "-";
            this.ShowPercentLoaded.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ShowExceptions
            // 
            this.ShowExceptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowExceptions.ForeColor = System.Drawing.Color.Black;
            this.ShowExceptions.Location = new System.Drawing.Point(184, 120);
            this.ShowExceptions.Name = "ShowExceptions";
            this.ShowExceptions.Size = new System.Drawing.Size(136, 23);
            this.ShowExceptions.TabIndex = 7;
            this.ShowExceptions.Text = "-";
            this.ShowExceptions.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(24, 136);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(160, 23);
            this.label1.TabIndex = 8;
            this.label1.Text = "(see QI log)";
            // 
            // WDataLoad
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(762, 552);
            this.Name = "WDataLoad";
            this.WarningsBox.ResumeLayout(false);

        }
    }
}
