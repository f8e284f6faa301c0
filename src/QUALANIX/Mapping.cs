using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace QUALANIX
{
	/// <summary>
	/// The input file options and, when loaded from or saved to a .qim mapping file, the column
	/// assignments (input column to QI variable) and the value crosswalk (input value to
	/// dataset_value_id) of a data load.
	/// 
	/// A .qim file is text, one "KEY:value" line each:
	///		QIMVERSION:5.0
	///		MAPPINGTYPE:ByName | ByPosition
	///		FILETYPE:CommaSeparatedText | Excel | MSAccess
	///		QUOTEDELIMITEDSTRINGS:True | False
	///		FIRSTROWISCOLUMNHEADINGS:True | False
	///		EXCELSHEETNAME:sheet (may be empty)
	///		ACCESSTABLENAME:table (may be empty)
	///		USE3MGROUPER:True | False
	///		COLUMN:column number or heading:target column		(one per mapped column)
	///		VALUE:target column:dataset_value_id[:input value]	(no third field = missing value)
	/// A heading therefore cannot hold a colon (see ColumnsContainUnmappableCharacters); an input
	/// value may.
	/// </summary>
	public class Mapping
	{
		public const string CurrentQimVersion = "5.0";

		public MappingType MappingType = MappingType.ByPosition;
		public FileType FileType = FileType.Error;
		public bool quoteDelimitedStrings = false;
		public bool firstRowIsColumnHeadings = true;
		public string ExcelSheetName = null;
		public string AccessTableName = null;
		public bool Use3MGrouper = false;
		public string qimversion = null;

		private bool isValid = false;
		private ArrayList columnKeys = new ArrayList();		// column number or heading, as text
		private ArrayList columnTargets = new ArrayList();
		private ArrayList valueTargets = new ArrayList();
		private ArrayList valueIds = new ArrayList();
		private ArrayList values = new ArrayList();			// null = missing value

		/// <summary>
		/// A blank mapping: not valid, so nothing is predefined.
		/// </summary>
		public Mapping()
		{
		}

		/// <summary>
		/// Loads a .qim file. A file that cannot be read leaves the mapping not valid.
		/// </summary>
		public Mapping(string qimFilename)
		{
			try
			{
				using (StreamReader sr = new StreamReader(qimFilename))
				{
					string line;
					while ((line = sr.ReadLine()) != null)
					{
						int colon = line.IndexOf(':');
						if (colon < 0)
							continue;
						string key = line.Substring(0, colon).Trim().ToUpper();
						string val = line.Substring(colon + 1);
						switch (key)
						{
							case "QIMVERSION": qimversion = val.Trim(); break;
							case "MAPPINGTYPE": MappingType = (MappingType)Enum.Parse(typeof(MappingType), val.Trim()); break;
							case "FILETYPE": FileType = (FileType)Enum.Parse(typeof(FileType), val.Trim()); break;
							case "QUOTEDELIMITEDSTRINGS": quoteDelimitedStrings = bool.Parse(val.Trim()); break;
							case "FIRSTROWISCOLUMNHEADINGS": firstRowIsColumnHeadings = bool.Parse(val.Trim()); break;
							case "EXCELSHEETNAME": ExcelSheetName = (val.Length > 0) ? val : null; break;
							case "ACCESSTABLENAME": AccessTableName = (val.Length > 0) ? val : null; break;
							case "USE3MGROUPER": Use3MGrouper = bool.Parse(val.Trim()); break;
							case "COLUMN":
								string[] c = val.Split(new char[] { ':' }, 2);
								columnKeys.Add(c[0]);
								columnTargets.Add(c[1]);
								break;
							case "VALUE":
								string[] v = val.Split(new char[] { ':' }, 3);
								valueTargets.Add(v[0]);
								valueIds.Add(short.Parse(v[1]));
								values.Add(v.Length > 2 ? v[2] : null);
								break;
							default:
								break;
						}
					}
				}
				isValid = CurrentQimVersion.Equals(qimversion);
				global.Logger.Log("Read mapping file " + qimFilename + ": version " + qimversion + ", " +
					columnKeys.Count + " columns, " + values.Count + " values");
			}
			catch (Exception e)
			{
				global.Logger.ShowError("Reading mapping file " + qimFilename, e);
				isValid = false;
			}
		}

		/// <summary>
		/// True when the mapping was read from a mapping file of this version.
		/// </summary>
		public bool IsValid
		{
			get { return isValid; }
		}

		/// <summary>
		/// The file type by extension: .csv and .txt, .xls and .xlsx, .mdb and .accdb; Error
		/// for anything else.
		/// </summary>
		public static FileType GetFileType(string filename)
		{
			if (filename == null)
				return FileType.Error;
			string ext;
			try
			{
				ext = Path.GetExtension(filename.Trim()).ToLower();
			}
			catch (ArgumentException)
			{
				return FileType.Error;
			}
			switch (ext)
			{
				case ".csv":
				case ".txt":
					return FileType.CommaSeparatedText;
				case ".xls":
				case ".xlsx":
					return FileType.Excel;
				case ".mdb":
				case ".accdb":
					return FileType.MSAccess;
				default:
					return FileType.Error;
			}
		}

		/// <summary>
		/// A By Position mapping cannot be used for an Access table.
		/// </summary>
		public bool IsValidForFile(string inputFilename)
		{
			if (!IsValid)
				return false;
			return !(MappingType == MappingType.ByPosition && GetFileType(inputFilename) == FileType.MSAccess);
		}

		/// <summary>
		/// Number of input columns the mapping covers: the highest column number By Position, the
		/// number of mapped headings By Name.
		/// </summary>
		public int NumCols()
		{
			if (MappingType == MappingType.ByName)
				return columnKeys.Count;
			int max = 0;
			foreach (string k in columnKeys)
			{
				int n;
				if (int.TryParse(k, out n) && n > max)
					max = n;
			}
			return max;
		}

		/// <summary>
		/// The worksheet or table read, null for a text file.
		/// </summary>
		public string GetInputFileTable()
		{
			if (FileType == FileType.Excel)
				return ExcelSheetName;
			if (FileType == FileType.MSAccess)
				return AccessTableName;
			return null;
		}

		/// <summary>
		/// Writes the mapping's column assignments into stage_columns.target_column, matching by
		/// column number or by heading. Only QI variables read from the file are assigned.
		/// </summary>
		public bool MatchColumnMappingWithColumnsInDatabase(SqlConnection conn)
		{
			try
			{
				string sql = "UPDATE stage_columns SET target_column = @target_column WHERE " +
					(MappingType == MappingType.ByPosition
						? "column_number = @key "
						: "rtrim(ltrim(upper(column_heading))) = rtrim(ltrim(upper(@key))) ") +
					" AND EXISTS (SELECT 1 FROM dataset_columns WHERE target_column = @target_column AND source = 'FILE')";
				SqlCommand cmd = new SqlCommand(sql, conn);
				SqlParameter pTarget = new SqlParameter("@target_column", SqlDbType.VarChar, 50);
				SqlParameter pKey = (MappingType == MappingType.ByPosition)
					? new SqlParameter("@key", SqlDbType.SmallInt)
					: new SqlParameter("@key", SqlDbType.VarChar, 100);
				cmd.Parameters.Add(pTarget);
				cmd.Parameters.Add(pKey);

				int matched = 0;
				for (int i = 0; i < columnKeys.Count; i++)
				{
					pTarget.Value = columnTargets[i];
					if (MappingType == MappingType.ByPosition)
						pKey.Value = short.Parse((string)columnKeys[i]);
					else
						pKey.Value = columnKeys[i];
					int rows = cmd.ExecuteNonQuery();
					if (rows == 0)
						global.Logger.ShowWarning("Mapping file: no input column '" + columnKeys[i] + "' for " + columnTargets[i]);
					matched += rows;
				}
				global.Logger.Log("Mapping file matched " + matched + " of " + columnKeys.Count + " columns");
				return true;
			}
			catch (Exception e)
			{
				global.Logger.ShowError("Matching the mapping file's columns", e);
				return false;
			}
		}

		/// <summary>
		/// Applies the mapping's value crosswalk to stage_values: values already staged get the
		/// mapping's dataset_value_id; when nothing is staged (the file was not scanned), the
		/// crosswalk's values are inserted.
		/// </summary>
		public bool MergeValuesMapInWithDatabase(SqlConnection conn)
		{
			try
			{
				SqlCommand countCmd = new SqlCommand("SELECT COUNT(*) FROM stage_values", conn);
				bool insert = ((int)countCmd.ExecuteScalar()) == 0;

				SqlCommand cmd = new SqlCommand(insert
					? "INSERT INTO stage_values (target_column, value, num_occurrences, dataset_value_id) " +
						"VALUES (@target_column, @value, 0, @dataset_value_id)"
					: "UPDATE stage_values SET dataset_value_id = @dataset_value_id WHERE target_column = @target_column " +
						"AND (value = @value OR value IS NULL AND @value IS NULL)", conn);
				SqlParameter pTarget = new SqlParameter("@target_column", SqlDbType.VarChar, 50);
				SqlParameter pValue = new SqlParameter("@value", SqlDbType.VarChar, 100);
				SqlParameter pId = new SqlParameter("@dataset_value_id", SqlDbType.SmallInt);
				cmd.Parameters.Add(pTarget);
				cmd.Parameters.Add(pValue);
				cmd.Parameters.Add(pId);

				for (int i = 0; i < values.Count; i++)
				{
					pTarget.Value = valueTargets[i];
					pValue.Value = (values[i] == null) ? (object)DBNull.Value : values[i];
					pId.Value = valueIds[i];
					cmd.ExecuteNonQuery();
				}
				return true;
			}
			catch (Exception e)
			{
				global.Logger.ShowError("Merging the mapping file's values", e);
				return false;
			}
		}

		/// <summary>
		/// True if a mapped input column's heading holds a colon, which a By Name mapping file
		/// cannot store.
		/// </summary>
		public bool ColumnsContainUnmappableCharacters(SqlConnection conn)
		{
			SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM stage_columns " +
				"WHERE target_column IS NOT NULL AND column_heading LIKE '%:%'", conn);
			return ((int)cmd.ExecuteScalar()) > 0;
		}

		/// <summary>
		/// Writes the mapping file: the options above, the column assignments of stage_columns
		/// and the crosswalk of stage_values. The mapping then holds what was written.
		/// </summary>
		public void SaveMapping(string qimFilename, SqlConnection conn)
		{
			try
			{
				columnKeys.Clear();
				columnTargets.Clear();
				SqlCommand cmd = new SqlCommand("SELECT column_number, column_heading, target_column FROM stage_columns " +
					"WHERE target_column IS NOT NULL ORDER BY column_number", conn);
				SqlDataReader dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					if (MappingType == MappingType.ByPosition)
						columnKeys.Add(dr.GetInt16(0).ToString());
					else if (!dr.IsDBNull(1))
						columnKeys.Add(dr.GetString(1));
					else
					{
						global.Logger.ShowWarning("Column " + dr.GetInt16(0) + " has no heading and is left out of the mapping file");
						continue;
					}
					columnTargets.Add(dr.GetString(2));
				}
				dr.Close();

				valueTargets.Clear();
				valueIds.Clear();
				values.Clear();
				cmd = new SqlCommand("SELECT target_column, value, dataset_value_id FROM stage_values " +
					"WHERE dataset_value_id IS NOT NULL ORDER BY target_column, value", conn);
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					valueTargets.Add(dr.GetString(0));
					values.Add(dr.IsDBNull(1) ? null : dr.GetString(1));
					valueIds.Add(dr.GetInt16(2));
				}
				dr.Close();

				qimversion = CurrentQimVersion;
				using (StreamWriter wr = new StreamWriter(qimFilename, false))
				{
					wr.WriteLine("QIMVERSION:" + qimversion);
					wr.WriteLine("MAPPINGTYPE:" + MappingType);
					wr.WriteLine("FILETYPE:" + FileType);
					wr.WriteLine("QUOTEDELIMITEDSTRINGS:" + quoteDelimitedStrings);
					wr.WriteLine("FIRSTROWISCOLUMNHEADINGS:" + firstRowIsColumnHeadings);
					wr.WriteLine("EXCELSHEETNAME:" + ExcelSheetName);
					wr.WriteLine("ACCESSTABLENAME:" + AccessTableName);
					wr.WriteLine("USE3MGROUPER:" + Use3MGrouper);
					for (int i = 0; i < columnKeys.Count; i++)
						wr.WriteLine("COLUMN:" + columnKeys[i] + ":" + columnTargets[i]);
					for (int i = 0; i < values.Count; i++)
						wr.WriteLine("VALUE:" + valueTargets[i] + ":" + valueIds[i] + (values[i] == null ? "" : ":" + values[i]));
				}
				isValid = true;
			}
			catch (Exception e)
			{
				global.Logger.ShowError("Saving mapping file " + qimFilename, e);
			}
		}
	}
}
