using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

/*******************************************************************************************
 * WVerifyFile.cs
 ******************************************************************************************* 
 * Procedure Order:
 * 
 * 1) Constructor
 * 2) ProcessFile()
 * 3) SaveColumnHeadersToDatabase()
 * 4) PrepareToReadFile() - reads through entire file
 * 5) FinishWithFile()
 * 
 * 
 * Also, the following procedure is called through the FileReaderScreen inheritance:
 * 
 * 6) ProcessRow()
 * 7) UpdateStatsDisplay()
 * 
 * Forms:
 * 
 * 8) ShowVarCountBtn_Click()
 * 
 * Purpose: Read the file, collecting statistics about it along the way
 * 
 * Other Key Internal Methods: VarCountsString()
 ******************************************************************************************/

namespace QUALANIX
{
	/// <summary>
	/// Summary description for VerifyFile.  This class reads through the file stats gets basic stats
	/// </summary>
	public class WVerifyFile : QUALANIX.FileReaderScreen
	{
		#region Fields

		private System.Windows.Forms.Button ShowVarCountBtn;
		private System.Windows.Forms.Label CountMostFreq;
		private System.Windows.Forms.Label CountMinMax;
		private System.Windows.Forms.Label CountFirstRow;
		private System.Windows.Forms.Label MostFreqLabel;
		private System.Windows.Forms.Label MaxLabel;
		private System.Windows.Forms.Label FirstRowLabel;
		private System.Windows.Forms.Label ColumnsLabel;

		private SqlParameter rownumParm;
		private SqlCommand insertIntoStageCmd;
		private SqlParameter[] insertIntoStageParms;
		private bool StageData = false;
		private bool SkipRead = false;
		
		private int minCols = global.MAXCOLS;		// minimum number of columns in a row
		private int maxCols = 0;					// maximum number of columns in a row
		private bool HasSpecChr = false;

		/// <summary>
		/// Number of times we show the "too many columns" error message.  After this many
		/// times, we quit telling the user about this problem
		/// </summary>
		private int numTimesToShowTooManyErrMsg = 20;

		#endregion
		public WVerifyFile()
		{
			this.InitializeComponent();

			maxRowsToRead = global.options.MaxRowsInReadabilityCheck;
			if (debug.MaxLinesToRead != 0) maxRowsToRead = debug.MaxLinesToRead;

			// -----  If this is true, we don't run this screen at all, and we don't read the input file or stage
			// -----  data.
			SkipRead = global.UseOptionsFileAndSkipScreens;

			helpPage = Help.Check_File_Readability;
			this.Text = "Check File Readability";
			TitleLabel.Text = "Checking File Readability";
			WhatIsThisScreenFor.Text = "Reading through the input file to make sure that every row can be " + "read and that every row has the same number of columns.";
		}


