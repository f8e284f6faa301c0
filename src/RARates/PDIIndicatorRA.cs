/*
 * Builds one row of design-matrix values per discharge for a single indicator of a module and
 * passes each row on to CalculateDischargeExpected. The constructor loads the module's ra_formats
 * rows into dtRA, keyed by indicator number, format name and key value, so category codes can be
 * turned into column positions. PDISetModule must be called after the constructor. It deletes the
 * indicator's existing discharge_expected rows, sizes ZCV and XCV, and streams the discharges from
 * one large query. For each row it resets both vectors, copies the columns into fields and sets
 * the positions found in dtRA to 1. IndicatorSpecific then adds per-indicator columns before QI
 * and P1 are set and the expected value is calculated. ZCV is filled for every row, while XCV
 * stays all null when NOPOA is true.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using CPHRE.DataApplicationBlock;
using QUALANIX;

namespace RARates
{
       /// <summary>
       /// The fields below hold the values of the discharge currently being read, so
       /// IndicatorSpecific can branch on them without taking parameters.
       /// </summary>
       class PDIIndicatorRA : QIRARates
    {
               /// <summary>
               /// PAGECAT is worked out in the query from age in years: 0 to under 1 gives 1, 1 to
               /// under 3 gives 2, 3 to under 6 gives 3, 6 to under 13 gives 4, 13 to under 18
               /// gives 5, and any other age gives 0.
               /// </summary>
               int AGEDCAT;       int PAGECAT;       int BWHTCAT;
          /// <summary>
          /// True only when rachs_multiple reads as "1"; a null becomes 0 in the query and so reads
          /// as false.
          /// </summary>
          bool MULTIPL;
                   /// <summary>
                   /// Each CCS flag is true when the discharge has at least one row in
                   /// discharge_matching_sets with is_primary = 'N' and that set_name. CCS221 is
                   /// not selected by the query and is set to false for every row.
                   /// </summary>
                   bool CCS39;    bool CCS52;    bool CCS58;    bool CCS62;    bool CCS63;    bool CCS65;    bool CCS81;
    bool CCS82;    bool CCS83;    bool CCS95;    bool CCS103;   bool CCS108;   bool CCS133;   bool CCS138;  bool CCS151;
         bool CCS213;   bool CCS214;   bool CCS217;   bool CCS221;   bool CCS224;
            /// <summary>
            /// The XCCS flags use the same test plus poa = '1'. They are read only for rows where
            /// NOPOA is false, and IndicatorSpecific reads them only in that same case.
            /// </summary>
            bool XCCS39;   bool XCCS52;   bool XCCS58;   bool XCCS62;   bool XCCS63;   bool XCCS65;   bool XCCS81;
    bool XCCS82;   bool XCCS83;   bool XCCS95;   bool XCCS103;  bool XCCS108;  bool XCCS133;  bool XCCS138;  bool XCCS151;
         bool XCCS213;  bool XCCS214;  bool XCCS217;  bool XCCS221;  bool XCCS224;

        /// <summary>
        /// Category levels taken from hpd1, hpd6 and hpd10, with null turned into 0; cases 1, 6 and
        /// 10 of IndicatorSpecific test them.
        /// </summary>
        int HPPD01;
        int HPPD06;
        int HPPD10;
        /// <summary>
        /// Risk categories taken from the pdiN_risk_cat columns, with null turned into 0; GPPD02,
        /// GPPD10 and GPPD12 drive cases 2, 10 and 12 of IndicatorSpecific.
        /// </summary>
        int GPPD01;
        int GPPD02;
        int GPPD08;
        int GPPD10;
        int GPPD11;
        int GPPD12;

        /// <summary>
        /// Both folder paths are built from raFolder plus the module name: with raFolder "C:\ra\"
        /// and mod "PDI", raDefFolder is "C:\ra\PDI\" and raWorkFolder is "C:\ra\PDI\work\".
        /// </summary>
        public PDIIndicatorRA(string mod)
        {
            module = mod;
            raDefFolder = raFolder + module + @"\";
            raWorkFolder = raFolder + module + @"\work\";
            // The connection is only created here; PDISetModule opens it for the reader and closes
            // it again.
            conn = new SqlConnection(global.ExtractStringFromSS(QUALANIX.global.dbSecureConnString));
            ClearModWorkFiles();

            //Read in info from ra_formats table in sqlData...needed for constructing the design matrix
            query = "Select * from ra_formats where module = @module";
            // Only SqlException is wrapped with a message naming the step; any other exception
            // passes through unchanged.
            try
            {
                dtRA = CPHRE.DataApplicationBlock.SqlHelper.ExecuteDataset(conn, CommandType.Text, query,
                    new SqlParameter("@module", module)).Tables[0];
            }
            catch (SqlException e)
            {
                throw new Exception("getting PDI ra_formats", e);
            }

            // A three-column primary key lets every later lookup use one Rows.Find call. Setting
            // the key throws if ra_formats holds two rows with the same indicator, format and
            // key_value. Find converts each key to the column's type, so int codes such as SEXCAT
            // and the string "OTHER" can both be matched against key_value.
            DataColumn[] dcRA = new DataColumn[3]; //primary key cols const to all indicators
            dcRA[0] = dtRA.Columns["indicator_number"];
            dcRA[1] = dtRA.Columns["format"];
            dcRA[2] = dtRA.Columns["key_value"];
            dtRA.PrimaryKey = dcRA;
        }

        /// <summary>
        /// N selects the indicator and its ra_formats rows; ZLen and XLen give the highest 1-based
        /// position that ZCV and XCV can hold.
        /// </summary>
        public void PDISetModule(int N, string PS, int ZLen, int XLen)
        {
            indicator_number = N;
            // Clears any expected values already stored for this module and indicator, so the rows
            // written during this run replace them. The module is passed as a parameter and the
            // indicator number is joined in as an integer.
            query = "Delete discharge_expected " +
                    "From discharge_expected disxp " +
                    " Join indicators indic on indic.id = disxp.indicator_id " +
                    " Where indic.module = @module And " +
                    " indic.indicator_number = " + indicator_number.ToString();

            try
            {
                CPHRE.DataApplicationBlock.SqlHelper.ExecuteNonQuery(conn, CommandType.Text, query,
                    new SqlParameter("@module", module));
            }
            catch (SqlException e)
            {
                throw new Exception("PDICalcRARages.PDISetModule; " +
                    "Deleting discharge_expected for PDI" + indicator_number.ToString(), e);
            }

            // Both arrays get one extra slot so positions 1..Z and 1..X can be used directly.
            // Element 0 is never reset or set here. A ra_value or a fixed position above Z or X
            // throws IndexOutOfRangeException.
            Z = ZLen;
            X = XLen;
            ZCV = new double[Z + 1];
            // XCV is nullable so rows without POA data can carry null in every position instead of
            // 0.
            XCV = new double?[X + 1];
            // The indicator name is also a column name: module "PDI" with N = 6 gives "PDI6". The
            // query selects it as QIValue, selects "PDI6_pal" as QValue, and keeps only rows where
            // PDI6 is not null.
            indicator = module + indicator_number.ToString();
            // Pads to two digits and keeps the last two: 6 gives "06" and 12 gives "012", which
            // becomes "12".
            fInd = "0" + indicator_number.ToString();
            fInd = fInd.Substring(fInd.Length - 2, 2); // output file number (1t 9  becomes 01 to 09, the rest are the same integer

            HOSPID = "";
            KEY = "";
            // Returns one row per discharge with a non-null indicator value, ordered by HOSPID and
            // then row_number so each hospital's rows arrive together. The inner join drops
            // discharges whose age has no lookup_age row. PAYCAT and RACECAT turn null or 0 into
            // 6. A null no_poa becomes 1. TRNSFER is 1 when atype is not 4 and either asource is 2
            // or point_of_origin is 4. NOPOUB04 is 1 when asource is not 0 and point_of_origin is
            // 0. NOPRDAY is 1 when no procedure has a non-null prday of 0 or more.
            query = "Select dm.row_number as [KEY], " +
                "dm.HOSPID, " +
                "lka.age_cat_id as POPCAT,  " +
                 "(Case When dm.age >= 0 And dm.age < 1 Then 1 " +
                 "When dm.age >=1 And dm.age < 3 Then 2 " +
            "When dm.age >=3 And dm.age < 6 Then 3 " +
            "When dm.age >=6 And dm.age < 13 Then 4 " +
            "When dm.age >=13 And dm.age < 18 Then 5 else 0 end) AS PAGECAT,  " +
            "sex as SEXCAT, " +
            "agedaycat AS AGEDCAT, BWHTCAT, IsNull(hpd1, 0) As HPPD01, IsNull(hpd6, 0) As HPPD06, IsNull(hpd10, 0) As HPPD10, " +
            "IsNull(pdi1_risk_cat, 0) As GPPD01, IsNull(pdi2_risk_cat, 0) As GPPD02, IsNull(pdi8_risk_cat, 0) As GPPD08, " +
            "IsNull(pdi10_risk_cat, 0) As GPPD10, IsNull(pdi11_risk_cat, 0) As GPPD11, IsNull(pdi12_risk_cat, 0) As GPPD12, " +
            "IsNull(rachs_multiple, 0) As MULTIPL, " +
            "Case IsNull(dm.payer, 0)    " +
            "    when null Then 6    " +
            "    When 0 Then 6    " +
            "    Else dm.payer End as PAYCAT,  " +
            "Case IsNull(dm.race, 0)    " +
            "    when null Then 6    " +
            "    When 0 Then 6    " +
            "    Else dm.race End as RACECAT,  " +
            ""+indicator+" as QIValue, " +
            ""+indicator+"_pal as QValue, " +
            "apr_drg as APRDRG, RISKMORT, XRISKMORT, " +
            "1 as DISCWT, " +
            "IsNull(no_poa, 1) as NOPOA, " +
            "MDRG, " +
            "Case     " +
            "When (atype != 4 " +
            "And (asource = 2 Or point_of_origin = 4)) Then 1    " +
            "Else 0 End As TRNSFER,  " +
            "Case     " +
            "When asource != 0 And point_of_origin = 0 Then 1    " +
            "Else 0 End As NOPOUB04,  " +
            "IsNull(dm.MDC, 0) as MDC, " +
            "dm.mdrg, " + // string so no zero on null
            "Case "+
             "When (select count(dspr.prday) from discharge_procedures dspr Where dspr.row_number = dm.row_number And dspr.prday is not null and prday >= 0) > 0 "+
             "Then 0 else 1 End As NOPRDAY, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS39') > 0 " +
            "Then 1 else 0 End As CCS39, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS52') > 0 " +
            "Then 1 else 0 End As CCS52, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS58') > 0 " +
            "Then 1 else 0 End As CCS58, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS62') > 0 " +
            "Then 1 else 0 End As CCS62, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS63') > 0 " +
            "Then 1 else 0 End As CCS63, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS65') > 0 " +
            "Then 1 else 0 End As CCS65, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS81') > 0 " +
            "Then 1 else 0 End As CCS81, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS82') > 0 " +
            "Then 1 else 0 End As CCS82, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS83') > 0 " +
            "Then 1 else 0 End As CCS83, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS95') > 0 " +
            "Then 1 else 0 End As CCS95, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS103') > 0 " +
            "Then 1 else 0 End As CCS103, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS108') > 0 " +
            "Then 1 else 0 End As CCS108, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS133') > 0 " +
            "Then 1 else 0 End As CCS133, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS138') > 0 " +
            "Then 1 else 0 End As CCS138, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS151') > 0 " +
            "Then 1 else 0 End As CCS151, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS213') > 0 " +
            "Then 1 else 0 End As CCS213, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS214') > 0 " +
            "Then 1 else 0 End As CCS214, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS217') > 0 " +
            "Then 1 else 0 End As CCS217, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' And set_name = 'CCS224') > 0 " +
            "Then 1 else 0 End As CCS224, " +

            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS39') > 0 " +
            "Then 1 else 0 End As XCCS39, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS52') > 0 " +
            "Then 1 else 0 End As XCCS52, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS58') > 0 " +
            "Then 1 else 0 End As XCCS58, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS62') > 0 " +
            "Then 1 else 0 End As XCCS62, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS63') > 0 " +
            "Then 1 else 0 End As XCCS63, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS65') > 0 " +
            "Then 1 else 0 End As XCCS65, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS81') > 0 " +
            "Then 1 else 0 End As XCCS81, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS82') > 0 " +
            "Then 1 else 0 End As XCCS82, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS83') > 0 " +
            "Then 1 else 0 End As XCCS83, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS95') > 0 " +
            "Then 1 else 0 End As XCCS95, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS103') > 0 " +
            "Then 1 else 0 End As XCCS103, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS108') > 0 " +
            "Then 1 else 0 End As XCCS108, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS133') > 0 " +
            "Then 1 else 0 End As XCCS133, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS138') > 0 " +
            "Then 1 else 0 End As XCCS138, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS151') > 0 " +
            "Then 1 else 0 End As XCCS151, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS213') > 0 " +
            "Then 1 else 0 End As XCCS213, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS214') > 0 " +
            "Then 1 else 0 End As XCCS214, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS217') > 0 " +
            "Then 1 else 0 End As XCCS217, " +
            "Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number AND is_primary = 'N' " +
            " And  dms.poa = '1' And set_name = 'CCS224') > 0 " +
            "Then 1 else 0 End As XCCS224 " + 
            "From discharge_main dm " +
            "Join lookup_age lka " +
            "On dm.age = lka.age " +
            "Where " + indicator + " is not null " +
            "Order By dm.HOSPID, " +
            "dm.row_number";


            cmdInd = new SqlCommand(query, conn);
            // The timeout comes from global options because the per-row subqueries make this query
            // long-running.
            cmdInd.CommandTimeout = QUALANIX.global.options.QueryFlagTimeout;
            rdrInd = null;

            // The reader needs an open connection. It is closed here if the query fails, and after
            // the last row otherwise.
            conn.Open();

            try
            {
                rdrInd = cmdInd.ExecuteReader();
            }
            catch (SqlException e)
            {
                conn.Close();
                throw new Exception("PDICalcRARages.PDISetModule; Get " + indicator, e);
            }

            while (rdrInd.Read())
            {
                // The arrays are reused for every row, so the previous row's 1s must be cleared
                // first.
                for (int i = 1; i <= Z; i++)
                {
                    ZCV[i] = 0;
                }

                // The cast needs NOPOA to come back as a bit; a null no_poa was already made 1 and
                // so reads as true.
                NOPOA = (bool)rdrInd["NOPOA"];
                // For a NOPOA row every XCV position stays null; otherwise each position starts at
                // 0 like ZCV.
                for (int i = 1; i <= X; i++)
                {
                    XCV[i] = null;
                    if (!NOPOA)
                    {
                        XCV[i] = 0;
                    }
                }

                // int.Parse of a database null gets an empty string and throws. The HPPD, GPPD and
                // MDC columns are protected by IsNull in the query, but SEXCAT, AGEDCAT and
                // BWHTCAT must be non-null in discharge_main.
                KEY = rdrInd["KEY"].ToString();
                HOSPID = rdrInd["HOSPID"].ToString();
                PAGECAT = int.Parse(rdrInd["PAGECAT"].ToString());
                SEXCAT = int.Parse(rdrInd["SEXCAT"].ToString());
                PAYCAT = int.Parse(rdrInd["PAYCAT"].ToString());
                RACECAT = int.Parse(rdrInd["RACECAT"].ToString());
                // QIValue cannot be null because of the query's filter, and the bit comes back as
                // "True" or "False" for bool.Parse. QValue keeps a null as "" and turns a bit into
                // "1" or "0".
                QIValue = bool.Parse(rdrInd["QIValue"].ToString());
                QValue = rdrInd["QValue"] == DBNull.Value ? "" : bool.Parse(rdrInd["QValue"].ToString()) ? "1" : "0";
                DISCWT = double.Parse(rdrInd["DISCWT"].ToString());
                // These flags are true only when the column's text is exactly "1".
                TRNSFER = rdrInd["TRNSFER"].ToString() == "1" ? true : false;
                MULTIPL = rdrInd["MULTIPL"].ToString() == "1" ? true : false;
                NOPOUB04 = rdrInd["NOPOUB04"].ToString() == "1" ? true : false;
                NOPRDAY = rdrInd["NOPRDAY"].ToString() == "1" ? true : false;
                HPPD01 = int.Parse(rdrInd["HPPD01"].ToString());
                HPPD06 = int.Parse(rdrInd["HPPD06"].ToString());
                HPPD10 = int.Parse(rdrInd["HPPD10"].ToString());
                GPPD01 = int.Parse(rdrInd["GPPD01"].ToString());
                GPPD02 = int.Parse(rdrInd["GPPD02"].ToString());
                GPPD08 = int.Parse(rdrInd["GPPD08"].ToString());
                GPPD10 = int.Parse(rdrInd["GPPD10"].ToString());
                GPPD11 = int.Parse(rdrInd["GPPD11"].ToString());
                GPPD12 = int.Parse(rdrInd["GPPD12"].ToString());

                // MDRG is kept as text; a null becomes "", which is looked up like any other code
                // and normally falls through to the "OTHER" row.
                MDC = int.Parse(rdrInd["MDC"].ToString());
                MDRG = rdrInd["MDRG"].ToString();
                AGEDCAT = int.Parse(rdrInd["AGEDCAT"].ToString());
                BWHTCAT = int.Parse(rdrInd["BWHTCAT"].ToString());
                CCS39 = rdrInd["CCS39"].ToString() == "1" ? true : false;
                CCS52 = rdrInd["CCS52"].ToString() == "1" ? true : false;
                CCS58 = rdrInd["CCS58"].ToString() == "1" ? true : false;
                CCS62 = rdrInd["CCS62"].ToString() == "1" ? true : false;
                CCS63 = rdrInd["CCS63"].ToString() == "1" ? true : false;
                CCS65 = rdrInd["CCS65"].ToString() == "1" ? true : false;
                CCS81 = rdrInd["CCS81"].ToString() == "1" ? true : false;
                CCS82 = rdrInd["CCS82"].ToString() == "1" ? true : false;
                CCS83 = rdrInd["CCS83"].ToString() == "1" ? true : false;
                CCS95 = rdrInd["CCS95"].ToString() == "1" ? true : false;
                CCS103 = rdrInd["CCS103"].ToString() == "1" ? true : false;
                CCS108 = rdrInd["CCS108"].ToString() == "1" ? true : false;
                CCS133 = rdrInd["CCS133"].ToString() == "1" ? true : false;
                CCS138 = rdrInd["CCS138"].ToString() == "1" ? true : false;
                CCS151 = rdrInd["CCS151"].ToString() == "1" ? true : false;
                CCS213 = rdrInd["CCS213"].ToString() == "1" ? true : false;
                CCS214 = rdrInd["CCS214"].ToString() == "1" ? true : false;
                CCS217 = rdrInd["CCS217"].ToString() == "1" ? true : false;
                // CCS221 gets no column from the query and is reset to false for each row.
                CCS221 = false;
                CCS224 = rdrInd["CCS224"].ToString() == "1" ? true : false;
                if (!NOPOA)
                {
                    XCCS39 = rdrInd["XCCS39"].ToString() == "1" ? true : false;
                    XCCS52 = rdrInd["XCCS52"].ToString() == "1" ? true : false;
                    XCCS58 = rdrInd["XCCS58"].ToString() == "1" ? true : false;
                    XCCS62 = rdrInd["XCCS62"].ToString() == "1" ? true : false;
                    XCCS63 = rdrInd["XCCS63"].ToString() == "1" ? true : false;
                    XCCS65 = rdrInd["XCCS65"].ToString() == "1" ? true : false;
                    XCCS81 = rdrInd["XCCS81"].ToString() == "1" ? true : false;
                    XCCS82 = rdrInd["XCCS82"].ToString() == "1" ? true : false;
                    XCCS83 = rdrInd["XCCS83"].ToString() == "1" ? true : false;
                    XCCS95 = rdrInd["XCCS95"].ToString() == "1" ? true : false;
                    XCCS103 = rdrInd["XCCS103"].ToString() == "1" ? true : false;
                    XCCS108 = rdrInd["XCCS108"].ToString() == "1" ? true : false;
                    XCCS133 = rdrInd["XCCS133"].ToString() == "1" ? true : false;
                    XCCS138 = rdrInd["XCCS138"].ToString() == "1" ? true : false;
                    XCCS151 = rdrInd["XCCS151"].ToString() == "1" ? true : false;
                    XCCS213 = rdrInd["XCCS213"].ToString() == "1" ? true : false;
                    XCCS214 = rdrInd["XCCS214"].ToString() == "1" ? true : false;
                    XCCS217 = rdrInd["XCCS217"].ToString() == "1" ? true : false;
                    XCCS221 = false;
                    XCCS224 = rdrInd["XCCS224"].ToString() == "1" ? true : false;
                }

                // Sex has no "OTHER" fallback, so ra_formats must hold a SEXCAT row for every sex
                // value of indicator N. If it does not, Find returns null and the indexer throws.
                SIDX = int.Parse(dtRA.Rows.Find(new object[] {N, "SEXCAT", SEXCAT})["ra_value"].ToString());
                // ra_value is a 1-based position in ZCV/XCV, where 0 or less sets nothing. When
                // the exact code has no row, the format's "OTHER" row is used, and if that is
                // absent too the lookup throws.
                drRA = dtRA.Rows.Find(new object[] {N, "PAGECAT", PAGECAT});
                if (drRA == null)
                {
                    PIDX = int.Parse(dtRA.Rows.Find(new object[] {N, "PAGECAT", "OTHER" })["ra_value"].ToString());
                }
                else 
                {
                    PIDX = int.Parse(drRA["ra_value"].ToString());
                }


                drRA = dtRA.Rows.Find(new object[] {N, "AGEDCAT", AGEDCAT});
                if (drRA == null)
                {
                    AIDX = int.Parse(dtRA.Rows.Find(new object[] { N, "AGEDCAT", "OTHER" })["ra_value"].ToString());
                }
                else
                {
                    AIDX = int.Parse(drRA["ra_value"].ToString());
                }

                // Birthweight, MDRG and MDC follow the same pattern: exact code first, then the
                // "OTHER" row.
                BIDX = 0;
                drRA = dtRA.Rows.Find(new object[] {N, "BWHTCAT", BWHTCAT});
                if (drRA == null)
                {
                    BIDX = int.Parse(dtRA.Rows.Find(new object[] { N, "BWHTCAT", "OTHER" })["ra_value"].ToString());
                }
                else
                {
                    BIDX = int.Parse(drRA["ra_value"].ToString());
                }

                // A DIDX of -1 means the MDRG gives no column of its own and lets the MDC column
                // apply further down.
                DIDX = 0;
                drRA = dtRA.Rows.Find(new object[] { N, "MDRG", MDRG });
                if (drRA == null)
                {
                    DIDX = int.Parse(dtRA.Rows.Find(new object[] { N, "MDRG", "OTHER" })["ra_value"].ToString());
                }
                else
                {
                    DIDX = int.Parse(drRA["ra_value"].ToString());
                }

                MIDX = 0;
                drRA = dtRA.Rows.Find(new object[] { N, "MDC", MDC });
                if (drRA == null)
                {
                    MIDX = int.Parse(dtRA.Rows.Find(new object[] { N, "MDC", "OTHER" })["ra_value"].ToString());
                }
                else
                {
                    MIDX = int.Parse(drRA["ra_value"].ToString());
                }

                // Each positive index sets its position to 1. For example, SIDX 2, PIDX 5 and AIDX
                // 0 set ZCV[2] and ZCV[5] and leave the rest at 0. If two indexes name the same
                // position it is simply set twice.
                if (SIDX > 0)
                {
                    ZCV[SIDX] = 1;
                }
                if (PIDX > 0)
                {
                    ZCV[PIDX] = 1;
                }
                if (AIDX > 0)
                {
                    ZCV[AIDX] = 1;
                }
                if (BIDX > 0)
                {
                    ZCV[BIDX] = 1;
                }
                if (DIDX > 0)
                {
                    ZCV[DIDX] = 1;
                }
                // The MDC column is used only when the MDRG lookup returned -1. With DIDX -1 and
                // MIDX 14, ZCV[14] becomes 1; with DIDX 0, MIDX is ignored.
                if (DIDX == -1 && MIDX > 0)
                {
                    ZCV[MIDX] = 1;
                }
                // XCV gets the same 1s only when POA data exists; for NOPOA rows it stays all
                // null.
                if (!NOPOA)
                {
                    if (SIDX > 0)
                    {
                        XCV[SIDX] = 1;
                    }
                    if (PIDX > 0)
                    {
                        XCV[PIDX] = 1;
                    }
                    if (AIDX > 0)
                    {
                        XCV[AIDX] = 1;
                    }
                    if (BIDX > 0)
                    {
                        XCV[BIDX] = 1;
                    }
                    if (DIDX > 0)
                    {
                        XCV[DIDX] = 1;
                    }
                    if (DIDX == -1 && MIDX > 0)
                    {
                        XCV[MIDX] = 1;
                    }
                }
                // Indicator-specific variables 
                IndicatorSpecific();

                // QI is "1" or "0", while P1 starts as the QValue text and may be "", "0" or "1".
                QI = Convert.ToBoolean(QIValue) ? "1" : "0" ; 
                P1 = QValue;
                // unless 6 but no_poa then  blank
                if (indicator_number == 6)
                {
                    if (!NOPOA)
                    {
                        P1 = "0";
                    }
                    else
                    {
                        P1 = "";
                    }
                }
                // Runs once per row, after ZCV, XCV, QI and P1 all describe this discharge, and
                // before the next Read replaces them.
                CalculateDischargeExpected(KEY); 
            } // end while
         // Reached only after the last row has been read.
         conn.Close(); 
        }

        /// <summary>
        /// Adds the columns that belong to one indicator, using fixed positions in ZCV and
        /// mirroring most of them into XCV when NOPOA is false. Indicator numbers with no case add
        /// nothing. The highest position written sets a lower bound on ZLen and XLen, for example
        /// 34 for indicator 12.
        /// </summary>
        private void IndicatorSpecific()
        {
            switch (indicator_number)
            {
                // MDRG "1505" skips the MDC group. Otherwise exactly one of positions 1 to 6 is
                // set, with 6 taking every MDC not listed; MDC 8, for example, sets ZCV[3].
                case 1:
                    if (MDRG != "1505")
                    {
                        if (MDC == 5) ZCV[1] = 1;
                        else if (MDC == 6) ZCV[2] = 1;
                        else if (MDC == 8) ZCV[3] = 1;
                        else if (MDC == 11) ZCV[4] = 1;
                        else if (MDC == 15) ZCV[5] = 1;
                        else ZCV[6] = 1;
                    }
                    // Set to 1 when UNIFORM.NextDouble() returns 0.5 or less, otherwise 0.
                    ZCV[7] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                    // HPPD01 levels map to positions: 2 gives 8, 3 gives 9, 4 or 5 give 10, 6
                    // gives 11 and 7 gives 12. Levels 0 and 1 set none of them.
                    if (HPPD01 == 2) ZCV[8] = 1;
                    if (HPPD01 == 3) ZCV[9] = 1;
                    if (HPPD01 == 4 || HPPD01 == 5) ZCV[10] = 1;
                    if (HPPD01 == 6) ZCV[11] = 1;
                    if (HPPD01 == 7) ZCV[12] = 1;
                    if (!NOPOA)
                    {
                        if (MDRG != "1505")
                        {
                            if (MDC == 5) XCV[1] = 1;
                            else if (MDC == 6) XCV[2] = 1;
                            else if (MDC == 8) XCV[3] = 1;
                            else if (MDC == 11) XCV[4] = 1;
                            else if (MDC == 15) XCV[5] = 1;
                            else XCV[6] = 1;
                        }
                        // This draw is separate from the one for ZCV[7], so the two vectors can
                        // differ at position 7 for the same discharge.
                        XCV[7] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                        if (HPPD01 == 2) XCV[8] = 1;
                        if (HPPD01 == 3) XCV[9] = 1;
                        if (HPPD01 == 4 || HPPD01 == 5) XCV[10] = 1;
                        if (HPPD01 == 6) XCV[11] = 1;
                        if (HPPD01 == 7) XCV[12] = 1;
                    }
                    break;

                // Only PAGECAT 5 or 4 set a position (1 or 2); younger groups leave both at 0.
                case 2:
                    if (PAGECAT == 5) ZCV[1] = 1;
                    else if (PAGECAT == 4) ZCV[2] = 1;
                    if (MDC == 1) ZCV[3] = 1;
                    ZCV[4] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                    // Only GPPD02 level 2 is flagged; any other level leaves position 5 at 0.
                    if (GPPD02 == 2) ZCV[5] = 1;

                    if (!NOPOA)
                    {
                        if (PAGECAT == 5) XCV[1] = 1;
                        else if (PAGECAT == 4) XCV[2] = 1;
                        if (MDC == 1) XCV[3] = 1;
                        XCV[4] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                        if (GPPD02 == 2) XCV[5] = 1;
                    }
                    break;

                // Position 3 gets the constant 0.5 rather than 0 or 1.
                case 5:
                    ZCV[3] = 0.5;
                    if (!NOPOA) XCV[3] = 0.5;
                    break;
                // HPPD06 levels 2, 3 and 4 each get their own position (7 to 9), while 5 and 6
                // share position 10.
                case 6:
                    if (CCS217) ZCV[5] = 1;
                    if (TRNSFER) ZCV[6] = 1;
                    if (HPPD06 == 2) ZCV[7] = 1;
                    if (HPPD06 == 3) ZCV[8] = 1;
                    if (HPPD06 == 4) ZCV[9] = 1;
                    if (HPPD06 == 5 || HPPD06 == 6) ZCV[10] = 1;
                    if (MULTIPL) ZCV[11] = 1;
                    if (!NOPOA)
                    {
                        if (CCS217) XCV[5] = 1;
                        if (TRNSFER) XCV[6] = 1;
                        if (HPPD06 == 2) XCV[7] = 1;
                        if (HPPD06 == 3) XCV[8] = 1;
                        if (HPPD06 == 4) XCV[9] = 1;
                        if (HPPD06 == 5 || HPPD06 == 6) XCV[10] = 1;
                        if (MULTIPL) XCV[11] = 1;
                    }
                    break;
                // Sets only ZCV; XCV keeps just the generic values.
                case 8:
                    if (MDC == 5) ZCV[1] = 1;
                    ZCV[2] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                    break;
                // The age chain stops at the first match. PAGECAT 5, 4, 3 and 2 set positions 1 to
                // 4, and only PAGECAT 1 or 0 reach the AGEDCAT test, where 2, 3 or 4 set position
                // 5.
                case 9:
                    if (PAGECAT == 5) ZCV[1] = 1;
                    else if (PAGECAT == 4) ZCV[2] = 1;
                    else if (PAGECAT == 3) ZCV[3] = 1;
                    else if (PAGECAT == 2) ZCV[4] = 1;
                    else if (AGEDCAT == 4 || AGEDCAT == 3 || AGEDCAT == 2) ZCV[5] = 1;
                    // MDRG "802" takes precedence over MDC 1, so a discharge with both sets only
                    // position 6.
                    if (MDRG == "802") ZCV[6] = 1;
                    else if (MDC == 1) ZCV[7] = 1;
                    // ZCV uses the CCS flags, while the XCV branch below uses the XCCS flags,
                    // which also need poa = '1'.
                    if (CCS52) ZCV[8] = 1;
                    if (CCS58) ZCV[9] = 1;
                    if (CCS65) ZCV[10] = 1;
                    if (CCS82) ZCV[11] = 1;
                    if (CCS95) ZCV[12] = 1;
                    if (CCS133) ZCV[13] = 1;
                    if (CCS217) ZCV[14] = 1;
                    if (CCS224) ZCV[15] = 1;
                    if (TRNSFER) ZCV[16] = 1;
                    if (!NOPOA)
                    {
                        if (PAGECAT == 5) XCV[1] = 1;
                        else if (PAGECAT == 4) XCV[2] = 1;
                        else if (PAGECAT == 3) XCV[3] = 1;
                        else if (PAGECAT == 2) XCV[4] = 1;
                        else if (AGEDCAT == 4 || AGEDCAT == 3 || AGEDCAT == 2) XCV[5] = 1;
                        if (MDRG == "802") XCV[6] = 1;
                        else if (MDC == 1) XCV[7] = 1;
                        if (XCCS52) XCV[8] = 1;
                        if (XCCS58) XCV[9] = 1;
                        if (XCCS65) XCV[10] = 1;
                        if (XCCS82) XCV[11] = 1;
                        if (XCCS95) XCV[12] = 1;
                        if (XCCS133) XCV[13] = 1;
                        if (XCCS217) XCV[14] = 1;
                        if (XCCS224) XCV[15] = 1;
                        if (TRNSFER) XCV[16] = 1;
                    }
                    break;
                // Ages below PAGECAT 3 set none of positions 1 to 3.
                case 10:
                    if (PAGECAT == 5) ZCV[1] = 1;
                    else if (PAGECAT == 4) ZCV[2] = 1;
                    else if (PAGECAT == 3) ZCV[3] = 1;
                    if (CCS62) ZCV[4] = 1;
                    if (CCS83) ZCV[5] = 1;
                    if (CCS108) ZCV[6] = 1;
                    if (CCS151) ZCV[7] = 1;
                    if (CCS213) ZCV[8] = 1;
                    if (TRNSFER) ZCV[9] = 1;
                    // GPPD10 levels are grouped in pairs: 2 or 3 set position 10 and 4 or 5 set
                    // position 11. HPPD10 level 2 or 3 sets position 12.
                    if (GPPD10 == 2 || GPPD10 == 3) ZCV[10] = 1;
                    if (GPPD10 == 4 || GPPD10 == 5) ZCV[11] = 1;
                    if (HPPD10 == 2 || HPPD10 == 3) ZCV[12] = 1;
                    
                    if (!NOPOA)
                    {
                        if (PAGECAT == 5) XCV[1] = 1;
                        else if (PAGECAT == 4) XCV[2] = 1;
                        else if (PAGECAT == 3) XCV[3] = 1;
                        if (XCCS62) XCV[4] = 1;
                        if (XCCS83) XCV[5] = 1;
                        if (XCCS108) XCV[6] = 1;
                        if (XCCS151) XCV[7] = 1;
                        if (XCCS213) XCV[8] = 1;
                        if (TRNSFER) XCV[9] = 1;
                        if (GPPD10 == 2 || GPPD10 == 3) XCV[10] = 1;
                        if (GPPD10 == 4 || GPPD10 == 5) XCV[11] = 1;
                        if (HPPD10 == 2 || HPPD10 == 3) XCV[12] = 1;
                    }
                    break;
                // Two independent draws, each 1 when UNIFORM.NextDouble() is 0.5 or less; XCV gets
                // its own two draws.
                case 11:
                    ZCV[1] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                    ZCV[2] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                    if (!NOPOA)
                    {
                        XCV[1] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                        XCV[2] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                    }
                    break;
                // Birthweight is flagged only when PAGECAT is not 2 to 5, AGEDCAT is not 2 to 4
                // and BWHTCAT is not 5 to 9. For example, PAGECAT 1, AGEDCAT 1 and BWHTCAT 3 set
                // ZCV[6].
                case 12:
                    if (PAGECAT == 5) ZCV[1] = 1;
                    else if (PAGECAT == 4) ZCV[2] = 1;
                    else if (PAGECAT == 3) ZCV[3] = 1;
                    else if (PAGECAT == 2) ZCV[4] = 1;
                    else if (AGEDCAT != 4 && AGEDCAT != 3 && AGEDCAT != 2 && BWHTCAT != 9 && BWHTCAT != 8 && BWHTCAT != 7 &&
                        BWHTCAT != 6 && BWHTCAT != 5)
                    {
                        if (BWHTCAT == 4) ZCV[5] = 1;
                        else if (BWHTCAT == 3) ZCV[6] = 1;
                        else if (BWHTCAT == 2 || BWHTCAT == 1) ZCV[7] = 1;
                    }
                    // The first matching MDRG or MDC wins. MDRG "602" with MDC 5 sets only ZCV[9],
                    // and an MDC outside 5, 7, 10, 15 and 16 sets nothing here.
                    if (MDRG == "416") ZCV[8] = 1;
                    else if (MDRG == "602") ZCV[9] = 1;
                    else if (MDRG == "1711") ZCV[10] = 1;
                    else if (MDRG == "7705") ZCV[11] = 1;
                    else if (MDC == 5) ZCV[12] = 1;
                    else if (MDC == 7) ZCV[13] = 1;
                    else if (MDC == 10) ZCV[14] = 1;
                    else if (MDC == 15) ZCV[15] = 1;
                    else if (MDC == 16) ZCV[16] = 1;
                    // Positions 17 to 29 follow the CCS flags in the listed order, then 30 to 32
                    // take TRNSFER, NOPOUB04 and NOPRDAY.
                    if (CCS39) ZCV[17] = 1;
                    if (CCS52) ZCV[18] = 1;
                    if (CCS58) ZCV[19] = 1;
                    if (CCS63) ZCV[20] = 1;
                    if (CCS81) ZCV[21] = 1;
                    if (CCS82) ZCV[22] = 1;
                    if (CCS83) ZCV[23] = 1;
                    if (CCS103) ZCV[24] = 1;
                    if (CCS138) ZCV[25] = 1;
                    if (CCS151) ZCV[26] = 1;
                    if (CCS213) ZCV[27] = 1;
                    if (CCS214) ZCV[28] = 1;
                    if (CCS217) ZCV[29] = 1;
                    if (TRNSFER) ZCV[30] = 1;
                    if (NOPOUB04) ZCV[31] = 1;
                    if (NOPRDAY) ZCV[32] = 1;
                    // GPPD12 level 2 sets position 33 and level 3 sets position 34; other levels
                    // set neither.
                    if (GPPD12 == 2) ZCV[33] = 1;
                    if (GPPD12 == 3) ZCV[34] = 1;
                          
                    // Mirrors the ZCV logic into XCV, with the XCCS flags used in place of the CCS
                    // flags.
                    if (!NOPOA)
                    {
                        if (PAGECAT == 5) XCV[1] = 1;
                        else if (PAGECAT == 4) XCV[2] = 1;
                        else if (PAGECAT == 3) XCV[3] = 1;
                        else if (PAGECAT == 2) XCV[4] = 1;
                        else if (AGEDCAT != 4 && AGEDCAT != 3 && AGEDCAT != 2 && BWHTCAT != 9 && BWHTCAT != 8 && BWHTCAT != 7 &&
                            BWHTCAT != 6 && BWHTCAT != 5)
                        {
                            if (BWHTCAT == 4) XCV[5] = 1;
                            else if (BWHTCAT == 3) XCV[6] = 1;
                            else if (BWHTCAT == 2 || BWHTCAT == 1) XCV[7] = 1;
                        }
                        if (MDRG == "416") XCV[8] = 1;
                        else if (MDRG == "602") XCV[9] = 1;
                        else if (MDRG == "1711") XCV[10] = 1;
                        else if (MDRG == "7705") XCV[11] = 1;
                        else if (MDC == 5) XCV[12] = 1;
                        else if (MDC == 7) XCV[13] = 1;
                        else if (MDC == 10) XCV[14] = 1;
                        else if (MDC == 15) XCV[15] = 1;
                        else if (MDC == 16) XCV[16] = 1;
                        if (XCCS39) XCV[17] = 1;
                        if (XCCS52) XCV[18] = 1;
                        if (XCCS58) XCV[19] = 1;
                        if (XCCS63) XCV[20] = 1;
                        if (XCCS81) XCV[21] = 1;
                        if (XCCS82) XCV[22] = 1;
                        if (XCCS83) XCV[23] = 1;
                        if (XCCS103) XCV[24] = 1;
                        if (XCCS138) XCV[25] = 1;
                        if (XCCS151) XCV[26] = 1;
                        if (XCCS213) XCV[27] = 1;
                        if (XCCS214) XCV[28] = 1;
                        if (XCCS217) XCV[29] = 1;
                        if (TRNSFER) XCV[30] = 1;
                        if (NOPOUB04) XCV[31] = 1;
                        if (NOPRDAY) XCV[32] = 1;
                        if (GPPD12 == 2) XCV[33] = 1;
                        if (GPPD12 == 3) XCV[34] = 1;
                    }
                    break;
               
            }
        }
    }
}
