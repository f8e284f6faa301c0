/*
 * Loads the visible indicators for the current report target from the database, lets the user tick
 * them across nested tabs, and writes the ticks back when the wizard screen completes. The
 * constructor calls GetIndicators, which builds one Indicator per row into Indicators and hands
 * those same objects to the InnerTab pages, so every page holding an indicator sees the same
 * isSelected flag. Module pages also get an "All" checkbox on the All Indicators tab, and those
 * checkboxes are refreshed each time that tab paints. UpdateIndicatorCountDisplay recounts the
 * flags for the summary line, and CompleteScreen calls SaveIndicators.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Drawing;

namespace QUALANIX
{
	public class WSelectIndicators : GWizardScreen
	{
		/// <summary>
		/// Every Indicator loaded by GetIndicators, in query order. The tab pages hold references
		/// to these same objects, and both the count display and SaveIndicators read their
		/// isSelected flags.
		/// </summary>
		private System.Collections.ArrayList Indicators;
		/// <summary>
		/// Holds only the inner tabs created under the outer tab titled "By Module", each linked to
		/// an "All" checkbox. They are refreshed whenever the All Indicators tab paints.
		/// </summary>
		private System.Collections.ArrayList ModuleTabs ;
		private System.Windows.Forms.Button ClearAllBtn;
		public System.Windows.Forms.TabControl  MainTabControl;
		public System.Windows.Forms.TabPage AllIndicatorsTab;
		private System.Windows.Forms.Label LevelWarningLine1;
		private System.Windows.Forms.Label LevelWarningLine2;
		/// <summary>
		/// Where MakeAllCheckbox puts its next checkbox. Each call moves it down by allCbIncY, so
		/// the boxes land at Y 10, 40, 70 and so on.
		/// </summary>
		private Point nextAllCb = new Point(10,10);
		private int allCbIncY = 30;
		private System.Windows.Forms.Label ShowCounts;

		private System.ComponentModel.IContainer components;

		public WSelectIndicators()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Picks the help page by report target: Area gets the area help page, and any other
			// target gets the provider help page.
			helpPage = (@global.Target == Target.Area) ? Help.Select_Indicators_Area_Report_Wizard : 
				Help.Select_Indicators_Provider_Report_Wizard;
			// The Back button is shown only when the SkipWizardReportWelcome option is off.
			Buttons.BackBtn.Visible = !@global.options.SkipWizardReportWelcome;

			// Both lists must exist before GetIndicators fills them.
			Indicators = new ArrayList ();
			ModuleTabs = new ArrayList();

			GetIndicators();

			// The handlers are attached after the tabs are built. Painting the All Indicators tab
			// resyncs its checkboxes.
			AllIndicatorsTab.Paint += new PaintEventHandler(AllIndicatorsTab_Paint);

			ClearAllBtn.Click += new EventHandler (ClearAllBtn_Click);
		}

		public override void CompleteScreen ()
		{
			// Runs when the wizard leaves this screen and writes every indicator's current flag
			// back to the database.
			SaveIndicators ();
		}
		


		/// <summary>
		/// Runs two queries on one connection. The first loads each visible indicator for the
		/// current target into Indicators and into indHash, keyed by module text plus number
		/// (module "ABC" with number 7 gives "ABC7"). The second places those indicators on tabs;
		/// rows whose key is not in indHash are logged and skipped. An SqlException is shown along
		/// with the query text, and the finally block closes whatever is still open.
		/// </summary>
		public void GetIndicators() 
		{ 
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			SqlCommand command ;
			SqlDataReader reader = null;
			// This is the text the error handler shows. It is replaced only when the tab query is
			// built below, so an error in the first query reports this text.
			string sql = "not yet";

			Hashtable indHash = new Hashtable();
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();


				command  = new SqlCommand("SELECT indicators.module, indicator_number, target, " +
					"  name, "+
					"indicators.description, is_selected, modules.description " +
					" FROM INDICATORS " +
					" JOIN modules ON modules.module = indicators.module " +
					" WHERE is_visible = 'Y' AND target = " + 
					((@global.Target == Target.Provider) ? "'Provider'" : "'Area'") +
					" ORDER BY indicators.module, indicator_number " 
					, conn
					);

				reader = command.ExecuteReader();

				while (reader.Read()) 
				{ 
					int indicator_number  = reader.GetInt16 (reader.GetOrdinal("indicator_number"));
					string module = reader.GetString (reader.GetOrdinal("module"));
					string  ind_name = reader.GetString (reader.GetOrdinal("name"));
					string  ri_name = reader.GetString (reader.GetOrdinal("name"));
					string   target = reader.GetString (reader.GetOrdinal("target"));
					bool  isSelected = false;
					// A null is_selected counts as not selected, and only the exact value "Y"
					// selects.
					if (! reader.IsDBNull(5)) isSelected = reader["is_selected"].Equals("Y");
					string module_desc = reader.GetString(6);

					Indicator i = new Indicator (indicator_number, module, target, ind_name, ri_name,  isSelected);
					// Hashtable.Add throws on a repeated key, so each module and number pair must
					// be unique among the loaded rows.
					indHash.Add(module+indicator_number, i);
					Indicators.Add(i);
				}
				// The reader must be closed before a second command can run on the same
				// connection.
				reader.Close() ; reader = null;


				// now get indicator tabs

				sql = "SELECT  tb.level1, tb.level2, modules.module, " +
					"tb.indicator_number, modules.description " +
					" FROM indicator_tabs tb " +
					" JOIN modules ON modules.module = tb.module " +
					" JOIN indicators ind ON ind.module = tb.module AND ind.indicator_number = tb.indicator_number " +
					" WHERE ind.target = " + 
					((@global.Target == Target.Provider) ? "'Provider'" : "'Area'") +
					" ORDER BY 1,2,3,4 ";

				// Rows are ordered by level1, level2, module and number. Each level1 value, and
				// each level1/level2 pair, therefore forms one unbroken run of rows, which the
				// loop relies on when it starts new tabs.
				command  = new SqlCommand(sql, conn );
				reader = command.ExecuteReader();

				// These are the tabs being filled; a new one starts whenever the run of rows
				// changes.
				InnerTab curInnerTab = null;
				OuterTab curOuterTab = null;

				while (reader.Read()) 
				{ 
					string l1 = reader.GetString(0);
					string l2 = reader.GetString(1);
					string module = reader.GetString(2);
					int indicator_number = reader.GetInt16(3);
					string moduleDescription = reader.GetString(4);

					Indicator curInd = (Indicator) indHash [module + indicator_number];
					if (curInd == null)
					{
						@global.Logger.Log ("Lookup failed for indicator "+module + indicator_number);
						continue;
					}

					// A new outer tab starts when the level1 text changes.
					if (curOuterTab == null || ! l1.Equals(curOuterTab.tabtext)) 
						curOuterTab = new OuterTab(l1, MainTabControl);

					// A new inner tab starts when level2 changes, or when the outer tab has just
					// changed even if the level2 text is the same. For example, rows ("By
					// Module","Cardiac") then ("By Topic","Cardiac") give two "Cardiac" pages, one
					// under each outer tab.
					if (curInnerTab == null || 
						curInnerTab.Parent != curOuterTab.control || 
						! l2.Equals (curInnerTab.Text) )
					{
						curInnerTab = new InnerTab(l2, curOuterTab, this);
						// Only module pages get an "All" checkbox on the All Indicators tab and a
						// place in ModuleTabs.
						if (curOuterTab.tabtext.Equals("By Module"))
						{
							MakeAllCheckbox (curInnerTab, moduleDescription); // check / uncheck them all
							ModuleTabs.Add(curInnerTab); // to get updated when drawing
						}

					}
					curInnerTab.Add (curInd);
						
				}

				// Shows the count of indicators already marked selected in the database.
				UpdateIndicatorCountDisplay();
			}
			catch (SqlException e)
			{
				@global.Logger.ShowQuery("Getting indicators", sql);
				conn.Close();
				@global.Logger.ShowError(e);
			} 
			finally
			{
				if (reader != null && ! reader.IsClosed)
					reader.Close();
				if (conn != null && conn.State == System.Data.ConnectionState.Open)
					conn.Close();
			}
		}




		/// <summary>
		/// Adds one "All &lt;module description&gt;" checkbox to the All Indicators tab, below the
		/// previous one. It wires the checkbox's CheckedChanged to the inner tab's handler and
		/// stores the checkbox on that inner tab so the tab can update it.
		/// </summary>
		public void MakeAllCheckbox (InnerTab inner, String moduleDescription)
		{
			CheckBox cb= new System.Windows.Forms.CheckBox();
			cb.Text = "All " + moduleDescription;
			cb.Font = InnerTab.boldFont;
			cb.Location = nextAllCb;
			nextAllCb.Y += allCbIncY;
			cb.Parent = AllIndicatorsTab; //control being added to.
			cb.Size = new Size (  AllIndicatorsTab.Size.Width -  20 , 20);
			cb.Show();
			cb.CheckedChanged +=  new EventHandler (inner.OtherAllCheckChanged) ;
			inner.checkAllOnSelectAllTab = cb;
		}




		/// <summary>
		/// Counts selected indicators by target and writes the summary line. With 3 Area and 0
		/// Provider it shows "3  Area Level Indicators Selected"; 1 and 0 give "1  Area Level
		/// Indicator Selected"; 2 and 1 give "2  Area Level and 1  Provider Level Indicators
		/// Selected"; none gives "0 Indicators Selected". Targets other than "Area" and "Provider"
		/// are not counted.
		/// </summary>
		public void UpdateIndicatorCountDisplay()
		{
			int areaIndicators = 0, providerIndicators = 0;
			foreach (Indicator ind in Indicators)
				if (ind.isSelected && ind.target.Equals("Area"))
					areaIndicators ++;
				else if ( ind.isSelected && ind.target.Equals("Provider"))
					providerIndicators ++;
			string t = "";

			if (areaIndicators > 0) 
			{
				t += areaIndicators + "  Area Level ";
				if (providerIndicators > 0) 
					t += "and ";
			}

			if (providerIndicators > 0) 
				t += providerIndicators + "  Provider Level ";

			if (providerIndicators + areaIndicators == 0) 
				t+= "0 ";

			// The singular form is used only when the total is exactly 1.
			t += (providerIndicators + areaIndicators != 1) ? "Indicators Selected" : "Indicator Selected";

			ShowCounts.Text = t;

			// Both warning lines show only when each target has at least one selected indicator.
			LevelWarningLine1.Visible = (providerIndicators > 0 && areaIndicators > 0);
			LevelWarningLine2.Visible = (providerIndicators > 0 && areaIndicators > 0);
		}



		/// <summary>
		/// Writes each indicator's flag as 'Y' or 'N' through one parameterised UPDATE, reused with
		/// new parameter values for each indicator. The WHERE clause skips rows whose stored value
		/// already matches, so unchanged rows are not rewritten. The updates are not grouped: if
		/// one fails, earlier ones stay written, the rest are skipped, and the two global flags
		/// cover only the indicators reached.
		/// </summary>
		public void SaveIndicators()
		{
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				string sql = "UPDATE INDICATORS SET IS_SELECTED = @sel " + 
					" WHERE module = @mod AND indicator_number = @num " +
					" AND (is_selected is null OR is_selected <> @sel)";

				SqlParameter selPm = new SqlParameter ("@sel",SqlDbType.Char);
				SqlParameter modPm = new SqlParameter ("@mod",SqlDbType.VarChar, 3);
				SqlParameter numPm = new SqlParameter ("@num",SqlDbType.SmallInt);

				SqlCommand command  = new SqlCommand(sql, conn );
				command.Parameters.Add(selPm);
				command.Parameters.Add(modPm);
				command.Parameters.Add(numPm);

				// The flags are cleared first so they reflect only the current selection.
				@global.thereAreAreaIndicatorsSelected =false;
				@global.thereAreProviderIndicatorsSelected = false;

				foreach (Indicator ind in Indicators) 
				{
					if (ind.isSelected && ind.target.Equals("Area")) 
						@global.thereAreAreaIndicatorsSelected =true;
					if (ind.isSelected && ind.target.Equals("Provider")) 
						@global.thereAreProviderIndicatorsSelected =true;
					selPm.Value = ind.isSelected ? 'Y' : 'N';
					modPm.Value = ind.module;
					numPm.Value = ind.indicatorNumber;
					command.ExecuteNonQuery();
				}
			}
			catch (SqlException e)
			{
				@global.Logger.ShowError(e);
			}
			finally
			{
				if (conn != null && conn.State == System.Data.ConnectionState.Open)
					conn.Close();
			}
		}

		/// <summary>
		/// Calls updateSelectAll on every module tab so the All checkboxes follow the shared flags.
		/// </summary>
		private void fixChecksOnAllIndicatorsTab()
		{
			
			foreach (InnerTab tab in ModuleTabs)
			{
				tab.updateSelectAll();
			} 
		}

		/// <summary>
		/// Runs on every repaint of the All Indicators tab, so changes made on other tabs appear
		/// when the user returns to it.
		/// </summary>
		private void AllIndicatorsTab_Paint(object sender, PaintEventArgs e)
		{
			fixChecksOnAllIndicatorsTab();
		}


		/// <summary>
		/// Clears every shared flag and updates the count. It then refreshes only the visible page:
		/// either the All Indicators checkboxes, or the selected inner tab, by calling that tab's
		/// paint handler directly with null arguments.
		/// </summary>
		private void ClearAllBtn_Click (object sender, EventArgs e)
		{
			// clear all
			foreach (Indicator i in Indicators)
			{
				i.isSelected = false;
			}

			UpdateIndicatorCountDisplay();

			if (MainTabControl.SelectedTab == AllIndicatorsTab)
			{
				fixChecksOnAllIndicatorsTab();
			}
			else
			{
				try 
				{
					// The casts assume every other page is an OuterTab holding InnerTab pages. A
					// failed cast, or no selected inner tab, throws; that is shown as an error
					// after the flags have already been cleared.
					OuterTab curTab = (OuterTab) MainTabControl.SelectedTab;
					InnerTab curInner = (InnerTab) (curTab.control.SelectedTab);
					curInner.InnerTab_Paint (null, null);
				}
				catch (Exception ex)
				{
					@global.Logger.ShowError("Clear all indicators", ex);
				}
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit Dispose call, not from a
			// finalizer.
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent () {
			// WorkArea, Buttons, ProgressPanel and Banner come from the base screen. Layout is
			// suspended while the controls are added and sized, then resumed at the end.
			this.ClearAllBtn = new System.Windows.Forms.Button();
			this.ShowCounts = new System.Windows.Forms.Label();
			this.AllIndicatorsTab = new System.Windows.Forms.TabPage();
			this.MainTabControl = new System.Windows.Forms.TabControl();
			this.LevelWarningLine1 = new System.Windows.Forms.Label();
			this.LevelWarningLine2 = new System.Windows.Forms.Label();
			this.WorkArea.SuspendLayout();
			this.MainTabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.BackColor = System.Drawing.Color.Gainsboro;
			this.WorkArea.Controls.Add(this.LevelWarningLine1);
			this.WorkArea.Controls.Add(this.LevelWarningLine2);
			this.WorkArea.Controls.Add(this.ShowCounts);
			this.WorkArea.Controls.Add(this.ClearAllBtn);
			this.WorkArea.Controls.Add(this.MainTabControl);
			this.WorkArea.DockPadding.All = 46;
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(640, 576);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 624);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(778, 32);
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 1264);
			// 
			// Banner
			// 
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(1528, 46);
			// 
			// ClearAllBtn
			// 
			this.ClearAllBtn.Location = new System.Drawing.Point(416, 504);
			this.ClearAllBtn.Name = "ClearAllBtn";
			this.ClearAllBtn.TabIndex = 4;
			this.ClearAllBtn.Text = "Clear All";
			// 
			// ShowCounts
			// 
			this.ShowCounts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ShowCounts.Location = new System.Drawing.Point(32, 504);
			this.ShowCounts.Name = "ShowCounts";
			this.ShowCounts.Size = new System.Drawing.Size(368, 23);
			this.ShowCounts.TabIndex = 5;
			// This text is replaced by UpdateIndicatorCountDisplay when GetIndicators finishes
			// without a database error.
			this.ShowCounts.Text = "49 Area level and 43 Provider level Indicators Selected";
			this.ShowCounts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AllIndicatorsTab
			// 
			this.AllIndicatorsTab.BackColor = System.Drawing.Color.AliceBlue;
			this.AllIndicatorsTab.Location = new System.Drawing.Point(4, 25);
			this.AllIndicatorsTab.Name = "AllIndicatorsTab";
			this.AllIndicatorsTab.Size = new System.Drawing.Size(624, 467);
			this.AllIndicatorsTab.TabIndex = 0;
			this.AllIndicatorsTab.Text = "All Indicators";
			// 
			// MainTabControl
			// 
			this.MainTabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			// The All Indicators page is the only page added here. GetIndicators passes
			// MainTabControl to each OuterTab it creates.
			this.MainTabControl.Controls.Add(this.AllIndicatorsTab);
			this.MainTabControl.ItemSize = new System.Drawing.Size(72, 21);
			this.MainTabControl.Location = new System.Drawing.Point(0, 0);
			this.MainTabControl.Multiline = true;
			this.MainTabControl.Name = "MainTabControl";
			this.MainTabControl.SelectedIndex = 0;
			this.MainTabControl.Size = new System.Drawing.Size(632, 496);
			this.MainTabControl.TabIndex = 1;
			// 
			// LevelWarningLine1
			// 
			this.LevelWarningLine1.AutoSize = true;
			this.LevelWarningLine1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LevelWarningLine1.ForeColor = System.Drawing.Color.Red;
			this.LevelWarningLine1.Location = new System.Drawing.Point(24, 536);
			this.LevelWarningLine1.Name = "LevelWarningLine1";
			this.LevelWarningLine1.Size = new System.Drawing.Size(325, 17);
			this.LevelWarningLine1.TabIndex = 7;
			this.LevelWarningLine1.Text = "You have selected both Provider and Area level indicators.";
			this.LevelWarningLine1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LevelWarningLine2
			// 
			this.LevelWarningLine2.AutoSize = true;
			this.LevelWarningLine2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LevelWarningLine2.ForeColor = System.Drawing.Color.Red;
			this.LevelWarningLine2.Location = new System.Drawing.Point(24, 552);
			this.LevelWarningLine2.Name = "LevelWarningLine2";
			this.LevelWarningLine2.Size = new System.Drawing.Size(472, 17);
			this.LevelWarningLine2.TabIndex = 8;
			this.LevelWarningLine2.Text = "These will be split into separate reports.  You will select stratifiers separatel" +
				"y for each.";
			this.LevelWarningLine2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// WSelectIndicators
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(778, 656);
			this.Name = "WSelectIndicators";
			this.Text = "Select Indicators";
			this.WorkArea.ResumeLayout(false);
			this.MainTabControl.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
