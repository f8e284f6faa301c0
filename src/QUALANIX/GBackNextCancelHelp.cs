using System;
using System.Windows.Forms;

namespace QUALANIX
{

  public partial class  GBackNextCancelHelp : UserControl
  {

    public Button HelpBtn;
    public Button CancelBtn;
    public Button NextBtn;
    public Button BackBtn;
    /// <summary>
    /// OkBtn sits at the same spot as NextBtn, so a screen shows one or the other.
    /// </summary>
    public Button OkBtn;
    public Button SaveBtn;
    /// <summary>
    /// Null means Next is allowed; set through DisableNext.
    /// </summary>
    private string NextBlockedMessage;

    /// <summary>
    /// Must be set before any button is clicked, since every handler uses it.
    /// </summary>
    public QIScreen Screen;

    // This class is a component of every wizard screen
    public GBackNextCancelHelp()
    {
      InitializeComponent();

      // Hidden by default; screens that offer a report make it visible.
      SaveBtn.Visible = false;
    }
    // Respond to the back button being pressed
    private void BackBtn_Click(object sender, System.EventArgs e)
    {
      // Cleanup time.
      Screen.DialogResult = Wizard.BackResult;
      // DialogResult is set before cleanup and Close so the wizard can read which button ended the
      // screen.
      Screen.CancelScreen();
      Screen.Close();
    }
    // Respond to the cancel button being pressed
    private void CancelBtn_Click(object sender, System.EventArgs e)
    {
      // Tell the dialog we've canceled and continue
      Screen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Screen.CancelPressed = true;
      // Cleanup time.
      Screen.CancelScreen();
      Screen.Close();
    }
    // Respond to the next button being pressed
    private void NextBtn_Click(object sender, System.EventArgs e)
    {
      // Validate data and return if not ok to move on
      if (NextBlockedMessage == null)
      {
        if (Screen.ValidateUserInput())
        {
          // Tell the dialog we want to move on and continue
          Screen.DialogResult = Wizard.NextResult;
          // Cleanup time 
          Screen.CompleteScreen();
          Screen.Close();
        }
      }
      else
      {
        // Once blocked, the message is shown and Next is disabled; nothing in this control enables
        // it again.
        MessageBox.Show(NextBlockedMessage);
        NextBtn.Enabled = false;
      }


    }
    /// <summary>
    /// Passing null lifts the block but does not re-enable a button already disabled.
    /// </summary>
    public void DisableNext(string message)
    {
      NextBlockedMessage = message;
    }

    // Respond to the ok button being pressed
    private void OkBtn_Click(object sender, System.EventArgs e)
    {

      // Ok returns Yes, the wizard's next result, rather than its OK result, marking the end of the wizard.
      if (Screen.ValidateUserInput())
      {
        // Tell the dialog we're finished and we like our data
        Screen.DialogResult = System.Windows.Forms.DialogResult.Yes;
        // Cleanup time
        Screen.CompleteScreen();
        Screen.Close();
      }

    }
    private void SaveBtn_Click(object sender, System.EventArgs e)
    {
      Screen.SaveReport();
    }

    private void HelpBtn_Click(object sender, EventArgs e)
    {      Screen.ShowHelpFromHlpFile();}
  }
}
