using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Displays the QI variables that have not yet been matched.
	/// </summary>
	public class DMListOfQIVariablesWindow : System.Windows.Forms.UserControl
	{
		#region Component Variables
		/// <summary>
		/// A scrollable panel to put all of the QI Variable objects on.
		/// </summary>
        private System.Windows.Forms.Panel Box;
		/// <summary>
		/// A label that says "required"
		/// </summary>
        private System.Windows.Forms.Label RequiredLabel;
		/// <summary>
		/// A label that says "optional"
		/// </summary>
        private System.Windows.Forms.Label OptionalLabel;

        /// <summary>
        /// The list of visible QIVariables
        /// </summary>
        public DMQIVariable[] Vars;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private const int qiVariableXCoordinate = 20;
        private const int qiVariableSpacing = 24;
        #endregion Component Variables

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public DMListOfQIVariablesWindow()
		{
			InitializeComponent();
			Box.AllowDrop = true;
			Box.DragDrop += new DragEventHandler(Match_DragDrop);
			Box.DragEnter += new DragEventHandler(Match_DragEnter);

            ToolTip t = new ToolTip();
            t.SetToolTip(Box, "Select QI variables from this list.\nTo remove a mapping, just drag the QI variable back here.");
        }

        /// <summary>
        /// Sets the list of QI variables
        /// </summary>
        /// <param name="varlist">ArrayList of DMQIVariable objects</param>
        public void SetVars(ArrayList varlist)
        {
            Vars = new DMQIVariable[varlist.Count];
            for (int i = 0; i < varlist.Count; i++)
            {
                Vars[i] = (DMQIVariable)varlist[i];
            }
            ShowVars();
        }

        /// <summary>
        /// Shows the variables and hides variables that are matched.
        /// </summary>
        public void ShowVars()
        {
            for (int i = 0; i < Vars.Length; i++)
            {
                Vars[i].UnHighlight();
            }

            // Layout starts at the Required label's top, so items are placed relative to the
            // label's design position.
            Point Place = new Point(qiVariableXCoordinate, RequiredLabel.Location.Y);

            // determine whether there are really any required blank vars
            bool RequiredExist = false;
            // Stops at the first unmatched required variable, since one is enough to show the
            // Required section.
            for (int i = 0; i < Vars.Length && !RequiredExist; i++)
            {
                RequiredExist = (Vars[i].matchedInputVar == null && Vars[i].required);
            }

            // turn off screen drawing while we're busy with reorganization
            Box.SuspendLayout();

            if (RequiredExist)
            {
                // Draw required QI variables
                RequiredLabel.Visible = true;
                // Leaves a 3-pixel gap between the Required label and the first variable.
                Place.Y = Place.Y + (RequiredLabel.Size.Height + 3);

                for (int i = 0; i < Vars.Length; i++)
                {
                    if (Vars[i].matchedInputVar == null && Vars[i].required)
                    {
                        Vars[i].Location = Place;
                        Place.Y += qiVariableSpacing;
                        // Reparenting brings a variable back here after it was shown inside an
                        // input column.
                        Vars[i].Parent = Box;
                    }
                }

                // Draw 'Optional' separator
                OptionalLabel.Visible = true;
                OptionalLabel.Location = new Point(0, Place.Y);
                Place.Y = Place.Y + OptionalLabel.Size.Height;
            }
            else
            {
                //... we don't even have required ones - hide the label
                RequiredLabel.Visible = false;
                // With no unmatched required variables both headings are hidden and the optional
                // ones start at the top.
                OptionalLabel.Visible = false;
            }

            // display optional ones.
            for (int i = 0; i < Vars.Length; i++)
            {
                // Matched variables are skipped, not hidden; they stay parented to their input
                // column's box.
                if (Vars[i].matchedInputVar == null && !Vars[i].required)
                {
                    Vars[i].Location = Place;
                    Place.Y += qiVariableSpacing;
                    Vars[i].Parent = Box;
                }
            }

            // okay, now update the QI variables.
            Box.ResumeLayout();
        }

		#region Drag and Drop
        private void Match_DragEnter(object sender, DragEventArgs e)
        {
            // No border change here: under Mono it recreates the box's window and those of the
            // variables in it, the dragged one too, and that ends the drag.
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// We can drag stuff back here.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Match_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                DMQIVariable droppedVar = e.Data.GetData("QUALANIX.DMQIVariable") as DMQIVariable;
                // The list is redrawn only when UnMatch reports that a match was really removed.
                if (droppedVar.UnMatch()) { ShowVars(); }
            }
            catch(Exception ex)
            {
                global.Logger.ShowError(ex);
            }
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
            this.OptionalLabel = new System.Windows.Forms.Label();
            this.RequiredLabel = new System.Windows.Forms.Label();
            this.Box.SuspendLayout();
            this.SuspendLayout();
            // 
            // Box
            // 
            this.Box.AutoScroll = true;
            this.Box.Controls.Add(this.OptionalLabel);
            this.Box.Controls.Add(this.RequiredLabel);
            this.Box.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Box.Location = new System.Drawing.Point(0, 0);
            this.Box.Name = "Box";
            this.Box.Size = new System.Drawing.Size(160, 168);
            this.Box.TabIndex = 0;
            // 
            // OptionalLabel
            // 
            this.OptionalLabel.AutoSize = true;
            this.OptionalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OptionalLabel.Location = new System.Drawing.Point(0, 48);
            this.OptionalLabel.Name = "OptionalLabel";
            this.OptionalLabel.Size = new System.Drawing.Size(57, 18);
            this.OptionalLabel.TabIndex = 1;
            this.OptionalLabel.Text = "Optional";
            // 
            // RequiredLabel
            // 
            this.RequiredLabel.AutoSize = true;
            this.RequiredLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RequiredLabel.Location = new System.Drawing.Point(0, 8);
            this.RequiredLabel.Name = "RequiredLabel";
            this.RequiredLabel.Size = new System.Drawing.Size(61, 18);
            this.RequiredLabel.TabIndex = 0;
            this.RequiredLabel.Text = "Required";
            // 
            // DMListOfQIVariablesWindow
            // 
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.Box);
            this.Name = "DMListOfQIVariablesWindow";
            this.Size = new System.Drawing.Size(160, 168);
            this.Box.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
