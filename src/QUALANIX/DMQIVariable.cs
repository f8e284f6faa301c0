using System;
using System.Drawing;
using System.Windows.Forms;
namespace QUALANIX
{
  /// <summary>
  /// Label on the QI-variable side of the data-mapping window, built in code rather than by the
  /// designer; it is dragged onto input columns and never accepts drops itself.
  /// </summary>
  public class DMQIVariable : Label
  {
    private static Color UnSelectedBackColor=Color.WhiteSmoke;
    private static Color SelectedBackColor=Color.Yellow;
    private static Font OptionalFont =new Font("Microsoft Sans Serif", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
    private static Font RequiredFont =new Font("Microsoft Sans Serif", 9, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
    private static Size BoxSize = new Size(170, 18);
    public Boolean required;
    public DMListOfQIVariablesWindow Vars;
    public DMInputColumn matchedInputVar;
    public string description;
    public string datatype;

    // We build this class. We don't suplly a .DESIGNER class since this is done in a special way
    // 1) We do not have a visual studio designer.
    // 2) Control will be build dynamically as they're loaded
    // 3) Controls have more functionalty than what its subclassing.
    //
    // This class lives on the QI variable side of the Data Mapping Window it subclasses
    // on Label.
    //
    // matchedInputVariable points to the class live on the input side
    // of the different with this window. In theory this could be inherted
    // from the form give it most of its behaviours but we are attempting to
    // make all of the controls as generic as possible.
    public DMQIVariable(Boolean required, string text,string description, string datatype, DMListOfQIVariablesWindow vars)
    {
      this.required = required;
      Text = text;
      this.Vars = vars;
      this.description = description;
      this.datatype = datatype;
      // Drag source only: drops land on input columns, not on this label.
      this.AllowDrop = false;
      // Drag and drop events and functions
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(DS_MouseDown);
      this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(DS_QueryContinueDrag);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(DS_MouseUp);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(DS_MouseMove);
      this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(DS_GiveFeedback);

      BorderStyle = BorderStyle.FixedSingle;
      
      // To make life simpler we create required qi variables here
      this.Font = required ? RequiredFont : OptionalFont;
      this.Size = BoxSize;
      this.TabIndex = 0;
      TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      BorderStyle = BorderStyle.FixedSingle;
      BackColor = UnSelectedBackColor;
      Name = "DMQIVariable";
      ToolTip tip = new ToolTip();
      string tipText= "QI Variable: "+this.description+"\nType: ";
      // datatype must not be null here; "ENUM" is shown as a list of string values, and any other
      // type is shown lower-cased.
      if(datatype.Equals("ENUM"))
        tipText+="string - List of values";
      else
        tipText+= datatype.ToLower();
      tip.ShowAlways= true;
      tip.SetToolTip(this, tipText);
      tip.InitialDelay=200;
      Disposed += delegate { tip.Dispose(); };
    }
    public void MatchTo(DMInputColumn inp)
    {
      matchedInputVar = inp;
    }
    // If we are pulled over then we we need to unmatch
    // None of the other QI variables will try to match
    // to the input window as we are now  free
    public bool UnMatch()
    {
      // Returns false and changes nothing when no input column is matched.
      if (matchedInputVar == null) return false;
      // The input column is told to release this variable before the link is cleared; Parent =
      // null then removes the label from its container.
      matchedInputVar.SplatQIV(); 
      matchedInputVar=null;
      Parent=null;
      return true;
    }
    public void UnHighlight()
    {
      BackColor = UnSelectedBackColor;
    }
    private void DS_MouseDown(object s, MouseEventArgs e)
    {
      BackColor = SelectedBackColor;
    }
    private void DS_MouseUp(object s, MouseEventArgs e)
    {
      BackColor = UnSelectedBackColor;
    }
    private void DS_MouseMove(object sender, MouseEventArgs e)
    {
      Label l = sender as Label;
      // Any move with the left button held starts a drag carrying this label as the data;
      // DoDragDrop does not return until the drop or cancel.
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
        l.DoDragDrop(sender, DragDropEffects.Move);
    }
    private void DS_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
    {
      // The drag ends on drop or cancel, so the selected colour set on MouseDown is reset here as
      // well as in MouseUp.
      if (e.Action == DragAction.Cancel || e.Action == DragAction.Drop)
        UnHighlight();
      // The sender is this label; the check is against the bounds of the form it is on.
      Control p = sender as Control;
      if (p != null)
      {
        //This is a drag event, get the top level form
        Form topLevelWindow = p.FindForm();
        //The form might not be active, so we need to test here
        //that the position isn't outside the main form's boundaries
        if (Cursor.Position.X < topLevelWindow.DesktopBounds.Left
          || Cursor.Position.X > topLevelWindow.DesktopBounds.Right
          || Cursor.Position.Y < topLevelWindow.DesktopBounds.Top
          || Cursor.Position.Y > topLevelWindow.DesktopBounds.Bottom)
        {
          //If position is outside the form, cancel the drag
          e.Action = DragAction.Cancel;
        }
      }
    }
    private void DS_GiveFeedback(object s, GiveFeedbackEventArgs e)
    {
      e.UseDefaultCursors = true;
    }
  }
}
