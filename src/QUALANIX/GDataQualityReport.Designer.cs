using System;
using System.Windows.Forms;

namespace QUALANIX
{
    public class GDataQualityReport : GWizardScreen
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.RichTextBox ReportBox;

		// Data load results fonts (one set for every report screen), colors
		private static System.Drawing.Font SectionFont = new System.Drawing.Font("Microsoft Sans Serif", 12, System.Drawing.FontStyle.Bold);
		private static System.Drawing.Font FieldHeadingFont = new System.Drawing.Font("Microsoft Sans Serif", 10, System.Drawing.FontStyle.Bold);
		private static System.Drawing.Font DataFont = new System.Drawing.Font("Microsoft Sans Serif", 10);
		private static System.Drawing.Font BoldDataFont = new System.Drawing.Font("Microsoft Sans Serif", 10, System.Drawing.FontStyle.Bold);
		private static System.Drawing.Font FixedFont = new System.Drawing.Font("Courier New", 10);
		private static System.Drawing.Font TableHeadingFont = new System.Drawing.Font("Microsoft Sans Serif", 10, System.Drawing.FontStyle.Bold);
		protected System.Drawing.Color SectionColor = System.Drawing.Color.Black;
		private System.Drawing.Color FieldHeadingColor = System.Drawing.Color.Brown;
		private System.Drawing.Color DataColor = System.Drawing.Color.Black;
		private System.Drawing.Color TableHeadingColor = System.Drawing.Color.Navy;
		private System.Drawing.Color ErrorColor = System.Drawing.Color.Red;
		private System.Drawing.Color WarningColor = System.Drawing.Color.Green;
		private System.Drawing.Color PageCaptionColor = System.Drawing.Color.Navy;
		private static System.Drawing.Font PageCaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 11, System.Drawing.FontStyle.Italic);
		private static System.Drawing.Font PageCaptionDetailFont = new System.Drawing.Font("Microsoft Sans Serif", 10);

		protected string DefaultFilename = "qi";


		public GDataQualityReport()
		{
			// Required designer method
			InitializeComponent();
			ReportBox.SelectionTabs = new int[] { 15, 250, 400 };
			ReportBox.BackColor = WorkArea.BackColor;

			//Button visiblity modifications
			this.Buttons.SaveBtn.Visible = true;

			//gather the data and build the report once the screen is shown, on the window's own
			//thread: under Mono a text box filled from another thread fails while it is painted.
			//By then the derived constructors and the caller have set filename and CalledFromWizard.
			this.Shown += delegate { callreport(); };
		}


		/// <summary>
		/// Saves the report to the existing filename.
		/// </summary>
		protected bool SaveToFile(string filename) {
			bool result = false;
			try {
				ReportBox.SaveFile(filename);
				result = true;
			} catch(Exception ex) {
				@global.Logger.ShowError("Could not data quality save report file to " + filename, ex);
				result = false;
			}
			return result;
		} // end SaveToFile


		/// <summary>
		/// Prompts the user with a Save File dialog.
		/// </summary>
		public override void SaveReport()
		{
			System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
			try 
			{
				string today = System.DateTime.Today.ToString("yyMMdd");
				save.FileName = DefaultFilename + today + ".rtf";
			} 
			catch(Exception) 
			{
				save.FileName = DefaultFilename + ".rtf";
			} 
			DialogResult answer;

			try
			{
				//filter is the list of allowed extentions
        save.InitialDirectory = @global.WorkingDirectory;
				save.Filter = "Rich Text Files (*.rtf) | *.rtf";
				answer = save.ShowDialog();
				if (answer != DialogResult.Cancel && !save.FileName.Equals("")) {
					string filename = save.FileName;
					ReportBox.SaveFile(filename);
          @global.Logger.Log("Saved quality report " + filename);
				}
			}
			catch(Exception x) {
        @global.Logger.ShowError(x);

			} // end try-catch
		} // end SaveReport


		
		//concrete implementation.  Should not be abstract since we call 
		//it in the constructor.
		private void callreport()
		{
			ShowReport();
			ReportBox.SelectionStart = 1; // scroll display to top (of initial cursor position)
		}//end callreport


        /// <summary>
        /// To build and display the results of the data quality report, just implement this method.
        /// </summary>
        protected virtual void ShowReport()
        {

        }//end ShowReport


		protected void Section(string text) {
			//select the font and color we want then add the text to our box
			ReportBox.SelectionFont = SectionFont;
			ReportBox.SelectionColor = SectionColor;
			ReportBox.AppendText(text + "\n");
		} 


		protected void TableHeading(string text) {
			ReportBox.SelectionFont = TableHeadingFont;
			ReportBox.SelectionColor = TableHeadingColor;
			ReportBox.AppendText(text + "\n");
		}

		protected void CR()
		{
			ReportBox.AppendText("\n");
		}

		protected void Field(string text) {
			//select the font and color we want then add the text to our box
			ReportBox.SelectionFont = FieldHeadingFont;
			ReportBox.SelectionColor = FieldHeadingColor;
			ReportBox.AppendText(text + "\n");
		} 


		/// <summary>
		/// Appends a caption, wrapping it at spaces every linelength characters.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="linelength"></param>
		protected void PageCaption(String text, int linelength) {
			//select the font and color we want then add the text to our box
			ReportBox.SelectionFont = PageCaptionFont;
			ReportBox.SelectionColor = PageCaptionColor;
			//wrap the caption onto new lines at spaces
			int lastbreak = 0;
			while(lastbreak+linelength < text.Length) {
				//there are more characters to deal with
				int breakpoint = lastbreak+linelength;
				while(breakpoint > lastbreak && text[breakpoint]!= ' ')
					breakpoint--;
				if(breakpoint == lastbreak) {
					//didn't find a space marker - just break it
					text = text.Insert(lastbreak + linelength, "\n");
					lastbreak += linelength + 1; //accound for new character
				} else {
					text = text.Insert(breakpoint+1, "\n");
					lastbreak = breakpoint+2; //accound for new character
				} // end if-else
			} // end while
			ReportBox.AppendText(text + "\n");
		}


		/// <summary>
		/// line break resiliant similar to PageCaption
		/// </summary>
		/// <param name="text"></param>
		protected void PageCaptionDetail(String text, int linelength) {
			//select the font and color we want then add the text to our box
			ReportBox.SelectionFont = PageCaptionDetailFont;
			ReportBox.SelectionColor = PageCaptionColor;
			//wrap the caption onto new lines at spaces
			int lastbreak = 0;
			while(lastbreak+linelength < text.Length) {
				//there are more characters to deal with
				int breakpoint = lastbreak+linelength;
				while(breakpoint > lastbreak && text[breakpoint]!= ' ')
					breakpoint--;
				if(breakpoint == lastbreak) {
					//didn't find a space marker - just break it
					text = text.Insert(lastbreak + linelength, "\n");
					lastbreak += linelength + 1; //accound for new character
				} else {
					text = text.Insert(breakpoint+1, "\n");
					lastbreak = breakpoint+2; //accound for new character
				} // end if-else
			} // end while
			ReportBox.AppendText(text + "\n");
		}
	

		protected void Err(String text) {
			ReportBox.SelectionFont = DataFont;
			ReportBox.SelectionColor = ErrorColor;
			text.ToCharArray();
			ReportBox.AppendText(text);
		}


		protected void Warn(String text) {
			ReportBox.SelectionFont = DataFont;
			ReportBox.SelectionColor = WarningColor;
			text.ToCharArray();
			ReportBox.AppendText(text);
		}


        /// <summary>
        /// generic make the text black
        /// </summary>
        /// <param name="text"></param>
		protected void Data(String text) {
			ReportBox.SelectionFont = DataFont;
			ReportBox.SelectionColor = DataColor;
			ReportBox.AppendText(text);
		} // end Data


        /// <summary>
        /// Fixed length font is for data values
        /// </summary>
        /// <param name="text"></param>
		protected void Numbers(String text) {
			ReportBox.SelectionFont = FixedFont;
			ReportBox.SelectionColor = DataColor;
			ReportBox.AppendText(text);
		} // end Numbers


		protected void Bold(String text) {
			ReportBox.SelectionFont = BoldDataFont;
			ReportBox.SelectionColor = DataColor;
			ReportBox.AppendText(text);
		}// end Bold



        //Check if there are any warnings
        protected void ShowWarnings(System.Data.SqlClient.SqlConnection conn, int pass, WarningLevelsToDisplay level) {
			try {
				ReportBox.SelectionTabs = new[] { 170, 240 };

				if(level != WarningLevelsToDisplay.FileWarnings) {
					Bold("\tRecords\n");
					Bold("Column\tAffected\tMessage\n");
				} else
					Bold("Column\tMessage\n");

				string sqlstr =	" SELECT  ISNULL(ds.target_column, 'n/a'),  st.severity, st.message, st.num_rows" +
								" FROM dataset_column_errors st" +
								" JOIN dataset_columns ds on ds.target_column = st.target_column" +
								" WHERE st.pass = @pass";
				switch(level){
					case WarningLevelsToDisplay.FileWarnings:
						sqlstr += " AND st.num_rows IS NULL "; break;
					case WarningLevelsToDisplay.RowWarnings:
						sqlstr += " AND st.num_rows IS NOT NULL "; break;
				} // end switch on warning level
				sqlstr += " ORDER BY ds.sort_order, st.severity ";
				using(System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sqlstr, conn)) {
					cmd.Parameters.AddWithValue("@pass", pass);
					using(System.Data.SqlClient.SqlDataReader rdr = cmd.ExecuteReader()) {
						string lastColumn = "!DKL$#";
						string name, message;
						while(rdr.Read()) {
							name = "";
							//show each column name only on its first row
							if(!lastColumn.Equals(rdr.GetString(0))) {
								lastColumn = rdr.GetString(0);
								name = rdr.GetString(0);
							} // end if
							int severity = rdr.GetInt16(1);
							if(level != WarningLevelsToDisplay.FileWarnings)
								name += rdr.IsDBNull(3) ? "\tcolumn" : "\t" + rdr.GetInt32(3).ToString("n0");
							message = rdr.GetString(2);
							if(rdr.GetString(0) == "Major Diagnostic Group" && pass == 1)
								message = message.Replace("Value will be changed to 'Missing'", "Will try to derive from DRG");
							name += "\t" + message + "\n";
							switch(severity) {
								case 1: //error
									Err(name);
									break;
								case 2: //warning
									Warn(name);
									break;
								default: //data
									Data(name);
									break;
							} // end switch
						} //end while
					} // end using - DataReader
				} // end using - command
			} catch(System.Data.SqlClient.SqlException x) {
                @global.Logger.ShowError(x);
			} // end try-catch
		} // end ShowWarnings

        //summary info about some rows name severity and num rows
		protected void ShowSummaryStats(System.Data.SqlClient.SqlConnection conn, int pass) {

			ReportBox.SelectionTabs = new[] { 300 };
			string sqlstr =	" SELECT st.severity, st.message, st.num_rows" +
								" FROM dataset_column_errors st" +
								" WHERE st.pass = @pass" +
								" AND st.target_column is null";

			using(System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sqlstr, conn)) {
                cmd.Parameters.AddWithValue("@pass", pass);
                using(System.Data.SqlClient.SqlDataReader rdr = cmd.ExecuteReader()) {
                    while(rdr.Read()) {
                        int severity = rdr.GetInt16(0);
                        string name = rdr.GetString(1) + "\t" + (rdr.IsDBNull(2) ? "" : rdr.GetInt32(2).ToString("n0")) + "\n";
                        switch(severity) {
                            case 1: //error
                                Err(name);
                                break;
                            case 2: //warning
                                Warn(name);
                                break;
                            default: //data
                                Data(name);
                                break;
                        } // end switch
                    } //end while
                } // end using - DataReader
            } // end using - command
		} // end ShowSummaryStats


		//Show a report of missing info
		protected void ShowAllColumns(System.Data.SqlClient.SqlConnection conn, bool showMinMaxes, int pass) {

			ReportBox.SelectionTabs = new[] { 230, 300, 360, 480, 560 };
			CR();

			if(showMinMaxes) {
				Bold("Column\tNumber Missing\t% Missing\t      Min\t     Max\n");
			} else {
				Bold("Column\tNumber Missing\t% Missing\n");
			}
			string sqlstr = "SELECT stat.target_column, stat.null_rows, stat.min_val, stat.max_val, stat.percent_null" 
                + " FROM dataset_column_statistics stat JOIN dataset_columns ds ON stat.target_column = ds.target_column" 
                + " WHERE stat.pass = @pass ORDER BY ds.sort_order";
			//Write to the Report box
			using(System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sqlstr, conn)) {
                cmd.Parameters.AddWithValue("@pass", pass);
                using(System.Data.SqlClient.SqlDataReader rdr = cmd.ExecuteReader()) {
                    ReportBox.SelectionFont = FixedFont;
                    while(rdr.Read()) {
                        Data(rdr.GetString(0));
                        string name = "\t" + String.Format("{0,13}", rdr.GetInt32(1)) + "\t";
                        if(rdr.IsDBNull(4)) {
                            name += "-\t";
                        } else {
                            name += String.Format("{0,8:0%}", rdr.GetDouble(4)) + "\t";
                        } // end if
                        if(showMinMaxes) {
                            name += rdr.IsDBNull(2) ? "     -\t" : String.Format("{0,6:0}", rdr.GetInt32(2)) + "\t";
                            name += rdr.IsDBNull(3) ? "     -" : String.Format("{0,6:0}", rdr.GetInt32(3));
                        }
                        name += "\n";
                        Numbers(name);
                    } // end while
                } // end using - DataReader
            } // end using - command
		} // end ShowAllColumns


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.ReportBox = new System.Windows.Forms.RichTextBox();
            this.WorkArea.SuspendLayout();
            // 
            // WorkArea
            // 
            this.WorkArea.BackColor = System.Drawing.SystemColors.Window;
            this.WorkArea.Controls.Add(this.ReportBox);
            this.WorkArea.DockPadding.All = 46;
            this.WorkArea.Location = new System.Drawing.Point(144, 46);
            this.WorkArea.Name = "WorkArea";
            this.WorkArea.Size = new System.Drawing.Size(936, 730);
            // 
            // Buttons
            // 
            this.Buttons.Location = new System.Drawing.Point(0, 600);
            this.Buttons.Name = "Buttons";
            this.Buttons.Size = new System.Drawing.Size(858, 32);
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Name = "ProgressPanel";
            this.ProgressPanel.Size = new System.Drawing.Size(144, 728);
            // 
            // Banner
            // 
            this.Banner.Name = "Banner";
            this.Banner.Size = new System.Drawing.Size(1720, 46);
            // 
            // ReportBox
            // 
            this.ReportBox.AutoSize = true;
            this.ReportBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ReportBox.Location = new System.Drawing.Point(8, 8);
            this.ReportBox.Name = "ReportBox";
            this.ReportBox.ReadOnly = true;
            this.ReportBox.Size = new System.Drawing.Size(700, 544);
            this.ReportBox.TabIndex = 1;
            this.ReportBox.Text = "";
            // 
            // GDataQualityReport
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(858, 632);
            this.Name = "GDataQualityReport";
            this.Text = "Select File";
            this.WorkArea.ResumeLayout(false);

		}
		#endregion
	} // end GDataQualityReport
} // end namespace
