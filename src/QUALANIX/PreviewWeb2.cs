/*
 * A wizard screen that adds no behavior of its own and only re-sizes and re-positions the work
 * area, buttons and form it inherits from GWizardScreen.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace QUALANIX {
	public class PreviewWeb2 : GWizardScreen
	{
		private System.ComponentModel.IContainer components = null;

		public PreviewWeb2()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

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
		/// <summary>
		/// Runs after the base constructors have laid out the form, so these values replace the
		/// inherited sizes; docking is switched off so the explicit work area location and size
		/// take effect.
		/// </summary>
		private void InitializeComponent()
		{
			this.WorkArea.Dock = System.Windows.Forms.DockStyle.None;
			this.WorkArea.DockPadding.All = 46;
			this.WorkArea.Location = new System.Drawing.Point(0, 46);
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(490, 354);
			this.Buttons.Location = new System.Drawing.Point(0, 400);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(490, 32);
			this.Banner.Name = "Banner";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 432);
			this.Name = "BlankWizardWindow";
			this.Text = "Dont Use This";
		}
		#endregion 

	}
}
