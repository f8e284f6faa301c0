/*
 * Exports the loaded discharge data from SQL Server tables to a CSV file, and saves the current
 * column mapping to a mapping file, from one wizard screen. The constructor loads the export check
 * boxes from global.options and probes the database to turn off choices that have no data. A save
 * button copies the boxes back into global.options, and RunSave then starts SaveQIDFile on a
 * worker thread. That method builds a heading line and four row_number-ordered queries from the
 * options, then merges their readers into one CSV line per discharge. Every control change made by
 * the worker goes through OnScreen, and the string constructor skips the choices, saves on Load,
 * then closes the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

using System.IO;
using System.Threading;

using CPHRE.DataApplicationBlock;

namespace QUALANIX
{
    /// <summary>
    /// Wizard screen that uses the inherited helpPage, Buttons, CancelPressed and CalledFromWizard
    /// members. The export reads its choices mostly from global.options, so a button-started save
    /// must copy the boxes there with GetCheckBoxes before the worker runs.
    /// </summary>
    public class WSaveData : GWizardScreen
    {
        private System.Windows.Forms.Label Instructions;
        private System.Windows.Forms.Button BrowseDataBtn;
        private System.Windows.Forms.Button BrowseMappingBtn;
        private System.Windows.Forms.SaveFileDialog QIDFileBrowser;
        private System.Windows.Forms.SaveFileDialog MappingFileBrowser;
        private System.Windows.Forms.Label DataSaved;
        private System.Windows.Forms.Label MappingSaved;
        private System.Windows.Forms.Label SaveMappingLabel;
        private System.Windows.Forms.Label SaveDataLabel;
        private System.Windows.Forms.Label MappingInstructions;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Each Include box mirrors one Export option in global.options: the constructor loads it
        /// from there, and GetCheckBoxes writes it back.
        /// </summary>
        private System.Windows.Forms.CheckBox IncludeIndicators;
        private System.Windows.Forms.CheckBox IncludeComorbidities;
        private System.Windows.Forms.CheckBox IncludeExpectedRates;
        private System.Windows.Forms.CheckBox IncludeDischargeData;
        private System.Windows.Forms.CheckBox IncludeProcAndDiag;
        private System.Windows.Forms.CheckBox IncludePOA;
        private System.Windows.Forms.Label Windowtitle;
        /// <summary>
        /// The two radio buttons pick the MappingType that BrowseMappingBtn_Click stores before
        /// saving; the constructor may disable one of them, depending on the source file.
        /// </summary>
        private System.Windows.Forms.RadioButton ByPosition;
        private System.Windows.Forms.RadioButton ByName;
        private System.Windows.Forms.Label SelectItemsLabel;
        private System.Windows.Forms.CheckBox IncludePatientId;
        private System.Windows.Forms.CheckBox IncludeTempFlags;
        private System.Windows.Forms.CheckBox IncludePOAs;
        /// <summary>
        /// Hidden and disabled by CheckDatabaseToEnableSettings when sample_discharges has no rows.
        /// </summary>
        private System.Windows.Forms.Button SaveOnlySampledCasesBtn;

        /// <summary>
        /// Set only by the string constructor; it makes the worker's final step set
        /// DialogResult.Yes and close the form.
        /// </summary>
        private bool ExitAfterSave;
        /// <summary>
        /// Target CSV path, set by the string constructor or by a save dialog before RunSave, and
        /// read by the worker thread.
        /// </summary>
        private string filename;
        /// <summary>
        /// Set true only by the sampled-cases button and forced false by the database probe; when
        /// true, SaveQIDFile adds a sample_id column and joins every query to sample_discharges.
        /// </summary>
        private bool saveOnlySampledCases;

        //******************** Standard stuff
        public WSaveData()
        {
            // This call is required by the Win Form Designer.
            InitializeComponent();

            // Add own initialization here
            helpPage = Help.Save_Data_and_Mapping;

            // With no loaded file, both save buttons are disabled and the constructor returns
            // early, skipping the mapping radio defaults and the POA mapping check below, so those
            // controls keep their designer state.
            if (global.options.LoadedInputFilename == null)
            {
                MessageBox.Show("You don't have any data loaded.");
                BrowseDataBtn.Enabled = false;
                BrowseMappingBtn.Enabled = false;
                return;
            }
            else
            {
                IncludeComorbidities.Checked = global.options.ExportComorbidities;
                IncludeDischargeData.Checked = global.options.ExportDischargeData;
                IncludeExpectedRates.Checked = global.options.ExportExpectedRates;
                // Checked raises CheckedChanged only when the value changes. Because indicators
                // are set after expected rates, turning indicators off here runs
                // IncludeIndicators_CheckedChanged, which clears and disables expected rates
                // whatever the stored option says.
                IncludeIndicators.Checked = global.options.ExportIndicatorFlags;
                IncludePOAs.Checked = global.options.ExportPOAFlags;
                // The designer leaves this box checked, so a stored false raises
                // IncludeProcAndDiag_CheckedChanged, which clears and disables IncludePOA.
                IncludeProcAndDiag.Checked = global.options.ExportProcsAndDiags;

                if (!global.options.ExportProcsAndDiags)
                {
                    global.options.ExportPOA = false;
                    IncludePOA.Enabled = false;
                }
                else
                {
                    IncludePOA.Enabled = true;
                }
                IncludePOA.Checked = global.options.ExportPOA;

                IncludePatientId.Checked = global.options.ExportPatientId;
                IncludeTempFlags.Checked = global.options.ExportTempFlags;

                // Runs after the boxes are loaded, so a missing-data result here overrides the
                // stored patient ID option.
                CheckDatabaseToEnableSettings();
            }

            // To default to the current mapping:
            FileType currentFileType;
            // Without a current mapping, headings are assumed present and the type defaults to
            // ByPosition, so only the file type taken from the file name can change the choice
            // below.
            bool currHasColumnHeadings = true;
            MappingType currentMappingType = MappingType.ByPosition;

            if (global.CurrentMapping != null)
            {
                currentFileType = global.CurrentMapping.FileType;
                currHasColumnHeadings = global.CurrentMapping.firstRowIsColumnHeadings;
                currentMappingType = global.CurrentMapping.MappingType;
            }
            else
            {
                currentFileType = Mapping.GetFileType(global.options.LoadedInputFilename);
            }

            // Checked in this order. An Access source always maps by name, with by position
            // disabled. A source without a heading row maps by position only. Any other source
            // follows the current mapping type, with by position as the default.
            if (currentFileType == FileType.MSAccess)
            {
                ByPosition.Enabled = false;
                ByName.Checked = true;
            }
            else if (currHasColumnHeadings == false)
            {
                ByName.Enabled = false;
                ByPosition.Checked = true;
            }
            else if (currentMappingType == MappingType.ByName)
            {
                ByName.Checked = true;
            }
            else
            {
                ByPosition.Checked = true;
            }

            // The ErrorProvider serves as a non-blinking information marker: its icon is the
            // system information icon, redrawn bicubic at the small icon size.
            ErrorProvider warnYes = new ErrorProvider();
            warnYes.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            using (Bitmap bitmapYes = new Bitmap( SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmapYes))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(SystemIcons.Information.ToBitmap(), new Rectangle(Point.Empty, SystemInformation.SmallIconSize));
                }
                // The icon handle is taken from the bitmap inside the using block, before the
                // bitmap is disposed.
                warnYes.Icon = Icon.FromHandle(bitmapYes.GetHicon());
            }
            if (!global.isPOAMapped())
            {
                IncludePOA.CheckState = System.Windows.Forms.CheckState.Unchecked;
                IncludePOA.Enabled = false;
                warnYes.SetError(IncludePOA, "No source columns were mapped \nto 'Present on Admission' target column");
            }

        }

        /// <summary>
        /// Opens one connection and runs two TOP 1 probes. No row, or a NULL row_number, in
        /// discharge_patient_id turns the patient ID option off. The same result in
        /// sample_discharges hides the sampled-cases button and clears saveOnlySampledCases. Errors
        /// are shown but not rethrown, so the constructor continues and those controls keep their
        /// state. The connection is closed in finally whether or not a probe failed.
        /// </summary>
        private void CheckDatabaseToEnableSettings()
        {
            SqlConnection conn = null;
            string tsql = null;

            try
            {
                //open connection using current config setting 
                conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                conn.Open();

                //Check for patient identifiers
                tsql = "SELECT top 1 row_number FROM discharge_patient_id";
                var cmd = new SqlCommand(tsql, conn); 
                var result = cmd.ExecuteScalar();
                // If no data, result will be null or DBNull.  Disable the checkbox if this is the case.
                if (result == null || result == DBNull.Value)
                {
                    global.Logger.Log("There is no patient id data.");
                    IncludePatientId.Enabled = false;
                    IncludePatientId.Checked = false;
                }

                //Since sampled data is processed in its own separate table we need to
                //make sure there is data (rows of data) in the sample_discharges table. 
                //If there is not data then hide the button to save only the sampled cases.
                tsql = "SELECT top 1 row_number FROM sample_discharges";
                cmd = new SqlCommand(tsql, conn); 
                result = cmd.ExecuteScalar();

                if (result == null || result == DBNull.Value)
                {
                    SaveOnlySampledCasesBtn.Visible = false;
                    SaveOnlySampledCasesBtn.Enabled = false;
                    saveOnlySampledCases = false;
                }

            }
            catch (SqlException ex)
            {
                // tsql holds whichever of the two probes was assigned last, so the shown query is
                // the one that failed; if Open itself failed, tsql is still null.
                global.Logger.ShowQuery("Check for patient id or sample data", tsql);
                global.Logger.ShowError(ex);
            }
            catch (Exception ex)
            {
                global.Logger.ShowError(ex);
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }

        }//end CheckDatabaseToEnableSettings

        /// <summary>
        /// Once a save starts, the option boxes and both data save buttons are hidden, so the
        /// choices can't change and a second save can't start while the worker runs. The mapping
        /// controls stay visible.
        /// </summary>
        private void HideCheckboxes()
        {
            BrowseDataBtn.Visible = false;
            SaveOnlySampledCasesBtn.Visible = false;
            IncludeIndicators.Visible = false;
            IncludeComorbidities.Visible = false;
            IncludeExpectedRates.Visible = false;
            IncludeDischargeData.Visible = false;
            IncludePOAs.Visible = false;
            IncludeProcAndDiag.Visible = false;
            IncludePOA.Visible = false;
            IncludeTempFlags.Visible = false;
            IncludePatientId.Visible = false;
            SelectItemsLabel.Visible = false;
        }//end hide check boxes

        //******************** Constructor that causes it to ONLY save the data file with all info and exit
        public WSaveData(string filename) : this()
        {
            // Runs after the parameterless constructor has loaded the options and probed the
            // database; it hides every mapping and choice control so only the progress label
            // remains.
            BrowseMappingBtn.Visible = false;
            SaveMappingLabel.Visible = false;
            MappingInstructions.Visible = false;
            ByPosition.Visible = false;
            ByName.Visible = false;

            HideCheckboxes();

            this.filename = filename;

            this.ExitAfterSave = true;

            // The save starts when the form's Load event fires, using global.options exactly as
            // loaded, since GetCheckBoxes is never called on this path.
            Load += new EventHandler(RunSave);

            // With CalledFromWizard false, the worker's final step renames Cancel to Close and
            // re-enables Next.
            CalledFromWizard = false;
        }//end constructor that causes it to only save and exit

        // event that prompts running save all with a nice wait bar and stuff.
        private void RunSave(object sender, EventArgs e)
        {
            // The label is shown on the UI thread before the worker starts. RunSave returns at
            // once, and all later progress text arrives through OnScreen from SaveQIDFile.
            DataSaved.Visible = true;
            Thread t = new Thread(new ThreadStart(SaveQIDFile));
            t.Start();
        }//end run save

        /// <summary>
        /// Makes a change to the screen on the screen's own thread, since SaveQIDFile runs on the
        /// worker thread that RunSave starts. InvokeRequired is not asked: Mono raises Load, where
        /// the worker starts, before the form knows its thread, and answers false until then. Once
        /// the form is closed there is no window to invoke on, and the change is made here.
        /// </summary>
        private void OnScreen(MethodInvoker change)
        {
            // EndInvoke on BeginInvoke's result blocks the worker until the UI thread has run the
            // change. A closure that reads fileLine therefore shows the count of that moment,
            // because the row loop can't advance meanwhile.
            if (IsHandleCreated)
                EndInvoke(BeginInvoke(change));
            else
                change();
        }

        //Prompts to get a filename for the QI file to save 
        private void BrowseBtn_Click(object sender, System.EventArgs e)
        {
            QIDFileBrowser.InitialDirectory = global.WorkingDirectory;
            DialogResult browseResult = QIDFileBrowser.ShowDialog();

            // Cancel or an empty file name leaves the screen unchanged and saves nothing.
            if (browseResult != DialogResult.Cancel && !QIDFileBrowser.FileName.Equals(""))
            {
                // The boxes are copied into global.options before they are hidden and before the
                // worker starts, because SaveQIDFile reads the options, not the controls.
                // SaveExportOptionsToDatabase then stores those options.
                GetCheckBoxes();
                HideCheckboxes();

                filename = QIDFileBrowser.FileName;
                global.options.SaveExportOptionsToDatabase();
                RunSave(null, null);
            }
        }//end browse btn click

        /// <summary>
        /// The inverse of the constructor's loading. Every box, including disabled ones, is copied,
        /// so a box cleared by a CheckedChanged handler stores false.
        /// </summary>
        private void GetCheckBoxes()
        {
            //capture check box settings
            global.options.ExportComorbidities = this.IncludeComorbidities.Checked;
            global.options.ExportDischargeData = this.IncludeDischargeData.Checked;
            global.options.ExportExpectedRates = this.IncludeExpectedRates.Checked;
            global.options.ExportIndicatorFlags = this.IncludeIndicators.Checked;
            global.options.ExportPOAFlags = this.IncludePOAs.Checked;
            global.options.ExportProcsAndDiags = this.IncludeProcAndDiag.Checked;
            global.options.ExportPOA = this.IncludePOA.Checked;
            global.options.ExportTempFlags = this.IncludeTempFlags.Checked;
            global.options.ExportPatientId = this.IncludePatientId.Checked;

        }//end get check boxes

        /// <summary>
        /// Same flow as BrowseBtn_Click, but it sets saveOnlySampledCases so the export adds
        /// sample_id and keeps only sampled discharges. Unlike that handler, it does not call
        /// SaveExportOptionsToDatabase.
        /// </summary>
        private void SaveOnlySampledCasesBtn_Click(object sender, EventArgs e)
        {
            QIDFileBrowser.InitialDirectory = global.WorkingDirectory;
            DialogResult browseResult = QIDFileBrowser.ShowDialog();

            if (browseResult != DialogResult.Cancel && !QIDFileBrowser.FileName.Equals(""))
            {
                GetCheckBoxes();
                HideCheckboxes();

                filename = QIDFileBrowser.FileName;
                saveOnlySampledCases = true;
                RunSave(null, null);
            }
        }//end saveOnlySampledCasesBtn_Click

        //compile and save the mapping
        private void BrowseMappingBtn_Click(object sender, System.EventArgs e)
        {
            //Not really sure why this is like this, but apparently if someone doesn't do a normal load,
            //but instead calls a method on this class to load a file, then global.CurrentMapping is null.
            //In this case, just return.
            if (global.CurrentMapping == null)
            {
                MessageBox.Show("Currently, you can only save a mapping file during the same session that you loaded the data.");
                return;
            }


            SqlConnection conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
            conn.Open();

            // Only a by-name save is refused when ColumnsContainUnmappableCharacters reports true;
            // a by-position save goes ahead.
            if (ByName.Checked && global.CurrentMapping.ColumnsContainUnmappableCharacters(conn))
            {
                MessageBox.Show("You cannot save this mapping 'By Name' because some of your columns have a colon (:) character in their names.\nTry saving this mapping 'By Position' instead, or remove the colons from your column names.");
                conn.Close();
                return;
            }

            MappingFileBrowser.InitialDirectory = global.DefaultMappingFileDirectory;

            DialogResult browseResult = MappingFileBrowser.ShowDialog();

            if (browseResult != DialogResult.Cancel && !MappingFileBrowser.FileName.Equals(""))
            {
                string saveFilename = MappingFileBrowser.FileName;

                // The button is hidden and a status shown before SaveMapping runs on this UI
                // thread.
                BrowseMappingBtn.Visible = false;
                MappingSaved.Visible = true;
                MappingSaved.Text = "Saving file...";

                //Set mapping type
                if (ByPosition.Checked)
                    global.CurrentMapping.MappingType = MappingType.ByPosition;
                else
                    global.CurrentMapping.MappingType = MappingType.ByName;
                //end set mapping type.

                global.CurrentMapping.SaveMapping(saveFilename, conn);

                // Reached only after SaveMapping returns. The radios are hidden next, so the saved
                // type can't be changed afterwards on this screen.
                MappingSaved.Text = "Saved QI Mapping to '" + saveFilename + "'";
                
                global.Logger.Log("Saved QI Mapping to " + saveFilename);

                ByPosition.Visible = false;
                ByName.Visible = false;
            }

            conn.Close();
        }

        /// <summary>
        /// Expected rates are allowed only with indicator flags. Unchecking indicators also clears
        /// expected rates, so GetCheckBoxes can't store one without the other.
        /// </summary>
        private void IncludeIndicators_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!IncludeIndicators.Checked)
                IncludeExpectedRates.Checked = false;

            IncludeExpectedRates.Enabled = IncludeIndicators.Checked;
        }

        // Writes the data from the discharge_main table to a CSV file.
        private void SaveQIDFile()
        {
            // Tthe connections must be re-established for each sql call within a given file write.
            // There are four queries and two datareaders, which could be combined into a single operation.
            // Therefore there are four connections to keep the file writing process moving forward efficiently. 
            // Otherwise, errors can occur. This connections can be opened in one procedure call once we are confident.
            SqlConnection mainConn = null;          //gets the data to be written to the output file
            SqlConnection procConn = null;          //gets procedure data (variable length), written to file
            SqlConnection diagConn = null;          //gets diagnosis data (variable length), written to file
            SqlConnection expConn = null;           //gets expected and wtd_num values for each indicator
            StreamWriter wr = null;                 //stream to write data to output file
            // mainFieldStart is the ordinal of key_id in the main select: row_number 0,
            // comorb_flag1 to 3 at 1 to 3, key_id at 4. Every column counted in mainColumnHeadings
            // follows from ordinal 5.
            int mainFieldStart = 4;                 //field number that main fields continue with 
                                                    // Queries assemble the list of fields written to the qid "top qi analysis" file.

            try
            {
                // Builds the heading line and four queries from global.options, then walks the
                // main reader row by row, taking matching procedure, diagnosis and expected rows
                // by row_number. It runs on the worker thread, so every control change goes
                // through OnScreen.
                OnScreen(delegate { DataSaved.Text = "Saving file..."; });

                if (saveOnlySampledCases)
                    global.Logger.Log("Only saving cases selected by the Sampling Tool.");

                // Next stays disabled during the export and is re-enabled only by the final
                // OnScreen block on the success path.
                OnScreen(delegate { Buttons.NextBtn.Enabled = false; });

                // Set up all the connections.
                mainConn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                if (mainConn == null)
                {
                    throw new InvalidProgramException("SqlConnection(mainConn) constructor failed.");
                }

                // Procedure and diagnosis connections are created and opened only for that export.
                // Otherwise they stay null, and the outer finally skips them.
                if (global.options.ExportProcsAndDiags)//need procedure, diagnosis and wtd_num info
                {
                    diagConn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                    if (diagConn == null)
                    {
                        throw new InvalidProgramException("SqlConnection(diagConn) constructor failed.");
                    }

                    procConn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                    if (procConn == null)
                    {
                        throw new InvalidProgramException("SqlConnection(procConn) constructor failed.");
                    }

                    procConn.Open();
                    diagConn.Open();
                }

                //**** Log info about what you are going to do
                global.Logger.LogHeading("\nExporting Data To File");
                global.Logger.Log("\tFilename: " + filename);
                global.Logger.Log("\tRows: " + global.options.LoadedRows);
                global.Logger.Log("\tDischarge Data: " + global.options.ExportDischargeData);
                global.Logger.Log("\tProcedures and Diagnoses: " + global.options.ExportProcsAndDiags);
                global.Logger.Log("\tIndicators: " + global.options.ExportIndicatorFlags);
                global.Logger.Log("\tPOA Flags: " + global.options.ExportPOAFlags);
                global.Logger.Log("\tExpected rates: " + global.options.ExportExpectedRates);
                global.Logger.Log("\tComorbidities: " + global.options.ExportComorbidities);
                global.Logger.Log("\tPatient ID Data: " + global.options.ExportPatientId);
                global.Logger.Log("\tTemp Variables: " + global.options.ExportTempFlags);

                expConn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                if (expConn == null)
                {
                    throw new InvalidProgramException("SqlConnection(expConn) constructor failed.");
                }

                // Without MARS, a SqlConnection carries one open reader at a time. The main,
                // expected, procedure and diagnosis readers stay open together through the row
                // loop, so each one needs its own connection.
                mainConn.Open();
                expConn.Open();

                SqlDataReader mainRdr = null;
                SqlDataReader procRdr = null;
                SqlDataReader diagRdr = null;
                SqlDataReader expRdr = null;
                string exportFieldsStmt = null;
                SqlCommand cmd;
                SqlDataReader rdr;

                // The select starts with five fixed columns, but the headings start with only
                // "Key": row_number and the three comorbidity flags are used internally and never
                // written as columns. mainColumnHeadings counts only the columns added after
                // key_id.
                string mainHeadingSelect = "SELECT discharge_main.row_number, comorb_flag1, comorb_flag2, comorb_flag3, key_id ";
                string columnHeadings = "Key";
                int mainColumnHeadings = 0;

                // sample_id becomes the first counted column, at ordinal 5, under the heading
                // "Sample ID".
                if (saveOnlySampledCases)
                {
                    mainHeadingSelect += ", sample_discharges.sample_id ";
                    mainColumnHeadings++;
                    columnHeadings += ", Sample ID";
                }

                //*** form two separate select statements because we don't want the key field where the tempFlags will be
                if (global.options.ExportDischargeData || global.options.ExportPatientId)
                {
                    // Lists the discharge_main columns other than key_id, which is already at
                    // ordinal 4. When the patient ID box is checked, it also lists the
                    // discharge_patient_id columns that have a matching stage column. sort_order
                    // fixes their output order; rdr[0] is the database column and rdr[1] the
                    // heading.
                    exportFieldsStmt = "SELECT ds.database_column, ds.target_column, ds.database_table " +
                        " FROM dataset_columns " +
                        " ds LEFT OUTER JOIN stage_columns sc ON sc.target_column = ds.target_column " +
                        " WHERE (ds.database_table = 'discharge_main' " +
                        "AND ds.database_column <> 'KEY_ID') ";
                    if (IncludePatientId.Checked)
                        exportFieldsStmt += " OR (ds.database_table = 'discharge_patient_id' AND sc.target_column IS NOT NULL) ";
                    exportFieldsStmt += " ORDER BY ds.sort_order";

                    cmd = new SqlCommand(exportFieldsStmt, mainConn);
                    if (cmd == null)
                    {
                        throw new InvalidProgramException("cmd object is null.");
                    }
                    rdr = cmd.ExecuteReader();
                    if (rdr == null)
                    {
                        throw new InvalidProgramException("rdr object is null.");
                    }
                    while (rdr.Read())
                    {
                        string database_table = (string)rdr["database_table"];
                        // Keeps discharge_main columns only when discharge data or POA flags are
                        // exported, and patient ID columns only when that option is on. Each kept
                        // column adds one select field, one heading and one count, so ordinals and
                        // headings stay aligned.
                        if ((database_table == "discharge_main" && (global.options.ExportDischargeData || global.options.ExportPOAFlags))
                            || (database_table == "discharge_patient_id" && global.options.ExportPatientId))
                        {
                            mainHeadingSelect += "," + rdr[0];
                            mainColumnHeadings++;
                            columnHeadings = columnHeadings + "," + (string)rdr[1];
                        }
                    } //end while reader read data
                    // Closed before the next command runs on mainConn, since that connection
                    // allows one open reader.
                    rdr.Close();
                }//end if yes to export data

                if(debug.showEveryQuery)
                {
                    global.Logger.ShowQuery("Discharge Main Export Query: ", mainHeadingSelect);
                }

                // The first list is cast to tinyint so the reader returns numbers and the CSV gets
                // digits. The second list is selected as stored. Every name adds one select field,
                // one heading and one count.
                if (global.options.ExportTempFlags)
                {
                    string[] tempVars = new string[]{"has_medical_drg", "has_surgical_drg",
                        "has_adult_drg", "has_or_proc", "has_pediatric_or_proc",
                        "has_pediatric_medical_drg", "is_neonate", "is_newborn"};
                    string[] fnMaskFields = new string[]{"mdc", "bwhtcat", "OR_Procedure_Count",
                    "Cardiac_Count", "Cardiac_PDA", "hpd1", "hpd6", "hpd10", "rachs_multiple",
                    "premature_mdx4d", "strcabn", "pdi1_risk_cat", "pdi2_risk_cat",
                    "pdi8_risk_cat", "pdi10_risk_cat", "pdi11_risk_cat", "pdi12_risk_cat"};

                    foreach (string tvar in tempVars)
                    {
                        mainHeadingSelect += ",CAST(" + tvar + " AS tinyint) AS " + tvar;
                        columnHeadings += ", " + tvar;
                        mainColumnHeadings++;
                    }

                    foreach (string tvar in fnMaskFields)
                    {
                        mainHeadingSelect += "," + tvar;
                        columnHeadings += ", " + tvar;
                        mainColumnHeadings++;
                    }
                    global.Logger.iAmAt("Added temp flags to mainSelect and to columnHeadings, field count now = " + mainColumnHeadings);
                }

                if (global.options.ExportPOAFlags)
                {
                    //*** add in the name of each indicator column to the appropriate selection statement
                    string[] PAL_flags = new string[]{"PSI2_pal", "PSI3_pal", "PSI4_pal", "PSI42_pal", "PSI43_pal", "PSI44_pal", 
                    "PSI45_pal", "PSI46_pal", "PSI5_pal", "PSI6_pal", "PSI7_pal", "PSI8_pal", "PSI9_pal", "PSI10_pal", "PSI11_pal",
                    "PSI12_pal", "PSI13_pal", "PSI14_pal", "PSI15_pal", "PSI16_pal", "IQI8_pal", "IQI9_pal",
                    "IQI901_pal", "IQI902_pal", "IQI11_pal", "IQI111_pal", "IQI112_pal", "IQI113_pal", "IQI114_pal",
                    "IQI12_pal", "IQI13_pal", "IQI14_pal", "PDI1_pal", "PDI2_pal", "PDI3_pal", "PDI5_pal", "PDI6_pal",
                    "PDI8_pal", "PDI9_pal", "PDI10_pal", "PDI11_pal", "PDI12_pal", "PDI13_pal", "NQI1_pal", "NQI2_pal", "NQI3_pal" };

                    foreach (string flag in PAL_flags)
                    {
                        mainHeadingSelect += ",CAST(" + flag + " AS tinyint) AS " + flag;
                        columnHeadings += ", " + flag;
                        mainColumnHeadings++;
                    }
                    global.Logger.iAmAt("Added POA flags to mainSelect and to columnHeadings, field count now = " + mainColumnHeadings);
                }

                int maxDiagnosisCount = 0;  //Determines the maximum number of diagnosis codes/POA Flags
                // to loop through for a row.
                int maxProcedureCount = 0;  //Determines the maximum number of procedure codes/dates
                // to loop through for a row.

                //*** Get the maximum number of diagnosis codes and procedure codes in the file
                if (global.options.ExportProcsAndDiags)
                {
                    //Determine max number of procedure codes per row for header fields
                    maxDiagnosisCount = 2;
                    maxProcedureCount = 2;
                    exportFieldsStmt = "SELECT max(cast(num as int)) FROM discharge_procedures";
                    cmd = new SqlCommand(exportFieldsStmt, mainConn);
                    if (cmd == null)
                    {
                        throw new InvalidProgramException("cmd object is null.");
                    }
                    cmd.CommandTimeout = global.options.QueryShortTimeout; // Seconds to wait for command to execute
                    rdr = cmd.ExecuteReader();
                    if (rdr == null)
                    {
                        throw new InvalidProgramException("rdr object is null.");
                    }
                    // Both maxima default to 2 and are raised only by a larger max(num). For
                    // example, a largest procedure num of 7 gives 7 procedure slots, while an
                    // empty table, whose max is NULL, or a largest num of 1 leaves 2.
                    if (rdr.Read() && !rdr.IsDBNull(0) && rdr.GetInt32(0) > 2) maxProcedureCount = rdr.GetInt32(0);
                    rdr.Close();

                    //Determine max number of diagnosis codes per row for header fields
                    exportFieldsStmt = "SELECT max(cast(num as int)) FROM discharge_diagnoses";
                    cmd = new SqlCommand(exportFieldsStmt, mainConn);
                    if (cmd == null)
                    {
                        throw new InvalidProgramException("cmd object is null.");
                    }
                    cmd.CommandTimeout = global.options.QueryShortTimeout; // Seconds to wait for command to execute
                    rdr = cmd.ExecuteReader();
                    if (rdr == null)
                    {
                        throw new InvalidProgramException("rdr object is null.");
                    }
                    if (rdr.Read() && !rdr.IsDBNull(0) && rdr.GetInt32(0) > 2)
                    {
                        maxDiagnosisCount = rdr.GetInt32(0);
                    }
                    rdr.Close();

                    global.Logger.Log("Max number of procedures = " + maxProcedureCount);
                    global.Logger.Log("Max number of diagnoses = " + maxDiagnosisCount);

                    // *** add diagnosis code columns to headers
                    string poaHeadings = "";
                    // All DX headings come before all POA headings. For example, a maximum of 3
                    // with POA on gives ",DX1,DX2,DX3,POA1,POA2,POA3", which matches rows where
                    // the POA section is appended after the padded diagnoses.
                    for (int i = 1; i <= maxDiagnosisCount; i++)
                    {
                        columnHeadings += ",DX" + i;
                        if (global.options.ExportPOA)
                            poaHeadings += ",POA" + i;
                    }
                    columnHeadings += poaHeadings;

                    // *** add procedure and date columns to headers
                    for (int i = 1; i <= maxProcedureCount; i++)
                    {
                        // Each procedure slot has two columns; a maximum of 2 gives
                        // ",PR1,PRDAY1,PR2,PRDAY2".
                        columnHeadings += ",PR" + i + ",PRDAY" + i;
                    }
                }

                // Holds, in id order, the ids of risk-adjusted indicators. The expected-rate loop
                // walks this list by position.
                ArrayList indicatorList = new ArrayList();

                string indColName = "";
                string expColName = "";

                int indicatorCount = 0;
                int indicatorCount_risk = 0;

                // Runs whatever the options are, because indColName also forms the select list.
                // For example, visible indicators 1 "A" (not risk adjusted) and 2 "B" (risk
                // adjusted) give indColName ",A,B" and expColName ",B_WtdNum,B_expected,B_weight".
                // They also give indicatorList [2], indicatorCount 2 and indicatorCount_risk 1.
                // The id is read with GetByte.
                exportFieldsStmt = "SELECT id, colname, risk_adjust_discharge " +
                    "  FROM indicators WHERE is_visible = 'Y' ORDER BY 1";
                cmd = new SqlCommand(exportFieldsStmt, mainConn);
                if (cmd == null)
                {
                    throw new InvalidProgramException("cmd object is null.");
                }
                rdr = cmd.ExecuteReader();
                if (rdr == null)
                {
                    throw new InvalidProgramException("rdr object is null.");
                }
                while (rdr.Read())
                {
                    string db_col = rdr.GetString(1);
                    string risk_adjust = rdr.GetString(2);

                    indicatorCount++;

                    //put the indicator name in the header
                    indColName += "," + db_col;

                    //put the indicator id number (rdr.GetByte(0)) in a list for later reference
                    if (risk_adjust.Equals("Y"))
                    {
                        indicatorList.Add(rdr.GetByte(0));

                        expColName = expColName + "," + db_col + "_WtdNum";
                        expColName = expColName + "," + db_col + "_expected";
                        expColName = expColName + "," + db_col + "_weight";

                        indicatorCount_risk++;

                    }
                }
                rdr.Close();

                // Indicator headings go before expected-rate headings, the same order in which
                // each row writes them.
                if (global.options.ExportIndicatorFlags)
                {
                    columnHeadings += indColName;
                }
                if (global.options.ExportExpectedRates)
                {
                    columnHeadings += expColName;
                }

                // ******* Save Comorbidities
                ArrayList marrayflag1 = new ArrayList();
                ArrayList marrayflag2 = new ArrayList();
                ArrayList marrayflag3 = new ArrayList();

                if (global.options.ExportComorbidities)
                {
                    exportFieldsStmt = "SELECT name, discharge_var, mask FROM comorbidities " + 
                        " WHERE visible = 'Y' ORDER BY discharge_var, id";

                    cmd = new SqlCommand(exportFieldsStmt, mainConn);
                    if (cmd == null)
                    {
                        throw new InvalidProgramException("cmd object is null.");
                    }
                    rdr = cmd.ExecuteReader();
                    if (rdr == null)
                    {
                        throw new InvalidProgramException("rdr object is null.");
                    }
                    while (rdr.Read())
                    {
                        columnHeadings += "," + (string)rdr["name"];
                        switch ((string)rdr["discharge_var"])
                        {
                            case "comorb_flag1": 
                                marrayflag1.Add((int)rdr["mask"]);
                                break;
                            case "comorb_flag2": 
                                marrayflag2.Add((int)rdr["mask"]);
                                break;
                            case "comorb_flag3": 
                                marrayflag3.Add((int)rdr["mask"]);
                                break;
                            default:
                                throw new Exception("Datbase error - unknown comorbidity variable - " + (string)rdr["discharge_var"]);
                        }//end switch
                    }
                    rdr.Close();
                }//end if (global.options.ExportComorbidities)

                //We're not going to erroneously save a data set without any data in it.
                if (mainColumnHeadings == 0 && global.options.ExportDischargeData)
                {
                    global.Logger.ShowError("Error getting columns from the database before saving the QID file");
                    return;
                }


                // *** Now make the stuff complicated by dynamically building the big select statement.

                // Add all of the fields we are going to pull from the database.
                string mainSelect = mainHeadingSelect;
                // Indicator columns follow every counted main column and are selected only when
                // exported, which puts indicator i at ordinal mainFieldStart + mainColumnHeadings
                // + 1 + i.
                if (global.options.ExportIndicatorFlags)
                {
                    mainSelect += indColName;
                }
                mainSelect += " FROM discharge_main ";

                // Each side query starts with row_number, so the merge compares its GetInt32(0)
                // with the main row's row_number.
                string procsSelect = "SELECT dp.row_number, dp.code, dp.prday FROM discharge_procedures dp ";
                string diagsSelect = "SELECT dd.row_number, dd.code, dd.poa FROM discharge_diagnoses dd ";
                string expectSelect = "SELECT de.row_number, de.indicator_id, de.wtd_num, de.rate, de.weight FROM discharge_expected de "; 

                // The filtering tables are applied to every query, thus making it disjoint to the physical column names.
                if (saveOnlySampledCases)
                {
                    // The inner join keeps only sampled rows in all four queries, so every reader
                    // holds the same set of discharges.
                    mainSelect += " JOIN sample_discharges ON sample_discharges.row_number = discharge_main.row_number";
                    procsSelect += " JOIN sample_discharges ON sample_discharges.row_number = dp.row_number";
                    diagsSelect += " JOIN sample_discharges ON sample_discharges.row_number = dd.row_number";
                    expectSelect += " JOIN sample_discharges ON sample_discharges.row_number = de.row_number";
                }

                if (global.options.ExportPatientId)
                {
                    // The outer join keeps discharges that have no patient ID row. Their patient
                    // fields come back NULL and are written as empty cells.
                    mainSelect += " LEFT OUTER JOIN discharge_patient_id ON " +
                        "discharge_patient_id.row_number = discharge_main.row_number";
                }

                //Sort
                mainSelect += " ORDER BY discharge_main.row_number";
                // The row loop relies on all four readers being in row_number order: it advances a
                // side reader only while that reader's row_number equals the main row's. The num
                // order keeps DX and PR slots in sequence, and the indicator_id order matches the
                // order of indicatorList.
                procsSelect += " ORDER BY dp.row_number, dp.num";
                diagsSelect += " ORDER BY dd.row_number, dd.num";
                expectSelect += " ORDER BY de.row_number, de.indicator_id";

                if (debug.showEveryQuery)
                {
                    global.Logger.ShowQuery("Main query", mainSelect);
                    global.Logger.ShowQuery("Proc query", procsSelect);
                    global.Logger.ShowQuery("Diag query", diagsSelect);
                    global.Logger.ShowQuery("Exp query", expectSelect);
                }

                // Both stay false when procedures and diagnoses aren't exported, and their readers
                // are never opened.
                bool procsNotAtEnd = false;
                bool diagsNotAtEnd = false;
                if (global.options.ExportProcsAndDiags)
                {
                    SqlCommand procCmd = new SqlCommand(procsSelect, procConn);
                    if (procCmd == null)
                    {
                        throw new InvalidProgramException("procCmd object is null.");
                    }
                    SqlCommand diagCmd = new SqlCommand(diagsSelect, diagConn);
                    if (diagCmd == null)
                    {
                        throw new InvalidProgramException("diagCmd object is null.");
                    }

                    procCmd.CommandTimeout = global.options.QueryShortTimeout;
                    diagCmd.CommandTimeout = global.options.QueryShortTimeout;

                    procRdr = procCmd.ExecuteReader();
                    if (procRdr == null)
                    {
                        throw new InvalidProgramException("procRdr object is null.");
                    }
                    diagRdr = diagCmd.ExecuteReader();
                    if (diagRdr == null)
                    {
                        throw new InvalidProgramException("diagRdr object is null.");
                    }

                    // Each side reader is primed with its first row. False means an empty result,
                    // and the merge loops then take nothing.
                    procsNotAtEnd = procRdr.Read();
                    diagsNotAtEnd = diagRdr.Read();
                }

                SqlCommand mainCmd = new SqlCommand(mainSelect, mainConn);
                if (mainCmd == null)
                {
                    throw new InvalidProgramException("mainCmd object is null.");
                }
                SqlCommand expCmd = new SqlCommand(expectSelect, expConn);
                if (expCmd == null)
                {
                    throw new InvalidProgramException("expCmd object is null.");
                }

                try
                {
                    // The main and expected queries get the long timeout; the setup, procedure and
                    // diagnosis queries use the short one.
                    mainCmd.CommandTimeout = global.options.QueryLongTimeout;
                    expCmd.CommandTimeout = global.options.QueryLongTimeout;

                    mainRdr = mainCmd.ExecuteReader();
                    if (mainRdr == null)
                    {
                        throw new InvalidProgramException("mainRdr object is null.");
                    }
                    expRdr = expCmd.ExecuteReader();
                    if (expRdr == null)
                    {
                        throw new InvalidProgramException("expRdr object is null.");
                    }

                    // This generates the CSV file -- we go through all the rows returned from the query to the 
                    // database and then assemble the fields for the output.
                    bool expectNotAtEnd = expRdr.Read();  //expRdr.Read()
                    // Counts data lines only, not the heading line.
                    int fileLine = 0;
                    // Renames only the headings; the select still uses the _pal names. Any "_pal"
                    // in a heading changes, including in dataset target column names.
                    columnHeadings = columnHeadings.Replace("_pal", "_POA");
                    // false overwrites an existing file at that path.
                    wr = new StreamWriter(filename, false);
                    wr.WriteLine(columnHeadings);
                    // CancelPressed is checked before each row, so a cancel stops between lines.
                    while (mainRdr.Read() && CancelPressed == false)
                    {
                        string dataOut = "";

                        // key_id is the first cell and has no leading comma. A null key leaves
                        // that cell empty, and every later field supplies its own comma.
                        if (!mainRdr.IsDBNull(mainFieldStart))
                            dataOut += mainRdr[mainFieldStart].ToString();

                        // Includes sampled saves because sample_id is counted in
                        // mainColumnHeadings. For example, a sampled save with no other options
                        // has a count of 1, and the loop writes ordinal 5 only.
                        if (global.options.ExportDischargeData
                            || global.options.ExportPatientId
                            || global.options.ExportTempFlags
                            || global.options.ExportPOAFlags
                            || saveOnlySampledCases)
                        {
                            // With mainColumnHeadings 3, this reads ordinals 5, 6 and 7.
                            for (int i = mainFieldStart + 1; i < (mainFieldStart + mainColumnHeadings + 1); i++)
                            {
                                if (mainRdr.IsDBNull(i))
                                    dataOut = dataOut + ",";
                                else
                                    dataOut = dataOut + "," + mainRdr[i].ToString();
                            }
                        }

                        if (global.options.ExportProcsAndDiags)
                        {
                            int diag_index = 0;
                            /// addDiags
                            String poaSection = "";
                            // Takes every diagnosis row whose row_number matches, which the
                            // row_number order keeps together. For example, main row 10 with
                            // diagnosis rows (10,A,Y), (10,B,NULL) and (11,C,N) adds ",A,B" and
                            // POA ",Y,". The reader then waits at row 11 for the next main row.
                            if (diagRdr != null && mainRdr != null)
                            {
                                //Add up to maxDiagnosisCount diagnoses to the 
                                //dataOut string, separated by commas.
                                while (diagsNotAtEnd && diagRdr.GetInt32(0) == mainRdr.GetInt32(0))
                                {
                                    diag_index++;

                                    dataOut += "," + diagRdr.GetString(1);

                                    if (global.options.ExportPOA)
                                       poaSection = poaSection + "," + (diagRdr[2] != DBNull.Value ? diagRdr.GetString(2) : "");
                                    
                                    diagsNotAtEnd = diagRdr.Read();
                                }
                            } //end if (diagRdr != null && mainRdr != null)

                            //Fill in any remaining empty diag columns.
                            for (int i = 0; i < (maxDiagnosisCount - diag_index); i++)
                            {
                                // Pads to the maximum. With a maximum of 4 and two diagnoses, two
                                // empty DX cells and two empty POA cells are added, so every row
                                // has the same number of both.
                                dataOut += ",";
                                if (global.options.ExportPOA)
                                    poaSection = poaSection + ",";
                            } //end for, fill in empty diags
                            // The POA cells go after the padded DX cells, so they line up under
                            // the POA headings.
                            dataOut += poaSection;
                        }

                        if (global.options.ExportProcsAndDiags)
                        {
                            // The same merge runs on the procedure reader. Each procedure writes
                            // ",code," then its day or nothing, always two cells. With a maximum
                            // of 3 and one procedure X on day 2, the result is ",X,2,,,,".
                            int proc_date_index = 0;
                            /// addProcs
                            //Add up to maxProcedureCount procedures to the 
                            //dataOut string, separated by commas.
                            while (procsNotAtEnd && procRdr.GetInt32(0) == mainRdr.GetInt32(0))
                            {
                                proc_date_index++;

                                dataOut += "," + procRdr.GetString(1) + ",";

                                if (!procRdr.IsDBNull(2))
                                    dataOut += procRdr[2].ToString();

                                procsNotAtEnd = procRdr.Read();
                            } // end while loop to add procedure codes

                            //Fill in any remaining empty procedure columns.
                            for (int i = 0; i < (maxProcedureCount - proc_date_index); i++)
                                dataOut += ",,";
                        }

                        if (global.options.ExportIndicatorFlags)
                        {
                            // Loops over every visible indicator, not only the risk-adjusted ones,
                            // matching the indColName headings.
                            for (int i = 0; i < indicatorCount; i++)
                            {
                                // Indicator ordinals follow the main columns. For example, with
                                // mainColumnHeadings 4, indicator i is at ordinal 9 + i.
                                if (!mainRdr.IsDBNull(mainColumnHeadings + mainFieldStart + 1 + i))
                                {
                                    //Gets the bool value in the indicator column.
                                    if (mainRdr.GetBoolean(mainColumnHeadings + mainFieldStart + 1 + i))
                                        dataOut += ",1"; //saves as a 1 if true.
                                    else
                                        dataOut += ",0"; //saves as a 0 if false.
                                }
                                else
                                    dataOut += ",";  //if there is no value in the cell, then leave it empty.
                            } //end for, add each indicator
                        }//end if (global.options.ExportIndicatorFlags)

                        if (global.options.ExportExpectedRates)
                        {
                            for (int i = 0; i < indicatorCount_risk; i++)
                            {
                                // Walks indicatorList in id order, and the expected reader is in
                                // the same order within a row. For example, with list [3,7] and
                                // only the row (10,7) for discharge 10, slot 3 gets ",,," and slot
                                // 7 gets the three values, and the reader advances. A DBNull value
                                // concatenates as an empty string.
                                if (expectNotAtEnd && expRdr.GetInt32(0) == mainRdr.GetInt32(0) &&
                                    expRdr.GetByte(1) == (byte)indicatorList[i])
                                {
                                    // A - number in the indicator
                                    // (is this even set anymore?)
                                    dataOut = dataOut + "," + expRdr[2];

                                    // B - expected
                                    dataOut = dataOut + "," + expRdr[3];

                                    // C - weight
                                    dataOut = dataOut + "," + expRdr[4];

                                    //Pull the next row (required to start)
                                    expectNotAtEnd = expRdr.Read();
                                }
                                else //not a risk adjusted indicator, or nothing read in.
                                {
                                    dataOut += ",,,";
                                }

                            }  //each indicator
                        } //end export expected rates

                        if (global.options.ExportComorbidities)
                        {
                            //Add comorbidities
                            int flag1 = 0, flag2 = 0, flag3 = 0;

                            //*** %%%Note: Should we be using the flags from discharge_main instead of the resulting
                            //calculated flags from the result comorbidity set?  These won't match until the comorbidity
                            //set is calculated!!!!!!%%%%
                            if (!mainRdr.IsDBNull(1))
                                flag1 = mainRdr.GetInt32(1);
                            if (!mainRdr.IsDBNull(2))
                                flag2 = mainRdr.GetInt32(2);
                            if (!mainRdr.IsDBNull(3))
                                flag3 = mainRdr.GetInt32(3);

                            // A set bit gives 1. For example, flag1 = 5 with masks [1,2,4] writes
                            // ",1,0,1"; a NULL flag counts as 0 and writes all zeros.
                            foreach (int mask in marrayflag1)
                            {
                                dataOut += "," + (((mask & flag1) > 0) ? "1" : "0");
                            }
                            foreach (int mask in marrayflag2)
                            {
                                dataOut += "," + (((mask & flag2) > 0) ? "1" : "0");
                            }
                            foreach (int mask in marrayflag3)
                            {
                                dataOut += "," + (((mask & flag3) > 0) ? "1" : "0");
                            }
                        }

                        // write output string to file
                        // Note: This is the only place in the filewriting operation where the new line character is written
                        wr.WriteLine(dataOut);

                        if ((++fileLine % 500) == 1)
                            OnScreen(delegate { DataSaved.Text = "Saving QI Data  (" + fileLine + " records written)"; });
                    } //end while mainRdr.Read()

                    //*** Closes everything ***//
                    if (!CancelPressed)
                    {
                        OnScreen(delegate { DataSaved.Text = "Saved " + fileLine + " records to '" + filename + "'"; });
                        global.Logger.Log("Saved " + fileLine + " records to '" + filename + "'");
                    }
                    else if (fileLine > 0)
                    {
                        // The writer is closed before the delete so the file isn't held open. A
                        // cancel before the first data line skips this branch and keeps the file
                        // with its heading line.
                        global.Logger.Log("Cancel button pressed, deleting partially written file: " + filename);
                        wr.Close();
                        System.IO.File.Delete(filename);
                    }
                }//end try for writing the actual data step
                catch (Exception e)
                {
                    //Catch any error writing the dataOut string, rethrow the error up
                    throw e;
                }
                finally
                {
                    //This is in the finally block because any other errors thrown in the first try block
                    //have to be caught by the outermost try block in this method.
                    if (mainRdr != null)
                    {
                        // Runs on every exit from the inner try. Procedure and diagnosis readers
                        // exist only when that export was chosen.
                        mainRdr.Close();
                    }
                    if (global.options.ExportProcsAndDiags)
                    {
                        if (procRdr != null)
                        {
                            procRdr.Close();
                        }
                        if (diagRdr != null)
                        {
                            diagRdr.Close();
                        }
                    }
                    if (expRdr != null)
                    {
                        expRdr.Close();
                    }
                    if (wr != null)
                        wr.Close();
                    wr = null;
                }
                
                // Reached only when nothing threw, and run on the UI thread. A screen not called
                // from the wizard turns Cancel into Close. ExitAfterSave sets DialogResult.Yes
                // before closing, so the caller of the string constructor sees Yes. Next is
                // re-enabled in every case.
                OnScreen(delegate {
                if(!this.CalledFromWizard)
                {
                    Buttons.CancelBtn.Text = "Close";
                    Buttons.NextBtn.Enabled = true;
                }

                if (this.ExitAfterSave)
                {
                    this.DialogResult = DialogResult.Yes;
                    this.Close();
                }

                Buttons.NextBtn.Enabled = true;
                });
            }//end try for outermost() writing file
            catch (System.IO.IOException e)
            {
                // Each error type is logged and shown, and the label turns red. The form stays
                // open with the message, even when ExitAfterSave is set.
                global.Logger.ShowError("IO Error Saving file " + filename + ": " +
                                          e.Message);
                OnScreen(delegate {
                DataSaved.Text = "Error Saving file:  " + e.Message;
                DataSaved.ForeColor = System.Drawing.Color.Red;
                });
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                    global.Logger.ShowError("SQL Error Saving file " + filename + ": " +
                                            e.Message);
                    OnScreen(delegate {
                    DataSaved.Text = "Error Saving file:  " + e.Message;
                    DataSaved.ForeColor = System.Drawing.Color.Red;
                    });
            }
            catch (System.Exception e)
            {
                    global.Logger.ShowError("Error Saving file " + filename + ": " +
                                          e.Message);
                    OnScreen(delegate {
                    DataSaved.Text = "Error Saving file:  " + e.Message;
                    DataSaved.ForeColor = Color.Red;
                    // Only errors outside IO and SQL also turn the Next button's text red.
                    Buttons.NextBtn.ForeColor = Color.Red;
                    });
            }
            finally
            {
                //Always make sure these connections are closed before exiting the method.  
                if (mainConn != null && mainConn.State == ConnectionState.Open)
                {
                    // Closes each connection that was created and is still open. The procedure and
                    // diagnosis connections are null unless that export was chosen, and the null
                    // checks skip them.
                    mainConn.Close();
                }
                if (procConn != null && procConn.State == ConnectionState.Open)
                {
                    procConn.Close();
                }
                if (diagConn != null && diagConn.State == ConnectionState.Open)
                {
                    diagConn.Close();
                }
                if (expConn != null && expConn.State == ConnectionState.Open)
                {
                    expConn.Close();
                }
            }//end finally

        }//end SaveQIDFile()

        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components; it is disposed only on an explicit
            // Dispose, before the base class cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer Generated Code

		///  <summary>
		///  Required method for Designer support - do not modify the contents of this method with the code editor.
		///  </summary>
        private void InitializeComponent()
        {
            this.BrowseDataBtn = new System.Windows.Forms.Button();
            this.Instructions = new System.Windows.Forms.Label();
            this.SaveMappingLabel = new System.Windows.Forms.Label();
            this.SaveDataLabel = new System.Windows.Forms.Label();
            this.MappingInstructions = new System.Windows.Forms.Label();
            this.BrowseMappingBtn = new System.Windows.Forms.Button();
            this.QIDFileBrowser = new System.Windows.Forms.SaveFileDialog();
            this.MappingFileBrowser = new System.Windows.Forms.SaveFileDialog();
            this.DataSaved = new System.Windows.Forms.Label();
            this.MappingSaved = new System.Windows.Forms.Label();
            this.Windowtitle = new System.Windows.Forms.Label();
            this.IncludeIndicators = new System.Windows.Forms.CheckBox();
            this.IncludeComorbidities = new System.Windows.Forms.CheckBox();
            this.IncludeExpectedRates = new System.Windows.Forms.CheckBox();
            this.ByPosition = new System.Windows.Forms.RadioButton();
            this.ByName = new System.Windows.Forms.RadioButton();
            this.IncludeDischargeData = new System.Windows.Forms.CheckBox();
            this.IncludePOAs = new System.Windows.Forms.CheckBox();
            this.IncludeProcAndDiag = new System.Windows.Forms.CheckBox();
            this.SelectItemsLabel = new System.Windows.Forms.Label();
            this.IncludePatientId = new System.Windows.Forms.CheckBox();
            this.IncludeTempFlags = new System.Windows.Forms.CheckBox();
            this.SaveOnlySampledCasesBtn = new System.Windows.Forms.Button();
            this.IncludePOA = new System.Windows.Forms.CheckBox();
            this.WorkArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
            this.SuspendLayout();
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Size = new System.Drawing.Size(144, 587);
            // 
            // WorkArea
            // 
            this.WorkArea.Controls.Add(this.IncludePOA);
            this.WorkArea.Controls.Add(this.SaveOnlySampledCasesBtn);
            this.WorkArea.Controls.Add(this.IncludeTempFlags);
            this.WorkArea.Controls.Add(this.IncludePatientId);
            this.WorkArea.Controls.Add(this.SelectItemsLabel);
            this.WorkArea.Controls.Add(this.IncludeProcAndDiag);
            this.WorkArea.Controls.Add(this.IncludePOAs);
            this.WorkArea.Controls.Add(this.IncludeDischargeData);
            this.WorkArea.Controls.Add(this.ByName);
            this.WorkArea.Controls.Add(this.ByPosition);
            this.WorkArea.Controls.Add(this.IncludeExpectedRates);
            this.WorkArea.Controls.Add(this.IncludeComorbidities);
            this.WorkArea.Controls.Add(this.IncludeIndicators);
            this.WorkArea.Controls.Add(this.Windowtitle);
            this.WorkArea.Controls.Add(this.MappingSaved);
            this.WorkArea.Controls.Add(this.DataSaved);
            this.WorkArea.Controls.Add(this.BrowseMappingBtn);
            this.WorkArea.Controls.Add(this.MappingInstructions);
            this.WorkArea.Controls.Add(this.SaveDataLabel);
            this.WorkArea.Controls.Add(this.SaveMappingLabel);
            this.WorkArea.Controls.Add(this.BrowseDataBtn);
            this.WorkArea.Controls.Add(this.Instructions);
            this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WorkArea.Padding = new System.Windows.Forms.Padding(46);
            this.WorkArea.Size = new System.Drawing.Size(529, 587);
            // 
            // Buttons
            // 
            this.Buttons.Location = new System.Drawing.Point(0, 632);
            this.Buttons.Size = new System.Drawing.Size(673, 32);
            // 
            // Banner
            // 
            this.Banner.Size = new System.Drawing.Size(673, 46);
            // 
            // BrowseDataBtn
            // 
            this.BrowseDataBtn.Location = new System.Drawing.Point(88, 370);
            this.BrowseDataBtn.Name = "BrowseDataBtn";
            this.BrowseDataBtn.Size = new System.Drawing.Size(168, 24);
            this.BrowseDataBtn.TabIndex = 13;
            this.BrowseDataBtn.Text = "Save Data To File (CSV)";
            this.BrowseDataBtn.Click += new System.EventHandler(this.BrowseBtn_Click);
            // 
            // Instructions
            // 
            this.Instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Instructions.Location = new System.Drawing.Point(88, 96);
            this.Instructions.Name = "Instructions";
            this.Instructions.Size = new System.Drawing.Size(410, 32);
            this.Instructions.TabIndex = 11;
            this.Instructions.Text = "Save your data in the QI format.  This is not mandatory.  Your data will remain"+
    " until you load a new data file -- even after you quit the program.";
            // 
            // SaveMappingLabel
            // 
            this.SaveMappingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveMappingLabel.ForeColor = System.Drawing.Color.DarkBlue;
            this.SaveMappingLabel.Location = new System.Drawing.Point(49, 400);
            this.SaveMappingLabel.Name = "SaveMappingLabel";
            this.SaveMappingLabel.Size = new System.Drawing.Size(162, 23);
            this.SaveMappingLabel.TabIndex = 14;
            this.SaveMappingLabel.Text = "Save Data Mapping";
            // 
            // SaveDataLabel
            // 
            this.SaveDataLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveDataLabel.ForeColor = System.Drawing.Color.DarkBlue;
            this.SaveDataLabel.Location = new System.Drawing.Point(56, 64);
            this.SaveDataLabel.Name = "SaveDataLabel";
            this.SaveDataLabel.Size = new System.Drawing.Size(100, 23);
            this.SaveDataLabel.TabIndex = 16;
            this.SaveDataLabel.Text = "Save Data";
            // 
            // MappingInstructions
            // 
            this.MappingInstructions.Location = new System.Drawing.Point(88, 425);
            this.MappingInstructions.Name = "MappingInstructions";
            this.MappingInstructions.Size = new System.Drawing.Size(352, 32);
            this.MappingInstructions.TabIndex = 18;
            this.MappingInstructions.Text = "Save your data mapping and crosswalk information.  This may be used to load addi" +
    "tional files in the same format.";
            // 
            // BrowseMappingBtn
            // 
            this.BrowseMappingBtn.Location = new System.Drawing.Point(88, 534);
            this.BrowseMappingBtn.Name = "BrowseMappingBtn";
            this.BrowseMappingBtn.Size = new System.Drawing.Size(112, 24);
            this.BrowseMappingBtn.TabIndex = 20;
            this.BrowseMappingBtn.Text = "Save Mapping";
            this.BrowseMappingBtn.Click += new System.EventHandler(this.BrowseMappingBtn_Click);
            // 
            // QIDFileBrowser
            // 
            this.QIDFileBrowser.DefaultExt = "csv";
            this.QIDFileBrowser.Filter = "QI Data Files (*.csv) | *.csv";
            this.QIDFileBrowser.Title = "Save Quality Indicator Data";
            // 
            // MappingFileBrowser
            // 
            this.MappingFileBrowser.DefaultExt = "qim";
            this.MappingFileBrowser.Filter = "QI Mapping Files (*.qim) | *.qim";
            this.MappingFileBrowser.Title = "Save Data Mapping";
            // 
            // DataSaved
            // 
            this.DataSaved.Location = new System.Drawing.Point(80, 216);
            this.DataSaved.Name = "DataSaved";
            this.DataSaved.Size = new System.Drawing.Size(416, 56);
            this.DataSaved.TabIndex = 21;
            this.DataSaved.Visible = false;
            // 
            // MappingSaved
            // 
            this.MappingSaved.Location = new System.Drawing.Point(88, 454);
            this.MappingSaved.Name = "MappingSaved";
            this.MappingSaved.Size = new System.Drawing.Size(424, 40);
            this.MappingSaved.TabIndex = 22;
            this.MappingSaved.Visible = false;
            // 
            // Windowtitle
            // 
            this.Windowtitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Windowtitle.Location = new System.Drawing.Point(24, 16);
            this.Windowtitle.Name = "Windowtitle";
            this.Windowtitle.Size = new System.Drawing.Size(280, 23);
            this.Windowtitle.TabIndex = 25;
            this.Windowtitle.Text = "Save Data and Mapping";
            // 
            // IncludeIndicators
            // 
            this.IncludeIndicators.Checked = true;
            this.IncludeIndicators.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeIndicators.Location = new System.Drawing.Point(112, 224);
            this.IncludeIndicators.Name = "IncludeIndicators";
            this.IncludeIndicators.Size = new System.Drawing.Size(200, 24);
            this.IncludeIndicators.TabIndex = 24;
            this.IncludeIndicators.Text = "Indicator Flags";
            this.IncludeIndicators.CheckedChanged += new System.EventHandler(this.IncludeIndicators_CheckedChanged);
            // 
            // IncludeComorbidities
            // 
            this.IncludeComorbidities.Location = new System.Drawing.Point(112, 248);
            this.IncludeComorbidities.Name = "IncludeComorbidities";
            this.IncludeComorbidities.Size = new System.Drawing.Size(240, 24);
            this.IncludeComorbidities.TabIndex = 0;
            this.IncludeComorbidities.Text = "Adult and Pediatric Comorbidities";
            // 
            // IncludeExpectedRates
            // 
            this.IncludeExpectedRates.Location = new System.Drawing.Point(112, 272);
            this.IncludeExpectedRates.Name = "IncludeExpectedRates";
            this.IncludeExpectedRates.Size = new System.Drawing.Size(384, 24);
            this.IncludeExpectedRates.TabIndex = 26;
            this.IncludeExpectedRates.Text = "Discharge Level Predicted Probabilities (Provider Indicators)";
            // 
            // ByPosition
            // 
            this.ByPosition.Location = new System.Drawing.Point(96, 470);
            this.ByPosition.Name = "ByPosition";
            this.ByPosition.Size = new System.Drawing.Size(248, 24);
            this.ByPosition.TabIndex = 27;
            this.ByPosition.Text = "Recognize Columns By Position";
            // 
            // ByName
            // 
            this.ByName.Location = new System.Drawing.Point(96, 494);
            this.ByName.Name = "ByName";
            this.ByName.Size = new System.Drawing.Size(248, 24);
            this.ByName.TabIndex = 28;
            this.ByName.Text = "Recognize Columns By Column Name";
            // 
            // IncludeDischargeData
            // 
            this.IncludeDischargeData.Checked = true;
            this.IncludeDischargeData.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeDischargeData.Location = new System.Drawing.Point(112, 152);
            this.IncludeDischargeData.Name = "IncludeDischargeData";
            this.IncludeDischargeData.Size = new System.Drawing.Size(200, 24);
            this.IncludeDischargeData.TabIndex = 29;
            this.IncludeDischargeData.Text = "Discharge Data";
            // 
            // IncludeProcAndDiag
            // 
            this.IncludeProcAndDiag.Checked = true;
            this.IncludeProcAndDiag.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeProcAndDiag.Location = new System.Drawing.Point(112, 176);
            this.IncludeProcAndDiag.Name = "IncludeProcAndDiag";
            this.IncludeProcAndDiag.Size = new System.Drawing.Size(264, 24);
            this.IncludeProcAndDiag.TabIndex = 30;
            this.IncludeProcAndDiag.Text = "Procedure and Diagnosis Codes";
            this.IncludeProcAndDiag.CheckedChanged += new System.EventHandler(this.IncludeProcAndDiag_CheckedChanged);
            // 
            // SelectItemsLabel
            // 
            this.SelectItemsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelectItemsLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.SelectItemsLabel.Location = new System.Drawing.Point(88, 128);
            this.SelectItemsLabel.Name = "SelectItemsLabel";
            this.SelectItemsLabel.Size = new System.Drawing.Size(160, 23);
            this.SelectItemsLabel.TabIndex = 31;
            this.SelectItemsLabel.Text = "Select Items to Include:";
            // 
            // IncludePatientId
            // 
            this.IncludePatientId.Location = new System.Drawing.Point(112, 296);
            this.IncludePatientId.Name = "IncludePatientId";
            this.IncludePatientId.Size = new System.Drawing.Size(328, 24);
            this.IncludePatientId.TabIndex = 32;
            this.IncludePatientId.Text = "Patient Identifier Data    (Medical Id, Birth Date, etc)";
            // 
            // IncludeTempFlags
            // 
            this.IncludeTempFlags.Location = new System.Drawing.Point(112, 320);
            this.IncludeTempFlags.Name = "IncludeTempFlags";
            this.IncludeTempFlags.Size = new System.Drawing.Size(328, 24);
            this.IncludeTempFlags.TabIndex = 33;
            this.IncludeTempFlags.Text = "Temporary Flag Variables";
            // 
            // IncludePOAs
            // 
            this.IncludePOAs.Location = new System.Drawing.Point(112, 344);
            this.IncludePOAs.Name = "IncludePOAs";
            this.IncludePOAs.Size = new System.Drawing.Size(328, 24);
            this.IncludePOAs.TabIndex = 36;
            this.IncludePOAs.Text = "Present on Admission Flags";
            // 
            // SaveOnlySampledCasesBtn
            // 
            this.SaveOnlySampledCasesBtn.Location = new System.Drawing.Point(292, 357);
            this.SaveOnlySampledCasesBtn.Name = "SaveOnlySampledCasesBtn";
            this.SaveOnlySampledCasesBtn.Size = new System.Drawing.Size(168, 24);
            this.SaveOnlySampledCasesBtn.TabIndex = 34;
            this.SaveOnlySampledCasesBtn.Text = "Save Only Sampled Cases";
            this.SaveOnlySampledCasesBtn.Click += new System.EventHandler(this.SaveOnlySampledCasesBtn_Click);
            // 
            // IncludePOA
            // 
            this.IncludePOA.Enabled = false;
            this.IncludePOA.Location = new System.Drawing.Point(136, 200);
            this.IncludePOA.Name = "IncludePOA";
            this.IncludePOA.Size = new System.Drawing.Size(264, 24);
            this.IncludePOA.TabIndex = 35;
            this.IncludePOA.Text = "Present on Admission";
            // 
            // WSaveData
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(673, 664);
            this.Name = "WSaveData";
            this.Text = "Save Data and Mapping (optional)";
            this.WorkArea.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// POA codes come only from the diagnosis rows written in the procedure and diagnosis
        /// section, so the box is usable only with that section. Unchecking clears it so
        /// GetCheckBoxes stores ExportPOA as false.
        /// </summary>
        private void IncludeProcAndDiag_CheckedChanged(object sender, EventArgs e)
        {
            if (IncludeProcAndDiag.Checked)
            {
                IncludePOA.Enabled = true;
            }
            else
            {
                IncludePOA.Checked = false;
                IncludePOA.Enabled = false;
            }
        } //end IncludeProcAndDiag_CheckedChanged
    }//end outer class
}//end namespace
