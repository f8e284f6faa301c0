/*
 * Wizard screen where the user maps input-file columns to QI dataset variables. The constructor
 * calls GetVarsFromDatabase. That method reads stage_columns into DMInputColumn objects (capped at
 * @global.MAXCOLS) and fills a sample grid from the stage table. It then passes the columns and
 * grid styles to InputVars, and builds the DMQIVariable list from dataset_columns, pre-matching
 * any mapping already saved in stage_columns. When the screen completes, SaveMapping clears every
 * target_column and writes back the QI variable now assigned to each input column.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using QUALANIX;

namespace QUALANIX
{
	/// <summary>
	/// The data mapper window.  The user details the data here.
	/// </summary>
	public class WDataMapper : GWizardScreen
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// InitializeComponent must run before GetVarsFromDatabase, which uses InputVars, QIVars
		/// and DataView. Database errors rethrown there escape this constructor.
		/// </summary>
		public WDataMapper() {
			this.helpPage = Help.Data_Mapping;
			InitializeComponent();
			GetVarsFromDatabase();
			@global.Logger.Log ("In Column Mapper Run()");
			this.DataView.ColumnHeadersVisible = true;
			ToolTip toolTip1 = new ToolTip();
			toolTip1.SetToolTip(this.WindowHeader, "In this screen, you tell Quality Indicators what data it should expect in your file.\n" +
				"You do so by dragging the name of the Quality Indicators variable into the name of the corresponding column in your file.");
			toolTip1 = new ToolTip();
			toolTip1.SetToolTip(this.DataView, "This is the first " + @global.numRowsToStageBeforeColumnMatcher +  
				" rows of your file.  \n\nYou can not change anything here.  However, as you update the data " +
				" mapping, this will be updated,\nshowing you a sample " +
				" of  the data you are assigning to each QI variable." +
				"\n\nTypically, the first row is a file header with column names.  They may be the same" +
				"as the QI variables.  "
				);
		}


		/// <summary>
		/// Nothing runs here; loading happens in the constructor and saving in CompleteScreen.
		/// </summary>
		protected override void Run()
		{
		}

		/// <summary>
		/// Reads the variable names (not related to the dataset)
		/// that are in the stage_columns table, which represents
		/// the input file.  Adds this information to the windows
		/// InputVariables.
		/// </summary>
		private void GetVarsFromDatabase()
		{
			SqlConnection conn = new SqlConnection(QUALANIX.@global.ExtractStringFromSS (QUALANIX.@global.dbSecureConnString));
			SqlDataReader dr = null;
			SqlCommand cmd = null;
			try {
				conn.Open();
				ArrayList readVars = new ArrayList();
				cmd = new SqlCommand (
					"SELECT ss.column_number, ss.column_heading " + 
					"FROM stage_columns as ss " + 
					"ORDER BY column_number", conn);
				dr = cmd.ExecuteReader();
				while (dr.Read()) {
					// GetInt16 requires column_number to be a smallint column; any other type
					// throws InvalidCastException.
					int columnNumb = dr.GetInt16(0);
					// The "column N" fallback is used only in the skip message; unnamed columns
					// are built with the number-only DMInputColumn constructor.
					string st = (dr.IsDBNull(1) ? "column " + columnNumb : dr.GetString(1));
					// A column is skipped once the list is full or its number exceeds the cap.
					// Each skipped column shows its own error. If MAXCOLS were 3, columns 1, 2 and
					// 5 keep 1 and 2 and report 5.
					if(readVars.Count == @global.MAXCOLS || columnNumb > @global.MAXCOLS){
						@global.Logger.ShowError("Only the first " + 
						                         @global.MAXCOLS + 
						                         " colums can be used.  " + 
						                         st + 
						                         " is ignored.  ");
					} else {
						if(! dr.IsDBNull(1)) {
							readVars.Add(new DMInputColumn(columnNumb, dr.GetString(1)));
						} else {
							readVars.Add(new DMInputColumn(columnNumb));
						}
					}
				} // End while
				dr.Close();
				// ShowDataGrid must run before SetVars because it creates colStyles, which
				// InputVars receives. The grid shows col1 through colN, where N is the number of
				// kept columns.
				ShowDataGrid (conn, readVars.Count);
				InputVars.SetVars(readVars, colStyles, DataView);
				
			} catch (System.Data.SqlClient.SqlException ex) {
				// The error is shown, the connection closed and the exception rethrown, so the
				// dataset-column part below never runs. The finally block still closes the reader.
				QUALANIX.@global.Logger.ShowError (ex);
				conn.Close();
				throw;
			} catch (System.Exception ex) {
				QUALANIX.@global.Logger.ShowError (ex);
				conn.Close();
				throw;
			}
			finally {
				// Always call Close when done reading.
				if (dr != null) {
					dr.Close();
				}
			}
			
			//List of dataset columns
			try {
				ArrayList list = new ArrayList ();
				
				// QI v3.0 allow APRDRG.  Uses version for for APR DRG (aprdrg_required)
				string aprdrgMethod = "tt.is_required ";
				// Same choice of required flag column as the Quick Check report.
				if (@global.CurrentMapping.Use3MGrouper)
				{
					aprdrgMethod = "tt.aprdrg_required";
				}
				
				// Only source 'FILE' variables are offered. mm.column_number is null for variables
				// not yet mapped.
				string columnCmd = "SELECT tt.target_column, " 
					+ aprdrgMethod 
					+ ", mm.column_number, " 
					+ "tt.description, tt.target_type "
					+ " FROM DATASET_COLUMNS tt " 
					+ "  LEFT OUTER JOIN STAGE_COLUMNS as mm " 
					+ "ON tt.target_column = mm.target_column "
					+ " WHERE tt.source = 'FILE' "
					+ " ORDER BY tt.sort_order";
				
				cmd = new SqlCommand(columnCmd,conn);
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					string colName = dr.GetString(0);
					// Description and target_type are read with GetString, so they must be
					// non-null.
					string desc = dr.GetString(3);
					string target_type = dr.GetString(4);
					// A SQL NULL arrives as DBNull, not null, so the null test passes. DBNull
					// equals neither "Y" nor "y", so such a row ends up not required.
					bool required = (! (dr[1] == null)) && (dr[1].Equals ("Y") || dr[1].Equals ("y"));
					int mapTo = -1;
					
					DMQIVariable variableToAdd = new DMQIVariable (required, colName, desc, target_type, QIVars);
					if (! dr.IsDBNull(2) ) { // there is a match
						mapTo = dr.GetInt16(2);
						// Restores an existing mapping by column number before the variable is
						// added to the list.
						InputVars.MatchQIToInputByNumber (variableToAdd, mapTo);
					}
					list.Add (variableToAdd);
				}
				// QIVars receives the whole list at once after the loop.
				this.QIVars.SetVars (list);
			} finally {
				if (dr != null) {
					dr.Close ();
				}
				// Closes the connection on the success path too; the first try block only closes
				// it on error.
				if (conn != null) {
					conn.Close();
				}
			}
		}
		
		/// <summary>
		/// The base screen completes first, then the mapping is written.
		/// </summary>
		public override void CompleteScreen()
		{
			base.CompleteScreen();
			SaveMapping();
		}
		
		private void SaveMapping() {
			SqlConnection conn = new SqlConnection(QUALANIX.@global.ExtractStringFromSS (QUALANIX.@global.dbSecureConnString));
			SqlCommand comm = null;
			
			try {
				conn.Open();
				// Clearing every target_column first means any input column left without a QI
				// variable stays null after the save.
				comm = new SqlCommand (
					"UPDATE STAGE_COLUMNS set target_column = null", 
					conn);
				comm.ExecuteNonQuery ();
				comm = new SqlCommand (
					"UPDATE STAGE_COLUMNS set target_column = @tg " +
					" WHERE column_number = @num", conn);
				comm.Prepare ();
				SqlParameter varColName = new SqlParameter ("@tg", 
				                                            SqlDbType.VarChar, 30);
				SqlParameter varColNum = new SqlParameter ("@num", 
				                                           SqlDbType.Int, 30);
				comm.Parameters.Add (varColName);
				comm.Parameters.Add (varColNum);
				
				// Each input column with an assigned QI variable writes that variable's Text as
				// its target_column. Unassigned columns are skipped. No catch here, so errors
				// reach the caller after the connection closes.
				for (int i = 0; i < InputVars.Cols.Length; i++){
					if (InputVars.Cols[i].qiv != null) {
						varColName.Value = InputVars.Cols[i].qiv.Text;
						varColNum.Value = InputVars.Cols[i].column_number;
						comm.ExecuteNonQuery ();
					}
				}
			} finally {
				if (conn != null) {
					conn.Close ();
				}
			}
		}
		
		/// <summary>
		/// One style per grid column, filled by ShowDataGrid and shared with InputVars by index.
		/// </summary>
		private DataGridColumnStyle[] colStyles;
		private System.Windows.Forms.Panel InputPanel;
		private System.Windows.Forms.Panel QIPanel;
		private System.Windows.Forms.Label WindowHeader;
		private System.Windows.Forms.Label InputVarHeading;
		private System.Windows.Forms.Label QIVarHeading;
		private System.Windows.Forms.Label HeaderInputVariable1;
		private System.Windows.Forms.Label HeaderQIVariable1;
		private System.Windows.Forms.Label HeaderInputVariable2;
		private System.Windows.Forms.Label HeaderQIVariable2;
		private QUALANIX.DMListOfInputVariablesWindow InputVars;
		private QUALANIX.DMListOfQIVariablesWindow QIVars;
		public System.Windows.Forms.DataGrid DataView;
		private System.Data.DataSet GridDataSet;
		
		/// <summary>
		/// Builds the grid query and styles together. For numCols 3 the query is "SELECT row_number
		/// , col1, col2, col3 FROM stage ORDER BY row_number", with headers "- 1 -" to "- 3 -".
		/// Mapping "Table" to "stage" names the filled table to match tableStyle.MappingName, so
		/// the styles apply.
		/// </summary>
		private void ShowDataGrid (System.Data.SqlClient.SqlConnection conn, int numCols) {
			this.colStyles = new DataGridColumnStyle[numCols];
			DataGridColumnStyle colStyle;
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "stage";
			
			SqlDataAdapter myDataAdapter = new SqlDataAdapter();
			myDataAdapter.TableMappings.Add("Table", "stage");
			
			string selectQuery = "SELECT row_number ";
			int i;
			// Also bounded by MAXCOLS, so colStyles never gets more entries than the cap allows.
			for (i = 1; i <= numCols && i <= @global.MAXCOLS; i++){
				String colName = "col" + i;
				selectQuery +=  ", " + colName;
				colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName   = colName;
				colStyle.NullText  = "";
				colStyle.HeaderText = "- " + i + " -";
				colStyle.Width = 60;
				tableStyle.GridColumnStyles.Add(colStyle);
				this.colStyles[i-1] = tableStyle.GridColumnStyles[i-1];
			}
			selectQuery += " FROM stage ORDER BY row_number";
			SqlCommand myCommand = new SqlCommand(selectQuery, conn);
			myCommand.CommandType = CommandType.Text;
			myDataAdapter.SelectCommand = myCommand;

			GridDataSet = new DataSet("stage");
			// The connection is already open, so Fill leaves it open for the caller to close.
			myDataAdapter.Fill(GridDataSet);
			DataView.SetDataBinding(GridDataSet, "stage");
			DataView.TableStyles.Add(tableStyle);
		}
		
		/// <summary>
		/// Releases designer components before base disposal.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout: input list on the left, QI list on the right, sample grid below.
		/// </summary>
		private void InitializeComponent() {
			this.InputVarHeading = new System.Windows.Forms.Label();
			this.QIVarHeading = new System.Windows.Forms.Label();
			this.HeaderInputVariable1 = new System.Windows.Forms.Label();
			this.HeaderQIVariable1 = new System.Windows.Forms.Label();
			this.InputPanel = new System.Windows.Forms.Panel();
			this.HeaderInputVariable2 = new System.Windows.Forms.Label();
			this.HeaderQIVariable2 = new System.Windows.Forms.Label();
			this.InputVars = new QUALANIX.DMListOfInputVariablesWindow();
			this.QIPanel = new System.Windows.Forms.Panel();
			this.QIVars = new QUALANIX.DMListOfQIVariablesWindow();
			this.DataView = new System.Windows.Forms.DataGrid();
			this.WindowHeader = new System.Windows.Forms.Label();
			this.WorkArea.SuspendLayout();
			this.InputPanel.SuspendLayout();
			this.QIPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.DataView)).BeginInit();
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 1731);
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.WindowHeader);
			this.WorkArea.Controls.Add(this.DataView);
			this.WorkArea.Controls.Add(this.QIPanel);
			this.WorkArea.Controls.Add(this.InputPanel);
			this.WorkArea.Controls.Add(this.QIVarHeading);
			this.WorkArea.Controls.Add(this.InputVarHeading);
			this.WorkArea.DockPadding.Bottom = 32;
			this.WorkArea.DockPadding.Top = 46;
			this.WorkArea.ForeColor = System.Drawing.Color.DarkBlue;
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(712, 585);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 632);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(834, 32);
			// 
			// Banner
			// 
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(3528, 46);
			// 
			// InputVarHeading
			// 
			this.InputVarHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.InputVarHeading.ForeColor = System.Drawing.Color.Blue;
			this.InputVarHeading.Location = new System.Drawing.Point(120, 40);
			this.InputVarHeading.Name = "InputVarHeading";
			this.InputVarHeading.Size = new System.Drawing.Size(160, 16);
			this.InputVarHeading.TabIndex = 0;
			this.InputVarHeading.Text = "Input File Variables";
			this.InputVarHeading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// QIVarHeading
			// 
			this.QIVarHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.QIVarHeading.ForeColor = System.Drawing.Color.Blue;
			this.QIVarHeading.Location = new System.Drawing.Point(464, 32);
			this.QIVarHeading.Name = "QIVarHeading";
			this.QIVarHeading.Size = new System.Drawing.Size(216, 24);
			this.QIVarHeading.TabIndex = 1;
			this.QIVarHeading.Text = "Variables Used By QI Software";
			this.QIVarHeading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// HeaderInputVariable1
			// 
			this.HeaderInputVariable1.AutoSize = true;
			this.HeaderInputVariable1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HeaderInputVariable1.Location = new System.Drawing.Point(0, 0);
			this.HeaderInputVariable1.Name = "HeaderInputVariable1";
			this.HeaderInputVariable1.Size = new System.Drawing.Size(91, 18);
			this.HeaderInputVariable1.TabIndex = 3;
			this.HeaderInputVariable1.Text = "Input Variable";
			// 
			// HeaderQIVariable1
			// 
			this.HeaderQIVariable1.AutoSize = true;
			this.HeaderQIVariable1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HeaderQIVariable1.Location = new System.Drawing.Point(200, 0);
			this.HeaderQIVariable1.Name = "HeaderQIVariable1";
			this.HeaderQIVariable1.Size = new System.Drawing.Size(59, 18);
			this.HeaderQIVariable1.TabIndex = 5;
			this.HeaderQIVariable1.Text = "Maps To";
			// 
			// InputPanel
			// 
			this.InputPanel.BackColor = System.Drawing.Color.WhiteSmoke;
			this.InputPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.InputPanel.Controls.Add(this.HeaderInputVariable2);
			this.InputPanel.Controls.Add(this.HeaderQIVariable2);
			this.InputPanel.Controls.Add(this.InputVars);
			this.InputPanel.Controls.Add(this.HeaderQIVariable1);
			this.InputPanel.Controls.Add(this.HeaderInputVariable1);
			this.InputPanel.Location = new System.Drawing.Point(8, 64);
			this.InputPanel.Name = "InputPanel";
			this.InputPanel.Size = new System.Drawing.Size(416, 328);
			this.InputPanel.TabIndex = 6;
			// 
			// HeaderInputVariable2
			// 
			this.HeaderInputVariable2.AutoSize = true;
			this.HeaderInputVariable2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HeaderInputVariable2.Location = new System.Drawing.Point(0, 16);
			this.HeaderInputVariable2.Name = "HeaderInputVariable2";
			this.HeaderInputVariable2.Size = new System.Drawing.Size(160, 18);
			this.HeaderInputVariable2.TabIndex = 15;
			this.HeaderInputVariable2.Text = "(Column Number: Name)";
			// 
			// HeaderQIVariable2
			// 
			this.HeaderQIVariable2.AutoSize = true;
			this.HeaderQIVariable2.BackColor = System.Drawing.Color.WhiteSmoke;
			this.HeaderQIVariable2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HeaderQIVariable2.ForeColor = System.Drawing.Color.DarkBlue;
			this.HeaderQIVariable2.Location = new System.Drawing.Point(200, 16);
			this.HeaderQIVariable2.Name = "HeaderQIVariable2";
			this.HeaderQIVariable2.Size = new System.Drawing.Size(75, 18);
			this.HeaderQIVariable2.TabIndex = 14;
			this.HeaderQIVariable2.Text = "QI Variable";
			// 
			// InputVars
			// 
			this.InputVars.AutoScroll = true;
			this.InputVars.BackColor = System.Drawing.Color.WhiteSmoke;
			this.InputVars.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.InputVars.Location = new System.Drawing.Point(0, 46);
			this.InputVars.Name = "InputVars";
			this.InputVars.Size = new System.Drawing.Size(414, 280);
			this.InputVars.TabIndex = 6;
			// 
			// QIPanel
			// 
			this.QIPanel.AutoScroll = true;
			this.QIPanel.BackColor = System.Drawing.Color.WhiteSmoke;
			this.QIPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.QIPanel.Controls.Add(this.QIVars);
			this.QIPanel.Location = new System.Drawing.Point(456, 62);
			this.QIPanel.Name = "QIPanel";
			this.QIPanel.Size = new System.Drawing.Size(224, 328);
			this.QIPanel.TabIndex = 7;
			// 
			// QIVars
			// 
			this.QIVars.AutoScroll = true;
			this.QIVars.BackColor = System.Drawing.Color.WhiteSmoke;
			this.QIVars.Dock = System.Windows.Forms.DockStyle.Fill;
			this.QIVars.Location = new System.Drawing.Point(0, 0);
			this.QIVars.Name = "QIVars";
			this.QIVars.Size = new System.Drawing.Size(222, 326);
			this.QIVars.TabIndex = 0;
			// 
			// DataView
			// 
			this.DataView.AllowNavigation = false;
			this.DataView.BackgroundColor = System.Drawing.Color.WhiteSmoke;
			this.DataView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.DataView.CaptionBackColor = System.Drawing.Color.AliceBlue;
			this.DataView.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.DataView.CaptionForeColor = System.Drawing.Color.Blue;
			this.DataView.CaptionText = "Sample View of Input File Data";
			this.DataView.DataMember = "";
			this.DataView.FlatMode = true;
			this.DataView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.DataView.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.DataView.HeaderForeColor = System.Drawing.Color.Black;
			this.DataView.Location = new System.Drawing.Point(8, 400);
			this.DataView.Name = "DataView";
			this.DataView.ReadOnly = true;
			this.DataView.Size = new System.Drawing.Size(672, 176);
			this.DataView.TabIndex = 8;
			// 
			// WindowHeader
			// 
			this.WindowHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WindowHeader.ForeColor = System.Drawing.Color.Black;
			this.WindowHeader.Location = new System.Drawing.Point(16, 8);
			this.WindowHeader.Name = "WindowHeader";
			this.WindowHeader.Size = new System.Drawing.Size(648, 24);
			this.WindowHeader.TabIndex = 9;
			this.WindowHeader.Text = "Data Mapping";
			// 
			// WDataMapper
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(834, 664);
			this.Name = "WDataMapper";
			this.Text = "Data Mapping";
			
			WorkArea.ResumeLayout(false);
			InputPanel.ResumeLayout(false);
			QIPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.DataView)).EndInit();
		}
		#endregion

	}
}
