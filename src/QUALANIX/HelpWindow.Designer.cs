using System;

namespace QUALANIX
{
    public class HelpWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region general formatting settings
			private static System.Drawing.Font HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 10, System.Drawing.FontStyle.Bold);
			private static System.Drawing.Color HeaderColor = System.Drawing.Color.Black;
			private static System.Drawing.Font SectionFont = new System.Drawing.Font("Microsoft Sans Serif", 10, System.Drawing.FontStyle.Bold);
			private static System.Drawing.Color SectionColor = System.Drawing.Color.Blue;
			private static System.Drawing.Font BodyTextFont = new System.Drawing.Font("Microsoft Sans Serif", 10);
			private static System.Drawing.Color BodyTextColor = System.Drawing.Color.Black;
			private static System.Drawing.Font BoldTextFont = new System.Drawing.Font(BodyTextFont, System.Drawing.FontStyle.Bold);
        #endregion

		private System.Windows.Forms.RichTextBox Page;
		public System.Windows.Forms.PictureBox Banner;
		private System.Windows.Forms.Button MyCloseButton;


		public HelpWindow()
		{
			InitializeComponent();
			Page.SelectionTabs = new[] { 15 };

			ShowHelp();

			Page.SelectionStart = 1; // scroll display to top (of initial cursor position)

			//Fix resizing
			this.Resize += new EventHandler(HelpWindow_Resize);
			this.Size = new System.Drawing.Size(400, 700);
			HelpWindow_Resize(null, null);
		} // end c'tor


		protected void Header(string text) {
			//select the font and color we want then add the text to our box
			Page.AppendText("\n");
			Page.SelectionFont = HeaderFont;
			Page.SelectionColor = HeaderColor;
			Page.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			Page.AppendText(text + "\n");
			Page.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
		}


		protected void Section(string text) {
			//select the font and color we want then add the text to our box
			Page.AppendText("\n");
			Page.SelectionFont = SectionFont;
			Page.SelectionColor = SectionColor;
			Page.AppendText(text + "\n");
		}


		protected void BodyText(string text) {
			//select the font and color we want then add the text to our box
			Page.SelectionFont = BodyTextFont;
			Page.SelectionColor = BodyTextColor;
			Page.AppendText(text + "\n");
		}


		protected void BoldText(string text) {
			//select the font and color we want then add the text to our box
			Page.SelectionFont = BoldTextFont;
			Page.SelectionColor = BodyTextColor;
			Page.AppendText(text);
		}


        /// <summary>
        /// Fills the help page; override in derived windows.
        /// </summary>
        protected virtual void ShowHelp()
        {
            	
        } // end ShowHelp


        private void MyCloseButton_Click(Object sender, System.EventArgs e) {
            this.Close(); 
        }


		private void HelpWindow_Resize(object sender, EventArgs e) {
			MyCloseButton.Location = new System.Drawing.Point(Size.Width / 2 - MyCloseButton.Size.Width / 2,
			  						 Page.Location.Y + Page.Size.Height + 5);
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HelpWindow));
            this.Page = new System.Windows.Forms.RichTextBox();
            this.Banner = new System.Windows.Forms.PictureBox();
            this.MyCloseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Page
            // 
            this.Page.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Page.AutoSize = true;
            this.Page.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Page.Location = new System.Drawing.Point(0, 40);
            this.Page.Name = "Page";
            this.Page.ReadOnly = true;
            this.Page.Size = new System.Drawing.Size(346, 512);
            this.Page.TabIndex = 1;
            this.Page.Text = "";
            // 
            // Banner
            // 
            this.Banner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Banner.BackColor = System.Drawing.Color.White;
            this.Banner.Image = ((System.Drawing.Image)(resources.GetObject("Banner.Image")));
            this.Banner.Location = new System.Drawing.Point(0, 0);
            this.Banner.Name = "Banner";
            this.Banner.Size = new System.Drawing.Size(344, 40);
            this.Banner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Banner.TabIndex = 8;
            this.Banner.TabStop = false;
            // 
            // MyCloseButton
            // 
            this.MyCloseButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.MyCloseButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyCloseButton.Location = new System.Drawing.Point(144, 560);
            this.MyCloseButton.Name = "MyCloseButton";
            this.MyCloseButton.TabIndex = 10;
            this.MyCloseButton.Text = "Close";
            this.MyCloseButton.Click += new System.EventHandler(this.MyCloseButton_Click);
            // 
            // HelpWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(347, 582);
            this.Controls.Add(this.MyCloseButton);
            this.Controls.Add(this.Page);
            this.Controls.Add(this.Banner);
            this.Name = "HelpWindow";
            this.Text = "Help";
            this.ResumeLayout(false);

		}
		#endregion
	} // end HelpWindow
}
