using System;
using System.Security;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Xml.Schema;




namespace QUALANIX
{
	/// <summary>
	/// Defines global constants and keys used throughout the application.
	/// </summary>
	public class global
	{
		#region Constants
			#region Critical Limits
			public const int DefaultQueryFlagTimeout = 43200; // 12 hours
			public const int DefaultQueryShortTimeout = 60;
			public const int DefaultQueryLongTimeout  = 600;
			public const int NumberOfRowsToUpdateAtAtime = 1000;
		    public const int MAXSTRATS = 10; //Max # of hospital strats the APR can handle	

			public static int MAXPROCS = 30; 
			public static int MAXDIAGS = 35;
			public static int DataLoadPass = 2;
			public static int DataValidationPass = 1;
			public static int numRowsToStageBeforeColumnMatcher = 50; 
			public static int numRowsToStageBetweenProcAndDiagCodeCheckpoint = 800;
			public static int MAXCOLS = 200;

			public static int maxValuesForEnumVariable = 100;
			public static int numRowsToDeleteAtATime = 2000;
			public static int rowsPerDataLoadMessage = 5000;
			/// <summary>
			/// Used in "Strata results" report.
			/// </summary>
			public static int precisionForReports = 7;
			/// <summary>
			/// These are the two-sided normal z-values, used as estimate ± 1.96 × standard error
			/// for 95% and ± 1.645 × standard error for 90%.
			/// </summary>
			public static double ConfInterval_95Pct = 1.96;
			public static double ConfInterval_90Pct = 1.645;			
			public static int numRowsToShowInDischargeReport = 250;
			/// <summary> Maximum digits to the right of decimal point in floating point numbers. </summary>
			public static int maxDecimals = 15;			

			public const string flagged = "Flagged Cases";
			public const string unflagged = "Unflagged";
			public const int DXWIDTH = 5;
			public const int PRWIDTH = 4;
			public const int MAXHOSPID = 12;
			public const int MAXHOSPNAME = 50;
			public const string WINDOWS_AUTH = "0";
			/// <summary>
			/// Defines a boolean for whether or not area indicators are selected.
			/// Used when specifying area results reports.
			/// </summary>
			public static bool thereAreAreaIndicatorsSelected = false;
			/// <summary>
			/// Defines a boolean for whether or not provider indicators are selected.
			/// Used when specifying provider results reports.
			/// </summary>
			public static bool thereAreProviderIndicatorsSelected = false;
			/// <summary>
			/// Defines the maximum length of data displayed in data verification reports. 
			/// If the data in a cell exceeds this length, ellipses will be appended.
			/// </summary>
			public static int maxDisplayedColumnLength = 17;

			#endregion
			// Display, logging, & command line constants
			public static System.Windows.Forms.Form currentWindow = null;
			public static MainWindow MainWindow = null;
			public static Options options = new Options();
			public static Target Target;

			public static bool BatchMode = false;

		#endregion



			/// <summary>
			/// Defines the length of the date stamp appended to each Log entry.
			/// </summary>
			public static int LOG_TIMESTAMP_LENGTH = 17;
			public static int LOG_DATE_LENGTH = 9;

			/// <summary>
			/// About 200 bytes per line at 2,000 lines.
			/// </summary>
			public static int MaxLogFileSizeBytes = 400000; //~2,000 lines of log

			/// <summary>
			/// This value is checked by class Watcher to see if the program should abort execution.
			/// </summary>
			/// <remarks>
			/// Used to signal a wizard error from within a wizard screen. Checked by
			/// WizardStep.cs#MoveNext() and if set, returns execution to the first screen.
			/// </remarks>
			public static bool WizardErrorOccurred = false;

			/// <summary>
			/// This value is checked by WizardStep.cs#MoveNext() to see if the program 
			/// should abort execution. If set, execution is returned to the first
			/// screen.
			/// </summary>
			public static bool WizardCancelled = false;

			// Data mapping globals
			public static Mapping CurrentMapping = null;  // all data sources must use the same Mapping object on a page
			// WorkingDirectory must stay above DefaultMappingFileDirectory, because static initializers run in textual order.
			public static string WorkingDirectory = @"C:\QUALANIX_TestFiles";
			/// <summary>
			/// All data sources on a page share CurrentMapping, so replacing it affects every
			/// source at once.
			/// </summary>
			public static string DefaultMappingFileDirectory = WorkingDirectory;
            
