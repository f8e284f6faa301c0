/*
 * Reads an input file through a reader chosen by file type, shows progress on a wizard screen, and
 * loads the column definitions and DRG lookup tables that row handling relies on. Run opens a
 * database connection, builds a ReadCSV, ReadExcel or ReadMSAccess reader with this screen passed
 * in, then calls the virtual ProcessFile, which subclasses override. The screen also offers public
 * progress, warning and error methods and empty virtual hooks such as ProcessRow,
 * PrepareToReadFile and FinishWithFile. GetColumnsFromDatabase fills columns and datasetColumns,
 * so it must run before SetKeyColumnLocations and WriteColumnStats. Get_mdc_from_drg_values fills
 * the tables that Convert_drgToMDC reads.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using CPHRE.DataApplicationBlock;

namespace QUALANIX
{
	public class FileReaderScreen : GWizardScreen
	{
		private System.Windows.Forms.PictureBox PrettySidePicture;
		protected System.Windows.Forms.Label TitleLabel;
		protected System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox ProgressBox;
		protected System.Windows.Forms.GroupBox WarningsBox;
		protected System.Windows.Forms.Label WorkingSpinner;
		protected System.Windows.Forms.Label Status1;
		protected System.Windows.Forms.Label Status2;
		protected System.Windows.Forms.Label FilenameLabel;
		protected System.Windows.Forms.Label FilenameDisplay;
		protected System.Windows.Forms.Label WhatIsThisScreenFor;
		protected System.Windows.Forms.Label FileSizeDisplayLabel;
		protected System.Windows.Forms.Label RecordsReadLabel;
		/// <summary>
		/// Denominator for percent_null in WriteColumnStats on every pass except
		/// global.DataValidationPass.
		/// </summary>
		protected int TotalRowsLoaded = 0;
		protected System.Windows.Forms.Label FileSizeDisplay;
		protected System.Windows.Forms.Label ProgressLabel;
		protected System.Windows.Forms.Label RecordsRead;
		private CFileReader reader;
		/// <summary>
		/// Indexed by a column count from 0 to global.MAXCOLS inclusive, hence the extra slot.
		/// </summary>
		protected int[] rowsWithColCount = new int[global.MAXCOLS + 1];
		protected int[] firstRowWithColCount = new int[global.MAXCOLS + 1];
		/// <summary>
		/// Denominator for percent_null in WriteColumnStats on global.DataValidationPass.
		/// </summary>
		protected int rowsRead = 0;
		public int emptyRowsRead = 0;
		protected SqlConnection conn;
		/// <summary>
		/// Input columns in position order, set by GetColumnsFromDatabase; element i is expected to
		/// hold column number i + 1.
		/// </summary>
		public Column[] columns;
		/// <summary>
		/// Every column that has a dataset definition, keyed by targetColumn, including columns
		/// that have no input position (columnNumber -1).
		/// </summary>
		protected Hashtable datasetColumns;
		/// <summary>
		/// Filled by Get_mdc_from_drg_values; Convert_drgToMDC uses this table for DRG version 24
		/// or lower and msdrg_To_mdc above 24.
		/// </summary>
		protected Conversion cmsdrg_To_mdc;
		protected Conversion msdrg_To_mdc;
		protected ArrayList mdcList;
		protected Conversion msdrg_To_drg;
		protected Column KeyColumn;
		protected Column HospidColumn;
		protected Column AgeColumn;
		protected Column AgeDayColumn;
		public bool SkipFirstRow = false;
		private long fileSizeKb;
		public bool someRowsWereTruncated = false;
		public int maxRowsToRead;
		public Column drgColumn;
		public Column msdrgColumn;
		public Column drgverColumn;
		public Column mdcColumn;
		public Column icdverColumn;
		/// <summary>
		/// Zero-based input indexes, set by SetKeyColumnLocations; -1 until then.
		/// </summary>
		public int dyearColumn = -1;
		public int dqtrColumn = -1;
		public int drgColumnNum = -1;
		public int drgverColumnNum = -1;
		public int mdcColumnNum = -1;

		public FileReaderScreen()
		{
			//This call is required by the Windows,Forms Designer.
			maxRowsToRead = debug.MaxLinesToRead;
			InitializeComponent();
			string fn = global.options.SelectedInputFilename;
			// Long names keep their last 27 characters after "...", so the label shows at most 30;
			// a 40-character path shows "..." plus characters 13 to 39.
			if (fn != null && fn.Length > 30)
				fn = "..." + fn.Substring(fn.Length - 27);
			FilenameDisplay.Text = fn;
		} // constructor

		protected override void Run()
		{
			// Setting this static to false stops WinForms from throwing when a control is touched
			// from a thread other than the one that created it, which the label updates in this
			// screen depend on.
			System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
			Buttons.NextBtn.Enabled = false;
			// On an invalid name Run returns with Next still disabled and no connection opened.
			if (Mapping.GetFileType(global.options.SelectedInputFilename) == FileType.Error)
			{
				global.Logger.Log("FileReaderScreen.Run() is exiting because the filename is invalid.");
				return;
			}
			// Open database.
			conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
			try
			{
				conn.Open();
			}
			catch (SqlException ec)
			{
				global.Logger.ShowError(ec);
				Buttons.DisableNext("Could not connect to database");
				return;
			} // conn catch

			// Any other file type leaves reader unchanged before it is passed to ProcessFile.
			switch (Mapping.GetFileType(global.options.SelectedInputFilename))
			{
				case FileType.CommaSeparatedText:
					reader = new ReadCSV(global.options.SelectedInputFilename, global.CurrentMapping, this);
					break;
				case FileType.Excel:
					reader = new ReadExcel(global.options.SelectedInputFilename, global.CurrentMapping, this);
					break;
				case FileType.MSAccess:
					reader = new ReadMSAccess(
						global.options.SelectedInputFilename, global.CurrentMapping, this);
					break;
			};
			// Next is enabled again after ProcessFile whatever its result, but stays disabled if
			// the connection fails above. This runs on a worker thread, so an error is shown here
			// instead of ending the program.
			try
			{
				this.ProcessFile(reader);
			}
			catch (Exception e)
			{
				global.Logger.ShowError("Reading " + global.options.SelectedInputFilename, e);
			}
			this.SpinStop();
			Buttons.NextBtn.Enabled = true;
		} // Run()

		/// <summary>
		/// Subclasses override this to do the real work; Run ignores the returned value.
		/// </summary>
		protected virtual bool ProcessFile(CFileReader reader)
		{
			global.Logger.Log("\n\nYOU SHOULD NOT SEE THIS!!!\n\nProcessFile()\n\n");
			return false;
		} // ProcessFile()


		/// <summary>
		/// The stored size is the denominator SetFileProgressKb shows, so call this first; "n0"
		/// adds group separators and no decimals, e.g. 12345 gives "12,345 KB" in an en-US culture.
		/// </summary>
		public void SetFileSize(Int64 kb)
		{
			fileSizeKb = kb;
			FileSizeDisplay.Text = kb.ToString("n0") + " KB";
		}

		public void SetFileProgressKb(Int64 kbReadSoFar)
		{
			Status2.Text = kbReadSoFar.ToString("n0") + " / " + fileSizeKb.ToString("n0") + " KB";
		}

		public void SetRecordsReadSoFar(int rowsRead)
		{
			RecordsRead.Text = " " + rowsRead.ToString("n0");
		}

		/// <summary>
		/// "-" is the placeholder set in InitializeComponent, so the first message replaces it and
		/// later ones are appended straight after with no separator.
		/// </summary>
		public void ShowError(string message)
		{

			Status1.Text = "Error";
			if (Status2.Text == "-")
				Status2.Text = message;
			else
				Status2.Text += message;
			Status2.ForeColor = System.Drawing.Color.Red;
			this.SpinStop();
		}

		/// <summary>
		/// Same text handling as ShowError, but Status1 is left alone and the spinner is not
		/// stopped.
		/// </summary>
		public void ShowWarning(string message)
		{
			if (Status2.Text == "-")
				Status2.Text = message;
			else
				Status2.Text += message;
			Status2.ForeColor = System.Drawing.Color.Red;
		}

		public virtual void PrepareToReadFile()
		{
		}

		public virtual void FinishWithFile()
		{
		}

		/// <summary>
		/// Needs GetColumnsFromDatabase first; the Hashtable indexer returns null for a missing
		/// key, so a missing DRG, DRG version, MDC, discharge year or quarter entry throws
		/// NullReferenceException below. Column number 5 becomes index 4, and a column with no
		/// input position (-1) becomes -2.
		/// </summary>
		public void SetKeyColumnLocations()
		{
			drgColumn = (Column)datasetColumns["Diagnosis Related Group"];
			msdrgColumn = (Column)datasetColumns["MS DRG"];
			drgverColumn = (Column)datasetColumns["DRG Version"];
			drgverColumn.hasNullWarning = true;
			mdcColumn = (Column)datasetColumns["Major Diagnostic Category"];
			icdverColumn = (Column)datasetColumns["ICD VER"];

			drgColumnNum = drgColumn.columnNumber - 1;
			drgverColumnNum = drgverColumn.columnNumber - 1;
			mdcColumnNum = mdcColumn.columnNumber - 1;
			dyearColumn = ((Column)datasetColumns["Discharge Year"]).columnNumber - 1;
			dqtrColumn = ((Column)datasetColumns["Discharge Quarter"]).columnNumber - 1;
		}

		public virtual void ProcessRow(int row_number, String[] vals, int numvals)
		{
		} // ProcessRow()

		public virtual void UpdateStatsDisplay(long numrows)
		{

		}

		public void SetRecordsRead(int recordsRead)
		{
			RecordsRead.Text = " " + recordsRead.ToString("n0");
		}

		/// <summary>
		/// Replaces this pass's rows in dataset_column_statistics with one row per column that has
		/// a mapping.
		/// </summary>
		protected void WriteColumnStats(SqlConnection conn, int passNumber)
		{
			Status1.Text = "Writing Column Stats";

			SqlParameter p_target = new SqlParameter("@target_column", SqlDbType.VarChar, 50);
			SqlParameter p_pass = new SqlParameter("@pass", SqlDbType.SmallInt);
			SqlParameter p_min_val = new SqlParameter("@min_val", SqlDbType.Int);
			SqlParameter p_max_val = new SqlParameter("@max_val", SqlDbType.Int);
			SqlParameter p_null_rows = new SqlParameter("@null_rows", SqlDbType.Int);
			SqlParameter p_bad_rows = new SqlParameter("@total_bad_rows", SqlDbType.Int);
			SqlParameter p_null_percent = new SqlParameter("@percent_null", SqlDbType.Float);

			p_pass.Value = passNumber;
			SqlCommand cmd = new SqlCommand("DELETE dataset_column_statistics WHERE pass = @pass", conn);
			cmd.Parameters.Add(p_pass);
			cmd.ExecuteNonQuery();
			// A SqlParameter can belong to only one parameter collection, so p_pass is cleared
			// from the DELETE command before being added to the INSERT command.
			cmd.Parameters.Clear();

			String insertSql = "INSERT INTO dataset_column_statistics " +
				" (target_column, pass, null_rows, percent_null, min_val, max_val, total_bad_rows)" +
				" VALUES (@target_column, @pass, @null_rows, @percent_null, @min_val, @max_val, @total_bad_rows) ";
			cmd = new SqlCommand(insertSql, conn);
			cmd.Parameters.Add(p_target);
			cmd.Parameters.Add(p_pass);
			cmd.Parameters.Add(p_null_rows);
			cmd.Parameters.Add(p_null_percent);
			cmd.Parameters.Add(p_min_val);
			cmd.Parameters.Add(p_max_val);
			cmd.Parameters.Add(p_bad_rows);

			for (int i = 0; i < columns.Length; i++)
			{
				if (columns[i].hasMapping)
				{
					Column column = columns[i];
					p_target.Value = column.targetColumn;
					p_null_rows.Value = column.Null_Value;

					// The 1.0 factor forces floating division: 25 nulls over 200 rows gives 0.125,
					// where integer division would give 0. A zero row count writes NULL instead of
					// dividing.
					if (passNumber == global.DataValidationPass)
					{
						if (rowsRead > 0)
							p_null_percent.Value = 1.0 * column.Null_Value / rowsRead;
						else
							p_null_percent.Value = System.DBNull.Value;
					}
					else if (TotalRowsLoaded > 0)
						p_null_percent.Value = 1.0 * column.Null_Value / TotalRowsLoaded;
					else
						p_null_percent.Value = System.DBNull.Value;

					// A max still at Column.MYMININT or a min still at Column.MYMAXINT is written
					// as NULL, as is any non-INTEGER column.
					if (column.qiDataType.Equals("INTEGER") && column.MaxValueRead != Column.MYMININT)
						p_max_val.Value = column.MaxValueRead;
					else
						p_max_val.Value = System.DBNull.Value;
					if (column.qiDataType.Equals("INTEGER") && column.MinValueRead != Column.MYMAXINT)
						p_min_val.Value = column.MinValueRead;
					else
						p_min_val.Value = System.DBNull.Value;

					// total_bad_rows is the sum of all seven exclude, null and truncation counters
					// for the column.
					p_bad_rows.Value =
						column.Exclude_Due_To_Empty_Required_Value +
						column.Exclude_Due_To_Mapping +
						column.Exclude_Due_To_Nonnumeric_Required_Value +
						column.Null_Due_To_Mapping +
						column.Null_Due_To_No_Mapping +
						column.Null_Due_To_Nonnumeric_Value +
						column.Truncated_Due_To_Data_length;

					// The same command runs once per mapped column; only the parameter values
					// change between runs.
					cmd.ExecuteNonQuery();
				} // if
			} // for
		} // WriteColumnStats

		public override void CancelScreen()
		{
			base.CancelScreen();
			// reader stays null until Run picks one, so cancelling earlier only cancels the base
			// screen.
			if (reader != null)
				reader.Cancel();
		} // CancelScreen()

		public bool IsNumber(string val, out double num)
		{
			try
			{
				num = Convert.ToDouble(val);
				return true;
			}
			catch
			{
				num = 0;
				return false;
			}
		}

		/// <summary>
		/// "12.5" fails with FormatException and "3000000000" with OverflowException, giving false;
		/// null converts to 0 and returns true.
		/// </summary>
		public bool IsInteger(string val, out int num)
		{
			try
			{
				num = Convert.ToInt32(val);
				return true;
			}
			catch
			{
				num = 0;
				return false;
			}
		}

		private string[] spinnerChars = { "-", "\\", "|", "/" };
		private int spinnerIndex = 0;

		/// <summary>
		/// The index cycles 0 to 3, so starting from 0 the first call shows "\\" and the fourth
		/// shows "-" again; nothing happens in batch mode or after the label is disposed.
		/// </summary>
		public void Spin()
		{
			if (global.BatchMode == true)
				return;
			spinnerIndex = (spinnerIndex + 1) % (spinnerChars.Length);
			if (!WorkingSpinner.IsDisposed)
				WorkingSpinner.Text = spinnerChars[spinnerIndex];
		}

		public void SpinStop()
		{
			if (global.BatchMode == true)
				return;
		}

		#region Dispose and InitializeComponent

		/// <summary>
		/// Disposes designer components only on an explicit dispose, then lets the base class
		/// release its own resources.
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

		/// <summary>
		/// Builds the layout; FilenameDisplay, Status1 and Status2 start as "-", which ShowError
		/// and ShowWarning test for.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FileReaderScreen));
			this.FileSizeDisplayLabel = new System.Windows.Forms.Label();
			this.RecordsReadLabel = new System.Windows.Forms.Label();
			this.FileSizeDisplay = new System.Windows.Forms.Label();
			this.ProgressLabel = new System.Windows.Forms.Label();
			this.RecordsRead = new System.Windows.Forms.Label();
			this.Status1 = new System.Windows.Forms.Label();
			this.PrettySidePicture = new System.Windows.Forms.PictureBox();
			this.TitleLabel = new System.Windows.Forms.Label();
			this.WhatIsThisScreenFor = new System.Windows.Forms.Label();
			this.ProgressBox = new System.Windows.Forms.GroupBox();
			this.FilenameDisplay = new System.Windows.Forms.Label();
			this.FilenameLabel = new System.Windows.Forms.Label();
			this.Status2 = new System.Windows.Forms.Label();
			this.WarningsBox = new System.Windows.Forms.GroupBox();
			this.WorkingSpinner = new System.Windows.Forms.Label();
			this.WorkArea.SuspendLayout();
			this.ProgressBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 472);
			// 
			// WorkArea
			// 
			this.WorkArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.WorkArea.Controls.Add(this.WorkingSpinner);
			this.WorkArea.Controls.Add(this.WarningsBox);
			this.WorkArea.Controls.Add(this.ProgressBox);
			this.WorkArea.Controls.Add(this.WhatIsThisScreenFor);
			this.WorkArea.Controls.Add(this.TitleLabel);
			this.WorkArea.DockPadding.All = 46;
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(408, 472);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 520);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(762, 32);
			// 
			// Banner
			// 
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(976, 46);
			// 
			// FileSizeDisplayLabel
			// 
			this.FileSizeDisplayLabel.AutoSize = true;
			this.FileSizeDisplayLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FileSizeDisplayLabel.ForeColor = System.Drawing.Color.Black;
			this.FileSizeDisplayLabel.Location = new System.Drawing.Point(16, 24);
			this.FileSizeDisplayLabel.Name = "FileSizeDisplayLabel";
			this.FileSizeDisplayLabel.Size = new System.Drawing.Size(58, 17);
			this.FileSizeDisplayLabel.TabIndex = 0;
			this.FileSizeDisplayLabel.Text = "File Size:";
			// 
			// RecordsReadLabel
			// 
			this.RecordsReadLabel.AutoSize = true;
			this.RecordsReadLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.RecordsReadLabel.ForeColor = System.Drawing.Color.Black;
			this.RecordsReadLabel.Location = new System.Drawing.Point(16, 56);
			this.RecordsReadLabel.Name = "RecordsReadLabel";
			this.RecordsReadLabel.Size = new System.Drawing.Size(90, 17);
			this.RecordsReadLabel.TabIndex = 1;
			this.RecordsReadLabel.Text = "Records Read:";
			// 
			// FileSizeDisplay
			// 
			this.FileSizeDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FileSizeDisplay.ForeColor = System.Drawing.Color.Black;
			this.FileSizeDisplay.Location = new System.Drawing.Point(160, 24);
			this.FileSizeDisplay.Name = "FileSizeDisplay";
			this.FileSizeDisplay.Size = new System.Drawing.Size(88, 23);
			this.FileSizeDisplay.TabIndex = 4;
			this.FileSizeDisplay.Text = "0";
			// 
			// ProgressLabel
			// 
			this.ProgressLabel.AutoSize = true;
			this.ProgressLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ProgressLabel.ForeColor = System.Drawing.Color.Black;
			this.ProgressLabel.Location = new System.Drawing.Point(16, 88);
			this.ProgressLabel.Name = "ProgressLabel";
			this.ProgressLabel.Size = new System.Drawing.Size(91, 17);
			this.ProgressLabel.TabIndex = 5;
			this.ProgressLabel.Text = "Current Status:";
			// 
			// RecordsRead
			// 
			this.RecordsRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.RecordsRead.ForeColor = System.Drawing.Color.Black;
			this.RecordsRead.Location = new System.Drawing.Point(160, 56);
			this.RecordsRead.Name = "RecordsRead";
			this.RecordsRead.Size = new System.Drawing.Size(88, 23);
			this.RecordsRead.TabIndex = 11;
			this.RecordsRead.Text = "0";
			// 
			// Status1
			// 
			this.Status1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Status1.ForeColor = System.Drawing.Color.Black;
			this.Status1.Location = new System.Drawing.Point(168, 88);
			this.Status1.Name = "Status1";
			this.Status1.Size = new System.Drawing.Size(160, 16);
			this.Status1.TabIndex = 12;
			this.Status1.Text = "-";
			this.Status1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// PrettySidePicture
			// 
			this.PrettySidePicture.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.PrettySidePicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PrettySidePicture.Image = ((System.Drawing.Image)(resources.GetObject("PrettySidePicture.Image")));
			this.PrettySidePicture.Location = new System.Drawing.Point(544, 48);
			this.PrettySidePicture.Name = "PrettySidePicture";
			this.PrettySidePicture.Size = new System.Drawing.Size(224, 472);
			this.PrettySidePicture.TabIndex = 8;
			this.PrettySidePicture.TabStop = false;
			// 
			// TitleLabel
			// 
			this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.TitleLabel.ForeColor = System.Drawing.Color.Black;
			this.TitleLabel.Location = new System.Drawing.Point(16, 16);
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.Size = new System.Drawing.Size(288, 32);
			this.TitleLabel.TabIndex = 13;
			this.TitleLabel.Text = "Data Load Step Name";
			// 
			// WhatIsThisScreenFor
			// 
			this.WhatIsThisScreenFor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WhatIsThisScreenFor.Location = new System.Drawing.Point(16, 56);
			this.WhatIsThisScreenFor.Name = "WhatIsThisScreenFor";
			this.WhatIsThisScreenFor.Size = new System.Drawing.Size(352, 48);
			this.WhatIsThisScreenFor.TabIndex = 14;
			this.WhatIsThisScreenFor.Text = "Fill Me In";
			// 
			// ProgressBox
			// 
			this.ProgressBox.Controls.Add(this.FilenameDisplay);
			this.ProgressBox.Controls.Add(this.FilenameLabel);
			this.ProgressBox.Controls.Add(this.Status2);
			this.ProgressBox.Controls.Add(this.FileSizeDisplayLabel);
			this.ProgressBox.Controls.Add(this.FileSizeDisplay);
			this.ProgressBox.Controls.Add(this.RecordsReadLabel);
			this.ProgressBox.Controls.Add(this.RecordsRead);
			this.ProgressBox.Controls.Add(this.ProgressLabel);
			this.ProgressBox.Controls.Add(this.Status1);
			this.ProgressBox.ForeColor = System.Drawing.Color.Blue;
			this.ProgressBox.Location = new System.Drawing.Point(24, 104);
			this.ProgressBox.Name = "ProgressBox";
			this.ProgressBox.Size = new System.Drawing.Size(344, 184);
			this.ProgressBox.TabIndex = 15;
			this.ProgressBox.TabStop = false;
			this.ProgressBox.Text = "Progress";
			// 
			// FilenameDisplay
			// 
			this.FilenameDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FilenameDisplay.ForeColor = System.Drawing.Color.Black;
			this.FilenameDisplay.Location = new System.Drawing.Point(96, 160);
			this.FilenameDisplay.Name = "FilenameDisplay";
			this.FilenameDisplay.Size = new System.Drawing.Size(224, 16);
			this.FilenameDisplay.TabIndex = 15;
			this.FilenameDisplay.Text = "-";
			this.FilenameDisplay.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// FilenameLabel
			// 
			this.FilenameLabel.AutoSize = true;
			this.FilenameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FilenameLabel.ForeColor = System.Drawing.Color.Black;
			this.FilenameLabel.Location = new System.Drawing.Point(16, 160);
			this.FilenameLabel.Name = "FilenameLabel";
			this.FilenameLabel.Size = new System.Drawing.Size(61, 17);
			this.FilenameLabel.TabIndex = 14;
			this.FilenameLabel.Text = "Filename:";
			// 
			// Status2
			// 
			this.Status2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Status2.ForeColor = System.Drawing.Color.Black;
			this.Status2.Location = new System.Drawing.Point(16, 112);
			this.Status2.Name = "Status2";
			this.Status2.Size = new System.Drawing.Size(312, 40);
			this.Status2.TabIndex = 13;
			this.Status2.Text = "-";
			this.Status2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// WarningsBox
			// 
			this.WarningsBox.ForeColor = System.Drawing.Color.Blue;
			this.WarningsBox.Location = new System.Drawing.Point(24, 296);
			this.WarningsBox.Name = "WarningsBox";
			this.WarningsBox.Size = new System.Drawing.Size(344, 160);
			this.WarningsBox.TabIndex = 16;
			this.WarningsBox.TabStop = false;
			this.WarningsBox.Text = "Stats and Warnings";
			// 
			// WorkingSpinner
			// 
			this.WorkingSpinner.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WorkingSpinner.ForeColor = System.Drawing.Color.Black;
			this.WorkingSpinner.Location = new System.Drawing.Point(360, 32);
			this.WorkingSpinner.Name = "WorkingSpinner";
			this.WorkingSpinner.Size = new System.Drawing.Size(21, 32);
			this.WorkingSpinner.TabIndex = 17;
			this.WorkingSpinner.Text = "/";
			// 
			// FileReaderScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(762, 552);
			this.Controls.Add(this.PrettySidePicture);
			this.Name = "FileReaderScreen";
			this.Text = "Loading Discharge Data";
			this.Controls.SetChildIndex(this.PrettySidePicture, 0);
			this.Controls.SetChildIndex(this.WorkArea, 0);
			this.Controls.SetChildIndex(this.Buttons, 0);
			this.Controls.SetChildIndex(this.Banner, 0);
			this.Controls.SetChildIndex(this.ProgressPanel, 0);
			this.WorkArea.ResumeLayout(false);
			this.ProgressBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns "" for a null DRG or a version or DRG that does not parse as an integer; a null
		/// version parses as 0 and uses the older table. Parsing strips leading zeros, so DRG
		/// "0470" with version "25" looks up "470" in msdrg_To_mdc. Both tables must already be
		/// loaded.
		/// </summary>
		protected string Convert_drgToMDC(string drg_value, string drgver_value)
		{
			if (drg_value == null)
				return "";
			int drgver;
			if (!IsInteger(drgver_value, out drgver))
				return "";
			int drg;
			if (!IsInteger(drg_value, out drg))
				return "";
			if (drgver > 24)
				return msdrg_To_mdc.Item(drg.ToString());
			else
				return cmsdrg_To_mdc.Item(drg.ToString());
		}

		/// <summary>
		/// Sends three SELECTs as one batch and reads the result sets in order with NextResult; mdc
		/// is column 0 in each set, so rows with a null mdc are skipped.
		/// </summary>
		protected void Get_mdc_from_drg_values(SqlConnection conn)
		{
			SqlDataReader sdr = null;
			try
			{
				cmsdrg_To_mdc = new Conversion();

				String sql =
					"SELECT  mdc, drg " +
					" FROM lookup_drg " +
					" ORDER BY drg; ";
				sql +=
					"select mdc, ms_drg from lookup_msdrg Order By drg; ";
				sql +=
					"SELECT  mdc " +
					" FROM lookup_mdc " +
					" ORDER BY mdc";

				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.CommandTimeout = global.options.QueryShortTimeout;
				sdr = cmd.ExecuteReader();

				while (sdr.Read())
				{
					if (!sdr.IsDBNull(0))
						cmsdrg_To_mdc.Add(sdr["drg"].ToString(), sdr["mdc"].ToString());
				}

				sdr.NextResult();
				msdrg_To_mdc = new Conversion();

				while (sdr.Read())
				{
					if (!sdr.IsDBNull(0))
						msdrg_To_mdc.Add(sdr["ms_drg"].ToString(), sdr["mdc"].ToString());
				}
				mdcList = new ArrayList();
				sdr.NextResult();
				while (sdr.Read())
				{
					if (!sdr.IsDBNull(0))
						mdcList.Add(sdr["mdc"].ToString());
				}
			}
			catch (SqlException er)
			{
				// Errors are shown, not rethrown, so tables not reached stay null, and
				// Convert_drgToMDC then fails on them.
				global.Logger.ShowError(er);
			}
			catch (Exception er)
			{
				global.Logger.ShowError(er);
			}
			finally
			{
				if (sdr != null)
					sdr.Close();
			}
		}

		/// <summary>
		/// The FULL OUTER JOIN pairs input columns (stage_columns) with dataset definitions
		/// (dataset_columns), so a row may lack either side. Returns true when definitions load,
		/// even if problems were shown; returns false on empty results or any exception.
		/// </summary>
		protected Boolean GetColumnsFromDatabase(SqlConnection conn)
		{
			SqlDataReader sdr = null;
			try
			{
				ArrayList cols = new ArrayList();
				datasetColumns = new Hashtable();

				// Initialize column (QI) info.
				String sql = @"SELECT  sc.column_number,  ds.database_column,  ds.target_type,  null as delete_me_placeholder,
  ds.is_required,  ds.target_column,  ds.expect_leading_0,  ds.paired_null_check,  ds.database_table,
  ds.min_val,  ds.max_val,  ds.warn_on_decimals,  ds.source,  ds.database_num, 
  ds.set_nulls_to_zero,  sc.column_heading,  ds.min_string_length,  ds.max_string_length,  ds.int_bytes
  FROM stage_columns sc 
  FULL OUTER JOIN dataset_columns ds ON sc.target_column = ds.target_column 
  ORDER BY sc.column_number";
				SqlCommand sqlC = new SqlCommand(sql, conn);
				sqlC.CommandTimeout = global.options.QueryShortTimeout;
				sdr = sqlC.ExecuteReader();
				while (sdr.Read())
				{
					Column column = new Column();
					// A column counts as mapped only when it has both an input position and a
					// database column.
					column.hasMapping = !sdr.IsDBNull(0) && !sdr.IsDBNull(1);
					// Only rows with an input position go into the positional list;
					// definition-only rows reach datasetColumns with columnNumber -1.
					if (!sdr.IsDBNull(0))
					{
						column.columnNumber = sdr.GetInt16(0);
						cols.Add(column);
					}
					else
						column.columnNumber = -1;
					if (!sdr.IsDBNull(1))
					{
						column.databaseColumn = sdr.GetString(1);
						column.databaseTable = sdr.GetString(8);
						column.qiDataType = sdr.GetString(2);
						// A NULL string length or int_bytes is read as 0.
						column.minStringLength = (sdr["min_string_length"] == System.DBNull.Value) ? (short)0 : (short)sdr["min_string_length"];
						column.maxStringLength = (sdr["max_string_length"] == System.DBNull.Value) ? (short)0 : (short)sdr["max_string_length"];
						column.intDataBytes = (sdr["int_bytes"] == System.DBNull.Value) ? (short)0 : (short)sdr["int_bytes"];
						column.isRequired = sdr.GetString(4).Equals("Y");
						column.targetColumn = sdr.GetString(5);
						column.isEnumType = column.qiDataType.Equals("ENUM");
						column.calculated = sdr.GetString(12).ToUpper().Equals("CALCULATED");
						column.databaseNumber = (sdr.IsDBNull(13)) ? 0 : sdr.GetInt16(13);
						column.sourceColumnHeading = sdr["column_heading"] == System.DBNull.Value ? "N/A" : (string)sdr["column_heading"];
						column.setNullsToZero = sdr.GetString(14).Equals("Y");

						datasetColumns[column.targetColumn] = column;
						if (column.qiDataType.Equals("INTEGER"))
						{
							// Only 1, 2 or 4 bytes are expected; another width is reported but
							// loading continues and gets the 2-byte default range.
							if (column.intDataBytes != 4 && column.intDataBytes != 2 && column.intDataBytes != 1)
								global.Logger.ShowError("Error in the database, integer column " + column.databaseColumn + " length = " + column.intDataBytes);

							// An unset min or max falls back to the width's range: 4 bytes gives
							// the full int range, 1 byte gives 0 to 255, and any other width gives
							// -32768 to 32767.
							column.minAllowedValue =
								!sdr.IsDBNull(9) ?
									sdr.GetInt32(9)
								  : column.intDataBytes == 4 ? int.MinValue
								  : column.intDataBytes == 1 ? 0
								  : -32768;

							column.maxAllowedValue =
								!sdr.IsDBNull(10) ?
								sdr.GetInt32(10)
								: column.intDataBytes == 4 ? int.MaxValue
								: column.intDataBytes == 1 ? 255
								: 32767;
						}
						if (column.qiDataType.Equals("STRING"))
						{
							if (column.maxStringLength == 0)
								global.Logger.ShowError("Invalid missing or zero maximum length for " +
									column.targetColumn);
							if (column.maxStringLength < column.minStringLength)
								global.Logger.ShowError("Invalid min/max length for " + column.targetColumn +
									": " + column.minStringLength + "/" + column.maxStringLength);
						}

						if (column.databaseTable.Equals("discharge_procedures") && column.databaseColumn.Equals("prday"))
							column.prdayNum = column.databaseNumber;
						if (column.databaseTable.Equals("discharge_procedures") && column.databaseColumn.Equals("code"))
							column.prNum = column.databaseNumber;
						if (column.databaseTable.Equals("discharge_diagnoses") && column.databaseColumn.Equals("code"))
							column.dxNum = column.databaseNumber;
						if (column.databaseTable.Equals("discharge_diagnoses") && column.databaseColumn.Equals("poa"))
							column.dxPOANum = column.databaseNumber;

						// Enum columns without limits default to 0 to 100, with the gap logged.
						if (column.isEnumType)
						{
							if (!sdr.IsDBNull(9))
								column.minAllowedValue = sdr.GetInt32(9);
							else
							{
								global.Logger.Log("Missing min value for column " + column.targetColumn);
								column.minAllowedValue = 0;
							}
							if (!sdr.IsDBNull(10))
								column.maxAllowedValue = sdr.GetInt32(10);
							else
							{
								global.Logger.Log("Missing max value for column " + column.targetColumn);
								column.maxAllowedValue = 100;
							}
						}
						column.checkForDecimalPoints = sdr.GetString(11).Equals("Y");
						column.checkIfInt = column.qiDataType.Equals("INTEGER");
						column.Failed_To_Find_At_Least_One_Leading_Zero = sdr.GetString(6).Equals("Y");
						// paired_null_check names another target column; it is resolved to an
						// index after all rows are read.
						if (!sdr.IsDBNull(7) && !sdr.GetString(7).Equals(""))
						{
							column.nameOfOtherColumnToCheckOnNotNull = sdr.GetString(7);
						}
						if (column.isEnumType)
							column.mapping = new Hashtable(100);
					}
				} // end of query

				sdr.Close();

				if (datasetColumns.Count == 0)
				{
					global.Logger.Log("There were no dataset columns.");
					return false;
				}

				if (cols.Count == 0)
				{
					global.Logger.Log("There were no columns in the input file table");
					return false; // ZERO columns
				}

				// For a Hashtable, Contains and ContainsKey behave the same.
				KeyColumn = datasetColumns.Contains("Key") ?
					(Column)datasetColumns["Key"] : null;
				HospidColumn = datasetColumns.Contains("Hospital ID") ?
					(Column)datasetColumns["Hospital ID"] : null;
				AgeColumn = datasetColumns.ContainsKey("Age") ?
					(Column)datasetColumns["Age"] : null;
				AgeDayColumn = datasetColumns.ContainsKey("Age in Days") ?
					(Column)datasetColumns["Age in Days"] : null;

				// A column number of 0 or less means the column is not in the input file, so the
				// reference is cleared.
				if (KeyColumn != null)
				{
					if (KeyColumn.columnNumber > 0)
						global.Logger.Log("KEY column number = " + KeyColumn.columnNumber);
					else
					{
						global.Logger.Log("KEY column not found");
						KeyColumn = null;
					}
				}
				if (HospidColumn != null)
				{
					if (HospidColumn.columnNumber > 0)
						global.Logger.Log("Hospital ID column number = " + HospidColumn.columnNumber);
					else
					{
						global.Logger.Log("Hospital ID column not found");
						HospidColumn = null;
					} // if invalid
				} // if HOSPID != null


				// Rows come ordered by column_number, so element i should be number i + 1; input
				// numbered 1, 2, 4 reports "2, 4" for the third element.
				columns = new Column[cols.Count];
				for (int i = 0; i < cols.Count; i++)
				{
					columns[i] = (Column)cols[i];
					if (i != columns[i].columnNumber - 1)
						global.Logger.ShowError("The column numbers don't match: " + i + ", " + columns[i].columnNumber + " (" + columns[i].targetColumn + ")");
				}

				// Validate column definitions before opening input file, because if have errors, don't need to load everything.

				foreach (Column column in columns)
				{
					// The paired column must be defined and have an input position from 1 to
					// columns.Length; only then is its zero-based index stored and the check
					// enabled. Failures are shown but the method still returns true.
					if (column.nameOfOtherColumnToCheckOnNotNull != null)
					{
						if (!datasetColumns.ContainsKey(column.nameOfOtherColumnToCheckOnNotNull))
						{
							global.Logger.ShowError("Column '" + column.targetColumn + "' references undefined paired column '" +
								column.nameOfOtherColumnToCheckOnNotNull);
						}
						else
						{
							Column col = (Column)datasetColumns[column.nameOfOtherColumnToCheckOnNotNull];
							if (col.columnNumber < 1 || col.columnNumber > columns.Length)
							{
								global.Logger.ShowError("There is no input for column " + col.targetColumn +
									" that is paired to " + column.targetColumn);
							}
							else
							{
								column.indexOfOtherColumnToCheckOnNotNull = col.columnNumber - 1;
								column.checkForNullWithNonNullPredecessor = true;
							}
						}
					}
				}

				return true;
			}
			catch (SqlException er)
			{
				global.Logger.ShowError(er);
				return false;
			}
			catch (Exception er)
			{
				global.Logger.ShowError(er);
				return false;
			}
			finally
			{
				// This also closes the reader when an exception skips the explicit Close above.
				if (sdr != null)
					sdr.Close();
			}
		} // GetColumnsFromDatabase
	} // class FileReaderScreen
} // namespace
