// Stand-in for Excel's automation interface, which no package registry serves and no machine
// here has: an Excel "instance" whose version is one that the program does not support.
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }

        public string Version
        {
            get { return "0.0"; }
        }

        // No process was started, so there is nothing to end.
        public void Quit()
        {
        }
    }
}
