using System;
using System.Collections;

namespace QUALANIX
{
	/// <summary>
	/// One input column and the QI variable it is mapped to (a row of the stage_columns /
	/// dataset_columns join), with the current row's value and the error counters of the column.
	/// </summary>
	public class Column
	{
		// Sentinels: MaxValueRead starts at MYMININT and MinValueRead at MYMAXINT, so a column
		// with no integer read still holds them.
		public const int MYMININT = int.MinValue;
		public const int MYMAXINT = int.MaxValue;

		// ----- Definition, from GetColumnsFromDatabase
		public bool hasMapping = false;
		public int columnNumber = -1;		// 1-based input column, -1 = none
		public string databaseColumn;
		public string databaseTable;
		public string qiDataType;			// INTEGER, STRING, ENUM or DATE
		public short minStringLength;
		public short maxStringLength;
		public short intDataBytes;
		public bool isRequired;
		public string targetColumn;
		public bool isEnumType;
		public bool calculated;
		public int databaseNumber;
		public string sourceColumnHeading;
		public bool setNullsToZero;
		public int minAllowedValue;
		public int maxAllowedValue;
		public int prdayNum = 0;
		public int prNum = 0;
		public int dxNum = 0;
		public int dxPOANum = 0;
		public bool checkForDecimalPoints;
		public bool checkIfInt;
		public bool Failed_To_Find_At_Least_One_Leading_Zero;
		public string nameOfOtherColumnToCheckOnNotNull = null;
		public int indexOfOtherColumnToCheckOnNotNull;
		public bool checkForNullWithNonNullPredecessor = false;
		public bool hasNullWarning = false;
		public string inputDataType = null;	// OLE DB type name of an Excel column
		/// <summary>
		/// ENUM values: value string to occurrence count (check screen) or to dataset_value_id
		/// (load screen).
		/// </summary>
		public Hashtable mapping;
		public bool hasRetainValue = false;

		// ----- Current row
		public bool IsNull;
		public bool IsNotInteger;
		public bool HasUnwantedDecimalPoint;
		public int myNum;
		public string myStr;
		public DateTime myDate;
		public object parmValue;
		public object retainedParmValue;

		// ----- Whole file
		public bool Has_Some_Values = false;
		public int numValues = 0;
		public int numberOfErrorsToLog = global.options.MaxIndividualErrorsToLog;
		public int MaxValueRead = MYMININT;
		public int MinValueRead = MYMAXINT;

		// ----- Counters
		public int Null_Value = 0;
		public int Exclude_Due_To_Empty_Required_Value = 0;
		public int Exclude_Due_To_Nonnumeric_Required_Value = 0;
		public int Exclude_Due_To_Int_Value_Less_Than_Min = 0;
		public int Exclude_Due_To_Int_Value_Greater_Than_Max = 0;
		public int Exclude_Due_To_DateFormat = 0;
		public int Exclude_Due_To_Mapping = 0;
		public int Null_Due_To_Mapping = 0;
		public int Null_Due_To_No_Mapping = 0;
		public int Null_Due_To_Nonnumeric_Value = 0;
		public int Null_Due_To_Int_Value_Less_Than_Min = 0;
		public int Null_Due_To_Int_Value_Greater_Than_Max = 0;
		public int Null_Due_To_DateFormat = 0;
		public int Truncated_Due_To_Data_length = 0;
		public int String_Less_Than_Min_Length = 0;
		public int SpecialCharacter_Found_In_String = 0;
		public int Quote_Character_Found_In_String = 0;
		public int Found_Decimal_In_Value = 0;
		public int Count_of_On_Null_Warnings = 0;
		public int Count_of_Null_With_NonNull_Predecesssors = 0;
		public int Both_Age_And_Ageday_Nonzero = 0;

		public Column()
		{
		}
	}
}
