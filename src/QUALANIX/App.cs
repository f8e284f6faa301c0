using System;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// The main class for the program.
	/// </summary>
	public class App
	{
		[STAThread]
		private static void Main(string[] args)
		{
			// Any command-line arguments are handed to the main window; with none the
			// parameterless constructor is used.
			if(args != null && args.Length > 0)
				Application.Run(new MainWindow(args));
			else
				Application.Run(new MainWindow());
		}
	}
}
