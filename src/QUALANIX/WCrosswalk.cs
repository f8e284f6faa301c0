/*
 * Loads target values and staged input values from the database, shows one column control per
 * target column, and writes the user's value mappings back. The constructor calls GetColumns,
 * which fills Cols from two queries. The first query groups dataset_values rows by target_column
 * into VMInputColumn objects. The second attaches each STAGE_VALUES row to the column with the
 * same name. CompleteScreen reads the choices held in Cols, clears every dataset_value_id in
 * STAGE_VALUES, and then sets it again for each value that has a choice.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Data;
using CPHRE.DataApplicationBlock;
using System.Data.SqlClient;


namespace QUALANIX
{
    public class WCrosswalk : GWizardScreen
    {
        /// <summary>
        /// Left edge of the stacked column controls inside WorkArea.
        /// </summary>
        private const int StartX = 10;
        /// <summary>
        /// Top of the first column control; 125 places it below instructionsLine2, which runs from
        /// Y 40 to 120 (location 40, height 80).
        /// </summary>
        private const int StartY = 125;

        private System.ComponentModel.IContainer components = null;
        public static string ClassName = "WCrosswalk";

        public static string ProgressDesc = "Crosswalk";
        // global data structure containing columns, input values, and destination values
        private VMInputColumn[] Cols;
        private Label TitleLabel;
        private Label instructionsLine1;
        private Label instructionsLine2;

        #region constructor and destructor SECTION

        public WCrosswalk()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            helpPage = Help.Crosswalk_Map_Input_Values_to_QI_Values;
            //
            // Place our content in the window
            //
            
            GetColumns();
            

            Point autoP = new Point(StartX, StartY);
            // Stacks the controls vertically with a 5-pixel gap: a first control at Y 125 with
            // height 200 puts the next one at 125 + 200 + 5 = 330.
            for (int i = 0; i < Cols.Length; i++) {
                    Cols[i].DrawThyself();
                    Cols[i].Location = autoP;
                    Cols[i].Show();
                    Cols[i].Parent = WorkArea;
                    autoP.Y = autoP.Y + Cols[i].Size.Height + 5;
            }

            // Lets the user scroll to controls that are stacked below the 576-pixel height of
            // WorkArea.
            this.WorkArea.AutoScroll = true;
            
        }

        


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the value mappings chosen on this screen
        /// back to the staging values table.
        /// </summary>
        public override void CompleteScreen()
        {
            // Update the database
            SqlConnection	conn	=	new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString)); // create new connection to the database
			SqlCommand		comm	=	null;  //comm will be the object that we use to make calls to the DB
            try
            {
                conn.Open();
                // Clears every mapping first, so any value left without a choice ends up null
                // instead of keeping an earlier mapping.
                comm = new SqlCommand("UPDATE STAGE_VALUES  set dataset_value_id = null", conn);
                comm.ExecuteNonQuery();


                //Attempt to Execute update query statement
                comm = new SqlCommand("UPDATE STAGE_VALUES  set dataset_value_id = @tg  WHERE " +
                    "target_column = @col  AND (value = @val OR value IS NULL AND @val IS NULL)", conn);
                
                comm.Prepare();


                // The three parameters are created once and reused for every execution; only their
                // Value changes inside the loop.
                SqlParameter mcol = new SqlParameter("@col", SqlDbType.VarChar, 50);
                SqlParameter target = new SqlParameter("@tg", SqlDbType.SmallInt, 4);
                SqlParameter mval = new SqlParameter("@val", SqlDbType.VarChar, 100);
               
                comm.Parameters.Add(mcol);
                comm.Parameters.Add(target);
                comm.Parameters.Add(mval);
                

                foreach (VMInputColumn c in Cols)
                {
                    mcol.Value = c.TargetColumn;
                    foreach (VMInputVal v in c.InputVals)
                    {
                        // Only values with a choice above NoChoice are written; all others stay
                        // null from the clearing update.
                        if (v.MatchedValueId() > VMInputVal.NoChoice)
                        {
                            // A null parameter Value is not sent as SQL NULL, so a null input is
                            // mapped to DBNull.Value.
                            if (v.inputValue == null)
                            {
                                mval.Value = DBNull.Value;
                            }
                            else
                            {
                                mval.Value = v.inputValue;
                            }
                            target.Value = v.MatchedValueId();
                            

                            comm.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (SqlException SQLSe)
            {
                // Logs the failing command text, if there is one, and sets DialogResult to
                // Wizard.ErrorResult.
                global.Logger.ShowError("SQL exception error in SQL Command: " + (comm != null ? comm.CommandText : ""), SQLSe);
                DialogResult = Wizard.ErrorResult;
            }
            catch (Exception EXe)
            {
                global.Logger.ShowError("Error in SQL Command: " + (comm != null ? comm.CommandText : ""), EXe);
                DialogResult = Wizard.ErrorResult;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Initializes the columns we will display
        /// </summary>
        private void GetColumns()
        {
            SqlConnection	conn	=	new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString)); // create new connection to the database
            SqlDataReader dr =null;
            SqlCommand comm =null;
            try
            {
                conn.Open();
                // Read in the columns, construct objects
		        String query;
                // Sorting by target_column keeps each column's rows together, which the grouping
                // loop below relies on. Within a column, sign(id) desc puts positive ids first,
                // then zero, then negatives, each group ascending: ids -1, 0, 3, 1 come out as 1,
                // 3, 0, -1.
                query   =   "SELECT dsv.target_column, dsv.id, dsv.description, " + 
		            " sc.column_number, sc.column_heading, " +
		            " ds.is_required, ds.warning_msg " +
		            " FROM dataset_values dsv " + 
		            " JOIN stage_columns sc ON sc.target_column = dsv.target_column " +
		            " JOIN dataset_columns ds ON ds.target_column = dsv.target_column " +
		            " ORDER BY dsv.target_column, sign(dsv.id) desc, dsv.id";

                comm    =   new SqlCommand(query, conn);
		        dr	=	comm.ExecuteReader();

                // Holds the target column of the previous row; a change in it starts a new column
                // object.
                String lasttc = null;
                VMInputColumn inCol = null;
                ArrayList cols = new ArrayList();
                while(dr.Read()){
                    String tc = dr.GetString(0);
                    int i = dr.GetInt16(1);
                    String d = dr.GetString(2);
                    // Column number -1 and a null heading stand for NULL stage_columns fields.
                    int col_n = -1;
                    String col_h = null;
                    if (!dr.IsDBNull(3))
                        col_n = dr.GetInt16(3);
                    if (!dr.IsDBNull(4))
                        col_h = dr.GetString(4);
                
                    VMQIValue val = new VMQIValue(i, d);
                    // On the first row lasttc is null, so Equals returns false and a column is
                    // created. is_required and warning_msg are read only from the first row of
                    // each column.
                    if (!tc.Equals(lasttc)) {
                        // A column is required only when is_required is exactly "Y".
                        bool req = ((!dr.IsDBNull(5) && dr.GetString(5).Equals("Y")));
                        string warning = "";
                        if (!dr.IsDBNull(6))  {
                            warning = dr.GetString(6);
                        }

                        inCol = new VMInputColumn(tc, req, warning, col_n, col_h);
                        cols.Add(inCol);
                        lasttc = tc;
                    }
                    if (inCol != null)
                        inCol.AddDatasetVal(val);
                }
                dr.Close();
                // Copies the grouped columns into the typed array that the constructor and
                // CompleteScreen use.
                Cols = new VMInputColumn[cols.Count];
		        for(int n = 0; n < cols.Count; n++)
			        Cols[n] = (VMInputColumn)cols[n];

		        // Read in the targets/input values, add to columns
		        query	=	" SELECT sv.target_column, sv.value, sv.num_Occurrences, sv.dataset_value_id " +
			        " FROM STAGE_VALUES sv " +
			        " ORDER BY sv.target_column, sv.dataset_value_id ";
				
        		
		        comm    =	new SqlCommand(query, conn);
                dr =comm.ExecuteReader();
                while (dr.Read()) {
                    String tc      = dr.GetString(0);
                    String v       = null;
                    if (!dr.IsDBNull(1))
                        v = dr.GetString(1);
                    int n_occur    = 0;
                    if (!dr.IsDBNull(2))
                        n_occur = dr.GetInt32(2);
                    // A NULL dataset_value_id is passed on as 0.
                    int match = 0;
                    if (!dr.IsDBNull(3))
                        match = dr.GetInt16(3);
                    bool done = false;
                    // Linear search by column name; the first column with a matching name takes
                    // the value and stops the search.
                    for (int i = 0; i < Cols.Length && !done; i++) {
                        if (Cols[i].TargetColumn.Equals(tc)) {
                            Cols[i].AddInputVal(v, n_occur, match);
                            done = true;
                        }
                    }
                    // In the database we found a refrence to a target column that we
                    // didn't create an object for.  The logic here is wrong
                    if (!done) {
                        global.Logger.ShowError("Found invalid column mapping already referenced in the database.");
                    }
                }
                dr.Close();
            }
            catch (SqlException SQLSe)
            {
                // Logs the error and rethrows it, so the constructor that called GetColumns fails
                // too.
                global.Logger.ShowError(SQLSe);
                throw;
            }
            catch (BadImageFormatException BIFe)
            {
                // This exception is logged and not rethrown.
                global.Logger.ShowError(BIFe);
            }
            finally
            {
                // Closes the connection only when it is open.
                if (conn != null && conn.State==System.Data.ConnectionState.Open) //if we opened the connection, close it.
                {
                    conn.Close();
                }
            }
        }
        #endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QUALANIX.WCrosswalk));
            this.TitleLabel = new System.Windows.Forms.Label();
            this.instructionsLine1 = new System.Windows.Forms.Label();
            this.instructionsLine2 = new System.Windows.Forms.Label();
            this.WorkArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
            this.SuspendLayout();
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Size = new System.Drawing.Size(144, 576);
            // 
            // WorkArea
            // 
            this.WorkArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.WorkArea.AutoScroll = true;
            this.WorkArea.Controls.Add(this.instructionsLine2);
            this.WorkArea.Controls.Add(this.instructionsLine1);
            this.WorkArea.Controls.Add(this.TitleLabel);
            this.WorkArea.Size = new System.Drawing.Size(808, 576);
            // 
            // Buttons
            // 
            this.Buttons.Location = new System.Drawing.Point(0, 624);
            this.Buttons.Size = new System.Drawing.Size(954, 32);
            // 
            // Banner
            // 
            this.Banner.Size = new System.Drawing.Size(1776, 46);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TitleLabel.Location = new System.Drawing.Point(16, 8);
            this.TitleLabel.Name = "TitleLabel";
            this.TitleLabel.Size = new System.Drawing.Size(408, 23);
            this.TitleLabel.TabIndex = 0;
            this.TitleLabel.Text = "Crosswalk - Map Input Values to QI Values";
            // 
            // instructionsLine1
            // 
            this.instructionsLine1.Location = new System.Drawing.Point(0, 0);
            this.instructionsLine1.Name = "instructionsLine1";
            this.instructionsLine1.Size = new System.Drawing.Size(0, 23);
            this.instructionsLine1.TabIndex = 1;
            this.instructionsLine1.Visible = false;
            // 
            // instructionsLine2
            // 
            this.instructionsLine2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.instructionsLine2.Location = new System.Drawing.Point(24, 40);
            this.instructionsLine2.Name = "instructionsLine2";
            this.instructionsLine2.Size = new System.Drawing.Size(648, 80);
            this.instructionsLine2.TabIndex = 0;
            this.instructionsLine2.Text = resources.GetString("instructionsLine2.Text");
            // 
            // WCrosswalk
            // 
            this.ClientSize = new System.Drawing.Size(954, 656);
            this.Name = "WCrosswalk";
            this.Text = "Crosswalk";
            this.WorkArea.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
