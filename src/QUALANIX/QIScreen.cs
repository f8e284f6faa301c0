using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace QUALANIX
{
	public class QIScreen : Form
	{
		protected System.Windows.Forms.Panel WorkArea;
		public GBackNextCancelHelp Buttons;
		protected System.Windows.Forms.PictureBox Banner;
		public bool CancelPressed = false;	
		public bool WindowClosed = false;
		private System.ComponentModel.Container components = null;
		protected int helpPage = Help.UseForDefault;

		public QIScreen()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Cannot initialize the buttons from the base class
			Buttons.Screen = this;
			// the Ok button shared some space with next... so make just one visible
			Buttons.OkBtn.Visible = false; 

			/* This will give the window a focus effect */
			this.AcceptButton = Buttons.NextBtn;
			
			// WindowClosed is set on every close, whether the user closed the window or the parent
			// closed it.
			this.Closing += new CancelEventHandler(QIScreen_Closing);


		}

		/**** VIRTUAL METHODS ****/

		// although this is virtual --   most children of this class will have MANUALLY defined onto-clicked conditions
		// themselves directly, so functionalty of these screens should be left alone..  this is being
		// added to attempt to get the goods out a quickly as possible..
		public virtual bool DoScreenAutoNextResponse()
		{
			return false;
		}

		// called just before leaving a screen...
		// note: need not be abstract and also needs to be in-class format...  
		public virtual void CompleteScreen()
		{
		}

		// must be called AcceptIfValid because you cannot return just true or false from .Click()
		// you must return void
		// if you cannot validate the data, DO SOMETHING to the proper UI elements to indicate their
		// error
		public virtual bool ValidateUserInput()
		{
			return true;
		}

		// must be called by any screen not using ValidateUserInput
		public virtual void CancelScreen()
		{
		}

		// must be called by a screen which asks user to save report.
		public virtual void SaveReport()
		{
		}

		public virtual void ProgressAddItem(string item)
		{
		}

		public virtual void ProgressAddHeading(string heading)
		{
		}

		public virtual void ProgressAddHilightedItem(string item) 
		{
		}
		public virtual void KickOffRunThread(object obj, EventArgs pa)
		{
		}
		/// <summary>
		/// The Load event calls KickOffRunThread. Subclasses that override it decide what runs when
		/// the screen first loads.
		/// </summary>
		public void SetLoadHandler()
		{
			this.Load += new EventHandler(KickOffRunThread);
		}

		public void ShowHelpFromHlpFile()
		{
			if (helpPage ==  Help.UseForDefault)
				@global.Logger.Log("Showing default help page");
			// The form's window handle is passed so the help display is tied to this window.
			Help.Show(helpPage, (int) this.Handle);
		}

		public virtual void ShowHelp()
		{
			MessageBox.Show("\n\nHelp text for this screen is not yet available\n\n");
		}

		// track when window deliberately closed by user or close resulting from parent window
		private void QIScreen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			WindowClosed = true;
		}

		/**** END VIRTUAL METHODS ****/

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


		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(QIScreen));			this.WorkArea = new System.Windows.Forms.Panel();
			this.Buttons = new GBackNextCancelHelp();
			this.Banner = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.WorkArea.BackColor = System.Drawing.Color.AliceBlue;
			this.WorkArea.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.WorkArea.DockPadding.Bottom = 32;
			this.WorkArea.DockPadding.Top = 46;
			this.WorkArea.Location = new System.Drawing.Point(0, 48);
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(576, 376);
			this.WorkArea.TabIndex = 4;
			// 
			// Buttons
			// 
			this.Buttons.BackColor = System.Drawing.Color.LightSteelBlue;
			this.Buttons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.Buttons.Location = new System.Drawing.Point(0, 424);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(570, 32);
			this.Buttons.TabIndex = 6;
			// 
			// Banner
			// 
			this.Banner.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.Banner.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(3)), ((System.Byte)(67)), ((System.Byte)(138)));
			this.Banner.Image = ((System.Drawing.Image)(resources.GetObject("Banner.Image")));
			this.Banner.Location = new System.Drawing.Point(0, 0);
			this.Banner.Name = "Banner";
			this.Banner.Size = new System.Drawing.Size(776, 46);
			this.Banner.TabIndex = 7;
			this.Banner.TabStop = false;
			// 
			// QIScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(570, 456);
			this.Controls.Add(this.Banner);
			this.Controls.Add(this.Buttons);
			this.Controls.Add(this.WorkArea);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "QIScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Set The Title";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
