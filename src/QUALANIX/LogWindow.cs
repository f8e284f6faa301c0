using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Data;


namespace QUALANIX
{
	/// <summary>
	/// Read-only rich text pane for the log. While a log file is open, every piece of text written
	/// here is also appended to that file.
	/// </summary>
	public class LogWindow : UserControl
	{
		#region private instance variables
		private RichTextBox tb;
		private Font myfont = new Font("Microsoft Sans Serif",8.25f);
		private Font		timestampFont = new Font("Courrier",8.25f);
		private Color		timestampColor = Color.Teal;
		private Color		iAmAtColor = Color.RosyBrown;
		
		private StreamWriter logfile;
		private DateTime lastTime= System.DateTime.MinValue;
		private int[] savedTabs = null;
		private System.Drawing.Font boldFont;
		private System.ComponentModel.Container components = null;
		#endregion
		public LogWindow()
		{
			InitializeComponent();

			this.Resize += new EventHandler(LogWindow_Resize);

			tb.BackColor = Color.WhiteSmoke;
			tb.Font = myfont;
			boldFont = new Font(myfont,FontStyle.Bold);

			// The file is opened at startup only when the registry names one. Otherwise text goes
			// to the pane alone until ChangeLogFile is called.
			if(GetLogFilenameFromRegistry()) {
				OpenLogFile();
			}
		}

		private void LogWindow_Resize(object sender, EventArgs e)
		{
			// The text box has no anchors, so it is resized here by hand to fill the whole
			// control.
			tb.SetBounds(0,0,this.Width,this.Height);
		}
        #region tabs
		public void SaveTabs()
		{
			// Only one set of tabs is held. A second SaveTabs before RestoreTabs overwrites the
			// first.
			savedTabs = tb.SelectionTabs;
		}
		public void RestoreTabs()
		{
			// The saved tabs are cleared after use, so a RestoreTabs with no matching SaveTabs
			// leaves the current tabs alone.
			if(savedTabs != null)
			{
				tb.SelectionTabs = savedTabs;
				savedTabs = null;
			}
		}
		public void SetTabs(int[] tabs)
		{	 
			tb.SelectionTabs = tabs;
		}
		public void TimeStamp(string message)
		{
			if(OnOtherThread(delegate { TimeStamp(message); })) return;
			DateTime now = DateTime.Now;
			
			SaveTabs();
			int[] tabs = {225,250};
			SetTabs(tabs);
			string timeOfDay = now.TimeOfDay.ToString();
			// The first stamp has no earlier time, so the elapsed part appears only from the
			// second call on, e.g. "10:15:02.5000000:  (00:00:03.2000000)".
			if(lastTime != System.DateTime.MinValue)
				timeOfDay = timeOfDay + ":  (" + now.Subtract(lastTime) + ")";

			this.tb.SelectionColor = System.Drawing.Color.DarkOliveGreen;

			Write( timeOfDay + " \t " + message + "\n" );
			RestoreTabs();
			// This is taken after the write, so the next interval also counts the time spent
			// writing this line.
			lastTime = System.DateTime.Now;
		}
		#endregion
		#region LogFile
		/// <summary>
		/// Checks to see if there is a log file specified in the registry.
		/// If there is, the instance variable is set.
		/// </summary>
		/// <returns>true if a filename is found</returns>
		private bool GetLogFilenameFromRegistry()
		{
			// The current user's key wins. The local machine key is read only when the user key is
			// absent.
			RegistryKey rkApp = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(global.REGISTRY_KEY);
			if(rkApp == null)
				rkApp = Registry.LocalMachine.OpenSubKey(global.REGISTRY_KEY);
			if (rkApp == null)
			{
				return false;
			}
				
			Object o = rkApp.GetValue(global.LOGFILE_KEY);
			
			if (o == null)
			{
				return false;
			}
			else
			{
				global.LogFilename = o.ToString();
				return true;
			}
		}

