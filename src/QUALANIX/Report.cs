using System;
using System.Collections;

namespace QUALANIX
{
    /// <summary>
    /// Report object.  This class is a container for the general configuration information for one
    /// report in the report_list table.
    /// </summary>
    public class Report
    {
        /// <summary>SQL-safe name of the table.</summary>
        public string name;		   // this corresponds to the target name, and the name of the base table

        /// <summary>The display name of the report.  Used on publishing report window.</summary>
        public string target;

        /// <summary>ID of the report in the report_list.</summary>
        public int id;

        /// <summary>
        /// The strat column lists below are built from numStrats.
        /// </summary>
        public int numStrats;
        public int numRows;
        public string stratString;
        public string[] strats;
        public DateTime createdDate;
        public bool hasObservedRates = false;
        public bool hasExpectedRates = false;
        public bool hasRiskAdjRates = false;
        public bool hasSmoothedRates = false;
        public bool hasConfInterval = false;
        public bool hasCellSuppression = false;
        public bool hasOERatio = false;
        public bool hasPopRates = false;
        public int ratesPer;
        public int suppressionSize;
        public int populationDate;
        public bool indicatorsAsColumns = false;
        public bool showIndicatorNames = false;
        public ArrayList Inds;

        /// <summary>Table that holds the indicators for this report.  Right now it's always report_data, but it may want to be configurable in the future.</summary>
        public string sourceTable = "report_data";

        /// <summary>
        /// Constructor containing the meaningful settings for a report:
        /// Its id, its name, and its target.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="target"></param>
        public Report(int id, string name, string target)
        {
            this.id = id;
            this.name = name;
            this.target = target;
        }

        /// <summary>
        /// Compound string containing all of the strats the report is stratified by.
        /// </summary>
        /// <returns></returns>
        public string stratCols()
        {
            // A report with no strats gives null, not an empty string, so callers must check
            // before putting it into SQL.
            if (numStrats < 1)
            {
                return null;
            }

            // Compound string containing all of the strats the report is stratified by.
            string strat_cols = "strat1";
            // Example: numStrats 3 gives "strat1, strat2, strat3".
            for (int i = 2; i <= numStrats; i++)
            {
                strat_cols = strat_cols + ", strat" + i;
            }
            return strat_cols;
        }

        /// <summary>
        /// Compound string containing all of the strats the report is stratified by.
        /// </summary>
        /// <returns></returns>
        public string stratCols(string prefix)
        {
            // The prefix goes before each column: prefix "s." and numStrats 2 give
            // "s.strat1, s.strat2".
            if (numStrats < 1)
            {
                return null;
            }

            // Compound string containing all of the strats the report is stratified by.
            string strat_cols = prefix + "strat1";
            for (int i = 2; i <= numStrats; i++)
            {
                strat_cols = strat_cols + ", " + prefix + "strat" + i;
            }
            return strat_cols;
        }

        /// <summary>
        /// The string form of a report is its target.
        /// </summary>
        /// <returns>The target string of the table.</returns>
        public override string ToString()
        {
            return target;
        }

    }
}
