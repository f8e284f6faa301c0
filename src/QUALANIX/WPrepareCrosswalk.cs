/*
 * Scans an input file before loading, counts invalid values and warnings per column, and records
 * the distinct values of enumerated columns. ProcessFile reads the header names, calls
 * PrepareToReadFile to load column definitions through conn and locate key columns, then loops
 * through the file; ProcessRow checks each row it is given. Results build up in counters on the
 * shared Column objects and in four running totals that UpdateStatsDisplay shows on screen.
 * FinishWithFile then writes per-column error rows to dataset_column_errors, writes value
 * histograms to stage_values and closes conn, so both writes need conn still open.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;


namespace QUALANIX
{
    public class WPrepareCrosswalk : FileReaderScreen
    {
        /// <summary>
        /// Running totals over all rows: totalFatalErrors counts empty or non-integer required
        /// values, totalDataErrors counts non-integer and decimal-point values, and totalWarnings
        /// counts null warnings and missing-predecessor cases.
        /// </summary>
        long totalFatalErrors = 0;
        long totalDataErrors = 0;
        long totalWarnings = 0;
        int totalEnumValues = 0;
        /// <summary>
        /// Log lines still allowed for the whole file; starts at MaxTotalErrorsToLog and
        /// LogDataError counts it down.
        /// </summary>
        long totalErrorsToLog;
        /// <summary>
        /// Key of the row being processed, added to each logged message; null when there is no key
        /// column.
        /// </summary>
        String currentKey;

        /// <summary>
        /// Four caption labels and four value labels (the Show* ones) that UpdateStatsDisplay
        /// fills.
        /// </summary>
        private System.Windows.Forms.Label SevereLabel;
        private System.Windows.Forms.Label MappedLabel;
        private System.Windows.Forms.Label WarningsLabel;
        private System.Windows.Forms.Label InvalidLabel;
        private System.Windows.Forms.Label ShowSevere;
        private System.Windows.Forms.Label ShowInvalid;
        private System.Windows.Forms.Label ShowWarnings;
        private System.Windows.Forms.Label ShowMapped;
        public WPrepareCrosswalk()
        {
            InitializeComponent();
            helpPage = Help.Check_for_Data_Errors;
            // The log budget is read once here, so it applies to one scan by this screen instance.
            totalErrorsToLog = @global.options.MaxTotalErrorsToLog;
            this.Text = "Check for Data Errors";
            WhatIsThisScreenFor.Text = "Scanning the entire file for all distinct values in mapped variables.  Also searching for invalid data and warnings.";
            TitleLabel.Text = "Checking for Data Errors";
        }

        /// <summary>
        /// Works in two passes over the mapped columns: the first trims and checks each value and
        /// sets per-row flags on the Column (IsNull, IsNotInteger, myNum, HasUnwantedDecimalPoint);
        /// the second turns those flags into counters. The second pass needs every flag set first,
        /// because the predecessor and age checks read other columns' flags.
        /// </summary>
        public override void ProcessRow(int row_number, string[] vals, int numvals)
        {
            // Rows are numbered from 1 here; the header returns before rowsRead is incremented, so
            // it is not counted.
            if (SkipFirstRow && row_number == 1)
            {
                // Skip the column names.
                return;
            }

            try
            {
                // rowsRead is the row number shown in logged messages; with the header skipped,
                // the file's second line logs as Row 1.
                rowsRead++;
                // A short row is padded with missing values, so the key and DRG columns can be indexed.
                if (vals.Length < columns.Length)
                    Array.Resize(ref vals, columns.Length);


                // After padding, a DRG cell missing from a short row is null and counts as a null
                // warning on drgColumn.
                if (drgColumnNum >= 0 && vals[drgColumnNum] == null)
                {
                    drgColumn.Count_of_On_Null_Warnings++;
                }
                Column col;

                // grouperver stays 0 when there is no grouper-version column; it decides below
                // which limits apply to the DRG value.
                int grouperver = 0;
                if (drgverColumnNum >= 0)
                    IsInteger(vals[drgverColumnNum], out grouperver);

                // columnNumber is 1-based, hence the -1 when indexing vals.
                if (KeyColumn != null)
                    currentKey = vals[KeyColumn.columnNumber - 1];
                else
                    currentKey = null;

                for (int c = 0; c < columns.Length; c++)
                {
                    if (columns[c].hasMapping)
                    {
                        col = columns[c];
                        String val = null;  // "" and null will be treated the same.  Making them both null is easier.
                        if (c >= vals.Length)
                        {
                            // File contains fewer values than other lines
                        }
                        else
                        {
                            if (vals[c] != null)  // vals should always be not-null, but some transforms might make it null
                            {
                                // Whitespace-only cells become null and other values are trimmed:
                                // "  " gives null, " 12 " gives "12".
                                String tmptrimmed = vals[c].Trim();
                                if (tmptrimmed.Equals("") == false)
                                {
                                    val = tmptrimmed;
                                }
                            }
                        }

                        // A value with a special character is counted, logged and then treated as
                        // missing, so every later check sees null.
                        bool containsSpecialCharacter = @global.options.HasSpecialChar(val);
                        if (containsSpecialCharacter)
                        {
                            col.SpecialCharacter_Found_In_String++;
                            LogDataError(col, "Value countains a special character - will be set to missing", val);
                            val = null;
                        }
                        // IsNull is kept per row for the second pass and for other columns'
                        // predecessor checks.
                        columns[c].IsNull = (val == null);

                        // If the value is supposed to be a number, determine that here.
                        if (col.checkIfInt && (val != null))
                        {
                            // Convert.ToInt32 throws on text such as "abc" or "12.5" and on values
                            // outside the Int32 range such as "3000000000"; myNum is only
                            // overwritten when parsing succeeds.
                            try
                            {
                                col.IsNotInteger = false;
                                col.myNum = System.Convert.ToInt32(val);
                            }
                            catch (System.Exception)
                            {
                                col.IsNotInteger = true;
                            }
                        }
                        else col.IsNotInteger = false;


                        // Range checks run only on INTEGER columns with a parsed value, and the
                        // limits are inclusive: with a maximum of 100, 100 passes and 101 is
                        // counted.
                        if (col.qiDataType == "INTEGER" && !col.IsNull && !col.IsNotInteger)
                        {
                            // Above grouper version 24 the DRG value is checked against
                            // msdrgColumn's limits; a value above is counted on msdrgColumn, one
                            // below on col. The messages name col but show msdrgColumn.myNum.
                            if (col.databaseColumn == "drg" && grouperver > 24)
                            {
                                if (col.myNum > msdrgColumn.maxAllowedValue)
                                {
                                    msdrgColumn.Null_Due_To_Int_Value_Greater_Than_Max++;
                                    LogDataError(col, "Number value greater than the maximum allowed. (" + msdrgColumn.maxAllowedValue + ")" + (msdrgColumn.setNullsToZero ? " Set to zero. " : " Changed to missing"), msdrgColumn.myNum.ToString());

                                }
                                if (col.myNum < msdrgColumn.minAllowedValue)
                                {
                                    col.Null_Due_To_Int_Value_Less_Than_Min++;
                                    LogDataError(col, "Number value less than the minimum allowed. (" + msdrgColumn.minAllowedValue + ")" + (msdrgColumn.setNullsToZero ? " Set to zero. " : " Changed to missing"), msdrgColumn.myNum.ToString());

                                }
                            }
                            else
                            {
                                if (col.myNum > col.maxAllowedValue)
                                {
                                    col.Null_Due_To_Int_Value_Greater_Than_Max++;
                                    LogDataError(col, "Number value greater than the maximum allowed. (" + col.maxAllowedValue + ")" + (col.setNullsToZero ? " Set to zero. " : " Changed to missing"), col.myNum.ToString());

                                }
                                if (col.myNum < col.minAllowedValue)
                                {
                                    col.Null_Due_To_Int_Value_Less_Than_Min++;
                                    LogDataError(col, "Number value less than the minimum allowed. (" + col.minAllowedValue + ")" + (col.setNullsToZero ? " Set to zero. " : " Changed to missing"), col.myNum.ToString());
                                }
                            }
                        }

                        // string specific checks:
                        if (col.qiDataType == "STRING" && val != null)
                        {
                            int vallen = val.Length;
                            if (vallen > col.maxStringLength)
                            {
                                col.Truncated_Due_To_Data_length++;
                                LogDataError(col, "String value too long (max for this column is " + col.maxStringLength + ")", val);
                            }
                            if (vallen < col.minStringLength)
                            {
                                col.String_Less_Than_Min_Length++;
                                LogDataError(col, "String value too short (min for this column is " + col.minStringLength + ")", val);
                            }
                        }

                        // Double quotes are counted and logged, but the value is kept.
                        if (val != null && val.Contains("\""))
                        {
                            col.Quote_Character_Found_In_String++;
                            LogDataError(col, "Value countains a double-qoute (\")", val);
                        }

                        // Set only for columns flagged checkForDecimalPoints. An integer-checked
                        // "1.0" fails parsing as well, so it is counted both as non-integer and as
                        // having a decimal point.
                        col.HasUnwantedDecimalPoint = col.checkForDecimalPoints && (val != null && !(val.IndexOf('.') == -1));

                        // Once any value starting with "0" is seen, the flag is cleared for the
                        // rest of the file; WriteStats warns only if it is still set and the
                        // column had values.
                        if (col.Failed_To_Find_At_Least_One_Leading_Zero && val != null && val.StartsWith("0"))
                        {
                            col.Failed_To_Find_At_Least_One_Leading_Zero = false;
                        }


                        // A value already seen has its count raised; a new value is added only
                        // while the column is under the cap. With a cap of 3, a fourth distinct
                        // value is never recorded, but repeats of the first three still count.
                        if (col.isEnumType && val != null)
                        {
                            if (col.mapping.ContainsKey(val))
                            {
                                int countval = (int)col.mapping[val] + 1;
                                col.mapping[val] = countval;
                            }
                            else
                            {
                                if (col.numValues < @global.maxValuesForEnumVariable)
                                {
                                    col.mapping.Add(val, 1);
                                    col.numValues++;
                                    totalEnumValues++;
                                }
                            }
                        }
                    }
                }

                // Now record some error stats that don't have to be specific to each value

                for (int c = 0; c < columns.Length; c++)
                {
					// Second pass: turns the flags set above into counters and totals.
					if (columns[c].hasMapping)
					{
						col = columns [c];

                        // Every null raises Null_Value, which WriteEnumHistograms later writes as
                        // the NULL-value row.
                        if (col.IsNull)
                        {
                            col.Null_Value++;
                            if (col.isRequired)
                            {
                                col.Exclude_Due_To_Empty_Required_Value++;
                                totalFatalErrors++;
                                LogDataError(col, "Missing or invalid required value", null);
                            }
                            if (col.hasNullWarning)
                            {
                                col.Count_of_On_Null_Warnings++;
                                totalWarnings++;
                            }
                        }
                        else
                        {
                            if (!col.Has_Some_Values)
                            {
                                col.Has_Some_Values = true;
                            }
                        }

                        // A required column counts the row as fatal and as a data error; an
                        // optional column only as a data error. The logged value is the raw,
                        // untrimmed cell.
                        if (col.IsNotInteger)
                        {
                            // Data is supposed to be an integer, but is not.
                            if (col.isRequired)
                            {
                                col.Exclude_Due_To_Nonnumeric_Required_Value++;
                                totalFatalErrors++;
                                totalDataErrors++;
                            }
                            else
                            {
                                col.Null_Due_To_Nonnumeric_Value++;
                                totalDataErrors++;
                            }

                            LogDataError(col, "Not an integer", vals[c]);
                        }

                        if (col.HasUnwantedDecimalPoint)
                        {
                            // Data is not supposed to have a decimal point, but does
                            col.Found_Decimal_In_Value++;
                            totalDataErrors++;
                            LogDataError(col, "Unexpected decimal point in value", vals[c]);
                        }

                        // Warns when this column has a value but the column at
                        // indexOfOtherColumnToCheckOnNotNull is null in the same row.
                        if (!col.IsNull && col.checkForNullWithNonNullPredecessor && columns[col.indexOfOtherColumnToCheckOnNotNull].IsNull)
                        {
                            col.Count_of_Null_With_NonNull_Predecesssors++;
                            totalWarnings++;
                        }
                    }
                }

                // Both age fields must parse and be positive: Age=5 with AgeDay=3 is counted;
                // Age=0 with AgeDay=3 is not. This count is not added to any running total.
                if (AgeColumn != null && AgeDayColumn != null && !AgeDayColumn.IsNull && !AgeColumn.IsNull && !AgeDayColumn.IsNotInteger && !AgeColumn.IsNotInteger && AgeColumn.myNum > 0 && AgeDayColumn.myNum > 0)
                {
                    AgeDayColumn.Both_Age_And_Ageday_Nonzero++;
                    LogDataError(AgeDayColumn, "Age in Days has a value even though Age is non zero.", "(Age = " + AgeColumn.myNum + ", Age in Days = " + AgeDayColumn.myNum + ")");
                }
            }
            catch (System.Exception e)
            {
                // Any exception in a row is shown here and does not leave ProcessRow; the rest of
                // that row is skipped.
                @global.Logger.ShowError("Calling ProcessRow() in the check for errors screen", e);
            }

        }

        /// <summary>
        /// Logs only while both the file budget and the column's numberOfErrorsToLog are positive,
        /// and each message uses up one of each. Callers raise their counters anyway, so the stored
        /// statistics stay complete after logging stops. With a budget of 100 and 10 per column,
        /// one column prints at most 10 lines. The notice prints once, when the file budget reaches
        /// exactly 0.
        /// </summary>
        void LogDataError(Column col, String errmsg, String val)
        {
            if (totalErrorsToLog > 0 && col.numberOfErrorsToLog > 0)
            {
                totalErrorsToLog--;
                col.numberOfErrorsToLog--;
                @global.Logger.ShowWarning("Row " + rowsRead + ", COLUMN " + col.targetColumn + ((currentKey != null) ? ", KEY " + currentKey : "") + ".\t " + errmsg + ((val != null) ? ": \"" + val + "\"" : ""));

                // After the appropriate number of errors have been logged, give notice:
                if (totalErrorsToLog == 0)
                    @global.Logger.Log(@global.options.MaxTotalErrorsToLog + " errors/warnings have been printed.  Additional erorrs will not be logged.\n");
            }
        }

        /// <summary>
        /// numrows is not used; the labels show the four running totals.
        /// </summary>
        public override void UpdateStatsDisplay(long numrows)
        {
            ShowSevere.Text = totalFatalErrors.ToString();
            ShowWarnings.Text = totalWarnings.ToString();
            ShowMapped.Text = totalEnumValues.ToString();
            ShowInvalid.Text = totalDataErrors.ToString();
        }

        /// <summary>
        /// Replaces the whole content of stage_values. It writes one row per enum column per
        /// recorded value with its count, plus a NULL-value row when the column had nulls. It then
        /// links values to dataset_values ids and, if a valid mapping exists, merges it in. Returns
        /// false on a SqlException or when the merge reports failure.
        /// </summary>
        bool WriteEnumHistograms()
        {
            bool Success = true;

            try
            {
                SqlCommand cmd = new SqlCommand("DELETE stage_values", conn);
                cmd.ExecuteNonQuery();

                String cmdstr = "INSERT INTO stage_values (target_column, value, num_occurrences) " +
                  "VALUES (@target_column, @value, @num_occurrences)";
			
                // The parameters are created once and reused for every insert; only their Value
                // changes. SqlClient binds them by name, so the order they are added in does not
                // matter.
                SqlParameter pTargetColumnName = new SqlParameter("@target_column", SqlDbType.VarChar, 50);
                SqlParameter pvalue = new SqlParameter("@value", SqlDbType.VarChar, 100);
                SqlParameter pnum_occurrences = new SqlParameter("@num_occurrences", SqlDbType.Int);

                cmd = new SqlCommand(cmdstr, conn);
                cmd.Parameters.Add(pTargetColumnName);
                cmd.Parameters.Add(pnum_occurrences);
                cmd.Parameters.Add(pvalue);

                for (int c = 0; c < columns.Length; c++)
                {
					if (columns[c].isEnumType) // this is where we save the mapping.
					{
						Column col = columns[c];

						pTargetColumnName.Value = columns[c].targetColumn;

                        // The null count becomes a row whose value is DBNull.
                        if (col.Null_Value > 0)
                        {
                            pvalue.Value = DBNull.Value;
                            pnum_occurrences.Value = col.Null_Value;
                            cmd.ExecuteNonQuery();
                        }

                        foreach (string s in col.mapping.Keys)
                        {
                            pvalue.Value = s;
                            pnum_occurrences.Value = (int)col.mapping[s];
                            cmd.ExecuteNonQuery();
                        }
					}
				}

                // If there is a column value that should be identified by id, find the reference here:
                cmd = new SqlCommand(
                    " UPDATE stage_values " +
                    " SET dataset_value_id = dv.id " +
                    " FROM stage_values sv " +
                    " JOIN dataset_values dv ON sv.target_column = dv.target_column " +
                    " WHERE " +
                    " sv.value IS NOT NULL " +
                    " AND (" +
                    " ltrim(rtrim(upper(sv.value))) = ltrim(rtrim(upper(dv.description))) " +
                    " OR (ltrim(rtrim(sv.value)) = cast(dv.id as varchar))) "
                    , conn);
                // Example: a value " abc " matches the description "ABC", and a value "7" matches
                // the dataset_values row with id 7. Rows without a match are not changed.
                cmd.ExecuteNonQuery();

                // Need to represent the dataset values before checking for invalid data.
                Mapping m = @global.CurrentMapping;
                // The merge runs only after ids are linked, and only for a current mapping that is
                // valid.
                if (m != null && m.IsValid)
                {
                    Success = m.MergeValuesMapInWithDatabase(conn);
                }
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                @global.Logger.ShowError(e);
                Success = false;
            }
            return Success;
        }

        /// <summary>
        /// Clears this pass's rows from dataset_column_errors and inserts one row for each
        /// condition found in each mapped column. Before each group it sets the severity: 0 for
        /// special characters, 1 for record exclusions, 2 for changed or invalid values, and 3 for
        /// warnings. A SqlException is shown and not rethrown, so FinishWithFile still goes on to
        /// the histograms.
        /// </summary>
        protected void WriteStats()
        {
            try
            {
                // The delete is limited to the current pass, so rows from other passes are kept.
                SqlCommand cmd = new SqlCommand("DELETE dataset_column_errors WHERE pass = @pass", conn);
                cmd.Parameters.AddWithValue("@pass", @global.DataValidationPass);
                cmd.ExecuteNonQuery();

                String cmdstr = "INSERT INTO dataset_column_errors " +
                " (target_column, pass, severity, num_rows, message) " +
                    " VALUES (@target_column, @pass, @severity, @num_rows, @message)";

                SqlParameter pTargetColumnName = new SqlParameter("@target_column", SqlDbType.VarChar, 50);
                SqlParameter ppass = new SqlParameter("@pass", SqlDbType.SmallInt);
                SqlParameter pseverity = new SqlParameter("@severity", SqlDbType.SmallInt);  // all errors
                SqlParameter pnum_rows = new SqlParameter("@num_rows", SqlDbType.Int);
                SqlParameter pmessage = new SqlParameter("@message", SqlDbType.VarChar, 100);

                cmd = new SqlCommand(cmdstr, conn);
                cmd.Parameters.Add(pTargetColumnName);
                cmd.Parameters.Add(ppass);
                cmd.Parameters.Add(pseverity);
                cmd.Parameters.Add(pnum_rows);
                cmd.Parameters.Add(pmessage);
                ppass.Value = @global.DataValidationPass;
                // Column statistics are written through the same open conn before the error rows.
                WriteColumnStats(conn, @global.DataValidationPass);

                for (int c = 0; c < columns.Length; c++)
                {
                    if(columns[c].hasMapping )
                    {
                        Column col = columns[c];

                        pTargetColumnName.Value = columns[c].targetColumn;

                        pseverity.Value = 0;
                        if (col.SpecialCharacter_Found_In_String > 0)
                        {
                            pmessage.Value = "Illegitimate special character found in data - Value will be changed to 'Missing'";
                            pnum_rows.Value = col.SpecialCharacter_Found_In_String;
                            cmd.ExecuteNonQuery();
                        }
                        pseverity.Value = 1;
                        if (col.Exclude_Due_To_Empty_Required_Value > 0)
                        {
                            pmessage.Value = "Required Field Empty - Record will not be loaded";
                            pnum_rows.Value = col.Exclude_Due_To_Empty_Required_Value;
                            cmd.ExecuteNonQuery();
                        }
                        if (col.Exclude_Due_To_Nonnumeric_Required_Value > 0)
                        {
                            pmessage.Value = "Required numeric value is not a valid number - Record will not be loaded";
                            pnum_rows.Value = col.Exclude_Due_To_Nonnumeric_Required_Value;
                            cmd.ExecuteNonQuery();
                        }

                        pseverity.Value = 2;
                        if (col.Both_Age_And_Ageday_Nonzero > 0)
                        {
                            pmessage.Value = "Age is greater than zero.  Age in Days only applies for Age < 1.";
                            pnum_rows.Value = col.Both_Age_And_Ageday_Nonzero;
                            cmd.ExecuteNonQuery();
                        }
                        if (col.Null_Due_To_Nonnumeric_Value > 0)
                        {
                            pmessage.Value = "Numeric value is not a valid number - Value will be changed to 'Missing'";
                            pnum_rows.Value = col.Null_Due_To_Nonnumeric_Value;
                            cmd.ExecuteNonQuery();
                        }
                        if (col.Null_Due_To_Int_Value_Less_Than_Min > 0)
                        {
                            if (col.setNullsToZero)
                                pmessage.Value = "Value less than " + col.minAllowedValue + ".  Value will be changed 0";
                            else
                                pmessage.Value = "Value less than " + col.minAllowedValue + ".  Value will be changed to 'Missing'";
                            pnum_rows.Value = col.Null_Due_To_Int_Value_Less_Than_Min;
                            cmd.ExecuteNonQuery();
                        }
                        // The MS-DRG above-maximum count is filed under msdrgColumn's target
                        // column, and the name is set back afterwards so that the later rows for
                        // this column are labelled correctly.
                        if (col.databaseColumn == "drg" && msdrgColumn.Null_Due_To_Int_Value_Greater_Than_Max > 0)
                        {
                            string mesg = "";
                            if (msdrgColumn.setNullsToZero)
                                mesg = "MS-DRG value greater than " + msdrgColumn.maxAllowedValue + ".  Value will be changed 0";
                            else
                                mesg = "MS-DRG value greater than " + msdrgColumn.maxAllowedValue + ".  Value will be changed to 'Missing'";
                            pmessage.Value = mesg;
                            pnum_rows.Value = msdrgColumn.Null_Due_To_Int_Value_Greater_Than_Max;
                            pTargetColumnName.Value = msdrgColumn.targetColumn;
                            cmd.ExecuteNonQuery();
                            pTargetColumnName.Value = columns[c].targetColumn;
                        }
                        if (col.Null_Due_To_Int_Value_Greater_Than_Max > 0)
                        {
                            string mesg = "";
                            if (col.setNullsToZero)
                                mesg = "Value greater than " + col.maxAllowedValue + ".  Value will be changed 0";
                            else
                                mesg = "Value greater than " + col.maxAllowedValue + ".  Value will be changed to 'Missing'";

                            pmessage.Value = mesg;

                            pnum_rows.Value = col.Null_Due_To_Int_Value_Greater_Than_Max;
                            cmd.ExecuteNonQuery();
                        }
                        if (col.Found_Decimal_In_Value > 0)
                        {
                            pmessage.Value = "Value has decimal point and shouldn't";
                            pnum_rows.Value = col.Found_Decimal_In_Value;
                            cmd.ExecuteNonQuery();
                        }
                        if (col.Truncated_Due_To_Data_length > 0)
                        {
                            pmessage.Value = "Value is longer than " + col.maxStringLength + " characters and will be truncated";
                            pnum_rows.Value = col.Truncated_Due_To_Data_length;
                            cmd.ExecuteNonQuery();
                        }
                        if (col.String_Less_Than_Min_Length > 0)
                        {
                            pmessage.Value = "Invalid value.  Valid codes must be at least " + col.minStringLength + " characters";
                            pnum_rows.Value = col.String_Less_Than_Min_Length;
                            cmd.ExecuteNonQuery();
                        }
                        // For Excel input, any column whose input type is not one of the four
                        // character types gets a single row with a NULL row count.
                        if (@global.CurrentMapping.FileType == FileType.Excel && !(col.inputDataType == "DBTYPE_WCHAR"
                            || col.inputDataType == "DBTYPE_WVARCHAR" || col.inputDataType == "DBTYPE_CHAR" 
                            || col.inputDataType == "DBTYPE_VARCHAR"))
                        {
                            pmessage.Value = "Excel column is not a TEXT type (" + col.inputDataType + ")";
                            pnum_rows.Value = DBNull.Value;
                            cmd.ExecuteNonQuery();
                        } 

                        pseverity.Value = 3;
                        if (col.Count_of_Null_With_NonNull_Predecesssors > 0)
                        {
                            pmessage.Value = "Column has a value, but '" + columns[col.indexOfOtherColumnToCheckOnNotNull].targetColumn + "' column does not (warning)";
                            pnum_rows.Value = col.Count_of_Null_With_NonNull_Predecesssors;
                            cmd.ExecuteNonQuery();
                        }
                        if (col.Quote_Character_Found_In_String > 0)
                        {
                            pmessage.Value = "Doublequote character (\") found in string.";
                            pnum_rows.Value = col.Quote_Character_Found_In_String;
                            cmd.ExecuteNonQuery();
                        }

                        if (col.Count_of_On_Null_Warnings > 0)
                        {
                            pmessage.Value = "Null values (effects some indicators)";
                            pnum_rows.Value = col.Count_of_On_Null_Warnings;
                            cmd.ExecuteNonQuery();
                        }

                        // Needs Has_Some_Values, so an all-empty column does not get the
                        // leading-zero warning.
                        if (col.Failed_To_Find_At_Least_One_Leading_Zero && col.Has_Some_Values)
                        {
                            pmessage.Value = "Column of ICD-9-CM codes does not have any leading zeros (warning)";
                            pnum_rows.Value = DBNull.Value;
                            cmd.ExecuteNonQuery();
                        }

                        pseverity.Value = 0;
                    }
                }

                // Written once after all columns, with no target column, when the reader skipped
                // empty rows.
                if (emptyRowsRead > 0)
                {
                    pTargetColumnName.Value = DBNull.Value;
                    pseverity.Value = 0;
                    pmessage.Value = "Empty rows skipped";
                    pnum_rows.Value = emptyRowsRead;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                @global.Logger.ShowError(e);
            }
        }

        /// <summary>
        /// Order matters: stats first, then histograms, then closing conn, which both writes use.
        /// </summary>
        public override void FinishWithFile()
        {

            Status1.Text = "Writing Stats";
            WriteStats();

            Status1.Text = "Writing Mapped Vals";
            WriteEnumHistograms();
            conn.Close();

            Status1.Text = "Finished";
        }

        /// <summary>
        /// If a SqlException occurs, it is shown and the status still moves on to "Scanning File".
        /// </summary>
        public override void PrepareToReadFile()
        {
            Status1.Text = "Connecting";

            try
            {
                GetColumnsFromDatabase(conn);
                SetKeyColumnLocations();
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                @global.Logger.ShowError(e);
            }
            Status1.Text = "Scanning File";
        }

        /// <summary>
        /// The header names are read before the column setup, and the setup runs before any row is
        /// processed. Always returns true.
        /// </summary>
        protected override bool ProcessFile(CFileReader reader)
        {
            reader.ReadColumnNamesFromFile();

            PrepareToReadFile();

            reader.LoopThroughFile();

            return true;
        }

        /// <summary>
        /// Designer setup: adds the four captions and four value labels to WarningsBox; the value
        /// labels start at "0" and are right-aligned.
        /// </summary>
        private void InitializeComponent()
        {
            this.SevereLabel = new System.Windows.Forms.Label();
            this.MappedLabel = new System.Windows.Forms.Label();
            this.WarningsLabel = new System.Windows.Forms.Label();
            this.InvalidLabel = new System.Windows.Forms.Label();
            this.ShowSevere = new System.Windows.Forms.Label();
            this.ShowInvalid = new System.Windows.Forms.Label();
            this.ShowWarnings = new System.Windows.Forms.Label();
            this.ShowMapped = new System.Windows.Forms.Label();
            this.WarningsBox.SuspendLayout();
            this.WorkArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // FileSizeDisplayLabel
            // 
            this.FileSizeDisplayLabel.Name = "FileSizeDisplayLabel";
            // 
            // RecordsReadLabel
            // 
            this.RecordsReadLabel.Name = "RecordsReadLabel";
            // 
            // FileSizeDisplay
            // 
            this.FileSizeDisplay.Name = "FileSizeDisplay";
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.Name = "ProgressLabel";
            // 
            // RecordsRead
            // 
            this.RecordsRead.Name = "RecordsRead";
            // 
            // TitleLabel
            // 
            this.TitleLabel.Name = "TitleLabel";
            // 
            // WarningsBox
            // 
            this.WarningsBox.Controls.Add(this.ShowMapped);
            this.WarningsBox.Controls.Add(this.ShowWarnings);
            this.WarningsBox.Controls.Add(this.ShowInvalid);
            this.WarningsBox.Controls.Add(this.ShowSevere);
            this.WarningsBox.Controls.Add(this.InvalidLabel);
            this.WarningsBox.Controls.Add(this.WarningsLabel);
            this.WarningsBox.Controls.Add(this.MappedLabel);
            this.WarningsBox.Controls.Add(this.SevereLabel);
            this.WarningsBox.Name = "WarningsBox";
            // 
            // WorkingSpinner
            // 
            this.WorkingSpinner.Name = "WorkingSpinner";
            // 
            // Status1
            // 
            this.Status1.Name = "Status1";
            // 
            // Status2
            // 
            this.Status2.Name = "Status2";
            // 
            // FilenameLabel
            // 
            this.FilenameLabel.Name = "FilenameLabel";
            // 
            // FilenameDisplay
            // 
            this.FilenameDisplay.Name = "FilenameDisplay";
            // 
            // WhatIsThisScreenFor
            // 
            this.WhatIsThisScreenFor.Name = "WhatIsThisScreenFor";
            // 
            // WorkArea
            // 
            this.WorkArea.DockPadding.All = 46;
            this.WorkArea.Name = "WorkArea";
            // 
            // Buttons
            // 
            this.Buttons.Name = "Buttons";
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Name = "ProgressPanel";
            // 
            // Banner
            // 
            this.Banner.Name = "Banner";
            // 
            // SevereLabel
            // 
            this.SevereLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SevereLabel.ForeColor = System.Drawing.Color.Black;
            this.SevereLabel.Location = new System.Drawing.Point(16, 24);
            this.SevereLabel.Name = "SevereLabel";
            this.SevereLabel.Size = new System.Drawing.Size(104, 23);
            this.SevereLabel.TabIndex = 0;
            this.SevereLabel.Text = "Severe Errors:";
            // 
            // MappedLabel
            // 
            this.MappedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MappedLabel.ForeColor = System.Drawing.Color.Black;
            this.MappedLabel.Location = new System.Drawing.Point(8, 120);
            this.MappedLabel.Name = "MappedLabel";
            this.MappedLabel.Size = new System.Drawing.Size(192, 23);
            this.MappedLabel.TabIndex = 1;
            this.MappedLabel.Text = "Count of Values for Crosswalk:";
            // 
            // WarningsLabel
            // 
            this.WarningsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WarningsLabel.ForeColor = System.Drawing.Color.Black;
            this.WarningsLabel.Location = new System.Drawing.Point(16, 72);
            this.WarningsLabel.Name = "WarningsLabel";
            this.WarningsLabel.Size = new System.Drawing.Size(104, 23);
            this.WarningsLabel.TabIndex = 2;
            this.WarningsLabel.Text = "Warnings:";
            // 
            // InvalidLabel
            // 
            this.InvalidLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InvalidLabel.ForeColor = System.Drawing.Color.Black;
            this.InvalidLabel.Location = new System.Drawing.Point(16, 48);
            this.InvalidLabel.Name = "InvalidLabel";
            this.InvalidLabel.Size = new System.Drawing.Size(104, 23);
            this.InvalidLabel.TabIndex = 3;
            this.InvalidLabel.Text = "Invalid Values:";
            // 
            // ShowSevere
            // 
            this.ShowSevere.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowSevere.ForeColor = System.Drawing.Color.Black;
            this.ShowSevere.Location = new System.Drawing.Point(208, 24);
            this.ShowSevere.Name = "ShowSevere";
            this.ShowSevere.Size = new System.Drawing.Size(104, 23);
            this.ShowSevere.TabIndex = 4;
            this.ShowSevere.Text = "0";
            this.ShowSevere.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ShowInvalid
            // 
            this.ShowInvalid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowInvalid.ForeColor = System.Drawing.Color.Black;
            this.ShowInvalid.Location = new System.Drawing.Point(208, 48);
            this.ShowInvalid.Name = "ShowInvalid";
            this.ShowInvalid.Size = new System.Drawing.Size(104, 23);
            this.ShowInvalid.TabIndex = 5;
            this.ShowInvalid.Text = "0";
            this.ShowInvalid.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ShowWarnings
            // 
            this.ShowWarnings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowWarnings.ForeColor = System.Drawing.Color.Black;
            this.ShowWarnings.Location = new System.Drawing.Point(208, 72);
            this.ShowWarnings.Name = "ShowWarnings";
            this.ShowWarnings.Size = new System.Drawing.Size(104, 23);
            this.ShowWarnings.TabIndex = 6;
            this.ShowWarnings.Text = "0";
            this.ShowWarnings.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ShowMapped
            // 
            this.ShowMapped.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ShowMapped.ForeColor = System.Drawing.Color.Black;
            this.ShowMapped.Location = new System.Drawing.Point(208, 120);
            this.ShowMapped.Name = "ShowMapped";
            this.ShowMapped.Size = new System.Drawing.Size(104, 23);
            this.ShowMapped.TabIndex = 7;
            this.ShowMapped.Text = "0";
            this.ShowMapped.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // WPrepareCrosswalk
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(762, 552);
            this.Name = "WPrepareCrosswalk";
            this.WarningsBox.ResumeLayout(false);
            this.WorkArea.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
