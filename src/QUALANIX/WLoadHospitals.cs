/*
 * Loads a comma-separated file of hospitals into the lookup_hospital table from a single screen.
 * The user types or browses to a path, and FilenameChanged re-checks it on every edit, enabling
 * the OK button only for an existing .csv file. The Load File button checks the path again and
 * calls LoadFile. LoadFile opens one connection, can first delete rows with zero discharges, and
 * prepares reusable select, insert and update commands. It then splits each line into id, county
 * code and name, updating known ids and inserting new ones only on request, and keeps running
 * counts in StatusArea, which the button handler finally prefixes.
 */
namespace QUALANIX
{
    using System;
    using System.Data;
    using System.Windows.Forms;
    using System.Data.SqlClient;
    using System.IO;

    public class WLoadHospitals : QIScreen
    {
        /// <summary>
        /// FilenameChanged compares the status text with this constant to tell its own prompt apart
        /// from load results, so it only ever clears its own prompt.
        /// </summary>
        const string ClickNextMessage = "Click \"Load File\" to continue.";
        private System.Windows.Forms.OpenFileDialog DialogFile;
        private System.Windows.Forms.Label StatusArea;
        private System.Windows.Forms.Button BrowseFilenameBtn;
        private System.Windows.Forms.TextBox Filename;
        private Label Instructions;
        private Label WindowTitleLabel;
        private CheckBox OverwriteTable;
        private Label OptionsHeader;
        private CheckBox LoadEntireFile;
        private CheckBox CleanupTable;
        private Label FormatInstructions;
        private Label ExampleLine1;
        private Label label1;
        private GroupBox ExampleBox;
        private Button LoadFileButton;
        private Label label2;
        private System.ComponentModel.IContainer components;

        public WLoadHospitals() : base()
        {
            InitializeComponent();
            this.helpPage = Help.Hospital_Table;
            this.Filename.TextChanged += new EventHandler(FilenameChanged);
            this.BrowseFilenameBtn.Click += new EventHandler(BrowseFilenameBtn_Click);
            // Runs the validation once for the initial empty text, so the OK button starts
            // disabled; the handler ignores sender and args, so nulls are accepted.
            this.FilenameChanged(null, null);

            // Back and Next are hidden and Cancel is relabelled, so this screen is left through
            // Close.
            this.Buttons.BackBtn.Visible = false;
            this.Buttons.NextBtn.Visible = false;
            this.Buttons.CancelBtn.Text = "Close";
        }

        #region Event methods

        /// <summary>
        /// Returns true only for a non-null, non-blank path that does not end in a backslash and
        /// that File.Exists reports as an existing file. For example " C:\data\ " trims to
        /// "C:\data\" and fails. The extension is not checked here; callers pair this with
        /// IsFileTypeValid when they need it.
        /// </summary>
        bool ValidFile(string fn)
        {
            if (fn == null)
                return false;

            fn = fn.Trim();
            if (fn.Equals(""))
                return false;

            if (fn.EndsWith("\\"))
                return false;

            if (!File.Exists(fn))
                return false;

            return true;
        }