		/// <summary>
		/// This is the main method to call from this class.  It loops through all
		/// the rows in the input file and gets information about it.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns>true on success, false on failure</returns>
		override protected bool ProcessFile(CFileReader reader)
		{
			try
			{
				int maxColIndex = 0;	// index into rowsWithColCount of max value
				int maxDataIndex = 0;
				int i;
				Mapping map = global.CurrentMapping;
				SqlCommand cmd;

				if (!SkipRead)		// -----  Normal running, read file and stage data
				{
    				PrepareToReadFile();
					global.Logger.Log("Looping through the file.");
					reader.LoopThroughFile();
    				// Find the number of columns found in the file.
					for (i = 1; i < rowsWithColCount.Length; i++)
					{
						// Using >= means a tie goes to the higher column count, e.g. 40 rows with
						// 5 columns and 40 with 7 picks 7. Index 0 is never visited by the loop,
						// so it only serves as the starting comparison.
						if (rowsWithColCount[i] >= rowsWithColCount[maxColIndex])
							maxColIndex = i;
						// maxDataIndex ends as the highest column count seen in any row, even one
						// that occurs once, while maxColIndex is the most common count.
						if (rowsWithColCount[i] > 0)
							maxDataIndex = i;
					}
				}
				else		// -----  Skipping the read, only used if the options file sets this
				{
					global.Logger.Log("Skipping read of file in VerifyFile()");
				}
    			
				// -----  Should we give this warning?
				if (someRowsWereTruncated) 
				{
					ShowWarning("Some rows had more than " + global.MAXCOLS + " columns.\n" +
							"Only the first " + global.MAXCOLS + " can be read. (see log)");
				}

				string[] columnNames = new String[0];	// Default
				if (map.firstRowIsColumnHeadings)
					columnNames = reader.ReadColumnNamesFromFile();

				int numCols = 0;
				if (map.IsValid) numCols = map.NumCols();

				// For positional mappings the stage must have at least as many columns as the
				// mapping uses; in that case the widest row wins over the mapping size when it is
				// larger. Example: mapping 10, most common 8, widest 12 gives 12.
				if (map.MappingType == MappingType.ByPosition && numCols > maxColIndex)
					maxColIndex = (numCols > maxDataIndex ? numCols : maxDataIndex);
				// For name mappings, every heading read from the file needs its own stage column,
				// even if most rows are shorter.
				if (map.MappingType == MappingType.ByName && maxColIndex < columnNames.Length)
					maxColIndex = columnNames.Length;
				
				// This overwrites whatever was there before!  This is what we
				// want in case previous numCols was bad
				SaveColumnHeadersToDatabase(columnNames, maxColIndex);

				if (global.CurrentMapping.IsValid)
					global.CurrentMapping.MatchColumnMappingWithColumnsInDatabase(conn);
				else
					AutomatchColumnsInDatabase(conn);

				// stage_values is cleared on every run, including the skipped-read path, so values
				// from an earlier file never carry over.
				cmd = new SqlCommand("DELETE stage_values", conn);
				cmd.ExecuteNonQuery();

				if (SkipRead)	// -----  Skipping the read option is on
				{
					// The skipped-read path closes the form from inside ProcessFile; the finally
					// block still runs and closes the connection first.
					map.MergeValuesMapInWithDatabase(conn);
					this.DialogResult = DialogResult.Yes;
					this.Close();
				}

				return true;
			}
			catch(SqlException e) { global.Logger.ShowError(e); return false; }
			catch(Exception e) { global.Logger.ShowError(e); return false; }
			finally
			{
				// The connection is closed and dropped here on every outcome, so this screen
				// cannot reuse conn after ProcessFile returns.
				if (conn != null && conn.State == ConnectionState.Open)
					conn.Close();
				conn = null;
			}
		}
		
		/// <summary>
		/// This procedure will set the target header fields using the automatch table.
		/// 
		/// This is a 2-step procedure.  First the column headers are trimmed and
		/// compared to the DataSetColumns columns.  Then they are compared to the automatch_columns.
		/// </summary>
		protected void AutomatchColumnsInDatabase(SqlConnection conn)
		{
			try
			{
				string sql;
				sql =	"UPDATE STAGE_COLUMNS " +
						" set target_column = ds.target_column " +
					"FROM stage_columns sc " +
						"JOIN dataset_columns ds ON rtrim(ltrim(upper(sc.column_heading))) = rtrim(ltrim(upper(ds.target_column))) " +
					" WHERE ds.source = 'FILE' ";

				SqlCommand matchCmd = new SqlCommand(sql, conn);
				int rows = matchCmd.ExecuteNonQuery();

				// This pass runs after the direct match and can overwrite it, so an
				// automatch_columns entry takes precedence over a heading that equals a dataset
				// column name.
				sql =	"UPDATE STAGE_COLUMNS " +
						" set target_column = auto.target_column " +
					"FROM stage_columns sc " +
						" JOIN automatch_columns auto ON rtrim(ltrim(upper(sc.column_heading))) = rtrim(ltrim(upper(auto.column_heading))) " +
						" JOIN dataset_columns ds ON ds.target_column = auto.target_column " +
					" WHERE ds.source = 'FILE' ";

				matchCmd = new SqlCommand(sql, conn);
				rows += matchCmd.ExecuteNonQuery();

				// The following code gets rid of duplicates, taking earlier contributions
				// to DataSet and clearing the later Target Column.
				sql =	"UPDATE stage_columns " + 
							"SET stage_columns.target_column = NULL " +
						" FROM stage_columns " +
						" JOIN stage_columns sc2 ON stage_columns.target_column = sc2.target_column " +
						" AND sc2.column_number < stage_columns.column_number ";

				matchCmd = new SqlCommand(sql, conn);
				int rowCount = matchCmd.ExecuteNonQuery();

				if (rowCount > 0)
				{
					global.Logger.ShowError("Error: Found " + rowCount + " duplicate column " + (rowCount > 1 ? "names" : "name"));
				}

			}
			catch(SqlException e) { global.Logger.ShowError("Automatch columns", e); }
		}

