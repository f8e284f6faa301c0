using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace QUALANIX {
/*
 *  This class is taken directly from GWizardScreen
 *  Do not edit per observe object style.  
 *  Make any changes you want in applications rather than global lib.
 */

public class GWizardScreen:QIScreen
{
    #region Variables 

    private System.ComponentModel.Container components = null;

    protected GWizardProgress ProgressPanel;
    public bool CalledFromWizard = true;
    private bool started = false;
    #endregion

    #region Constructors 

    public GWizardScreen()
    {
        // Required for Windows Form Designer support
        InitializeComponent();
        // Cannot initialize the buttons from the base class
        Buttons.Screen = this;
        // the Ok button shared some space with next... so make just one visible
        Buttons.OkBtn.Visible = false;
        // Give the window a focus effect
        this.AcceptButton = Buttons.NextBtn;
        base.Resize += new System.EventHandler(this.GWizardScreen_Resize);
    }

    #endregion

    #region Events

    private void GWizardScreen_Resize(object sender, System.EventArgs e)
    {
        try
        {
            if (this.WindowState == FormWindowState.Minimized && this.Parent != null)
            {
                ((Form)this.Parent).WindowState = FormWindowState.Minimized;
            }
        }
        catch (Exception err)
        {
            @global.Logger.ShowError(err);
        }
    }

    #endregion

    #region Methods 

    /*  VIRTUAL METHODS  */
    public override void ProgressAddItem(string item)
    {
        ProgressPanel.MenuItem(item);
    }

    public override void ProgressAddHeading(string heading)
    {
        ProgressPanel.Heading(heading);
    }

    public override void ProgressAddHilightedItem(string item)
    {
        ProgressPanel.MenuItemHighlighted(item);
    }

    public override void KickOffRunThread(object obj, EventArgs pa)
    {
        if (started) return;
        started = true;
        Thread runThread = new Thread(new ThreadStart(this.Run));
        runThread.Start();
    }
    // called by kickoffrunthread
    protected virtual void Run()
    {
    }

    /* END VIRTUAL METHODS */


    protected override void Dispose(bool disposing )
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

    #endregion

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
        this.ProgressPanel = new GWizardProgress();
        this.SuspendLayout();
        // 
        // WorkArea.
        // 
        this.WorkArea.DockPadding.Bottom = 32;
        this.WorkArea.DockPadding.Top = 46;
        this.WorkArea.Location = new System.Drawing.Point(144, 48);
        this.WorkArea.Name = "WorkArea";
        this.WorkArea.Size = new System.Drawing.Size(448, 376);
        // 
        // Buttons
        // 
        this.Buttons.Name = "Buttons";
        // 
        // Banner
        // 
        this.Banner.Name = "Banner";
        // 
        // ProgressPanel
        // 
        this.ProgressPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))
            ;
        this.ProgressPanel.BackColor = System.Drawing.Color.LightSteelBlue;
        this.ProgressPanel.Location = new System.Drawing.Point(0, 48);
        this.ProgressPanel.Name = "ProgressPanel";
        this.ProgressPanel.Size = new System.Drawing.Size(144, 376);
        this.ProgressPanel.TabIndex = 0;
        // 
        // GWizardScreen
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.BackColor = System.Drawing.Color.AliceBlue;
        this.ClientSize = new System.Drawing.Size(570, 456);
        this.Controls.Add(this.ProgressPanel);
        this.Name = "GWizardScreen";
        this.Controls.SetChildIndex(this.ProgressPanel, 0);
        this.Controls.SetChildIndex(this.WorkArea, 0);
        this.Controls.SetChildIndex(this.Buttons, 0);
        this.Controls.SetChildIndex(this.Banner, 0);
        this.ResumeLayout(false);
    }
    #endregion


}
}
