using System;
using System.Windows.Forms;

namespace QUALANIX
{
	// This class handles the task of communicating with the grouper dll
	// VERSION 18 WARNING:  Grouper 18 can only be called ONCE per program execution!!
	// The problem seems to be in its use of global variables.  Calling it again seems
	// to mess them up.
	internal class APRDRG_Grouper 
	{

		
		// Values for group_type
		private enum APRDRGType
		{
			Standard = 0,
			NoPOA = 1
		}		
		// must use string so that VB loads the correct version of our 
		// library, else version 14 tries to load...
		private const string DLLName = "aprlim.dll";

        #region APRDRG DLL Methods



		[System.Runtime.InteropServices.DllImport(DLLName,
			 CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		unsafe private static extern int AprLimOpen(
			string	aprrot,		/* APR ROT pathname */
			string	maprot,		/* MAPPING ROT pathname */
			ref void * aprHandle);	/* APR handle */

		[System.Runtime.InteropServices.DllImport(DLLName,
			 CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		unsafe private static extern void AprLimClose(
			void * aprHandle);	/* APR handle */

		[System.Runtime.InteropServices.DllImport(DLLName,
			CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		 unsafe private static extern int AprLimGroup(
			void * ahandle,	
			int codeYear,		/** coding year for Q/I data **/
			int codeQtr, 		/** coding quarter for Q/I data **/
			int grprVer,		/* Grouper version requested */
			int icdVer,		/* ICD version to be used (avail. 10, 9) */ 
			int dxCount,		/* num diagnosis fields being passed */
			int dxWidth,		/* number of bytes in diagnosis field, incl. NULL */
			string diagnoses,	/* string containing all diagnoses */	
			int prCount,		/* num procedure fields being passed */
			int prWidth,		/* number of bytes in procedure field, incl. NULL */
			string procedures,	/* string containing all procedures  */
			int ageYears,		/* Client's age in years */
			int ageDaysAdmit,	/* days from birth to admission */
			int ageDaysDisch,	/* days from birth to discharge */
			int sex,		/* 0 = female, 1 = male from Q/I */
			int dischStatus,	/* discharge status from Q/I */
			int birthWgtOption,	/* how the grouper uses birth wgt */
			int birthWeight,	/* Grams () */
			int DMV,		/* Days on Mech. Vent... */
			ref int DRG,		/* RESULT:  APR-DRG produced */
			ref int SOI,		/* Severity of Illness: 0-4 */
			ref int ROM		/* Risk of Mortality: 0-4 */
			);

        #endregion

        #region constants

		// Values from BIRTH_W_OPT table
		// These are legacy definitions should not be changed
		public static string[] BirthWeightOptions = {"0 - NOT USED" ,
								 // These are legacy definitions should not be changed
								 "1 - Entered in the birth weight field only",	
								 "2 - Coded with ICD-9 diagnosis only",	
								 "3 - Entered or coded", 
								 "4 - Entered or coded with cross check",
								 "5 - Coded only; default available",
								 "6 - Entered or coded, default available",
								 "7 - Entered or coded with cross check, default available"};	

		/// <summary>
		/// This is an index into BirthWeightOptions.
		/// </summary>
		public const int DefaultBirthWeightOption = 5;

		// These strings align with the return codes from APRLIMD_open.
		private static string[] OpenErrors =  {  
								 "APRLIMD_OK", // APRLIMD_OK 
								 "APRLIMD_NOT_OPEN", // APRLIMD_NOT_OPEN	
								 "APRLIMD_BAD_DOMAIN",  //  APRLIMD_BAD_DOMAIN	
                                    "APRLIMD_BAD_APR_ROT",  //APRLIMD_BAD_APR_ROT	
                                    "APRLIMD_BAD_MAP_ROT",  //APRLIMD_BAD_MAP_ROT	
	                                    "APRLIMD_BAD_ERR_HND"  // APRLIMD_BAD_ERR_HND
								};
		#endregion
							
		public int ErrCode = -1;
		private int [] errCounts;
		private int otherErrs;

		private int numExceptions;
		/// <summary>
		/// The handle is static, so every instance shares the one library session opened by Open.
		/// </summary>
		private static unsafe void *aprHandle = null;
		private int bwoption;

		public System.Collections.Hashtable errMessages;
	

		public bool opened; // = false

		private Column codeYear;
		private Column codeQtr;
		private Column [] diagnoses;
		private Column [] diag_poa;
		private Column [] procedures;
		private Column ageYears;
		private Column ageDaysAdmit;
		private Column los;
		private Column sex;
		private Column dischStatus;
		private Column birthWeight;
		private Column DMV;
		private Column aprdrg;
		private Column severity;
		private Column riskmort;
		private Column xriskmort;

		// Reverses engineered return code:
		// Adapted from:  return_code.array
		// expected return's from api.aprlimg 
		//
		//   RETURN CODE (error code)  DESCRIPTION
		// ----- ----- --------------- -----------------------------------
		// RC.array(0,)='0'; RC.array(1,)='OK'   
		// RC.array(0,)='0'; RC.array(1,)='OK' if no error (DRG returned in APRLIM_DRG variables)
		// RC.array(2,)='20'; RC.array(3,)='Record is not in QUALANIX limited subset for Grouper'   
		// RC.array(4,)='1'; RC.array(5,)='Diagnosis code cannot be used as principal diagnosis (Grouper)'  
		// RC.array(6,)='2'; RC.array(7,)='Record does not meet criteria for any DRG (Grouper)'   
		// RC.array(8,)='3'; RC.array(9,)='Invalid age in years or admission age in days (Grouper)'  
		// RC.array(10,)='4'; RC.array(11,)='Invalid sex (Grouper)'  
		//RC.array(12,)='5'; RC.array(13,)='Invalid discharge status (Grouper)'  
		//RC.array(14,)='6'; RC.array(15,)='Invalid birth weight for Age in Days Discharge 8-14 (Grouper)'  
		//RC.array(16,)='9'; RC.array(17,)='Invalid discharge age in days (Grouper)'  
		//RC.array(18,)='11'; RC.array(19,)='Invalid principal diagnosis (Grouper)'  
		//RC.array(20,)='12'; RC.array(21,)='Gestational age/birth weight conflict (Grouper)' 
		//RC.array(22,)='20'; RC.array(23,)='Record is not in QUALANIX limited subset (Grouper)' 
	
		//RC.array(24,)='50'; RC.array(25,)='Product not initialized (Grouper)' trunacted from message
		//RC.array(26,)='51'; RC.array(27,)='Invalid APR-DRG grouper family'
		//RC.array(28,)='52'; RC.array(29,)='Cannot open APR-DRG grouper tables' 
		//RC.array(30,)='53'; RC.array(31,)='Invalid or unsupported grouper version, or version table missing '
		//RC.array(32,)='54'; RC.array(33,)='Incomplete or corrupted APR-DRG Grouper version table'


        #region constructor and helper methods
		public APRDRG_Grouper()
		{
			//define our codes...
			
			errMessages = new System.Collections.Hashtable();

			numExceptions = 20;
			// these match the array above.
			errMessages[0] = "OK, DRG assigned";			// value 0
			errMessages[20] = "Record is not in QUALANIX limited subset for Grouper";
			errMessages[1] = "Diagnosis code cannot be used as principal diagnosis (Grouper)"; //2
			errMessages[2] = "Record does not meet criteria for any DRG (Grouper)";   //4
			errMessages[3] = "Invalid age in years or admission age in days (Grouper)"; //6
			errMessages[4] = "Invalid sex (Grouper)";	//8
			errMessages[5] = "Invalid discharge status (Grouper)";  //10
			errMessages[6] = "Invalid birth weight for Age in Days Discharge 8-14 (Grouper)";  //12
			errMessages[9] = "Invalid discharge age in days (Grouper)";  //14
			errMessages[11] = "Invalid principal diagnosis (Grouper)"; //18 or error 
			errMessages[12] = "Gestational age/birth weight conflict (Grouper)"; //20
			errMessages[20] = "Record is not in QUALANIX limited subset (Grouper)"; //22
			errMessages[50] = "Record not initialized (Grouper)"; //24 some times here..50
			errMessages[51] = "Invalid APR-DRG grouper family" ; //28
			errMessages[52] = "Cannot open APR-DRG grouper tables" ; //30
			errMessages[53] = "Invalid or unsupported grouper version, or version table missing "; //32
			errMessages[54] =  "Incomplete or corrupted APR-DRG Grouper version table"; //34


			// Valid return codes 0..98 index this array, and GetErrorTotals skips index 0, the
			// success code.
			errCounts = new int[99];
			for (int i = 0; i < errCounts.Length; i++)
			{
				errCounts[i] = 0;
			}
			otherErrs = 0;

		}
		public System.Collections.Hashtable GetErrorTotals()
		{
			System.Collections.Hashtable totals = new System.Collections.Hashtable();
			
			// The result is keyed by message text, or by "Unknown APR-DRG return code" plus the
			// code when no message exists.
			for (int i  = 1; i < errCounts.Length; i++)
			{
				if (errCounts[i] > 0)
				{
					if (errMessages.Contains(i))
						totals[errMessages[i]] = errCounts[i];  // how many times it happened is the value
					else 
						totals["Unknown APR-DRG return code "+i] = errCounts[i];
				}
			}
			if (otherErrs > 0)
				totals["Unknown APR-DRG errors"] = otherErrs;

			return totals;
		}

		#endregion

		#region Setup methods


		// This method is used to extract the directory from which this library is loaded (see setDLLDirectory below).
		private static string AssemblyDirectory
		{
			get
			{
				string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
				UriBuilder uri = new UriBuilder(codeBase);
				// CodeBase is a URI, so escaped characters such as %20 are decoded before the
				// directory is taken.
				string path = Uri.UnescapeDataString(uri.Path);
				return System.IO.Path.GetDirectoryName(path);
			}
		}

		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		static extern bool SetDllDirectoryW(string lpPathName);


		// This method opens the grouper.  It simply passes the pathnames that it's called with to the library.
		// Pathnames must remain the same for the length of the program or grouper goes into never-never land...(crash, garbage data...)
		public unsafe string Open(string AprFilename, string MapFilename)
		{
			string returnVal;
			try
			{
				// Set the DLL Directory to ~\Quality indicators to pickup missing DLLs
				SetDllDirectoryW(String.Format("{0}\\{1}", AssemblyDirectory, "Quality Indicators"));

				// A return of 0 is the only success. OpenErrors is indexed by the code, so its
				// entries must stay in the library's order.
				ErrCode = AprLimOpen(AprFilename, MapFilename, ref aprHandle);
				opened = ErrCode == 0;
				if (opened)
				{
					returnVal = null; // success 
				}
				else
				{
					// Index 0 is never used here because 0 means success.
					if (ErrCode > 0 && ErrCode < OpenErrors.Length)
						returnVal = OpenErrors[ErrCode];
					else
						returnVal = "Unknown error opening the APRDRG Grouper retrun code = " +ErrCode;
					
					if (ErrCode == 3) //  APRLIMD_BAD_APR_ROT bad path?
						returnVal = "Missing or invalid APR ROT file - " + AprFilename;
					if (ErrCode == 4) // APRLIMD_BAD_MAP_ROT bad path?
						returnVal = "Missing or invalid APR MAP file - " + MapFilename;

				}
			}
			catch (Exception e)
			{
				returnVal = e.Message;
			}

			return returnVal;
		}


		public void LogGrouperVersionInfo()
		{
			
			// for the doc string--
			//Describes the table that must be used based on the discharge
			//date of the record.
			
			//The grouper version used must be controlled at the installation level!!!
		    //
			//20 - Q3 2004 (July 1, 2004) and earlier
		    //		
			//20 - Q4 2004 (October 1, 2004) - Q3 2005 (September 30, 2005)
			//
			//23 - Q4 2005 (October 1, 2005) - Q3 2006 (September 30, 2006)
		    //
			//24 - Q4 2006 (October 1, 2006) - Q3 2007 (September 30, 2007)
		    //
			//25 - Q4 2007 (October 1, 2007) - current
		    //
			//26 - Q4 2008 (October 1, 2008) - current
		    //
			//27 - Q4 2009 (October 1, 2009) - current
		    //
			//28 - Q4 2010 (October 1, 2010) - current
		    //
			//29 - Q4 2011 (October 1, 2011) - current
		    //
			//30 - Q4 2012 (October 1, 2012) - current
		    //
			//31 - Q4 2013 (October 1, 2013) - current


			// APR DRG Grouper
			@global.Logger.Log("Grouper Versions: ");

			@global.Logger.Log("\tQ3 2004 and before: Version 20");
			@global.Logger.Log("\tQ4 2004 - Q3 2005:  Version 20");
			@global.Logger.Log("\tQ4 2005 - Q3 2006:  Version 23");
			@global.Logger.Log("\tQ4 2006 - Q3 2007:  Version 24");
			@global.Logger.Log("\tQ4 2007 and later:  Version 25");
			@global.Logger.Log("\tQ4 2008 and later:  Version 26");
			@global.Logger.Log("\tQ4 2009 and later:  Version 27");
			@global.Logger.Log("\tQ4 2010 and later:  Version 28");
			@global.Logger.Log("\tQ4 2011 and later:  Version 29");
			@global.Logger.Log("\tQ4 2012 and later:  Version 30");
			@global.Logger.Log("\tQ4 2013 and later:  Version 31");
		}

		/// <summary>
		/// Maps discharge year and quarter to a grouper version code, where a code of ten times the
		/// version number, such as 250, means version 25. For example, 2007 Q4 through 2008 Q3
		/// gives 250. Anything after 2015 Q3 also gives 320.
		/// </summary>
		public int SelectVersion(int year, int qtr)
		{

 			// Returns the correct grouper version
			// for a given record based on the quarter
			// and year.

			if (year < 2005)
				return 200;
			if (year == 2005 && qtr <= 3)
				return 200;
			if (year == 2005 && qtr == 4)
				return 230;
			if (year == 2006 && qtr <= 3)
				return 230;
			if (year == 2006 && qtr == 4)
				return 240;
			if (year == 2007 && qtr <= 3)
				return 240;
			if (year == 2007 && qtr == 4)
				return 250;
			if (year == 2008 && qtr <= 3)
				return 250;
			if (year == 2008 && qtr == 4)
				return 260;
			if (year == 2009 && qtr <= 3)
				return 260;
			if (year == 2010 && qtr <= 3)
				return 270;
			if (year == 2009 && qtr == 4)
				return 270;
			if (year == 2011 && qtr <= 3)
				return 280;
			if (year == 2010 && qtr == 4)
				return 280;
			if (year == 2012 && qtr <= 3)
				return 290;
			if (year == 2011 && qtr == 4)
				return 290;
			if (year == 2013 && qtr <= 3)
				return 300;
			if (year == 2012 && qtr == 4)
				return 300;
			if (year == 2014 && qtr <= 3)
				return 310;
			if (year == 2013 && qtr == 4)
				return 310;
			if (year == 2015 && qtr <= 3)
				return 320;
			if (year == 2014 && qtr == 4)
				return 320;
	
			//Default to Version 32...031815
			return 320;
		}

		// Size and setup the memory for calls to this grouper
		// Calling this method causes an error if called more than once!!!!
		public void SetupGrouper(System.Collections.Hashtable datasetColumns, int BirthWeightOptionChoice)
		{
			try
			{
				// get pointers to the columns that we want to get data out of
				// store 'em away for later quick access.
				codeYear = (Column) datasetColumns["Discharge Year"];
				codeQtr = (Column) datasetColumns["Discharge Quarter"];
    			ageYears = (Column) datasetColumns["Age"];
				ageDaysAdmit = (Column) datasetColumns["Age in Days"] ;
				los = (Column) datasetColumns["Length of Stay"] ;
				sex = (Column) datasetColumns["Sex"] ;
				dischStatus = (Column) datasetColumns["Discharge Disposition"] ;
				birthWeight = (Column) datasetColumns["Birth Weight Grams"] ;
			
     
				DMV = (Column) datasetColumns["Days on Mech Ventilator"] ;
				aprdrg = (Column) datasetColumns["APR-DRG"] ;
				severity = (Column) datasetColumns["APR-DRG Severity of Illness"] ;
				riskmort = (Column) datasetColumns["APR-DRG Risk of Mortality"] ;
                xriskmort = (Column) datasetColumns["XPR-DRG Risk of Mortality"] ;

				// Diagnosis codes have to be packed into a chunk of memory separated by NULLs
				System.Collections.ArrayList diagColumns = new System.Collections.ArrayList();
				System.Collections.ArrayList diagPOAColumns = new System.Collections.ArrayList();
				
				// Only mapped diagnosis columns are kept, in number order. diag_poa stays
				// index-aligned with diagnoses and holds null where there is no mapped POA column.
				for (int i = 1; i <= @global.MAXDIAGS; i++)
				{
					string diagName = i == 1 ? "Principal Diagnosis" : "Diagnosis Code " + i;
                    string diagPOAName = "Present on Admission " + i;

					Column thisDiag = datasetColumns.ContainsKey(diagName) ?
						(Column) datasetColumns[diagName] :null;
                    Column thisDiagPOA = datasetColumns.ContainsKey(diagPOAName) ?
                        (Column)datasetColumns[diagPOAName] : null;
					if (thisDiag != null && thisDiag.hasMapping)
                    {
						diagColumns.Add(thisDiag);
                        if (thisDiagPOA != null && thisDiagPOA.hasMapping)
                            diagPOAColumns.Add(thisDiagPOA);
                        else
                            diagPOAColumns.Add(null);
                    }
				}
				diagnoses = new Column[diagColumns.Count];
                diag_poa = new Column[diagColumns.Count];
				for (int i = 0; i < diagColumns.Count; i++)
                {
					diagnoses[i] = (Column) diagColumns[i];
                    diag_poa[i] = (Column)diagPOAColumns[i];
                }
				//  Procedure codes are also packed into a chunk of memory
				Column pp = (Column) datasetColumns["Principal Procedure"];
				System.Collections.ArrayList procColumns = new System.Collections.ArrayList();
				// The principal procedure is always first and is added even when it is not mapped.
				procColumns.Add(pp);
				for (int i = 2; i <= @global.MAXPROCS; i++)
				{
					string procName = "Procedure Code " + i;
					if (datasetColumns.ContainsKey(procName) && 
						((Column) datasetColumns[procName]).hasMapping)
					{
						procColumns.Add(datasetColumns[procName]);
					}
				}
				procedures = new Column[procColumns.Count];
				for (int i = 0; i < procColumns.Count; i++)
				{
					procedures[i] = (Column) procColumns[i];
				}

				// Access the choice from the UI 
                if (BirthWeightOptionChoice < BirthWeightOptions.Length &&  BirthWeightOptionChoice > 0)
					bwoption = BirthWeightOptionChoice;

				// the option is passed in at the Group() method:
				@global.Logger.Log("APR(tm) DRG Grouper birthweight option " + APRDRG_Grouper.BirthWeightOptions[bwoption]);
			
				CheckColumns();

				// Setting myNum to -1 appears to mark these columns as numeric inputs that still
				// have no value.
				codeYear.myNum = -1;
				codeQtr.myNum = -1;
				ageYears.myNum = -1;
				ageDaysAdmit.myNum = -1;
				sex.myNum = -1;
				dischStatus.myNum = -1;
				birthWeight.myNum = -1;
				DMV.myNum = -1;
				los.myNum = -1; // added just for error checking
			
			}
			catch (Exception e)
			{
				@global.Logger.ShowError(e);
			}
		}

		/// <summary>
		/// Logs missing columns and shows errors for missing output columns, but always returns
		/// true, so it never stops setup.
		/// </summary>
		private bool CheckColumns()
		{
			
			@global.Logger.Log("APR-DRG\n\tProcedures = " + procedures.Length + ", Diagnoses = " + diagnoses.Length
				+", Birthweight = " + bwoption);
						
			if (codeYear == null) @global.Logger.Log("Codeyear is null");
			if (los == null) @global.Logger.Log("LOS is null");
			if (codeQtr == null) @global.Logger.Log("codeQtr is null");
			if (ageYears == null) @global.Logger.Log("ageYears is null");
			if (ageDaysAdmit == null) @global.Logger.Log("ageDaysAdmit is null");
			if (sex == null) @global.Logger.Log("sex is null");
			if (dischStatus == null) @global.Logger.Log("dischStatus is null");
			if (birthWeight == null) @global.Logger.Log("birthWeight is null");
			if (DMV == null) @global.Logger.Log("DMV is null");
			if (aprdrg == null) @global.Logger.ShowError("APR-DRG cannot be missing");
			if (riskmort == null) @global.Logger.ShowError("riskmort cannot be missing");
			if (severity == null) @global.Logger.ShowError("severity cannot be missing");
        
			

			return true;

		}
		#endregion

		#region Group methods

		// This method only does calculations
		// The data must be loaded first and after the sizing members are called

		public string Group(bool NoPOA)
		{
			// When NoPOA is false the extra pass runs first and fills xriskmort. When NoPOA is
			// true xriskmort is cleared so it never keeps a value from an earlier record.
			if (!NoPOA)
				Group(APRDRGType.NoPOA);
			else
				xriskmort.parmValue = DBNull.Value;
			// The standard pass always runs last, so the DRG, severity and risk columns always
			// hold standard results. The no-POA pass only ever writes xriskmort.
			return Group(APRDRGType.Standard);
		}

		
		// The aprdrg_Group is provided as a transparant mechanism.
		// This separates the gathering of data from agesign the actual processing of the data.
		// This system can be easily adopted to batch process with appropriate safety nets
		// around the DLL.
		// One aprdrg_Group must be called for each record during processing.
		// 
		// returns string for message label
		private unsafe string Group(APRDRGType ADType)
		{
		
			// build up input array.
			string diagInput ="";
			int numDiagnoses = 0;
			int numDiagBytes = 9;

			// this code jams (PadRight) spacebars on to the 5th byteposition for each code.
			if (ADType == APRDRGType.Standard)
			{
				for (int i = 0; i < diagnoses.Length; i++)
				{
					if (diagnoses[i].myStr != null)
					{
						numDiagnoses++;
						// Each code is padded to numDiagBytes - 4 = 5 characters to match the
						// width of 5 passed to the library. Codes longer than 5 characters are not
						// cut, so the packing holds only for codes of at most 5 characters.
						diagInput += diagnoses[i].myStr.PadRight(numDiagBytes - 4); 
					}
				}
			}
			else
			{
				for (int i = 0; i < diagnoses.Length; i++)
				{
					if (diagnoses[i].myStr != null)
					{
						numDiagnoses++;
						// The principal diagnosis (i == 0) is never masked. A secondary code with
						// no POA column, or with POA "0", becomes the five-character filler
						// "PPPPP", so the count and field width stay the same.
						if (i != 0 && (diag_poa[i] == null || diag_poa[i].myStr == "0"))
						{
							diagInput += "PPPPP";
						}
						else
						{
							diagInput += diagnoses[i].myStr.PadRight(numDiagBytes - 4); 
						}
					}
				}
			}
			// procedure input array
			try
			{
				string prInput = "";
				int numProcs = 0;
				foreach (Column c in procedures)
				{
					if (c.myStr != null)
					{
						numProcs++;
						// Procedure fields are padded to 4 characters, the width passed as
						// prWidth. Longer codes are not cut.
						prInput += c.myStr.PadRight(4);
					}
				}

				// output variables

				int drg, soi, rom;
				drg = soi = rom = -1;
				// Age in days at discharge is admission age plus length of stay, e.g. 20 + 5 = 25.
				// It is sent as -1 unless admission age is 0..365 and discharge age is 0..730.
				int ageDaysDisch = ageDaysAdmit.myNum + los.myNum;
				if (ageDaysAdmit.myNum < 0 || ageDaysAdmit.myNum > 365 || ageDaysDisch < 0 || ageDaysDisch > 730) 
					ageDaysDisch = -1;
				
				int rc;

				try
				{
					// call the unmanaged client
					rc = AprLimGroup(aprHandle, codeYear.myNum, codeQtr.myNum,
						SelectVersion(codeYear.myNum, codeQtr.myNum), 
						9, 
						numDiagnoses, 5, diagInput,  numProcs, 4, prInput,
						ageYears.myNum, ageDaysAdmit.myNum, ageDaysDisch, sex.myNum,  dischStatus.myNum,
						bwoption, birthWeight.myNum, DMV.myNum, ref drg, ref soi, ref rom);
				}
				catch (Exception ex)
				{ 
					aprdrg.parmValue = (object)DBNull.Value;
					severity.parmValue = (object)DBNull.Value;
					if (ADType == APRDRGType.Standard)
						riskmort.parmValue = (object)DBNull.Value;
					else
						xriskmort.parmValue = (object)DBNull.Value;

					return  "Error in APR-DRG Grouper: " + ex.Message;

				}

				if (ADType == APRDRGType.Standard)
				{
					aprdrg.parmValue = drg;
					severity.parmValue = soi;
					riskmort.parmValue = rom;
				} 
				else
				{
					xriskmort.parmValue = rom;
				}

				if (rc != 0)
				{
					// Return code 20 clears every output this pass writes and returns null, so it
					// gives no message and is not added to the error totals.
					if (rc == 20)   // this means we decided somewhere else that this is not in our verison of this file
					{
						aprdrg.parmValue = (object)DBNull.Value;
						severity.parmValue = (object)DBNull.Value;
						if (ADType == APRDRGType.Standard)
							riskmort.parmValue = (object)DBNull.Value;
						else
							xriskmort.parmValue = (object)DBNull.Value;
						return null;
					}
			
					// Codes outside 0..98 cannot index errCounts and go into the otherErrs total
					// instead.
					if (rc  >= errCounts.Length || rc < 0)
						otherErrs++;
					else 
						errCounts[rc]++;
					if (errMessages.Contains(rc))
						return (string)errMessages[rc];
					else
						return "Could not group.  RC = "+rc;
				}
	return null; // if success
		
			}
			catch (Exception e)
			{
				// Only the first 20 exceptions are reported through this counted branch, after
				// which one notice is shown.
				if (numExceptions > 0)
				{
					numExceptions--;
					@global.Logger.ShowError(e);
					if (numExceptions == 0)
						@global.Logger.ShowError("Additional grouper exceptions will not be reported");
				}
				return "Could not group.  Exception occurred: " + e.Message;
				
			}
		}
		#endregion

		#region Cleanup methods
		public unsafe void Close()
		{
			// Clearing the flag before the native close means a second Close call does nothing.
			if (opened)
			{
				// make sure we don't try to close this twice
				// it's illegal for a library, a .NET assembly, to close itself twice
				opened = false;
				AprLimClose(aprHandle);
			}
		}

		#endregion Cleanup methods

	}
}
