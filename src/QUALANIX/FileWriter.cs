using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;

namespace QUALANIX
{
	/// <summary>
	/// Writes query results to comma separated files, as the report viewer exports them.
	/// </summary>
	public static class FileWriter
	{
		/// <summary>
		/// Writes headerLines one per line, then one line per row of query, to filename (an existing
		/// file is overwritten). NULL is written as an empty field; a field holding a comma, a
		/// quote or a line break is quoted. Numbers are written with a decimal point whatever the
		/// locale. The connection is opened if needed and then left as it was found.
		/// </summary>
		public static void WriteFileFromQuery(SqlConnection conn, string query, ArrayList headerLines, string filename)
		{
			bool opened = false;
			SqlDataReader rdr = null;
			StreamWriter wr = null;
			int rows = 0;
			try
			{
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
					opened = true;
				}

				wr = new StreamWriter(filename, false);
				foreach (object line in headerLines)
					wr.WriteLine(line);

				SqlCommand cmd = new SqlCommand(query, conn);
				cmd.CommandTimeout = @global.options.QueryLongTimeout;
				rdr = cmd.ExecuteReader();
				string[] fields = new string[rdr.FieldCount];
				while (rdr.Read())
				{
					for (int i = 0; i < fields.Length; i++)
						fields[i] = rdr.IsDBNull(i) ? "" : CsvField(Convert.ToString(rdr.GetValue(i), CultureInfo.InvariantCulture));
					wr.WriteLine(String.Join(",", fields));
					rows++;
				}
				@global.Logger.Log(rows + " rows written to " + filename);
			}
			catch (SqlException e)
			{
				@global.Logger.ShowSQLError(query, e);
			}
			catch (IOException e)
			{
				@global.Logger.ShowError("Writing " + filename, e);
			}
			catch (UnauthorizedAccessException e)
			{
				@global.Logger.ShowError("Writing " + filename, e);
			}
			finally
			{
				if (rdr != null)
					rdr.Close();
				if (wr != null)
					wr.Close();
				if (opened)
					conn.Close();
			}
		}

		private static string CsvField(string s)
		{
			if (s.IndexOfAny(new char[] {',', '"', '\n', '\r'}) < 0)
				return s;
			return "\"" + s.Replace("\"", "\"\"") + "\"";
		}
	}
}
