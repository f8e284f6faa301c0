/*
 * Builds the read-only Data Mapping Quick Check report, which shows how input-file columns in
 * stage_columns line up with the QI variables in dataset_columns. ShowReport runs on one
 * connection. It prints captions, then runs four scalar queries for the summary totals, then
 * streams a left join to list each non-calculated QI variable next to its input column or an error
 * or warning. @global.CurrentMapping.Use3MGrouper chooses which flag column counts as "required",
 * in both the totals and the list. If a required variable has no input column, the wizard's Next
 * button is disabled.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Summary description for WCheckColumnsReport.
	/// </summary>
	public class WCheckColumnsReport : GDataQualityReport
	{
		/// <summary>
		/// InitializeComponent runs first so the designer values are set before the help page and
		/// the default save filename are assigned.
		/// </summary>
		public WCheckColumnsReport():base()
		{
			InitializeComponent();
			this.helpPage = Help.Data_Mapping_Quick_Check;
			this.DefaultFilename = "qi_column_mapping";
		}

		// Shows the unassigned columns
		protected override void ShowReport()
		{
			SqlCommand comm;
			SqlDataReader dr = null;
			SqlConnection conn = null;

			try{
				// Get variables from stage database to extract other data from
				conn = new SqlConnection(QUALANIX.@global.ExtractStringFromSS (QUALANIX.@global.dbSecureConnString));
				conn.Open();
				
				// Two tab stops so each "label\tvalue" summary line lines up in two columns.
				ReportBox.SelectionTabs = (new int[] {5, 300}) ;
				Section("Summary of Variables");
				PageCaption("This report summarizes the Data Mapping between the input file and the QI Dataset that you assigned on the previous screen. Certain variables are required to continue with the data analysis. See the Host User Guide for more detailed information.               \n\nValues for Present on Admission (POA) will be automatically mapped as follows:", 500);
				PageCaptionDetail("     ‘Y’ or ‘W’ map to ‘1’ (Present);\t\t\t\t\t\t\t\t\t\n     ‘N’, ‘U’,  ‘E’, ,‘1’, ‘0’ or blank value map to ‘0’ (Not Present);\t", 200);
				PageCaption("See the QUALANIX QI Software Documentation for details.\n", 100);
				
				// Number Values
				int numInputVars = 0;
				int numMappedVars = 0;
				int numUnusedVars =0;
				int numUnmappedRequired = 0;
				int numUnmappedWarnings = 0;
				
				// Count total number of variables in stage file.
				comm = new SqlCommand("SELECT COUNT(*) FROM stage_columns" , conn);
				numInputVars = (int) comm.ExecuteScalar();
				
				// Count total number of variables used from stage() file
				comm = new SqlCommand(
					"SELECT COUNT(*) FROM stage_columns WHERE target_column IS NOT NULL" , conn);
				// The unused count is derived from these two totals rather than queried: 40 input
				// columns with 32 mapped gives 8 unused.
				numMappedVars = (int) comm.ExecuteScalar();
				
				// Count total number of columns that are excluded from process
				numUnusedVars = numInputVars - numMappedVars;
				
				// Count number required that were not found.
				String requiredSql = "SELECT COUNT(*) FROM dataset_columns dc WHERE NOT EXISTS(SELECT * FROM stage_columns sc " + 
					" WHERE sc.target_column = dc.target_column) ";
				// The flag filter is appended after the NOT EXISTS clause, so it filters
				// dataset_columns rows, not the subquery. The same flag column is chosen again for
				// the detail query below.
				if (@global.CurrentMapping.Use3MGrouper)
				{
					requiredSql += " AND aprdrg_required = 'Y'";
				}
				else
				{
					requiredSql += " AND is_required = 'Y'";
				}
				comm = new SqlCommand(requiredSql, conn);
  				numUnmappedRequired = (int) comm.ExecuteScalar();
				
				// Count number not required that were not found
				String cmd = "SELECT COUNT(*) FROM dataset_columns dc " +
					"WHERE dc.warning_msg IS NOT NULL AND dc.warning_msg <> '' " +
					" AND NOT EXISTS(SELECT * FROM stage_columns sc " + 
					" WHERE sc.target_column = dc.target_column) " + 
					" AND dc.source <> 'CALCULATED'";

				comm = new SqlCommand(cmd, conn);
				// Counts only unmapped, non-calculated variables that carry a non-empty
				// warning_msg; unmapped variables without a message add nothing here.
				numUnmappedWarnings = (int) comm.ExecuteScalar();
				
				// Outputs to Report
					Data("\tVariables in Input File:\t" + numInputVars + "\n");
					Data("\tInput Variables Mapped to QI Variables:\t" + numMappedVars + "\n");
					Data("\tUnused Input Variables:\t" + numUnusedVars + "\n");
				
					// A nonzero count is written with Err styling so it stands out from the plain
					// Data lines.
					if (numUnmappedRequired > 0) {
						Err("\tUnmapped Required QI Variables:\t" + numUnmappedRequired + "\n");
					} else {
					Data("\tUnmapped Required QI Variables:\t0\n");
					}
					Data("\tUnmapped QI Variable Warnings:\t" + numUnmappedWarnings + "\n");

// Detailed Lists
				
				bool qi_err = false;
				// Three tab stops for the detail columns: QI variable, input variable, message.
				ReportBox.SelectionTabs = (new int[] {5, 220, 350}) ;
				
				this.Section("\nVariables");
				this.Bold("QI Variable\tInput Variable(column #)\n");
				
				// The reader below reads these columns by position (0–5), so any change to the
				// SELECT order must update those indexes. The left outer join keeps unmapped QI
				// variables, with null sc fields.
				cmd = "SELECT  " + 				// Columns
					"ds.target_column, " +		// 0
					(@global.CurrentMapping.Use3MGrouper ? "ds.aprdrg_required, " : "ds.is_required, ") +		//1, as counted above
					"sc.column_heading, " + 	//2
					"sc.column_number,  " +		// 3
					"ds.target_type, " +		// 4
					"ds.warning_msg " +			//5
					"FROM dataset_columns ds " + 
					"LEFT OUTER JOIN stage_columns sc " +
					" ON sc.target_column = ds.target_column " +
					"WHERE source <> 'CALCULATED' " +
					"ORDER BY ds.sort_order";
				
				comm = new SqlCommand(cmd, conn);
				dr = comm.ExecuteReader();
				string targetCol;
				string required;
				string outData;
				while (dr.Read())
				{
					// Direct casts expect non-null values in columns 0 and 1. A DBNull raises
					// InvalidCastException, which leaves ShowReport because only SqlException is
					// caught.
					targetCol = (string)dr[0];
					required = (string)dr[1];
					outData = "\t" + targetCol + "\t";

					// Both stage fields being null means no stage column points at this QI
					// variable.
					if (dr.IsDBNull(2) && dr.IsDBNull(3))
					{
						
						// Compares with uppercase "Y" only. Only a required miss sets qi_err;
						// other misses become warnings.
						if(required.Equals("Y"))
						{
							Err(outData + "No Input Variable\tNo analysis can be performed\n");
							qi_err = true;
						}
						else
						{
							if(!dr.IsDBNull(5))
								Warn(outData + "No Input Variable\t" + dr.GetString(5) + "\n");
							else
								Warn(outData + "No Input Variable\n");
						}
					}
					else	//Not NULL
					{
						// A mapped row prints as heading plus column number, e.g. "AGE (3)".
						Data(outData + dr[2] + " (" + dr[3] + ")\n");
					}		
				}		
				dr.Close();
				// Checked only after all rows are written, so every problem is listed before Next
				// is disabled.
				if (qi_err == true)
				{
					this.Buttons.DisableNext("The QI Wizard cannot continue until all the required QI variables have an input variable assigned.\n\n" 
						+ "Please click Back and correct the errors " 
						+ " in the Data Mapper screen.");
				}
			}			
			catch(System.Data.SqlClient.SqlException sqlEx)
			{
				// The report stays as far as it got. On this path the reader is not closed here,
				// but the connection is closed in finally.
				QUALANIX.@global.Logger.ShowError(sqlEx);   
			}
			finally
			{
				if (conn != null && conn.State == ConnectionState.Open) {
					conn.Close();
				}
			}
		}
	
			
		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout for the report form: control names, sizes and the window caption.
		/// </summary>
		private void InitializeComponent () {
			this.ReportBox.Name = "ReportBox";
			this.WorkArea.DockPadding.All = 46;
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(712, 554);
			this.Buttons.Name = "Buttons";
			this.ProgressPanel.Name = "ProgressPanel";
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(1504, 46);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(858, 632);
			this.Name = "WCheckColumnsReport";
			this.Text = "Data Mapping Quick Check";
		}
		#endregion
	}
}
