/*
 * Shows the composite rows of the newest Provider report in a read-only grid. The constructor
 * binds the grid to GetComposites, which first reads that report's id and stratifier names. It
 * then builds a second query whose strata columns are headed with those names and fills a table
 * from report_data joined to composites. A SQL error is logged, and the table is returned as it
 * stands, possibly with no columns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Window opened by the report viewer's "Composites" button. It lists the composite measure
	/// rows of the newest Provider report: the composite, its name, the strata and the composite
	/// score, which the generator keeps in report_data.smoothed_rate.
	/// </summary>
	public class CompositeReport : Form
	{
		private System.Windows.Forms.DataGrid CompositeGrid;
		private System.Windows.Forms.Panel ButtonPanel;
		private System.Windows.Forms.Button CloseBtn;
		private System.ComponentModel.Container components = null;

		public CompositeReport()
		{
			InitializeComponent();
			CloseBtn.Click += new EventHandler(CloseBtn_Click);
			CompositeGrid.DataSource = GetComposites();
		}

		/// <summary>
		/// Reads the composite rows, with the strata headed by the report's stratifier names.
		/// </summary>
		private DataTable GetComposites()
		{
			DataTable table = new DataTable("Composites");
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			// The id breaks ties between reports with the same date_generated, so TOP 1 settles on
			// one report.
			string sql = "SELECT TOP 1 id, num_strats, strat_1_name, strat_2_name, strat_3_name, strat_4_name, strat_5_name, " +
				"strat_6_name, strat_7_name, strat_8_name, strat_9_name, strat_10_name " +
				"FROM report_list WHERE target = 'Provider' ORDER BY date_generated DESC, id DESC";
			try
			{
				conn.Open();
				int reportId;
				string strats = "";
				SqlDataReader dr = new SqlCommand(sql, conn).ExecuteReader();
				// With no Provider report, the grid gets an empty table with no columns.
				if (!dr.Read())
				{
					dr.Close();
					@global.Logger.Log("There is no Provider report with composites");
					return table;
				}
				reportId = dr.GetInt32(0);
				int numStrats = dr.GetInt16(1);
				// Only strat_1_name to strat_10_name are selected, hence the cap at 10. Stratifier
				// i's name is at ordinal 1 + i; for example, strat_3_name is read at 4.
				for (int i = 1; i <= numStrats && i <= 10; i++)
				{
					string name = dr.IsDBNull(1 + i) ? "Stratifier " + i : dr.GetString(1 + i);
					// Doubling "]" keeps a name such as "Age [yrs]" a valid bracketed alias. Each
					// entry ends with a comma, so the list fits between [Name] and the score
					// column.
					strats += " rd.strat" + i + " AS [" + name.Replace("]", "]]") + "],";
				}
				// The reader must be closed before the same connection runs the adapter's command.
				dr.Close();

				sql = "SELECT comp.short_name AS [Composite], comp.name AS [Name]," + strats +
					" rd.smoothed_rate AS [Composite Score] " +
					" FROM report_data rd JOIN composites comp ON comp.id = rd.composite_id " +
					" WHERE rd.report_id = @report_id ORDER BY rd.sort_order";
				SqlCommand cmd = new SqlCommand(sql, conn);
				cmd.Parameters.AddWithValue("@report_id", reportId);
				new SqlDataAdapter(cmd).Fill(table);
			}
			catch (SqlException e)
			{
				@global.Logger.ShowSQLError(sql, e);
			}
			finally
			{
				if (conn.State == ConnectionState.Open)
					conn.Close();
			}
			return table;
		}

		private void CloseBtn_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.CompositeGrid = new System.Windows.Forms.DataGrid();
			this.ButtonPanel = new System.Windows.Forms.Panel();
			this.CloseBtn = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.CompositeGrid)).BeginInit();
			this.ButtonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// CompositeGrid
			// 
			this.CompositeGrid.CaptionText = "Composite Measures";
			this.CompositeGrid.DataMember = "";
			this.CompositeGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CompositeGrid.Name = "CompositeGrid";
			this.CompositeGrid.ReadOnly = true;
			this.CompositeGrid.TabIndex = 0;
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.Add(this.CloseBtn);
			this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Size = new System.Drawing.Size(640, 40);
			// 
			// CloseBtn
			// 
			this.CloseBtn.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
			this.CloseBtn.Location = new System.Drawing.Point(552, 8);
			this.CloseBtn.Name = "CloseBtn";
			this.CloseBtn.TabIndex = 1;
			this.CloseBtn.Text = "Close";
			// 
			// CompositeReport
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(this.CompositeGrid);
			this.Controls.Add(this.ButtonPanel);
			this.Name = "CompositeReport";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Composite Measures";
			((System.ComponentModel.ISupportInitialize)(this.CompositeGrid)).EndInit();
			this.ButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