		/// <summary>
		///  Prepare to read thru the file by clearing the stage and setting up the insert cmd string.
		/// </summary>
		public override void PrepareToReadFile()
		{
			try
			{
				// The stage is emptied before the insert command is built so that rows from an
				// earlier file are never mixed with this one.
				SqlCommand cmd = new SqlCommand("DELETE stage", conn);
				cmd.ExecuteNonQuery();
				
				Status1.Text = "Reading File";

				// Prepare to read the file
				String sql = "INSERT INTO stage (";
				int i;
				// The statement lists col1..colMAXCOLS plus row_number; every staged row binds all
				// MAXCOLS parameters, and columns past a row's end are bound as nulls.
				for (i = 1; i <= global.MAXCOLS; i++)
					sql += "col" + i + ", ";
				sql += "row_number ) VALUES (";
				for (i = 1; i <= global.MAXCOLS; i++)
					sql += "@v" + i + ", ";
				sql += "@row_number )";

				insertIntoStageCmd = new SqlCommand(sql, conn);
				insertIntoStageCmd.Prepare();
				insertIntoStageParms = new SqlParameter[global.MAXCOLS];

				for (i = 0; i < global.MAXCOLS; i++)
				{
					// Values longer than 50 characters do not fit this parameter size.
					insertIntoStageParms[i] = new SqlParameter("@v" + (i + 1), SqlDbType.VarChar, 50);
					insertIntoStageCmd.Parameters.Add(insertIntoStageParms[i]);
				}
				rownumParm = new SqlParameter("@row_number", SqlDbType.Int, 4);
				insertIntoStageCmd.Parameters.Add(rownumParm);

				StageData = true;
			}
			catch(SqlException e) { global.Logger.ShowError(e); }
		}


