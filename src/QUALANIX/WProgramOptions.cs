/*
 * Edits the database connection and the program options in one dialog. The constructor fills every
 * control from the db* globals and global.options. CompleteScreen writes them back: it updates the
 * globals, stores the connection under the current-user registry key, rebuilds and tests the
 * connection string, then copies the options into global.options. The static GetDsnFromRegistry
 * reads the same registry values at other times, and both paths end in BuildConnectionString, so
 * dbSecureConnString always reflects the db* globals. The layout helpers share rowLoc, so the
 * order of AddHeading and AddRow calls is the top-to-bottom order on screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace QUALANIX
{
	/// <summary>
	/// Program Options dialog: the database connection (kept in the registry and in global) and the
	/// program options kept in QI_OPTIONS (Options.SaveProgramOptions).
	/// </summary>
	public class WProgramOptions : QIScreen
	{
		/// <summary>
		/// These defaults fill in when a global is null or a registry value is missing or empty.
		/// </summary>
		private const string DefaultServer = "(local)";
		private const string DefaultDatabase = "qualityindicators";

		private TextBox Server;
		private TextBox Database;
		private ComboBox Authentication;
		private TextBox UserName;
		private TextBox Password;

		private ComboBox BirthWeightOption;
		private TextBox TextSeparator;
		private NumericUpDown QueryFlagTimeout;
		private NumericUpDown QueryLongTimeout;
		private NumericUpDown QueryShortTimeout;
		private NumericUpDown MaxRowsInReadabilityCheck;
		private NumericUpDown MaxLogFileSizeBytes;
		private CheckBox ShowQueriesToLog;
		private TextBox LogFile;
		private NumericUpDown MaxIndividualErrorsToLog;
		private NumericUpDown MaxTotalErrorsToLog;
		private NumericUpDown NumRowsBetweenLogMessages;
		private NumericUpDown MaxHosptitalsCheck;
		private NumericUpDown Seed1;
		private NumericUpDown Seed2;

		/// <summary>
		/// Top-left of the next label. AddRow and AddHeading advance only its Y, so every row is
		/// stacked in call order.
		/// </summary>
		private Point rowLoc = new Point(20, 60);

		public WProgramOptions()
		{
			// Must run first, because every control used below is created there.
			InitializeComponent();
			Buttons.OkBtn.Visible = true;
			Buttons.NextBtn.Visible = false;
			Buttons.BackBtn.Visible = false;
			Buttons.OkBtn.Text = "Save";
			this.AcceptButton = Buttons.OkBtn;
			helpPage = Help.Program_Options;

			// Database connection
			Server.Text = global.dbServer != null ? global.dbServer : DefaultServer;
			Database.Text = global.dbDatabase != null ? global.dbDatabase : DefaultDatabase;
			// Index 0 is Windows and 1 is SQL Server, matching the Items order in
			// InitializeComponent. A null auth mode is shown as Windows.
			Authentication.SelectedIndex = (global.dbAuthmode == null || global.dbAuthmode == global.WINDOWS_AUTH) ? 0 : 1;
			UserName.Text = global.dbUsername != null ? global.dbUsername : "";
			Password.Text = global.ExtractStringFromSS(global.dbSecurePassword);
			// Syncs the user name and password fields with the initial selection.
			Authentication_Changed(null, null);

			// Program options
			Options o = global.options;
			// A stored index outside the grouper's list falls back to the default. For example, -1
			// or Length itself selects DefaultBirthWeightOption.
			if (o.BirthWeightOption >= 0 && o.BirthWeightOption < APRDRG_Grouper.BirthWeightOptions.Length)
				BirthWeightOption.SelectedIndex = o.BirthWeightOption;
			else
				BirthWeightOption.SelectedIndex = APRDRG_Grouper.DefaultBirthWeightOption;
			TextSeparator.Text = o.TextSeparator.ToString();
			// SetValue clamps each stored value to the control's range, so an out-of-range value
			// in QI_OPTIONS cannot throw here.
			SetValue(QueryFlagTimeout, o.QueryFlagTimeout);
			SetValue(QueryLongTimeout, o.QueryLongTimeout);
			SetValue(QueryShortTimeout, o.QueryShortTimeout);
			SetValue(MaxRowsInReadabilityCheck, o.MaxRowsInReadabilityCheck);
			SetValue(MaxLogFileSizeBytes, o.MaxLogFileSizeBytes);
			ShowQueriesToLog.Checked = o.ShowQueriesToLog;
			LogFile.Text = global.LogFilename != null ? global.LogFilename : "";
			SetValue(MaxIndividualErrorsToLog, o.MaxIndividualErrorsToLog);
			SetValue(MaxTotalErrorsToLog, o.MaxTotalErrorsToLog);
			SetValue(NumRowsBetweenLogMessages, o.NumRowsBetweenLogMessages);
			SetValue(MaxHosptitalsCheck, o.MaxHosptitalsCheck);
			SetValue(Seed1, o.Seed1);
			SetValue(Seed2, o.Seed2);
			// The seeds are shown only when the "Show Prediction Module Seeds" option is set.
			Seed1.Enabled = Seed2.Enabled = o.ShowSeed;
		}

		#region Database connection (registry and globals)

		/// <summary>
		/// Reads the database values under REGISTRY_KEY (current user first, then local machine)
		/// into global and rebuilds global.dbSecureConnString from them.
		/// </summary>
		public static void GetDsnFromRegistry()
		{
			// The local-machine key is consulted only when the current user has none. If neither
			// exists, the globals and the connection string are left as they were.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(global.REGISTRY_KEY);
			if (key == null)
				key = Registry.LocalMachine.OpenSubKey(global.REGISTRY_KEY);
			if (key == null)
				return;

			// RegistryValue treats an empty string as missing, so an empty SERVER_KEY still yields
			// "(local)".
			global.dbServer = RegistryValue(key, global.SERVER_KEY, DefaultServer);
			global.dbDatabase = RegistryValue(key, global.DATABASE_KEY, DefaultDatabase);
			global.dbAuthmode = RegistryValue(key, global.AUTHTYPE_KEY, global.WINDOWS_AUTH);
			global.dbUsername = RegistryValue(key, global.USERNAME_KEY, "");
			SetPassword(RegistryValue(key, global.PASSWORD_KEY, ""));
			key.Close();

			BuildConnectionString();
		}

		/// <summary>
		/// Writes the connection details, without the password, to the session log.
		/// </summary>
		public static void LogDatabase()
		{
			string auth = (global.dbAuthmode == null || global.dbAuthmode == global.WINDOWS_AUTH)
				? "Windows authentication"
				: "SQL Server authentication, user " + global.dbUsername;
			global.Logger.Log("\nDatabase server: " + (global.dbServer != null ? global.dbServer : DefaultServer)
				+ ", database: " + (global.dbDatabase != null ? global.dbDatabase : DefaultDatabase)
				+ ", " + auth);
		}

		private static string RegistryValue(RegistryKey key, string name, string defaultValue)
		{
			object obj = key.GetValue(name);
			// Example: a value stored as "" returns defaultValue, and a non-string value returns
			// its ToString().
			return (obj == null || obj.ToString().Length == 0) ? defaultValue : obj.ToString();
		}

		private static void SetPassword(string password)
		{
			// Clearing first is what keeps the new password from being appended to the old one.
			global.dbSecurePassword.Clear();
			foreach (char c in password)
				global.dbSecurePassword.AppendChar(c);
		}

		/// <summary>
		/// Rebuilds global.dbSecureConnString from the db* globals. WINDOWS_AUTH ("0") means
		/// integrated security, anything else a SQL Server login.
		/// </summary>
		private static void BuildConnectionString()
		{
			// Example: server "(local)", database "qualityindicators" and WINDOWS_AUTH give "Data
			// Source=(local);Initial Catalog=qualityindicators;Integrated Security=SSPI;". Only
			// the exact WINDOWS_AUTH value takes the integrated branch.
			string s = "Data Source=" + global.dbServer + ";Initial Catalog=" + global.dbDatabase + ";";
			if (global.dbAuthmode == global.WINDOWS_AUTH)
				s += "Integrated Security=SSPI;";
			else
				s += "User ID=" + global.dbUsername + ";Password=" + global.ExtractStringFromSS(global.dbSecurePassword) + ";";

			// The same SecureString object is shared, so it is emptied before it is filled again.
			global.dbSecureConnString.Clear();
			foreach (char c in s)
				global.dbSecureConnString.AppendChar(c);
		}

		#endregion

		#region Screen actions

		private void Authentication_Changed(object sender, EventArgs e)
		{
			// Credentials are editable only for index 1, SQL Server authentication.
			UserName.Enabled = Password.Enabled = (Authentication.SelectedIndex == 1);
		}

		public override bool ValidateUserInput()
		{
			// Trimmed, so names made only of spaces are rejected too.
			if (Server.Text.Trim().Length == 0 || Database.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "Enter a database server and a database name.", "Program Options");
				return false;
			}
			// MaxLength is 1, so this only rejects an empty box. It guarantees that Text[0] exists
			// in CompleteScreen.
			if (TextSeparator.Text.Length != 1)
			{
				MessageBox.Show(this, "The text separator must be a single character.", "Program Options");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Save: the connection goes to the registry (current user) and the globals, the program
		/// options to global.options and QI_OPTIONS.
		/// </summary>
		public override void CompleteScreen()
		{
			// The globals and the password are set before BuildConnectionString, so the test below
			// uses the values just entered.
			global.dbServer = Server.Text.Trim();
			global.dbDatabase = Database.Text.Trim();
			global.dbAuthmode = Authentication.SelectedIndex == 0 ? global.WINDOWS_AUTH : "1";
			global.dbUsername = UserName.Text;
			SetPassword(Password.Text);
			BuildConnectionString();

			try
			{
				// CreateSubKey opens the key or creates it. Writing to the current user makes
				// these the values GetDsnFromRegistry finds first. A registry failure is reported,
				// but the save continues.
				RegistryKey key = Registry.CurrentUser.CreateSubKey(global.REGISTRY_KEY);
				key.SetValue(global.SERVER_KEY, global.dbServer);
				key.SetValue(global.DATABASE_KEY, global.dbDatabase);
				key.SetValue(global.AUTHTYPE_KEY, global.dbAuthmode);
				key.SetValue(global.USERNAME_KEY, global.dbUsername);
				key.SetValue(global.PASSWORD_KEY, Password.Text);
				key.Close();
			}
			catch (Exception ex)
			{
				global.Logger.ShowError("saving the database settings to the registry", ex);
			}
			LogDatabase();

			// A non-null result is the failure message. It also blocks SaveProgramOptions further
			// down.
			string dbError = global.MainWindow.TestDatabase(global.ExtractStringFromSS(global.dbSecureConnString));
			if (dbError != null)
				global.Logger.ShowError("Could not connect to the database: " + dbError);

			Options o = global.options;
			o.BirthWeightOption = BirthWeightOption.SelectedIndex;
			// ValidateUserInput has already ensured exactly one character.
			o.TextSeparator = TextSeparator.Text[0];
			o.QueryFlagTimeout = (int)QueryFlagTimeout.Value;
			o.QueryLongTimeout = (int)QueryLongTimeout.Value;
			o.QueryShortTimeout = (int)QueryShortTimeout.Value;
			o.MaxRowsInReadabilityCheck = (int)MaxRowsInReadabilityCheck.Value;
			o.MaxLogFileSizeBytes = (int)MaxLogFileSizeBytes.Value;
			o.ShowQueriesToLog = ShowQueriesToLog.Checked;
			o.MaxIndividualErrorsToLog = (int)MaxIndividualErrorsToLog.Value;
			o.MaxTotalErrorsToLog = (int)MaxTotalErrorsToLog.Value;
			o.NumRowsBetweenLogMessages = (int)NumRowsBetweenLogMessages.Value;
			o.MaxHosptitalsCheck = (int)MaxHosptitalsCheck.Value;
			// The seed controls allow up to uint.MaxValue, so the unsigned cast keeps the full
			// range.
			o.Seed1 = (uint)Seed1.Value;
			o.Seed2 = (uint)Seed2.Value;
			// The log reads these two under their global names.
			debug.showEveryQuery = o.ShowQueriesToLog;
			global.MaxLogFileSizeBytes = o.MaxLogFileSizeBytes;
			// A new session log file is opened and kept in the registry (LOG_FILE).
			if (LogFile.Text.Trim() != (global.LogFilename != null ? global.LogFilename : ""))
				global.Logger.ChangeLogFile(LogFile.Text.Trim());

			// The save needs the names read from QI_OPTIONS, so it runs only once they have been
			// read from a reachable database.
			if (o.optionsHaveBeenRead && dbError == null)
				o.SaveProgramOptions();

			// Runs after all the saving, whatever the outcome of the registry write or the
			// database test.
			base.CompleteScreen();
		}

		#endregion

		#region Layout

		private static void SetValue(NumericUpDown n, decimal value)
		{
			// Example: with Minimum 0 and Maximum int.MaxValue, a stored -5 shows as 0.
			n.Value = Math.Max(n.Minimum, Math.Min(n.Maximum, value));
		}

		/// <summary>
		/// Every numeric field starts at 0 and has only its upper bound chosen by the caller.
		/// </summary>
		private NumericUpDown Number(decimal maximum)
		{
			NumericUpDown n = new NumericUpDown();
			n.Minimum = 0;
			n.Maximum = maximum;
			n.Size = new Size(120, 20);
			return n;
		}

		/// <summary>
		/// Adds a label and its control as the next row of the work area.
		/// </summary>
		private void AddRow(string label, Control control)
		{
			Label l = new Label();
			l.Text = label;
			l.Location = rowLoc;
			l.Size = new Size(240, 20);
			// The control sits 250 px right of the label and 2 px higher, so its text lines up
			// with the label.
			control.Location = new Point(rowLoc.X + 250, rowLoc.Y - 2);
			WorkArea.Controls.Add(l);
			WorkArea.Controls.Add(control);
			// Each row takes 26 px.
			rowLoc.Y += 26;
		}

		private void AddHeading(string heading)
		{
			Label l = new Label();
			l.Text = heading;
			l.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
			// A heading adds 6 px above itself and 24 px below, setting each section apart from
			// the one before.
			rowLoc.Y += 6;
			l.Location = rowLoc;
			l.Size = new Size(400, 20);
			WorkArea.Controls.Add(l);
			rowLoc.Y += 24;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.WorkArea.AutoScroll = true;
			this.WorkArea.Size = new Size(590, 640);
			this.ClientSize = new Size(590, 720);

			Label title = new Label();
			title.Text = "Program Options";
			title.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
			title.Location = new Point(200, 18);
			title.AutoSize = true;
			WorkArea.Controls.Add(title);

			Server = new TextBox();
			Server.Size = new Size(250, 20);
			Database = new TextBox();
			Database.Size = new Size(250, 20);
			Authentication = new ComboBox();
			Authentication.DropDownStyle = ComboBoxStyle.DropDownList;
			Authentication.Size = new Size(250, 21);
			Authentication.Items.AddRange(new object[] { "Windows authentication", "SQL Server authentication" });
			Authentication.SelectedIndexChanged += new EventHandler(Authentication_Changed);
			UserName = new TextBox();
			UserName.Size = new Size(250, 20);
			Password = new TextBox();
			Password.Size = new Size(250, 20);
			Password.PasswordChar = '*';

			AddHeading("Database");
			AddRow("Server", Server);
			AddRow("Database", Database);
			AddRow("Authentication", Authentication);
			AddRow("User name", UserName);
			AddRow("Password", Password);

			BirthWeightOption = new ComboBox();
			BirthWeightOption.DropDownStyle = ComboBoxStyle.DropDownList;
			BirthWeightOption.Size = new Size(290, 21);
			BirthWeightOption.Items.AddRange(APRDRG_Grouper.BirthWeightOptions);
			TextSeparator = new TextBox();
			TextSeparator.Size = new Size(30, 20);
			TextSeparator.MaxLength = 1;
			QueryFlagTimeout = Number(int.MaxValue);
			QueryLongTimeout = Number(int.MaxValue);
			QueryShortTimeout = Number(int.MaxValue);
			MaxRowsInReadabilityCheck = Number(int.MaxValue);
			MaxLogFileSizeBytes = Number(int.MaxValue);
			ShowQueriesToLog = new CheckBox();
			LogFile = new TextBox();
			LogFile.Size = new Size(290, 20);
			MaxIndividualErrorsToLog = Number(int.MaxValue);
			MaxTotalErrorsToLog = Number(int.MaxValue);
			NumRowsBetweenLogMessages = Number(int.MaxValue);
			MaxHosptitalsCheck = Number(int.MaxValue);
			Seed1 = Number(uint.MaxValue);
			Seed2 = Number(uint.MaxValue);

			AddHeading("Data Load");
			AddRow("APR-DRG Birthweight Option", BirthWeightOption);
			AddRow("Text Separator", TextSeparator);
			AddRow("Maximum rows in readability check", MaxRowsInReadabilityCheck);
			AddRow("Rows Loaded Between Log Messages", NumRowsBetweenLogMessages);
			AddRow("Max Individual Errors To Log", MaxIndividualErrorsToLog);
			AddRow("Max Total Errors To Log", MaxTotalErrorsToLog);
			AddHeading("Queries and Log");
			AddRow("Indicator Flag Query Timeout (seconds)", QueryFlagTimeout);
			AddRow("Long Query Timeout (seconds)", QueryLongTimeout);
			AddRow("Short Query Timeout (seconds)", QueryShortTimeout);
			AddRow("Max Log File Size (bytes)", MaxLogFileSizeBytes);
			AddRow("Show Queries To User", ShowQueriesToLog);
			AddRow("Session log file", LogFile);
			AddHeading("Reports");
			AddRow("Maximum number of Hospitals for selection", MaxHosptitalsCheck);
			AddRow("Prediction Module Seed 1", Seed1);
			AddRow("Prediction Module Seed 2", Seed2);

			this.Name = "WProgramOptions";
			this.Text = "Program Options";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
