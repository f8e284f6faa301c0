using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Wizard screen that collects the input data file; Next stays disabled until the textbox names
	/// an existing file with an allowed extension.
	/// </summary>
	public class WSelectFile : QUALANIX.GWizardScreen
	{
        private System.Windows.Forms.OpenFileDialog DialogFile;
		private System.Windows.Forms.Label ExampleFilename;
		private System.Windows.Forms.Button BrowseFilenameBtn;
		private System.Windows.Forms.TextBox Filename;
		private System.Windows.Forms.Label Instructions;
		private System.Windows.Forms.Label WindowTitleLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public WSelectFile()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			helpPage = Help.Select_Input_File;

			// Set default screen values
			if (global.options.SelectedInputFilename != null)
			{
				Filename.Text = global.options.SelectedInputFilename;
			}

			// Hook the events that may modify the Filename Text box so we can update
			// button state only when it's valid for user to click it.  No need
			// to add validation wherever else Filename is changed programmatically in this form.
			Filename.TextChanged += new System.EventHandler(this.FilenameChanged);
			this.BrowseFilenameBtn.Click+= new System.EventHandler(this.BrowseFilenameBtn_Click);			
		}

		/// <summary>
		/// Calls the TextChanged handler directly so a filename restored from options enables Next
		/// without the user typing.
		/// </summary>
		protected override void Run()
		{		
			// Check state of Filename textbox by simulating textchanged event, which
			// includes toggling Next button in textchanged handler
			FilenameChanged(null, null);

		}
	
		/// <summary>
		/// Returns true if string points to a single, readable file,
		/// false otherwise. Will not throw exceptions.
		/// </summary>
		/// <param name="fn"></param>
		/// <returns></returns>
		private bool ValidFile(String fn)
		{
			// Blank or backslash-ending names are rejected before File.Exists; surrounding spaces
			// are trimmed first.
			if (fn == null) return false;

			// Trim space from beginning and end so file check doesn't barf
			fn = fn.Trim();

			// If trimmed filename is blank, or ends with a \, return false
			// avoids a File.Exists exception in later statement
			if (fn.Equals("") || fn.EndsWith("\\")) return false;
				
			if (! System.IO.File.Exists(fn)) return false;
				
			// Note:We don't check to see if we have read access (we can't think of a way
			// to do this easily) so value checks will still not throw an
			// exception in this method.
			 return true;

		}
		     
		
		
        /// <summary>
        /// Opens the dialog at the typed file if it exists, otherwise in the typed folder if that
        /// exists.
        /// </summary>
        private void BrowseFilenameBtn_Click(object sender, System.EventArgs e)
		{			
			if(System.IO.File.Exists(Filename.Text.Trim()))
			{
				DialogFile.FileName=  Filename.Text;
			}
			else
			{
				if (System.IO.Directory.Exists(Filename.Text.Trim()))
				{
					DialogFile.InitialDirectory =  Filename.Text;
				}
			}
			DialogFile.ValidateNames = true;            
			DialogResult userSelection = DialogFile.ShowDialog();
            // The dialog filter can be changed to "All files", so the picked file's type is
            // checked again here.
            if (userSelection != DialogResult.Cancel)
            {
                if (!DialogFile.FileName.Equals(""))
                {
                    if (IsFileTypeValid(DialogFile.FileName))
                    {
                        Filename.Text = DialogFile.FileName;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a valid file of type .mdb, .xls, .csv. or .txt", "Data Entry Error", MessageBoxButtons.OK);
                    }
                }
            }
         
		}

        /// <summary>
        /// Extension match is case-insensitive: "DATA.XLSX" gives ".xlsx" and passes. A name with
        /// no extension gives "" and fails.
        /// </summary>
        private bool IsFileTypeValid(string fileName)
        {
            bool isFileTypeValid = false;
            System.IO.FileInfo fi = new System.IO.FileInfo(fileName);            
            string fe = fi.Extension.ToLower();
            if (fe == ".mdb" || fe == ".xls" || fe == ".xlsx" || fe == ".accdb" ||  fe == ".csv" || fe == ".txt")
            {
                isFileTypeValid = true;
            }
            return isFileTypeValid;
        }


		#region Event Handlers

		/// <summary>
		/// Handles TextChanged event for Filename as well as other places that
		/// modify the Filename.Text
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FilenameChanged(object sender, System.EventArgs e)
		{
			
			// Assume not valid file
			Buttons.NextBtn.Enabled = false;

			// A name with special characters is rejected before any file check, and the textbox is
			// reset to the last saved filename or to empty.
			bool chkSpecialCharacter = global.options.HasSpecialChar(Filename.Text);

			if (chkSpecialCharacter == true)
			{
				//restore to last known valid state
				if( global.options.SelectedInputFilename != null)
				{
					// Setting Text here fires TextChanged again and re-runs this handler with the
					// restored value.
					Filename.Text = global.options.SelectedInputFilename;
				}
				else
				{
					Filename.Text = "";
				}               
				System.Windows.Forms.MessageBox.Show("File name has invalid special charaters");			   
			}
			else
			{
				// A missing file only leaves Next disabled without a message, so partial typing
				// does not raise a box on each keystroke; a wrong type on an existing file does
				// raise one.
				if (ValidFile(Filename.Text))
				{
					if(IsFileTypeValid(Filename.Text))
					{
						Buttons.NextBtn.Enabled = true;
					}
					else
					{
						System.Windows.Forms.MessageBox.Show("Please enter a valid file of type .mdb, .xls, .xlsx, .csv or .txt.", "Data Entry Error", MessageBoxButtons.OK);
					}

				}
			}
		}
		#endregion

		// Checked again on Next because the file may have been removed since Next was enabled;
		// false keeps the user on this screen.
		public override bool ValidateUserInput()
		{
			if (! ValidFile(Filename.Text))
			{
				System.Windows.Forms.MessageBox.Show("Selected input file does not exist");
				return false;
			}
			return true;
		}

		public override void CompleteScreen()
		{
			// A guard only: ValidateUserInput has already kept the user here if the file is gone.
			if (! ValidFile(Filename.Text))
			{
                System.Windows.Forms.MessageBox.Show("Selected input file does not exist");
				return;
			}

			// Save response to options
            global.options.SelectedInputFilename = Filename.Text;
            global.Logger.Log("User has selected file: " + global.options.SelectedInputFilename);
		
			base.CompleteScreen ();
		}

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
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.DialogFile = new System.Windows.Forms.OpenFileDialog();
			this.ExampleFilename = new System.Windows.Forms.Label();
			this.BrowseFilenameBtn = new System.Windows.Forms.Button();
			this.Filename = new System.Windows.Forms.TextBox();
			this.Instructions = new System.Windows.Forms.Label();
			this.WindowTitleLabel = new System.Windows.Forms.Label();
			this.WorkArea.SuspendLayout();
			this.SuspendLayout();
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 1469);
			// 
			// WorkArea
			// 
			this.WorkArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Controls.Add(this.ExampleFilename);
			this.WorkArea.Controls.Add(this.BrowseFilenameBtn);
			this.WorkArea.Controls.Add(this.Filename);
			this.WorkArea.Controls.Add(this.Instructions);
			this.WorkArea.DockPadding.All = 46;
			this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(504, 448);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 496);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(642, 32);
			// 
			// Banner
			// 
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(2992, 46);
			// 
            // DialogFile
            // 
            this.DialogFile.Filter = "Text - Comma Separated (*.txt, *.csv) |*.csv;*.txt| Excel (*.xls, *.xlsx) |*.xlsx;*.xls| MS Access (*.mdb,*.accdb) | *.accdb;*.mdb";
			// 
			// ExampleFilename
			// 
			this.ExampleFilename.BackColor = System.Drawing.Color.AliceBlue;
			this.ExampleFilename.Location = new System.Drawing.Point(40, 176);
			this.ExampleFilename.Name = "ExampleFilename";
			this.ExampleFilename.Size = new System.Drawing.Size(305, 16);
			this.ExampleFilename.TabIndex = 19;
			this.ExampleFilename.Text = "(Example: c:\\documents\\data\\mydatafile.xls)";
			// 
			// BrowseFilenameBtn
			// 
			this.BrowseFilenameBtn.Location = new System.Drawing.Point(176, 272);
			this.BrowseFilenameBtn.Name = "BrowseFilenameBtn";
			this.BrowseFilenameBtn.Size = new System.Drawing.Size(81, 24);
			this.BrowseFilenameBtn.TabIndex = 18;
			this.BrowseFilenameBtn.Text = "Browse...";
			// 
			// Filename
			// 
			this.Filename.CausesValidation = false;
			this.Filename.Location = new System.Drawing.Point(40, 224);
			this.Filename.Name = "Filename";
			this.Filename.Size = new System.Drawing.Size(376, 22);
			this.Filename.TabIndex = 17;
			this.Filename.Text = "";
			// 
			// Instructions
			// 
			this.Instructions.Location = new System.Drawing.Point(32, 88);
			this.Instructions.Name = "Instructions";
			this.Instructions.Size = new System.Drawing.Size(416, 48);
			this.Instructions.TabIndex = 16;
			this.Instructions.Text = "Use the browse feature to locate the data file you want to analyze or directly ent" +
				"er in the specific path to your data file in the space below.";
			// 
			// WindowTitleLabel
			// 
			this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WindowTitleLabel.Location = new System.Drawing.Point(24, 32);
			this.WindowTitleLabel.Name = "WindowTitleLabel";
			this.WindowTitleLabel.Size = new System.Drawing.Size(224, 23);
			this.WindowTitleLabel.TabIndex = 23;
			this.WindowTitleLabel.Text = "Select Input File";
			// 
			// WSelectFile
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(642, 528);
			this.Name = "WSelectFile";
			this.Text = "Select Input File";
			this.WorkArea.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
