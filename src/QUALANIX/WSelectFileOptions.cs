/*
 * Lets the user set how the chosen input file is read before the wizard moves on. It exposes quote
 * and header options for comma-separated text, and lists worksheets or tables for Excel and Access
 * through an OLE DB schema query. It can also load a saved .qim mapping file. The constructor lays
 * out the controls by file type, wires the change handlers and then preselects a radio button,
 * which fires ToggleUseMapping and ChangeMapping. ChangeMapping validates the mapping path, loads
 * it into mappingFromFile, copies its settings into the controls and decides whether Next is
 * enabled. On advancing, ValidateUserInput requires a table for Excel or Access, and
 * CompleteScreen builds the final Mapping, stores it in global.CurrentMapping and saves the
 * options.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;

namespace QUALANIX
{
  public class WSelectFileOptions : GWizardScreen
  {
    private System.Windows.Forms.OpenFileDialog DialogMapping;
    private System.Windows.Forms.GroupBox DataQualityBox;
    private System.Windows.Forms.CheckBox SkipMappingScreens;
    private System.Windows.Forms.CheckBox QuoteDelimited;
    private System.Windows.Forms.Button BrowseMappingBtn;
    private System.Windows.Forms.Label MappingFileLabel;
    private System.Windows.Forms.RadioButton UseMappingFile;
    private System.Windows.Forms.TextBox MappingFile;
    private System.Windows.Forms.CheckBox FirstRowContainsNames;
    private System.Windows.Forms.RadioButton UnknownFormatOption;
    private System.Windows.Forms.ComboBox TableSelector;
    private System.Windows.Forms.Label TableLabel;
    private System.Windows.Forms.Label WindowTitleLabel;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label DisplayMappingInfo;
    private System.Windows.Forms.Label QuotedStringsClarification;
    private System.Windows.Forms.GroupBox AprdrgBox;
    private System.Windows.Forms.RadioButton APRDRG_3m;
    private System.Windows.Forms.RadioButton APRDRGFile;
    private System.Windows.Forms.Label APRDRGLicense;
    /// <summary>
    /// Type of the input file, set once in the constructor; it drives the control layout, the type
    /// match in ChangeMapping and the branch taken in CompleteScreen.
    /// </summary>
    private FileType MyFileType;
    private System.Windows.Forms.Button EditMapperShortcuts;
    /// <summary>
    /// Set only by ChangeMapping when the text box names an existing .qim file, and reset to null
    /// at the start of every ChangeMapping call, so CompleteScreen sees only the most recently
    /// loaded file.
    /// </summary>
    private Mapping mappingFromFile;

    public WSelectFileOptions()
    {
      InitializeComponent();
      this.helpPage = Help.Input_File_Format;

      System.IO.FileInfo file = new System.IO.FileInfo(global.options.SelectedInputFilename);
      string localname = file.Name;

      // Long names are shortened for the title: a 40-character name becomes "[" plus its first 35
      // characters plus "...]".
      if (localname != null && localname.Length > 35)
        localname = "[" + localname.Substring(0, 35) + "...]";

      this.WindowTitleLabel.Text = "Additional Options For: " + localname;
      MyFileType = Mapping.GetFileType(global.options.SelectedInputFilename);

      // Any other file type keeps the designer defaults, where FirstRowContainsNames is hidden.
      // For Excel, QuoteDelimited is forced on and hidden, and FirstRowContainsNames is shown but
      // disabled at its designer default of checked.
      switch (MyFileType)
      {
        case FileType.CommaSeparatedText:
          QuoteDelimited.Visible = true;
          FirstRowContainsNames.Visible = true;
          TableSelector.Visible = false;
          TableLabel.Visible = false;
          QuotedStringsClarification.Visible = true;
          break;
        case FileType.Excel:
          QuoteDelimited.Visible = false;
          QuoteDelimited.Checked = true;
          QuoteDelimited.Enabled = false;
          FirstRowContainsNames.Visible = true;
          TableSelector.Visible = true;
          TableLabel.Visible = true;
          QuoteDelimited.Enabled = false;
          FirstRowContainsNames.Enabled = false;
          TableLabel.Text = "Select Worksheet: ";
          TableSelector.Enabled = true;

          GetTableList(global.options.SelectedInputFilename);
          QuotedStringsClarification.Visible = false;
          break;
        case FileType.MSAccess:
          QuoteDelimited.Visible = false;
          FirstRowContainsNames.Visible = false;
          TableSelector.Visible = true;
          TableSelector.Enabled = true;
          TableLabel.Visible = true;
          TableLabel.Text = "Select Table: ";

          GetTableList(global.options.SelectedInputFilename);
          QuotedStringsClarification.Visible = false;
          break;
        default:
          break;
      }

      // Handlers are wired before the Checked assignments below, so those assignments run
      // ToggleUseMapping and ChangeMapping and set up the controls and the Next button.
      UseMappingFile.CheckedChanged += new EventHandler(ToggleUseMapping);
      UnknownFormatOption.CheckedChanged += new EventHandler(ToggleUseMapping);
      MappingFile.TextChanged += new EventHandler(ChangeMapping);
      BrowseMappingBtn.Click += new EventHandler(BrowseMappingBtn_Click);
      APRDRG_3m.CheckedChanged += new EventHandler(ToggleAPDRGSource);
      APRDRGFile.CheckedChanged += new EventHandler(ToggleAPDRGSource);

      if (global.AprEnabled)
      {
        APRDRG_3m.Checked = global.options.DefaultAPRDRG;
        APRDRGFile.Checked = !APRDRG_3m.Checked;
      }
      else
      {
        // hide APR-DRG section when 3M grouper is not supported
        AprdrgBox.Visible = false;
        // With APR disabled the data-file option is selected; CompleteScreen also forces
        // Use3MGrouper to false in that case.
        APRDRGFile.Checked = true;

        // move dialog up
        this.DataQualityBox.Location = new System.Drawing.Point(DataQualityBox.Location.X, DataQualityBox.Location.Y - 100);
      }

      // ValidFile checks only that the stored path exists. Setting MappingFile.Text fires
      // ChangeMapping, which also rejects names that are not .qim files.
      if (ValidFile(global.options.MappingFilename))
      {
        UseMappingFile.Checked = true;
        MappingFile.Text = global.options.MappingFilename;
      }
      else
      {
        UnknownFormatOption.Checked = true;
      }
    }

    // currently, nothing here because the form is reloaded each time it is visited
    private void ToggleAPDRGSource(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Both radio buttons call this on CheckedChanged, so one switch runs it twice; the outcome
    /// depends only on UnknownFormatOption.Checked, so the second run repeats the same state.
    /// </summary>
    private void ToggleUseMapping(object sender, EventArgs e)
    {
      if (UnknownFormatOption.Checked)
      {
        this.EditMapperShortcuts.Enabled = true;
        this.SkipMappingScreens.Checked = false;
        this.SkipMappingScreens.Enabled = false;
        this.BrowseMappingBtn.Enabled = false;
        this.MappingFile.Enabled = false;
        // Clearing the path fires ChangeMapping through TextChanged only when the text actually
        // changes; the explicit call below covers the case where it was already empty.
        this.MappingFile.Text = "";
        this.Buttons.NextBtn.Enabled = true;

        ChangeMapping(null, null);
        return;
      }

      ChangeMapping(null, null);
      this.SkipMappingScreens.Enabled = true;
      this.BrowseMappingBtn.Enabled = true;
      this.MappingFile.Enabled = true;
      this.EditMapperShortcuts.Enabled = false;
    }

    /// <summary>
    /// ChangeMapping - Validates the selected mapping file and loads its settings
    /// </summary>
    private void ChangeMapping(object sender, EventArgs e)
    {
      // Each call starts with no mapping and Next disabled; only the unknown-format path and a
      // fully accepted mapping file enable Next again.
      mappingFromFile = null;
      this.DisplayMappingInfo.Text = "";
      this.DisplayMappingInfo.ForeColor = System.Drawing.Color.Black;
      this.Buttons.NextBtn.Enabled = false;

      if (UnknownFormatOption.Checked)
      {
        this.Buttons.NextBtn.Enabled = true;
        return;
      }

      bool hasSpecialChars = global.options.HasSpecialChar(MappingFile.Text);

      if (hasSpecialChars)
      {
        this.DisplayMappingInfo.Text = "File name has invalid special characters.";
        this.DisplayMappingInfo.ForeColor = System.Drawing.Color.Red;
        return;
      }

      // Empty text passes this check and then fails ValidFile, leaving Next disabled without a
      // message.
      if (MappingFile.Text.Length > 0 && !IsFileTypeValid(MappingFile.Text))
      {
        this.DisplayMappingInfo.Text = "File not a .qim file.";
        this.DisplayMappingInfo.ForeColor = System.Drawing.Color.Red;
        return;
      }

      if (ValidFile(MappingFile.Text))
      {
        mappingFromFile = new Mapping(MappingFile.Text);

        this.DisplayMappingInfo.Text = "(Type: " + mappingFromFile.MappingType.ToString() + "    File: " + mappingFromFile.FileType.ToString() + ")";

        // Format settings are copied only when the mapping was made for the same file type.
        // SelectTable leaves the current selection in place when the stored sheet or table name is
        // not listed.
        if (MyFileType == mappingFromFile.FileType)
        {
          switch (mappingFromFile.FileType)
          {
            case FileType.CommaSeparatedText:
              this.QuoteDelimited.Checked = mappingFromFile.quoteDelimitedStrings;
              this.FirstRowContainsNames.Checked = mappingFromFile.firstRowIsColumnHeadings;
              break;
            case FileType.Excel:
              SelectTable(mappingFromFile.ExcelSheetName);
              break;
            case FileType.MSAccess:
              SelectTable(mappingFromFile.AccessTableName);
              break;
            default:
              break;
          }
        }
        else
        {
          // A type mismatch is otherwise accepted; only a by-position mapping for an Access input
          // is refused, and Next stays disabled.
          if (MyFileType == FileType.MSAccess && mappingFromFile.MappingType == MappingType.ByPosition)
          {
            this.DisplayMappingInfo.Text = "This mapping file is 'By Position' and can't be used with an Access file.";
            this.DisplayMappingInfo.ForeColor = System.Drawing.Color.Red;
            return;
          }
        }

        // regardless of whether the file types match, this value has to be set
        this.APRDRG_3m.Checked = mappingFromFile.Use3MGrouper;
        // Keeps the radio pair consistent, since setting one button to false does not check the
        // other.
        this.APRDRGFile.Checked = !APRDRG_3m.Checked;

        this.Buttons.NextBtn.Enabled = true;
      }
    }

    // Next only moves on when this is true: Excel and Access need a worksheet or table.
    public override bool ValidateUserInput()
    {
      // An empty list means GetTableList found nothing or failed, so this also blocks Next after a
      // schema error.
      if ((MyFileType == FileType.Excel || MyFileType == FileType.MSAccess)
        && (TableSelector.Items.Count == 0 || TableSelector.SelectedIndex < 0))
      {
        MessageBox.Show(MyFileType == FileType.Excel
          ? "You do not have a worksheet selected for this Excel file."
          : "You do not have a table selected for this Access file.");
        return false;
      }
      return true;
    }

    public override void CompleteScreen()
    {
      Mapping localMapping = null;

      // The loaded mapping is used only if its radio button is still selected and loading
      // succeeded; otherwise a default Mapping is built from the controls alone.
      if (UseMappingFile.Checked && mappingFromFile != null)
      {
        localMapping = mappingFromFile;
      }
      else
      {
        localMapping = new Mapping();
      }
      // The mapping describes the file being loaded, even when it was made for another type.
      localMapping.FileType = MyFileType;

      // ....................................
      // slam in the values from the controls
      // ....................................

      switch (MyFileType)
      {
        // The checkbox values overwrite whatever the mapping file held, so manual changes on this
        // screen take precedence.
        case FileType.CommaSeparatedText:
          localMapping.quoteDelimitedStrings = this.QuoteDelimited.Checked;
          localMapping.firstRowIsColumnHeadings = this.FirstRowContainsNames.Checked;
          break;
        case FileType.Excel:
          // ValidateUserInput keeps the wizard on this screen until a worksheet is chosen; this
          // return only guards the mapping.
          if (TableSelector.Items.Count == 0 || TableSelector.SelectedIndex < 0)
          {
            MessageBox.Show("You do not have a worksheet selected for this Excel file.");
            return;
          }
          localMapping.ExcelSheetName = TableSelector.SelectedItem.ToString();
          break;
        case FileType.MSAccess:
          if (TableSelector.Items.Count == 0 || TableSelector.SelectedIndex < 0)
          {
            MessageBox.Show("You do not have a table selected for this Access file.");
            return;
          }
          localMapping.AccessTableName = TableSelector.SelectedItem.ToString();
          break;
        default:
          break;
      }

      // The APR choice is also stored as the default that the constructor reads the next time this
      // screen is built.
      if (global.AprEnabled)
      {
        if (APRDRG_3m.Checked)
        {
          localMapping.Use3MGrouper = true;
          global.options.DefaultAPRDRG = true;
        }
        else
        {
          localMapping.Use3MGrouper = false;
          global.options.DefaultAPRDRG = false;
        }
      }
      else
      {
        localMapping.Use3MGrouper = false;
        global.options.DefaultAPRDRG = false;
      }

      // The mapping counts as predefined only when IsValidForFile accepts the input file. Skipping
      // screens then also needs the checkbox. The path is taken from the text box, so it is empty
      // when the unknown-format option is chosen.
      if (localMapping.IsValidForFile(global.options.SelectedInputFilename))
      {
        global.DataMappingIsPredefined = true;
        global.UseOptionsFileAndSkipScreens = global.DataMappingIsPredefined && this.SkipMappingScreens.Checked;
        global.options.MappingFilename = this.MappingFile.Text;
      }
      else
      {
        // if the changes were known but the mapping file select failed, don't use the mapping file
        // and let the user know that the mapping file could not be selected
        if (SkipMappingScreens.Checked)
          MessageBox.Show("Mapping file from version " + localMapping.qimversion + " are not compatible with this software version.");

        // Clearing the stored path makes the next constructor run fall back to the unknown-format
        // option.
        global.options.MappingFilename = null;
        global.DataMappingIsPredefined = false;
        global.UseOptionsFileAndSkipScreens = false;
      }

      if (global.UseOptionsFileAndSkipScreens)
        global.Logger.Log("Skipping wizard screens based on user selection");

      // The mapping is published even when it was judged not valid; only the predefined and skip
      // flags record that result.
      global.CurrentMapping = localMapping;
      global.options.SaveFileOptionsToDatabase();
      base.CompleteScreen();
    }

    /// <summary>
    /// BrowseMappingButtonClick - Prompts the input file name
    /// </summary>
    private void BrowseMappingBtn_Click(object sender, System.EventArgs e)
    {
      // The dialog is prefilled with the typed file, or starts in the typed folder. The existence
      // checks use the trimmed text, but the untrimmed text is passed to the dialog.
      if (System.IO.File.Exists(MappingFile.Text.Trim()))
      {
        DialogMapping.FileName = MappingFile.Text;
      }
      else if (System.IO.Directory.Exists(MappingFile.Text.Trim()))
      {
        DialogMapping.InitialDirectory = MappingFile.Text;
      }

      DialogResult OpenFileResult = DialogMapping.ShowDialog();
      if (OpenFileResult != DialogResult.Cancel && !DialogMapping.FileName.Equals(""))
      {
        if (IsFileTypeValid(DialogMapping.FileName))
        {
          // Assigning null first forces TextChanged even when the same file is picked again, so
          // ChangeMapping reloads it.
          MappingFile.Text = null;
          MappingFile.Text = DialogMapping.FileName;
        }
        else
        {
          MessageBox.Show("Please enter a valid file of type .qim.", "Data Entry Error", MessageBoxButtons.OK);
        }
      }
    }

    /// <summary>
    /// Only the final extension counts, compared case-insensitively: "Map.QIM" is accepted and
    /// "map.qim.bak" is rejected.
    /// </summary>
    private bool IsFileTypeValid(string fileName)
    {
      bool valid = false;

      // determine file type based on user selected file extension
      System.IO.FileInfo file = new System.IO.FileInfo(fileName);
      string fileType = file.Extension.ToLower();
      if (fileType == ".qim")
      {
        valid = true;
      }
      return valid;
    }

    /// <summary>
    /// Fills TableSelector with the input file's tables through the ACE OLE DB provider. It is used
    /// for both Access and Excel inputs, and its errors are shown instead of thrown.
    /// </summary>
    private void GetTableList(string fn)
    {
      this.TableLabel.Visible = true;
      this.TableSelector.Visible = true;
      this.TableSelector.Items.Clear();

      OleDbConnection myConnection = null;
      DataTable table = null;

      try
      {
        // MICROSOFT.JET.OLEDB.4.0 is for Access2003.   Use Microsoft.ACE.OLEDB.12.0 for Access2007,Excle2007
        string sConnection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fn;
        // .xls gets Excel 8.0 and .xlsx gets Excel 12.0 extended properties; any other extension
        // is opened as an Access database.
        if (fn.ToLower().EndsWith(".xls"))
          sConnection += ";Extended Properties=Excel 8.0;";
        else if (fn.ToLower().EndsWith(".xlsx"))
          sConnection += ";Extended Properties=Excel 12.0;";

        myConnection = new OleDbConnection(sConnection);

        myConnection.Open();

        // Null restrictions return every table the provider reports; for Excel these are the
        // worksheet names.
        table = myConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

        if (table == null)
        {
          return;
        }

        foreach (DataRow row in table.Rows)
        {
          string tablename = row["TABLE_NAME"].ToString();
          // Every Excel entry is listed, while Access names starting with "MSys" are left out.
          if ((fn.ToLower().EndsWith(".xls")) || (fn.ToLower().EndsWith(".xlsx")))
          {
            this.TableSelector.Items.Add(tablename);
          }
          else if (!tablename.StartsWith("MSys"))
          {
            this.TableSelector.Items.Add(tablename);
          }
        }

        // The first entry is preselected so Excel and Access files have a table chosen by default;
        // an empty list leaves no selection, which ValidateUserInput rejects.
        if (TableSelector.Items.Count > 0)
          TableSelector.SelectedIndex = 0;
      }
      catch (System.Data.SqlClient.SqlException sqlE)
      {
        global.Logger.ShowError(sqlE);
      }
      catch (Exception e)
      {
        global.Logger.ShowError(e);
      }
      finally
      {
        // The finally block runs on the early return above as well, so the connection is closed on
        // every path once it is created.
        if (myConnection != null)
        {
          // Close the connection
          myConnection.Close();
          myConnection.Dispose();
        }

        if (table != null)
          table.Dispose();
      }
    }

    /// <summary>
    /// Accepts a path only if it is non-null, not blank after trimming, does not end in a backslash
    /// and names an existing file; for example, " a.qim " is checked as "a.qim".
    /// </summary>
    private bool ValidFile(string fn)
    {
      if (fn == null)
        return false;

      fn = fn.Trim();
      if (fn.Equals("") || fn.EndsWith("\\") || !System.IO.File.Exists(fn))
        return false;

      return true;
    }

    /// <summary>
    /// Matching is exact and case-sensitive; with no match the selection stays as GetTableList left
    /// it, which is the first entry.
    /// </summary>
    private void SelectTable(string table)
    {
      if (table == null)
        return;

      for (int i = 0; i < TableSelector.Items.Count; ++i)
      {
        if (table != null && table.Equals(TableSelector.Items[i].ToString()))
        {
          TableSelector.SelectedIndex = i;
          return;
        }
      }
    }

    #region Select File Options Windows Form Designer generated Code
    /// <summary>
    /// Opened without an owner or modal loop, so the wizard stays usable while the license is
    /// shown.
    /// </summary>
    private void APRDRGLicense_Click(object sender, System.EventArgs e)
    {
      Form licenseForm = new Show3MLicense();
      licenseForm.Show();
    }

    /// <summary>
    /// Modal, owned by this screen; any exception from the dialog is reported through the logger
    /// rather than thrown out of the click handler.
    /// </summary>
    private void EditMapperShortcuts_Click(object sender, System.EventArgs e)
    {
      try
      {
        WAutomatchTable wSet = new WAutomatchTable();

        wSet.ShowDialog(this);
      }
      catch (Exception ex)
      {
        global.Logger.ShowError(ex);
      }
    }


    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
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

    /// <summary>
    /// The TableSelector is a DropDownList, so the user can pick only names that GetTableList
    /// added. DataQualityBox starts at Y 296, and the constructor moves it up 100 pixels when the
    /// APR group is hidden.
    /// </summary>
    private void InitializeComponent()
    {
      this.DialogMapping = new System.Windows.Forms.OpenFileDialog();
      this.DataQualityBox = new System.Windows.Forms.GroupBox();
      this.EditMapperShortcuts = new System.Windows.Forms.Button();
      this.DisplayMappingInfo = new System.Windows.Forms.Label();
      this.SkipMappingScreens = new System.Windows.Forms.CheckBox();
      this.BrowseMappingBtn = new System.Windows.Forms.Button();
      this.MappingFileLabel = new System.Windows.Forms.Label();
      this.UseMappingFile = new System.Windows.Forms.RadioButton();
      this.MappingFile = new System.Windows.Forms.TextBox();
      this.UnknownFormatOption = new System.Windows.Forms.RadioButton();
      this.QuoteDelimited = new System.Windows.Forms.CheckBox();
      this.FirstRowContainsNames = new System.Windows.Forms.CheckBox();
      this.TableSelector = new System.Windows.Forms.ComboBox();
      this.TableLabel = new System.Windows.Forms.Label();
      this.WindowTitleLabel = new System.Windows.Forms.Label();
      this.AprdrgBox = new System.Windows.Forms.GroupBox();
      this.APRDRGLicense = new System.Windows.Forms.Label();
      this.APRDRGFile = new System.Windows.Forms.RadioButton();
      this.APRDRG_3m = new System.Windows.Forms.RadioButton();
      this.QuotedStringsClarification = new System.Windows.Forms.Label();
      this.WorkArea.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.Banner)).BeginInit();
      this.DataQualityBox.SuspendLayout();
      this.AprdrgBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // ProgressPanel
      // 
      this.ProgressPanel.Size = new System.Drawing.Size(144, 1573);
      // 
      // WorkArea
      // 
      this.WorkArea.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      this.WorkArea.Controls.Add(this.QuotedStringsClarification);
      this.WorkArea.Controls.Add(this.AprdrgBox);
      this.WorkArea.Controls.Add(this.WindowTitleLabel);
      this.WorkArea.Controls.Add(this.DataQualityBox);
      this.WorkArea.Controls.Add(this.FirstRowContainsNames);
      this.WorkArea.Controls.Add(this.QuoteDelimited);
      this.WorkArea.Controls.Add(this.TableLabel);
      this.WorkArea.Controls.Add(this.TableSelector);
      this.WorkArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.WorkArea.Padding = new System.Windows.Forms.Padding(46);
      this.WorkArea.Size = new System.Drawing.Size(592, 552);
      // 
      // Buttons
      // 
      this.Buttons.Location = new System.Drawing.Point(0, 600);
      this.Buttons.Size = new System.Drawing.Size(730, 32);
      // 
      // Banner
      // 
      this.Banner.Size = new System.Drawing.Size(3080, 46);
      // 
      // DialogMapping
      // 
      this.DialogMapping.Filter = "Quality Indicators Mapping (*.qim) | *.qim";
      // 
      // DataQualityBox
      // 
      this.DataQualityBox.BackColor = System.Drawing.Color.AliceBlue;
      this.DataQualityBox.Controls.Add(this.EditMapperShortcuts);
      this.DataQualityBox.Controls.Add(this.DisplayMappingInfo);
      this.DataQualityBox.Controls.Add(this.SkipMappingScreens);
      this.DataQualityBox.Controls.Add(this.BrowseMappingBtn);
      this.DataQualityBox.Controls.Add(this.MappingFileLabel);
      this.DataQualityBox.Controls.Add(this.UseMappingFile);
      this.DataQualityBox.Controls.Add(this.MappingFile);
      this.DataQualityBox.Controls.Add(this.UnknownFormatOption);
      this.DataQualityBox.Location = new System.Drawing.Point(32, 296);
      this.DataQualityBox.Name = "DataQualityBox";
      this.DataQualityBox.Size = new System.Drawing.Size(536, 224);
      this.DataQualityBox.TabIndex = 20;
      this.DataQualityBox.TabStop = false;
      this.DataQualityBox.Text = "Data Mapping and Crosswalk";
      // 
      // EditMapperShortcuts
      // 
      this.EditMapperShortcuts.Location = new System.Drawing.Point(279, 35);
      this.EditMapperShortcuts.Name = "EditMapperShortcuts";
      this.EditMapperShortcuts.Size = new System.Drawing.Size(169, 23);
      this.EditMapperShortcuts.TabIndex = 18;
      this.EditMapperShortcuts.Text = "Edit Mapper Shortcuts";
      this.EditMapperShortcuts.UseVisualStyleBackColor = true;
      this.EditMapperShortcuts.Click += new System.EventHandler(this.EditMapperShortcuts_Click);
      // 
      // DisplayMappingInfo
      // 
      this.DisplayMappingInfo.Location = new System.Drawing.Point(48, 128);
      this.DisplayMappingInfo.Name = "DisplayMappingInfo";
      this.DisplayMappingInfo.Size = new System.Drawing.Size(432, 23);
      this.DisplayMappingInfo.TabIndex = 17;
      // 
      // SkipMappingScreens
      // 
      this.SkipMappingScreens.BackColor = System.Drawing.Color.AliceBlue;
      this.SkipMappingScreens.Location = new System.Drawing.Point(48, 160);
      this.SkipMappingScreens.Name = "SkipMappingScreens";
      this.SkipMappingScreens.Size = new System.Drawing.Size(408, 24);
      this.SkipMappingScreens.TabIndex = 16;
      this.SkipMappingScreens.Text = "Skip validation and mapping screens (jump to Data Load)";
      this.SkipMappingScreens.UseVisualStyleBackColor = false;
      // 
      // BrowseMappingBtn
      // 
      this.BrowseMappingBtn.BackColor = System.Drawing.Color.AliceBlue;
      this.BrowseMappingBtn.Location = new System.Drawing.Point(400, 96);
      this.BrowseMappingBtn.Name = "BrowseMappingBtn";
      this.BrowseMappingBtn.Size = new System.Drawing.Size(80, 24);
      this.BrowseMappingBtn.TabIndex = 14;
      this.BrowseMappingBtn.Text = "Browse...";
      this.BrowseMappingBtn.UseVisualStyleBackColor = false;
      // 
      // MappingFileLabel
      // 
      this.MappingFileLabel.BackColor = System.Drawing.Color.AliceBlue;
      this.MappingFileLabel.Location = new System.Drawing.Point(56, 96);
      this.MappingFileLabel.Name = "MappingFileLabel";
      this.MappingFileLabel.Size = new System.Drawing.Size(100, 23);
      this.MappingFileLabel.TabIndex = 13;
      this.MappingFileLabel.Text = "Mapping File:";
      // 
      // UseMappingFile
      // 
      this.UseMappingFile.BackColor = System.Drawing.Color.AliceBlue;
      this.UseMappingFile.Location = new System.Drawing.Point(32, 56);
      this.UseMappingFile.Name = "UseMappingFile";
      this.UseMappingFile.Size = new System.Drawing.Size(328, 34);
      this.UseMappingFile.TabIndex = 12;
      this.UseMappingFile.Text = "Use a mapping specified in a file";
      this.UseMappingFile.UseVisualStyleBackColor = false;
      // 
      // MappingFile
      // 
      this.MappingFile.Location = new System.Drawing.Point(168, 96);
      this.MappingFile.Name = "MappingFile";
      this.MappingFile.Size = new System.Drawing.Size(224, 22);
      this.MappingFile.TabIndex = 11;
      // 
      // UnknownFormatOption
      // 
      this.UnknownFormatOption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      this.UnknownFormatOption.BackColor = System.Drawing.Color.AliceBlue;
      this.UnknownFormatOption.Location = new System.Drawing.Point(32, 32);
      this.UnknownFormatOption.Name = "UnknownFormatOption";
      this.UnknownFormatOption.Size = new System.Drawing.Size(231, 29);
      this.UnknownFormatOption.TabIndex = 7;
      this.UnknownFormatOption.Text = "My data is in an unknown format";
      this.UnknownFormatOption.UseVisualStyleBackColor = false;
      // 
      // QuoteDelimited
      // 
      this.QuoteDelimited.BackColor = System.Drawing.Color.AliceBlue;
      this.QuoteDelimited.Location = new System.Drawing.Point(80, 48);
      this.QuoteDelimited.Name = "QuoteDelimited";
      this.QuoteDelimited.Size = new System.Drawing.Size(424, 24);
      this.QuoteDelimited.TabIndex = 15;
      this.QuoteDelimited.Text = "Values are enclosed in quotes (e.g. \"value1\", \"value2\")";
      this.QuoteDelimited.UseVisualStyleBackColor = false;
      // 
      // FirstRowContainsNames
      // 
      this.FirstRowContainsNames.BackColor = System.Drawing.Color.AliceBlue;
      this.FirstRowContainsNames.Checked = true;
      this.FirstRowContainsNames.CheckState = System.Windows.Forms.CheckState.Checked;
      this.FirstRowContainsNames.Location = new System.Drawing.Point(80, 104);
      this.FirstRowContainsNames.Name = "FirstRowContainsNames";
      this.FirstRowContainsNames.Size = new System.Drawing.Size(231, 24);
      this.FirstRowContainsNames.TabIndex = 10;
      this.FirstRowContainsNames.Text = "First row contains column headers";
      this.FirstRowContainsNames.UseVisualStyleBackColor = false;
      this.FirstRowContainsNames.Visible = false;
      // 
      // TableSelector
      // 
      this.TableSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.TableSelector.Location = new System.Drawing.Point(216, 68);
      this.TableSelector.Name = "TableSelector";
      this.TableSelector.Size = new System.Drawing.Size(224, 24);
      this.TableSelector.TabIndex = 21;
      // 
      // TableLabel
      // 
      this.TableLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.TableLabel.Location = new System.Drawing.Point(80, 68);
      this.TableLabel.Name = "TableLabel";
      this.TableLabel.Size = new System.Drawing.Size(136, 23);
      this.TableLabel.TabIndex = 22;
      this.TableLabel.Text = "Select Table:";
      this.TableLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
      // 
      // WindowTitleLabel
      // 
      this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.WindowTitleLabel.Location = new System.Drawing.Point(24, 16);
      this.WindowTitleLabel.Name = "WindowTitleLabel";
      this.WindowTitleLabel.Size = new System.Drawing.Size(496, 32);
      this.WindowTitleLabel.TabIndex = 23;
      this.WindowTitleLabel.Text = "No File Selected";
      // 
      // AprdrgBox
      // 
      this.AprdrgBox.Controls.Add(this.APRDRGLicense);
      this.AprdrgBox.Controls.Add(this.APRDRGFile);
      this.AprdrgBox.Controls.Add(this.APRDRG_3m);
      this.AprdrgBox.Location = new System.Drawing.Point(32, 144);
      this.AprdrgBox.Name = "AprdrgBox";
      this.AprdrgBox.Size = new System.Drawing.Size(520, 120);
      this.AprdrgBox.TabIndex = 24;
      this.AprdrgBox.TabStop = false;
      this.AprdrgBox.Text = "APR-DRG Grouper";
      // 
      // APRDRGLicense
      // 
      this.APRDRGLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.APRDRGLicense.ForeColor = System.Drawing.Color.Blue;
      this.APRDRGLicense.Location = new System.Drawing.Point(48, 56);
      this.APRDRGLicense.Name = "APRDRGLicense";
      this.APRDRGLicense.Size = new System.Drawing.Size(240, 23);
      this.APRDRGLicense.TabIndex = 2;
      this.APRDRGLicense.Text = "(View APR DRG License)";
      this.APRDRGLicense.Click += new System.EventHandler(this.APRDRGLicense_Click);
      // 
      // APRDRGFile
      // 
      this.APRDRGFile.Location = new System.Drawing.Point(24, 80);
      this.APRDRGFile.Name = "APRDRGFile";
      this.APRDRGFile.Size = new System.Drawing.Size(368, 24);
      this.APRDRGFile.TabIndex = 1;
      this.APRDRGFile.Text = "Load APR-DRG values from the data file.  (if available)";
      // 
      // APRDRG_3m
      // 
      this.APRDRG_3m.Location = new System.Drawing.Point(24, 24);
      this.APRDRG_3m.Name = "APRDRG_3m";
      this.APRDRG_3m.Size = new System.Drawing.Size(424, 32);
      this.APRDRG_3m.TabIndex = 0;
      this.APRDRG_3m.Text = "Use the built-in limited APR DRG Grouper provided by 3M (tm)";
      // 
      // QuotedStringsClarification
      // 
      this.QuotedStringsClarification.Location = new System.Drawing.Point(96, 72);
      this.QuotedStringsClarification.Name = "QuotedStringsClarification";
      this.QuotedStringsClarification.Size = new System.Drawing.Size(472, 23);
      this.QuotedStringsClarification.TabIndex = 25;
      this.QuotedStringsClarification.Text = "(Check this box if any values in any record have quotes that must be removed.)";
      // 
      // WSelectFileOptions
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(730, 632);
      this.Name = "WSelectFileOptions";
      this.Text = "Input File Format";
      this.WorkArea.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.Banner)).EndInit();
      this.DataQualityBox.ResumeLayout(false);
      this.DataQualityBox.PerformLayout();
      this.AprdrgBox.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
