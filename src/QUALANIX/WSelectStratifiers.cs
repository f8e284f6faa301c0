/*
 * Lets the user arrange the stratifiers available for the current report target into ordered
 * groups, and saves those groups when the wizard screen completes. The constructor fixes target,
 * then uses one connection for two steps. GetStrats places a draggable SSStratifier per available
 * row on StratsPanel and records it in AllStrats by its text. GetStratGroups rebuilds the saved
 * groups as SSStratifierSet controls on StratGroupsPanel; if there are none, one empty set is
 * added. Dropping a grouped stratifier on StratsPanel removes it from its set. CompleteScreen
 * calls SaveStrats, which maps names back to ids through AllStrats; the order of Sets decides both
 * display order and saved group numbers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Data.SqlClient;
using System.Data;


namespace QUALANIX
{
	public class WSelectStratifiers : GWizardScreen
	{
		private Label StratsHeader;
		private System.Windows.Forms.Panel StratGroupsPanel;
		private System.ComponentModel.IContainer components; 
		/// <summary>
		/// Top-left position of the first set; ArrangeSets stacks the rest below it.
		/// </summary>
		private Point FirstSetLocation = new Point (10,10);
		private System.Windows.Forms.Panel StratsPanel;
		private System.Windows.Forms.Label StratsGroupInstructions;
		/// <summary>
		/// SSStratifierSet controls in display order. ArrangeSets and SaveStrats both walk the list
		/// in this order.
		/// </summary>
		ArrayList Sets;
		private System.Windows.Forms.Label WindowTitleLabel;

		// keyed by name; contains the SSStratifier
		Hashtable AllStrats = new Hashtable();

		/// <summary>
		/// Left edge, in pixels, of every stratifier placed by GetStrats.
		/// </summary>
		private const int StratsPanelCol1 = 25;

		/// <summary>
		/// Vertical gap, in pixels, between stacked sets.
		/// </summary>
		private const int SetSpacingY = 8;

		public const int SpaceBetweenStratsInPanel = 11;
		public const int SpaceBetweenHeaderAndFirstStrat = 10;

		public const int StratWidth = 185;
		public const int StratHeight = 23;
		/// <summary>
		/// Either "Provider" or "Area", fixed in the constructor. It is used as the query parameter
		/// and as the saved group_target.
		/// </summary>
		public string target;
			
		public WSelectStratifiers()
		{

			if (@global.Target == Target.Provider)
				target = "Provider";
			else 
				target = "Area";

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Text = "Select Stratifiers for " + target + " Indicators";
			if (target.Equals("Area"))
				helpPage = Help.Select_Stratifiers_For_Use_With_Area_Indicators;
			else
				helpPage = Help.Select_Stratifiers_For_Use_With_Provider_Indicators;

			WindowTitleLabel.Text = "Select Stratifiers For Use With " + target + " Indicators";
			Sets = new ArrayList ();


			// If the connection cannot be opened, the error is shown and the constructor returns
			// early. No stratifiers or sets are loaded, and the drag handlers on StratsPanel are
			// not attached.
			SqlConnection conn;
			try 
			{ 
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();
			} 
			catch (Exception)  
			{ 
				@global.Logger.ShowError("Error opening SQL connection");
				return;
			}
			try
			{
				// GetStrats runs first so AllStrats is filled. When no saved group exists for this
				// target, one empty set is added instead.
				GetStrats(conn);
				if (! GetStratGroups(conn))
				{
					AddSet();
				}
			}
			finally
			{
				// Closes the connection even when loading throws.
				conn.Close();
			}

			// StratsPanel accepts drops so a stratifier dragged back from a set can be removed
			// from it.
			StratsPanel.AllowDrop = true;
			StratsPanel.DragDrop += new DragEventHandler (SPDragDrop);
			StratsPanel.DragEnter += new DragEventHandler (SPDragEnter);
			// Starts the groups panel scrolled to the top after the sets are added.
			StratGroupsPanel.AutoScrollPosition = new Point (0,0);
		}

		public override void CompleteScreen ()
		{
			SaveStrats();
		}


		


		#region Methods to add sets


		// create sets with members

		public void AddSet(string [] members)
		{
			// Creates an empty set, adds each member by name, then rearranges so the stacking uses
			// the set's height after its members are in.
			SSStratifierSet ss = AddSet();
			foreach (string s in members)
				ss.AddStratifier(s);
			ArrangeSets();
		}


		/// <summary>
		/// Creates an empty, unnamed set on StratGroupsPanel, appends it to Sets and restacks all
		/// sets. Its first location is therefore replaced by its place at the bottom of the stack.
		/// </summary>
		public SSStratifierSet AddSet()
		{
			SSStratifierSet s = new SSStratifierSet ("", this);
			s.Parent = StratGroupsPanel;
			s.Location = FirstSetLocation;
			s.Show();
			Sets.Add(s);
			ArrangeSets();
			return s;
		}

		/// <summary>
		/// Same as AddSet(), then records the given target on the new set.
		/// </summary>
		public SSStratifierSet AddSet(string target)
		{
			SSStratifierSet s = AddSet();
			s.target = target;
			return s;
		}

		/// <summary>
		/// Reads stratifiers whose target is 'All' or the current target and that are marked
		/// avail_for_reports, ordered by target text then display_order. It stacks one SSStratifier
		/// per row down StratsPanel. An SqlException is shown and loading stops, keeping the rows
		/// read so far.
		/// </summary>
		public 	void GetStrats (SqlConnection conn)
		{
			SqlDataReader reader = null;
			try
			{
				SqlCommand  command  = new SqlCommand 
					("SELECT name, id, has_input_mapped, num_values FROM STRATIFIERS " + 
					" WHERE (target = 'All' OR target = @target) AND avail_for_reports = 'Y'" +
					" ORDER BY target, display_order", conn);
				command.Parameters.AddWithValue("@target", target ?? "");

				reader = command.ExecuteReader();


				// The first Y is 10 below the header: a header at Y 8 that is 16 high gives 8 + 16
				// + 10 = 34. Each following control sits its own height plus 11 lower, so a
				// 23-pixel control puts the next one at 68.
				Point pos = new Point (StratsPanelCol1, SpaceBetweenHeaderAndFirstStrat + StratsHeader.Location.Y + StratsHeader.Size.Height);
				while (reader.Read()) 
				{ 
					string name = reader.GetString (0);
					Int16 id = reader.GetInt16(1);
					// has_input_mapped counts as true for "y" or "Y"; null or any other value
					// counts as false.
					bool available = ! reader.IsDBNull(2) && reader.GetString(2).ToUpper().Equals("Y");
					// A null num_values becomes -1.
					int numValues = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);

					SSStratifier s  = new SSStratifier (name, id, available, numValues);
					s.Location = pos;
					pos.Y = pos.Y + s.Size.Height + SpaceBetweenStratsInPanel;
					s.Parent = StratsPanel;
					s.Show();
					// Keyed by the control's Text, which GetIdFor looks up when saving.
					// Hashtable.Add throws on a repeated key.
					AllStrats.Add (s.Text, s);
				} 
			}
			catch (SqlException e)
			{
				@global.Logger.ShowError(e);
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}


		// returns TRUE if it found at least some stratifier groups for this target
		public bool GetStratGroups (SqlConnection conn)
		{
			try
			{
				// Rows are ordered by group number then sort_order, so each group is one run of
				// rows and its members arrive in their saved order.
				SqlCommand  command  = new SqlCommand 
					("SELECT sg.group_number, sg.group_target, st.name "+ 
					" FROM STRATIFIER_GROUPS sg" +
					" JOIN STRATIFIERS st ON st.id = sg.strat_id" +
					" WHERE sg.group_target = @target" +
					" ORDER BY sg.group_number, sg.sort_order", conn);
				command.Parameters.AddWithValue("@target", target ?? "");

				SqlDataReader reader = command.ExecuteReader();
				// This start value marks "no group read yet"; the return value compares against
				// it.
				int curGroupNum = -1155;
				SSStratifierSet curSet = null;
				while (reader.Read()) 
				{ 
					int groupNum = reader.GetInt32(0);
					// A new set starts each time the group number changes; the numbers need not be
					// contiguous.
					if (groupNum != curGroupNum)
					{
						curGroupNum = groupNum;
						string group_target = reader.GetString(1);
						curSet = AddSet (group_target);
					}
					string stratName = reader.GetString(2);
					if (stratName != null)
						curSet.AddStratifier ( stratName );
				}
				reader.Close();
				return (curGroupNum != -1155);
			}
			catch (SqlException e)
			{
				@global.Logger.ShowError(e);
				return false;
			}
		}






		/// <summary>
		/// Replaces all groups for this target: every old row is deleted, then each non-empty set
		/// is inserted. The delete and inserts are in one transaction, so an error partway
		/// through leaves the saved groups as they were.
		/// </summary>
		public void SaveStrats()
		{
			// Every command below runs on this one connection, so they all share the transaction
			// started by the plain BEGIN TRANSACTION statement.
			SqlConnection conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
			try
			{
				conn.Open();
				new SqlCommand("BEGIN TRANSACTION", conn).ExecuteNonQuery();

				// delete all groups for this target
				SqlCommand delCommand = new SqlCommand ("DELETE STRATIFIER_GROUPS WHERE group_target = @target", conn);
				delCommand.Parameters.AddWithValue("@target", target ?? "");
				delCommand.ExecuteNonQuery();
				

				// insert all stratifiers in all groups
				string sql = "INSERT INTO STRATIFIER_GROUPS " +
					" (group_number, group_target, sort_order, strat_id)" +
					" VALUES (@group_number, @group_target, @sort_order, @strat_id)";
				SqlCommand command  = new SqlCommand(sql, conn );

				SqlParameter  groupNumberParam = new SqlParameter ("@group_number",SqlDbType.Int);
				SqlParameter  groupTargetParam = new SqlParameter ("@group_target",SqlDbType.VarChar, 10);
				SqlParameter  sortOrderParam = new SqlParameter ("@sort_order",SqlDbType.Int);
				SqlParameter  stratIdParam = new SqlParameter ("@strat_id",SqlDbType.SmallInt);
				command.Parameters.Add(groupNumberParam);
				command.Parameters.Add(groupTargetParam);
				command.Parameters.Add(sortOrderParam);
				command.Parameters.Add(stratIdParam);

				// Counts only non-empty sets, so saved group numbers run 1, 2, 3 with no gaps. For
				// example, sets [A, B], [], [C] are saved as group 1 (A at sort_order 0, B at 1)
				// and group 2 (C at 0).
				int groupSqlNum = 0;
				foreach (SSStratifierSet set in Sets)
				{
					string [] strats = set.GetStrats();
					string groupMessage = "Saving strat group "+ groupSqlNum+ ": ";
					if (strats == null) // this set was empty
						groupMessage += "Discarding empty group";
					else
					{
						groupNumberParam.Value = ++groupSqlNum;
						groupTargetParam.Value = target;
						for (int i = 0; i < strats.Length; i++)
						{
							sortOrderParam.Value = i;
							// A name missing from AllStrats gives -1 here.
							stratIdParam.Value = GetIdFor(strats[i]);
							command.ExecuteNonQuery();
							groupMessage += strats[i] + ", ";
						}
					}
				}
				new SqlCommand("COMMIT TRANSACTION", conn).ExecuteNonQuery();
			}
			catch (SqlException e)
			{
				@global.Logger.ShowError(e);
				// Undoes the delete and the inserts written before the error; when the error has
				// ended the transaction or the connection already, there is nothing to undo.
				try
				{
					new SqlCommand("ROLLBACK TRANSACTION", conn).ExecuteNonQuery();
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				if (conn != null && conn.State == System.Data.ConnectionState.Open)
					conn.Close();
			}
		}



		/// <summary>
		/// Looks up the stratifier id by its text in AllStrats. A missing name gives a null entry,
		/// so reading its id throws; the catch then logs the name, shows the error and returns -1.
		/// </summary>
		public int GetIdFor(string strat_text)
		{
			try 
			{
				SSStratifier strat = (SSStratifier) AllStrats[strat_text];
				return strat.id;
			} 
			catch (Exception e) 
			{ 
				@global.Logger.Log("Error getting stratifier for "+strat_text);
				@global.Logger.ShowError(e);
				return -1;
			}
		}




		#endregion




		#region Methods that handle dragging stratifiers around



		/// <summary>
		/// Stacks all sets downward from FirstSetLocation, each SetSpacingY below the previous one.
		/// For three sets where the first two are 60 and 80 high, they land at Y 10, 78 and 166.
		/// Sets must hold at least one set, because Sets[0] is read.
		/// </summary>
		public void ArrangeSets()
		{
			Point saveAutoScrollPosition,  nextSetPosition;
			// getting scrollbar to settle down so form doesn't jitter
			Point currentScroll;
			currentScroll = StratGroupsPanel.AutoScrollPosition;
			// The getter gives the scroll as negative offsets and the setter takes positive ones.
			saveAutoScrollPosition = new Point (-currentScroll.X, -currentScroll.Y);
			// Child locations on an auto-scrolling panel are relative to the scrolled view. The
			// panel is scrolled to the top first so the computed positions are absolute, and the
			// saved scroll is restored afterwards.
			StratGroupsPanel.AutoScrollPosition = new Point(0,0);

			// Layout is suspended while locations change, so the panel lays out once at the end.
			StratGroupsPanel.SuspendLayout();
			nextSetPosition = new Point (FirstSetLocation.X, FirstSetLocation.Y);
			foreach (SSStratifierSet set in Sets)
			{
				set.Location = nextSetPosition;
				nextSetPosition.Y += set.Height + SetSpacingY;
			}
			SSStratifierSet firstSet = (SSStratifierSet) Sets[0];
			StratGroupsPanel.ResumeLayout();

			StratGroupsPanel.AutoScrollPosition = saveAutoScrollPosition;
		}





		/// <summary>
		/// Accepts any drag entering StratsPanel as a move.
		/// </summary>
		private void SPDragEnter (object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Move;
			// No border change here: under Mono it recreates the panel's window and those of the
			// stratifiers on it, the dragged one too, and that ends the drag.
		}



		/// <summary>
		/// Removes the dropped stratifier from its set when it belongs to one; a stratifier not in
		/// any set is left as it is. Data that is not an SSStratifier makes s null, and the
		/// resulting exception is shown.
		/// </summary>
		private void SPDragDrop (object sender, DragEventArgs e)
		{
			try
			{
				SSStratifier s = e.Data.GetData(SSStratifier.DragFormat) as SSStratifier;


				if (s.IsInAStratGroup())
				{
					SSStratifierSet oldSet = s.Set;

					oldSet.RemoveStrat(s);
					s = null;
				}

			}
			catch (Exception ex)
			{
				@global.Logger.ShowError (ex);
			}
		}
		#endregion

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
			// The stratifier list and its drop target sit in StratsPanel on the right, and the
			// groups panel scrolls on the left. WorkArea, Buttons, ProgressPanel and Banner come
			// from the base screen.
			this.StratsHeader = new System.Windows.Forms.Label();
			this.StratsPanel = new System.Windows.Forms.Panel();
			this.StratsGroupInstructions = new System.Windows.Forms.Label();
			this.StratGroupsPanel = new System.Windows.Forms.Panel();
			this.WindowTitleLabel = new System.Windows.Forms.Label();
			this.WorkArea.SuspendLayout();
			this.StratsPanel.SuspendLayout();
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 1648);
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Controls.Add(this.StratGroupsPanel);
			this.WorkArea.Controls.Add(this.StratsPanel);
			this.WorkArea.DockPadding.All = 46;
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(2392, 1656);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 636);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(898, 32);
			// 
			// Banner
			// 
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(2960, 46);
			// 
			// StratsHeader
			// 
			this.StratsHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.StratsHeader.Location = new System.Drawing.Point(24, 8);
			this.StratsHeader.Name = "StratsHeader";
			this.StratsHeader.Size = new System.Drawing.Size(160, 16);
			this.StratsHeader.TabIndex = 0;
			this.StratsHeader.Text = "Select From Stratifiers:";
			this.StratsHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// StratsPanel
			// 
			this.StratsPanel.BackColor = System.Drawing.Color.WhiteSmoke;
			this.StratsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.StratsPanel.Controls.Add(this.StratsGroupInstructions);
			this.StratsPanel.Controls.Add(this.StratsHeader);
			this.StratsPanel.Location = new System.Drawing.Point(480, 8);
			this.StratsPanel.Name = "StratsPanel";
			this.StratsPanel.Size = new System.Drawing.Size(256, 568);
			this.StratsPanel.TabIndex = 6;
			// 
			// StratsGroupInstructions
			// 
			this.StratsGroupInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.StratsGroupInstructions.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.StratsGroupInstructions.Location = new System.Drawing.Point(24, 536);
			this.StratsGroupInstructions.Name = "StratsGroupInstructions";
			this.StratsGroupInstructions.Size = new System.Drawing.Size(184, 23);
			this.StratsGroupInstructions.TabIndex = 1;
			this.StratsGroupInstructions.Text = "Drag here to remove ";
			this.StratsGroupInstructions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// StratGroupsPanel
			// 
			this.StratGroupsPanel.AutoScroll = true;
			this.StratGroupsPanel.Location = new System.Drawing.Point(8, 40);
			this.StratGroupsPanel.Name = "StratGroupsPanel";
			this.StratGroupsPanel.Size = new System.Drawing.Size(448, 488);
			this.StratGroupsPanel.TabIndex = 7;
			// 
			// WindowTitleLabel
			// 
			this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WindowTitleLabel.Location = new System.Drawing.Point(48, 8);
			this.WindowTitleLabel.Name = "WindowTitleLabel";
			this.WindowTitleLabel.Size = new System.Drawing.Size(392, 23);
			this.WindowTitleLabel.TabIndex = 8;
			// The constructor replaces this text with one naming the current target.
			this.WindowTitleLabel.Text = "Select Stratifiers for Use With Provider Indicators";
			// 
			// WSelectStratifiers
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(898, 668);
			this.Name = "WSelectStratifiers";
			this.Text = "Select Stratifiers";
			this.WorkArea.ResumeLayout(false);
			this.StratsPanel.ResumeLayout(false);
		}
		#endregion
	}
}
