/*
 * Main application form: it lays out a side menu, a session log panel and status labels, and on
 * its first Load it runs the startup sequence. That sequence reads directory and database settings
 * from the registry, tests the database connection, and loads options. Then it either shows the
 * splash screen or, when arguments were given, hands them to the command-line processor and exits.
 * State is shared through the global class: the constructor publishes this window and its log
 * panel there, and every later step logs through global.Logger. The remaining public methods are
 * entry points for saving the log, exporting data and opening reports on their own thread.
 */
namespace QUALANIX
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Security;
    using System.Security.Principal;
    using System.Threading;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using RARates;

    /// <summary>
    /// Top-level window; it is also reachable as global.MainWindow once constructed.
    /// </summary>
    public class MainWindow : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.StatusBar StatusBar1;
        internal System.Windows.Forms.StatusBarPanel StatusBarPanel1;
        internal System.Windows.Forms.ImageList ilStandard;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.PictureBox QUALANIX_Logo;
        private System.Windows.Forms.PictureBox OBNERIA_Logo;
        private LogWindow Logger;
        private System.Windows.Forms.TextBox FocusBlackHole;
        private System.Windows.Forms.Label SessionLogLabel;
        private System.Windows.Forms.Label VersionLabel;
        private System.Windows.Forms.Label ReleaseDate;
        private QUALANIXMenu MyMenu;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.Label RowsLabel;
        private System.Windows.Forms.Label FileLoaded;
        private System.Windows.Forms.Label RowsLoaded;
        private bool ProgramStarted = false;
        /// <summary>
        /// Null means an interactive start; non-null sends Load down the command-line path, which
        /// ends by exiting the program.
        /// </summary>
        private string[] args = null;

        /// <summary>
        /// The chained parameterless constructor runs first, so its debug fallback sees args still
        /// null; the assignment here then replaces whatever that fallback set, even with null.
        /// </summary>
        public MainWindow( string[] args ) : this()
        {
            this.args = args;
        }

        public MainWindow()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Debug-configured arguments apply only when none were supplied through a constructor.
            if ( args == null && debug.CommandLineOptions != null )
            {
                args = debug.CommandLineOptions;
            }


            global.MainWindow = this;

            Resize += new EventHandler( MainWindow_Resize );
            // Called once by hand after InitializeComponent, because the handler dereferences
            // Logger, MyMenu and the labels; this lays them out for the current size before any
            // resize event arrives.
            MainWindow_Resize( null, null );
            Load += new EventHandler( MainWindow_Load );

            ReleaseDate.Text = global.ReleaseVersion;

            // Create logger for global use
            global.Logger = Logger;

            debug.WarnOnDebugSettings();
        }

        /// <summary>
        /// The ProgramStarted flag makes the startup sequence run only
        /// once per window.
        /// </summary>
        private void MainWindow_Load( object sender, System.EventArgs e )
        {
            if ( this.ProgramStarted )
            {
                return;
            }
            this.ProgramStarted = true;

            Logger.Log( "\nQuality Indicators Version " + global.ReleaseVersion );
            Logger.Log( "\n\nStarting program at " + DateTime.Now.ToString() );

            // Must come before the connection test, since it fixes directory paths and reads the
            // stored database settings when the registry key exists.
            GetLocationsFromRegistry();

            // Make sure we can connect
            String dsn = global.ExtractStringFromSS( global.dbSecureConnString );
            // TestDatabase returns null on success or an error message on failure.
            String connectError = this.TestDatabase( dsn );
            if ( connectError != null )
            {
                System.Windows.Forms.MessageBox.Show( this, connectError + "\n\nChange your database.", "Failed to connect to database" );

                // prior to 5.0 SP1, leaving open this program and dbOptions simultaneously caused loss of heap space and hang on RawRates
                // modified so that user closes program to access dbOptions, then restarts program
                String originalConnStr = global.ExtractStringFromSS( global.dbSecureConnString );
                // Modal: startup waits here. If the connection string is unchanged afterwards the
                // window closes; if it changed, startup continues without testing the new string.
                WProgramOptions g = new WProgramOptions();
                g.ShowDialog();
                if ( global.ExtractStringFromSS( global.dbSecureConnString ).Equals( originalConnStr ) )
                {
                    this.Close();
                    return;
                }
            }

            // Options are read only after a connection is available (or a new string was chosen).
            global.options.GetOptionsFromDatabase();

            ShowCurrentFile();
            bool firstRun = global.options.FirstRun;

            CheckAdminPrivileges();

            // No arguments means an interactive session: check the display, then maybe show the
            // splash screen.
            if ( args == null )
            {
                CheckScreenResolution();
                if ( !global.options.SkipSplash )
                {
                    // Show splash screen
                    SplashScreen s = new SplashScreen();
                    DialogResult sResult = s.ShowDialog();
                    // Yes on the splash screen starts the wizard with this window as owner.
                    if ( sResult == DialogResult.Yes )
                    {
                        QIWizard();
                        return;
                    }
                }
            }
            else
            {
                CommandLineProcessor c = new CommandLineProcessor( args );
                // A true result means the results viewer was launched; the window then stays open
                // and the error is logged instead of exiting.
                bool resultsViewerLaunched = c.RunCommandLine();
                if ( resultsViewerLaunched )
                {
                    global.Logger.ShowError( "Leaving window open due to errors" );
                    return;
                }
                else
                {
                    // Deferred until the Load handler has returned, so the window is not taken
                    // down while it is still being shown.
                    this.BeginInvoke( new MethodInvoker( this.ExitProgram ) );
                }
            }
        }

        public void CheckScreenResolution()
        {
            // Uses the primary screen only, whatever screen the window is on. For 1280 x 720 the
            // height test fails, so the message shows 1280 x 720; startup continues either way.
            System.Drawing.Rectangle r = Screen.PrimaryScreen.Bounds;
            global.Logger.Log( "Your screen size is (" + r.Width.ToString() + ", " + r.Height.ToString() + ")" );

            // Changed to 1024 x 768 per HHSIT Branch Review recommendation 
            if ( ( r.Width < 1024 ) || ( r.Height < 768 ) )
            {
                System.Windows.Forms.MessageBox.Show( "\nThe minimum screen resolution for this program is 1024 x 768\n" +
                    "Your display size is " + r.Width.ToString() + " x " + r.Height.ToString() +
                    "\n\nPlease exit this program and resize your display.  Contact your local IT support for more information." );
            }
        }

        public void CheckAdminPrivileges()
        {
            bool isInRole;

            WindowsIdentity Id;
            Id = WindowsIdentity.GetCurrent();
            WindowsPrincipal prinIn = new WindowsPrincipal( Id );
            // The result is only logged; nothing else depends on it.
            isInRole = prinIn.IsInRole( WindowsBuiltInRole.Administrator );

            if ( !isInRole )
            {
                global.Logger.Log( "\nApplication is not running as Administrator." );
            }
            else
            {
                global.Logger.Log( "\nApplication is running as Administrator." );
            }
        }

        public void GetLocationsFromRegistry()
        {
            RegistryKey key = null;
            try
            {
                // The per-user key takes priority; the machine-wide key is a fallback.
                key = Registry.CurrentUser.OpenSubKey( global.REGISTRY_KEY );
                if ( key == null )
                {
                    key = Registry.LocalMachine.OpenSubKey( global.REGISTRY_KEY );
                }
                if ( key == null )
                {
                    // Returning here leaves every global path and the connection string at their
                    // existing defaults.
                    global.Logger.Log( "\n\nThis software has not been entered into your registry.\n" +
                     "Attempting to connect to the default local database using Windows NT authentication. \n" );
                    return;
                }

                // Get the locations of the files in the registry, or use the values in configfile as defaults
                global.ProgramFiles = GetDirFromKey( key, global.PROGRAMDIR_KEY, global.ProgramFiles );
                // GetDirFromKey ends each path with a backslash, so the joins below are plain
                // concatenation: a program directory ending in "Tools" becomes "Tools\" and the
                // web path "Tools\WebStubs".
                global.UserAppDataFiles = GetDirFromKey( key, global.USERAPPDATADIR_KEY, global.UserAppDataFiles );
                global.CommonAppDataFiles = GetDirFromKey( key, global.COMMONAPPDATADIR_KEY, global.CommonAppDataFiles );
                global.WebFilesPath = global.ProgramFiles + "WebStubs";

                // Setup static files
                global.AprFilename = global.ProgramFiles + global.AprFilename;
                // These prefix the existing global values in place, so a second call would prefix
                // again; the ProgramStarted check in Load limits it to one call per window.
                global.AprMapFilename = global.ProgramFiles + global.AprMapFilename;
                global.helpURL = global.ProgramFiles + global.helpURL;

                // Get the database name if there is one
                WProgramOptions.GetDsnFromRegistry();
                WProgramOptions.LogDatabase();
            }
            catch ( IOException ex )
            {
                global.Logger.ShowError( ex );
            }
            catch ( Exception ex )
            {
                global.Logger.ShowError( ex );
            }
            finally
            {
                // Runs on every exit path, including the early return when no key exists.
                if ( key != null )
                    key.Close();
            }
        }

        /// <summary>
        /// Returns the registry value named dirKey, or defaultDir if it is absent, always ending in
        /// a backslash.
        /// </summary>
        private string GetDirFromKey( RegistryKey key, string dirKey, string defaultDir )
        {
            // return default if there's no value
            string path = defaultDir;

            // GetValue gives null for a missing value, which keeps the default.
            object obj = key.GetValue( dirKey );
            if ( obj != null )
            {
                path = obj.ToString();
            }

            // Add a backslash if necessary
            if ( !path.EndsWith( "\\" ) )
            {
                path += "\\";
            }
            return path;
        }

        /// <summary>
        /// Opens and closes a throwaway connection. It returns null on success, a fixed message if
        /// the connection is not Open, or the exception text if opening throws.
        /// </summary>
        public string TestDatabase( string dsn )
        {
            // Verify you can connect to a database
            try
            {
                SqlConnection testconn = new SqlConnection( dsn );
                testconn.Open();
                if ( testconn.State != ConnectionState.Open )
                {
                    return "Could not open database";
                }
                testconn.Close();
                testconn.Dispose();
                testconn = null;
                return null;
            }
            catch ( Exception ex )
            {
                return ex.Message;
            }
        }

        public void QIWizard()
        {
            // The Wizard is built with this window and the value 1; no reference to it is kept
            // here.
            new Wizard( this, 1 );
        }

        public void ExportData()
        {
            WSaveData sd = new WSaveData();
            // Back and Next are hidden and CalledFromWizard is false so the save dialog works on
            // its own, opened from the menu.
            sd.Buttons.BackBtn.Visible = false;
            sd.Buttons.NextBtn.Visible = false;
            sd.CalledFromWizard = false;
            sd.ShowDialog( this );
        }

        #region resizing code

        private void MainWindow_Resize( object sender, System.EventArgs e )
        {
            // Positions derive from the window size. For 1000 x 700 with a 178-wide menu:
            // ReleaseDate y = 610, VersionLabel y = 595, Logger 782 x 315 at (198, 295),
            // SessionLogLabel y = 255.
            ReleaseDate.Location = new Point( 10, this.Size.Height - 90 );
            VersionLabel.Location = new Point( ReleaseDate.Location.X, ReleaseDate.Location.Y - 15 );
            // Set size to take up remaining space, minus the margin
            Logger.Size = new Size( this.Size.Width - MyMenu.Size.Width - 40, (int) Math.Ceiling( this.Size.Height * 0.45 ) );
            Logger.Location = new Point( MyMenu.Size.Width + 20, (int) Math.Ceiling( this.Size.Height * 0.45 - 20 ) );
            SessionLogLabel.Location = new Point( Logger.Location.X, Logger.Location.Y - 40 );
            return;
        }
        #endregion

        /// <summary>
        /// Called before the Data Load Report is shown from the menu: brings the shown file name
        /// and loaded row count up to date with the options.
        /// </summary>
        public void LoadDataLoadReport()
        {
            ShowCurrentFile();
        }

        public void ShowCurrentFile()
        {
            // LoadedRows of -1 means no rows are loaded, shown as "--"; a null filename shows
            // "None".
            FileLoaded.Text = global.options.LoadedInputFilename != null ? global.options.LoadedInputFilename : "None";
            RowsLoaded.Text = global.options.LoadedRows != -1 ? global.options.LoadedRows.ToString() : "--";
        }

        public void SaveSessionLog()
        {
            string fullFilename;

            // Create save dialog
            SaveFileDialog sFileMenu = new SaveFileDialog();

            try
            {
                DateTime sessionLogDate = DateTime.Today;
                string dateString = sessionLogDate.ToString( "yyMMdd" );
                // Default name carries a two-digit year, month and day; if formatting throws, the
                // undated name is used.
                sFileMenu.FileName = "qi_session_log_" + dateString + ".rtf";
            }
            catch
            {
                sFileMenu.FileName = "qi_session_log.rtf";
            }

            try
            {
                sFileMenu.InitialDirectory = global.WorkingDirectory;
                sFileMenu.Filter = "Rich Text Files (*.rtf) | *.rtf";
                DialogResult result = sFileMenu.ShowDialog();
                // Cancel or an empty name saves nothing and logs nothing.
                if ( result != DialogResult.Cancel && !sFileMenu.FileName.Equals( "" ) )
                {
                    fullFilename = sFileMenu.FileName;
                    global.Logger.SaveRTF( fullFilename );
                    global.Logger.Log( "Saved session log to " + fullFilename );
                }
            }
            catch ( IOException ex )
            {
                global.Logger.ShowError( ex );
            }
            catch ( Exception ex )
            {
                global.Logger.ShowError( ex );
            }
        }


        /// <summary>
        /// Closes all forms and ends the message loops; used as the command-line path's last step.
        /// </summary>
        public void ExitProgram()
        {
            // Kill all threads and exit
            Application.Exit();
        }


        // --------------------
        // Launch Stratified Report Thread
        // --------------------

        public void ShowReportsThread()
        {
            // No owner: the main window belongs to the UI thread, not to this one.
            StratifiedReports sr = new StratifiedReports();
            // ShowDialog blocks this thread until the dialog closes, so the dialog's message loop
            // runs on this thread, leaving the main window responsive.
            sr.ShowDialog();
        }

        public void ShowReports()
        {
            Thread backgroundThread = new Thread( new ThreadStart( ShowReportsThread ) );
            // Windows Forms dialogs need a single-threaded apartment; this must be set before
            // Start.
            backgroundThread.SetApartmentState( ApartmentState.STA );
            backgroundThread.Start();
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QUALANIX.MainWindow));
            this.StatusBar1 = new System.Windows.Forms.StatusBar();
            this.StatusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.ilStandard = new System.Windows.Forms.ImageList(this.components);
            this.QUALANIX_Logo = new System.Windows.Forms.PictureBox();
            this.OBNERIA_Logo = new System.Windows.Forms.PictureBox();
            this.FocusBlackHole = new System.Windows.Forms.TextBox();
            this.SessionLogLabel = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.ReleaseDate = new System.Windows.Forms.Label();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.RowsLabel = new System.Windows.Forms.Label();
            this.FileLoaded = new System.Windows.Forms.Label();
            this.RowsLoaded = new System.Windows.Forms.Label();
            this.MyMenu = new QUALANIXMenu();
            this.Logger = new LogWindow();
            ((System.ComponentModel.ISupportInitialize)(this.StatusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.QUALANIX_Logo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OBNERIA_Logo)).BeginInit();
            this.SuspendLayout();
            // 
            // StatusBar1
            // 
            this.StatusBar1.Location = new System.Drawing.Point(0, 675);
            this.StatusBar1.Name = "StatusBar1";
            this.StatusBar1.ShowPanels = true;
            this.StatusBar1.Size = new System.Drawing.Size(880, 22);
            this.StatusBar1.TabIndex = 50;
            // 
            // StatusBarPanel1
            // 
            this.StatusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.StatusBarPanel1.Name = "StatusBarPanel1";
            this.StatusBarPanel1.Text = "Ready";
            this.StatusBarPanel1.Width = 864;
            // 
            // ilStandard
            // 
            this.ilStandard.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilStandard.ImageStream")));
            this.ilStandard.TransparentColor = System.Drawing.Color.Silver;
            this.ilStandard.Images.SetKeyName( 0, "" );
            this.ilStandard.Images.SetKeyName( 1, "" );
            this.ilStandard.Images.SetKeyName( 2, "" );
            this.ilStandard.Images.SetKeyName( 3, "" );
            this.ilStandard.Images.SetKeyName( 4, "" );
            this.ilStandard.Images.SetKeyName( 5, "" );
            this.ilStandard.Images.SetKeyName( 6, "" );
            this.ilStandard.Images.SetKeyName( 7, "" );
            this.ilStandard.Images.SetKeyName( 8, "" );
            this.ilStandard.Images.SetKeyName( 9, "" );
            this.ilStandard.Images.SetKeyName( 10, "" );
            this.ilStandard.Images.SetKeyName( 11, "" );
            this.ilStandard.Images.SetKeyName( 12, "" );
            this.ilStandard.Images.SetKeyName( 13, "" );
            this.ilStandard.Images.SetKeyName( 14, "" );
            this.ilStandard.Images.SetKeyName( 15, "" );
            // 
            // QUALANIX_Logo
            // 
            this.QUALANIX_Logo.BackColor = System.Drawing.Color.Silver;
            this.QUALANIX_Logo.Image = ((System.Drawing.Image)(resources.GetObject("QUALANIX_Logo.Image")));
            this.QUALANIX_Logo.Location = new System.Drawing.Point(304, 88);
            this.QUALANIX_Logo.Name = "QUALANIX_Logo";
            this.QUALANIX_Logo.Size = new System.Drawing.Size(304, 88);
            this.QUALANIX_Logo.TabIndex = 36;
            this.QUALANIX_Logo.TabStop = false;
            // 
            // OBNERIA_Logo
            // 
            this.OBNERIA_Logo.BackColor = System.Drawing.Color.Silver;
            this.OBNERIA_Logo.Image = ((System.Drawing.Image)(resources.GetObject("OBNERIA_Logo.Image")));
            this.OBNERIA_Logo.Location = new System.Drawing.Point(688, 64);
            this.OBNERIA_Logo.Name = "OBNERIA_Logo";
            this.OBNERIA_Logo.Size = new System.Drawing.Size(160, 168);
            this.OBNERIA_Logo.TabIndex = 37;
            this.OBNERIA_Logo.TabStop = false;
            // 
            // FocusBlackHole
            // 
            this.FocusBlackHole.BackColor = System.Drawing.Color.Silver;
            this.FocusBlackHole.BorderStyle = BorderStyle.None;
            this.FocusBlackHole.Location = new System.Drawing.Point(488, 240);
            this.FocusBlackHole.Multiline = true;
            this.FocusBlackHole.Name = "FocusBlackHole";
            this.FocusBlackHole.ReadOnly = true;
            this.FocusBlackHole.Size = new System.Drawing.Size(8, 8);
            this.FocusBlackHole.TabIndex = 0;
            // 
            // SessionLogLabel
            // 
            this.SessionLogLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SessionLogLabel.Location = new System.Drawing.Point(200, 296);
            this.SessionLogLabel.Name = "SessionLogLabel";
            this.SessionLogLabel.Size = new System.Drawing.Size(100, 23);
            this.SessionLogLabel.TabIndex = 40;
            this.SessionLogLabel.Text = "QI Session Log";
            // 
            // VersionLabel
            // 
            this.VersionLabel.BackColor = System.Drawing.Color.AliceBlue;
            this.VersionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.Location = new System.Drawing.Point(16, 592);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(100, 23);
            this.VersionLabel.TabIndex = 42;
            this.VersionLabel.Text = "Version";
            // 
            // ReleaseDate
            // 
            this.ReleaseDate.BackColor = System.Drawing.Color.AliceBlue;
            this.ReleaseDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ReleaseDate.Location = new System.Drawing.Point(12, 633);
            this.ReleaseDate.Name = "ReleaseDate";
            this.ReleaseDate.Size = new System.Drawing.Size(152, 20);
            this.ReleaseDate.TabIndex = 44;
            this.ReleaseDate.Text = "Version-ReleaseDate";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.StatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusLabel.Location = new System.Drawing.Point(200, 656);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(112, 16);
            this.StatusLabel.TabIndex = 46;
            this.StatusLabel.Text = "Currently Loaded:";
            // 
            // RowsLabel
            // 
            this.RowsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RowsLabel.AutoSize = true;
            this.RowsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RowsLabel.Location = new System.Drawing.Point(680, 656);
            this.RowsLabel.Name = "RowsLabel";
            this.RowsLabel.Size = new System.Drawing.Size(46, 15);
            this.RowsLabel.TabIndex = 47;
            this.RowsLabel.Text = "Rows:";
            // 
            // FileLoaded
            // 
            this.FileLoaded.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.FileLoaded.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FileLoaded.Location = new System.Drawing.Point(312, 656);
            this.FileLoaded.Name = "FileLoaded";
            this.FileLoaded.Size = new System.Drawing.Size(320, 16);
            this.FileLoaded.TabIndex = 48;
            this.FileLoaded.Text = "None";
            // 
            // RowsLoaded
            // 
            this.RowsLoaded.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.RowsLoaded.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RowsLoaded.Location = new System.Drawing.Point(736, 656);
            this.RowsLoaded.Name = "RowsLoaded";
            this.RowsLoaded.Size = new System.Drawing.Size(96, 16);
            this.RowsLoaded.TabIndex = 49;
            this.RowsLoaded.Text = "--";
            // 
            // MyMenu
            // 
            this.MyMenu.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.MyMenu.BackColor = System.Drawing.Color.AliceBlue;
            this.MyMenu.Location = new System.Drawing.Point(0, 0);
            this.MyMenu.Name = "MyMenu";
            this.MyMenu.Size = new System.Drawing.Size(178, 680);
            this.MyMenu.TabIndex = 41;
            // 
            // Logger
            // 
            this.Logger.Anchor = AnchorStyles.None;
            this.Logger.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Logger.Location = new System.Drawing.Point(203, 335);
            this.Logger.Name = "Logger";
            this.Logger.Padding = new System.Windows.Forms.Padding(200, 250, 15, 60);
            this.Logger.Size = new System.Drawing.Size(665, 318);
            this.Logger.TabIndex = 39;
            // 
            // MainWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(880, 697);
            this.Controls.Add(this.RowsLoaded);
            this.Controls.Add(this.FileLoaded);
            this.Controls.Add(this.RowsLabel);
            this.Controls.Add(this.FocusBlackHole);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.ReleaseDate);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.MyMenu);
            this.Controls.Add(this.SessionLogLabel);
            this.Controls.Add(this.OBNERIA_Logo);
            this.Controls.Add(this.QUALANIX_Logo);
            this.Controls.Add(this.StatusBar1);
            this.Controls.Add(this.Logger);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "MainWindow";
            this.Text = "QUALANIX Quality Indicators";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyUp += new KeyEventHandler( this.MainWindow_KeyUp );
            ((System.ComponentModel.ISupportInitialize)(this.StatusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.QUALANIX_Logo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OBNERIA_Logo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        protected override void Dispose( bool disposing )
        {
            // Only designer-managed components are disposed here; child controls go through
            // base.Dispose.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so these shortcuts reach the form even while a
        /// child control has focus. Ctrl+P and Ctrl+Q each run a single indicator synchronously on
        /// the UI thread, so the window stays unresponsive between the two message boxes.
        /// </summary>
        private void MainWindow_KeyUp( object sender, KeyEventArgs e )
        {
            // starts only psi9
            if ( ( e.Control == true ) && ( e.KeyCode == Keys.P ) )
            {
                // pop up to notify tester that psi9 will start
                MessageBox.Show( "start PSI9." );

                PSIIndicatorRA psiIndicator = new PSIIndicatorRA( "PSI" );
                // The module number and the two numeric arguments are passed as fixed literals.
                psiIndicator.PSISetModule( 9, "PSI", 72, 72 );

                // pop up to let tester know psi9 has finished
                MessageBox.Show( "PSI9 finished." );
            }

            // starts only iqi30
            if ( ( e.Control == true ) && ( e.KeyCode == Keys.Q ) )
            {
                MessageBox.Show( "start IQI30." );

                IQIIndicatorRA iqiIndicator = new IQIIndicatorRA( "IQI" );
                // Same pattern as the Ctrl+P branch, with fixed arguments for this indicator.
                iqiIndicator.IQISetModule( 30, "IQI", 21, 21 );

                MessageBox.Show( "IQI30 finished." );
            }
        }
    }
}
