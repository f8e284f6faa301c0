/*
 * Lets the user choose which composite measures go into the provider report and edit the weights
 * of their component indicators, reading and writing the composites and composite_weights tables.
 * The constructor loads every composite into a checked list, keeping their ids in a parallel list
 * at the same index. It also loads the weight rows of all composites into one DataTable, which the
 * grid shows through a view filtered to the highlighted composite. ValidateUserInput checks the
 * weights of all composites, not only the one on view, and CompleteScreen then saves every
 * composite's checked state and only the weight rows that were edited.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace QUALANIX
{
	/// <summary>
	/// Provider wizard screen where the user ticks the composite measures to report and sets the
	/// weight of each component indicator. On completion composites.is_selected and
	/// composite_weights.weight are written; ProviderReportGenerator reads both.
	/// </summary>
	public class WCompositeMeasures : GWizardScreen
	{
		private System.Windows.Forms.Label WindowTitleLabel;
		private System.Windows.Forms.Label Instructions;
		private System.Windows.Forms.CheckedListBox CompositeList;
		private System.Windows.Forms.Label WeightsLabel;
		private System.Windows.Forms.DataGridView WeightsGrid;
		private System.ComponentModel.Container components = null;

		// composite ids in the order of CompositeList's items
		private ArrayList compositeIds = new ArrayList();
		// the components of every composite; the grid shows those of the highlighted one
		private DataTable weights = new DataTable();

		public WCompositeMeasures()
		{
			InitializeComponent();
			helpPage = Help.Select_Composite_Indicators_and_Weights_;

			GetComposites();
		}

		private void GetComposites()
		{
			// sqlCmd holds the statement being run, so a SqlException can be logged together with
			// it.
			string sqlCmd = "not set";
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				sqlCmd = "SELECT id, name, is_selected FROM composites ORDER BY id";
				SqlCommand cmd = new SqlCommand(sqlCmd, conn);
				SqlDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					// Ids and list items are added together, so index i of compositeIds is item i
					// of CompositeList; the validation and save loops rely on this.
					compositeIds.Add(Convert.ToInt32(reader["id"]));
					CompositeList.Items.Add(reader["name"].ToString(), reader["is_selected"].ToString() == "Y");
				}
				reader.Close();

				// Weights of all composites are loaded at once. The left outer join keeps a weight
				// row even when no indicator matches, with a null name. module and
				// indicator_number are fetched on their own because the save matches rows on them.
				sqlCmd = "SELECT cw.composite_id, cw.module + ' ' + CAST(cw.indicator_number AS varchar(5)) AS indicator, " +
					" ind.name, cw.weight, cw.module, cw.indicator_number " +
					" FROM composite_weights cw " +
					" LEFT OUTER JOIN indicators ind ON ind.module = cw.module AND ind.indicator_number = cw.indicator_number " +
					" ORDER BY cw.composite_id, cw.module, cw.indicator_number";
				SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd, conn);
				adapter.Fill(weights);
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("getting composites", sqlCmd);
				@global.Logger.ShowError(ex);
			}
			catch (Exception ex)
			{
				@global.Logger.ShowError(ex);
			}
			finally
			{
				if (conn != null && conn.State != ConnectionState.Closed)
				{
					conn.Close();
				}
			}

			// Only the indicator, its name and the weight are shown; only the weight is edited.
			WeightsGrid.AutoGenerateColumns = false;
			// Pairs of data column and header text, read two at a time.
			string[] columns = { "indicator", "Indicator", "name", "Name", "weight", "Weight" };
			for (int c = 0; c < columns.Length; c += 2)
			{
				DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
				col.DataPropertyName = columns[c];
				col.HeaderText = columns[c + 1];
				col.ReadOnly = columns[c] != "weight";
				WeightsGrid.Columns.Add(col);
			}
			WeightsGrid.DataSource = weights.DefaultView;
			if (CompositeList.Items.Count > 0)
			{
				// Selecting the first composite raises SelectedIndexChanged, which sets the first
				// filter.
				CompositeList.SelectedIndex = 0;
			}
		}

		// shows the components of the highlighted composite
		private void CompositeList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// weights has no columns when loading failed, and a filter on composite_id would then
			// throw.
			if (CompositeList.SelectedIndex < 0 || weights.Columns.Count == 0)
			{
				return;
			}
			// Commits a cell still being edited into its DataRow before the view changes, so the
			// edit is kept.
			WeightsGrid.EndEdit();
			// For composite id 3 the filter is "composite_id = 3"; the other composites' rows stay
			// in the table, only hidden.
			weights.DefaultView.RowFilter = "composite_id = " + compositeIds[CompositeList.SelectedIndex];
			WeightsLabel.Text = "Component weights of " + CompositeList.SelectedItem;
		}

		// a weight that is not a number is refused in the cell rather than with an exception
		private void WeightsGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			MessageBox.Show("A weight must be a number.", "Composite Weights");
			e.Cancel = true;
		}

		/// <summary>
		/// Weights are not negative, and each selected composite keeps some weight.
		/// </summary>
		public override bool ValidateUserInput()
		{
			WeightsGrid.EndEdit();
			for (int i = 0; i < compositeIds.Count; i++)
			{
				double total = 0;
				// Select runs on the table, not the filtered view, so every composite is checked
				// whatever the grid shows.
				foreach (DataRow row in weights.Select("composite_id = " + compositeIds[i]))
				{
					// An empty weight counts as 0. Example: weights 0.5, empty and 0 give a total
					// of 0.5; all empty gives 0, which is refused only when the composite is
					// checked.
					double w = row["weight"] == DBNull.Value ? 0 : Convert.ToDouble(row["weight"]);
					if (w < 0)
					{
						MessageBox.Show("Weights may not be negative (" + row["indicator"] + ").", "Composite Weights");
						return false;
					}
					total += w;
				}
				if (CompositeList.GetItemChecked(i) && total <= 0)
				{
					MessageBox.Show("The composite \"" + CompositeList.Items[i] + "\" needs at least one weight above 0.", "Composite Weights");
					return false;
				}
			}
			return true;
		}

		public override void CompleteScreen()
		{
			string sqlCmd = "not set";
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				sqlCmd = "UPDATE composites SET is_selected = @sel WHERE id = @id";
				SqlCommand cmd = new SqlCommand(sqlCmd, conn);
				SqlParameter pSel = cmd.Parameters.Add("@sel", SqlDbType.Char, 1);
				SqlParameter pId = cmd.Parameters.Add("@id", SqlDbType.Int);
				for (int i = 0; i < compositeIds.Count; i++)
				{
					// One parameterised command is run again for each composite, writing Y or N
					// for every one, checked or not.
					pSel.Value = CompositeList.GetItemChecked(i) ? "Y" : "N";
					pId.Value = compositeIds[i];
					cmd.ExecuteNonQuery();
				}

				sqlCmd = "UPDATE composite_weights SET weight = @weight " +
					" WHERE composite_id = @id AND module = @module AND indicator_number = @num";
				cmd = new SqlCommand(sqlCmd, conn);
				SqlParameter pWeight = cmd.Parameters.Add("@weight", SqlDbType.Float);
				// pId now refers to the parameter of the second command.
				pId = cmd.Parameters.Add("@id", SqlDbType.Int);
				SqlParameter pModule = cmd.Parameters.Add("@module", SqlDbType.VarChar, 3);
				SqlParameter pNum = cmd.Parameters.Add("@num", SqlDbType.SmallInt);
				foreach (DataRow row in weights.Rows)
				{
					// only the weights the user changed are written
					if (row.RowState != DataRowState.Modified)
					{
						continue;
					}
					// An emptied weight is saved as 0.0.
					pWeight.Value = row["weight"] == DBNull.Value ? (object)0.0 : row["weight"];
					pId.Value = row["composite_id"];
					pModule.Value = row["module"];
					pNum.Value = row["indicator_number"];
					cmd.ExecuteNonQuery();
				}
				// AcceptChanges marks the rows unchanged, so completing the screen again writes
				// only later edits; it is not reached when an update throws, and the rows then
				// stay Modified.
				weights.AcceptChanges();
				@global.Logger.Log(CompositeList.CheckedItems.Count + " composites selected for the provider report.");
			}
			catch (SqlException ex)
			{
				// Only SqlException is caught here; base.CompleteScreen runs after it all the
				// same.
				@global.Logger.ShowQuery("save composites", sqlCmd);
				@global.Logger.ShowError(ex);
			}
			finally
			{
				if (conn != null && conn.State != ConnectionState.Closed)
				{
					conn.Close();
				}
			}
			base.CompleteScreen();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout; it also attaches the SelectedIndexChanged and DataError handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.WindowTitleLabel = new System.Windows.Forms.Label();
			this.Instructions = new System.Windows.Forms.Label();
			this.CompositeList = new System.Windows.Forms.CheckedListBox();
			this.WeightsLabel = new System.Windows.Forms.Label();
			this.WeightsGrid = new System.Windows.Forms.DataGridView();
			this.WorkArea.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.WeightsGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.WeightsGrid);
			this.WorkArea.Controls.Add(this.WeightsLabel);
			this.WorkArea.Controls.Add(this.CompositeList);
			this.WorkArea.Controls.Add(this.Instructions);
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Size = new System.Drawing.Size(626, 424);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 472);
			this.Buttons.Size = new System.Drawing.Size(770, 32);
			// 
			// WindowTitleLabel
			// 
			this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.WindowTitleLabel.Location = new System.Drawing.Point(16, 8);
			this.WindowTitleLabel.Name = "WindowTitleLabel";
			this.WindowTitleLabel.Size = new System.Drawing.Size(400, 24);
			this.WindowTitleLabel.TabIndex = 0;
			this.WindowTitleLabel.Text = "Select Composite Measures";
			// 
			// Instructions
			// 
			this.Instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Instructions.Location = new System.Drawing.Point(16, 40);
			this.Instructions.Name = "Instructions";
			this.Instructions.Size = new System.Drawing.Size(592, 36);
			this.Instructions.TabIndex = 1;
			this.Instructions.Text = "Check the composites to include in the provider report.  Select a composite to see and change the weights of its indicators.";
			// 
			// CompositeList
			// 
			this.CompositeList.Location = new System.Drawing.Point(16, 80);
			this.CompositeList.Name = "CompositeList";
			this.CompositeList.Size = new System.Drawing.Size(592, 94);
			this.CompositeList.TabIndex = 2;
			this.CompositeList.SelectedIndexChanged += new System.EventHandler(this.CompositeList_SelectedIndexChanged);
			// 
			// WeightsLabel
			// 
			this.WeightsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.WeightsLabel.Location = new System.Drawing.Point(16, 184);
			this.WeightsLabel.Name = "WeightsLabel";
			this.WeightsLabel.Size = new System.Drawing.Size(592, 18);
			this.WeightsLabel.TabIndex = 3;
			this.WeightsLabel.Text = "Component weights";
			// 
			// WeightsGrid
			// 
			this.WeightsGrid.AllowUserToAddRows = false;
			this.WeightsGrid.AllowUserToDeleteRows = false;
			this.WeightsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.WeightsGrid.Location = new System.Drawing.Point(16, 206);
			this.WeightsGrid.Name = "WeightsGrid";
			this.WeightsGrid.RowHeadersVisible = false;
			this.WeightsGrid.Size = new System.Drawing.Size(592, 200);
			this.WeightsGrid.TabIndex = 4;
			this.WeightsGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.WeightsGrid_DataError);
			// 
			// WCompositeMeasures
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(770, 504);
			this.Name = "WCompositeMeasures";
			this.Text = "Select Composite Measures";
			this.WorkArea.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.WeightsGrid)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