            /// <summary>
            /// Defines whether a data mapping has been setup for the 
            /// certain options. Used to skip the data mapping screen
            /// and jump right to data load.
            /// </summary>
            public static bool DataMappingIsPredefined = false;
            public static bool UseOptionsFileAndSkipScreens = false;

			public static double DataLoadElapsedSeconds = 0;

			public static string helpURL = "QI_HelpFile.chm";
			/// <summary>
			/// GetDirectoryName drops the last segment of each path. The trailing separator lets a
			/// file or folder name be appended directly, as WebFilesPath does.
			/// </summary>
			public static string ProgramFiles = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar;
			public static string UserAppDataFiles = Path.GetDirectoryName(Application.UserAppDataPath) + Path.DirectorySeparatorChar;
			/// <summary>
			/// Folder of the risk-adjustment files (rawork), which ship beside the program; the
			/// registry value COMMONAPPDATA_DIR moves it. (Application.CommonAppDataPath is a folder
			/// under /usr/share under Mono, which only root may create.)
			/// </summary>
			public static string CommonAppDataFiles = ProgramFiles;

			/// <summary>
			/// Default program files directory, if APR install directory is unspecified in the registry.
			/// </summary>
			public const string DEFAULT_PROGRAM_FILES = @"C:\Program Files\Agency for Healthcare Research and Quality\Quality Indicators\";
			/// <summary>
			/// This must stay below ProgramFiles, because static initializers run in textual order.
			/// </summary>
			public static string WebFilesPath = ProgramFiles + "WebStubs";
			public static string AprFilename = "gapr.ctl";
			public static string AprMapFilename = "umap.ctl";

			// Data access globals
			public static string dbServer = null;
			public static string dbDatabase = null;
			public static string dbAuthmode = null;
			public static string dbUsername = null;

			public static SecureString dbSecurePassword = new SecureString();
			public static System.Security.SecureString dbSecureConnString = new System.Security.SecureString();

			//Keys Values for sample start
			///<summary> Ensures that all variables used when running weighted sample are declared.
			///needed because weighted sample only runs once with possibility of 2 variables getting new stat disay pages </summary>
			public static bool SampleHasBeenRun = false;
			///<summary> Ensures that weighted sample saves up to the correct doc, otherwise it defaults to "projected_target_stats.csv". </summary>
			public static string SampleNeedsToBeSavedTo = null;

			#region  registry key constants
			public static string REGISTRY_KEY = @"Software\Agency for Healthcare Research and Quality\Quality Indicators\";
			public static string SERVER_KEY = "IS_SQLSERVER_SERVER";
			public static string DATABASE_KEY = "IS_SQLSERVER_DATABASE";
			public static string AUTHTYPE_KEY = "IS_SQLSERVER_AUTHENTICATION";
			public static string USERNAME_KEY = "IS_SQLSERVER_USERNAME";
			public static string PASSWORD_KEY = "IS_SQLSERVER_PASSWORD";
			public static string PROGRAMDIR_KEY = "PROGRAM_DIR";
			public static string USERAPPDATADIR_KEY = "USERAPPDATA_DIR";
			public static string COMMONAPPDATADIR_KEY = "COMMONAPPDATA_DIR";
			public static string LOGFILE_KEY = "LOG_FILE";
			#endregion 


		// logging
		public static string LogFilename = null;	// this variable null on startup to
		//  determine if log file needs initialization

		public static LogWindow Logger = null;

		/// <summary>
		/// The private setter limits assignment to code inside this class, which here means the
		/// static constructor.
		/// </summary>
		public static bool AprEnabled { get; private set; }

        public static string ReleaseDate { get; private set; }
		public static string ReleaseVersion { get; private set; }
		/// <summary>
		/// Runs after every static field initializer above. The UseGrouper app setting must exist:
		/// a missing key gives null, and the ToString call then throws, which fails initialization
		/// of the whole class.
		/// </summary>
		static global()
		{
            // enable apr version if setting is true
            AprEnabled = System.Configuration.ConfigurationManager.AppSettings["UseGrouper"].ToString() == "true";
            
			// Appending here fills dbSecureConnString, the shared connection string that
			// isPOAMapped opens.
			string tmpConnString = "Data Source=(local);Initial Catalog=qualityindicators;Integrated Security=SSPI;";
			foreach (char c in tmpConnString)
			{
				dbSecureConnString.AppendChar(c);
			}

            ReleaseDate = "";
            // This checks the bitness of the running process, not of Windows. The result is, for
            // example, "5.0.3 x64/apr" or "5.0.3".
            if (System.Environment.Is64BitProcess)
                ReleaseVersion = "5.0.3 x64" + (AprEnabled ? "/apr" : "");
            else
			    ReleaseVersion = "5.0.3" + (AprEnabled ? "/apr" : "");
		}