		private void SaveLogFilenameFromRegistry()
		{
			try {
				// The key is opened writable. It is created for the current user only when neither
				// hive has it.
				RegistryKey rkApp = Registry.CurrentUser.OpenSubKey(global.REGISTRY_KEY, true);
				// Try local machine if current user didn't work
				if(rkApp == null)
					rkApp = Registry.LocalMachine.OpenSubKey(global.REGISTRY_KEY, true);
				// Create the key for the current user if neither exists
				if(rkApp == null)
				{
					rkApp = Registry.CurrentUser.CreateSubKey(global.REGISTRY_KEY);
					Log("Created subkey: " + rkApp.ToString());
				}				
				rkApp.SetValue(global.LOGFILE_KEY, global.LogFilename);
			} catch(Exception ex) {
				ShowError(ex);
			}
		}


		/// <summary>
		/// Open the log file specified.
		/// Isn't closed until notified it's no longer needed.
		/// </summary>
		/// <returns>returns true if the log file opens, else false</returns>
		public bool OpenLogFile()
		{
			// Cleared first so that every early return leaves logging to the pane only.
			logfile = null;

			if(global.LogFilename == null)
				return false;

			// A path of only spaces counts as no log file.
			if(global.LogFilename.Trim().Equals("")) {
				return false;
			}

			// If file is too big, move it to a backup file and start new -- don't want log to crash
			try {
				if(File.Exists(global.LogFilename))
				{
					FileInfo fi = new FileInfo(global.LogFilename);
					// Rotation keeps a single backup ending in ".old", deleting any earlier one
					// first. These messages reach the pane only, because logfile is still null
					// here.
					if(fi.Length > global.MaxLogFileSizeBytes)
					{
						Log("Resetting log file because it is " + fi.Length + " bytes");
						string bakfile = global.LogFilename + ".old";
						Log("Moving old file to " + bakfile);
						if(File.Exists(bakfile))
						{
							Log("Deleting previous version of " + bakfile);
							File.Delete(bakfile);
						}
						fi.MoveTo(bakfile);
					}
				}
			} catch(Exception ex2) {
				// Give it a chance to open anyway in the next step
				Log("An error occurred while check to see if log file exists.");
				ShowError(ex2.Message);
				Log("Attempting to open a new file of the same name anyway.");
			}

			// Now open the new log
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(global.LogFilename)));
				// Appends, so a file under the size limit keeps its earlier runs.
				logfile = File.AppendText(global.LogFilename);
				Log("\n\nStarting log file at " + DateTime.Now.ToString() );
				return true;
			}
			catch(Exception ex)
			{
				logfile = null;
				Log("Could not open log file");
				ShowError(ex.Message);
				return false;
			}
		}

		public void StopSavingToFile()
		{
			if(logfile != null)
			{
				logfile.Close();
				logfile = null;
			}
		}

		public void ChangeLogFile(string newFilename)
		{
			// The old writer is closed before the switch. The registry is updated only when the
			// new file opens, so a path that fails is never saved.
			StopSavingToFile();
			global.LogFilename = newFilename;
			if(OpenLogFile())
			{
				SaveLogFilenameFromRegistry();
			}
		}
		#endregion

		/// <summary>
		/// A call from another thread is made again on the window's own thread, since under Mono
		/// the font and colour of a text box set from another thread can fail as its text can
		/// (see Write). Returns true when it was.
		/// </summary>
		private bool OnOtherThread(MethodInvoker call)
		{
			if(!tb.InvokeRequired || !tb.IsHandleCreated)
				return false;
			tb.Invoke(call);
			return true;
		}

		private void Write(string text)
		{
			// The screens log from their worker threads; under Mono a text box scrolled from another
			// thread can hang, so the text is appended on the window's own thread while it has one.
			if(OnOtherThread(delegate { Write(text); })) return;
			tb.AppendText(text);
			if(logfile != null)
			{
				logfile.Write(text);
				// Flushed on every write so the file holds everything written up to a crash.
				logfile.Flush();
			}

		}
		#region SaveReportFile

		public void SaveRTF(string filename)
		{
			this.tb.SaveFile(filename);
		}

		#endregion

		#region iAmAt, Log, ShowError, etc.
		public void iAmAt(string message) 
		{ 
			Control.CheckForIllegalCrossThreadCalls = false;
			if(!debug.showIAmAts) {return;}
			if(OnOtherThread(delegate { iAmAt(message); })) return;

			Color c = tb.SelectionColor;
			this.tb.SelectionColor = this.iAmAtColor;
			Write(message + "\n"); 
			this.tb.SelectionColor = c;
		}
		public void Log(string message) 
		{ 
			if(OnOtherThread(delegate { Log(message); })) return;
			Control.CheckForIllegalCrossThreadCalls = false;
			// Forces the normal font in case an earlier call left a different font selected.
			if(tb.SelectionFont != myfont) {
				tb.SelectionFont = myfont;
			}
			Write(message + "\n"); 
		}
		public void LogWithTimeStamp(string message, DateTime started) 
		{ 
			if(OnOtherThread(delegate { LogWithTimeStamp(message, started); })) return;
			// Font and colour are saved so only the time is styled. The message then goes out in
			// the caller's style.
			Font f = tb.SelectionFont;
			Color c = tb.SelectionColor;
			double timeSpent = System.Math.Round((System.DateTime.Now-started).TotalSeconds,1);

			this.tb.SelectionColor = this.timestampColor;
			this.tb.SelectionFont = this.timestampFont;
			Write( System.DateTime.Now.ToLongTimeString() + " (" + timeSpent + "s)");
			this.tb.SelectionColor = c;
			this.tb.SelectionFont = f;
			Write("\t" + message + "\n"); 
		}
		public void LogWithTimeStamp(string message) 
		{ 
			if(OnOtherThread(delegate { LogWithTimeStamp(message); })) return;
			Font f = tb.SelectionFont;
			Color c = tb.SelectionColor;

			this.tb.SelectionColor = this.timestampColor;
			this.tb.SelectionFont = this.timestampFont;
			Write( System.DateTime.Now.ToLongTimeString());
			this.tb.SelectionColor = c;
			this.tb.SelectionFont = f;
			Write("\t" + message + "\n"); 
		}

		public void LogHeading(string message) 
		{ 
			if(OnOtherThread(delegate { LogHeading(message); })) return;
			this.tb.SelectionFont = this.boldFont;
			Write("\n" + message + "\n"); 
			this.tb.SelectionFont = myfont;
		}
		private void ShowQueryGuts(string query)
		{
			if(OnOtherThread(delegate { ShowQueryGuts(query); })) return;
			this.tb.SelectionColor = System.Drawing.Color.DarkSlateBlue;
			// Replace is case-sensitive, so only upper-case keywords get a line break. The
			// rewritten text also goes to the log file.
			query = query.Replace("FROM","\nFROM");
			query = query.Replace("WHERE","\nWHERE");
			query = query.Replace("SELECT","\nSELECT");
			query = query.Replace("JOIN","\nJOIN");
			query = query.Replace("AND","\n\tAND");
			Write(query + "\n"); 
			// Resets to black, not to the colour in use before the call.
			this.tb.SelectionColor = System.Drawing.Color.Black;
		}
		public void ShowQuery(string purpose, string query) 
		{
			if(!debug.showEveryQuery)
				return;
			if(OnOtherThread(delegate { ShowQuery(purpose, query); })) return;

			this.tb.SelectionColor = System.Drawing.Color.DarkOliveGreen;
			Write("-- Query for " + purpose + "\n"); 
			ShowQueryGuts(query);
		}
		public void ShowSQLError(string query, SqlException sqe)
		{
			ShowError("Error with query: " + sqe.Message);
			ShowQueryGuts(query);
			// Frame 1 is the method that called ShowSQLError. The line number reads 0 when no
			// debug symbols are available.
			StackFrame sf = new StackFrame(1);
			ShowError("Error occurred at " + sf.GetMethod().ToString() + ", line " + sf.GetFileLineNumber() );
		}
		public void ShowError(string where, string doingwhat, Exception e) 
		{ 
			if(OnOtherThread(delegate { ShowError(where, doingwhat, e); })) return;
			tb.SelectionColor = System.Drawing.Color.Red;
			Write("Error in " + where + ", while doing " + doingwhat + "\n"); 
			tb.SelectionColor = System.Drawing.Color.Black;
			Write("\tThe following information may be useful in determining the cause of error:\n\t" + e.Message);
		}
		public void ShowError(string message) 
		{ 
			if(OnOtherThread(delegate { ShowError(message); })) return;
			tb.SelectionColor = System.Drawing.Color.Red;
			Write(message + "\n"); 
			tb.SelectionColor = System.Drawing.Color.Black;
		}
		public void ShowWarning(string message)
			{ 
				if(OnOtherThread(delegate { ShowWarning(message); })) return;
				tb.SelectionColor = System.Drawing.Color.Purple;
				Write(message + "\n"); 
				tb.SelectionColor = System.Drawing.Color.Black;
			}
		public void ShowError(string message, Exception e) 
		{ 
			if(OnOtherThread(delegate { ShowError(message, e); })) return;
			tb.SelectionColor = System.Drawing.Color.Red;
			Write("Error " + message + "\n"); 
			tb.SelectionColor = System.Drawing.Color.Black;
			Write(e.ToString());
			Write("\n\n");
		}
		public void ShowError(Exception e) 
		{ 
			if(OnOtherThread(delegate { ShowError(e); })) return;
			if(this.Disposing || this.tb.Disposing) {
				// The window is gone -- nothing to write to, and nothing to do about it. So just
				// squelch it. Otherwise could get error: "Cannot access a disposed object."
				return;
			}
			Write("\n\n");
			tb.SelectionColor = System.Drawing.Color.Red;
			Write( e.ToString() );
			Write("\n\n");
			tb.SelectionColor = System.Drawing.Color.Black;
		}
		#endregion
		/// <summary>
		/// Pretty prints the DB disk space info to the log.
		/// </summary>
		public void LogDbSize(SqlConnection conn, string when)
		{
			string	s= null;
			SqlCommand cmd = null;
			SqlDataReader dr = null;
			try
			{
				
				// Save the tabs that are currently selected.
				// We need to restore them before we exit so she won't notice anything is different.

				SaveTabs();
				// Five tab stops, in pixels, for the file and table columns below.
				int[] tabs = {10,170,240,310,380};		// positions of tabs in the win
				SetTabs(tabs);

					// Database Size Reporting
				LogHeading("Database Sizing " + when);
				// sp_helpfile returns one row per database file, with its size and physical
				// filename.
				s = @"exec sp_helpfile";
				cmd = new SqlCommand(s,conn);
				dr = cmd.ExecuteReader();
				while(dr.Read())
				{
					Log("\t" + dr["size"].ToString().Trim() + "\tFile: " + dr["filename"].ToString().Trim());
				}
				dr.Close();
				Log("\nImportant Tables");
				Log("\tTable\tRows\tData\tIndexes\tTotal");
				foreach(string t in new string[]{"discharge_main", "discharge_patient_id", "discharge_diagnoses","discharge_procedures","discharge_expected","sum_provider_keys","sum_provider_numerator","sum_provider_w_denominator","sum_area_keys","sum_area_numerator","sum_area_w_denominator","report_data", "discharge_matching_sets"})
				{

					// With @objname, sp_spaceused returns one row for that table. If no row comes
					// back, an error is logged and the loop moves on to the next table.
					s=@"sp_spaceused";
					cmd = new SqlCommand(s,conn);
					cmd.CommandType = System.Data.CommandType.StoredProcedure;
					cmd.Parameters.AddWithValue("@objname",t);
					dr = cmd.ExecuteReader();
					if(!dr.Read()) {
						this.ShowError("Error getting disk space usage for " + t);
						dr.Close();
						continue;
					}
					Log("\t" + t + "\t" + dr["rows"] + "\t" + dr["data"] + "\t" + dr["index_size"] + "\t" + dr["reserved"]);
					dr.Close();
				}

				RestoreTabs();
				this.Log("\n");
			}
			catch(SqlException sqe)
			{
				// Shown only when debug.showEveryQuery is set. s holds whichever command was built
				// last.
				this.ShowQuery("Get DB Sizes",s);
				Log(sqe.Message);
			}
			catch(Exception e)
			{
				this.ShowError("Recording database info",e);
			}
	
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				StopSavingToFile();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tb = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// tb
			// 
			this.tb.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.tb.BackColor = System.Drawing.Color.WhiteSmoke;
			this.tb.Location = new System.Drawing.Point(0, 0);
			this.tb.Name = "tb";
			this.tb.ReadOnly = true;
			this.tb.Size = new System.Drawing.Size(520, 312);
			this.tb.TabIndex = 0;
			this.tb.Text = "";
			// 
			// LogWindow
			// 
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Controls.Add(this.tb);
			this.Name = "LogWindow";
			this.Size = new System.Drawing.Size(520, 312);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
