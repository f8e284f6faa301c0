/*
 * Holds the program's settings as public fields with built-in defaults and moves them to and from
 * the QI_OPTIONS table, where each option is one row keyed by name with separate int, bool
 * ('Y'/'N'), string and bigint columns. GetOptionsFromDatabase reads all rows once, routes each
 * value to its field (and to a few global or debug values) through a switch on the row name, and
 * records every name it saw in CurrentDatabaseSettings. The Save methods then call the
 * InsertOrUpdate helpers, which use that record to choose UPDATE for names already present and
 * INSERT for new ones, adding each new name so later saves update it. Because of that shared
 * record, GetOptionsFromDatabase has to run before any save; otherwise the helpers report an error
 * and every save takes the INSERT path. HasSpecialChar strips or escapes a fixed list of character
 * sequences in text and reports whether anything changed.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace QUALANIX
{
    /// <summary>
    /// One instance of this class is reached elsewhere as global.options. Its fields stay at their
    /// initializers until GetOptionsFromDatabase overwrites the ones whose rows exist.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Set to true only after every row has been read without a SqlException. While it is true,
        /// GetOptionsFromDatabase returns at once, so later database edits are not reloaded. After
        /// a failed read it stays false, and the next call tries again.
        /// </summary>
        public bool optionsHaveBeenRead = false;

//QI_OPTIONS values
        #region "Options"
        public const string FirstRunParm = "First Run";
        
        /// <summary>
        /// These three rows describe the data currently loaded. SaveLoadedFilenameToDatbase and
        /// ClearLoadedFilename write them, and the read restores them.
        /// </summary>
        private const string LoadedInputFileParm = "Currently Loaded Input Filename";
        private const string LoadedRowsParm = "Currently Loaded Rows";
        /// <summary>
        /// The trailing space is part of the stored row name. The read switch and the saves both
        /// use this constant, so rewording it would leave existing rows unmatched.
        /// </summary>
        private const string LoadedInputFileTableParm = "Currently Loaded Input File Table ";
        
        /// <summary>
        /// The rows saved by SaveFileOptionsToDatabase. The mapping-selected and skip-to-load rows
        /// are read into global flags, not into fields of this class.
        /// </summary>
        private const string DefaultMappingFileParm = "Default Mapping File";
        private const string DefaultInputFileParm = "Default Input File";
        private const string MappingFileSelectedParm = "Mapping File Checked";
        private const string UseMappingAndSkipToLoadParm = "Use Mapping and Skip To Load";

        /// <summary>
        /// Each constant is the exact name column of a QI_OPTIONS row. If a string changes, the old
        /// row is no longer matched: the read leaves the field at its default, and the next save
        /// inserts a new row under the new name.
        /// </summary>
        private const string DefaultAPRDRGParm = "3M APR-DRG Selection";
        private const string BirthWeightOptionParm = "APR-DRG Birthweight Option";
        private const string TextSeparatorParm = "Text Separator";
        private const string ShowIndicatorsAsColumnsParm = "Show Indicators As Columns";
        private const string ShowIndicatorNamesParm = "Show Indicators Names";

        private const string MaxRowsInReadabilityCheckParm = "Maximum rows in readability check";
        private const string MaxHospitalsParm = "Maximum number of Hospitals for selection";

        /// <summary>
        /// The seed rows are kept in the bigint_val column, because the uint seeds can exceed the
        /// int range.
        /// </summary>
        private const string ShowSeedParam = "Show Prediction Module Seeds";
        private const string PModSeed1Param = "Prediction Module Seed 1";
        private const string PModSeed2Param = "Prediction Module Seed 2";

        /// <summary>
        /// The reporting rows, written together by SaveReportingOptionsToDatabase. Several stored
        /// names differ in wording from their field names, and only the string value matters for
        /// matching.
        /// </summary>
        private const string CalculateRiskAdjustedRatesParm = "Calculate Risk Adjusted Rates";
        private const string CalculateObservedRatesParm = "Show Observed Rates";
        private const string CalculateSmoothedRatesParm = "Calculated Smoothed Rates";
        private const string CalculateExpectedRatesParm = "Calculated Expected Rates";
        private const string CalculateOERatioParm = "Calculate OE Ratio";
        private const string CalculatePopRateParm = "Calculate Population Rate";
        public const string UsePovcatRiskAdjustmentParm = "Use POVCAT in Area risk adjustment";
        private const string ApplyCellSuppressionParm = "Apply Cell Suppression";
        private const string CalculateConfidenceIntervalParm = "Calculate Confidence Interval";

        private const string UsePOARateCalcParm = "Use POA rate calculation";

        /// <summary>
        /// CellSuppressionSize and the following rows are int or bool rows that are also saved by
        /// SaveReportingOptionsToDatabase.
        /// </summary>
        private const string CellSuppressionSizeParm = "Cell Suppression Size";
        private const string CalculateTotalsParm = "Calculate Totals";
        private const string ConfidenceIntervalPercentParm = "Confidence Interval Percent";
        private const string ReportPrecisionParm = "Digits of Precision";
        private const string UseTotalPopulationParm = "Use Total Population";
        private const string IncludeHeaderInExportedFilesParm = "Include Header In Exported Files";
        private const string ShowGeoNamesParm = "Show Geography Names";

        

        /// <summary>
        /// On read this value is limited to 1, 100, 1000 or 100000. Any other stored number is
        /// logged and replaced by 1.
        /// </summary>
        public const string RatesPerParm = "Rates Per";

        /// <summary>
        /// The skip flags for the splash and welcome pages. After reading, the debug default can
        /// force all three to true.
        /// </summary>
        public const string SkipSpashParm = "Skip Splash Window";
        public const string SkipWizardDataLoadWelcomeParm = "Skip Wizard Welcome Page";
        public const string SkipWizardReportWelcomeParm = "Skip Report Welcome";

        /// <summary>
        /// This row is read straight into global.MAXCOLS. No save method in this class writes it.
        /// </summary>
        private const string MaxStageColumnsParm = "Number of Columns in Stage Table";

        private const string FastReadabilityCheckParm = "Fast Readability Check";
        private const string FastReadabilityRowsParm = "Fast Readability Number of Rows";

        /// <summary>
        /// The timeout rows written by SaveProgramOptions. If a row is missing, the global default
        /// stays in place.
        /// </summary>
        private const string QueryLongTimeoutParm = "Long Query Timeout";
        private const string QueryShortTimeoutParm = "Short Query Timeout";
        private const string QueryFlagTimeoutParm = "Flag Query Timeout";

        /// <summary>
        /// Besides setting the field, the read copies this flag to debug.showEveryQuery.
        /// </summary>
        private const string ShowQueriesToLogParm = "Show Queries To User";
        private const string MaxLogFileSizeBytesParm = "Max Log File Size";
        private const string MaxIndividualErrorsToLogParm = "Max Individual Errors To Log";
        private const string MaxTotalErrorsToLogParm = "Max Total Errors To Log";
        private const string NumRowsBetweenLogMessagesParm = "Rows Loaded Between Log Messages";

        /// <summary>
        /// The export rows, all written as bools by SaveExportOptionsToDatabase.
        /// </summary>
        public const string ExportDischargeDataParm = "Export Discharge Data";
        public const string ExportProcsAndDiagsParm = "ExportProcsAndDiags";
        public const string ExportIndicatorFlagsParm = "Export Indicator Flags";
        public const string ExportComorbiditiesParm = "Export Comorbidities";
        public const string ExportExpectedRatesParm = "Export Expected Rates";
        public const string ExportPatientIdParm = "Export Patient Id";
        public const string ExportTempFlagsParm = "Export Temp Flags";
        public const string ExportPOAFlagsParm = "Export POA Flags";

        /// <summary>
        /// The web report rows. The five Make rows are bools and the six directory rows are
        /// strings, all saved by SaveWebReportOptionsToDatabase.
        /// </summary>
        public const string WebMakeRootParm = "Make web root directory files";
        public const string WebMakePageElementsParm = "Make web page elements files";
        public const string WebMakeIndicatorDefsParm = "Make web indicator definitions files";
        public const string WebMakeImagesParm = "Make web image files";
        public const string WebMakeHospitalFilesParm = "Make web hospital data files";
        public const string WebSaveAsDirParm = "Web save as directory";
        public const string WebRootDirParm = "Web root directory";
        public const string WebPageElementsDirParm = "Web page elements directory";
        public const string WebIndicatorDefsDirParm = "Web indicator defs directory";
        public const string WebImageDirParm = "Web image directory";
        public const string WebHospitalFilesDirParm = "Web hospital data directory";

        #endregion

        /// <summary>
        /// Defaults that apply when a row is absent. A row that exists but has NULL in bool_val
        /// reads as false, not as the default.
        /// </summary>
        public bool CalculateRiskAdjustedRates = false;
        public bool CalculateObservedRates = true;
        public bool CalculateSmoothedRates = false;
        public bool CalculateExpectedRates = false;
        public bool CalculateOERatio = false;
        public bool CalculatePopRate = false;
        public bool UsePOARateCalc = true;
        public bool ApplyCellSuppression = false;
        public bool CalculateConfidenceInterval = false;
        public bool ShowIndicatorsAsColumns = false;
        public bool ShowIndicatorNames = false;
        
        //Not currently used, always False:
        public bool CalculateStratified = false;

        //still avail in rarely used code path, not in UI
        public bool UsePovcatRiskAdjustment = false;

        /// <summary>
        /// Both are read from and saved with the reporting rows, and LogReportingOptions prints
        /// both.
        /// </summary>
        public bool UseTotalPopulation = false;
        public bool ShowGeoNames = true;

        public bool CalculateTotals = true;

        public bool IncludeHeaderInExportedFiles = true;

        /// <summary>
        /// If the row's int_val is NULL, the read keeps this default of 20 instead of taking -1.
        /// Other int fields do take -1 in that case.
        /// </summary>
        public int CellSuppressionSize = 20;
        public int ConfidenceIntervalPercent = 95;
        public int ReportPrecision = 6;
        public int RowPerReportPage = 20;

        /// <summary>
        /// Saved exactly as it is. The check against the allowed values happens only when reading.
        /// </summary>
        public	int RatesPer = 1;

        public string BatchFilename;
        public string ReportTitle = "";
        /// <summary>
        /// Saved as a one-character string. On read, the first character of string_val is used, or
        /// ',' when the value is NULL or empty.
        /// </summary>
        public char TextSeparator = ',';

        /// <summary>
        /// These start from the global defaults. A row with NULL int_val sets the field to -1.
        /// </summary>
        public int QueryFlagTimeout = global.DefaultQueryFlagTimeout;
        public int QueryShortTimeout = global.DefaultQueryShortTimeout;
        public int QueryLongTimeout = global.DefaultQueryLongTimeout;

        public bool ShowQueriesToLog = false;

        /// <summary>
        /// With no initializer these are false. After the read they come from their rows, or are
        /// forced to true by debug.debugDefaultSkipSplashes.
        /// </summary>
        public bool SkipSplash;
        public bool SkipWizardDataLoadWelcome;
        public bool SkipWizardReportWelcome;
        /// <summary>
        /// This is 0 until the read supplies its row. It is saved by SaveProgramOptions.
        /// </summary>
        public int MaxRowsInReadabilityCheck;
        public bool ShowSeed;
        
        /// <summary>
        /// The read always stores the row's value here. It passes the value on to
        /// global.MaxLogFileSizeBytes only when the value is positive.
        /// </summary>
        public int MaxLogFileSizeBytes = 200000;
        public int MaxIndividualErrorsToLog = 10;
        public int MaxTotalErrorsToLog = 150;
        public int NumRowsBetweenLogMessages = 25000;		//WinProc and PopBased fail for different memory sizes

        //Web report options
        public bool WebMakeRoot = true;
        public bool WebMakePageElements = true;
        public bool WebMakeIndicatorDefs = true;
        public bool WebMakeImages = true;
        public bool WebMakeHospitalFiles = true;
        /// <summary>
        /// A string_val of NULL in any web directory row sets the field to null on read.
        /// </summary>
        public string WebSaveAsDir = @"C:\Program Files\Example Vendor\Quality Indicators\/website";
        public string WebRootDir = @"/";
        public string WebPageElementsDir = @"/page_elements";
        public string WebIndicatorDefsDir = @"/indicators";
        public string WebImageDir = @"/images";
        public string WebHospitalFilesDir = @"/hospital_data";

        /// <summary>
        /// Stored under MaxHospitalsParm by SaveProgramOptions, and read back from that row.
        /// </summary>
        public int MaxHosptitalsCheck = 400; //maximum number of Hospitals i.e. MaxDataGridCols-4

        public bool DefaultAPRDRG = true;
        public int BirthWeightOption = 5;

        /// <summary>
        /// On read, bigint_val is cast to uint, so NULL gives 0. In the default unchecked context a
        /// larger value keeps only its low 32 bits; for example, 4294967297 becomes 1.
        /// </summary>
        public uint Seed1 = 1;
        public uint Seed2 = 1;
        /// <summary>
        /// -1 until a load is recorded. A NULL int_val also gives -1, and ClearLoadedFilename sets
        /// 0.
        /// </summary>
        public int LoadedRows = -1;

        /// <summary>
        /// Private, and filled from the current mapping's input file table when the loaded filename
        /// is saved.
        /// </summary>
        private string LoadedInputFileTable;

        public string LoadedInputFilename;

        public bool FirstRun = true;

        public string SelectedInputFilename;
        public string MappingFilename;

        public bool ExportPOA = false;
        public bool ExportDischargeData = true;
        public bool ExportProcsAndDiags = true;
        public bool ExportIndicatorFlags = true;
        public bool ExportComorbidities = false;
        public bool ExportExpectedRates = false;
        public bool ExportPatientId = false;
        public bool ExportTempFlags = false;
        public bool ExportPOAFlags = false;

        //names of the options known to be in the database
        private Hashtable CurrentDatabaseSettings;

        /// <summary>
        /// The table starts empty and without the "Read Settings" marker. Until
        /// GetOptionsFromDatabase runs, each helper reports an error and inserts instead of
        /// updating.
        /// </summary>
        public Options()
        {
            CurrentDatabaseSettings = new Hashtable();
        }
        
        /// <summary>
        /// GetOptionsFromDatabase   -  reads options from database. 
        /// </summary>       
        public void GetOptionsFromDatabase()
        {
            // optionsHaveBeenRead will be false if first time reading
            if (optionsHaveBeenRead)
                return;

            // Every method that opens its own connection builds it from the same secured
            // connection string through global.ExtractStringFromSS.
            SqlConnection conn = new SqlConnection( global.ExtractStringFromSS( global.dbSecureConnString ));

            try
            {
                conn.Open();

                // bool_val is upper-cased in SQL, so both 'y' and 'Y' read as true. The column
                // order here fixes the ordinals 0 to 4 used below.
                string cmdText = "SELECT name, int_val, upper(bool_val), string_val, bigint_val FROM QI_OPTIONS";

                SqlCommand cmd = new SqlCommand(cmdText, conn);
                SqlDataReader reader = cmd.ExecuteReader();
                // The table is rebuilt, and the marker key is added before any row name. A stored
                // row named "Read Settings" would collide with the marker in Add.
                CurrentDatabaseSettings = new Hashtable();
                CurrentDatabaseSettings.Add("Read Settings", "Y");

                while (reader.Read())
                {
                    // The name is the first column. It is both the switch key and the key recorded
                    // for the saves.
                    string optionName = reader.GetString(0);
                    
                    // NULL handling: bool becomes false, int becomes -1, string becomes null and
                    // bigint becomes 0. Fields are assigned these values, except
                    // CellSuppressionSize, which skips -1.
                    bool boolVal = !reader.IsDBNull(2) && reader.GetString(2) == "Y";
                    int intVal = reader.IsDBNull(1) ? -1 : reader.GetInt32(1);
                    string stringVal = reader.IsDBNull(3) ? null : reader.GetString(3);
                    long bigIntVal = reader.IsDBNull(4) ? 0 : reader.GetInt64(4);

                    // Only TextSeparator uses firstChar. An empty or NULL string_val falls back to
                    // a comma.
                    char firstChar = ',';
                    if ((stringVal != null) && (stringVal.Length > 0))
                    {
                        firstChar = stringVal[0];
                    }

                    // Every row name is recorded, including names the switch ignores, so that a
                    // save of the same name issues an UPDATE. A name that appears twice makes
                    // Hashtable.Add throw ArgumentException. The SqlException handler does not
                    // catch it, so it leaves the method with optionsHaveBeenRead still false.
                    CurrentDatabaseSettings.Add(reader.GetString(0), reader.GetString(0));

                    // Names with no case are only recorded and change no field.
                    switch (optionName)
                    {
                        case Options.FirstRunParm:
                            FirstRun = boolVal;
                            break;
                        case SkipSpashParm:
                            SkipSplash = boolVal;
                            break;
                        case SkipWizardDataLoadWelcomeParm:
                            SkipWizardDataLoadWelcome = boolVal;
                            break;
                        case MaxStageColumnsParm:   //The only global variable required to load stuff
                            global.MAXCOLS = intVal;
                            break;

                        case LoadedInputFileParm:
                            LoadedInputFilename = stringVal;
                            break;
                        case LoadedInputFileTableParm:
                            LoadedInputFileTable = stringVal;
                            break;
                        case LoadedRowsParm:
                            LoadedRows = intVal;
                            break;
                        case DefaultMappingFileParm:
                            MappingFilename = stringVal;
                            break;
                        case Options.MappingFileSelectedParm:
							// This row feeds a global flag rather than a field.
							// SaveFileOptionsToDatabase writes that global back to the same row.
							global.DataMappingIsPredefined = boolVal;
							break;
                        case Options.UseMappingAndSkipToLoadParm:
                            global.UseOptionsFileAndSkipScreens = boolVal;
                            break;
                        case DefaultInputFileParm:
                            SelectedInputFilename = stringVal;
                            break;
                        case DefaultAPRDRGParm:
                            DefaultAPRDRG = boolVal;
                            break;

                        case MaxRowsInReadabilityCheckParm:
                            MaxRowsInReadabilityCheck = intVal;
                            break;
                        case ShowSeedParam:
                            ShowSeed = boolVal;
                            break;
                        case PModSeed1Param:
                            // The cast keeps the low 32 bits of the long, as noted at the seed
                            // fields.
                            Seed1 = (uint)bigIntVal;
                            break;
                        case PModSeed2Param:
                            Seed2 = (uint)bigIntVal;
                            break;
                        case Options.MaxHospitalsParm:
                            MaxHosptitalsCheck = intVal;
                            break;
                        
                        case BirthWeightOptionParm:
                            BirthWeightOption = intVal;
                            break;
                        case TextSeparatorParm:
                            // For example, a stored "\t,x" gives a tab separator. Only the first
                            // character counts.
                            TextSeparator = firstChar;
                            break;

                        case QueryFlagTimeoutParm:
                            QueryFlagTimeout = intVal;
                            break;
                        case QueryLongTimeoutParm:
                            QueryLongTimeout = intVal;
                            break;
                        case QueryShortTimeoutParm:
                            QueryShortTimeout = intVal;
                            break;
                        case MaxLogFileSizeBytesParm:
                            MaxLogFileSizeBytes = intVal;
                            // For example, a value of 0 sets the field to 0 but leaves
                            // global.MaxLogFileSizeBytes at its earlier value.
                            if (intVal > 0) global.MaxLogFileSizeBytes = intVal;
                            break;
                        case ShowQueriesToLogParm:
                            ShowQueriesToLog = boolVal;
                            // Both the field and the debug switch follow the row, so query display
                            // takes effect as soon as the options are read.
                            debug.showEveryQuery = boolVal;
                            break;


                        case ExportComorbiditiesParm:
                            ExportComorbidities = boolVal;
                            break;
                        case ExportDischargeDataParm:
                            ExportDischargeData = boolVal;
                            break;
                        case ExportExpectedRatesParm:
                            ExportExpectedRates = boolVal;
                            break;
                        
                        case ExportIndicatorFlagsParm:
                            ExportIndicatorFlags = boolVal;
                            break;

                        case Options.ExportPOAFlagsParm:
                            ExportPOAFlags = boolVal;
                            break;

                        case ExportProcsAndDiagsParm:
                            ExportProcsAndDiags = boolVal;
                            break;
                        case ExportPatientIdParm:
                            ExportPatientId = boolVal;
                            break;
                        case ExportTempFlagsParm:
                            ExportTempFlags = boolVal;
                            break;


                        case Options.CalculateRiskAdjustedRatesParm:
                            CalculateRiskAdjustedRates = boolVal;
                            break;
                        case Options.CalculateObservedRatesParm:
                            CalculateObservedRates = boolVal;
                            break;
                        case Options.UseTotalPopulationParm:
                            UseTotalPopulation = boolVal;
                            break;
                        case ShowGeoNamesParm:
                            ShowGeoNames = boolVal;
                            break;
                        case Options.CalculateSmoothedRatesParm:
                            CalculateSmoothedRates = boolVal;
                            break;
                        case Options.CalculateExpectedRatesParm:
                            CalculateExpectedRates = boolVal;
                            break;
                        case Options.CalculateOERatioParm:
                            CalculateOERatio = boolVal;
                            break;
                        case Options.CalculatePopRateParm:
                            CalculatePopRate = boolVal;
                            break;
                        case Options.CalculateTotalsParm:
                            CalculateTotals = boolVal;
                            break;

                        case Options.ApplyCellSuppressionParm:
                            ApplyCellSuppression = boolVal;
                            break;
                        case CalculateConfidenceIntervalParm:
                            CalculateConfidenceInterval = boolVal;
                            break;
                        case UsePOARateCalcParm:
                            UsePOARateCalc = boolVal;
                            break;
                        
                        case CellSuppressionSizeParm:    
                            // Inside the switch, continue moves on to the next reader row. The
                            // name is already recorded and the default of 20 is kept.
                            if (intVal == -1) continue;
                            
                            CellSuppressionSize = intVal;

                            break;
                        case ShowIndicatorsAsColumnsParm:
                            ShowIndicatorsAsColumns = boolVal;
                            break;
                        case ShowIndicatorNamesParm:
                            ShowIndicatorNames = boolVal;
                            break;
                        case ReportPrecisionParm:
                            ReportPrecision = intVal;
                            break;

                        case IncludeHeaderInExportedFilesParm:
                            IncludeHeaderInExportedFiles = boolVal;
                            break;

                        case UsePovcatRiskAdjustmentParm:
                            UsePovcatRiskAdjustment = boolVal;
                            break;

                        case ConfidenceIntervalPercentParm:
                            ConfidenceIntervalPercent = intVal;
                            break;

                        case MaxIndividualErrorsToLogParm:
                            MaxIndividualErrorsToLog = intVal;
                            break;
                        case MaxTotalErrorsToLogParm:
                            MaxTotalErrorsToLog = intVal;
                            break;
                        case NumRowsBetweenLogMessagesParm:
                            NumRowsBetweenLogMessages = intVal;
                            break;

                        case WebMakeRootParm:
                            WebMakeRoot = boolVal;
                            break;
                        case WebMakePageElementsParm:
                            WebMakePageElements = boolVal;
                            break;
                        case WebMakeIndicatorDefsParm:
                            WebMakeIndicatorDefs = boolVal;
                            break;
                        case WebMakeImagesParm:
                            WebMakeImages = boolVal;
                            break;
                        case WebMakeHospitalFilesParm:
                            WebMakeHospitalFiles = boolVal;
                            break;
                        case WebSaveAsDirParm:
                            WebSaveAsDir = stringVal;
                            break;
                        case WebRootDirParm:
                            WebRootDir = stringVal;
                            break;
                        case WebPageElementsDirParm:
                            WebPageElementsDir = stringVal;
                            break;
                        case WebIndicatorDefsDirParm:
                            WebIndicatorDefsDir = stringVal;
                            break;
                        case WebImageDirParm:
                            WebImageDir = stringVal;
                            break;
                        case WebHospitalFilesDirParm:
                            WebHospitalFilesDir = stringVal;
                            break;
                        // For example, a stored 10 is logged and becomes 1. The row still holds 10
                        // until SaveReportingOptionsToDatabase writes the corrected value.
                        case RatesPerParm:
                            RatesPer = intVal;
                            if (RatesPer != 1 && RatesPer != 100 
                                && RatesPer != 1000 && RatesPer != 100000)
                            {
                                global.Logger.Log("Invalid 'Rates Per' parameter: " + RatesPer + ".  Setting to 1.");
                                RatesPer = 1;
                            }
                            break;

                        case SkipWizardReportWelcomeParm:
                            SkipWizardReportWelcome = boolVal;
                            break;


                    }


                } // while (reader.Read())

                // The reader is closed here on the success path, before the flag is set.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }

                // Reached only after all rows were processed, so a partial read never marks the
                // options as loaded.
                optionsHaveBeenRead = true;
            }
            catch (SqlException ex)
            {
                // After the error is shown, execution continues with whatever fields were set
                // before the failure, and the debug override below still runs.
                global.Logger.ShowError(ex);
            }
            finally
            {
                // The connection is closed whether the read succeeded or threw.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            // This runs on every call that gets past the early return, including one that ended in
            // a SqlException, and it overrides the stored values.
            if (debug.debugDefaultSkipSplashes)
            {
                SkipSplash = true;
                SkipWizardDataLoadWelcome = true;
                SkipWizardReportWelcome = true;
            }

        }

        /// <summary>
        /// SaveLoadedFilename()   -  Saves the name of the file being loaded into the database.
        /// </summary>   
		public void SaveLoadedFilenameToDatbase(SqlConnection conn)
        {
            // Uses the caller's open connection and neither opens nor closes it. The three
            // loaded-file rows are written through the helpers.
            global.Logger.Log("Saving default input file = " + SelectedInputFilename);

            try
            {
                // With no current mapping, the error is shown and the previously held table name
                // is saved unchanged.
                if (global.CurrentMapping == null)
                {
                    global.Logger.ShowError("No current mapping in SaveLoadedFilename()");
                }
                else
                {
                    LoadedInputFileTable = global.CurrentMapping.GetInputFileTable();
                }

                InsertOrUpdateStringOption(conn, Options.LoadedInputFileParm, LoadedInputFilename);
                InsertOrUpdateStringOption(conn, Options.LoadedInputFileTableParm, LoadedInputFileTable);
                InsertOrUpdateIntOption(conn, Options.LoadedRowsParm, LoadedRows);

                // Setting through the indexer adds any missing key. Later saves check only the
                // keys, so they issue UPDATE for these names.
                CurrentDatabaseSettings[Options.LoadedRowsParm] = LoadedRows;
                CurrentDatabaseSettings[Options.LoadedInputFileParm] = SelectedInputFilename;
                CurrentDatabaseSettings[Options.LoadedInputFileTableParm] = LoadedInputFileTable;
            }
            catch (Exception ex)
            {
                // Catches any exception, including a SqlException thrown by the string or int
                // helper, so a failure does not reach the caller.
                global.Logger.ShowError(ex);
            }
        }


        /// <summary>
        /// These three values are reset in GSTBL 03 - so basically this is no longer used
        /// </summary>
        public void ClearLoadedFilename(SqlConnection conn)
        {
            // Writes NULL for both strings and 0 for the row count. There is no try block here, so
            // a SqlException from the string or int helper propagates to the caller.
            LoadedInputFilename = null;
            LoadedInputFileTable = null;
            LoadedRows = 0;

            InsertOrUpdateStringOption(conn, LoadedInputFileParm, LoadedInputFilename);
            InsertOrUpdateStringOption(conn, LoadedInputFileTableParm, LoadedInputFileTable);
            InsertOrUpdateIntOption(conn, LoadedRowsParm, LoadedRows);

            CurrentDatabaseSettings[LoadedRowsParm] = LoadedRows;
            CurrentDatabaseSettings[LoadedInputFileParm] = SelectedInputFilename;
            CurrentDatabaseSettings[LoadedInputFileTableParm] = LoadedInputFileTable;

        }

        /// <summary>
        /// Opens its own connection and writes the skip flags, the default input and mapping files,
        /// and the two global mapping flags.
        /// </summary>
        public void SaveFileOptionsToDatabase()
        {
            global.Logger.Log("saving file options to database");
            SqlConnection conn = new SqlConnection( global.ExtractStringFromSS( global.dbSecureConnString ));
            try
            {
                // The connection is closed in the finally block, after a SqlException too.
                conn.Open();

                InsertOrUpdateBoolOption(conn, Options.SkipSpashParm, SkipSplash);
                InsertOrUpdateBoolOption(conn, Options.SkipWizardDataLoadWelcomeParm, SkipWizardDataLoadWelcome);

                InsertOrUpdateBoolOption(conn, DefaultAPRDRGParm, DefaultAPRDRG);
                
                InsertOrUpdateStringOption(conn, DefaultInputFileParm, SelectedInputFilename);
                // The mapping filename is taken from global.options rather than from this
                // instance's field.
                InsertOrUpdateStringOption(conn, DefaultMappingFileParm, global.options.MappingFilename);

                // These two globals are the values the read fills from the same rows, so they
                // round-trip through QI_OPTIONS.
                InsertOrUpdateBoolOption(conn, MappingFileSelectedParm, global.DataMappingIsPredefined);
                InsertOrUpdateBoolOption(conn, UseMappingAndSkipToLoadParm, global.UseOptionsFileAndSkipScreens);

            }
            catch (SqlException ex)
            {
                global.Logger.ShowError(ex);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// SaveProgramOptions()   -  Saves the program options to the database.
        /// </summary> 
        public void SaveProgramOptions()
        {
            // Writes the program-level rows. The string and int helpers let a SqlException escape
            // to the catch below, which skips the remaining writes, while a bool helper failure is
            // handled inside that helper.
            SqlConnection conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
            try
            {
                conn.Open();

                InsertOrUpdateIntOption(conn, BirthWeightOptionParm, BirthWeightOption);
                // The single character becomes a one-character string, which matches how the read
                // takes only the first character.
                InsertOrUpdateStringOption(conn, TextSeparatorParm, TextSeparator.ToString());

                InsertOrUpdateIntOption(conn, QueryFlagTimeoutParm, QueryFlagTimeout);
                InsertOrUpdateIntOption(conn, QueryLongTimeoutParm, QueryLongTimeout);
                InsertOrUpdateIntOption(conn, QueryShortTimeoutParm, QueryShortTimeout);
                InsertOrUpdateIntOption(conn, MaxRowsInReadabilityCheckParm, this.MaxRowsInReadabilityCheck);
                InsertOrUpdateIntOption(conn, MaxLogFileSizeBytesParm, MaxLogFileSizeBytes);
                InsertOrUpdateBoolOption(conn, ShowQueriesToLogParm, ShowQueriesToLog);

                InsertOrUpdateIntOption(conn, MaxIndividualErrorsToLogParm, MaxIndividualErrorsToLog);
                InsertOrUpdateIntOption(conn, MaxTotalErrorsToLogParm, MaxTotalErrorsToLog);
                InsertOrUpdateIntOption(conn, NumRowsBetweenLogMessagesParm, NumRowsBetweenLogMessages);

                InsertOrUpdateIntOption(conn, MaxHospitalsParm, this.MaxHosptitalsCheck);

                InsertOrUpdateBoolOption(conn, Options.ShowSeedParam, ShowSeed);
                // The uint seeds go through the bigint helper, which widens them to long, so
                // values up to 4294967295 fit.
                InsertOrUpdateBigIntOption(conn, Options.PModSeed1Param, Seed1);
                InsertOrUpdateBigIntOption(conn, Options.PModSeed2Param, Seed2);
     
            }
            catch (SqlException ex)
            {
                global.Logger.ShowError(ex);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// SaveExportOptionsToDatabase()   -  saves export options to the database.
        /// </summary> 
		public void SaveExportOptionsToDatabase()
        {
            // Only bool rows are written here, and each bool helper catches its own SqlException.
            // A failure on one row is reported, and the rest are still written.
            try
            {
                SqlConnection conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                conn.Open();

                InsertOrUpdateBoolOption(conn, ExportComorbiditiesParm, ExportComorbidities);
                InsertOrUpdateBoolOption(conn, ExportDischargeDataParm, ExportDischargeData);
                InsertOrUpdateBoolOption(conn, ExportExpectedRatesParm, ExportExpectedRates);
                InsertOrUpdateBoolOption(conn, ExportIndicatorFlagsParm, ExportIndicatorFlags);
                InsertOrUpdateBoolOption(conn, ExportPOAFlagsParm, ExportPOAFlags);
                InsertOrUpdateBoolOption(conn, ExportProcsAndDiagsParm, ExportProcsAndDiags);
                InsertOrUpdateBoolOption(conn, ExportTempFlagsParm, ExportTempFlags);
                InsertOrUpdateBoolOption(conn, ExportPatientIdParm, ExportPatientId);

                conn.Close();
            }
            catch (SqlException ex)
            {
                global.Logger.ShowError(ex);
            }

        }
        

        /// <summary>
        /// SaveReportingOptionsToDatabase()   -   Saves reporting options to the database.
        /// </summary>
        public void SaveReportingOptionsToDatabase()
        {
            SqlConnection conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
            try
            {
                conn.Open();

                // The splash flag is written here as well as in SaveFileOptionsToDatabase, so
                // either save keeps the row current.
                InsertOrUpdateBoolOption(conn, Options.SkipSpashParm, SkipSplash);

                InsertOrUpdateBoolOption(conn, Options.CalculateRiskAdjustedRatesParm, CalculateRiskAdjustedRates);
                InsertOrUpdateBoolOption(conn, Options.CalculateObservedRatesParm, CalculateObservedRates);
                InsertOrUpdateBoolOption(conn, Options.CalculateSmoothedRatesParm, CalculateSmoothedRates);
                InsertOrUpdateBoolOption(conn, Options.CalculateExpectedRatesParm, CalculateExpectedRates);
                InsertOrUpdateBoolOption(conn, Options.CalculateOERatioParm, CalculateOERatio);
                InsertOrUpdateBoolOption(conn, Options.CalculatePopRateParm, CalculatePopRate);
                
                InsertOrUpdateBoolOption(conn, Options.ApplyCellSuppressionParm, ApplyCellSuppression);
                InsertOrUpdateBoolOption(conn, CalculateConfidenceIntervalParm, CalculateConfidenceInterval);
                InsertOrUpdateBoolOption(conn, UsePOARateCalcParm, UsePOARateCalc);
                InsertOrUpdateBoolOption(conn, Options.CalculateTotalsParm, CalculateTotals);


                InsertOrUpdateIntOption(conn, ConfidenceIntervalPercentParm, ConfidenceIntervalPercent);
                InsertOrUpdateIntOption(conn, CellSuppressionSizeParm, CellSuppressionSize);
                InsertOrUpdateIntOption(conn, Options.ReportPrecisionParm, ReportPrecision);
                InsertOrUpdateBoolOption(conn, SkipWizardReportWelcomeParm, SkipWizardReportWelcome);
                InsertOrUpdateBoolOption(conn, ShowIndicatorsAsColumnsParm, ShowIndicatorsAsColumns);
                InsertOrUpdateBoolOption(conn, ShowIndicatorNamesParm, ShowIndicatorNames);
                // RatesPer is written without the allowed-value check. A value outside 1, 100,
                // 1000 and 100000 is stored, then replaced by 1 on the next read.
                InsertOrUpdateIntOption(conn, RatesPerParm, RatesPer);

                InsertOrUpdateBoolOption(conn, Options.UseTotalPopulationParm, UseTotalPopulation);
                InsertOrUpdateBoolOption(conn, Options.ShowGeoNamesParm, ShowGeoNames);

                InsertOrUpdateBoolOption(conn, IncludeHeaderInExportedFilesParm, IncludeHeaderInExportedFiles);


                InsertOrUpdateBoolOption(conn, Options.UsePovcatRiskAdjustmentParm, UsePovcatRiskAdjustment);



            }
            catch (SqlException ex)
            {
                global.Logger.ShowError(ex);
            }
            finally
            {
                conn.Close();
            }

        }


        /// <summary>
        /// Writes the five web Make bools and the six directory strings. A null directory string is
        /// stored as NULL.
        /// </summary>
        public void SaveWebReportOptionsToDatabase()
        {
            SqlConnection conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
            try
            {
                conn.Open();

                InsertOrUpdateBoolOption(conn, WebMakeRootParm, WebMakeRoot);
                InsertOrUpdateBoolOption(conn, WebMakePageElementsParm, WebMakePageElements);
                InsertOrUpdateBoolOption(conn, WebMakeIndicatorDefsParm, WebMakeIndicatorDefs);
                InsertOrUpdateBoolOption(conn, WebMakeImagesParm, WebMakeImages);
                InsertOrUpdateBoolOption(conn, WebMakeHospitalFilesParm, WebMakeHospitalFiles);

                InsertOrUpdateStringOption(conn, WebSaveAsDirParm, WebSaveAsDir);
                InsertOrUpdateStringOption(conn, WebRootDirParm, WebRootDir);
                InsertOrUpdateStringOption(conn, WebPageElementsDirParm, WebPageElementsDir);
                InsertOrUpdateStringOption(conn, WebIndicatorDefsDirParm, WebIndicatorDefsDir);
                InsertOrUpdateStringOption(conn, WebImageDirParm, WebImageDir);
                InsertOrUpdateStringOption(conn, WebHospitalFilesDirParm, WebHospitalFilesDir);

            }
            catch (SqlException ex)
            {
                global.Logger.ShowError(ex);
            }
            finally
            {
                conn.Close();
            }

        }

        /// <summary>
        /// LogReportingOptions()   -   Prints the reporting options to the log window.
        /// </summary>
        public void LogReportingOptions()
        {
            // Writes a summary of the current report settings to the log. The values come from the
            // fields, not from the database.
            global.Logger.Log("\t Indicators displayed as " + (ShowIndicatorsAsColumns ? "Columns" : "Rows"));
            // Each enabled rate adds its name followed by ", ". For example, observed and smoothed
            // give "Observed, Smoothed, ", and no rates give an empty list.
            global.Logger.Log("\t Selected Rates: "
                + (CalculateObservedRates ? "Observed, " : "")
                + (CalculateExpectedRates ? "Expected, " : "")
                + (CalculateRiskAdjustedRates ? "Risk Adjusted, " : "")
                + (CalculateSmoothedRates ? "Smoothed, " : "")
                );
            // Shows the percent only when intervals are enabled, for example "95", and otherwise
            // "Off". Cell suppression below follows the same pattern with its size.
            global.Logger.Log("\t Confidence Intervals: " + (CalculateConfidenceInterval ? ConfidenceIntervalPercent.ToString() : "Off"));
            global.Logger.Log("\t Cell Suppression: " + (ApplyCellSuppression ? CellSuppressionSize.ToString() : "Off"));
            global.Logger.Log("\t Rates Per: " + RatesPer);
            global.Logger.Log("\t Geography - Use Total Population: " + UseTotalPopulation + ", Show Names: " + ShowGeoNames);

        }

        /// <summary>
        /// SaveAnOptionToDatabase() - saves options to the database.
        /// </summary> 
        public void SaveAnOptionToDatabase(string varName, string varValue, string varType)
        {

            // Only varType "bool" writes anything. Any other type opens and closes a connection
            // and saves nothing. The match is case-sensitive: "true" stores 'Y', and any other
            // text, "True" included, stores 'N'.
            try
            {
                SqlConnection conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
                conn.Open();

                if (varType == "bool")
                {
                    InsertOrUpdateBoolOption(conn, varName, varValue == "true");
                }

                conn.Close();

            }
            catch (SqlException ex)
            {
                global.Logger.ShowError(ex);
            }

        }

        /// <summary>
        /// The error for a missing marker does not stop the method, and the command still runs.
        /// This UPDATE has no inequality filter, so it rewrites the value even when it is
        /// unchanged.
        /// </summary>
        private void InsertOrUpdateStringOption(SqlConnection conn, string name, string val)
        {
            if (!CurrentDatabaseSettings.ContainsKey("Read Settings"))
            {
                global.Logger.ShowError("Error - trying to insert " + name + " before reading settings");
            }

            SqlCommand cmd;
            // On the INSERT path the name is recorded before the command runs. If the insert
            // fails, the name stays recorded, and the next save of it issues an UPDATE.
            if (CurrentDatabaseSettings.Contains(name))
            {
                cmd = new SqlCommand("UPDATE QI_OPTIONS SET string_val = @string_val WHERE name = @name", conn);
            }
            else
            {
                cmd = new SqlCommand("INSERT INTO QI_OPTIONS (name, string_val) VALUES(@name, @string_val)", conn);
                CurrentDatabaseSettings.Add(name, name);
            }

            // Both parameters are declared as VarChar with size 100.
            SqlParameter pName = new SqlParameter("@name", System.Data.SqlDbType.VarChar, 100);
            SqlParameter pSpecVal = new SqlParameter("@string_val", System.Data.SqlDbType.VarChar, 100);

            cmd.Parameters.Add(pName);
            cmd.Parameters.Add(pSpecVal);

            // A null value is mapped to DBNull.Value so the column is written as NULL rather than
            // the parameter being left without a value.
            if (val == null)
            {
                pSpecVal.Value = System.DBNull.Value;
            }
            else
            {
                pSpecVal.Value = val;
            }

            pName.Value = name;

            cmd.ExecuteNonQuery();
        }

        private void InsertOrUpdateBoolOption(SqlConnection conn, string name, bool val)
        {
            if (!CurrentDatabaseSettings.ContainsKey("Read Settings"))
            {
                global.Logger.ShowError("Error - trying to insert " + name + " before reading settings");
            }

            try
            {

                SqlCommand cmd;
                if (CurrentDatabaseSettings.Contains(name))
                {
                    // The inequality filter changes only rows whose stored value differs and is
                    // not NULL, because comparing with NULL is never true in SQL.
                    cmd = new SqlCommand("UPDATE QI_OPTIONS SET bool_val = @bool_val WHERE name = @name AND bool_val <> @bool_val ", conn);
                }
                else
                {
                    cmd = new SqlCommand("INSERT INTO QI_OPTIONS (name, bool_val) VALUES(@name, @bool_val)", conn);
                    CurrentDatabaseSettings.Add(name, name);
                }

                SqlParameter pName = new SqlParameter("@name", System.Data.SqlDbType.VarChar, 100);
                SqlParameter pSpecVal = new SqlParameter("@bool_val", System.Data.SqlDbType.Char, 1);

                cmd.Parameters.Add(pName);
                cmd.Parameters.Add(pSpecVal);

                // Stored as 'Y' or 'N'. The read compares the upper-cased column with "Y", so 'N'
                // reads back as false.
                pSpecVal.Value = val ? 'Y' : 'N';
                pName.Value = name;

                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // The failure is reported with the option name and then swallowed, so the caller
                // goes on to its next option.
                global.Logger.ShowError("Saving " + name, e);
            }
        }

        /// <summary>
        /// Same UPDATE or INSERT choice as the bool helper, but with no try block, so a
        /// SqlException goes to the calling Save method.
        /// </summary>
        private void InsertOrUpdateIntOption(SqlConnection conn, string name, int val)
        {
            if (!CurrentDatabaseSettings.ContainsKey("Read Settings"))
            {
                global.Logger.ShowError("Error - trying to insert " + name + " before reading settings");
            }

            SqlCommand cmd;
            if (CurrentDatabaseSettings.Contains(name))
            {
                // Like the bool update, this skips rows that already hold the value or hold NULL.
                cmd = new SqlCommand("UPDATE QI_OPTIONS SET int_val = @int_val WHERE name = @name AND int_val <> @int_val ", conn);
            }
            else
            {
                cmd = new SqlCommand("INSERT INTO QI_OPTIONS (name, int_val) VALUES(@name, @int_val)", conn);
                CurrentDatabaseSettings.Add(name, name);
            }

            SqlParameter pName = new SqlParameter("@name", System.Data.SqlDbType.VarChar, 100);
            SqlParameter pSpecVal = new SqlParameter("@int_val", System.Data.SqlDbType.Int);

            cmd.Parameters.Add(pName);
            cmd.Parameters.Add(pSpecVal);

            pSpecVal.Value = val;
            pName.Value = name;

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The uint is widened to long before binding, so the whole uint range fits the BigInt
        /// column. Binding values before adding the parameters gives the same result as the other
        /// helpers' order.
        /// </summary>
        private void InsertOrUpdateBigIntOption(SqlConnection conn, string name, uint val)
        {
            if (!CurrentDatabaseSettings.ContainsKey("Read Settings"))
            {
                global.Logger.ShowError("Error - trying to insert " + name + " before reading settings");
            }

            SqlCommand cmd = null;
            long bigVal = val;
            
            if (CurrentDatabaseSettings.Contains(name))
            {
                cmd = new SqlCommand("UPDATE QI_OPTIONS SET bigint_val = @bigint_val WHERE name = @name AND bigint_val <> @bigint_val ", conn);
            }
            else
            {
                cmd = new SqlCommand("INSERT INTO QI_OPTIONS (name, bigint_val) VALUES(@name, @bigint_val)", conn);
                CurrentDatabaseSettings.Add(name, name);
            }

            SqlParameter pName = new SqlParameter("@name", System.Data.SqlDbType.VarChar, 100);
            SqlParameter pSpecVal = new SqlParameter("@bigint_val", System.Data.SqlDbType.BigInt);

            pSpecVal.Value = bigVal;
            pName.Value = name;

            cmd.Parameters.Add(pName);
            cmd.Parameters.Add(pSpecVal);

            cmd.ExecuteNonQuery();
        }


        //
        //  Methods to prevent SQL Injection
        //
        //  Just search for the special characters listed below, then escape (") them in queries like
        //  SELECT * FROM HOSPITALS WHERE NAME = "Joe's Hospital"

        public bool HasSpecialChar(string AText, out string NewText)
        {
            // A null input gives a null NewText and false.
            if (AText == null)
            {
                NewText = null;
                return false;
            }

            NewText = AText.Replace(";", "").Replace(@"/*", "").Replace("*/", "").Replace("*", "").Replace("xp_", "").Replace("--", " ").Replace("'", "''");
            // Returns true if any step changed the text, even if the only change was doubling a
            // quote.
            if (AText == NewText)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Runs the same replacement chain as the overload with the out parameter, but keeps only
        /// the result. The two overloads agree only while their chains stay identical.
        /// </summary>
        public bool HasSpecialChar(string AText)
        {
            if (AText == null)
            {
                return false;
            }

            // For example, "abc" is unchanged and returns false, while "it's" becomes "it''s" and
            // returns true.
            if (AText == AText.Replace(";", "").Replace(@"/*", "").Replace("*/", "").Replace("*", "").Replace("xp_", "").Replace("--", " ").Replace("'", "''"))
            {
                return false;
            }
            return true;

        }
    }
}
