/*
 * Writes a help page listing every indicator marked is_selected = 'Y' in the database, grouped
 * under one header per target. ShowHelp reads the rows ordered by target, module and number and
 * writes them out through the inherited Header, Section and BodyText. A SqlException is shown
 * through the logger rather than thrown.
 */
using System;

using System.Data.SqlClient;

namespace QUALANIX
{
	/// <summary>
	/// Help window listing the selected indicators with their descriptions.
	/// </summary>
	public class HelpIndicatorList : HelpWindow
	{
		public HelpIndicatorList()
		{
		}

		protected override void ShowHelp()
		{
			SqlConnection con = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
			SqlDataReader reader = null;
			try
			{
				con.Open();

				string cmd = @"SELECT module, indicator_number, name, description, target FROM indicators 
 WHERE is_selected = 'Y' ORDER BY target, module, indicator_number";
				SqlCommand sCmd = new SqlCommand(cmd,con);
				reader = sCmd.ExecuteReader();

				// Seeded with "first" so the first target gets its header without a blank line
				// before it. Because the rows arrive sorted by target, each target's header is
				// written once.
				String oldType = "first";
				while(reader.Read())
				{
					String module_name = reader.GetString(0);
					// GetInt16 expects indicator_number to be a smallint column.
					int indicator_number = reader.GetInt16(1);
					String indName = reader.GetString(2);
					String desc = reader.GetString(3);
					String target = reader.GetString(4);
					if(!oldType.Equals(target))
					{
						if(!oldType.Equals("first"))
							BodyText("\n");
						
						Header(target + " Indicators");

						oldType = target;
					}
					Section(module_name + " " + indicator_number + " " + indName);
					BodyText(desc + "\n");
				}
				con.Close();
			}
			catch(SqlException se)
			{
				global.Logger.ShowError(se);
			}
			finally
			{
				try
				{
					if((reader != null) && !reader.IsClosed)
						reader.Close();
					con.Close();
				}
				catch(Exception e)
				{
					global.Logger.ShowError(e);
				}
			}

		}
	}
}