		/// <summary>
		/// This procedure is called first when look through the file and saves the column
		/// headings into the database.
		/// </summary>
		/// <param name="headers">Header names.  May be "" or an empty array</param>
		public void SaveColumnHeadersToDatabase(string[] headers, int numCols)
		{
			try
			{
				SqlCommand cmd;

				// Clean up so we start with a blank slate
				String sql = "UPDATE dataset_columns SET source = 'FILE'";
				cmd = new SqlCommand(sql, conn);
				cmd.ExecuteNonQuery();

				// Mark the appropriate variables as being derived by the 3M
				// Grouper so that the mapping display will show these variable
				// names
				if (global.CurrentMapping.Use3MGrouper)
				{
					sql = "UPDATE dataset_columns SET source = 'CALCULATED'" +
						" WHERE aprdrg_available = 'N'";

					cmd = new SqlCommand(sql, conn);
					cmd.ExecuteNonQuery();
				}

				sql = "UPDATE dataset_columns SET source = 'CALCULATED' WHERE target_column in ('MS DRG', 'ICD VER')";
				cmd = new SqlCommand(sql, conn);
				cmd.ExecuteNonQuery();

				// Clean out the current stage_columns
				cmd = new SqlCommand("DELETE stage_columns", conn);
				cmd.ExecuteNonQuery();

				// Re-create the list of header names (based on number of columns)
				sql = "INSERT INTO stage_columns" +
					" (column_number, column_heading) " +
					" VALUES (@column_number, @column_heading)";

				cmd = new SqlCommand(sql, conn);

				// Parameters to be used in each row
				SqlParameter columnNumberParm = new SqlParameter("@column_number", System.Data.SqlDbType.SmallInt);
				SqlParameter columnHeadingParm = new SqlParameter("@column_heading", System.Data.SqlDbType.VarChar, 100);
				cmd.Parameters.Add(columnNumberParm);
				cmd.Parameters.Add(columnHeadingParm);

				string header;
				int i;
				// A null headers array skips this message and the extra-headers loop below, and
				// every column then gets a null heading.
				if (headers != null && headers.Length < numCols)
				{
					// -----  Don't show this as a warning because sometimes this is normal.
					// -----  Write it to the log only
					global.Logger.Log("You only have " + headers.Length + " column headers but there are " + numCols + " columns.  Creating additional columns");
				}
				for (i = 0; i < numCols; i++)
				{
					// Get the ColumnHeadings set up
					if (headers != null && i < headers.Length
						&& headers[i] != null
						&& !(headers[i].Trim().Equals("")))
					{
						// HasSpecialChar returns the cleaned string in the second argument
						HasSpecChr = global.options.HasSpecialChar(headers[i].Trim(), out header);
						columnHeadingParm.Value = header;
						if (HasSpecChr == true)
						{
							global.Logger.ShowWarning("Special character(s) removed from header name: '" + headers[i] + "'");
						}
					}	
					else 
						columnHeadingParm.Value = DBNull.Value;		// Doesn't have a heading cause the heading is missing

					// Column numbers are 1-based in stage_columns, matching col1..colN in stage.
					columnNumberParm.Value = i + 1;

					cmd.ExecuteNonQuery();
				}
				for (i = numCols; headers != null && i < headers.Length; i++)
				{
					// Note at the end that we were not able to use this column
					global.Logger.Log("Not using column #" + i + "(" + headers[i] + ") because it appears that there " +
							"should be only " + numCols + " columns.");
				}
			}
			catch(SqlException e) { global.Logger.ShowError(e); }
			catch(System.IO.IOException e) { global.Logger.ShowError("Error Reading file" + e); }
		}

