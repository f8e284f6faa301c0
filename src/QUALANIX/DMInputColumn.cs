using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Summary description for DMInputColumn.
	/// </summary>
	public class DMInputColumn : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Panel MyBox;

		/// <summary>
		/// Displays the name of the input column
		/// </summary>
        private System.Windows.Forms.Label InputVar;

        /// <summary>
        /// The number of the column in the underlying file
        /// </summary>
        public int column_number;

        /// <summary>
        /// The tip that is shown to the user when they let the mouse sit over the label.
        /// <p>This will contain the variable name (if CSV) or the column number otherwise.
        /// It's how the user identifies the columns.
        /// </summary>
        public string text;

        /// <summary>
        /// The QI Variable that has been dragged over this object, if any.
        /// </summary>
        public DMQIVariable qiv;

        // This is only set once to avoid unnecessary calculations
        private static Point QILocation = new Point(200, 2);
        
        /// <summary>
        /// The widget for this input column's entry in the Header Information window.
        /// </summary>
        public DataGridColumnStyle ViewerHeader;

        /// <summary>
        /// Pointer to the header information viewer, so we can set its headers.
        /// </summary>
        public DataGrid dataPreview;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Sets the name of the input column, even if we don't have a header row.
        /// </summary>
        /// <param name="colno">Number of the input column</param>
        /// <param name="colname">Name of the input column</param>
        public DMInputColumn(int colno, string colname)
        {
            string n = colname;
            // Long names are cut for the label only, e.g. a limit of 20 shows 20 characters and
            // then "..."; the tooltip and text keep the full name.
            if (n.Length > global.maxDisplayedColumnLength) { n = n.Substring(0, global.maxDisplayedColumnLength) + "..."; }

            // the name of the column is the name we got in the file.
            text = colname;

            column_number = colno;
            // The text must be set before SetupGUI, because the tooltip is built from it.
            SetupGUI();
            // InputVar only exists after SetupGUI runs InitializeComponent, so the label must be
            // set after that call.
            InputVar.Text = colno + " : " + n;
        }

        /// <summary>
        /// If we don't have any column names, just show the number.
        /// </summary>
        /// <param name="colno">number of the input column</param>
        public DMInputColumn(int colno)
        {
            column_number = colno;

            // if we don't get a name for the column, use the number, but don't precede it with a colon when displaying.
            text = colno.ToString();

            SetupGUI();
            // With no name, text is the number, so the tooltip uses the quoted form and shows the
            // number in quotes.
            InputVar.Text = colno.ToString();
        }

        /// <summary>
        /// Inits the GUI for the input column and its text label.
        /// </summary>
        private void SetupGUI()
        {
            InitializeComponent();

            MyBox.AllowDrop = true;
            MyBox.DragDrop += new DragEventHandler(Match_DragDrop);
            MyBox.DragEnter += new DragEventHandler(Match_DragEnter);
            MyBox.DragLeave += new EventHandler(Match_DragLeave);
            MyBox.MouseLeave += new EventHandler(MyBox_MouseLeave);

            // assemble tooltip text
            string tip = ((text != null) ? "Drag the QI variable matching the input variable \"" + text + "\" here." : "Drag the QI variable in column " + column_number + " here.");

            // The tips go in components, so they are disposed with the column.
            components = new System.ComponentModel.Container();
            ToolTip t1 = new ToolTip(components);
            t1.SetToolTip(MyBox, tip);
            ToolTip t2 = new ToolTip(components);
            t2.SetToolTip(InputVar, tip);
        }

        /// <summary>
        /// The given QI variable has been matched to this input column.
        /// This actually updates the GUI.
        /// </summary>
        /// <param name="newlyMatchedQIV"></param>
        public void SetQIMatch(DMQIVariable newlyMatchedQIV)
        {
            // if there's a currently matched input variable, unmatch it.
            if (qiv != null)
            {
                // Frees the column's previous variable first, so a column never holds two at once.
                qiv.UnMatch();
            }

            // this may already have been done, but there is no harm in calling it again.
            newlyMatchedQIV.UnMatch();
            // ViewerHeader must already be set by SetVars, or this throws.
            ViewerHeader.HeaderText = newlyMatchedQIV.Text;
            // dataPreview can still be null if a match happens before the list window has been
            // filled in.
            if (dataPreview != null) { dataPreview.Refresh(); } // This fails when match happens too early
            qiv = newlyMatchedQIV;

            // in case it thinks some place else is the last place it was.
            qiv.MatchTo(this);
            // Reparenting onto this box moves the variable widget out of the QI list panel and
            // into the column.
            qiv.Parent = MyBox;
            qiv.Location = QILocation;
        }

        /// <summary>
        /// the matched QI variable has been removed, and nothing new has taken its place.
        /// </summary>
        public void SplatQIV()
        {
            // The header falls back to "- n -", e.g. "- 4 -" for column 4, to show the column is
            // unmatched.
            ViewerHeader.HeaderText = "- " + column_number + " -";

            // force data header window to refresh (which adds a 'match' count, and logs any discrepancies)
            if (dataPreview != null) { dataPreview.Refresh(); }

            qiv = null;
        }

        /// <summary>
        /// Something has been dragged into this input column.
        /// Allow it, and make yourself look different to show the user that you're
        /// available (Ok, who ran this interface study, anyway?)
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Match_DragEnter(object sender, DragEventArgs e)
        {
            // Only the font shows it: under Mono a border change recreates the box's window and
            // that of a variable dragged from it, which ends the drag.
            e.Effect = DragDropEffects.Move;
            InputVar.Font = new Font(InputVar.Font, FontStyle.Bold);
        }

        /// <summary>
        /// Now nothing has been dragged into this input column.
        /// Undo the 'available' thing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Match_DragLeave(object sender, EventArgs e)
        {
            InputVar.Font = new Font(InputVar.Font, FontStyle.Regular);
        }

        /// <summary>
        /// The qiv variable has been dropped on this input column.
        /// Set the match.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Match_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // A missing or wrong-typed payload gives null, and the null then throws in
                // SetQIMatch, which the catch below logs.
                DMQIVariable droppedVar = e.Data.GetData("QUALANIX.DMQIVariable") as DMQIVariable;
                SetQIMatch(droppedVar);

                // Make sure the qi variable screen is up to date
                droppedVar.Vars.ShowVars();
            }
            catch(Exception ex)
            {
                global.Logger.ShowError("DMInputColumns::Match_DragDrop", "Moving a dataset column", ex);
            }
        }

        private void MyBox_MouseLeave(object sender, EventArgs e)
        {
            InputVar.Font = new Font(InputVar.Font, FontStyle.Regular);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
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
            this.MyBox = new System.Windows.Forms.Panel();
            this.InputVar = new System.Windows.Forms.Label();
            this.MyBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // MyBox
            // 
            this.MyBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.MyBox.Controls.Add(this.InputVar);
            this.MyBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyBox.Location = new System.Drawing.Point(0, 0);
            this.MyBox.Name = "MyBox";
            this.MyBox.Size = new System.Drawing.Size(392, 24);
            this.MyBox.TabIndex = 0;
            // 
            // InputVar
            // 
            this.InputVar.ForeColor = System.Drawing.Color.SaddleBrown;
            this.InputVar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.InputVar.Location = new System.Drawing.Point(0, 0);
            this.InputVar.Name = "InputVar";
            this.InputVar.Size = new System.Drawing.Size(200, 23);
            this.InputVar.TabIndex = 0;
            this.InputVar.Text = "File Variable Name";
            this.InputVar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DMInputColumn
            // 
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.MyBox);
            this.Name = "DMInputColumn";
            this.Size = new System.Drawing.Size(392, 24);
            this.MyBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

	}
}
