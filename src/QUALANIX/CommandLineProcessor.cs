using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// Runs the batch wizards from the command line. The jobs run in the order given:
	///   -load &lt;input file&gt; &lt;mapping.qim&gt; [&lt;data load report.rtf&gt;]
	///         loads the file with the mapping, flags the indicators and optionally writes the
	///         data load report
	///   -area &lt;output.csv&gt; [&lt;report title&gt;]
	///   -provider &lt;output.csv&gt; [&lt;report title&gt;]
	///         generate the area or provider report from the selections kept in the database and
	///         write it to the output file
	/// A wrong argument is reported in the session log and nothing runs.
	/// </summary>
	public class CommandLineProcessor
	{
		private const string Usage = "Usage: -load <input file> <mapping.qim> [<data load report.rtf>]"
			+ " | -area <output.csv> [<report title>] | -provider <output.csv> [<report title>]";

		private string[] args;

		public CommandLineProcessor(string[] args)
		{
			this.args = args;
		}

		/// <summary>
		/// Runs every job. Returns true when the main window should stay open: a wrong argument, an
		/// error or a cancelled wizard; false when all jobs finished.
		/// </summary>
		public bool RunCommandLine()
		{
			global.Logger.LogHeading("Command line: " + string.Join(" ", args));

			// Each job is the switch followed by its arguments.
			ArrayList jobs = new ArrayList();
			for (int i = 0; i < args.Length; )
			{
				string sw = args[i].ToLower();
				int required = sw == "-load" ? 2 : (sw == "-area" || sw == "-provider") ? 1 : -1;
				if (required < 0)
					return WrongArgument("Unknown command line argument: " + args[i]);

				ArrayList job = new ArrayList();
				job.Add(sw);
				for (i++; i < args.Length && !args[i].StartsWith("-") && job.Count <= required + 1; i++)
					job.Add(args[i]);
				if (job.Count <= required)
					return WrongArgument("Missing file name after " + sw);
				jobs.Add((string[])job.ToArray(typeof(string)));
			}
			if (jobs.Count == 0)
				return WrongArgument("No command line job given");

			bool ok = true;
			try
			{
				foreach (string[] job in jobs)
				{
					if (job[0] == "-load")
						ok = BatchDataLoad(job[1], job[2], job.Length > 3 ? job[3] : null);
					else
						ok = BatchReport(job[0] == "-area" ? Wizard.BatchAreaReport : Wizard.BatchProviderReport,
							job[1], job.Length > 2 ? job[2] : null);
					if (!ok)
						break;
				}
			}
			catch (Exception ex)
			{
				global.Logger.ShowError("running the command line", ex);
				ok = false;
			}
			// Batch mode ends with the command line, so screens opened later wait for the user.
			global.BatchMode = false;
			return !ok;
		}

		private bool WrongArgument(string message)
		{
			global.Logger.ShowError(message);
			global.Logger.ShowError(Usage);
			return true;
		}

		/// <summary>
		/// Loads the input file with the mapping file (the mapping's screens are skipped, as when
		/// the user picks a mapping and "skip"), then flags the indicators.
		/// </summary>
		private bool BatchDataLoad(string inputFile, string mappingFile, string reportFile)
		{
			if (!File.Exists(inputFile))
				return !WrongArgument("Input file not found: " + inputFile);
			if (!File.Exists(mappingFile))
				return !WrongArgument("Mapping file not found: " + mappingFile);

			Mapping mapping = new Mapping(mappingFile);
			if (!mapping.IsValidForFile(inputFile))
			{
				global.Logger.ShowError("Mapping file " + mappingFile + " (version " + mapping.qimversion + ") cannot be used with " + inputFile);
				return false;
			}
			global.options.SelectedInputFilename = inputFile;
			global.options.MappingFilename = mappingFile;
			global.CurrentMapping = mapping;
			global.DataMappingIsPredefined = true;
			global.UseOptionsFileAndSkipScreens = true;

			new Wizard(global.MainWindow, Wizard.BatchDataLoad);
			bool ok = !global.WizardErrorOccurred && !global.WizardCancelled;

			if (reportFile != null)
			{
				// In batch mode the report screen saves itself to the file and closes; one that
				// finished before it could be shown has closed (and been disposed) already.
				WDataLoadReport report = new WDataLoadReport(reportFile);
				report.CalledFromWizard = false;
				try
				{
					if (!report.IsDisposed)
						report.ShowDialog(global.MainWindow);
				}
				catch (ObjectDisposedException)
				{
				}
				if (File.Exists(reportFile))
					global.Logger.Log("Data load report written to " + reportFile);
				else
				{
					global.Logger.ShowError("The data load report was not written to " + reportFile);
					ok = false;
				}
			}
			return ok;
		}

		/// <summary>
		/// Generates the area or provider report; the report screen writes it to outputFile.
		/// </summary>
		private bool BatchReport(int wizard, string outputFile, string title)
		{
			global.options.BatchFilename = outputFile;
			// Without a title the report is named as the Additional Options screen names it.
			global.options.ReportTitle = title != null ? title
				: ((wizard == Wizard.BatchAreaReport) ? "Area" : "Provider") + " Report";

			new Wizard(global.MainWindow, wizard);
			if (global.WizardErrorOccurred || global.WizardCancelled)
				return false;
			if (!File.Exists(outputFile))
			{
				global.Logger.ShowError("No report was written to " + outputFile);
				return false;
			}
			return true;
		}
	}
}