        /// <summary>
        /// Handler for the Browse button
        /// </summary>
        private void BrowseFilenameBtn_Click(Object sender, EventArgs e)
        {
            // An existing file in the textbox is preselected in the dialog, and an existing
            // directory becomes its starting folder.
            if (System.IO.File.Exists(this.Filename.Text.Trim()))
                this.DialogFile.FileName = this.Filename.Text;
            else if (System.IO.Directory.Exists(this.Filename.Text.Trim()))
                this.DialogFile.InitialDirectory = this.Filename.Text;

            this.DialogFile.ValidateNames = true;
            DialogResult res = this.DialogFile.ShowDialog();


            // Cancelling or choosing nothing leaves the textbox unchanged.
            if (res != DialogResult.Cancel &&  !this.DialogFile.FileName.Equals(String.Empty))
            {
                // The dialog filter only suggests .csv, so the chosen name's extension is checked
                // again.
                if (this.IsFileTypeValid(this.DialogFile.FileName))
                {
                    // Setting Text raises TextChanged, so FilenameChanged runs and updates the
                    // status area and the OK button.
                    this.Filename.Text = this.DialogFile.FileName;
                }
                else
                {
                    MessageBox.Show("Please enter a valid file of type .csv.", "Data Entry Error",
                        MessageBoxButtons.OK);
                }
            }
        }
        /// <summary>
        /// Compares the extension without regard to case. "DATA.CSV" gives ".csv" and passes, while
        /// "data.csv.txt" gives ".txt" and a name with no extension gives "", and both fail.
        /// </summary>
        private bool IsFileTypeValid(string fileName)
        {
            bool valid = false;

            FileInfo myFileInfo = new FileInfo(fileName);
            String extension = myFileInfo.Extension.ToLower();

            if (extension == ".csv")
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Handler for the FileName textbox text changed event
        /// </summary>
        private void FilenameChanged(Object sender, EventArgs e)
        {
            // Disabling first means every path that does not reach the success branch leaves OK
            // disabled.
            this.Buttons.OkBtn.Enabled = false;
            if (this.ValidFile(this.Filename.Text))
            {
                // An existing file with the wrong extension shows the message box on each edit
                // that produces such a path.
                if (this.IsFileTypeValid(this.Filename.Text))
                {
                    this.StatusArea.Text = ClickNextMessage;
                    this.StatusArea.ForeColor = System.Drawing.Color.Red;
                    this.Buttons.OkBtn.Enabled = true;
                    return;
                }
                else
                    MessageBox.Show("Please enter a valid file of type .csv.", "Data Entry Error",
                        MessageBoxButtons.OK);
            }

            // Load results begin with "Finished reading file.", so editing the path after a load
            // leaves them visible.
            if (this.StatusArea.Text == ClickNextMessage)
            {
                this.StatusArea.Text = "";
                this.StatusArea.ForeColor = this.ForeColor;
            }
        }
        //
        // Assume data file is a csv and has 3 columns:
        // <hospid>, <fips_county>, <hospital name>
        //
        private bool LoadFile(string filename)
        {
            // Returns true after the whole file is read and false if any exception is caught. Rows
            // already written stay in place either way, because no transaction wraps them.
            SqlConnection conn = null;
            StreamReader rd = null;
            bool  insideQuotes = false;
            char comma = ',';
            string hospidKey, hospstcoKey, hospNameKey;
            string line;
            int inserted = 0;
            int edited = 0;
            int skipped = 0;
            int lineNum = 0;
            int badData = 0;
            int rowsUpdated;

            bool ret;

            try
            {
                conn = new SqlConnection (global.ExtractStringFromSS(global.dbSecureConnString));
                conn.Open();

                // The delete runs before the file is opened, so it stays in effect even if reading
                // fails later. Rows inserted below get num_discharges 0, so a later cleanup
                // removes them again unless that column has changed.
                if (CleanupTable.Checked)
                {
                    string sqlStr = "DELETE lookup_hospital WHERE num_discharges = 0";

                    SqlCommand stmt = new SqlCommand(sqlStr, conn);
                    stmt.CommandTimeout = global.options.QueryShortTimeout;
                    int count = stmt.ExecuteNonQuery();
                    global.Logger.Log("Deleted " + count + " old hospital records.");
                }

                // select

                string sqlStrHospitalExist = "SELECT hospid FROM lookup_hospital WHERE hospid = @hospid";
                // Each command and its parameter objects are built once. Every line then only sets
                // parameter Values before executing.
                SqlCommand stmtHospitalExist = new SqlCommand(sqlStrHospitalExist, conn);
                stmtHospitalExist.CommandTimeout = global.options.QueryShortTimeout;
                SqlParameter prmHospidKey = new SqlParameter("@hospid", SqlDbType.VarChar, global.MAXHOSPID);
                stmtHospitalExist.Parameters.Add(prmHospidKey);


                // insert

                string sqlStrHospitalInsert = "INSERT INTO lookup_hospital (hospid, hospstco, name, num_discharges, user_edited, is_selected)  VALUES (@hospid, @hospstco, @name, 0, 'N', 'N')";
                SqlCommand stmtHospitalInsert = new SqlCommand(sqlStrHospitalInsert, conn);
                stmtHospitalInsert.CommandTimeout = global.options.QueryShortTimeout;
                SqlParameter prmHospidInsert = new SqlParameter("@hospid", SqlDbType.VarChar, global.MAXHOSPID);
                SqlParameter prmHospstcoInsert = new SqlParameter("@hospstco", SqlDbType.Int);
                SqlParameter prmHospNameInsert = new SqlParameter("@name", SqlDbType.VarChar, global.MAXHOSPNAME);
                stmtHospitalInsert.Parameters.Add(prmHospidInsert);
                stmtHospitalInsert.Parameters.Add(prmHospstcoInsert);
                stmtHospitalInsert.Parameters.Add(prmHospNameInsert);


                //Update - if user has edited the hospital name, it is already correct in table because the lookup_hospital table is user controlled. 
                // If the same file containing the hospital names is loaded at export time, the user edited name will not be overwritten if that option is checked.

                string sqlStrHospitalUpdate = "UPDATE lookup_hospital SET hospstco = @hospstco, name = @name  WHERE hospid = @hospid ";
                // Without overwrite, rows whose user_edited is not 'N' are not matched. The update
                // then affects 0 rows, and the line counts as skipped.
                if (!OverwriteTable.Checked)
                {
                    sqlStrHospitalUpdate += " AND user_edited = 'N' ";
                }

                SqlCommand stmtHospitalUpdate = new SqlCommand(sqlStrHospitalUpdate, conn);
                stmtHospitalUpdate.CommandTimeout = global.options.QueryShortTimeout;
                SqlParameter prmHospidUpdate = new SqlParameter("@hospid", SqlDbType.VarChar, global.MAXHOSPID);
                SqlParameter prmHospstcoUpdate = new SqlParameter("@hospstco", SqlDbType.Int);
                SqlParameter prmHospNameUpdate = new SqlParameter("@name", SqlDbType.VarChar, global.MAXHOSPNAME);
                stmtHospitalUpdate.Parameters.Add(prmHospidUpdate);
                stmtHospitalUpdate.Parameters.Add(prmHospstcoUpdate);
                stmtHospitalUpdate.Parameters.Add(prmHospNameUpdate);


                global.Logger.Log("Starting LoadFile()");

                // The file is opened only after the commands are prepared. A missing or locked
                // file surfaces as an IOException, which is logged, and the method returns false.
                rd = new StreamReader(filename);

                while ((line = rd.ReadLine()) != null)
                {

                    lineNum++;
                    int fieldNum = 0;
                    // Parsing state is reset per line, so a quote never carries over to the next
                    // line.
                    insideQuotes = false;
                    string token = "";
                    hospidKey = null;
                    hospstcoKey = null;
                    hospNameKey = null;

                    // The added comma makes the last field close through the same branch as the
                    // others. For example, VA10333A, 51013, "Arlington Medical Ctr, Wing A" yields
                    // "VA10333A", "51013" and the name with its inner comma kept and the quotes
                    // dropped. An unclosed quote swallows that comma, and the open field stays
                    // null.
                    line += ",";
                    foreach (char c in line)
                    {
                        // "a,b,c" plus the added comma closes exactly fields 0 to 2. "a,b,c,"
                        // reaches a fourth comma, so it is logged and counted as bad data, yet the
                        // first three fields are still used.
                        if (!insideQuotes && c == comma)
                        {
                            if (fieldNum == 0)
                                hospidKey = token.Trim();
                            else if (fieldNum == 1)
                                hospstcoKey = token.Trim();
                            else if (fieldNum == 2)
                                hospNameKey = token.Trim();
                            else
                            {
                                global.Logger.ShowError("Ignoring extra text on line for hospital " + hospidKey);
                                badData++;
                                break;
                            }

                            token = "";
                            fieldNum++;
                        }
                        else if (c == '\"')
                        {
                            insideQuotes = !insideQuotes;
                        }
                        else
                        {
                            token += c;
                        }
                    }
                    //
                    // Update the hospital record
                    //
                    // hospstco is "FIPS county code"
                    // hospNameKey is "Hospital name"
                    //
                    if (hospidKey == null || hospidKey == "")
                    {
                        global.Logger.ShowError("Missing hospital id on line " + lineNum);
                        skipped++;
                    }
                    else if (hospidKey != null && hospidKey.Length > global.MAXHOSPID)
                    {
                        global.Logger.ShowError("Maximum hospital id length (" + global.MAXHOSPID + ") exceed for id = " + hospidKey);
                        skipped++;
                    }
                    else
                    {
                        if (hospNameKey != null && hospNameKey.Length > global.MAXHOSPNAME)
                        {
                            badData++;
                            hospNameKey = hospNameKey.Substring(0, global.MAXHOSPNAME);
                        }

                        if (hospNameKey == "")
                            hospNameKey = null;

                        // A missing or non-numeric county code, including null, makes int.Parse
                        // throw, and the catch leaves -1. Any value of 0 or less is later written
                        // as NULL, so "0" also becomes NULL, and "01001" is stored as 1001.
                        int hospstcoInt = -1;

                        try
                        {
                            hospstcoInt = int.Parse(hospstcoKey);
                        }
                        catch
                        {
                            hospstcoInt = -1;
                        }

                        // The id and name returned through out replace the parsed ones, so the
                        // lookup and both writes use the returned values.
                        ret = global.options.HasSpecialChar(hospidKey, out hospidKey);
                        if (ret)
                        {
                            global.Logger.ShowWarning("Special character(s) removed from Hospital ID: " + hospidKey);
                        }

                        ret = global.options.HasSpecialChar(hospNameKey, out hospNameKey);
                        if (ret)
                        {
                            global.Logger.ShowWarning("Special character(s) removed from Hospital Name: " + hospNameKey);
                        }

                        // select

                        prmHospidKey.Value = hospidKey;
                        // The reader is closed before any other command runs, because one
                        // SqlConnection cannot run a command while a reader on it is open unless
                        // multiple active result sets are enabled.
                        SqlDataReader hospitalExists = stmtHospitalExist.ExecuteReader();
                        bool readRet = hospitalExists.Read();
                        hospitalExists.Close();

                        //insert

                        if (readRet == false && LoadEntireFile.Checked == true)
                        {
                            prmHospidInsert.Value = hospidKey;
                            prmHospstcoInsert.Value = (hospstcoInt > 0) ? (object)hospstcoInt : DBNull.Value;
                            prmHospNameInsert.Value = (hospNameKey == null) ? DBNull.Value : (object)hospNameKey;
                            stmtHospitalInsert.ExecuteNonQuery();
                            inserted++;
                        }

                        //Update
                        if (readRet == true)
                        {
                            prmHospidUpdate.Value = hospidKey;
                            prmHospstcoUpdate.Value = (hospstcoInt > 0) ? (object)hospstcoInt : DBNull.Value;
                            prmHospNameUpdate.Value = (hospNameKey == null) ? DBNull.Value : (object)hospNameKey;

                            rowsUpdated = stmtHospitalUpdate.ExecuteNonQuery();

                            if (rowsUpdated > 0)
                            {
                                edited++;
                            }
                            else
                            {

                                skipped++;
                            }
                        }

                        // The status updates after each line that has an acceptable id. Lines
                        // rejected for their id only change the skipped count, and "inserted"
                        // appears only once at least one row is inserted.
                        StatusArea.Text = edited + " updated, "
                            + ((inserted > 0) ? inserted + " inserted, " : "")
                            + skipped + " skipped";
                    }
                }


                rd.Close();
                global.Logger.Log("Updated hospital table: " + StatusArea.Text);
                return true;
            }
            catch (SqlException e)
            {
                global.Logger.ShowError(e);
                return false;
            }
            catch (System.IO.IOException e)
            {
                global.Logger.ShowError(e);
                return false;
            }
            catch (Exception ex)
            {
                global.Logger.ShowError(ex);
                return false;
            }
            finally
            {
                // The file and the connection are closed here on success and on every caught exception.
                if (rd != null)
                {
                    rd.Close();
                }
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        private void LoadFileButton_Click(object sender, EventArgs e)
        {
            // The path is checked again because the textbox may have changed after validation.
            // Only existence is checked here, not the extension.
            if (!this.ValidFile(this.Filename.Text.Trim()))
            {
                MessageBox.Show("Selected input file does not exist");
            }
            else
            {
                global.Logger.LogHeading("Loading hospital table");
                global.Logger.Log("File: " + this.Filename.Text);

                this.StatusArea.ForeColor = this.ForeColor;
                this.StatusArea.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                // The boolean result is ignored, so after a failure the status still reads
                // "Finished reading file." followed by any counts already written.
                this.LoadFile(this.Filename.Text);
                // FilenameChanged enables only the OK button, never this one, so this screen
                // allows one load.
                this.LoadFileButton.Enabled = false;
                this.StatusArea.Text = "Finished reading file.  " + this.StatusArea.Text;
            }
        }
        #endregion

        #region initialization

        /// <summary>
        /// Clean-up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container when it exists, then lets the base screen release
            // its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls inside the inherited WorkArea. The Load File click is
        /// wired here, while the browse button and textbox handlers are attached in the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DialogFile = new System.Windows.Forms.OpenFileDialog();
            this.StatusArea = new System.Windows.Forms.Label();
            this.BrowseFilenameBtn = new System.Windows.Forms.Button();
            this.Filename = new System.Windows.Forms.TextBox();
            this.Instructions = new System.Windows.Forms.Label();
            this.WindowTitleLabel = new System.Windows.Forms.Label();
            this.OptionsHeader = new System.Windows.Forms.Label();
            this.OverwriteTable = new System.Windows.Forms.CheckBox();
            this.CleanupTable = new System.Windows.Forms.CheckBox();
            this.LoadEntireFile = new System.Windows.Forms.CheckBox();
            this.FormatInstructions = new System.Windows.Forms.Label();
            this.ExampleLine1 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ExampleBox = new System.Windows.Forms.GroupBox();
            this.LoadFileButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.WorkArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
            this.ExampleBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // WorkArea
            // 
            this.WorkArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.WorkArea.Controls.Add(this.label2);
            this.WorkArea.Controls.Add(this.LoadFileButton);
            this.WorkArea.Controls.Add(this.ExampleBox);
            this.WorkArea.Controls.Add(this.FormatInstructions);
            this.WorkArea.Controls.Add(this.LoadEntireFile);
            this.WorkArea.Controls.Add(this.CleanupTable);
            this.WorkArea.Controls.Add(this.OverwriteTable);
            this.WorkArea.Controls.Add(this.OptionsHeader);
            this.WorkArea.Controls.Add(this.WindowTitleLabel);
            this.WorkArea.Controls.Add(this.StatusArea);
            this.WorkArea.Controls.Add(this.BrowseFilenameBtn);
            this.WorkArea.Controls.Add(this.Filename);
            this.WorkArea.Controls.Add(this.Instructions);
            this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WorkArea.Padding = new System.Windows.Forms.Padding(46);
            this.WorkArea.Size = new System.Drawing.Size(569, 482);
            // 
            // Buttons
            // 
            this.Buttons.Location = new System.Drawing.Point(0, 530);
            this.Buttons.Size = new System.Drawing.Size(568, 32);
            // 
            // Banner
            // 
            this.Banner.Size = new System.Drawing.Size(2918, 46);
            // 
            // DialogFile
            // 
            this.DialogFile.Filter = "Text - Comma Separated (*.csv) |*.csv";
            // 
            // StatusArea
            // 
            this.StatusArea.BackColor = System.Drawing.Color.AliceBlue;
            this.StatusArea.Location = new System.Drawing.Point(23, 297);
            this.StatusArea.Name = "StatusArea";
            this.StatusArea.Size = new System.Drawing.Size(492, 29);
            this.StatusArea.TabIndex = 19;
            this.StatusArea.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // BrowseFilenameBtn
            // 
            this.BrowseFilenameBtn.Location = new System.Drawing.Point(446, 96);
            this.BrowseFilenameBtn.Name = "BrowseFilenameBtn";
            this.BrowseFilenameBtn.Size = new System.Drawing.Size(81, 24);
            this.BrowseFilenameBtn.TabIndex = 18;
            this.BrowseFilenameBtn.Text = "Browse...";
            // 
            // Filename
            // 
            this.Filename.CausesValidation = false;
            this.Filename.Location = new System.Drawing.Point(47, 97);
            this.Filename.Name = "Filename";
            this.Filename.Size = new System.Drawing.Size(376, 22);
            this.Filename.TabIndex = 17;
            // 
            // Instructions
            // 
            this.Instructions.Location = new System.Drawing.Point(30, 46);
            this.Instructions.Name = "Instructions";
            this.Instructions.Size = new System.Drawing.Size(500, 48);
            this.Instructions.TabIndex = 16;
            this.Instructions.Text = "Use the browse feature to locate hospital names file.  This file must be a comma " +
    "separated text file (.csv).   (Example: c:\\data\\hospital_names.csv)";
            // 
            // WindowTitleLabel
            // 
            this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WindowTitleLabel.Location = new System.Drawing.Point(19, 15);
            this.WindowTitleLabel.Name = "WindowTitleLabel";
            this.WindowTitleLabel.Size = new System.Drawing.Size(224, 23);
            this.WindowTitleLabel.TabIndex = 23;
            this.WindowTitleLabel.Text = "Load Hospital Table";
            // 
            // OptionsHeader
            // 
            this.OptionsHeader.AutoSize = true;
            this.OptionsHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OptionsHeader.Location = new System.Drawing.Point(20, 137);
            this.OptionsHeader.Name = "OptionsHeader";
            this.OptionsHeader.Size = new System.Drawing.Size(61, 16);
            this.OptionsHeader.TabIndex = 25;
            this.OptionsHeader.Text = "Options";
            // 
            // OverwriteTable
            // 
            this.OverwriteTable.AutoSize = true;
            this.OverwriteTable.Location = new System.Drawing.Point(33, 156);
            this.OverwriteTable.Name = "OverwriteTable";
            this.OverwriteTable.Size = new System.Drawing.Size(260, 20);
            this.OverwriteTable.TabIndex = 26;
            this.OverwriteTable.Text = "Overwrite existing hospital table entries.";
            this.OverwriteTable.UseVisualStyleBackColor = true;
            // 
            // CleanupTable
            // 
            this.CleanupTable.AutoSize = true;
            this.CleanupTable.Location = new System.Drawing.Point(33, 182);
            this.CleanupTable.Name = "CleanupTable";
            this.CleanupTable.Size = new System.Drawing.Size(380, 20);
            this.CleanupTable.TabIndex = 27;
            this.CleanupTable.Text = "Cleanup hospital table.  (Remove entries with 0 discharges.)";
            this.CleanupTable.UseVisualStyleBackColor = true;
            // 
            // LoadEntireFile
            // 
            this.LoadEntireFile.AutoSize = true;
            this.LoadEntireFile.Location = new System.Drawing.Point(33, 208);
            this.LoadEntireFile.Name = "LoadEntireFile";
            this.LoadEntireFile.Size = new System.Drawing.Size(317, 20);
            this.LoadEntireFile.TabIndex = 28;
            this.LoadEntireFile.Text = "Load entire file, including those with 0 discharges.";
            this.LoadEntireFile.UseVisualStyleBackColor = true;
            // 
            // FormatInstructions
            // 
            this.FormatInstructions.Location = new System.Drawing.Point(44, 364);
            this.FormatInstructions.Name = "FormatInstructions";
            this.FormatInstructions.Size = new System.Drawing.Size(471, 37);
            this.FormatInstructions.TabIndex = 29;
            this.FormatInstructions.Text = "Hospitals must be on separate lines with hospital ID, FIPS county code, and name." +
    "  Names may be enclosed in double-quotes.";
            // 
            // ExampleLine1
            // 
            this.ExampleLine1.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExampleLine1.Location = new System.Drawing.Point(6, 36);
            this.ExampleLine1.Name = "ExampleLine1";
            this.ExampleLine1.Size = new System.Drawing.Size(498, 18);
            this.ExampleLine1.TabIndex = 30;
            this.ExampleLine1.Text = "VA10333A, 51013, \"Arlington Medical Ctr, Wing A\"";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Courier New", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(498, 18);
            this.label1.TabIndex = 31;
            this.label1.Text = "VA10322, 51013, Fred Flintstone Hospital";
            // 
            // ExampleBox
            // 
            this.ExampleBox.Controls.Add(this.ExampleLine1);
            this.ExampleBox.Controls.Add(this.label1);
            this.ExampleBox.Location = new System.Drawing.Point(23, 404);
            this.ExampleBox.Name = "ExampleBox";
            this.ExampleBox.Size = new System.Drawing.Size(523, 70);
            this.ExampleBox.TabIndex = 32;
            this.ExampleBox.TabStop = false;
            this.ExampleBox.Text = "Example";
            // 
            // LoadFileButton
            // 
            this.LoadFileButton.Location = new System.Drawing.Point(178, 258);
            this.LoadFileButton.Name = "LoadFileButton";
            this.LoadFileButton.Size = new System.Drawing.Size(115, 24);
            this.LoadFileButton.TabIndex = 33;
            this.LoadFileButton.Text = "Load File";
            this.LoadFileButton.Click += new System.EventHandler(this.LoadFileButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(20, 338);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 16);
            this.label2.TabIndex = 34;
            this.label2.Text = "File Format";
            // 
            // WLoadHospitals
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(568, 562);
            this.Name = "WLoadHospitals";
            this.Text = "Load Hospital Table";
            this.WorkArea.ResumeLayout(false);
            this.WorkArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
            this.ExampleBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
