/*
 * Builds the main window's side menu from headings and clickable item labels and turns clicks into
 * actions on that window. The constructor lays labels out top to bottom from a running position,
 * labelLoc, which Heading and MenuItem each advance. MenuItem also hooks the shared hover and
 * click handlers and records the label in items. ItemClicked chooses the action by the label's
 * text, opening a wizard or a modal dialog or calling a MainWindow method, and then logs the
 * process bitness.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CPHRE.RijndaelEncryption;
using System.Configuration;

namespace QUALANIX
{
	/// <summary>
	/// Side menu of the main window.
	/// </summary>
	public class QUALANIXMenu : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Each constant is both the text of its label and the value ItemClicked compares that text
		/// with, so renaming one changes the label and its handling together. Only the constants
		/// passed to MenuItem in the constructor appear as labels.
		/// </summary>
		public const string ImportData = "Import Data Wizard";
        public const string ExportData = "Export Data";
        public const string OpenQIFile = "Open QI File";
        public const string SaveQIFile = "Save QI File";
		public const string DischargeLevelReporting = "Patient Level Report";
		public const string AreaReport = "Area Report Wizard";
		public const string ProviderReport = "Provider Report Wizard";
        public const string WebReport = "Web Report Wizard";
        public const string ViewReport = "View Saved Reports";
        public const string OpenSavedReport = "Open Saved Report";
        public const string ShowQuickReport = "Quick Report";
		public const string OptionsWindow = "Program Options";
		public const string DataLoadReport = "Data Load Report";
		public const string SaveSessionLog = "Save QI Session Log";
		public const string HelpUsingQI = "Using QI Application";
		public const string HelpWebsite = "QI Website";
		public const string HelpContact = "Contact QI Support";
		public const string Exit = "Exit Program";
		
		public const string EditHospitals = "Hospital Table";
		/// <summary>
		/// Added to the menu only when debug.DebugMenuLink is set, just above Exit.
		/// </summary>
		public const string ElsavexTemp = "Temporary For Debugging";

        #region Attributes

		/// <summary>
		/// labelLoc starts at Y 32. The first Heading adds SectionSpacing, placing "Data" at Y 52,
		/// and YSpacing then moves the next slot to 74 for the first item, 96 for the second, and
		/// so on.
		/// </summary>
		private int YSpacing = 22;
		private Point labelLoc = new Point(10,32);
		private Size labelsize = new Size(160,18);

		private int SectionSpacing = 20;

		/// <summary>
		/// Holds only the item labels, not the headings, so ClearHighlighting never touches a
		/// heading.
		/// </summary>
		private ArrayList items = new ArrayList();
		
		/// <summary>
		/// Made once in the constructor and shared by every item label.
		/// </summary>
		private EventHandler click;
		private EventHandler highlight;
		private EventHandler unhighlight;

		private Font HeadingFont = new Font("Microsoft Sans Serif",10,FontStyle.Bold);
		private Font ItemFont = new Font("Microsoft Sans Serif",10,FontStyle.Regular);

		private Color HeadingColor = Color.Black;
		private Color SelectedColor = Color.Red;
		private Color ItemColor = Color.Blue;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Initialization

		public QUALANIXMenu()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// These must be made before the first MenuItem call; subscribing a still-null handler
			// adds nothing, so the labels would not respond.
			click = new EventHandler(this.ItemClicked);
			highlight = new EventHandler(this.HighlightLabel);
			unhighlight = new EventHandler(this.UnHighlightLabel);
            Heading("Data");
            MenuItem(ImportData);
            MenuItem(ExportData);
            Heading("Reports");
            MenuItem(AreaReport);
            MenuItem(ProviderReport);
            MenuItem(ViewReport);
            MenuItem(DischargeLevelReporting);
            MenuItem(ShowQuickReport);
            Heading("Tools");
            MenuItem(OptionsWindow);
            MenuItem(DataLoadReport);
            MenuItem(SaveSessionLog);
            MenuItem(EditHospitals);
            Heading("Help");
            MenuItem(HelpUsingQI);
            MenuItem(HelpWebsite);
            MenuItem(HelpContact);
            Heading("Exit");
			
			if(debug.DebugMenuLink)
				MenuItem(ElsavexTemp);
			
			MenuItem(Exit);

            // The final empty heading adds a blank label and moves the layout past Exit.
            Heading("");
		}
#endregion

#region Create Menu
		private void Heading(string text)
		{
			// A heading starts with an extra SectionSpacing gap above it, which items do not get.
			labelLoc.Y+=SectionSpacing;
			Label label = new Label();
			label.Size = labelsize;
			label.ForeColor = HeadingColor;
			label.Font = HeadingFont;
			label.Text = text;
			label.Parent = this;
			label.Show();
			// Point is a struct, so the label receives a copy and later changes to labelLoc do not
			// move it.
			label.Location = labelLoc;
			labelLoc.Y+=YSpacing;
		}

		private void MenuItem( string text )
		{
			Label label = new Label();
			label.Size = labelsize;
			label.Text = text;
			label.Parent = this;
			label.Show();
			label.Location = labelLoc;
			labelLoc.Y+=YSpacing;

			label.ForeColor = ItemColor;
			label.Font = ItemFont;

			label.MouseEnter += highlight;
			label.MouseLeave += unhighlight;

			label.Click += click; 

			items.Add( label );
		}
		#endregion


		#region Mouse Events
		private void ClearHighlighting()
		{
			foreach(Label label in items)
				label.BorderStyle = BorderStyle.None;
		}

		/// <summary>
		/// Matches the clicked label's text against the constants. Each branch casts Parent to
		/// MainWindow, so the menu must sit directly in a MainWindow or the cast throws.
		/// </summary>
		private void ItemClicked(object sender, System.EventArgs e)
		{
			Label label = (Label) sender;

			string item = label.Text;
            if (item == ImportData)
            {
                // The wizard is shown by its constructor.
                new Wizard((MainWindow)this.Parent, Wizard.DataLoad);
            }
            else if(item == ExportData)
            {
                ((MainWindow)this.Parent).ExportData();
            }
            else if (item == AreaReport)
            {
                // The Wizard constructor takes the main window and a mode constant; the object is
                // not kept here.
                new Wizard((MainWindow)this.Parent, Wizard.AreaReport);
            }
            else if (item == ProviderReport)
            {
                new Wizard((MainWindow)this.Parent, Wizard.ProviderReport);
            }
            else if (item == WebReport)
            {
                new Wizard((MainWindow)this.Parent, Wizard.WebReport);
            }
            else if (item == ViewReport)
            {
                ((MainWindow)this.Parent).ShowReports();
            }
            else if(item == SaveSessionLog)
				((MainWindow)this.Parent).SaveSessionLog();
            else if (item == ShowQuickReport)
            {
                // Each dialog here follows the same pattern: ShowDialog blocks until the window
                // closes, and Dispose is then called because closing a form shown with ShowDialog
                // does not dispose it.
                QuickReport quickReportWindow = new QuickReport();
                quickReportWindow.ShowDialog((MainWindow)this.Parent);
                quickReportWindow.Dispose();
            }
            else if (item == EditHospitals)
            {
                WEditHospitalTable editHospitalsWindow = new WEditHospitalTable();
                editHospitalsWindow.ShowDialog((MainWindow)this.Parent);
                editHospitalsWindow.Dispose();
            }
            else if (item == OptionsWindow)
            {
                WProgramOptions optionsDialog = new WProgramOptions();
                optionsDialog.ShowDialog((MainWindow)this.Parent);
                optionsDialog.Dispose();
            }
            else if (item == DataLoadReport)
            {
                WDataLoadReport dataLoadWindow = new WDataLoadReport();
                // The data load page is reused outside the wizard: the flag is cleared, Next and
                // Back are hidden and Cancel is relabelled Close.
                dataLoadWindow.CalledFromWizard = false;
                dataLoadWindow.Buttons.NextBtn.Visible = false;
                dataLoadWindow.Buttons.BackBtn.Visible = false;
                dataLoadWindow.Buttons.CancelBtn.Text = "Close";
                ((MainWindow)this.Parent).LoadDataLoadReport(); //update the data with whatever may have changed (ie a new hospital table)
                dataLoadWindow.ShowDialog((MainWindow)this.Parent);
                dataLoadWindow.Dispose();
            }
			else if(item == ElsavexTemp)
			{
				debug.ShowWindow();
			}
            else if (item == DischargeLevelReporting)
            {
                PatientReporting patientReporting = new PatientReporting();
                patientReporting.ShowDialog((MainWindow)this.Parent);
                patientReporting.Dispose();
            }
            else if(item == Exit)
            {
                ((MainWindow)this.Parent).ExitProgram();
            }
			else if(item == HelpUsingQI)
			{
				QUALANIX.Help.Show(QUALANIX.Help.UseForDefault, (int)((MainWindow)this.Parent).Handle);
			}
			else if(item == HelpWebsite)
			{
				try
				{
                RijndaelEncryptionClass objCriptography = new RijndaelEncryptionClass();
                // The program to launch is read from an encrypted app setting and decrypted on
                // each click, while the address comes from a plain setting. A missing setting, a
                // failed decryption or a failed start is shown through the logger and not thrown.
                string program = objCriptography.DecryptASCIIString(ConfigurationManager.AppSettings["IEXP"]).ToString();
                string qiURL = ConfigurationManager.AppSettings["QI_URL"].ToString();
                System.Diagnostics.Process.Start(program, qiURL);
				}
				catch (Exception ex)
				{
					global.Logger.ShowError(ex);
				}
			}
			else if(item == HelpContact)
			{
				HelpContactInfo();
			}

            // Runs after every branch, so each click on a menu item writes the process bitness to
            // the log; IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one.
            if (IntPtr.Size == 4)
            {
                global.Logger.Log("QUALANIX QI is running in a 32-bit process");
            }
            else if (IntPtr.Size == 8)
            {
                global.Logger.Log("QUALANIX QI is running in a 64-bit process");
            }
        }

		private void HelpContactInfo()
		{
			// The box is owned by the main window and uses the item's own label text as its
			// caption.
			MessageBox.Show((MainWindow)this.Parent, "You can contact the Quality Indicators Support team for questions about this application or for further details about any of the quality indicators by emailing support@helpdesk.example\n\n" +
				"For questions about error messages, please include the following information:\n - QI Session Log\n - Mapping File (if any) or a copy of the Summary of Variables report\n - Data Load Report (if any)\n",
				HelpContact);
		}

		private void HighlightLabel( object sender, System.EventArgs e )
		{
			// Clears all borders first so only one item is ever outlined, even if a MouseLeave was
			// missed.
			// Under Mono a border change gives the label a new window, which reports the pointer
			// entering and leaving again: an outlined item stays as it is, or clicks are lost.
			if ((sender as Label).BorderStyle == BorderStyle.FixedSingle)
				return;
			ClearHighlighting();
			Label label = sender as Label;
			label.BorderStyle = BorderStyle.FixedSingle;
		}
		private void UnHighlightLabel( object sender, System.EventArgs e )
		{
			Label label = sender as Label;
			// A MouseLeave that arrives while the pointer is still inside the label's client area
			// is ignored, so the outline survives a leave event raised without the pointer moving
			// out.
			if (label.ClientRectangle.Contains(label.PointToClient(Control.MousePosition)))
				return;
			label.BorderStyle = BorderStyle.None;
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Base disposal also disposes the child labels, which joined Controls when their
			// Parent was set.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Name = "MainMenu";
			this.Size = new System.Drawing.Size(160, 624);
		}
		#endregion
	}
}
