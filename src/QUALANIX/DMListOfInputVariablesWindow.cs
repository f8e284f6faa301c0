using System.Collections;
using System.ComponentModel;
using System.Data;	// for datagridcolumnstyle
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Summary description for DMListOfInputVariablesWindow.
	/// </summary>
	public class DMListOfInputVariablesWindow : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Panel Box;

        /// <summary>
        /// The list of Input Column widgets being used in this instance of the application.
        /// </summary>
        public DMInputColumn[] Cols;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        

        public DMListOfInputVariablesWindow()
		{
			InitializeComponent();
        }

        /// <summary>
        /// Configures the display of the list of variables in the input file.
        /// </summary>
        /// <param name="inputColumns">ArrayList of DMInputColumns to display</param>
        /// <param name="colStylesForStageHeaders">the column headers on the staging widget.  We need a handle on these so that renaming the column can update the column header.</param>
        /// <param name="previewGrid">the datagrid which is showing the contents of the data files.  We use a pointer to this to refresh its header.</param>
        public void SetVars(ArrayList inputColumns, DataGridColumnStyle[] colStylesForStageHeaders, DataGrid previewGrid)
        {
            Cols = new DMInputColumn[inputColumns.Count];
            for (int i = 0; i < inputColumns.Count; i++)
            {
                Cols[i] = (DMInputColumn)inputColumns[i];
                // The style array must have at least as many entries as inputColumns, with entries
                // in the same order.
                Cols[i].ViewerHeader = colStylesForStageHeaders[i];
                Cols[i].dataPreview = previewGrid;
            }

            // the places where we're putting the Input Columns
            Point Place = new Point(-1, 0);

            Box.SuspendLayout();
            previewGrid.SuspendLayout();

            for (int i = 0; i < Cols.Length; i++)
            {
                Cols[i].Location = Place;
                // Overlaps each row by one pixel so the neighbouring borders draw as a single
                // line.
                Place.Y = Place.Y + (Cols[i].Size.Height - 1); // second time around
                Cols[i].Parent = Box;
            }

            Box.ResumeLayout();
            previewGrid.ResumeLayout();
        }

        /// <summary>
        /// match the given qivar to the given column number
        /// </summary>
        public void MatchQIToInputByNumber(DMQIVariable var, int col)
        {
            // col is 1-based: 1 maps to Cols[0]. A value of 0 or less is not rejected and makes
            // the indexing throw.
            if (col > Cols.Length)
            {
                global.Logger.ShowError("The QI Variable says it's matched to a column (" + col + ") that does not exist");
                return;
            }

            Cols[col-1].SetQIMatch(var);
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
            this.Box = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // Box
            // 
            this.Box.AutoScroll = true;
            this.Box.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Box.Location = new System.Drawing.Point(0, 0);
            this.Box.Name = "Box";
            this.Box.Size = new System.Drawing.Size(416, 360);
            this.Box.TabIndex = 0;
            // 
            // DMListOfInputVariablesWindow
            // 
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.Box);
            this.Name = "DMListOfInputVariablesWindow";
            this.Size = new System.Drawing.Size(416, 360);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
