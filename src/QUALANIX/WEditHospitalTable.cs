/*
 * Shows each row of the hospital lookup table as an editable row control and writes edited rows
 * back to the database. GetHospitals reads the table joined to county names and builds one
 * HospitalEditor per row. It lines each row's fields up under the column headings and keeps the
 * editors in the hospitals list. CompleteScreen walks that same list, updates only the rows whose
 * editors report changes, then hands control to the base screen. Loading from a file opens a
 * separate dialog, after which the list is cleared and rebuilt from the database.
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
	public class WEditHospitalTable : QIScreen
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label HospidHeader;
		private System.Windows.Forms.Label CountyNameHeading;
		public System.Windows.Forms.Label CountyCodeHeading;
		private System.Windows.Forms.Label NameHeading;
		private System.Windows.Forms.Label LabelTotalErrs;
		private System.Windows.Forms.Button LoadFromFileBtn;
		private System.Windows.Forms.Label DischargeCountHeading;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Editors in display order; CompleteScreen saves from this list, so it must match what is
		/// on screen.
		/// </summary>
		private ArrayList hospitals = new ArrayList();
		/// <summary>
		/// Vertical gap in pixels, both between the headings and the first row and between rows.
		/// </summary>
		private int ySpacing = 5;

		public WEditHospitalTable()
		{
			InitializeComponent();
			Buttons.OkBtn.Visible = true;
			Buttons.NextBtn.Visible = false;
			Buttons.BackBtn.Visible = false;
			Buttons.OkBtn.Text = "Save";
			helpPage = Help.Hospital_Table;

			// Runs after InitializeComponent because row placement reads the heading labels'
			// positions and parents each row to WorkArea.
			GetHospitals();
		}

				public void 
		GetHospitals()
		{
			string sqlCmd = "not set";
			SqlConnection conn = null;
			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				sqlCmd = "SELECT h.hospid, h.hospstco, h.name, c.county_desc, h.num_discharges " +
					" FROM lookup_hospital h " + 
					" LEFT OUTER JOIN lookup_county c ON h.hospstco = c.fips_stco " +
					// decending sign does NULLs last
					" ORDER BY sign(num_discharges) DESC, h.hospstco desc, h.name, h.hospid ";

				SqlCommand cmd = new SqlCommand (sqlCmd, conn);
				cmd.CommandTimeout = @global.options.QueryLongTimeout;
				SqlDataReader reader = cmd.ExecuteReader();

				// Rows start just below the ID heading; with the designer values the first row
				// sits at X 11, Y 67 + 17 + 5 = 89.
				Point p = new Point(HospidHeader.Location.X, HospidHeader.Location.Y + HospidHeader.Size.Height + ySpacing );
				int nread = 0;
				while (reader.Read()) 
				{
					nread++;
					// With a limit of 500, the 501st row triggers the messages and the loop stops,
					// so at most the limit is shown, and only those rows can later be saved.
					if (nread > @global.options.MaxHosptitalsCheck)
					{
						@global.Logger.ShowError("You have more hospitals than can be displayed on this screen.  (" +
							@global.options.MaxHosptitalsCheck +")");
						@global.Logger.ShowError("You can increase this from your program options page. ");
						break;
					}
					// A NULL county code is carried into the editor as -1.
					int hospstco = -1;
					object obj = reader["hospstco"];
					if (obj != DBNull.Value)
					{
						hospstco = (int)obj;
					}

					string id =  (string)reader["hospid"]; 
					string name = reader["name"] != DBNull.Value ? (string)reader["name"] : null;
					string county_name = reader["county_desc"] != DBNull.Value ? (string)reader["county_desc"] : null;
					int num_discharges = reader["num_discharges"] != DBNull.Value ? (int)reader["num_discharges"] : 0;
					
					HospitalEditor he = new HospitalEditor(id, name, num_discharges,  hospstco, county_name);
					he.Location = p;

					// Field positions are relative to the editor, so each heading's X has the
					// row's X subtracted. With the designer layout the ID lands at 0, the name at
					// 91, discharges at 326, county code at 419 and county name at 542.
					he.Hospid.Location = new Point( this.HospidHeader.Location.X - he.Location.X, he.Hospid.Location.Y);
					he.HospName.Location = new Point( this.NameHeading.Location.X - he.Location.X, he.Hospid.Location.Y);
					he.Hospstco.Location = new Point( this.CountyCodeHeading.Location.X - he.Location.X, he.Hospid.Location.Y);
					he.CountyName.Location = new Point( this.CountyNameHeading.Location.X - he.Location.X, he.Hospid.Location.Y);
					he.NumDischarges.Location = new Point ( this.DischargeCountHeading.Location.X - he.Location.X, he.NumDischarges.Location.Y);
					
					// Widths follow the headings so long text stays within its column; the ID and
					// discharge fields keep their own widths.
					he.HospName.Size = new Size(this.NameHeading.Size.Width, he.HospName.Size.Height);
					he.Hospstco.Size = new Size(this.CountyCodeHeading.Size.Width, he.Hospstco.Size.Height);
					he.CountyName.Size = new Size(this.CountyNameHeading.Size.Width, he.CountyName.Size.Height);

					// Each row advances by its own height plus the gap; a 24 pixel row, for
					// example, puts the next one 29 pixels lower.
					p.Y += he.Size.Height + ySpacing; 
					he.Parent = this.WorkArea;
					he.Visible = true;

					hospitals.Add(he);
				}
				reader.Close();
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("getting hospital data", sqlCmd);
				@global.Logger.ShowError(ex);
			}
			catch (Exception ex)
			{
				@global.Logger.ShowError(ex);
			}
			finally 
			{
				// The connection is closed whether reading succeeded, failed or stopped at the
				// limit.
				if (conn != null && conn.State != ConnectionState.Closed) 
				{
					conn.Close();
				}
			}
		}

		public void 
		ClearHospitals()
		{
			try
			{
				foreach(HospitalEditor he in hospitals)
				{
					// Detaching from WorkArea takes the row off the screen before it is disposed.
					// The list is then replaced, so a following GetHospitals starts from an empty
					// set.
					he.Parent = null;
					he.Dispose();
				}
				hospitals = new ArrayList();
			}
			catch (System.Exception ex)
			{
				@global.Logger.ShowError(ex);
			}
		}

		public override void 
		CompleteScreen ()
		{
			@global.Logger.LogHeading("Saving hospital information");

			bool convert;
			string fixed_id = "";
			string fixed_name = "";
			string sqlCmd = "not set";
			SqlConnection conn = null;

			try
			{
				conn = new SqlConnection(@global.ExtractStringFromSS(@global.dbSecureConnString));
				conn.Open();

				sqlCmd = "UPDATE lookup_hospital " +
					" SET hospstco = @hospstco, name = @name, user_edited = 'Y' " +
					" WHERE hospid = @hospid";
				
				SqlCommand cmd = new SqlCommand (sqlCmd, conn);
				cmd.CommandTimeout = @global.options.QueryLongTimeout;
				// The command and its three parameters are built once and reused, with only their
				// values reset for each changed row.
				SqlParameter prmHospstco = new SqlParameter("@hospstco", SqlDbType.Int);
				SqlParameter prmName = new SqlParameter("@name", SqlDbType.VarChar, @global.MAXHOSPNAME);
				SqlParameter prmHospid = new SqlParameter("@hospid", SqlDbType.VarChar, @global.MAXHOSPID);
				
				cmd.Parameters.Add(prmHospid);
				cmd.Parameters.Add(prmName);
				cmd.Parameters.Add(prmHospstco);
				
				foreach(HospitalEditor he in hospitals)
				{
					// Unchanged rows are only logged, so an untouched table issues no updates.
					if ( ! he.DataChanged() )
					{
						@global.Logger.Log(he.Hospid.Text + " is unchanged.");
					}
					else
					{
						convert = @global.options.HasSpecialChar(he.Hospid.Text, out fixed_id);
						if (convert)
						{
							@global.Logger.ShowWarning("Special character(s) removed from Hospital ID: " + fixed_id);
						}	

						convert = @global.options.HasSpecialChar(he.HospitalName(), out fixed_name);
						if (convert)
						{
							@global.Logger.ShowWarning("Special character(s) removed from Hospital Name: " + fixed_name);
						}

						// The name bound here is the cleaned string written by HasSpecialChar's out
						// parameter. The ID is the stored one, so that the WHERE clause finds its row.
						prmHospid.Value = he.Hospid.Text;
						prmName.Value = (fixed_name == null ? DBNull.Value : (object)fixed_name);
						// A county code of zero or below is written as NULL.
						prmHospstco.Value = he.HospstcoNum() > 0 ? (object)he.HospstcoNum() : DBNull.Value;
						cmd.ExecuteNonQuery();
					}
				}
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowQuery("save hospitals", sqlCmd);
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
			
			// Called after the finally block, so the base screen completes even when a save error
			// was caught and shown.
			base.CompleteScreen();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.LabelTotalErrs = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.HospidHeader = new System.Windows.Forms.Label();
            this.NameHeading = new System.Windows.Forms.Label();
            this.CountyCodeHeading = new System.Windows.Forms.Label();
            this.CountyNameHeading = new System.Windows.Forms.Label();
            this.LoadFromFileBtn = new System.Windows.Forms.Button();
            this.DischargeCountHeading = new System.Windows.Forms.Label();
            this.WorkArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
            this.SuspendLayout();
            // 
            // WorkArea
            // 
            this.WorkArea.AutoScroll = true;
            this.WorkArea.Controls.Add(this.DischargeCountHeading);
            this.WorkArea.Controls.Add(this.CountyNameHeading);
            this.WorkArea.Controls.Add(this.CountyCodeHeading);
            this.WorkArea.Controls.Add(this.NameHeading);
            this.WorkArea.Controls.Add(this.HospidHeader);
            this.WorkArea.Controls.Add(this.label1);
            this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.WorkArea.Size = new System.Drawing.Size(770, 498);
            // 
            // Buttons
            // 
            this.Buttons.Location = new System.Drawing.Point(0, 543);
            this.Buttons.Size = new System.Drawing.Size(770, 32);
            // 
            // Banner
            // 
            this.Banner.Size = new System.Drawing.Size(1576, 46);
            // 
            // LabelTotalErrs
            // 
            this.LabelTotalErrs.Location = new System.Drawing.Point(0, 0);
            this.LabelTotalErrs.Name = "LabelTotalErrs";
            this.LabelTotalErrs.Size = new System.Drawing.Size(100, 23);
            this.LabelTotalErrs.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.label1.Location = new System.Drawing.Point(294, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Edit Hospital Table";
            // 
            // HospidHeader
            // 
            this.HospidHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.HospidHeader.Location = new System.Drawing.Point(11, 67);
            this.HospidHeader.Name = "HospidHeader";
            this.HospidHeader.Size = new System.Drawing.Size(85, 17);
            this.HospidHeader.TabIndex = 1;
            this.HospidHeader.Text = "ID";
            // 
            // NameHeading
            // 
            this.NameHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.NameHeading.Location = new System.Drawing.Point(102, 67);
            this.NameHeading.Name = "NameHeading";
            this.NameHeading.Size = new System.Drawing.Size(214, 20);
            this.NameHeading.TabIndex = 2;
            this.NameHeading.Text = "Name";
            // 
            // CountyCodeHeading
            // 
            this.CountyCodeHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.CountyCodeHeading.Location = new System.Drawing.Point(430, 67);
            this.CountyCodeHeading.Name = "CountyCodeHeading";
            this.CountyCodeHeading.Size = new System.Drawing.Size(107, 20);
            this.CountyCodeHeading.TabIndex = 3;
            this.CountyCodeHeading.Text = "County Code";
            // 
            // CountyNameHeading
            // 
            this.CountyNameHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.CountyNameHeading.Location = new System.Drawing.Point(553, 67);
            this.CountyNameHeading.Name = "CountyNameHeading";
            this.CountyNameHeading.Size = new System.Drawing.Size(185, 20);
            this.CountyNameHeading.TabIndex = 4;
            this.CountyNameHeading.Text = "County Name (from code)";
            // 
            // LoadFromFileBtn
            // 
            this.LoadFromFileBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.LoadFromFileBtn.BackColor = System.Drawing.Color.LightSteelBlue;
            this.LoadFromFileBtn.Location = new System.Drawing.Point(12, 550);
            this.LoadFromFileBtn.Name = "LoadFromFileBtn";
            this.LoadFromFileBtn.Size = new System.Drawing.Size(140, 23);
            this.LoadFromFileBtn.TabIndex = 8;
            this.LoadFromFileBtn.Text = "Load From File";
            this.LoadFromFileBtn.UseVisualStyleBackColor = false;
            this.LoadFromFileBtn.Click += new System.EventHandler(this.LoadFromFileBtn_Click);
            // 
            // DischargeCountHeading
            // 
            this.DischargeCountHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle) ((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.DischargeCountHeading.Location = new System.Drawing.Point(337, 67);
            this.DischargeCountHeading.Name = "DischargeCountHeading";
            this.DischargeCountHeading.Size = new System.Drawing.Size(87, 16);
            this.DischargeCountHeading.TabIndex = 5;
            this.DischargeCountHeading.Text = "Discharges";
            // 
            // WEditHospitalTable
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(770, 575);
            this.Controls.Add(this.LoadFromFileBtn);
            this.Name = "WEditHospitalTable";
            this.Text = "Edit Hospital Table";
            this.Controls.SetChildIndex(this.Buttons, 0);
            this.Controls.SetChildIndex(this.LoadFromFileBtn, 0);
            this.Controls.SetChildIndex(this.WorkArea, 0);
            this.Controls.SetChildIndex(this.Banner, 0);
            this.WorkArea.ResumeLayout(false);
            this.WorkArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		private void LoadFromFileBtn_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The dialog is modal, so the reload below waits until it closes.
				WLoadHospitals wLoadHospitals = new WLoadHospitals();
				wLoadHospitals.ShowDialog(this);
				// Clearing first matters. GetHospitals appends to the list and starts placing rows
				// from the heading again, so without it old and new rows would overlap on screen
				// and both sets would sit in the list CompleteScreen walks.
				ClearHospitals();
				GetHospitals();
			}
			catch (SqlException ex)
			{
				@global.Logger.ShowError(ex);
			}
			catch (Exception ex)
			{
				@global.Logger.ShowError(ex);
			}
		}
	}
}