		/// <summary>
		/// Prepares user-entered SQL data for query submission to the database ("cleans" it).
		/// </summary>
		/// <param name="sqlInputString"></param>
		/// <returns></returns>
		public static String CleanSQLString(String sqlInputString) {
		  const	String SINGLE_QUOTE = "'";
		  const	String DOUBLE_SINGLE_QUOTE = "''";
		  const	String SPACE = " ";
		  const	String EMPTY_STRING = "";
		  String sCleanedInput = EMPTY_STRING;
			// remove quotes 2 SQL, 
			// remove embedded modifiers
			// remove embedded extended sps
			// remove comment ops
			//   (concatenate two consecutive dash characters into a comment)
			// remove end-of-statement ops
			if (sqlInputString != null && sqlInputString.Length > 0) {
			// Quotes are doubled before the other removals, so every quote in the input ends up
			// doubled. For example, "a'b--c;" becomes "a''bc". Null or empty input returns an
			// empty string.
			sCleanedInput = sqlInputString.Replace(SINGLE_QUOTE, DOUBLE_SINGLE_QUOTE)
			  .Replace("--", EMPTY_STRING).Replace(";", EMPTY_STRING)
			  .Replace("/*", EMPTY_STRING).Replace("*/", EMPTY_STRING)
			  .Replace("xp_", EMPTY_STRING);
		  }
		  return sCleanedInput;
		} // end CleanSQLString



		/// <summary>
		/// Returns true if the specified string is a valid public
		/// unsigned integer.
		/// </summary>
		public static bool IsUnsignedInteger(String val, out uint num) {
			// Convert.ToUInt32 returns 0 for a null string, so null gives true with num 0.
			// Negative, too-large or non-numeric text throws and gives false.
			try {
				num = Convert.ToUInt32(val);
				return true;
			} catch {
				num = 0;
				return false;
			}
		} // end isUnsignedInteger


		/// <summary>
		/// Returns a marshaled string version of a securestring
		/// </summary>
		public static string ExtractStringFromSS(SecureString ss)
		{
			IntPtr ptr = Marshal.SecureStringToBSTR(ss);
			string str = Marshal.PtrToStringBSTR(ptr);
			// Zeroes and frees the unmanaged BSTR copy. The managed string that is returned stays
			// in memory as ordinary text.
			Marshal.ZeroFreeBSTR(ptr);
			return str;
		}// end ExtractStringFromSS


		
		/// <summary>
		/// Checks to see if the POA column is mapped.  Used to adapt the reports so that there 
		/// wont be an error due to POA column having no data.
		/// </summary>
		internal static bool isPOAMapped() {
			string	query_sqlserver = "SELECT column_number, column_heading, target_column FROM stage_columns order by column_number";


			bool foundPOAColumn = false;
                        //connect, send query, cleanup connection
			SqlConnection conn = null;
			SqlCommand cmd = null;
			SqlDataReader dtrv = null;

			try {
				conn = new System.Data.SqlClient.SqlConnection(ExtractStringFromSS(dbSecureConnString));
				conn.Open();
				cmd = new System.Data.SqlClient.SqlCommand(query_sqlserver, conn);
				dtrv = cmd.ExecuteReader(CommandBehavior.CloseConnection); //automatically closes conneciton when reader is closed

				while(dtrv.Read()) {
					short column_number = dtrv.GetInt16(0);
					string column_heading = dtrv.IsDBNull(1) ? string.Empty : dtrv.GetString(1);
					string target_column = dtrv.IsDBNull(2) ? string.Empty : dtrv.GetString(2);
                    // The match is on a target_column prefix, and the scan stops at the first hit.
                    // A null target_column became empty above and never matches.
                    if (target_column.StartsWith("Present on Admission"))
                    {
                        foundPOAColumn = true;
                        break;
                    } // end if
				} // end while
			} catch (Exception ex) {
                // Any failure, including a connection or cast error, is only logged, and the
                // method then reports the column as not mapped.
                Logger.Log("Mapping.isPOAMapped().Error while trying to get data from stage_columns." + ex.Message);
			} finally {
				// Covers failures before the reader exists, when CloseConnection cannot close the
				// connection.
				if(conn != null && conn.State == ConnectionState.Open) { conn.Close(); }
			}

			return foundPOAColumn;
		} // end isPOAMapped
    
	} // end class global
} // end namespace
