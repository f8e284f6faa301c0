/*
 * Editor for the automatch_columns table, which maps source column headings to target columns. On
 * construction it loads the target column names from dataset_columns into the combo box and adds
 * one row per stored mapping. Each row has a CheckBox (the heading) and a Label (the target). Four
 * parallel ArrayLists hold the row's controls and its flags, all at the same index. Add and update
 * changes stay in memory until CompleteScreen writes them. Delete acts on the database at once.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace QUALANIX {
	
	public class WAutomatchTable : QIScreen {

		public WAutomatchTable() {
			InitializeComponent();
			// The first row is placed 5 pixels plus one LineSpacing below the entry box. Its
			// columns line up with the two headings, and AddMapping moves both points down for
			// each new row.
			nextInp = new Point (NewSourceCol.Location.X, NewSourceCol.Location.Y + LineSpacing + 5);
			nextTg  = new Point (HeadingQIVariable.Location.X, nextInp.Y);
			inpSize = HeadingSource.Size;
			tgSize  = HeadingQIVariable.Size;

			// This call must come after the layout fields are set, because AddMapping places rows
			// with nextInp, nextTg, inpSize and tgSize.
			GetColumns();

			Buttons.NextBtn.Text = "Save";
			Buttons.BackBtn.Visible = false;
		}

		/// <summary>
		/// Any exception is shown through the logger and ends the load, so the rows read before it
		/// stay on screen. The finally block closes the connection on both the success and failure
		/// paths.
		/// </summary>
		private void GetColumns() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			string sql = null;
			SqlDataReader reader = null;

			try {
				// Setup DB connection
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();


				// Get Target Table columns
				sql = "SELECT target_column FROM dataset_columns ORDER by target_column";
				cmd = new SqlCommand (sql, conn);
				cmd.CommandTimeout = @global.options.QueryShortTimeout;
				reader = cmd.ExecuteReader();
				
				while (reader.Read()) {
					NewQIColumn.Items.Add( (string)reader["target_column"] );
				}
				reader.Close();

				// Get column mapping rows on server
				sql = "SELECT column_heading, target_column FROM automatch_columns ORDER BY column_heading";
				cmd = new SqlCommand (sql, conn);
				cmd.CommandTimeout = @global.options.QueryShortTimeout;
				reader = cmd.ExecuteReader();

				while (reader.Read()) {        
					// Passing true marks the row as stored in the database and not yet changed.
					// CompleteScreen skips such a row unless it is edited later.
					AddMapping ((string)reader["column_heading"], (string)reader["target_column"], true);
				}
				reader.Close();
			}
			catch (SqlException ex) {
				@global.Logger.ShowError(ex);
			}
			catch (System.Exception ex) {
				@global.Logger.ShowError(ex);
			}
			finally {
				if (conn != null && conn.State == ConnectionState.Open) {
					conn.Close();
				}
			}
		}


		
		/// <summary>
		/// A heading that matches an existing row (exact string comparison after trimming) only
		/// replaces that row's target and marks it changed. The row keeps its FromDatabase flag.
		/// For example, if a stored heading "AGE" is given a new target, the row is later saved
		/// with UPDATE, not INSERT. A null argument adds nothing.
		/// </summary>
		public void AddMapping (string source, string target, bool rowFromDatabase) {
			if (source == null || target == null) {
				return;
			}
			source = source.Trim ();
			target = target.Trim ();

			// Check if the source column is already listed, if so update it 
			for (int i=0; i<SourceCols.Count; i++) {
				if (((CheckBox)SourceCols[i]).Text == source) {
					this.IsUpdated[i] = true;
					((Label)TargetCols[i]).Text = target;
					return;
				}
			}

			CheckBox cb = new CheckBox();
			Label  lb = new Label();

			this.SourceCols.Add (cb);
			this.TargetCols.Add (lb);
			// Only rows entered by the user start out changed, so they are inserted on save.
			this.IsUpdated.Add (!rowFromDatabase);
			this.FromDatabase.Add (rowFromDatabase);

			cb.Text = source;
			lb.Text = target;
			cb.Location = nextInp;
			lb.Location = nextTg;
			cb.Size = inpSize;
			lb.Size = tgSize;

			cb.Parent = ColumnListPanel;
			lb.Parent = ColumnListPanel;

			// Each new row goes LineSpacing (18) pixels below the previous one.
			nextInp.Y += LineSpacing;
			nextTg.Y  += LineSpacing;
		}


		/// <summary>
		/// One connection and two parameterized commands are reused for every row. Only rows
		/// flagged in IsUpdated are written: rows from the database get UPDATE and new rows get
		/// INSERT. A row-count other than 1 is reported and the loop continues. An exception stops
		/// the remaining rows.
		/// </summary>
		public override void CompleteScreen () {
			SqlConnection conn = null;
			SqlCommand update_cmd = null;
			SqlCommand insert_cmd = null;
			string update_sql = null;
			string insert_sql = null;

			try {
				// Setup DB connection
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				// Setup our update query
				update_sql = "UPDATE automatch_columns SET target_column = @tg WHERE column_heading = @inp";
				update_cmd = new SqlCommand (update_sql, conn );
				// Target values are typed as VarChar of 50 characters and headings as VarChar of
				// 100, in both commands.
				SqlParameter updateTG = new SqlParameter ("@tg", SqlDbType.VarChar,50);
				SqlParameter updateCN = new SqlParameter ("@inp", SqlDbType.VarChar, 100);
				
				update_cmd.Parameters.Add (updateTG);
				update_cmd.Parameters.Add (updateCN);


				// Setup our insert query
				insert_sql = "INSERT INTO automatch_columns (column_heading, target_column) VALUES (@inp , @tg)";		
				insert_cmd = new SqlCommand (insert_sql, conn);
				SqlParameter insertTG = new SqlParameter ("@tg", SqlDbType.VarChar,50);
				SqlParameter insertCN = new SqlParameter ("@inp", SqlDbType.VarChar,100);
				insert_cmd.Parameters.Add (insertTG);
				insert_cmd.Parameters.Add (insertCN);

				// Add rows to the database that do not exist (i.e. not FromDatabase)
				// Update rows that already in the database

				for (int i=0; i<SourceCols.Count; i++) {
					if ((bool) IsUpdated[i]) {
						string src = ((CheckBox)SourceCols[i]).Text;
						string tgt = ((Label)  TargetCols[i]).Text;
						
						if ((bool) FromDatabase[i]) {
							updateCN.Value = src;
							updateTG.Value = tgt;
							if (update_cmd.ExecuteNonQuery() != 1)
								@global.Logger.ShowError ("Error updating ("+src+", "+tgt+")");
						}
						else {
							insertCN.Value = src;
							insertTG.Value = tgt;
							if (insert_cmd.ExecuteNonQuery() != 1)
								@global.Logger.ShowError ("Error inserting ("+src+", "+tgt+")");
						}
					}
				}
			}
			catch (SqlException ex) {
				@global.Logger.ShowError(ex);
			}
			catch (System.Exception ex) {
				@global.Logger.ShowError(ex);
			}
			finally {
				if (conn != null && conn.State == ConnectionState.Open) {
					conn.Close();
				}
			}
		}
		
		/// <summary>
		/// Nothing happens if the heading is blank or no target is selected. Going through
		/// AddMapping means an existing heading is updated instead of duplicated.
		/// </summary>
		private void AddNewButton_Click(object sender, System.EventArgs e) {

			string src = NewSourceCol.Text;

			if (src == null || src.Trim().Length == 0 
				|| NewQIColumn.SelectedIndex == -1)
				return;

			string tg = (string) NewQIColumn.Items[NewQIColumn.SelectedIndex];
			
			this.AddMapping (src, tg, false);
		}

		/// <summary>
		/// Each checked row is deleted from the database and removed from the screen in a single
		/// pass. There is no separate save step for deletes.
		/// </summary>
		private void DeleteCheckedButton_Click(object sender, System.EventArgs e) {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			string sql = null;
			try {
				// Setup DB connection
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();


				sql = "DELETE automatch_columns WHERE column_heading = @src";
				SqlParameter SrcParam = new SqlParameter ("@src", SqlDbType.VarChar, 100);
				cmd = new SqlCommand (sql, conn);
				cmd.CommandTimeout = @global.options.QueryShortTimeout;
				cmd.Parameters.Add (SrcParam);

				// The loop runs backward so that RemoveAt does not shift the indexes of rows still
				// to be visited.
				for (int i=SourceCols.Count-1; i>=0; i--) {
					if (((CheckBox)SourceCols[i]).Checked) {
						CheckBox src  = (CheckBox)SourceCols[i];
						Label    dest = (Label)TargetCols[i];
						  
						SrcParam.Value = src.Text;

						// A row added in this session but not yet saved matches no database row.
						// The count is then 0 and a message is shown, but the row is still removed
						// below.
						if (cmd.ExecuteNonQuery() != 1) {
							@global.Logger.ShowError ("Could not remove column "+ src.Text);
						}
						
						// All four lists are trimmed at the same index to keep them parallel.
						src.Dispose();
						dest.Dispose();
						SourceCols.RemoveAt(i);
						TargetCols.RemoveAt(i);
						IsUpdated.RemoveAt(i);
						FromDatabase.RemoveAt(i);
					}
				}
			}
			catch (SqlException ex) {
				@global.Logger.ShowError(ex);
			}
			catch (System.Exception ex) {
				@global.Logger.ShowError(ex);
			}
			finally {
				if (conn != null && conn.State == ConnectionState.Open) {
					conn.Close();
				}
			}
		}

		/// <summary>
		/// When a special character is found, the last character is dropped. Assigning Text raises
		/// TextChanged again, so the check reruns on the shortened text until it passes.
		/// </summary>
		private void NewSourceCol_TextChanged(object sender, System.EventArgs e) {
			bool specialChar = @global.options.HasSpecialChar(NewSourceCol.Text);

			if (specialChar == true) {
				MessageBox.Show("Special characters not allowed in source name");
				if (NewSourceCol.Text.Length > 1) 
					NewSourceCol.Text = NewSourceCol.Text.Substring(0, NewSourceCol.Text.Length-1);
				else 
					NewSourceCol.Text = "";
			}

		}        		

		#region Declarations

		#region Components

		private System.ComponentModel.IContainer components;

		#endregion

		#region Form Widgets

		private System.Windows.Forms.Label ScreenTitle;
		private System.Windows.Forms.Panel ColumnListPanel;
		private Label HeadingSource;
		private Label HeadingQIVariable;
		private TextBox NewSourceCol;
		private Button AddNewButton;
		private ComboBox NewQIColumn;
		private Button DeleteCheckedButton;
		
		#endregion

		#region Other

		/// <summary>
		/// Index i in all four lists describes the same row. SourceCols holds CheckBoxes and
		/// TargetCols holds Labels.
		/// </summary>
		private ArrayList SourceCols = new ArrayList();
		private ArrayList TargetCols = new ArrayList();
		private ArrayList IsUpdated = new ArrayList();
		private ArrayList FromDatabase = new ArrayList();

		private Point nextInp;
		private Point nextTg;

		private Size inpSize;
		private Size tgSize;

		/// <summary>
		/// Vertical distance in pixels between consecutive mapping rows.
		/// </summary>
		private int LineSpacing = 18;

		#endregion

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
      this.ScreenTitle               = new System.Windows.Forms.Label();
      this.ColumnListPanel           = new System.Windows.Forms.Panel();
      this.AddNewButton              = new System.Windows.Forms.Button();
      this.NewQIColumn               = new System.Windows.Forms.ComboBox();
      this.NewSourceCol              = new System.Windows.Forms.TextBox();
      this.HeadingSource             = new System.Windows.Forms.Label();
      this.HeadingQIVariable         = new System.Windows.Forms.Label();
      this.DeleteCheckedButton       = new System.Windows.Forms.Button();
      this.WorkArea.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
      this.ColumnListPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // WorkArea
      // 
      this.WorkArea.Controls.Add(this.DeleteCheckedButton);
      this.WorkArea.Controls.Add(this.HeadingQIVariable);
      this.WorkArea.Controls.Add(this.HeadingSource);
      this.WorkArea.Controls.Add(this.ColumnListPanel);
      this.WorkArea.Controls.Add(this.ScreenTitle);
      this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.WorkArea.Size = new System.Drawing.Size(662, 435);
      // 
      // Buttons
      // 
      this.Buttons.Location = new System.Drawing.Point(0, 483);
      this.Buttons.Size = new System.Drawing.Size(662, 32);
      // 
      // Banner
      // 
      this.Banner.Size = new System.Drawing.Size(868, 46);
      // 
      // ScreenTitle
      // 
      this.ScreenTitle.AutoSize = true;
      this.ScreenTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
      this.ScreenTitle.Location = new System.Drawing.Point(148, 11);
      this.ScreenTitle.Name = "ScreenTitle";
      this.ScreenTitle.Size = new System.Drawing.Size(196, 20);
      this.ScreenTitle.TabIndex = 0;
      this.ScreenTitle.Text = "Data Mapper Shortcuts";
      // 
      // ColumnListPanel
      // 
      this.ColumnListPanel.AutoScroll = true;
      this.ColumnListPanel.Controls.Add(this.AddNewButton);
      this.ColumnListPanel.Controls.Add(this.NewQIColumn);
      this.ColumnListPanel.Controls.Add(this.NewSourceCol);
      this.ColumnListPanel.Location = new System.Drawing.Point(-1, 76);
      this.ColumnListPanel.Name = "ColumnListPanel";
      this.ColumnListPanel.Size = new System.Drawing.Size(658, 311);
      this.ColumnListPanel.TabIndex = 1;
      // 
      // AddNewButton
      // 
      this.AddNewButton.Location = new System.Drawing.Point(529, 3);
      this.AddNewButton.Name = "AddNewButton";
      this.AddNewButton.Size = new System.Drawing.Size(104, 23);
      this.AddNewButton.TabIndex = 2;
      this.AddNewButton.Text = "Add/Update";
      this.AddNewButton.UseVisualStyleBackColor = true;
      this.AddNewButton.Click += new System.EventHandler(this.AddNewButton_Click);
      // 
      // NewQIColumn
      // 
      this.NewQIColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.NewQIColumn.FormattingEnabled = true;
      this.NewQIColumn.Location = new System.Drawing.Point(289, 3);
      this.NewQIColumn.Name = "NewQIColumn";
      this.NewQIColumn.Size = new System.Drawing.Size(218, 24);
      this.NewQIColumn.TabIndex = 1;
      // 
      // NewSourceCol
      // 
      this.NewSourceCol.Location = new System.Drawing.Point(12, 3);
      this.NewSourceCol.MaxLength = 50;
      this.NewSourceCol.Name = "NewSourceCol";
      this.NewSourceCol.Size = new System.Drawing.Size(243, 22);
      this.NewSourceCol.TabIndex = 0;
      this.NewSourceCol.TextChanged += new System.EventHandler(this.NewSourceCol_TextChanged);
      // 
      // HeadingSource
      // 
      this.HeadingSource.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))));
      this.HeadingSource.Location = new System.Drawing.Point(11, 57);
      this.HeadingSource.Name = "HeadingSource";
      this.HeadingSource.Size = new System.Drawing.Size(243, 16);
      this.HeadingSource.TabIndex = 2;
      this.HeadingSource.Text = "Source Variable Name";
      // 
      // HeadingQIVariable
      // 
      this.HeadingQIVariable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))));
      this.HeadingQIVariable.Location = new System.Drawing.Point(285, 57);
      this.HeadingQIVariable.Name = "HeadingQIVariable";
      this.HeadingQIVariable.Size = new System.Drawing.Size(221, 16);
      this.HeadingQIVariable.TabIndex = 3;
      this.HeadingQIVariable.Text = "QI Variable Name";
      // 
      // DeleteCheckedButton
      // 
      this.DeleteCheckedButton.Location = new System.Drawing.Point(14, 393);
      this.DeleteCheckedButton.Name = "DeleteCheckedButton";
      this.DeleteCheckedButton.Size = new System.Drawing.Size(130, 23);
      this.DeleteCheckedButton.TabIndex = 4;
      this.DeleteCheckedButton.Text = "DeleteSelected";
      this.DeleteCheckedButton.UseVisualStyleBackColor = true;
      this.DeleteCheckedButton.Click += new System.EventHandler(this.DeleteCheckedButton_Click);
      // 
      // WAutomatchTable
      // 
      this.ClientSize = new System.Drawing.Size(662, 515);
      this.Name = "WAutomatchTable";
      this.Text = "Data Mapper Shortcuts";
      this.WorkArea.ResumeLayout(false);
      this.WorkArea.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
      this.ColumnListPanel.ResumeLayout(false);
      this.ColumnListPanel.PerformLayout();
      this.ResumeLayout(false);

		}
		#endregion
	}
}