		/// <summary>
		/// ProcessRow is the function that is called once for each row in the file.
		/// This is called from FileReaderScreen.
		/// </summary>
		public override void ProcessRow(int row_number, String[] vals, int numvals)
		{
			rowsRead++;

			// Row 1 is reported as-is, even when it holds headings.
			if (row_number == 1)
				CountFirstRow.Text = "" + numvals;

			// -----  Only the first MAXCOLS columns are counted and staged.
			if (numvals > global.MAXCOLS)
			{
				// After 20 messages, later oversize rows are still clamped but neither reported
				// nor flagged here; someRowsWereTruncated is already true by then.
				if (numTimesToShowTooManyErrMsg > 0)
				{
					global.Logger.ShowError("Too many columns (" + numvals + ") in row " +
						row_number + ". Ignoring those beyond " + global.MAXCOLS + ".");

					someRowsWereTruncated = true;

					// Print the log message, just once.
					if (numTimesToShowTooManyErrMsg == 1)
						global.Logger.ShowError("This message will not be printed again.");

					numTimesToShowTooManyErrMsg--;
				}
				numvals = global.MAXCOLS;
			}
			// Rows over MAXCOLS were clamped to MAXCOLS above, so this index never exceeds
			// MAXCOLS; rowsWithColCount must therefore hold at least MAXCOLS + 1 entries, with
			// index 0 counting empty rows.
			rowsWithColCount[numvals]++;
			if (firstRowWithColCount[numvals] == 0)
			{
				firstRowWithColCount[numvals] = row_number;		// Save first row with this value
			}

			if (numvals > maxCols) maxCols = numvals;
			if (numvals < minCols) minCols = numvals;
			
			// -----  We make sure not to stage more rows than needed.
			if (StageData)
			{
				// Once the staging limit is reached the insert command is disposed and StageData
				// turns off, so rows numbered numRowsToStageBeforeColumnMatcher and later are
				// never staged.
				if (row_number >= global.numRowsToStageBeforeColumnMatcher)
				{
					if (insertIntoStageCmd != null) insertIntoStageCmd.Dispose();
					insertIntoStageCmd = null;
					insertIntoStageParms = null;
					StageData = false;
				}
				else {
					// -----  Write each value
					string csv;
					for (int i = 0; i < global.MAXCOLS; i++)
					{
						// -----  Put in nulls if not enough columns found in the line
						csv = (i < numvals) ? vals[i] : null;

						if (csv != null) insertIntoStageParms[i].Value = csv;
						else insertIntoStageParms[i].Value = DBNull.Value;
					}

					rownumParm.Value = row_number;
                // -----  Actually insert the row  (at last!)

					insertIntoStageCmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// FinishWithFile completes the screen and logs the statistics.
		/// Called when finished looping through the file.
		/// </summary>
		public override void FinishWithFile()
		{
 			CompleteScreen();
			
			// -----  Log the statistics
			global.Logger.Log(VarCountsString());

			Status1.Text = "Finished";
		}


		public override void UpdateStatsDisplay(long rowCount)
		{
			if (global.CurrentMapping.FileType != FileType.CommaSeparatedText)
			{
				CountMinMax.Text = "-";
				CountMostFreq.Text = "-";
				ShowVarCountBtn.Enabled = false;
				return;
			}
			// When every row has the same width there is no distribution to show.
			if (minCols == maxCols)
			{
				CountMinMax.Text = "-";
				CountMostFreq.Text = "" + minCols; 
				return;
			}

			int maxIdx = 0;
			// Only counts from minCols to maxCols are scanned, and a tie keeps the lower count.
			// Example: 90 of 100 rows with 6 columns shows "6   (90%)".
			for (int col = minCols; col <= maxCols; col++)
				maxIdx = (rowsWithColCount[col] > rowsWithColCount[maxIdx] ? col : maxIdx);
			CountMinMax.Text = "" + (minCols == maxCols 
				? "-" 
				: minCols + " / " + maxCols);
			CountMostFreq.Text = maxIdx 
				+ String.Format("   ({0:###.#%})", (double) rowsWithColCount[maxIdx] / (double) rowCount);
		}

		private String VarCountsString()
		{
			String result = "Row Counts for each # of Columns\n\n";
			result += "\tColumns\tRows\tFirst Row\n";
			// Rows with more than MAXCOLS columns were clamped to MAXCOLS, so they are listed there.
			for (int i  = 0; i <= global.MAXCOLS; i++)
				if (rowsWithColCount[i] > 0)
					result += "\t" + i + "\t" + rowsWithColCount[i] + "\t" + firstRowWithColCount[i] + "\n";
			return result;
		}

		private void ShowVarCountBtn_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(VarCountsString());
		}

    private void InitializeComponent()
    {
      this.ShowVarCountBtn = new System.Windows.Forms.Button();
      this.CountMostFreq = new System.Windows.Forms.Label();
      this.CountMinMax = new System.Windows.Forms.Label();
      this.CountFirstRow = new System.Windows.Forms.Label();
      this.MostFreqLabel = new System.Windows.Forms.Label();
      this.MaxLabel = new System.Windows.Forms.Label();
      this.FirstRowLabel = new System.Windows.Forms.Label();
      this.ColumnsLabel = new System.Windows.Forms.Label();
      this.ShowVarCountBtn.Click += new System.EventHandler(this.ShowVarCountBtn_Click);
      // 
      // ShowVarCountBtn
      // 
      this.ShowVarCountBtn.ForeColor = System.Drawing.Color.Black;
      this.ShowVarCountBtn.Location = new System.Drawing.Point(120, 128);
      this.ShowVarCountBtn.Name = "ShowVarCountBtn";
      this.ShowVarCountBtn.Size = new System.Drawing.Size(120, 23);
      this.ShowVarCountBtn.TabIndex = 15;
      this.ShowVarCountBtn.Text = "Show Distribution";
      // 
      // CountMostFreq
      // 
      this.CountMostFreq.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.CountMostFreq.ForeColor = System.Drawing.Color.Black;
      this.CountMostFreq.Location = new System.Drawing.Point(208, 96);
      this.CountMostFreq.Name = "CountMostFreq";
      this.CountMostFreq.TabIndex = 14;
      // 
      // CountMinMax
      // 
      this.CountMinMax.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.CountMinMax.ForeColor = System.Drawing.Color.Black;
      this.CountMinMax.Location = new System.Drawing.Point(208, 72);
      this.CountMinMax.Name = "CountMinMax";
      this.CountMinMax.TabIndex = 13;
      // 
      // CountFirstRow
      // 
      this.CountFirstRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.CountFirstRow.ForeColor = System.Drawing.Color.Black;
      this.CountFirstRow.Location = new System.Drawing.Point(208, 48);
      this.CountFirstRow.Name = "CountFirstRow";
      this.CountFirstRow.TabIndex = 12;
      // 
      // MostFreqLabel
      // 
      this.MostFreqLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.MostFreqLabel.ForeColor = System.Drawing.Color.Black;
      this.MostFreqLabel.Location = new System.Drawing.Point(64, 96);
      this.MostFreqLabel.Name = "MostFreqLabel";
      this.MostFreqLabel.TabIndex = 11;
      this.MostFreqLabel.Text = "Most Frequent:";
      // 
      // MaxLabel
      // 
      this.MaxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.MaxLabel.ForeColor = System.Drawing.Color.Black;
      this.MaxLabel.Location = new System.Drawing.Point(64, 72);
      this.MaxLabel.Name = "MaxLabel";
      this.MaxLabel.TabIndex = 10;
      this.MaxLabel.Text = "Min / Max";
      // 
      // FirstRowLabel
      // 
      this.FirstRowLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.FirstRowLabel.ForeColor = System.Drawing.Color.Black;
      this.FirstRowLabel.Location = new System.Drawing.Point(64, 48);
      this.FirstRowLabel.Name = "FirstRowLabel";
      this.FirstRowLabel.TabIndex = 9;
      this.FirstRowLabel.Text = "FirstRow";
      // 
      // ColumnsLabel
      // 
      this.ColumnsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.ColumnsLabel.ForeColor = System.Drawing.Color.Black;
      this.ColumnsLabel.Location = new System.Drawing.Point(24, 24);
      this.ColumnsLabel.Name = "ColumnsLabel";
      this.ColumnsLabel.Size = new System.Drawing.Size(136, 23);
      this.ColumnsLabel.TabIndex = 8;
      this.ColumnsLabel.Text = "Variables Per Record";
      // 
      // WarningsBox
      // 
      this.WarningsBox.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                              this.ShowVarCountBtn,
                                                                              this.CountMostFreq,
                                                                              this.CountMinMax,
                                                                              this.CountFirstRow,
                                                                              this.MostFreqLabel,
                                                                              this.MaxLabel,
                                                                              this.FirstRowLabel,
                                                                              this.ColumnsLabel});

    }
  }
}
