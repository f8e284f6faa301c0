/*
 * Builds an area report and stores its rows in report_data. Run opens one SqlConnection, clears
 * earlier reports, loads the indicator list into this.indicators and then calls BuildAreaReports,
 * which reads that list, so the load must come first. BuildAreaReports reads the stratifiers whose
 * group target is 'Area' and turns them into matching SQL fragments for the population side and
 * the discharge side. It then fills area_county_counts, area_report_control and
 * area_population_temp, and creates the report header. For each area indicator it risk-adjusts the
 * shared population table, writes stratified populations and discharges into two staging tables,
 * and full-outer-joins them into report_data. It finishes with optional total rows, a pcount fill
 * and CalcAllRates.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data.SqlClient;
using System.Data;

namespace QUALANIX
{
    /// <summary>
    /// Area flavour of GReportGenerator: Run replaces the base hook, and progress is reported
    /// through the form's status labels and Next button.
    /// </summary>
    public class AreaReportGenerator : GReportGenerator
    {
        public AreaReportGenerator() : base() { }

        /// <summary>
        /// Main method for running the area report
        /// </summary>
        protected override void Run() 
        {
            // Next stays disabled while the report runs and is enabled again once BuildAreaReports
            // has returned.
            Buttons.NextBtn.Enabled = false;
            // A single connection serves the whole run; BuildAreaReports reopens it if it finds it
            // closed.
            SqlConnection conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
            try
            {
                // Only a SqlException from Open is handled here; any other exception type
                // propagates out of Run.
                conn.Open();
            }
            catch (SqlException e)
            {
                // A failed connect shows the error, stops the spinner and returns before any old
                // report is cleared.
                global.Logger.ShowError("Connecting to the database", e);
                SpinStop();
                return;
            }

            /* Start Report */

            ShowReport.Text = "Clearing Previous Report";
            global.Logger.iAmAt("Clearing previous report");
            // Old reports are cleared before the indicator definitions are loaded, and both happen
            // before the build.
            ClearOldReports(conn);
            ShowReport.Text = "Getting Indicator Defs";
            // BuildAreaReports reads this.indicators for its progress count and its main loop, so
            // it must be filled here first.
            this.indicators = GetIndicators(conn);

            ShowReport.Text = "Area";
            // BuildAreaReports catches its own exceptions and resets its labels, so control always
            // comes back here and the status then reads "Completed" even after a failed build.
            BuildAreaReports(conn);
           
            ShowReport.Text = "Completed";
            ShowStratifiers.Text = "-";
            ShowStatus.Text = "-";
            ShowIndicator.Text = "-";
            ShowIndicatorProgress.Text = "-";
            SpinStop();
            Buttons.NextBtn.Enabled = true;

            // The connection is not in a using block, so this check-and-close is where Run
            // releases it.
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // In batch mode the form closes itself with DialogResult.Yes, so an unattended run can
            // continue without user input.
            if (global.BatchMode)
            {
                this.DialogResult = DialogResult.Yes;
                this.Close();
            }
        }

        /// <summary>
        /// Build Area Reports
        /// </summary>
        /// <param name="conn"></param>
        private void BuildAreaReports(SqlConnection conn)
        {            
            // Declared outside the try so the finally block can close whichever reader is still
            // open when an exception is thrown.
            SqlDataReader reader = null;
            // Kept at method scope so the SqlException handler can log the SQL text that was last
            // assigned to query.
            string query = null;
            SqlCommand cmd;
            // Holds the current indicator's column name so the exception handlers can log which
            // indicator was being processed.
            string indicatorName = "";

            // A cancel that was already requested stops the method before any table is touched.
            if (this.CancelPressed) { return; }

            global.Logger.iAmAt("Beginning of BuildAreaReports");

            try
            {
                // The connection is reopened if Run's connection is not open, so the method does
                // not depend on its caller's state.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                // The progress total counts every loaded indicator, but the loop below advances
                // its counter only for area indicators.
                ShowIndicatorProgress.Text = "0 / " + this.indicators.Count;
                global.Logger.Log("Area indicators: " + this.indicators.Count);

                /*
                 * SECTION 1.  DEFINE STRATIFIERS
                 */

                #region S1 DefineStratifiers

                /*
                 * First build all the variables to do the stratifications
                 */

                #region Setup Stratifiers

                global.Logger.iAmAt("Getting Stratifiers");
                // The columns are read by position below (0 to 7), so the order of this SELECT
                // list must not change; sort_order fixes which stratifier becomes strat1, strat2
                // and so on.
                query = "SELECT name, column_name, text_column_name, lookup_table, strat_desc, geo_id, geo_name, geo_digits" +
                    " FROM stratifiers strat" +
                    " JOIN stratifier_groups sg ON sg.strat_id = strat.id" +
                    " WHERE sg.group_target = 'Area'" +
                    " ORDER BY sg.sort_order";

                cmd = new SqlCommand(query, conn);
                reader = cmd.ExecuteReader();

                // populationStrats and dischargeStrats collect one grouping expression per
                // stratifier, over area_population_temp and sum_area_keys respectively; the two
                // Joins strings hold the lookup joins those expressions need.
                string populationStrats = "";
                string populationJoins = "";
                // Keeps population rows unless their stco has an area_county_counts row whose
                // whole age-category range lies below the indicator's minimum category, or above
                // its maximum. For example, a county with discharges only in categories 1 to 3 is
                // dropped for an indicator whose age_min falls in category 5. Counties with no
                // area_county_counts row pass both tests.
                string populationWhere = " JOIN lookup_age agemin ON ind.age_min = agemin.age "
                    + " JOIN lookup_age agemax ON ind.age_max = agemax.age "
                    + " WHERE NOT EXISTS (SELECT * from " 
                    + " area_county_counts accn "
                    + " WHERE accn.stco = area_population_temp.stco "
                    + " AND (accn.min_age_cat < agemin.age_cat_id " 
                    + " AND accn.max_age_cat < agemin.age_cat_id )) "
                    + " AND NOT EXISTS (SELECT * FROM area_county_counts accx " 
                    + " WHERE accx.stco = area_population_temp.stco "
                    + " AND (accx.min_age_cat > agemax.age_cat_id AND accx.max_age_cat > agemax.age_cat_id)) ";
                // By default the denominator is the rounded sum of pop times the indicator's
                // age-category fraction, using 1.0 when no fraction row matches. For example, pop
                // 1,000 with fraction 0.5 contributes 500. The expected numerator weights
                // expected_rate by pcount.
                var populationTotal = "Round(Sum(1.0 * pop * COALESCE(fract.pop_fraction, 1.0)),0) AS denominator, "
                    + " Sum(1.0 * pcount * expected_rate * COALESCE(fract.pop_fraction, 1.0)) AS expected_numerator" ;
                // Sums expected_dse with the same fraction weighting; the Quarter case appends a
                // division to this text.
                string populationDse = "SUM(expected_dse * COALESCE(fract.pop_fraction, 1))";

                string dischargeStrats = "";
                string dischargeJoins = "";
                // Lists the lookup_county columns, each with a leading ", ", for non-County
                // geography stratifiers, so the list can be placed straight after stco in the
                // area_report_control insert.
                string geoColumns = "";

                string stratNames = "";

                // One entry per stratifier row read; the entry is added before the validity check,
                // so its Count fixes how many strat columns are named.
                ArrayList stratList = new ArrayList();

                // Set as soon as any row is read; every optional strat column list and GROUP BY
                // below is guarded by this flag.
                bool haveStratifiers = false;
                // Starts as null so that the first name gets no leading separator; two rows give,
                // for example, "Year, Sex".
                string allStratNames = null;
                int numberOfStrats = 0;
                // Set by every geography or county-derived stratifier; the lookup_county join it
                // triggers is added once, after the loop.
                bool doTheCountyJoin = false;

                while (reader.Read())
                {
                    haveStratifiers = true;
                    numberOfStrats++;
                    string strat_name = reader.IsDBNull(0) ? null : reader.GetString(0);
                    string column_name = reader.IsDBNull(1) ? null : reader.GetString(1);
                    var text_column_name = reader.IsDBNull(2) ? null : reader.GetString(2);
                    var lookupTable = reader.IsDBNull(3) ? null : reader.GetString(3);
                    var name1 = lookupTable + numberOfStrats;
                    string valueColumnName = reader.IsDBNull(4) ? null : reader.GetString(4);
                    global.Logger.iAmAt("Stratifier Loop.  Strat " + strat_name + ", val_column_name = " + valueColumnName);
                    string geo_id = reader.IsDBNull(5) ? null : reader.GetString(5);
                    string geo_name = reader.IsDBNull(6) ? null : reader.GetString(6);
                    // -1 marks a missing digit count; the geography cases test for it.
                    int geo_digits = reader.IsDBNull(7) ? -1 : reader.GetSqlInt32(7).Value;

                    stratNames += strat_name + ", ";
                    stratList.Add(strat_name);
                    allStratNames = allStratNames + (allStratNames == null ? "" : ", ") + strat_name;

                    // A row without a name or a column is logged and skipped, but it has already
                    // been counted and added to stratList above.
                    if (strat_name == null || column_name == null)
                    {
                        global.Logger.Log("Error in stratifiers table - name = \"" + strat_name + "\" column = \"" + column_name + "\"");
                        continue;
                    }

                    // Each handled case appends exactly one expression to populationStrats and one
                    // to dischargeStrats, each with a leading ", ". This keeps the two lists
                    // aligned by position, so the nth expression on each side feeds column
                    // strat-n.
                    switch (strat_name)
                    {
                        case "Quarter":
                            dischargeStrats += ", ky.dqtr";
                            // Population rows carry no quarter, so joining lookup_quarter on id >
                            // 0 repeats each row once per quarter. The year-quarter join then
                            // keeps only the quarters selected for area reports in that
                            // discharge_year; for example, four selected quarters yield four rows
                            // per population row.
                            populationJoins += " JOIN lookup_quarter ON lookup_quarter.id > 0 ";
                            populationJoins += " JOIN lookup_year_quarter yq ON yq.year = discharge_year " +
                                " AND yq.dqtr = lookup_quarter.id AND yq.is_selected_area = 'Y'";
                            populationStrats += ", lookup_quarter.name ";
                            // With Quarter selected each row is one quarter, so the yearly
                            // population is divided by 4: a summed population of 10,000 gives a
                            // denominator of 2,500 per quarter, and so are the yearly expected
                            // numerator and its squared error. Here the expected numerator is
                            // weighted by pop rather than pcount.
                            populationTotal = "Round(Sum(pop * COALESCE(fract.pop_fraction, 1.0)), 0)/4.0 AS denominator, "
                                + " Sum(1.0 * pop * expected_rate * COALESCE(fract.pop_fraction, 1.0))/4.0 AS expected_numerator ";
                            populationDse += "/4.0";
                            break;
                        case "Five Year Age Group":
                            // Both sides join lookup_age_cat on their age_cat, and strat_desc
                            // (valueColumnName) chooses which of its columns is reported.
                            populationJoins += " JOIN lookup_age_cat ON lookup_age_cat.id = area_population_temp.age_cat ";
                            dischargeStrats += ", lookup_age_cat." + valueColumnName;
                            populationStrats += ", lookup_age_cat." + valueColumnName;
                            dischargeJoins += " JOIN lookup_age_cat ON lookup_age_cat.id = ky.age_cat ";
                            break;

                        case "Age Category":
                            // The coarse age category uses the same lookup under the alias
                            // lookup_age_cat_coarse, so it can appear in one query together with
                            // the five-year join without an alias clash.
                            populationJoins += " JOIN lookup_age_cat AS lookup_age_cat_coarse ON lookup_age_cat_coarse.id = area_population_temp.age_cat ";
                            dischargeStrats += ", lookup_age_cat_coarse." + (valueColumnName);
                            populationStrats += ", lookup_age_cat_coarse." + (valueColumnName);
                            dischargeJoins += " JOIN lookup_age_cat AS lookup_age_cat_coarse ON lookup_age_cat_coarse.id = ky.age_cat ";
                            break;

                        case "Sex":
                            populationJoins += " JOIN lookup_sex_cat ON lookup_sex_cat.id = area_population_temp.sex ";
                            dischargeStrats += ", lookup_sex_cat." + (valueColumnName );
                            populationStrats += ", lookup_sex_cat." + (valueColumnName);
                            dischargeJoins += " JOIN lookup_sex_cat ON lookup_sex_cat.id = sex ";
                            break;

                        case "Race":
                            // On discharges, race_text is used when it is non-empty and the lookup
                            // name otherwise. The population side always uses the lookup name, so
                            // an empty race_text matches the population on that name.
                            string race_text = "CASE race_text WHEN '' THEN lookup_race_cat.name ELSE " +
                                " race_text END ";
                            populationJoins += " JOIN lookup_race_cat ON lookup_race_cat.id = race ";
                            populationStrats += ", lookup_race_cat.name";
                            dischargeStrats += ", " + race_text;
                            dischargeJoins += " JOIN lookup_race_cat ON lookup_race_cat.id = ky.race ";
                            break;

                        case "Year":
                            // Year compares the population's discharge_year with the discharge
                            // key's year.
                            populationStrats += ", discharge_year";
                            dischargeStrats += ", ky.year";
                            break;

                        case "County":
                        case "OMB 1999 Metro Area":
                        case "OMB 2003 Metro Area":
                        case "State":
                            {
                                // Geography stratifiers need geo_id, geo_name and a digit count;
                                // without them the row is logged and the loop moves to the next
                                // stratifier.
                                if (geo_id == null || geo_name == null || geo_digits == -1)
                                {
                                    global.Logger.Log("Invalid stratifier definition - " +
                                        strat_name + "(" + geo_id + ", " + geo_name + ", , " + geo_digits + ")");
                                    continue;
                                }
                                doTheCountyJoin = true;
                                // County itself adds no control column, because
                                // area_report_control already carries stco; other levels copy
                                // their geo_id column into the control table.
                                if (!strat_name.Equals("County"))
                                {
                                    geoColumns = geoColumns + ", " + geo_id;
                                }

                                // With names shown, the lookup_county name is reported, and the
                                // raw county code is used where the left join found no lookup row.
                                if (global.options.ShowGeoNames)
                                {
                                    populationStrats += ", ISNULL(lookup_county." + (geo_name) + ""
                                        + ", area_population_temp.stco) ";
                                    dischargeStrats += ", ISNULL(lookup_county." + (geo_name) + ", pstco) ";
                                }
                                else
                                {
                                    // Otherwise the code is cast to varchar of geo_digits and
                                    // left-padded with zeros to that width. For example, with
                                    // geo_digits 5 a code of 123 becomes "00123".
                                    string popGeoCode = "CAST(ISNULL(lookup_county." + (geo_id)
                                        + ", area_population_temp.stco) AS varchar(" + geo_digits + "))";
                                    string dischargeGeoCode = "CAST(ISNULL(lookup_county." + (geo_id)
                                        + ", pstco) AS varchar(" + geo_digits + "))";
                                    string paddedPopGeoCode = " replicate('0', " + (geo_digits) + " - len(" + popGeoCode + ")) + " + (popGeoCode);
                                    string paddedDischargeGeoCode = " replicate('0', " + (geo_digits) + " - len(" + dischargeGeoCode + ")) + " + (dischargeGeoCode);
                                    populationStrats += ", " + paddedPopGeoCode;
                                    dischargeStrats += ", " + paddedDischargeGeoCode;
                                }
                                break;
                            }
                        case "Modified FIPS County Id":
                            {
                                doTheCountyJoin = true;
                                // Pads the chosen lookup_county column the same way, using the
                                // same expression on both sides since both join lookup_county.
                                string fipsCode = "CAST(lookup_county." + (valueColumnName) + " AS varchar(" + geo_digits + "))";
                                string paddedFipsCode = " replicate('0', " + (geo_digits) + " - len(" + fipsCode + ")) + " + (fipsCode);
                                populationStrats += ", " + paddedFipsCode;
                                dischargeStrats += ", " + paddedFipsCode;
                                break;
                            }
                        case "User Defined":
                            // User Defined reports the lookup_county column as it is, with no
                            // padding.
                            doTheCountyJoin = true;
                            populationStrats = populationStrats + ", lookup_county." + (valueColumnName);
                            dischargeStrats = dischargeStrats + ", lookup_county." + (valueColumnName);
                            break;
                        default:
                            // An unrecognised name adds no expression, though the row is still
                            // counted in stratList.
                            global.Logger.Log("\n\nUnknown stratifier: " + strat_name + "\n\n");
                            break;
                    }
                }
                // Closed before the next command runs on the same connection, since an open data
                // reader blocks other commands on it.
                reader.Close();
                if (doTheCountyJoin)
                {
                    // A left outer join, so population rows and discharges whose code has no
                    // lookup_county row are still kept.
                    populationJoins += " LEFT OUTER JOIN lookup_county ON lookup_county.fips_stco " +
                        "= area_population_temp.stco ";
                    dischargeJoins += " LEFT OUTER JOIN lookup_county ON lookup_county.fips_stco = pstco ";
                }
                // Discharges are always limited to the year-quarters selected for area reports,
                // whether or not Quarter is a stratifier.
                dischargeJoins += " JOIN lookup_year_quarter yq ON yq.year = ky.year AND yq.dqtr = ky.dqtr AND yq.is_selected_area = 'Y'";

                ShowStratifiers.Text = allStratNames;
                // Every expression was appended with a leading ", "; trimming with commaspace lets
                // each list follow SELECT or GROUP BY directly.
                populationStrats = populationStrats.TrimStart(commaspace);
                dischargeStrats = dischargeStrats.TrimStart(commaspace);

                // Builds "strat1, strat2, strat3" for three stratifiers. With none it would read
                // "strat0", but every use of it is guarded by haveStratifiers.
                string stratColumns = "";
                for (int z = 1; z < stratList.Count; z++)
                {
                    stratColumns = stratColumns + "strat" + z + ", ";
                }
                stratColumns = stratColumns + "strat" + stratList.Count;
                // A debug switch that logs every assembled fragment before any of them is run.
                if (debug.showAreaReportQueries)
                {
                    global.Logger.Log("Area Query Parts:" +
                        "\n\t populationStrats = " + populationStrats +
                        "\n\t populationJoins = " + populationJoins +
                        "\n\t populationTotal = " + populationTotal +
                        "\n\t dischargeStrats = " + dischargeStrats +
                        "\n\t stratColumns = " + stratColumns +
                        "\n\t dischargeJoins = " + dischargeJoins + 
                        "\n\n");
                }


                ////// There has to be at least one county receiving one or more discharges between
                ////// the minimum age category and the maximum age category for the selected
                ////// indicators. Or else what is the point in doing the report. 
                query = "SELECT TOP 1 module, indicator_number, agecat.id AS min_age_cat, age_min " +
                " FROM indicators ind " +
                " JOIN lookup_age_cat agecat ON ind.age_min BETWEEN agecat.rangemin AND agecat.rangemax " +
                " WHERE is_selected = 'Y' AND target = 'Area' " +
                " ORDER BY ind.age_min";
                // Finds the selected area indicator with the lowest age_min and the lookup_age_cat
                // row whose range contains that age.
                cmd = new SqlCommand(query, conn);
                reader = cmd.ExecuteReader();

                reader.Read();

                // The unboxing cast to byte needs the id column to come back as a SQL tinyint; any
                // other type throws InvalidCastException.
                var min_age_cat = (byte)reader["min_age_cat" ];
                global.Logger.Log("Min age " + reader["age_min" ] + ", category " +
                    min_age_cat + " for selected indicators (" + reader[0].ToString() + reader[1].ToString() + ")");
                reader.Close();

                query = "SELECT TOP 1 module, indicator_number, agecat.id AS max_age_cat, age_max "
                    + " FROM indicators ind "
                    + " JOIN lookup_age_cat agecat ON ind.age_max BETWEEN agecat.rangemin AND agecat.rangemax "
                    + " WHERE is_selected = 'Y' "
                    + " And ind.target = 'Area' "
                    + " ORDER BY ind.age_max DESC";
                // The mirror query: the highest age_max among the selected area indicators, and
                // its category.
                cmd = new SqlCommand(query, conn);
                reader = cmd.ExecuteReader();

                reader.Read();

                var maxAgeCat = (byte)reader["max_age_cat"];
                global.Logger.Log("Max age " + reader["age_max" ] + ", category " +
                    maxAgeCat + " for selected indicators (" + reader[0].ToString() + reader[1].ToString() + ")");
                reader.Close();


                #endregion

                #endregion


                #region Fill Area Report Control

                /*
                 * Now find the requested counties.
                 */

                global.Logger.iAmAt("Report Control");
                // The control table is emptied first so that it holds only this run's counties.
                Query(conn, "Clear area report control", "DELETE area_report_control");
                ShowStatus.Text = "Gathering list of counties";
                global.Logger.iAmAt("Gathering list of counties");

                // Rebuilds area_county_counts from sum_area_keys, with one row per pstco giving
                // its lowest and highest age category and its summed row count. The delete and the
                // insert run as one batch with the long timeout.
                int successes = Query(conn, 
                    "Get initial list of counties",
                    " DELETE area_county_counts" +
                    " INSERT INTO area_county_counts (stco, min_age_cat, max_age_cat, num_discharges) " +
                    " SELECT pstco, MIN(age_cat), MAX(age_cat), sum(num_rows) " +
                    " FROM sum_area_keys ky  GROUP BY pstco ",
                    global.options.QueryLongTimeout);
                // The value returned by Query is treated as a count; zero or less shows an error
                // and returns before a report header is created, and the finally block still
                // resets the labels.
                if (successes <= 0) 
                {
                    global.Logger.ShowError( "\nNo counties could be queried to process the area report.\n" );
                    return;
                }

                global.Logger.iAmAt("Checking for unknown counties or ones that have no discharges");
                // Flags county codes with no lookup_county row; only rows whose unused_reason
                // stays null are used later.
                int numUnknownCountyCodes = Query(conn,
                    "Checking for unknown counties",
                    "UPDATE area_county_counts SET unused_reason = 'Unknown county code'" +
                    " WHERE NOT EXISTS(SELECT * FROM lookup_county lc WHERE lc.fips_stco = area_county_counts.stco)");

                // Flags counties whose discharge age range lies wholly outside the indicators'
                // span. With a span of 4 to 10, a county with categories 1 to 3 is flagged and one
                // with 2 to 6 is kept. This update runs second, so a county that meets both tests
                // ends up with 'Age out of range'.
                int numUnusedAgeCounties = Query(conn,
                    "Counties that have no discharges between age cat "
                    + min_age_cat + " and " + maxAgeCat,
                    "UPDATE area_county_counts SET unused_reason = 'Age out of range' " +
                    " WHERE min_age_cat > " + maxAgeCat + " OR max_age_cat < " + min_age_cat);

                global.Logger.iAmAt("Printing the ounknown counties");
                if ((numUnknownCountyCodes > 0) || (numUnusedAgeCounties > 0))
                {
                    // The flagged counties are listed only when the two counts add up to fewer
                    // than 100; larger sets are not printed.
                    if ((numUnknownCountyCodes + numUnusedAgeCounties) < 100)
                    {
                        query = "SELECT cc.stco, cc.num_discharges, cc.min_age_cat , cc.max_age_cat, cc.unused_reason, lc.county_desc "
                            + " FROM area_county_counts cc "
                            + " LEFT OUTER JOIN lookup_county lc ON lc.fips_stco = cc.stco "
                            + " WHERE unused_reason IS NOT NULL "
                            + " ORDER BY unused_reason DESC, lc.county_desc ";
                        cmd = new SqlCommand(query, conn);
                        reader = cmd.ExecuteReader();

                        global.Logger.LogHeading("Counties that will be excluded from Area reports");
                        global.Logger.Log("\tCode\tCount\tAge\tCounty Name\tReason");
                        while (reader.Read())
                        {
                            // Shows a single category when the minimum equals the maximum, and
                            // "3-7" style otherwise.
                            var ageRange = reader[2].ToString();

                            if (!ageRange.Equals(reader[3].ToString()))
                            {
                                ageRange = ageRange + "-" + reader[3].ToString();
                            }
                            global.Logger.Log("\t" + reader[0] +
                                "\t" + reader[1] +
                                "\t" + ageRange +
                                "\t" + reader[4] +
                                "\t" + reader[5]
                            );
                        }
                        reader.Close();
                    }
                }


                // Populate the area report control table with the county codes of the geography
                // selected by the stratifier or stratifiers.
                global.Logger.iAmAt("Area report control");

                // Each usable county enters the control table once, together with the geography
                // columns named in geoColumns; the inner join to lookup_county also drops codes
                // the lookup does not know.
                Query(conn,
                    "Setup county control table",
                    "INSERT INTO area_report_control (stco" + geoColumns + ")"
                    + " SELECT DISTINCT lc.fips_stco " + geoColumns
                    + " FROM area_county_counts cc"
                    + " JOIN lookup_county lc ON cc.stco = lc.fips_stco "
                    + " WHERE cc.unused_reason IS NULL ");
                // Total population is desired so we need to get all the geographic
                // units in FIPS state, MSA 1999 and 2003 when one of those is selected
                // by the stratifier field.
                if (global.options.UseTotalPopulation)
                {
                    // For total population, this adds every county that shares fips_state, ma_1999
                    // or ma_2003 with a county already in the control table. Only stco is filled
                    // for the counties added here, and the NOT EXISTS keeps codes from being
                    // duplicated.
                    if (doTheCountyJoin)
                    {
                        Query(conn,
                            "Get additional counties for the metro areas",
                            " INSERT INTO area_report_control (stco) " +
                            " SELECT DISTINCT lc.fips_stco " +
                            " FROM lookup_county lc " +
                            "  JOIN area_report_control cc " +
                            " ON (cc.fips_state = lc.fips_state) " +
                            " OR (cc.ma_1999 = lc.ma_1999) " +
                            " OR (cc.ma_2003 = lc.ma_2003) " +
                            " WHERE NOT EXISTS(SELECT *" +
                            " FROM area_report_control xx WHERE xx.stco = lc.fips_stco) "
                        );
                    }
                }
               

                #endregion


                #region S2 Setup the initial population

                /*
                 * First get the initial population.  Prepopulate it here with the calculation
                 * pop * multiplier for the given years.  Handle the case (2003) where we have
                 * partial-year data merged into a full year, which means that population will
                 * be half the required amount.  We already scaled it up by the discharge year,
                 * so now we need to account for that.  Of course, the problem here is that
                 * we aren't know for sure if the partial year is partial.  We have the 
                 * population_multiplier column in lookup_year_quarter that tell us
                 * what multiplier to use for each year's population.  This value will be 2.0
                 * in our case.
                 */

                // Fill in population temp
                global.Logger.iAmAt("After getting the counties, about to get the population");

                // One row per distinct combination of selected discharge year, census population
                // year and multiplier; the three values are kept in parallel lists indexed by row.
                query = "SELECT distinct year, census_pop_year, population_multiplier " +
                " FROM lookup_year_quarter WHERE is_selected_area = 'Y' AND census_pop_year IS NOT NULL ";

                cmd = new SqlCommand(query, conn);
                reader = cmd.ExecuteReader();
                var dischargeYears = new ArrayList();
                var censusPopYears = new ArrayList();
                var popMultipliers = new ArrayList();
                while (reader.Read())
                {
                    dischargeYears.Add(reader["year"]);
                    censusPopYears.Add(reader["census_pop_year"]);
                    popMultipliers.Add(reader["population_multiplier"]);
                }
                reader.Close();

                for (int row = 0; row < dischargeYears.Count; row++)
                {
                    // A null discharge year is written into the SQL as the literal null.
                    string dischargeYear = dischargeYears[row] == DBNull.Value ? "null" : dischargeYears[row].ToString();
                    var popYear = censusPopYears[row].ToString();
                    // The multiplier is unboxed as a double, so the column must come back as SQL
                    // float. A factor of 2 turns the column into "pop_<census year> * 2";
                    // InvariantCulture keeps the decimal point as '.' in any locale.
                    float factor = (float)((double)popMultipliers[row]);
                    var popCol = "pop_" + popYear;
                    if (factor != 1)
                    {
                        popCol = popCol + (" * " + factor.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }

                    // Inserts one set of population rows per selected year, restricted to
                    // control-table counties. pop and pcount both start from the same scaled
                    // column.
                    Query(conn,
                        "Build population temp table",
                        " INSERT INTO area_population_temp " +
                        " (discharge_year, pop_year, pop, stco, age_cat, sex, race, pcount) " +
                        " SELECT " + dischargeYear + ", " + popYear + ", " + popCol + ", pop.fips_stco, pop.age_cat, pop.sex_cat, pop.race_cat, " + popCol +
                        " FROM area_population pop " +
                        " JOIN area_report_control ctl ON pop.fips_stco = ctl.stco",
                        global.options.QueryLongTimeout);

                    // Raises pcount to the summed numerator wherever that numerator exceeds the
                    // population, matching on stco, age, sex and race through discharge_main's
                    // area_key_id; no indicator filter is applied here. For example, pop 40 with a
                    // numerator of 55 gives a pcount of 55.
                    Query(conn, "Update rate population",
                        "Update area_population_temp Set pcount = anum.numerator " +
                        " From area_population_temp " +
                        " JOIN (Select distinct area_key_id, pstco, age_cat, sex, race From discharge_main " +
                        " ) dm " +
                        " ON area_population_temp.stco = dm.pstco And area_population_temp.age_cat = dm.age_cat " +
                        " And area_population_temp.sex = dm.sex And area_population_temp.race = dm.race " +
                        " JOIN sum_area_numerator anum ON anum.stratifier_key_id = dm.area_key_id " +
                        " where ISNULL(anum.numerator, 0) > ISNULL(area_population_temp.pop, 0) " +
                        " And anum.numerator is not null "
                        );
               }

                #endregion


                #region S3 Create the Report Instance

                /*
                 * SECTION 3.  CREATE THE REPORT INSTANCE
                 */

                int reportId = SetupHeader(conn, "Area", stratList);

                #endregion


                #region S4 Pull out the numeric values

                /*
                 * SECTION 5.  MAIN INDICATOR LOOP
                 */
                int done = 0;
                // Loops over every loaded indicator; those not flagged for area reports are
                // skipped without advancing the progress count.
                foreach (Indicator indicator in this.indicators)
                {

                    global.Logger.iAmAt("Start of Area report loop, indicator = " + indicator.ToString());
                    if (indicator.area)
                    {
                        done++;
                        // Cancelling returns at once, leaving rows already written for earlier
                        // indicators and skipping the pcount fill and CalcAllRates.
                        if (CancelPressed) { return; }
                        Spin();

                        global.Logger.LogHeading(indicator.module + indicator.indicatorNumber);
                        indicatorName = indicator.colname + ":\t";
                        ShowIndicatorProgress.Text = done + " / " + this.indicators.Count;

                        ShowIndicator.Text = indicator.module + " " + indicator.indicatorNumber;

                        // The population staging table is emptied for each indicator, so the join
                        // below sees only this indicator's rows.
                        Query(conn, "Clear stratified pop", "DELETE area_stratified_populations ");

                        global.Logger.iAmAt("Before Risk Adjustment");
                        /*
                         * SECTION 5.1.  RISK ADJUST
                         */
                        if (indicator.riskAdjustPop &&
                            (global.options.CalculateExpectedRates || global.options.CalculateRiskAdjustedRates))
                        {
                            // Risk Adjust Population
                            ShowStatus.Text = "Risk Adjustment";
                            // Resets the fields for each indicator, because area_population_temp
                            // is shared across the whole indicator loop. A row that no coefficient
                            // matches keeps its population as pcount.
                            Query(conn, "Risk adjust clear",
                                "UPDATE area_population_temp SET expected_rate = null, expected_dse = null, pcount = pop ");
                            // Indicators outside IQI use poverty-category coefficients when that
                            // option is set, matching sex, age and the county's pov_cat, with 0
                            // used when the county has no lookup row or no pov_cat. All others use
                            // ra_base, matched by sex and age only.
                            if (global.options.UsePovcatRiskAdjustment && indicator.module != "IQI")
                            {
                                Query(conn, "Risk adjust",
                                    "UPDATE area_population_temp "
                                    + " SET expected_rate = bb.total_coef , pcount = pop " 
                                    + " FROM area_population_temp "
                                    + "  LEFT OUTER JOIN lookup_county lc ON lc.fips_stco = area_population_temp.stco "
                                    + " JOIN ra_area_povcat bb ON area_population_temp.sex = bb.sex_cat "
                                    + " AND area_population_temp.age_cat = bb.age_cat "
                                    + " AND ISNULL(lc.pov_cat, 0) = bb.pov_cat "
                                    + " AND bb.indicator_id = " + indicator.id);
                            }
                            else
                            {
                                Query(conn, "Risk adjust",
                                    "UPDATE area_population_temp "
                                    + " SET expected_rate = ra_base.total_coef , pcount = pop " 
                                    + " FROM area_population_temp "
                                    + " JOIN ra_base ON area_population_temp.sex = ra_base.sex_cat "
                                    + " AND area_population_temp.age_cat = ra_base.age_cat "
                                    + " AND ra_base.indicator_id = " + indicator.id);
                            }
                            // Risk adjust coefficient
                            Query(conn, "Risk adjust exponent",
                                "UPDATE area_population_temp "
                                    + " SET expected_rate = EXP(expected_rate) / (EXP(expected_rate) + 1)");

                            // Risk adjust
                            Query(conn, "Risk adjust squared error",
                                "UPDATE area_population_temp SET expected_dse = " +
                                "expected_rate * (1 - expected_rate) * pop");
                        }else
                        {
                            // Without risk adjustment, only rows still holding a rate from an
                            // earlier indicator are cleared; their pcount goes back to pop as
                            // well.
                            Query(conn, "Clear previous expected rate",
                                "UPDATE area_population_temp SET expected_rate = null, expected_dse = null, pcount = pop " +
                        " WHERE expected_rate IS NOT NULL");                           
                        }

                        global.Logger.iAmAt("After Risk Adjustment");

                        /*
                         * SECTION 5.2.  STRATIFY POPULATION
                         */


                        // Stratify Population

                        global.Logger.iAmAt("Before Population Stratification");

                        // When the indicator supplies its own denominator, no population rows are
                        // written, and the join further down takes the denominator and expected
                        // values from the discharge table instead.
                        if(!indicator.summarizeDenominator)
                        {
                            // Same raise of pcount as during setup, but limited to this
                            // indicator's numerators and to rows whose pcount is not null.
                            Query(conn, "Update rate population",
                                "Update area_population_temp Set pcount = anum.numerator " +
                                " From area_population_temp " +
                                " JOIN (Select distinct area_key_id, pstco, age_cat, sex, race From discharge_main " +
                                " ) dm " +
                                " ON area_population_temp.stco = dm.pstco And area_population_temp.age_cat = dm.age_cat " +
                                " And area_population_temp.sex = dm.sex And area_population_temp.race = dm.race " +
                                " JOIN sum_area_numerator anum ON anum.stratifier_key_id = dm.area_key_id " +
                                " where ISNULL(anum.numerator, 0) > ISNULL(area_population_temp.pop, 0) " +
                                " And pcount is not null " +
                                " And anum.indicator_id = " + indicator.id);
                                // A population category counts for the indicator when either end
                                // of its range falls inside age_min to age_max. For example, a 15
                                // to 19 category overlaps an 18 to 64 indicator because 19 lies in
                                // that range. ind_agecat_fraction can then weight the partly
                                // covered category, and female_only keeps only rows with sex = 2.
                                Query(conn,
                                    "Stratify population",
                                    " INSERT INTO area_stratified_populations ( report_id,  " +
                                    (haveStratifiers ? stratColumns + ", " : "") +
                                    " population,  expected_numerator, expected_dse, pcount)" +
                                    " SELECT " + reportId + ", " + (haveStratifiers ? populationStrats + ", " : "") +
                                    populationTotal+
                                        ", " + populationDse + "," +
                                    " Round(Sum(1.0 * pcount * COALESCE(fract.pop_fraction, 1.0)),0) AS PCOUNT" +
                                    " FROM area_population_temp " +
                                    " JOIN lookup_age_cat age " +
                                    " ON age.id = area_population_temp.age_cat " +
                                    " JOIN indicators ind " +
                                    " ON (age.rangemin BETWEEN ind.age_min AND ind.age_max " +
                                    " OR age.rangemax BETWEEN ind.age_min AND ind.age_max) " +
                                    " AND ind.id = " + indicator.id +
                                    " AND (ind.female_only = 'N'" +
                                        " OR area_population_temp.sex = 2)" +
                                    " LEFT OUTER JOIN ind_agecat_fraction fract " +
                                    " ON  fract.age_cat = age.id " +
                                    " AND ind.module = fract.module " +
                                    " AND ind.indicator_number = fract.indicator_number " +
                                    populationJoins +
                                    populationWhere +
                                    (haveStratifiers ? " GROUP BY " + populationStrats : "")
                                );
                        }                       

                        global.Logger.iAmAt("After Population Stratification, before Discharge Stratification");
                        /*
                         * SECTION 5.3.  STRATIFY DISCHARGE
                         */

                        ShowStatus.Text = "Clearing Discharge Temp";
                        // The discharge staging table is also rebuilt per indicator. Rows from the
                        // indicator's summary table count only when the numerator, or the
                        // denominator for indicators that summarize it, is above zero, and the
                        // denominator and expected columns are included only when the indicator's
                        // flags call for them.
                        Query(conn, "Clear discharge temp", "DELETE area_stratified_discharges ");
                        Query(conn,
                            "Stratify discharges",
                            " INSERT INTO area_stratified_discharges (report_id, " +
                            (haveStratifiers ? stratColumns + ", " : "") +
                            " observed_numerator " +
                            (indicator.summarizeDenominator ? ", observed_denominator " : "") +
                            (indicator.riskAdjustDischarge ? ", expected_numerator " : "") +
                            (indicator.riskAdjustDischarge ? ", expected_dse " : "") +
                            ")" +
                            " SELECT " + reportId + ", " + (haveStratifiers ? dischargeStrats + ", " : "") +
                            "Round(SUM(numerator), 0) " +
                            (indicator.summarizeDenominator ? ", Round(SUM(denominator), 0)" : "") +
                            (indicator.riskAdjustDischarge ? ", SUM(expected_numerator)" : "") +
                            (indicator.riskAdjustDischarge ? ", SUM(expected_dse)" : "") +
                            " FROM  sum_area_keys ky " +
                            " JOIN " + indicator.summaryTable + " sm ON ky.id = sm.stratifier_key_id " +
                            dischargeJoins +
                            " WHERE " +
                            " sm.indicator_id = " + indicator.id +
                            " AND " + (indicator.summarizeDenominator ? "denominator" : "numerator")
                            + " > 0 " +
                            (haveStratifiers ? " GROUP BY " + dischargeStrats : "") +
                            (haveStratifiers ? " ORDER BY " + dischargeStrats : "")
                        );

                        /*
                         * SECTION 5.4.  PRODUCE RATE
                         */
                        global.Logger.iAmAt("Population and Discharge have been stratified, getting ready to join the tables");
                        // In SQL, NULL = NULL is not true, so each strat column is compared
                        // through COALESCE with '__NULL__' and null strata on both sides can still
                        // pair up. The output value is taken from whichever side of the full outer
                        // join is present.
                        var stratJoinCondition = "";
                        var stratValues = "";
                        for (int z = 1; z <= stratList.Count; z++)
                        {
                            string stratName = "strat" + z;
                            if (z > 1)
                            {
                                stratJoinCondition += " AND ";
                                stratValues += ", ";
                            }
                            stratJoinCondition += "(COALESCE(area_stratified_discharges." + (stratName)
                                + ", '__NULL__') = COALESCE(area_stratified_populations." + (stratName) + ", '__NULL__')) ";
                            stratValues += "COALESCE(area_stratified_discharges." + (stratName) + ", area_stratified_populations." + (stratName) + ")";
                        }

                        string poptoComp;
                        string expectedCompNum;
                        string expectedCompDse; 
                        // Chooses where the denominator and expected values come from: the
                        // discharge table for indicators that summarize their denominator, and the
                        // stratified population otherwise.
                        if (indicator.summarizeDenominator)
                        {
                            poptoComp = "area_stratified_discharges.observed_denominator"; // Denominator instead of population
                            expectedCompNum = "area_stratified_discharges.expected_numerator ";
                            expectedCompDse = "area_stratified_discharges.expected_dse ";
                        }else
                        {
                            poptoComp = "area_stratified_populations.pcount";
                            expectedCompNum = "area_stratified_populations.expected_numerator ";
                            expectedCompDse = "area_stratified_populations.expected_dse ";
                        }
                        
                        // The full outer join keeps strata present on only one side, with missing
                        // measures written as 0. Without stratifiers it joins on 1 = 1, pairing
                        // each population row with each discharge row. pcount always comes from
                        // the population side, so it is 0 when no population rows were written.
                        query =
                            "INSERT INTO report_data (report_id, module, indicator_number, is_total_row, " +
                            (haveStratifiers ? stratColumns + ", " : "") +
                            " observed_numerator, observed_denominator, expected_numerator, expected_dse, pcount) "
                            + "SELECT " + reportId + ", " + indicator.quotedModule + ", " + indicator.indicatorNumber
                            + ", 'N', " +
                            (haveStratifiers ? stratValues + ", " : "") + " COALESCE(observed_numerator,0), " +
                            " COALESCE(" + poptoComp + ", 0), " +
                            " COALESCE(" + expectedCompNum + ", 0), " +
                            " COALESCE(" + expectedCompDse + ", 0), " +
                            " COALESCE(area_stratified_populations.pcount , 0)"
                            + " FROM area_stratified_populations "
                            + " FULL OUTER JOIN area_stratified_discharges"
                            + " ON " + (haveStratifiers ? stratJoinCondition : "1 = 1");

                        if (haveStratifiers)
                        {
                            // Orders by SELECT positions: 1 to 3 are report_id, module and
                            // indicator_number; position 4, is_total_row, is skipped; and the
                            // strat values start at 5. Two stratifiers give "ORDER BY 1, 2, 3 , 5,
                            // 6".
                            string orderBy = "ORDER BY 1, 2, 3 ";
                            for (int i = 0; i < numberOfStrats; i++)
                            {
                                orderBy = orderBy + ", " + (i + 5);
                            }
                            query += orderBy;
                        }

                        ShowStatus.Text = "Joining Population and Discharge";
                        Query(conn,
                            "Join population and discharge",
                            query);
                        Spin();

                        // Total rows are added only when that option is on and there is at least
                        // one stratifier.
                        if (global.options.CalculateTotals)
                        {
                            if (haveStratifiers)
                            {
                                CalcTotalRow(conn, reportId, indicator);
                            }
                        }
                        // The name is cleared after it is logged, so a failure after this
                        // indicator does not report it again.
                        global.Logger.Log(indicatorName);
                        indicatorName = "";
                    }
                }


                // Some indicators only supply the denominator, which we store in the pcount field.
                query = "Update report_data set pcount = observed_denominator " +
                    " Where pcount = 0 and observed_denominator > 0 ";
                // Runs over every row of report_data with pcount 0 and a positive denominator. It
                // must come before CalcAllRates, which computes rate, expected rate and the bounds
                // for this report id.
                Query(conn, "Set pcount from denominator", query);

                // Calculate the values for rate, expected_rate, lower, and upper
                CalcAllRates(conn, reportId);

                #endregion
            }
            catch (SqlException e)
            {
                // Logs the SQL text last assigned to query and the current indicator, then shows
                // the error without rethrowing, so Run carries on to "Completed".
                global.Logger.ShowQuery("Area Report", query);
                global.Logger.Log(indicatorName);
                global.Logger.ShowError(e);
            }
            catch (Exception e)
            {
                // Any other exception is logged and shown the same way, without the query text.
                global.Logger.Log(indicatorName);
                global.Logger.ShowError(e);
            }
            finally
            {
                // Closes a reader that an exception left open, so the connection can still be used
                // and closed in Run.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }

                // Reached on every exit, including the early returns for cancel and for no
                // counties, so the indicator and status labels never show stale values.
                ShowIndicator.Text = "-";
                ShowStatus.Text = "-";
            }
        }
    }
}
