namespace QUALANIX
{
    // variables that are useful while debugging, but not meaningful otherwise
    public class debug
    {
        // this is the master flag, and is set to false in release
        public static bool showEveryQuery = false;
        // This can be toggled on without any bad side effects
        public static bool DebugMenuLink = false;

        /// <summary>
        /// A threshold only; nothing in this class reads it.
        /// </summary>
        public static double queryDurationWarning = 21;

        public static bool showProviderReportQueries = false;
        public static bool showAreaReportQueries = false;
        public static bool showIAmAts = false;
        public static bool showMappingDetails = false;

        public static bool skipIndicatorFlagging = false;
        public static bool debugDefaultSkipSplashes = false;
        /// <summary>
        /// 0 means read every row; any other value caps the rows both file readers handle.
        /// </summary>
        public static int MaxLinesToRead = 0;

        public static bool UseSASHeadersOnOutput = false;

        public static string[] CommandLineOptions = null;

        /// <summary>
        /// Warn with a toasty icon if any debug settings are non-default
        /// </summary>
        public static void WarnOnDebugSettings()
        {
            // Each setting that is not at its default raises its own error message, so several can
            // show at once.
            if (showEveryQuery) { global.Logger.ShowError("showEveryQuery is on"); }
            if (skipIndicatorFlagging) { global.Logger.ShowError("skipIndicatorFlagging is on"); }
            if (showProviderReportQueries) { global.Logger.ShowError("showProviderReportQueries is on"); }
            if (showAreaReportQueries) { global.Logger.ShowError("showAreaReportQueries is on"); }
            if (showMappingDetails) { global.Logger.ShowError("showMappingDetails is on"); }
            if (debugDefaultSkipSplashes) { global.Logger.ShowError("debugDefaultSkipSplashes is on"); }
            if (DebugMenuLink) { global.Logger.ShowError("DebugMenuLinkis on"); }
            if (UseSASHeadersOnOutput) { global.Logger.ShowError("UseSASHeadersOnOutput is on"); }
            if (showIAmAts) { global.Logger.ShowError("showIAmAts is on"); }
            // CommandLineOptions counts as a debug setting as soon as it is non-null, even if the
            // array is empty.
            if (MaxLinesToRead != 0) { global.Logger.ShowError("MaxLinesToRead is on"); }
            if (CommandLineOptions != null) { global.Logger.ShowError("Debug command line is set"); }
        }

        /// <summary>
        /// Empty on purpose; calling it has no effect.
        /// </summary>
        public static void ShowWindow()
        {
        }

    }
}
