/*
 * Runs a multi-page wizard from start to finish inside its constructor. The wizard number picks
 * one of the static MenuItem lists and may set global.Target and global.BatchMode. Headings are
 * kept only to build the progress panel. Every other entry is created by reflection through its
 * parameterless constructor, in order, and is either shown as a modal dialog or passed
 * automatically as Next. The DialogResult each screen returns moves the index forward or back
 * (back through GoBack), or ends the loop and sets global.WizardCancelled or
 * global.WizardErrorOccurred. The main window's minimize and maximize boxes are off during the run
 * and are restored in finally.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace QUALANIX
{
	internal class Wizard
	{
		/// <summary>
		/// These wizard numbers select the screen list in the constructor's switch.
		/// </summary>
		public const int DataLoad = 1;

		public const int AreaReport = 2;
		public const int ProviderReport = 3;
		public const int WebReport = 4;
		public const int BatchProviderReport = 5;
		public const int BatchAreaReport = 6;
        public const int BatchDataLoad = 7;
        public const int SampleTool = 8;
		
        /// <summary>
        /// Screens end by returning these results. A result that matches none of them leaves
        /// screenIndex unchanged, so a new instance of the same screen is built and shown again.
        /// </summary>
        public static DialogResult BackResult = DialogResult.No;
		public static DialogResult NextResult = DialogResult.Yes;
		public static DialogResult OkResult = DialogResult.OK;
		public static DialogResult CancelResult = DialogResult.Cancel;
		public static DialogResult ErrorResult = DialogResult.Abort;
        public static DialogResult TimeoutError = DialogResult.Retry;


		public Wizard(MainWindow main, int wizardnum)
	    {
			try
			{
				// The finally block turns these back on, whether the wizard ends normally, returns
				// early or throws.
				global.MainWindow.MinimizeBox = false;
				global.MainWindow.MaximizeBox = false;
				// Both flags are reset so that after the constructor returns they describe only
				// this run.
				global.WizardCancelled = false;
				global.WizardErrorOccurred = false;
				MenuItem[] nextSet;
				DialogResult lastResult = DialogResult.Cancel;
				

			
				// Decide which wizard pages to use.
				switch (wizardnum)
				{
					case AreaReport:
						nextSet = AreaReportScreens;
						global.Target = Target.Area;
						break;

					case ProviderReport:
						nextSet = ProviderReportScreens;
						global.Target = Target.Provider;
						break;

					// Unlike the other cases, this one leaves global.Target and global.BatchMode
					// as they were.
					case DataLoad:
						nextSet = DataLoadScreens;
						break;
					
					case BatchAreaReport:
						nextSet = CommandLineAreaReportScreens;
						global.BatchMode = true;
						global.Target = Target.Area;
						break;

					case BatchProviderReport:
						nextSet = CommandLineProviderReportScreens;
						global.BatchMode = true;
						global.Target = Target.Provider;
						break;

					case BatchDataLoad:
						nextSet = CommandLineDataLoadScreens;
						global.BatchMode = true;
						break;

                    case SampleTool:
                        nextSet = SampleToolScreens;
                        global.BatchMode = false;
                        break;

					// An unknown number returns before the loop without setting
					// WizardErrorOccurred. The finally block still runs.
					default:
						global.Logger.ShowError("Unknown menu selection - " + wizardnum);
						return;
				}

			
				//=================================================
				// Build the Wizard Screen
				//=================================================
				
				ArrayList allIncludingSkipped = new ArrayList();
				// Only screensOnly is used for navigation, and it holds no headings. For example,
				// AreaReportScreens has 12 entries, 5 of them headings, so 7 screens are
				// navigated.
				ArrayList screensOnly = new ArrayList();

				foreach (MenuItem mi in nextSet)
				{
					if (! mi.IsHeading)
					{
						screensOnly.Add(mi);
					}
					allIncludingSkipped.Add(mi);
				}


				MenuItem[] allScreens = (MenuItem[]) allIncludingSkipped.ToArray(typeof(MenuItem));
				MenuItem[] screens = (MenuItem[]) screensOnly.ToArray(typeof(MenuItem));
				

				int screenIndex = 0;

				while (screenIndex < screens.Length)
				{
					MenuItem thisItem = screens[screenIndex];

					// Skippable entries are passed over only when
					// global.UseOptionsFileAndSkipScreens is set. The index is increased before it
					// is logged, so the first screen is logged as "Skipping screen 1".
					if (thisItem.Skippable && global.UseOptionsFileAndSkipScreens)
					{
						screenIndex++;
						global.Logger.Log("Skipping screen " + screenIndex + ": " + thisItem.ScreenClass.ToString());
						continue;
					}

					global.Logger.LogHeading(thisItem.MenuDescription);
					
                    // A screen type without a public parameterless constructor gives a null
                    // ctorInfo. Invoke then throws, and the catch below handles it together with
                    // failures inside the constructor and a failed cast to QIScreen.
                    ConstructorInfo ctorInfo = thisItem.ScreenClass.GetConstructor(System.Type.EmptyTypes);
					QIScreen screen = null;
                    try
                    {
                        screen = (QIScreen)ctorInfo.Invoke(null);
                    }
                    
                    catch(Exception ex)
                    {
                        global.Logger.ShowError("Invoking screen " + thisItem.ScreenClass.Name, ex);
						global.WizardErrorOccurred = true;
						return;
                    }

					

					// Build the progress log for this screen
					foreach (MenuItem mi in allScreens)
					{
						if (! mi.IsDisplayed)
						{
							continue;
						}

						// Show all headings
						if (mi.IsHeading)
						{
							screen.ProgressAddHeading(mi.Heading);
							continue;
						}

						// This is a reference comparison, which works because both arrays hold the
						// same MenuItem objects.
						if (mi == thisItem)
						{
							screen.ProgressAddHilightedItem(mi.MenuDescription);
							continue;
						}

						// Show all screens in display mode except self.
						screen.ProgressAddItem(mi.MenuDescription);
					}
				
					//=================================================
					// Launch a screen.
					//=================================================
					if (! screen.DoScreenAutoNextResponse())
					{
						screen.SetLoadHandler();
						lastResult = screen.ShowDialog(main);
						global.Logger.Log(thisItem.MenuDescription+ " result is " + lastResult);
					}
					else
					{
						lastResult = NextResult;
						global.Logger.Log(thisItem.MenuDescription+ " result is Auto-" + lastResult);
					}
				
					
				

					//============================================================
					// On return from a screen, decide what to do next.
					//============================================================

					if (lastResult == CancelResult) // Cancel clicked
					{
						global.Logger.Log("User canceled Wizard");
						global.WizardCancelled = true;
						break;
					}

					if (lastResult == ErrorResult)
					{
						System.Windows.Forms.MessageBox.Show("An error occurred.  See the QI Session Log for details");
						global.WizardErrorOccurred = true;
						break;
					}
				
                    //Display the timeout error-message box
                    if (lastResult == TimeoutError)
                    {
                        System.Windows.Forms.MessageBox.Show("A Timeout error has occurred.  \nThe \'Indicator Flag Query Timeout\' value in Program Options may be to small for this dataset");
                        global.WizardErrorOccurred = true;
                        break;
                    }
				
					// if next clicked or OK, just go to next screen
					if (lastResult == NextResult || lastResult == OkResult)
					{
						screenIndex++;
					}

					// if back clicked, find next page to go back to
					if (lastResult == BackResult)
					{
						screenIndex = GoBack(screenIndex, screens);
					}

					//====================================================
					// Loop around and build next screen.
					//====================================================
				}
				// This is reached both after the last screen and after any break above, and it
				// logs which flags ended the run.
				global.Logger.iAmAt("After the wizard loop, global errors: " + global.WizardErrorOccurred + ", cancelled = " + global.WizardCancelled);
				return;
			}
			catch (Exception E)
			{
				// Any other exception in the wizard counts as an error.
				global.Logger.ShowError("Wizard", E);
				global.WizardErrorOccurred = true;
				return;
			}
			finally
			{
				global.MainWindow.MinimizeBox = true;
				global.MainWindow.MaximizeBox = true;
			}
		}

		/// <summary>
		/// Each entry is either a heading, with no ScreenClass, or a screen with its progress-panel
		/// text and navigation flags.
		/// </summary>
		private class MenuItem
		{
			public Type ScreenClass;
			public string MenuDescription = "";
			public string Heading = "";
			/// <summary>
			/// GoBack passes over entries with this set when looking for the page to return to.
			/// </summary>
			public bool SkipWhenBackIsPressed;
			/// <summary>
			/// This marks a screen that forward navigation passes over when options-file mode is
			/// on.
			/// </summary>
			public bool Skippable;
			public bool IsHeading;
			public bool IsSplash;
			public bool IsDisplayed = true;
		}

		private static MenuItem Item(Type screenClass, string menuDescription, bool skipOverWhenBackPressed)
		{
			MenuItem item = new MenuItem();
			item.ScreenClass = screenClass;
			item.MenuDescription = menuDescription;
			item.SkipWhenBackIsPressed = skipOverWhenBackPressed;
			return item;
		}

		/// <summary>
		/// This is the only factory that sets Skippable; the others leave it false.
		/// </summary>
		private static MenuItem Item(Type screenClass, string menuDescription, bool skipOverWhenBackPressed, bool skippable)
		{
			MenuItem item = new MenuItem();
			item.ScreenClass = screenClass;
			item.MenuDescription = menuDescription;
			item.SkipWhenBackIsPressed = skipOverWhenBackPressed;
			item.Skippable = skippable;
			return item;
		}

		private static MenuItem Item(Type screenClass, string menuDescription)
		{
			MenuItem item = new MenuItem();
			item.ScreenClass = screenClass;
			item.MenuDescription = menuDescription;
			item.SkipWhenBackIsPressed = false;
			return item;
		}

	


		/// <summary>
		/// The entry is hidden from the progress panel, and Back never returns to it.
		/// </summary>
		private static MenuItem UnlistedItem(Type screenClass)
		{
			MenuItem item = new MenuItem();
			item.ScreenClass = screenClass;
			item.SkipWhenBackIsPressed = true;
			item.IsDisplayed = false;
			return item;
		}

		/// <summary>
		/// Like an unlisted entry, but also marked as a splash, so Back from the first real screen
		/// cannot reach it.
		/// </summary>
		private static MenuItem Splash(Type screenClass)
		{
			MenuItem item = new MenuItem();
			item.ScreenClass = screenClass;
			item.SkipWhenBackIsPressed = true;
			item.IsDisplayed = false;
			item.IsSplash = true;
			return item;
		}

		/// <summary>
		/// Headings have no ScreenClass. They are filtered out of the navigable list, so they are
		/// never constructed.
		/// </summary>
		private static MenuItem Heading(string heading)
		{
			MenuItem item = new MenuItem();
			item.Heading = heading;
			item.IsHeading = true;
			return item;
		}


		private static MenuItem[] SampleToolScreens = 
		{
            Splash(typeof(WSampleSplash)),
            Item(typeof(WSampleParameters), "Sample Parameters"),
            Item(typeof(WSampleRun), "Run Sample"),
            Item(typeof(WShowSample), "View Sample")
		};

		/// <summary>
		/// The mapping and crosswalk screens are skippable in options-file mode. Back passes over
		/// "Check Readability", "Check For Data Errors", "Load Data" and "Indicator Flags".
		/// </summary>
		private static MenuItem[] DataLoadScreens = 
		{
            Splash(typeof(WizardSpash)),
        			
			Heading("Select and Check File"),
			Item(typeof(WSelectFile), "Select Input File"),
			Item(typeof(WSelectFileOptions), "Input File Options"),
			Item(typeof(WVerifyFile), "Check Readability", true, false),

			Heading("Specify Data Mapping"),
			Item(typeof(WDataMapper), "Data Mapping", false, true),
			Item(typeof(WCheckColumnsReport), "Mapping Quick Check", false, true),
			Item(typeof(WPrepareCrosswalk), "Check For Data Errors", true, true),
			Item(typeof(WCheckColumnValues), "Data Errors Report", false, true),
			Item(typeof(WCrosswalk), "Crosswalk", false, true),


			Heading("Load Data"),
			Item(typeof(WDataLoad), "Load Data", true),
			Item(typeof(WDataLoadReport), "Data Load Report"),
			Item(typeof(RunIndicators), "Indicator Flags", true),
			Item(typeof(WSaveData), "Save Data"),

			Heading("Go to Report Wizard"),
			UnlistedItem(typeof(FinishDataLoadWizard))

		};

		/// <summary>
		/// The command-line lists have no splash, so the first screen runs at once.
		/// </summary>
		private static MenuItem[] CommandLineDataLoadScreens =
		{
			Heading("Get Mapping"),
			Item(typeof(WVerifyFile), "Check Readability"),
			
			Heading("Load Data"),
			Item(typeof(WDataLoad), "Load Data", true),
			Item(typeof(RunIndicators), "Indicator Flags", true)

		};

		private static MenuItem[] AreaReportScreens = 
		{
			Splash(typeof(ReportSplash)),	

			Heading("Select Content"),
			Item(typeof(WSelectIndicators), "Select Indicators"),

			Heading("Record Selection"),
			Item(typeof(WSelectQuarters), "Select Report Period"),

			Heading("Rates and Totals"),
			Item(typeof(WSelectStratifiers), "Select Area Stratifiers"),
			Item(typeof(WOptions), "Additional Options"),

			Heading("Generate Report"),
			Item(typeof(AreaReportGenerator), "Generate Report"),

			Heading("View Reports"),
			Item(typeof(StratifiedReports), "View Report")
		};

		private static MenuItem[] CommandLineAreaReportScreens = 
		{
			Heading("Generate Report"),
			Item(typeof(AreaReportGenerator), "Generate Report"),
			
			Heading("View Reports"),
			Item(typeof(StratifiedReports), "View Report")

		};

		private static MenuItem[] ProviderReportScreens = 
		{
			Splash(typeof(ReportSplash)),

			Heading("Select Content"),
			Item(typeof(WSelectIndicators), "Select Indicators"),

			Heading("Record Selection"),
			Item(typeof(WSelectHospitals), "Select Hospitals"),
			Item(typeof(WSelectQuarters), "Select Date Range"),

			Heading("Rates and Totals"),
			Item(typeof(WSelectStratifiers), "Select Provider Stratifiers"),
			Item(typeof(WCompositeMeasures), "Select Composite Measures"),
			Item(typeof(WOptions), "Additional Options"),

			Heading("Generate Report"),
			Item(typeof(ProviderReportGenerator), "Generate Report"),

			Heading("View Reports"),
			Item(typeof(StratifiedReports), "View Report")
		};

		private static MenuItem[] CommandLineProviderReportScreens = 
		{
			Heading("Generate Report"),
			Item(typeof(ProviderReportGenerator), "Generate Report"),
			
			Heading("View Reports"),
			Item(typeof(StratifiedReports), "View Report")

		};

		//=================================================================================
		// Utility Methods
		//=================================================================================

		private int GoBack(int s, MenuItem[] screens)
		{
			// GoBack searches downward from the previous index for the first screen Back may
			// return to. If none exists, it returns s, so the current screen is shown again. For
			// example, in DataLoadScreens the screen indices are 0 splash, 1 select file, 2
			// options, 3 verify (passed on Back) and 4 mapper. Back from 4 checks 3 and moves on
			// to land on 2. Back from index 1 checks only the splash, reaches -1, and returns 1.
			int newScreenIndex = s - 1;


			for ( ; newScreenIndex >= 0; newScreenIndex--)
			{
				if (! screens[newScreenIndex].SkipWhenBackIsPressed)
				{
					break;
				}
			}

			if (newScreenIndex >= 0)
			{
				return newScreenIndex;
			}
		
			return s;
		}

		
	}
}
