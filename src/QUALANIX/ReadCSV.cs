using System;
using System.Collections;
using System.IO;
using System.Text;

namespace QUALANIX
{
	/// <summary>
	/// Reads a delimited text file (.csv, .txt). Fields are split on global.options.TextSeparator;
	/// when the mapping says strings are quote delimited, a field may be enclosed in double quotes,
	/// with the separator taken literally inside them and "" standing for one quote.
	/// </summary>
	public class ReadCSV : CFileReader
	{
		public ReadCSV(string filename, Mapping mapping, FileReaderScreen screen)
			: base(filename, mapping, screen)
		{
			// The heading row, if any, is row 1; the screens skip it.
			screen.SkipFirstRow = mapping.firstRowIsColumnHeadings;
		}

		/// <summary>
		/// Returns the fields of the first line (at most MAXCOLS), or null if the file cannot be
		/// read or is empty.
		/// </summary>
		public override string[] ReadColumnNamesFromFile()
		{
			try
			{
				using (StreamReader sr = OpenFile())
				{
					string line = sr.ReadLine();
					if (line == null)
					{
						global.Logger.Log("Unable to read the first row of " + filename);
						return null;
					}
					string[] fields = SplitLine(line);
					if (fields.Length > global.MAXCOLS)
					{
						string[] results = new string[global.MAXCOLS];
						Array.Copy(fields, results, global.MAXCOLS);
						return results;
					}
					return fields;
				}
			}
			catch (IOException e)
			{
				global.Logger.ShowError("Reading the column names of " + filename, e);
				return null;
			}
		}

		/// <summary>
		/// Gives every line of the file to the screen. Stops early when cancelled or after the
		/// screen's maxRowsToRead rows (0 = no limit).
		/// </summary>
		public override bool LoopThroughFile()
		{
			try
			{
				FileInfo fileInfo = new FileInfo(filename);
				screen.SetFileSize(fileInfo.Length / 1024);

				using (StreamReader sr = OpenFile())
				{
					string line;
					while (!CancelPressed && (screen.maxRowsToRead <= 0 || rowsRead < screen.maxRowsToRead)
						&& (line = sr.ReadLine()) != null)
					{
						++rowsRead;
						if (rowsRead % 100 == 1)
						{
							if (rowsRead % 300 == 1)
							{
								screen.Spin();
								screen.UpdateStatsDisplay(rowsRead);
							}
							screen.SetRecordsRead(rowsRead);
						}

						string[] results = SplitLine(line);
						int valuesFound = 0;
						for (int i = 0; i < results.Length; i++)
						{
							// As in the Excel reader, an empty field or a lone "." is a missing value.
							if (results[i].Length == 0 || results[i].Equals("."))
								results[i] = null;
							else
								valuesFound++;
						}

						// A line with no values is counted but not handed on.
						if (valuesFound > 0)
							screen.ProcessRow(rowsRead, results, results.Length);
						else
							screen.emptyRowsRead++;
					}
				}

				screen.FinishWithFile();
				screen.SetRecordsRead(rowsRead);
				screen.UpdateStatsDisplay(rowsRead);
				return true;
			}
			catch (IOException e)
			{
				global.Logger.ShowError("Reading " + filename, e);
				return false;
			}
		}

		private StreamReader OpenFile()
		{
			return new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
		}

		/// <summary>
		/// Splits one line into its fields. Without quote delimiting, quotes are kept as data.
		/// </summary>
		private string[] SplitLine(string line)
		{
			char sep = global.options.TextSeparator;
			if (!mapping.quoteDelimitedStrings)
				return line.Split(sep);

			ArrayList fields = new ArrayList();
			StringBuilder field = new StringBuilder();
			bool inQuotes = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (inQuotes)
				{
					if (c == '"')
					{
						// A doubled quote inside a quoted field is one quote character.
						if (i + 1 < line.Length && line[i + 1] == '"')
						{
							field.Append('"');
							i++;
						}
						else
							inQuotes = false;
					}
					else
						field.Append(c);
				}
				else if (c == '"')
					inQuotes = true;
				else if (c == sep)
				{
					fields.Add(field.ToString());
					field.Length = 0;
				}
				else
					field.Append(c);
			}
			fields.Add(field.ToString());
			return (string[])fields.ToArray(typeof(string));
		}
	}
}
