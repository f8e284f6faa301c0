/*
 * Builds one risk-adjustment covariate vector per discharge for one indicator number, and hands
 * each vector, with its discharge key, to CalculateDischargeExpected. The constructor loads the
 * module's ra_formats rows into dtRA, keyed by indicator number, format name and key value.
 * PSISetModule then deletes that indicator's discharge_expected rows and streams every discharge
 * whose indicator column is not null. For each row it resets ZCV and XCV, sets positions from dtRA
 * lookups on sex, age category, MDRG and MDC, and lets IndicatorSpecific add hard-coded positions
 * before QI and P1 are set. Per-row values travel between the two methods only through instance
 * fields, so IndicatorSpecific is meaningful only inside that loop, after the row has been read;
 * XCV is filled only when NOPOA is false.
 */
using System;
using System.Linq;
using CPHRE.DataApplicationBlock;
using System.Data;
using System.Data.SqlClient;
using QUALANIX;

namespace RARates
{
    /// <summary>
    /// One instance serves one module. module, conn, query, dtRA, ZCV, XCV, Z, X, the category
    /// fields and the other unqualified names used below are not declared in this class, so they
    /// are inherited from QIRARates. PSISetModule can be called again with another indicator number
    /// on the same instance. Each call reallocates ZCV and XCV, re-reads the discharges and reuses
    /// the dtRA loaded once by the constructor.
    /// </summary>
    class PSIIndicatorRA:QIRARates
    {
        // define variables
        bool HTN_C = false;
        /// <summary>
        /// Comorbidity flags of the current discharge, overwritten on every row from the ra_flags
        /// columns. The query wraps each column in IsNull(..., 0), so a discharge with no ra_flags
        /// row reads every flag as false. The fields are private, so in this program only
        /// IndicatorSpecific reads them, and each indicator case in its first switch uses its own
        /// subset.
        /// </summary>
        bool CHF = false;
        bool NEURO = false;
        bool HYPOTHY = false;
        bool RENLFAIL = false;
        bool OBESE = false;
        bool ANEMDEF = false;
        bool CHRNLUNG = false;
        bool DM = false;
        bool DMCX = false;
        bool AIDS = false;
        bool WGHTLOSS = false;
        bool DRUG = false;
        bool PSYCH = false;
        bool DEPRESS = false;
        bool PULMCIRC = false;
        bool PERIVASC = false;
        bool PARA = false;
        bool LIVER = false;
        bool METS = false;
        bool BLDLOSS = false;
        bool TUMOR = false;
        bool VALVE = false;
        bool ARTH = false;
        bool ALCOHOL = false;
        bool LYMPH = false;

        /// <summary>
        /// X-prefixed counterparts read from the ra_xflags columns, also IsNull'd to 0, and
        /// assigned only when NOPOA is false. On NOPOA rows they keep the previous discharge's
        /// values. Nothing reads them on those rows, because the second switch in
        /// IndicatorSpecific, their only reader, is skipped whenever NOPOA is true.
        /// </summary>
        bool XHTN_C = false;
        bool XCHF = false;
        bool XNEURO = false;
        bool XHYPOTHY = false;
        bool XRENLFAIL = false;
        bool XOBESE = false;
        bool XANEMDEF = false;
        bool XCHRNLUNG = false;
        bool XDM = false;
        bool XDMCX = false;
        bool XAIDS = false;
        bool XWGHTLOSS = false;
        bool XDRUG = false;
        bool XPSYCH = false;
        bool XDEPRESS = false;
        bool XPULMCIRC = false;
        bool XPERIVASC = false;
        bool XPARA = false;
        bool XLIVER = false;
        bool XMETS = false;
        bool XBLDLOSS = false;
        bool XTUMOR = false;
        bool XVALVE = false;
        bool XARTH = false;
        bool XALCOHOL = false;
        bool XLYMPH = false;
        
        /// <summary>
        /// mod selects both the module's folder and its ra_formats rows. The order is fixed:
        /// folders, connection, ClearModWorkFiles, then the format load. ClearModWorkFiles has
        /// therefore already run even when the load below throws. The load must finish before any
        /// PSISetModule call, because every per-row lookup uses dtRA and its primary key.
        /// </summary>
        public PSIIndicatorRA(string mod)
        {
            // module is assigned first because both folder paths and the ra_formats query are
            // built from it.
            this.module = mod;
            // Plain string concatenation, so raFolder must already end in a backslash: with
            // raFolder D:\RA\ and module PSI this yields D:\RA\PSI\, and the work folder becomes
            // D:\RA\PSI\work\.
            this.raDefFolder = raFolder + module + "\\";
            // The work folder sits inside the definition folder; both are set before
            // ClearModWorkFiles is called.
            this.raWorkFolder = raFolder + module + "\\work\\";

            // The connection string comes from global.ExtractStringFromSS applied to
            // global.dbSecureConnString. The connection object is only created here; PSISetModule
            // later opens it explicitly for its data reader.
            conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
            ClearModWorkFiles();

            // The module is bound as the @module parameter. The select returns the rows of every
            // indicator in the module, so each later lookup must include the indicator number as
            // the first key part.
            query = "Select * from ra_formats where module = @module";
            try
            {
                // Tables[0] is the single result set of the select. A module with no ra_formats
                // rows gives an empty table, which passes here but makes every Find in
                // PSISetModule return null, so the first SEXCAT lookup throws.
                dtRA = SqlHelper.ExecuteDataset(conn, CommandType.Text, query, new SqlParameter("@module", module)).Tables[0];
            }
            catch (SqlException dbEx)
            {
                // Only SqlException is wrapped, with the database error kept as the inner
                // exception; any other exception propagates unchanged.
                throw new Exception("getting PSI formats ", dbEx);
            }
            // The three-column key is what lets Rows.Find take object[3] { indicator number,
            // format name, key value }, as every lookup in PSISetModule does. Without a primary
            // key, Find throws. Duplicate triples in ra_formats make this assignment throw, so
            // each (indicator_number, format, key_value) must be unique per module.
            dtRA.PrimaryKey = new DataColumn[3] { dtRA.Columns["indicator_number"], dtRA.Columns["format"], dtRA.Columns["key_value"] };
        }

        /// <summary>
        /// Runs the whole pass for indicator N: delete the old expected rows, read all qualifying
        /// discharges, build ZCV and XCV per row, and call CalculateDischargeExpected once per row.
        /// ZLen and XLen are the highest covariate positions the vectors can hold. They must cover
        /// every ra_value in dtRA and every position IndicatorSpecific writes for N, for example at
        /// least 125 for indicator 3, 108 for 12 and 87 for 4 and 42 to 46. Otherwise the loop
        /// throws IndexOutOfRangeException.
        /// </summary>
        public void PSISetModule(int N, string PS, int ZLen, int XLen)
        {
            // IndicatorSpecific switches on indicator_number, not on N, so this field must hold N
            // for the whole loop; PSISetModule's own checks further down use N.
            indicator_number = N;
            // Removes this module's and indicator's previously stored expected rows, so the pass
            // starts with none for this indicator. The join maps module and indicator number to
            // indicator_id. module is bound as @module, while the number is appended as text,
            // giving for example indicator_number = 4.
            query = "Delete discharge_expected From discharge_expected disxp " +
                " Join indicators indic on indic.id = disxp.indicator_id " +
                " Where indic.module = @module And " +
                " indic.indicator_number = " + indicator_number;
            try
            {
                // Runs on conn before the explicit Open further down. The delete completes before
                // the discharge query starts, so no row of this pass is processed while old
                // expected rows for the indicator still exist.
                SqlHelper.ExecuteNonQuery(conn, CommandType.Text, query, new SqlParameter("@module", module));
            }
            catch (SqlException dbEx)
            {
                // The message ends with the number appended to the literal, so N = 4 yields text
                // ending in PSI4.
                throw new Exception("PSICalcRARates.PSISetModule; Deleting discharge_expected for PSI" + indicator_number, dbEx);
            }
            // Z and X are kept on the instance because the per-row reset loops use them as their
            // upper bounds.
            Z = ZLen;
            X = XLen;
            // Each array has length Z + 1 and covariates are numbered from 1. Slot 0 is never
            // reset or written in this class: a ra_value of 3 sets ZCV[3], and the lookup guards
            // skip values of 0 or below.
            ZCV = new double[Z + 1];
            // double? lets an entry be null. Every row sets all entries to null when NOPOA is true
            // and to 0 otherwise, so CalculateDischargeExpected sees an all-null XCV for NOPOA
            // rows and a 0/1 vector for the others.
            XCV = new double?[X + 1];
            // indicator becomes a column name in the query below: module PSI with N 4 gives PSI4.
            // The select then reads PSI4 as QIValue and PSI4_pal as QValue, and keeps only rows
            // where PSI4 is not null.
            indicator = module + indicator_number;
            // Prefixes a zero before keeping the last two characters: 4 gives 04, and 12 gives
            // 012, which becomes 12.
            fInd = "0" + indicator_number;
            // Always keeps exactly two characters, so a number of three or more digits keeps only
            // its last two: 100 gives 0100 and then 00.
            fInd = fInd.Substring(fInd.Length - 2, 2);
            // Clears the hospital and key values, so nothing from an earlier call remains before
            // the first row of this pass is read.
            HOSPID = "";
            KEY = "";

            // A discharge with no age-category match is dropped by the join on lookup_age, as in
            // the IQI and PDI modules, because POPCAT must parse as a number further down.
            query = "Select dm.row_number as [KEY], " +
                " dm.HOSPID, " +
                " lka.age_cat_id as POPCAT, " + "lka.age_cat_id as AGECAT, " +
                " sex as SEXCAT, " +
                " Case IsNull(dm.payer, 0) when null Then 6 " + 
                "    When 0 Then 6" +
                "    Else dm.payer End as PAYCAT, " +
                " Case IsNull(dm.race, 0) when null Then 6" +
                "    when 0 Then 6 " +
                "   Else dm.race End as RACECAT, ";

            // QIValue is the indicator column, QValue its _pal companion, and DISCWT the constant
            // 1. NOPOA is 1 when no_poa is null. TRNSFER is 1 when asource is 2 or point_of_origin
            // is 4. NOPOUB04 is 1 when asource is nonzero and point_of_origin is 0, so asource 2
            // with point_of_origin 0 sets both. NOPRDAY is 1 unless some procedure row has a
            // non-null prday of 0 or more, so a discharge with no procedures, or only null days,
            // gets 1. RUPTURED is 1 when a RUPTURED matching set exists, and a null MDC reads 0.
            query = query + indicator + " as QIValue, " + indicator + "_pal as QValue, " +
                " apr_drg as APRDRG, RISKMORT, XRISKMORT,  1 as DISCWT, " +
                " IsNull(no_poa,  1) as NOPOA, " +
                " MDRG, " +
                " Case " +
                "    when (asource = 2 Or point_of_origin = 4) then 1" +
                "    Else 0 End As TRNSFER, " +
                " Case " +
                "    when asource != 0 And point_of_origin = 0 then 1" +
                "    Else 0 End As NOPOUB04, " +
                " IsNull(dm.MDC, 0) as MDC, dm.mdrg, " +
                " Case when (select count(dspr.prday) from discharge_procedures dspr Where dspr.row_number = dm.row_number " +
                " And prday is not null and prday >= 0) > 0 Then 0 else 1 End As NOPRDAY, " +
                " Case When (select count(*) from discharge_matching_sets dms Where dms.row_number = dm.row_number " +
                " And set_name = 'RUPTURED') > 0 Then 1 else 0 End As RUPTURED, ";

            // Each flag is wrapped in IsNull(..., 0) because ra_flags and ra_xflags are left
            // joined, so a discharge missing from either table still appears, with those flags 0.
            // The where clause drops discharges whose indicator column is null. Rows arrive
            // ordered by HOSPID and then row_number, so one hospital's discharges come together in
            // key order.
            query = query + " IsNull(raf.CHF, 0) AS CHF, " +
                " IsNull(raf.NEURO, 0) AS NEURO," +
                " IsNull(raf.CHRNLUNG, 0) AS CHRNLUNG, " + 
                " IsNull(raf.HYPOTHY, 0) AS HYPOTHY, " +
                " IsNull(raf.RENLFAIL, 0) AS RENLFAIL, " +
                " IsNull(raf.OBESE, 0) AS OBESE, " +
                " IsNull(raf.ANEMDEF, 0) AS ANEMDEF, " +
                " IsNull(raf.DM, 0) AS DM, "+
                " IsNull(raf.DMCX, 0) AS DMCX, " +
                " IsNull(raf.AIDS, 0) AS AIDS, " +
                " IsNull(raf.WGHTLOSS, 0) AS WGHTLOSS, " +
                " IsNull(raf.DRUG, 0) AS DRUG, " +
                " IsNull(raf.PSYCH, 0) AS PSYCH, " +
                " IsNull(raf.DEPRESS, 0) AS DEPRESS, " +
                " IsNull(raf.PULMCIRC, 0) AS PULMCIRC, " +
                " IsNull(raf.PERIVASC, 0) AS PERIVASC, " +
                " IsNull(raf.PARA, 0) AS PARA, " +
                " IsNull(raf.LIVER, 0) AS LIVER, "+
                " IsNull(raf.METS, 0) AS METS, " +
                " IsNull(raf.LYMPH, 0) AS LYMPH, " +
                " IsNull(raf.ALCOHOL, 0) AS ALCOHOL, " +
                " IsNull(raf.TUMOR, 0) AS TUMOR, " +
                " IsNull(raf.VALVE, 0) AS VALVE, " +
                " IsNull(raf.ARTH, 0) AS ARTH, " +
                " IsNull(raf.BLDLOSS, 0) AS BLDLOSS, " +
                " IsNull(raf.HTN_C, 0) AS HTN_C, " +
                " IsNull(rafx.CHF, 0) AS XCHF, " + 
                " IsNull(rafx.NEURO, 0) AS XNEURO, " +
                " IsNull(rafx.CHRNLUNG, 0) AS XCHRNLUNG, " + 
                " IsNull(rafx.HYPOTHY, 0) AS XHYPOTHY, " +
                " IsNull(rafx.RENLFAIL, 0) AS XRENLFAIL, " +
                " IsNull(rafx.OBESE, 0) AS XOBESE, " +
                " IsNull(rafx.ANEMDEF, 0) AS XANEMDEF, " +
                " IsNull(rafx.DM, 0) AS XDM, " +
                " IsNull(rafx.DMCX, 0) AS XDMCX, " +
                " IsNull(rafx.AIDS, 0) AS XAIDS, " +
                " IsNull(rafx.WGHTLOSS, 0) AS XWGHTLOSS, " +
                " IsNull(rafx.DRUG, 0) AS XDRUG, " +
                " IsNull(rafx.PSYCH, 0) AS XPSYCH, " +
                " IsNull(rafx.DEPRESS, 0) AS XDEPRESS, " +
                " IsNull(rafx.PULMCIRC, 0) AS XPULMCIRC, " +
                " IsNull(rafx.PERIVASC, 0) AS XPERIVASC, " +
                " IsNull(rafx.PARA, 0) AS XPARA, " +
                " IsNull(rafx.LIVER, 0) AS XLIVER, " +
                " IsNull(rafx.METS, 0) AS XMETS, " +
                " IsNull(rafx.LYMPH, 0) AS XLYMPH, " +
                " IsNull(rafx.ALCOHOL, 0) AS XALCOHOL, " +
                " IsNull(rafx.TUMOR, 0) AS XTUMOR, " +
                " IsNull(rafx.VALVE, 0) AS XVALVE, " +
                " IsNull(rafx.ARTH, 0) AS XARTH, " +
                " IsNull(rafx.BLDLOSS, 0) AS XBLDLOSS, " +
                " IsNull(rafx.HTN_C, 0) AS XHTN_C "+
                " From discharge_main dm " +
                " Join lookup_age lka On dm.age = lka.age " +
                " Left Join ra_flags raf ON dm.row_number = raf.row_number " +
                " Left Join ra_xflags rafx ON dm.row_number = rafx.row_number " +
                " Where " + indicator + " is not null " +
                " Order By dm.HOSPID, dm.row_number";

            // The command needs no parameters, because @module appears only in the delete, not in
            // this select.
            cmdInd = new SqlCommand(query, conn);
            // The timeout comes from QUALANIX.global.options.QueryFlagTimeout, not the provider
            // default, since this select joins and runs subqueries across every discharge of the
            // module.
            cmdInd.CommandTimeout = QUALANIX.global.options.QueryFlagTimeout;
            rdrInd = null;

            // Opened by hand because the data reader needs the connection open for the whole loop.
            // It is closed after the last row, or in the catch below when ExecuteReader throws a
            // SqlException.
            conn.Open();
            try
            {
                rdrInd = cmdInd.ExecuteReader();
            }
            catch (SqlException dbEx)
            {
                // Closes before rethrowing, so a failing query does not leave the connection open;
                // conn.Open on the next call would otherwise throw, since the connection is
                // already open.
                conn.Close();
                throw new Exception("PSICalcRARates.PSISetModule, Get PSIs", dbEx);
            }
            // One pass per discharge. Per-row values go into instance fields rather than locals,
            // because IndicatorSpecific reads them from there, and CalculateDischargeExpected is
            // called with only KEY as its argument.
            while (rdrInd.Read())
            {
                // The arrays are reused across rows, so positions 1 to Z are zeroed first; without
                // this, a position set for one discharge would stay 1 for every later discharge.
                for (int i = 1; i <= Z; i++) ZCV[i] = 0;
                // Read before the XCV reset, because the reset depends on it. The cast needs a bit
                // column; IsNull(no_poa, 1) has already turned a null into 1, that is true.
                NOPOA = (bool)rdrInd["NOPOA"];
                // For a NOPOA row every XCV entry becomes null, and the X-side blocks below are
                // skipped, so the whole vector stays null. For other rows the entries start at 0,
                // and the same rules as for ZCV turn some of them to 1.
                for (int i = 1; i <= X; i++)
                {
                    XCV[i] = null;
                    if (NOPOA == false)
                        XCV[i] = 0;
                }
                // KEY is the discharge row_number as text; it is the argument later passed to
                // CalculateDischargeExpected for this row.
                KEY = rdrInd["KEY"].ToString();
                HOSPID = rdrInd["HOSPID"].ToString();
                // POPCAT and AGECAT both come from lookup_age.age_cat_id. POPCAT is parsed to int,
                // because the dtRA lookup and the hard-coded age chains compare it as a number;
                // AGECAT is kept as text.
                POPCAT = Int32.Parse(rdrInd["POPCAT"].ToString());
                AGECAT = rdrInd["AGECAT"].ToString();
                // Int32.Parse works on the text form: a null sex becomes an empty string through
                // ToString and raises FormatException.
                SEXCAT = Int32.Parse(rdrInd["SEXCAT"].ToString());
                // The query maps both null and 0 to 6 for payer and race. IsNull turns null into
                // 0, and the 0 branch returns 6, so payer 3 stays 3 while a null or 0 payer
                // becomes 6.
                PAYCAT = Int32.Parse(rdrInd["PAYCAT"].ToString());
                RACECAT = Int32.Parse(rdrInd["RACECAT"].ToString());
                // Boolean.Parse accepts only True or False text, which is how a bit value prints,
                // so the indicator column must be a bit. The where clause has already excluded
                // nulls.
                QIValue = Boolean.Parse(rdrInd["QIValue"].ToString());
                // QValue is kept as text: empty when the _pal column is null, otherwise 1 or 0. It
                // becomes P1 unless the indicator number overrides it further down.
                if (rdrInd["QValue"] == DBNull.Value)
                    QValue = "";
                else
                    QValue = Boolean.Parse(rdrInd["QValue"].ToString()) ? "1" : "0";
                rdrInd["APRDRG"].ToString();
                rdrInd["RISKMORT"].ToString();
                rdrInd["XRISKMORT"].ToString();
                // The query selects the literal 1 as DISCWT, so this always yields 1.0.
                DISCWT = double.Parse(rdrInd["DISCWT"].ToString());
                // The CASE expressions return 0 or 1, so comparing their text with "1" gives the
                // flag; any other text reads as false.
                TRNSFER = (rdrInd["TRNSFER"].ToString().Equals("1")) ? true : false;
                NOPOUB04 = (rdrInd["NOPOUB04"].ToString().Equals("1")) ? true : false;
                RUPTURED = (rdrInd["RUPTURED"].ToString().Equals("1")) ? true : false;
                // MDC was IsNull'd to 0 in the query, so a missing code parses as 0. MDRG stays
                // text, because both dtRA and the hard-coded chains compare it as a string such as
                // "503".
                MDC = Int32.Parse(rdrInd["MDC"].ToString());
                MDRG = rdrInd["MDRG"].ToString();
                NOPRDAY = (rdrInd["NOPRDAY"].ToString().Equals("1")) ? true : false;

                // check out bools
                HTN_C = (bool)rdrInd["HTN_C"];
                // Direct casts, so each flag column must come back as a bit, which
                // IsNull(bitcolumn, 0) preserves; any other column type would make the cast throw
                // InvalidCastException.
                CHF = (bool)rdrInd["CHF"];
                NEURO = (bool)rdrInd["NEURO"];
                CHRNLUNG = (bool)rdrInd["CHRNLUNG"];
                HYPOTHY = (bool)rdrInd["HYPOTHY"];
                RENLFAIL = (bool)rdrInd["RENLFAIL"];
                OBESE = (bool)rdrInd["OBESE"];
                ANEMDEF = (bool)rdrInd["ANEMDEF"];
                DM = (bool)rdrInd["DM"];
                DMCX = (bool)rdrInd["DMCX"];
                AIDS = (bool)rdrInd["AIDS"];
                WGHTLOSS = (bool)rdrInd["WGHTLOSS"];
                DRUG = (bool)rdrInd["DRUG"];
                PSYCH = (bool)rdrInd["PSYCH"];
                DEPRESS = (bool)rdrInd["DEPRESS"];
                PULMCIRC = (bool)rdrInd["PULMCIRC"];
                PERIVASC = (bool)rdrInd["PERIVASC"];
                PARA = (bool)rdrInd["PARA"];
                LIVER = (bool)rdrInd["LIVER"];
                METS = (bool)rdrInd["METS"];
                BLDLOSS = (bool)rdrInd["BLDLOSS"];
                TUMOR = (bool)rdrInd["TUMOR"];
                VALVE = (bool)rdrInd["VALVE"];
                ARTH = (bool)rdrInd["ARTH"];
                ALCOHOL = (bool)rdrInd["ALCOHOL"];
                LYMPH = (bool)rdrInd["LYMPH"];
                // The X flags are read only when NOPOA is false, the only rows whose XCV is filled
                // and the only rows on which the second switch reads them.
                if (NOPOA == false)
                {
                    XHTN_C = (bool)rdrInd["XHTN_C"];
                    XCHF = (bool)rdrInd["XCHF"];
                    XNEURO = (bool)rdrInd["XNEURO"];
                    XCHRNLUNG = (bool)rdrInd["XCHRNLUNG"];
                    XHYPOTHY = (bool)rdrInd["XHYPOTHY"];
                    XRENLFAIL = (bool)rdrInd["XRENLFAIL"];
                    XOBESE = (bool)rdrInd["XOBESE"];
                    XANEMDEF = (bool)rdrInd["XANEMDEF"];
                    XDM = (bool)rdrInd["XDM"];
                    XDMCX = (bool)rdrInd["XDMCX"];
                    XAIDS = (bool)rdrInd["XAIDS"];
                    XWGHTLOSS = (bool)rdrInd["XWGHTLOSS"];
                    XDRUG = (bool)rdrInd["XDRUG"];
                    XPSYCH = (bool)rdrInd["XPSYCH"];
                    XDEPRESS = (bool)rdrInd["XDEPRESS"];
                    XPULMCIRC = (bool)rdrInd["XPULMCIRC"];
                    XPERIVASC = (bool)rdrInd["XPERIVASC"];
                    XPARA = (bool)rdrInd["XPARA"];
                    XLIVER = (bool)rdrInd["XLIVER"];
                    XMETS = (bool)rdrInd["XMETS"];
                    XBLDLOSS = (bool)rdrInd["XBLDLOSS"];
                    XTUMOR = (bool)rdrInd["XTUMOR"];
                    XVALVE = (bool)rdrInd["XVALVE"];
                    XARTH = (bool)rdrInd["XARTH"];
                    XALCOHOL = (bool)rdrInd["XALCOHOL"];
                    XLYMPH = (bool)rdrInd["XLYMPH"];
                }

                // SIDX is this sex's covariate position in ra_formats, found with key (N, SEXCAT,
                // sex value). Unlike the lookups below, there is no OTHER fallback, so every sex
                // value in the data needs a row for every indicator processed; otherwise indexing
                // the null result throws NullReferenceException.
                SIDX = Int32.Parse(dtRA.Rows.Find(new object[3] { N, "SEXCAT", SEXCAT })["ra_value"].ToString());

                // Age positions come from the POPCAT format. An age category with no row of its
                // own takes the OTHER row's ra_value. If OTHER is also missing, the second Find
                // returns null and the indexer throws.
                drRA = dtRA.Rows.Find(new object[3] { N, "POPCAT", POPCAT });

                if (drRA != null)
                    AIDX = Int32.Parse(drRA["ra_value"].ToString());
                else
                    AIDX = Int32.Parse(dtRA.Rows.Find(new object[3] { N, "POPCAT", "OTHER" })["ra_value"].ToString());

                DIDX = 0; //First set to a default value incase not found
                // MDRG is looked up the same way, with OTHER as fallback. An ra_value of -1 here
                // has a special meaning for the flag step below: the MDC position is used instead
                // of an MDRG position.
                drRA = dtRA.Rows.Find(new object[3] { N, "MDRG", MDRG });
                if (drRA != null)
                    DIDX = Int32.Parse(drRA["ra_value"].ToString());
                else
                    DIDX = Int32.Parse(dtRA.Rows.Find(new object[3] { N, "MDRG", "OTHER" })["ra_value"].ToString());

                // MDIX starts at 0 and is then taken from the MDC row or from MDC OTHER. MDC is
                // looked up on every row, but its position is applied only when DIDX is -1.
                MIDX = 0;
                drRA = dtRA.Rows.Find(new object[3] { N, "MDC", MDC });
                if ((drRA != null))
                    MIDX = Int32.Parse(drRA["ra_value"].ToString());
                else
                    MIDX = Int32.Parse(dtRA.Rows.Find(new object[3] { N, "MDC", "OTHER" })["ra_value"].ToString());

                // set the flag fields

                if (SIDX > 0) ZCV[SIDX] = 1;
                // Each positive index sets its position to 1. Two indices may point at the same
                // position, and setting it twice changes nothing. Example: SIDX 1, AIDX 5 and DIDX
                // 20 set ZCV[1], ZCV[5] and ZCV[20], while an index of 0 or below sets nothing.
                if (AIDX > 0) ZCV[AIDX] = 1;
                if (DIDX > 0) ZCV[DIDX] = 1;
                // MIDX counts only when the MDRG row yielded -1: DIDX -1 with MIDX 58 sets
                // ZCV[58], but with DIDX 20 MIDX is ignored even though it is positive.
                if (DIDX == -1 && MIDX > 0) ZCV[MIDX] = 1;
                // The same positions go into XCV only when it was initialised to zeros. For NOPOA
                // rows it stays entirely null rather than a mix of nulls and ones.
                if (NOPOA == false)
                {
                    if (SIDX > 0) XCV[SIDX] = 1;
                    if (AIDX > 0) XCV[AIDX] = 1;
                    if (DIDX > 0) XCV[DIDX] = 1;
                    if (DIDX == -1 && MIDX > 0) XCV[MIDX] = 1;
                }

                // do individual Indicator Stuff
                IndicatorSpecific();

                // IndicatorSpecific has already run at this point, after the table-driven
                // positions, so it only adds further ones on top of them; apart from indicator 8's
                // random position, neither step clears what the other set. QI is the indicator
                // flag as text, 1 or 0.
                QI = (bool)QIValue ? "1" : "0";
                // P1 starts as the QValue text: 1, 0, or empty when the _pal column was null.
                P1 = QValue;
                // For indicator numbers 2, 4 and 42 to 46, P1 ignores QValue and depends only on
                // NOPOA: 0 when NOPOA is false, empty when it is true. For example, N 4 with
                // QValue 1 and NOPOA false gives P1 0, while N 3 with the same row keeps 1.
                if (N == 2)
                {
                    if (NOPOA == false)
                        P1 = "0";
                    else
                        P1 = "";
                }
                if (N == 4)
                {
                    if (NOPOA == false)
                        P1 = "0";
                    else
                        P1 = "";
                }
                // These blocks have no braces, but each else binds to the nearest if, so they
                // behave exactly like the braced blocks for 2 and 4.
                if (N == 42)
                    if (NOPOA == false)
                        P1 = "0";
                    else
                        P1 = "";
                if (N == 43)
                    if (NOPOA == false)
                        P1 = "0";
                    else
                        P1 = "";
                if (N == 44)
                    if (NOPOA == false)
                        P1 = "0";
                    else
                        P1 = "";
                if (N == 45)
                    if (NOPOA == false)
                        P1 = "0";
                    else
                        P1 = "";
                if (N == 46)
                    if (NOPOA == false)
                        P1 = "0";
                    else
                        P1 = "";

                // Calculate Discharge Expected and rspred for each indicator

                CalculateDischargeExpected(KEY);

            } // repeat for each admission
            // Closes the connection only on the normal path after the last row, so the next
            // PSISetModule call, which opens it again, does not find it already open.
            conn.Close();
        }

        /// <summary>
        /// Adds indicator-specific ones to ZCV and, when NOPOA is false, to XCV, using the current
        /// row's fields. Most cases share one shape: sex 2 at position 1, an else-if chain on
        /// POPCAT choosing one age position, an else-if chain on MDRG that falls back to MDC, and
        /// then independent flags. Only the first matching branch of a chain counts, so a listed
        /// MDRG always wins over its MDC. An indicator number with no case sets nothing here.
        /// </summary>
        void IndicatorSpecific()
        {

            // Switches on indicator_number, which PSISetModule has set. This first switch reads
            // only the plain flags and writes only ZCV.
            switch (indicator_number)
            {
                // Uses positions 1 to 23. Sex takes 1 and eight age positions take 2 to 9, with
                // POPCAT 7 to 12 sharing 4 and POPCAT 13 having none. Four MDRG values take 10 to
                // 13, with MDC 19 as the fallback at 14. Transfer and NOPRDAY take 15 and 16, and
                // seven comorbidities take 17 to 23.
                case 2:
                    // PSI_2
                    if (SEXCAT == 2) ZCV[1] = 1;
                    // POPCAT 9 sets position 4 and POPCAT 18 sets 9. POPCAT 13 matches the empty
                    // branch, and a category outside 5 to 18 matches no branch; both set nothing.
                    if (POPCAT == 5) ZCV[2] = 1;
                    else
                    if (POPCAT == 6) ZCV[3] = 1;
                    else
                    if (POPCAT == 7 || POPCAT == 8 || POPCAT == 9 || POPCAT == 10 || POPCAT == 11 || POPCAT == 12) ZCV[4] = 1;
                    else
                    if (POPCAT == 13) { }
                    else
                    if (POPCAT == 14) ZCV[5] = 1;
                    else
                    if (POPCAT == 15) ZCV[6] = 1;
                    else
                    if (POPCAT == 16) ZCV[7] = 1;
                    else
                    if (POPCAT == 17) ZCV[8] = 1;
                    else
                    if (POPCAT == 18) ZCV[9] = 1;
                    // A separate statement, independent of the age chain. MDRG 533 sets 11; an
                    // unlisted MDRG with MDC 19 sets 14; any other MDC sets nothing, because the
                    // final else is empty.
                    if (MDRG == "413") ZCV[10] = 1;
                    else
                    if (MDRG == "533") ZCV[11] = 1;
                    else
                    if (MDRG == "1915") ZCV[12] = 1;
                    else
                    if (MDRG == "2019") ZCV[13] = 1;
                    else
                    if (MDC == 19) ZCV[14] = 1;
                    else
                    { }
                    // These are independent ifs, so any combination can be set: a transferred
                    // discharge with CHF and OBESE gets 15, 17 and 22.
                    if (TRNSFER == true) ZCV[15] = 1;
                    if (NOPRDAY) ZCV[16] = 1;
                    if (CHF == true) ZCV[17] = 1;
                    if (NEURO == true) ZCV[18] = 1;
                    if (CHRNLUNG == true) ZCV[19] = 1;
                    if (HYPOTHY == true) ZCV[20] = 1;
                    if (RENLFAIL == true) ZCV[21] = 1;
                    if (OBESE == true) ZCV[22] = 1;
                    if (ANEMDEF == true) ZCV[23] = 1;
                    break;
                // Writes only positions 110 to 125: NOPOUB04, NOPRDAY and fourteen comorbidities.
                // There is no sex, age or diagnosis chain here, so in this class lower positions
                // for this indicator come only from the dtRA lookups, and ZLen must be at least
                // 125.
                case 3:
                    // PSI_3
                    if (NOPOUB04) ZCV[110] = 1;
                    // NOPRDAY is 1 when the discharge has no procedure with a non-negative prday,
                    // including a discharge with no procedures at all.
                    if (NOPRDAY) ZCV[111] = 1;
                    if (HTN_C == true) ZCV[112] = 1;
                    if (NEURO == true) ZCV[113] = 1;
                    if (CHRNLUNG == true) ZCV[114] = 1;
                    if (DM == true) ZCV[115] = 1;
                    if (DMCX == true) ZCV[116] = 1;
                    if (HYPOTHY == true) ZCV[117] = 1;
                    if (RENLFAIL == true) ZCV[118] = 1;
                    if (AIDS == true) ZCV[119] = 1;
                    if (TUMOR == true) ZCV[120] = 1;
                    if (WGHTLOSS == true) ZCV[121] = 1;
                    if (ANEMDEF == true) ZCV[122] = 1;
                    if (DRUG == true) ZCV[123] = 1;
                    if (PSYCH == true) ZCV[124] = 1;
                    if (DEPRESS) ZCV[125] = 1; else { }
                    break;
                // Age positions 1 to 12, with POPCAT 11 and 12 sharing 7 and 13 having none. A
                // long MDRG chain takes 13 to 52, MDC fallbacks take 53 to 69, and 70 is the
                // catch-all when neither the MDRG nor the MDC is listed. Transfer and sixteen
                // comorbidities follow at 71 to 87.
                case 4:
                    // PSI_4
                    if (POPCAT == 5) ZCV[1] = 1;
                    else
                    if (POPCAT == 6) ZCV[2] = 1;
                    else
                    if (POPCAT == 7) ZCV[3] = 1;
                    else
                    if (POPCAT == 8) ZCV[4] = 1;
                    else
                    if (POPCAT == 9) ZCV[5] = 1;
                    else
                    if (POPCAT == 10) ZCV[6] = 1;
                    else
                    if (POPCAT == 11 || POPCAT == 12) ZCV[7] = 1;
                    else
                    if (POPCAT == 13) { }
                    else
                    if (POPCAT == 14) ZCV[8] = 1;
                    else
                    if (POPCAT == 15) ZCV[9] = 1;
                    else
                    if (POPCAT == 16) ZCV[10] = 1;
                    else
                    if (POPCAT == 17) ZCV[11] = 1;
                    else
                    if (POPCAT == 18) ZCV[12] = 1;
                    else
                    { }
                    // MDRG 503 sets 20. MDRG 807 matches an empty branch, which sets nothing and
                    // also stops the MDC fallback. An unlisted MDRG with MDC 7 sets 58, and with
                    // MDC 2, which is not listed, the last else sets 70.
                    if (MDRG == "101") ZCV[13] = 1;
                    else
                    if (MDRG == "102") ZCV[14] = 1;
                    else
                    if (MDRG == "103") ZCV[15] = 1;
                    else
                    if (MDRG == "107") ZCV[16] = 1;
                    else
                    if (MDRG == "401") ZCV[17] = 1;
                    else
                    if (MDRG == "402") ZCV[18] = 1;
                    else
                    if (MDRG == "502") ZCV[19] = 1;
                    else
                    if (MDRG == "503") ZCV[20] = 1;
                    else
                    if (MDRG == "505") ZCV[21] = 1;
                    else
                    if (MDRG == "507") ZCV[22] = 1;
                    else
                    if (MDRG == "508") ZCV[23] = 1;
                    else
                    if (MDRG == "509") ZCV[24] = 1;
                    else
                    if (MDRG == "514") ZCV[25] = 1;
                    else
                    if (MDRG == "519") ZCV[26] = 1;
                    else
                    if (MDRG == "601") ZCV[27] = 1;
                    else
                    if (MDRG == "602") ZCV[28] = 1;
                    else
                    if (MDRG == "603") ZCV[29] = 1;
                    else
                    if (MDRG == "604") ZCV[30] = 1;
                    else
                    if (MDRG == "610") ZCV[31] = 1;
                    else
                    if (MDRG == "611") ZCV[32] = 1;
                    else
                    if (MDRG == "701") ZCV[33] = 1;
                    else
                    if (MDRG == "704") ZCV[34] = 1;
                    else
                    if (MDRG == "705") ZCV[35] = 1;
                    else
                    if (MDRG == "805") ZCV[36] = 1;
                    else
                    if (MDRG == "807") { }
                    else
                    if (MDRG == "811") ZCV[37] = 1;
                    else
                    if (MDRG == "901") ZCV[38] = 1;
                    else
                    if (MDRG == "1102") ZCV[39] = 1;
                    else
                    if (MDRG == "1103") ZCV[40] = 1;
                    else
                    if (MDRG == "1104") ZCV[41] = 1;
                    else
                    if (MDRG == "1109") ZCV[42] = 1;
                    else
                    if (MDRG == "1401") ZCV[43] = 1;
                    else
                    if (MDRG == "1707") ZCV[44] = 1;
                    else
                    if (MDRG == "1708") ZCV[45] = 1;
                    else
                    if (MDRG == "1709") ZCV[46] = 1;
                    else
                    if (MDRG == "1801") ZCV[47] = 1;
                    else
                    if (MDRG == "1802") ZCV[48] = 1;
                    else
                    if (MDRG == "2104") ZCV[49] = 1;
                    else
                    if (MDRG == "2406") ZCV[50] = 1;
                    else
                    if (MDRG == "2407") ZCV[51] = 1;
                    else
                    if (MDRG == "2408") ZCV[52] = 1;
                    else
                    if (MDC == 1) ZCV[53] = 1;
                    else
                    if (MDC == 3) ZCV[54] = 1;
                    else
                    if (MDC == 4) ZCV[55] = 1;
                    else
                    if (MDC == 5) ZCV[56] = 1;
                    else
                    if (MDC == 6) ZCV[57] = 1;
                    else
                    if (MDC == 7) ZCV[58] = 1;
                    else
                    if (MDC == 8) ZCV[59] = 1;
                    else
                    if (MDC == 9) ZCV[60] = 1;
                    else
                    if (MDC == 10) ZCV[61] = 1;
                    else
                    if (MDC == 11) ZCV[62] = 1;
                    else
                    if (MDC == 12) ZCV[63] = 1;
                    else
                    if (MDC == 13) ZCV[64] = 1;
                    else
                    if (MDC == 14) ZCV[65] = 1;
                    else
                    if (MDC == 16) ZCV[66] = 1;
                    else
                    if (MDC == 17) ZCV[67] = 1;
                    else
                    if (MDC == 18) ZCV[68] = 1;
                    else
                    if (MDC == 21) ZCV[69] = 1;
                    else
                    ZCV[70] = 1;

                    // Positions 71 to 87 are the same flags, in the same order, that cases 42 to
                    // 46 write, so these indicators share that part of their vector layout.
                    if (TRNSFER) ZCV[71] = 1;
                    // Comorbidities each set their own position independently; a discharge with
                    // CHF, RENLFAIL and DEPRESS gets 72, 79 and 87.
                    if (CHF == true) ZCV[72] = 1;
                    if (PULMCIRC == true) ZCV[73] = 1;
                    if (PERIVASC == true) ZCV[74] = 1;
                    if (HTN_C == true) ZCV[75] = 1;
                    if (PARA == true) ZCV[76] = 1;
                    if (DMCX == true) ZCV[77] = 1;
                    if (HYPOTHY == true) ZCV[78] = 1;
                    if (RENLFAIL == true) ZCV[79] = 1;
                    if (LIVER == true) ZCV[80] = 1;
                    if (METS == true) ZCV[81] = 1;
                    if (WGHTLOSS == true) ZCV[82] = 1;
                    if (BLDLOSS == true) ZCV[83] = 1;
                    if (ANEMDEF == true) ZCV[84] = 1;
                    if (DRUG == true) ZCV[85] = 1;
                    if (PSYCH == true) ZCV[86] = 1;
                    if (DEPRESS) ZCV[87] = 1; else { }

                    break;
                // Writes only positions 15 to 24: NOPRDAY at 15 and nine comorbidities at 16 to
                // 24. In this class, any age, sex or diagnosis positions for this indicator come
                // from the dtRA lookups alone.
                case 6:
                    // PSI_6

                    if (NOPRDAY) ZCV[15] = 1;
                    if (HTN_C == true) ZCV[16] = 1;
                    if (NEURO == true) ZCV[17] = 1;
                    if (CHRNLUNG == true) ZCV[18] = 1;
                    if (DM == true) ZCV[19] = 1;
                    if (DMCX == true) ZCV[20] = 1;
                    if (METS == true) ZCV[21] = 1;
                    if (OBESE == true) ZCV[22] = 1;
                    if (WGHTLOSS == true) ZCV[23] = 1;
                    if (DRUG) ZCV[24] = 1; else { }
                    break;
                // No sex or age chain. MDRG values take 1 to 59 and MDC fallbacks 60 to 75, with
                // no catch-all, so an unlisted MDRG whose MDC is not listed (for example 2) sets
                // nothing. Here MDRG 807 has position 41, unlike indicators 4, 9, 11 and 13, where
                // it has none.
                case 7:
                    // PSI_7
                    if (MDRG == "101") ZCV[1] = 1;
                    else
                    if (MDRG == "102") ZCV[2] = 1;
                    else
                    if (MDRG == "103") ZCV[3] = 1;
                    else
                    if (MDRG == "114") ZCV[4] = 1;
                    else
                    if (MDRG == "118") ZCV[5] = 1;
                    else
                    if (MDRG == "128") ZCV[6] = 1;
                    else
                    if (MDRG == "401") ZCV[7] = 1;
                    else
                    if (MDRG == "402") ZCV[8] = 1;
                    else
                    if (MDRG == "404") ZCV[9] = 1;
                    else
                    if (MDRG == "408") ZCV[10] = 1;
                    else
                    if (MDRG == "409") ZCV[11] = 1;
                    else
                    if (MDRG == "410") ZCV[12] = 1;
                    else
                    if (MDRG == "416") ZCV[13] = 1;
                    else
                    if (MDRG == "502") ZCV[14] = 1;
                    else
                    if (MDRG == "503") ZCV[15] = 1;
                    else
                    if (MDRG == "504") ZCV[16] = 1;
                    else
                    if (MDRG == "507") ZCV[17] = 1;
                    else
                    if (MDRG == "508") ZCV[18] = 1;
                    else
                    if (MDRG == "509") ZCV[19] = 1;
                    else
                    if (MDRG == "511") ZCV[20] = 1;
                    else
                    if (MDRG == "514") ZCV[21] = 1;
                    else
                    if (MDRG == "520") ZCV[22] = 1;
                    else
                    if (MDRG == "522") ZCV[23] = 1;
                    else
                    if (MDRG == "524") ZCV[24] = 1;
                    else
                    if (MDRG == "531") ZCV[25] = 1;
                    else
                    if (MDRG == "601") ZCV[26] = 1;
                    else
                    if (MDRG == "602") ZCV[27] = 1;
                    else
                    if (MDRG == "604") ZCV[28] = 1;
                    else
                    if (MDRG == "611") ZCV[29] = 1;
                    else
                    if (MDRG == "613") ZCV[30] = 1;
                    else
                    if (MDRG == "615") ZCV[31] = 1;
                    else
                    if (MDRG == "619") ZCV[32] = 1;
                    else
                    if (MDRG == "620") ZCV[33] = 1;
                    else
                    if (MDRG == "621") ZCV[34] = 1;
                    else
                    if (MDRG == "701") ZCV[35] = 1;
                    else
                    if (MDRG == "705") ZCV[36] = 1;
                    else
                    if (MDRG == "708") ZCV[37] = 1;
                    else
                    if (MDRG == "710") ZCV[38] = 1;
                    else
                    if (MDRG == "711") ZCV[39] = 1;
                    else
                    if (MDRG == "805") ZCV[40] = 1;
                    else
                    if (MDRG == "807") ZCV[41] = 1;
                    else
                    if (MDRG == "832") ZCV[42] = 1;
                    else
                    if (MDRG == "901") ZCV[43] = 1;
                    else
                    if (MDRG == "910") ZCV[44] = 1;
                    else
                    if (MDRG == "1007") ZCV[45] = 1;
                    else
                    if (MDRG == "1008") ZCV[46] = 1;
                    else
                    if (MDRG == "1109") ZCV[47] = 1;
                    else
                    if (MDRG == "1110") ZCV[48] = 1;
                    else
                    if (MDRG == "1113") ZCV[49] = 1;
                    else
                    if (MDRG == "1604") ZCV[50] = 1;
                    else
                    if (MDRG == "1801") ZCV[51] = 1;
                    else
                    if (MDRG == "1802") ZCV[52] = 1;
                    else
                    if (MDRG == "1807") ZCV[53] = 1;
                    else
                    if (MDRG == "1808") ZCV[54] = 1;
                    else
                    if (MDRG == "2019") ZCV[55] = 1;
                    else
                    if (MDRG == "2104") ZCV[56] = 1;
                    else
                    if (MDRG == "2107") ZCV[57] = 1;
                    else
                    if (MDRG == "2302") ZCV[58] = 1;
                    else
                    if (MDRG == "2408") ZCV[59] = 1;
                    else
                    if (MDC == 1) ZCV[60] = 1;
                    else
                    if (MDC == 4) ZCV[61] = 1;
                    else
                    if (MDC == 5) ZCV[62] = 1;
                    else
                    if (MDC == 6) ZCV[63] = 1;
                    else
                    if (MDC == 7) ZCV[64] = 1;
                    else
                    if (MDC == 8) ZCV[65] = 1;
                    else
                    if (MDC == 9) ZCV[66] = 1;
                    else
                    if (MDC == 10) ZCV[67] = 1;
                    else
                    if (MDC == 11) ZCV[68] = 1;
                    else
                    if (MDC == 13) ZCV[69] = 1;
                    else
                    if (MDC == 16) ZCV[70] = 1;
                    else
                    if (MDC == 18) ZCV[71] = 1;
                    else
                    if (MDC == 21) ZCV[72] = 1;
                    else
                    if (MDC == 22) ZCV[73] = 1;
                    else
                    if (MDC == 23) ZCV[74] = 1;
                    else
                    if (MDC == 24) ZCV[75] = 1;

                    // Transfer, NOPOUB04 and NOPRDAY take 76 to 78, and fourteen comorbidity flags
                    // take 79 to 92; a discharge without a procedure day and with ARTH gets 78 and
                    // 87.
                    if (TRNSFER) ZCV[76] = 1;
                    if (NOPOUB04) ZCV[77] = 1;
                    if (NOPRDAY) ZCV[78] = 1;
                    if (CHF == true) ZCV[79] = 1;
                    if (VALVE == true) ZCV[80] = 1;
                    if (HTN_C == true) ZCV[81] = 1;
                    if (PARA == true) ZCV[82] = 1;
                    if (NEURO == true) ZCV[83] = 1;
                    if (CHRNLUNG == true) ZCV[84] = 1;
                    if (RENLFAIL == true) ZCV[85] = 1;
                    if (LIVER == true) ZCV[86] = 1;
                    if (ARTH == true) ZCV[87] = 1;
                    if (OBESE == true) ZCV[88] = 1;
                    if (WGHTLOSS == true) ZCV[89] = 1;
                    if (BLDLOSS == true) ZCV[90] = 1;
                    if (ANEMDEF == true) ZCV[91] = 1;
                    if (DRUG) ZCV[92] = 1; else { }
                    break;
                // Position 2 is set on every row from a draw: 1 when UNIFORM.NextDouble() returns
                // 0.5 or less, 0 otherwise. The same discharge can therefore get different vectors
                // on different runs unless the draws repeat. A 0 here also replaces a 1 that a
                // lookup put at position 2.
                case 8:
                    // PSI_8
                    ZCV[2] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                    // MDC 5 sets position 1; any other MDC leaves position 1 as the lookups set
                    // it.
                    if (MDC == 5) ZCV[1] = 1; else { }
                    break;
                // Sex at 1 and no age chain. MDRG values take 2 to 42, MDC fallbacks 43 to 59, and
                // 60 is the catch-all. Transfer is 61, NOPOUB04 62, and comorbidities 63 to 72.
                // MDRG 807 sets nothing and skips the MDC fallback.
                case 9:
                    // PSI_9
                    if (SEXCAT == 2) ZCV[1] = 1;
                    // MDRG 7702 sets 42. An unlisted MDRG with MDC 24 sets 59, and with an
                    // unlisted MDC such as 15 the final else sets 60.
                    if (MDRG == "107") ZCV[2] = 1;
                    else
                    if (MDRG == "302") ZCV[3] = 1;
                    else
                    if (MDRG == "401") ZCV[4] = 1;
                    else
                    if (MDRG == "503") ZCV[5] = 1;
                    else
                    if (MDRG == "504") ZCV[6] = 1;
                    else
                    if (MDRG == "507") ZCV[7] = 1;
                    else
                    if (MDRG == "508") ZCV[8] = 1;
                    else
                    if (MDRG == "509") ZCV[9] = 1;
                    else
                    if (MDRG == "514") ZCV[10] = 1;
                    else
                    if (MDRG == "519") ZCV[11] = 1;
                    else
                    if (MDRG == "601") ZCV[12] = 1;
                    else
                    if (MDRG == "602") ZCV[13] = 1;
                    else
                    if (MDRG == "603") ZCV[14] = 1;
                    else
                    if (MDRG == "604") ZCV[15] = 1;
                    else
                    if (MDRG == "606") ZCV[16] = 1;
                    else
                    if (MDRG == "609") ZCV[17] = 1;
                    else
                    if (MDRG == "610") ZCV[18] = 1;
                    else
                    if (MDRG == "701") ZCV[19] = 1;
                    else
                    if (MDRG == "704") ZCV[20] = 1;
                    else
                    if (MDRG == "705") ZCV[21] = 1;
                    else
                    if (MDRG == "803") ZCV[22] = 1;
                    else
                    if (MDRG == "805") ZCV[23] = 1;
                    else
                    if (MDRG == "807") { }
                    else
                    if (MDRG == "808") ZCV[24] = 1;
                    else
                    if (MDRG == "902") ZCV[25] = 1;
                    else
                    if (MDRG == "903") ZCV[26] = 1;
                    else
                    if (MDRG == "904") ZCV[27] = 1;
                    else
                    if (MDRG == "1003") ZCV[28] = 1;
                    else
                    if (MDRG == "1005") ZCV[29] = 1;
                    else
                    if (MDRG == "1101") ZCV[30] = 1;
                    else
                    if (MDRG == "1103") ZCV[31] = 1;
                    else
                    if (MDRG == "1105") ZCV[32] = 1;
                    else
                    if (MDRG == "1109") ZCV[33] = 1;
                    else
                    if (MDRG == "1204") ZCV[34] = 1;
                    else
                    if (MDRG == "1303") ZCV[35] = 1;
                    else
                    if (MDRG == "1304") ZCV[36] = 1;
                    else
                    if (MDRG == "1707") ZCV[37] = 1;
                    else
                    if (MDRG == "1801") ZCV[38] = 1;
                    else
                    if (MDRG == "1802") ZCV[39] = 1;
                    else
                    if (MDRG == "2104") ZCV[40] = 1;
                    else
                    if (MDRG == "2408") ZCV[41] = 1;
                    else
                    if (MDRG == "7702") ZCV[42] = 1;
                    else
                    if (MDC == 1) ZCV[43] = 1;
                    else
                    if (MDC == 3) ZCV[44] = 1;
                    else
                    if (MDC == 4) ZCV[45] = 1;
                    else
                    if (MDC == 5) ZCV[46] = 1;
                    else
                    if (MDC == 6) ZCV[47] = 1;
                    else
                    if (MDC == 7) ZCV[48] = 1;
                    else
                    if (MDC == 8) ZCV[49] = 1;
                    else
                    if (MDC == 9) ZCV[50] = 1;
                    else
                    if (MDC == 10) ZCV[51] = 1;
                    else
                    if (MDC == 11) ZCV[52] = 1;
                    else
                    if (MDC == 12) ZCV[53] = 1;
                    else
                    if (MDC == 13) ZCV[54] = 1;
                    else
                    if (MDC == 16) ZCV[55] = 1;
                    else
                    if (MDC == 17) ZCV[56] = 1;
                    else
                    if (MDC == 18) ZCV[57] = 1;
                    else
                    if (MDC == 21) ZCV[58] = 1;
                    else
                    if (MDC == 24) ZCV[59] = 1;
                    else
                    ZCV[60] = 1;
                    // The tail flags are independent of the diagnosis chain, so a transfer still
                    // sets 61 even when MDRG 807 set nothing above.
                    if (TRNSFER) ZCV[61] = 1;
                    if (NOPOUB04) ZCV[62] = 1;
                    if (CHF == true) ZCV[63] = 1;
                    if (VALVE == true) ZCV[64] = 1;
                    if (PERIVASC == true) ZCV[65] = 1;
                    if (HTN_C == true) ZCV[66] = 1;
                    if (DM == true) ZCV[67] = 1;
                    if (RENLFAIL == true) ZCV[68] = 1;
                    if (LIVER == true) ZCV[69] = 1;
                    if (TUMOR == true) ZCV[70] = 1;
                    if (ANEMDEF == true) ZCV[71] = 1;
                    if (DRUG) ZCV[72] = 1; else { }
                    break;
                // Coarse groups: sex at 1, POPCAT 5 to 12 all at 2, 14 to 16 at 3, 17 and 18 at 4,
                // and 13 at none. In the short diagnosis part, MDRG 503 and 508 take 5 and 6, MDRG
                // 602 sets nothing and ends the chain, MDC 4, 7 and 8 take 7 to 9, and anything
                // else 10.
                case 10:
                    // PSI_10
                    if (SEXCAT == 2) ZCV[1] = 1;
                    // Written as one branch per category, but several branches share a target:
                    // POPCAT 10 and POPCAT 5 both set 2, and POPCAT 15 sets 3.
                    if (POPCAT == 5) ZCV[2] = 1;
                    else
                    if (POPCAT == 6) ZCV[2] = 1;
                    else
                    if (POPCAT == 7) ZCV[2] = 1;
                    else
                    if (POPCAT == 8) ZCV[2] = 1;
                    else
                    if (POPCAT == 9) ZCV[2] = 1;
                    else
                    if (POPCAT == 10) ZCV[2] = 1;
                    else
                    if (POPCAT == 11 || POPCAT == 12) ZCV[2] = 1;
                    else
                    if (POPCAT == 13) { }
                    else
                    if (POPCAT == 14) ZCV[3] = 1;
                    else
                    if (POPCAT == 15) ZCV[3] = 1;
                    else
                    if (POPCAT == 16) ZCV[3] = 1;
                    else
                    if (POPCAT == 17) ZCV[4] = 1;
                    else
                    if (POPCAT == 18) ZCV[4] = 1;
                    else
                    { }
                    // MDRG 602 with MDC 4 sets nothing, because the MDRG branch matches first;
                    // another MDRG with MDC 4 sets 7, and with MDC 5 it sets 10.
                    if (MDRG == "503") ZCV[5] = 1;
                    else
                    if (MDRG == "508") ZCV[6] = 1;
                    else
                    if (MDRG == "602") { }
                    else
                    if (MDC == 4) ZCV[7] = 1;
                    else
                    if (MDC == 7) ZCV[8] = 1;
                    else
                    if (MDC == 8) ZCV[9] = 1;
                    else ZCV[10] = 1;
                    // Eight comorbidities at 11 to 18, in an order different from the other cases:
                    // VALVE, OBESE, RENLFAIL, PERIVASC, CHF, LIVER, DMCX, HTN_C.
                    if (VALVE == true) ZCV[11] = 1;
                    if (OBESE == true) ZCV[12] = 1;
                    if (RENLFAIL == true) ZCV[13] = 1;
                    if (PERIVASC == true) ZCV[14] = 1;
                    if (CHF == true) ZCV[15] = 1;
                    if (LIVER == true) ZCV[16] = 1;
                    if (DMCX == true) ZCV[17] = 1;
                    if (HTN_C == true) ZCV[18] = 1; else { }
                    break;
                // Sex at 1 and one position per age category from 5 to 18, except 13 (positions 2
                // to 14). MDRG values take 15 to 53, and MDC fallbacks 54 to 65 with 66 as the
                // catch-all. Transfer, NOPOUB04 and NOPRDAY take 67 to 69, and comorbidities 70 to
                // 86.
                case 11:
                    // PSI_11
                    if (SEXCAT == 2) ZCV[1] = 1;
                    // POPCAT 11 and 12 each get a position here (8 and 9), unlike indicators 4 and
                    // 12, where they share one.
                    if (POPCAT == 5) ZCV[2] = 1;
                    else
                    if (POPCAT == 6) ZCV[3] = 1;
                    else
                    if (POPCAT == 7) ZCV[4] = 1;
                    else
                    if (POPCAT == 8) ZCV[5] = 1;
                    else
                    if (POPCAT == 9) ZCV[6] = 1;
                    else
                    if (POPCAT == 10) ZCV[7] = 1;
                    else
                    if (POPCAT == 11) ZCV[8] = 1;
                    else
                    if (POPCAT == 12) ZCV[9] = 1;
                    else
                    if (POPCAT == 13) { }
                    else
                    if (POPCAT == 14) ZCV[10] = 1;
                    else
                    if (POPCAT == 15) ZCV[11] = 1;
                    else
                    if (POPCAT == 16) ZCV[12] = 1;
                    else
                    if (POPCAT == 17) ZCV[13] = 1;
                    else
                    if (POPCAT == 18) ZCV[14] = 1;
                    else
                    { }
                    // MDRG 807 sets nothing and blocks the MDC part, while MDRG 826 sets 37. An
                    // unlisted MDRG with MDC 12 sets 61, and with MDC 4, which this case does not
                    // list, it sets 66.
                    if (MDRG == "101") ZCV[15] = 1;
                    else
                    if (MDRG == "102") ZCV[16] = 1;
                    else
                    if (MDRG == "103") ZCV[17] = 1;
                    else
                    if (MDRG == "107") ZCV[18] = 1;
                    else
                    if (MDRG == "601") ZCV[19] = 1;
                    else
                    if (MDRG == "602") ZCV[20] = 1;
                    else
                    if (MDRG == "603") ZCV[21] = 1;
                    else
                    if (MDRG == "604") ZCV[22] = 1;
                    else
                    if (MDRG == "607") ZCV[23] = 1;
                    else
                    if (MDRG == "610") ZCV[24] = 1;
                    else
                    if (MDRG == "611") ZCV[25] = 1;
                    else
                    if (MDRG == "701") ZCV[26] = 1;
                    else
                    if (MDRG == "704") ZCV[27] = 1;
                    else
                    if (MDRG == "705") ZCV[28] = 1;
                    else
                    if (MDRG == "801") ZCV[29] = 1;
                    else
                    if (MDRG == "802") ZCV[30] = 1;
                    else
                    if (MDRG == "803") ZCV[31] = 1;
                    else
                    if (MDRG == "805") ZCV[32] = 1;
                    else
                    if (MDRG == "806") ZCV[33] = 1;
                    else
                    if (MDRG == "807") { }
                    else
                    if (MDRG == "808") ZCV[34] = 1;
                    else
                    if (MDRG == "811") ZCV[35] = 1;
                    else
                    if (MDRG == "815") ZCV[36] = 1;
                    else
                    if (MDRG == "826") ZCV[37] = 1;
                    else
                    if (MDRG == "901") ZCV[38] = 1;
                    else
                    if (MDRG == "1001") ZCV[39] = 1;
                    else
                    if (MDRG == "1003") ZCV[40] = 1;
                    else
                    if (MDRG == "1102") ZCV[41] = 1;
                    else
                    if (MDRG == "1103") ZCV[42] = 1;
                    else
                    if (MDRG == "1104") ZCV[43] = 1;
                    else
                    if (MDRG == "1201") ZCV[44] = 1;
                    else
                    if (MDRG == "1302") ZCV[45] = 1;
                    else
                    if (MDRG == "1303") ZCV[46] = 1;
                    else
                    if (MDRG == "1304") ZCV[47] = 1;
                    else
                    if (MDRG == "1707") ZCV[48] = 1;
                    else
                    if (MDRG == "1709") ZCV[49] = 1;
                    else
                    if (MDRG == "1801") ZCV[50] = 1;
                    else
                    if (MDRG == "1802") ZCV[51] = 1;
                    else
                    if (MDRG == "2104") ZCV[52] = 1;
                    else
                    if (MDRG == "7702") ZCV[53] = 1;
                    else
                    if (MDC == 1) ZCV[54] = 1;
                    else
                    if (MDC == 3) ZCV[55] = 1;
                    else
                    if (MDC == 6) ZCV[56] = 1;
                    else
                    if (MDC == 7) ZCV[57] = 1;
                    else
                    if (MDC == 8) ZCV[58] = 1;
                    else
                    if (MDC == 10) ZCV[59] = 1;
                    else
                    if (MDC == 11) ZCV[60] = 1;
                    else
                    if (MDC == 12) ZCV[61] = 1;
                    else
                    if (MDC == 13) ZCV[62] = 1;
                    else
                    if (MDC == 16) ZCV[63] = 1;
                    else
                    if (MDC == 17) ZCV[64] = 1;
                    else
                    if (MDC == 21) ZCV[65] = 1;
                    else
                    ZCV[66] = 1;

                    // Independent flags: a transferred discharge with no procedure day and DRUG
                    // set gets 67, 69 and 86.
                    if (TRNSFER) ZCV[67] = 1;
                    if (NOPOUB04) ZCV[68] = 1;
                    if (NOPRDAY) ZCV[69] = 1;
                    if (CHF == true) ZCV[70] = 1;
                    if (VALVE == true) ZCV[71] = 1;
                    if (PULMCIRC == true) ZCV[72] = 1;
                    if (HTN_C == true) ZCV[73] = 1;
                    if (PARA == true) ZCV[74] = 1;
                    if (NEURO == true) ZCV[75] = 1;
                    if (CHRNLUNG == true) ZCV[76] = 1;
                    if (DM == true) ZCV[77] = 1;
                    if (HYPOTHY == true) ZCV[78] = 1;
                    if (RENLFAIL == true) ZCV[79] = 1;
                    if (LIVER == true) ZCV[80] = 1;
                    if (METS == true) ZCV[81] = 1;
                    if (OBESE == true) ZCV[82] = 1;
                    if (WGHTLOSS == true) ZCV[83] = 1;
                    if (ANEMDEF == true) ZCV[84] = 1;
                    if (ALCOHOL == true) ZCV[85] = 1;
                    if (DRUG) ZCV[86] = 1; else { }
                    break;
                // No sex position. POPCAT 13 has no branch but reaches the empty else, like any
                // category outside 5 to 18, and 14 and 15 share 8. MDRG values take 12 to 71 and
                // MDC 72 to 84, with no catch-all. Transfer is 85, and twenty-three comorbidities
                // take 86 to 108, so ZLen must be at least 108.
                case 12:
                    // PSI_12
                    if (POPCAT == 5) ZCV[1] = 1;
                    else
                    if (POPCAT == 6) ZCV[2] = 1;
                    else
                    if (POPCAT == 7) ZCV[3] = 1;
                    else
                    if (POPCAT == 8) ZCV[4] = 1;
                    else
                    if (POPCAT == 9) ZCV[5] = 1;
                    else
                    if (POPCAT == 10) ZCV[6] = 1;
                    else
                    if (POPCAT == 11 || POPCAT == 12) ZCV[7] = 1;
                    else
                    if (POPCAT == 14 || POPCAT == 15) ZCV[8] = 1;
                    else
                    if (POPCAT == 16) ZCV[9] = 1;
                    else
                    if (POPCAT == 17) ZCV[10] = 1;
                    else
                    if (POPCAT == 18) ZCV[11] = 1;
                    else
                    { }
                    // MDRG 807 sets 42 here. An unlisted MDRG with MDC 25 sets 84, and with MDC 3,
                    // which is not listed, nothing is set.
                    if (MDRG == "101") ZCV[12] = 1;
                    else
                    if (MDRG == "102") ZCV[13] = 1;
                    else
                    if (MDRG == "103") ZCV[14] = 1;
                    else
                    if (MDRG == "104") ZCV[15] = 1;
                    else
                    if (MDRG == "105") ZCV[16] = 1;
                    else
                    if (MDRG == "107") ZCV[17] = 1;
                    else
                    if (MDRG == "108") ZCV[18] = 1;
                    else
                    if (MDRG == "401") ZCV[19] = 1;
                    else
                    if (MDRG == "402") ZCV[20] = 1;
                    else
                    if (MDRG == "502") ZCV[21] = 1;
                    else
                    if (MDRG == "503") ZCV[22] = 1;
                    else
                    if (MDRG == "505") ZCV[23] = 1;
                    else
                    if (MDRG == "507") ZCV[24] = 1;
                    else
                    if (MDRG == "508") ZCV[25] = 1;
                    else
                    if (MDRG == "509") ZCV[26] = 1;
                    else
                    if (MDRG == "511") ZCV[27] = 1;
                    else
                    if (MDRG == "514") ZCV[28] = 1;
                    else
                    if (MDRG == "519") ZCV[29] = 1;
                    else
                    if (MDRG == "601") ZCV[30] = 1;
                    else
                    if (MDRG == "602") ZCV[31] = 1;
                    else
                    if (MDRG == "603") ZCV[32] = 1;
                    else
                    if (MDRG == "604") ZCV[33] = 1;
                    else
                    if (MDRG == "611") ZCV[34] = 1;
                    else
                    if (MDRG == "701") ZCV[35] = 1;
                    else
                    if (MDRG == "705") ZCV[36] = 1;
                    else
                    if (MDRG == "801") ZCV[37] = 1;
                    else
                    if (MDRG == "802") ZCV[38] = 1;
                    else
                    if (MDRG == "804") ZCV[39] = 1;
                    else
                    if (MDRG == "805") ZCV[40] = 1;
                    else
                    if (MDRG == "806") ZCV[41] = 1;
                    else
                    if (MDRG == "807") ZCV[42] = 1;
                    else
                    if (MDRG == "808") ZCV[43] = 1;
                    else
                    if (MDRG == "811") ZCV[44] = 1;
                    else
                    if (MDRG == "815") ZCV[45] = 1;
                    else
                    if (MDRG == "1001") ZCV[46] = 1;
                    else
                    if (MDRG == "1003") ZCV[47] = 1;
                    else
                    if (MDRG == "1006") ZCV[48] = 1;
                    else
                    if (MDRG == "1101") ZCV[49] = 1;
                    else
                    if (MDRG == "1102") ZCV[50] = 1;
                    else
                    if (MDRG == "1103") ZCV[51] = 1;
                    else
                    if (MDRG == "1104") ZCV[52] = 1;
                    else
                    if (MDRG == "1107") ZCV[53] = 1;
                    else
                    if (MDRG == "1109") ZCV[54] = 1;
                    else
                    if (MDRG == "1201") ZCV[55] = 1;
                    else
                    if (MDRG == "1301") ZCV[56] = 1;
                    else
                    if (MDRG == "1302") ZCV[57] = 1;
                    else
                    if (MDRG == "1303") ZCV[58] = 1;
                    else
                    if (MDRG == "1304") ZCV[59] = 1;
                    else
                    if (MDRG == "1707") ZCV[60] = 1;
                    else
                    if (MDRG == "1708") ZCV[61] = 1;
                    else
                    if (MDRG == "1709") ZCV[62] = 1;
                    else
                    if (MDRG == "1801") ZCV[63] = 1;
                    else
                    if (MDRG == "1802") ZCV[64] = 1;
                    else
                    if (MDRG == "2104") ZCV[65] = 1;
                    else
                    if (MDRG == "2406") ZCV[66] = 1;
                    else
                    if (MDRG == "2407") ZCV[67] = 1;
                    else
                    if (MDRG == "2408") ZCV[68] = 1;
                    else
                    if (MDRG == "2501") ZCV[69] = 1;
                    else
                    if (MDRG == "7701") ZCV[70] = 1;
                    else
                    if (MDRG == "7702") ZCV[71] = 1;
                    else
                    if (MDC == 1) ZCV[72] = 1;
                    else
                    if (MDC == 4) ZCV[73] = 1;
                    else
                    if (MDC == 5) ZCV[74] = 1;
                    else
                    if (MDC == 7) ZCV[75] = 1;
                    else
                    if (MDC == 11) ZCV[76] = 1;
                    else
                    if (MDC == 12) ZCV[77] = 1;
                    else
                    if (MDC == 16) ZCV[78] = 1;
                    else
                    if (MDC == 17) ZCV[79] = 1;
                    else
                    if (MDC == 18) ZCV[80] = 1;
                    else
                    if (MDC == 21) ZCV[81] = 1;
                    else
                    if (MDC == 22) ZCV[82] = 1;
                    else
                    if (MDC == 24) ZCV[83] = 1;
                    else
                    if (MDC == 25) ZCV[84] = 1;
                    else
                    { }

                    // The largest comorbidity set in this method, twenty-three flags including
                    // AIDS, LYMPH and TUMOR, each with its own position from 86 to 108.
                    if (TRNSFER) ZCV[85] = 1;
                    if (CHF == true) ZCV[86] = 1;
                    if (VALVE == true) ZCV[87] = 1;
                    if (PULMCIRC == true) ZCV[88] = 1;
                    if (PERIVASC == true) ZCV[89] = 1;
                    if (HTN_C == true) ZCV[90] = 1;
                    if (PARA == true) ZCV[91] = 1;
                    if (NEURO == true) ZCV[92] = 1;
                    if (CHRNLUNG == true) ZCV[93] = 1;
                    if (DM == true) ZCV[94] = 1;
                    if (HYPOTHY == true) ZCV[95] = 1;
                    if (RENLFAIL == true) ZCV[96] = 1;
                    if (AIDS == true) ZCV[97] = 1;
                    if (LYMPH == true) ZCV[98] = 1;
                    if (METS == true) ZCV[99] = 1;
                    if (TUMOR == true) ZCV[100] = 1;
                    if (OBESE == true) ZCV[101] = 1;
                    if (WGHTLOSS == true) ZCV[102] = 1;
                    if (BLDLOSS == true) ZCV[103] = 1;
                    if (ANEMDEF == true) ZCV[104] = 1;
                    if (ALCOHOL == true) ZCV[105] = 1;
                    if (DRUG == true) ZCV[106] = 1;
                    if (PSYCH == true) ZCV[107] = 1;
                    if (DEPRESS) ZCV[108] = 1; else { }
                    break;
                // Sex at 1. POPCAT 5 to 8 share 2, 9 to 12 share 3, and 14 to 18 take 4 to 8. MDRG
                // 503, 505, 508, 601, 602, 806, 1003 and 1104 take 9 to 16, and 807 takes none.
                // MDC 4, 5, 7, 8 and 10 take 17 to 21, and anything else 22. Transfer is 23, and
                // comorbidities 24 to 36.
                case 13:
                    // PSI_13
                    if (SEXCAT == 2) ZCV[1] = 1;
                    // One branch per category, but POPCAT 7 and 5 both set 2, and POPCAT 11 sets
                    // 3.
                    if (POPCAT == 5) ZCV[2] = 1;
                    else
                    if (POPCAT == 6) ZCV[2] = 1;
                    else
                    if (POPCAT == 7) ZCV[2] = 1;
                    else
                    if (POPCAT == 8) ZCV[2] = 1;
                    else
                    if (POPCAT == 9) ZCV[3] = 1;
                    else
                    if (POPCAT == 10) ZCV[3] = 1;
                    else
                    if (POPCAT == 11) ZCV[3] = 1;
                    else
                    if (POPCAT == 12) ZCV[3] = 1;
                    else
                    if (POPCAT == 13) { }
                    else
                    if (POPCAT == 14) ZCV[4] = 1;
                    else
                    if (POPCAT == 15) ZCV[5] = 1;
                    else
                    if (POPCAT == 16) ZCV[6] = 1;
                    else
                    if (POPCAT == 17) ZCV[7] = 1;
                    else
                    if (POPCAT == 18) ZCV[8] = 1;
                    else
                    { }
                    // MDRG 1104 sets 16; an unlisted MDRG with MDC 8 sets 20, and with MDC 3 the
                    // final else sets 22.
                    if (MDRG == "503") ZCV[9] = 1;
                    else
                    if (MDRG == "505") ZCV[10] = 1;
                    else
                    if (MDRG == "508") ZCV[11] = 1;
                    else
                    if (MDRG == "601") ZCV[12] = 1;
                    else
                    if (MDRG == "602") ZCV[13] = 1;
                    else
                    if (MDRG == "806") ZCV[14] = 1;
                    else
                    if (MDRG == "807") { }
                    else
                    if (MDRG == "1003") ZCV[15] = 1;
                    else
                    if (MDRG == "1104") ZCV[16] = 1;
                    else
                    if (MDC == 4) ZCV[17] = 1;
                    else
                    if (MDC == 5) ZCV[18] = 1;
                    else
                    if (MDC == 7) ZCV[19] = 1;
                    else
                    if (MDC == 8) ZCV[20] = 1;
                    else
                    if (MDC == 10) ZCV[21] = 1;
                    else ZCV[22] = 1;

                    // Thirteen comorbidities follow the transfer flag; this case reads neither
                    // NOPOUB04 nor NOPRDAY.
                    if (TRNSFER == true) ZCV[23] = 1;
                    if (CHF == true) ZCV[24] = 1;
                    if (VALVE == true) ZCV[25] = 1;
                    if (PULMCIRC == true) ZCV[26] = 1;
                    if (HTN_C == true) ZCV[27] = 1;
                    if (PARA == true) ZCV[28] = 1;
                    if (CHRNLUNG == true) ZCV[29] = 1;
                    if (HYPOTHY == true) ZCV[30] = 1;
                    if (RENLFAIL == true) ZCV[31] = 1;
                    if (LIVER == true) ZCV[32] = 1;
                    if (OBESE == true) ZCV[33] = 1;
                    if (WGHTLOSS == true) ZCV[34] = 1;
                    if (ALCOHOL == true) ZCV[35] = 1;
                    if (DEPRESS) ZCV[36] = 1; else { }
                    break;
                // Writes only six comorbidity positions, 10 to 15. In this class, lower positions
                // for this indicator come only from the dtRA lookups.
                case 14:
                    // PSI_14
                    if (CHF == true) ZCV[10] = 1;
                    if (HTN_C == true) ZCV[11] = 1;
                    if (CHRNLUNG == true) ZCV[12] = 1;
                    if (OBESE == true) ZCV[13] = 1;
                    if (WGHTLOSS == true) ZCV[14] = 1;
                    if (ALCOHOL) ZCV[15] = 1; else { }
                    break;
                // Sex at 1 and only three age positions: POPCAT 5 sets 2, 6 sets 3, and 7 to 12
                // set 4. Categories 13 to 17 hit empty branches and 18 hits no branch, so none of
                // them sets anything. MDRG values take 5 to 73 (524 takes none), MDC 74 to 89 with
                // no catch-all, then transfer 90, NOPRDAY 91 and comorbidities 92 to 99.
                case 15:
                    // PSI_15
                    if (SEXCAT == 2) ZCV[1] = 1;
                    if (POPCAT == 5) ZCV[2] = 1;
                    else
                    if (POPCAT == 6) ZCV[3] = 1;
                    else
                    if (POPCAT == 7 || POPCAT == 8 || POPCAT == 9 || POPCAT == 10 || POPCAT == 11 || POPCAT == 12) ZCV[4] = 1;
                    else
                    if (POPCAT == 13) { }
                    else
                    if (POPCAT == 14) { }
                    else
                    if (POPCAT == 15) { }
                    else
                    if (POPCAT == 16) { }
                    else
                    if (POPCAT == 17) { }
                    // MDRG 1308 sets 65 and MDRG 524 sets nothing; an unlisted MDRG with MDC 10,
                    // which this case does not list, also sets nothing.
                    if (MDRG == "101") ZCV[5] = 1;
                    else
                    if (MDRG == "103") ZCV[6] = 1;
                    else
                    if (MDRG == "107") ZCV[7] = 1;
                    else
                    if (MDRG == "302") ZCV[8] = 1;
                    else
                    if (MDRG == "401") ZCV[9] = 1;
                    else
                    if (MDRG == "402") ZCV[10] = 1;
                    else
                    if (MDRG == "416") ZCV[11] = 1;
                    else
                    if (MDRG == "502") ZCV[12] = 1;
                    else
                    if (MDRG == "503") ZCV[13] = 1;
                    else
                    if (MDRG == "504") ZCV[14] = 1;
                    else
                    if (MDRG == "505") ZCV[15] = 1;
                    else
                    if (MDRG == "506") ZCV[16] = 1;
                    else
                    if (MDRG == "507") ZCV[17] = 1;
                    else
                    if (MDRG == "508") ZCV[18] = 1;
                    else
                    if (MDRG == "510") ZCV[19] = 1;
                    else
                    if (MDRG == "511") ZCV[20] = 1;
                    else
                    if (MDRG == "513") ZCV[21] = 1;
                    else
                    if (MDRG == "514") ZCV[22] = 1;
                    else
                    if (MDRG == "519") ZCV[23] = 1;
                    else
                    if (MDRG == "520") ZCV[24] = 1;
                    else
                    if (MDRG == "522") ZCV[25] = 1;
                    else
                    if (MDRG == "524") { }
                    else
                    if (MDRG == "601") ZCV[26] = 1;
                    else
                    if (MDRG == "602") ZCV[27] = 1;
                    else
                    if (MDRG == "603") ZCV[28] = 1;
                    else
                    if (MDRG == "604") ZCV[29] = 1;
                    else
                    if (MDRG == "606") ZCV[30] = 1;
                    else
                    if (MDRG == "609") ZCV[31] = 1;
                    else
                    if (MDRG == "610") ZCV[32] = 1;
                    else
                    if (MDRG == "611") ZCV[33] = 1;
                    else
                    if (MDRG == "621") ZCV[34] = 1;
                    else
                    if (MDRG == "701") ZCV[35] = 1;
                    else
                    if (MDRG == "702") ZCV[36] = 1;
                    else
                    if (MDRG == "703") ZCV[37] = 1;
                    else
                    if (MDRG == "704") ZCV[38] = 1;
                    else
                    if (MDRG == "705") ZCV[39] = 1;
                    else
                    if (MDRG == "712") ZCV[40] = 1;
                    else
                    if (MDRG == "806") ZCV[41] = 1;
                    else
                    if (MDRG == "807") ZCV[42] = 1;
                    else
                    if (MDRG == "815") ZCV[43] = 1;
                    else
                    if (MDRG == "816") ZCV[44] = 1;
                    else
                    if (MDRG == "1001") ZCV[45] = 1;
                    else
                    if (MDRG == "1003") ZCV[46] = 1;
                    else
                    if (MDRG == "1005") ZCV[47] = 1;
                    else
                    if (MDRG == "1006") ZCV[48] = 1;
                    else
                    if (MDRG == "1101") ZCV[49] = 1;
                    else
                    if (MDRG == "1102") ZCV[50] = 1;
                    else
                    if (MDRG == "1103") ZCV[51] = 1;
                    else
                    if (MDRG == "1104") ZCV[52] = 1;
                    else
                    if (MDRG == "1105") ZCV[53] = 1;
                    else
                    if (MDRG == "1107") ZCV[54] = 1;
                    else
                    if (MDRG == "1109") ZCV[55] = 1;
                    else
                    if (MDRG == "1201") ZCV[56] = 1;
                    else
                    if (MDRG == "1204") ZCV[57] = 1;
                    else
                    if (MDRG == "1301") ZCV[58] = 1;
                    else
                    if (MDRG == "1302") ZCV[59] = 1;
                    else
                    if (MDRG == "1303") ZCV[60] = 1;
                    else
                    if (MDRG == "1304") ZCV[61] = 1;
                    else
                    if (MDRG == "1305") ZCV[62] = 1;
                    else
                    if (MDRG == "1306") ZCV[63] = 1;
                    else
                    if (MDRG == "1307") ZCV[64] = 1;
                    else
                    if (MDRG == "1308") ZCV[65] = 1;
                    else
                    if (MDRG == "1707") ZCV[66] = 1;
                    else
                    if (MDRG == "1709") ZCV[67] = 1;
                    else
                    if (MDRG == "1801") ZCV[68] = 1;
                    else
                    if (MDRG == "1802") ZCV[69] = 1;
                    else
                    if (MDRG == "2104") ZCV[70] = 1;
                    else
                    if (MDRG == "2108") ZCV[71] = 1;
                    else
                    if (MDRG == "2408") ZCV[72] = 1;
                    else
                    if (MDRG == "7702") ZCV[73] = 1;
                    else
                    if (MDC == 1) ZCV[74] = 1;
                    else
                    if (MDC == 3) ZCV[75] = 1;
                    else
                    if (MDC == 4) ZCV[76] = 1;
                    else
                    if (MDC == 5) ZCV[77] = 1;
                    else
                    if (MDC == 6) ZCV[78] = 1;
                    else
                    if (MDC == 7) ZCV[79] = 1;
                    else
                    if (MDC == 8) ZCV[80] = 1;
                    else
                    if (MDC == 9) ZCV[81] = 1;
                    else
                    if (MDC == 11) ZCV[82] = 1;
                    else
                    if (MDC == 12) ZCV[83] = 1;
                    else
                    if (MDC == 13) ZCV[84] = 1;
                    else
                    if (MDC == 16) ZCV[85] = 1;
                    else
                    if (MDC == 17) ZCV[86] = 1;
                    else
                    if (MDC == 18) ZCV[87] = 1;
                    else
                    if (MDC == 21) ZCV[88] = 1;
                    else
                    if (MDC == 24) ZCV[89] = 1;
                    else
                    { }

                    // Nine comorbidities follow transfer and NOPRDAY; ANEMDEF at 99 is the highest
                    // position this case writes.
                    if (TRNSFER == true) ZCV[90] = 1;
                    if (NOPRDAY) ZCV[91] = 1;
                    if (PERIVASC == true) ZCV[92] = 1;
                    if (DM == true) ZCV[93] = 1;
                    if (DMCX == true) ZCV[94] = 1;
                    if (RENLFAIL == true) ZCV[95] = 1;
                    if (OBESE == true) ZCV[96] = 1;
                    if (WGHTLOSS == true) ZCV[97] = 1;
                    if (BLDLOSS == true) ZCV[98] = 1;
                    if (ANEMDEF) ZCV[99] = 1; else { }
                    break;


                // Cases 42 to 46 have identical bodies: transfer and sixteen comorbidities on 71
                // to 87, matching the tail of case 4. No age or diagnosis positions are set here,
                // so in this class positions below 71 come only from the lookups. They are five
                // separate copies, so an edit to one reaches neither the others nor the X blocks.
                case 42:
                    // PSI_42
                    if (TRNSFER == true) ZCV[71] = 1;
                    if (CHF == true) ZCV[72] = 1;
                    if (PULMCIRC == true) ZCV[73] = 1;
                    if (PERIVASC == true) ZCV[74] = 1;
                    if (HTN_C == true) ZCV[75] = 1;
                    if (PARA == true) ZCV[76] = 1;
                    if (DMCX == true) ZCV[77] = 1;
                    if (HYPOTHY == true) ZCV[78] = 1;
                    if (RENLFAIL == true) ZCV[79] = 1;
                    if (LIVER == true) ZCV[80] = 1;
                    if (METS == true) ZCV[81] = 1;
                    if (WGHTLOSS == true) ZCV[82] = 1;
                    if (BLDLOSS == true) ZCV[83] = 1;
                    if (ANEMDEF == true) ZCV[84] = 1;
                    if (DRUG == true) ZCV[85] = 1;
                    if (PSYCH == true) ZCV[86] = 1;
                    if (DEPRESS) ZCV[87] = 1; else { }
                    break;
                // Same body and positions as case 42: transfer at 71, comorbidities at 72 to 87.
                case 43:
                    // PSI_43
                    if (TRNSFER == true) ZCV[71] = 1;
                    if (CHF == true) ZCV[72] = 1;
                    if (PULMCIRC == true) ZCV[73] = 1;
                    if (PERIVASC == true) ZCV[74] = 1;
                    if (HTN_C == true) ZCV[75] = 1;
                    if (PARA == true) ZCV[76] = 1;
                    if (DMCX == true) ZCV[77] = 1;
                    if (HYPOTHY == true) ZCV[78] = 1;
                    if (RENLFAIL == true) ZCV[79] = 1;
                    if (LIVER == true) ZCV[80] = 1;
                    if (METS == true) ZCV[81] = 1;
                    if (WGHTLOSS == true) ZCV[82] = 1;
                    if (BLDLOSS == true) ZCV[83] = 1;
                    if (ANEMDEF == true) ZCV[84] = 1;
                    if (DRUG == true) ZCV[85] = 1;
                    if (PSYCH == true) ZCV[86] = 1;
                    if (DEPRESS) ZCV[87] = 1; else { }
                    break;
                // Same body and positions as case 42; a discharge with METS and PSYCH gets 81 and
                // 86.
                case 44:
                    // PSI_44
                    if (TRNSFER == true) ZCV[71] = 1;
                    if (CHF == true) ZCV[72] = 1;
                    if (PULMCIRC == true) ZCV[73] = 1;
                    if (PERIVASC == true) ZCV[74] = 1;
                    if (HTN_C == true) ZCV[75] = 1;
                    if (PARA == true) ZCV[76] = 1;
                    if (DMCX == true) ZCV[77] = 1;
                    if (HYPOTHY == true) ZCV[78] = 1;
                    if (RENLFAIL == true) ZCV[79] = 1;
                    if (LIVER == true) ZCV[80] = 1;
                    if (METS == true) ZCV[81] = 1;
                    if (WGHTLOSS == true) ZCV[82] = 1;
                    if (BLDLOSS == true) ZCV[83] = 1;
                    if (ANEMDEF == true) ZCV[84] = 1;
                    if (DRUG == true) ZCV[85] = 1;
                    if (PSYCH == true) ZCV[86] = 1;
                    if (DEPRESS) ZCV[87] = 1; else { }
                    break;
                // Same body and positions as case 42: transfer at 71, comorbidities at 72 to 87.
                case 45:
                    // PSI_45
                    if (TRNSFER == true) ZCV[71] = 1;
                    if (CHF == true) ZCV[72] = 1;
                    if (PULMCIRC == true) ZCV[73] = 1;
                    if (PERIVASC == true) ZCV[74] = 1;
                    if (HTN_C == true) ZCV[75] = 1;
                    if (PARA == true) ZCV[76] = 1;
                    if (DMCX == true) ZCV[77] = 1;
                    if (HYPOTHY == true) ZCV[78] = 1;
                    if (RENLFAIL == true) ZCV[79] = 1;
                    if (LIVER == true) ZCV[80] = 1;
                    if (METS == true) ZCV[81] = 1;
                    if (WGHTLOSS == true) ZCV[82] = 1;
                    if (BLDLOSS == true) ZCV[83] = 1;
                    if (ANEMDEF == true) ZCV[84] = 1;
                    if (DRUG == true) ZCV[85] = 1;
                    if (PSYCH == true) ZCV[86] = 1;
                    if (DEPRESS) ZCV[87] = 1; else { }
                    break;
                // Same body and positions as case 42: transfer at 71, comorbidities at 72 to 87.
                case 46:
                    // PSI_46
                    if (TRNSFER == true) ZCV[71] = 1;
                    if (CHF == true) ZCV[72] = 1;
                    if (PULMCIRC == true) ZCV[73] = 1;
                    if (PERIVASC == true) ZCV[74] = 1;
                    if (HTN_C == true) ZCV[75] = 1;
                    if (PARA == true) ZCV[76] = 1;
                    if (DMCX == true) ZCV[77] = 1;
                    if (HYPOTHY == true) ZCV[78] = 1;
                    if (RENLFAIL == true) ZCV[79] = 1;
                    if (LIVER == true) ZCV[80] = 1;
                    if (METS == true) ZCV[81] = 1;
                    if (WGHTLOSS == true) ZCV[82] = 1;
                    if (BLDLOSS == true) ZCV[83] = 1;
                    if (ANEMDEF == true) ZCV[84] = 1;
                    if (DRUG == true) ZCV[85] = 1;
                    if (PSYCH == true) ZCV[86] = 1;
                    if (DEPRESS) ZCV[87] = 1; else { }
                    break;
                // Indicator 5 adds nothing, so its ZCV holds only the positions set from the dtRA
                // lookups.
                case 5:
                    break;

            }
            // Runs only when NOPOA is false, because XCV is all null otherwise. Each case repeats
            // the first switch's age and diagnosis positions exactly, while its comorbidity
            // positions read the X-prefixed flags. Transfer, NOPOUB04 and NOPRDAY have no X form
            // and are shared. An indicator number missing here leaves XCV with only the lookup
            // positions.
            if (NOPOA == false) switch (indicator_number)
                {
                    // As in the first switch, indicator 5 adds nothing to XCV.
                    case 5:
                        break;
                    // X form of case 2. Sex, age and diagnosis positions 1 to 16 are the same as
                    // in ZCV; comorbidity positions 17 to 23 come from the X flags.
                    case 2:
                        // PSI_2
                        if (SEXCAT == 2) XCV[1] = 1;
                        // Same mapping as for ZCV: POPCAT 14 sets XCV[5] here just as it set
                        // ZCV[5], and 13 sets nothing.
                        if (POPCAT == 5) XCV[2] = 1;
                        else
                        if (POPCAT == 6) XCV[3] = 1;
                        else
                        if (POPCAT == 7 || POPCAT == 8 || POPCAT == 9 || POPCAT == 10 || POPCAT == 11 || POPCAT == 12) XCV[4] = 1;
                        else
                        if (POPCAT == 13) { }
                        else
                        if (POPCAT == 14) XCV[5] = 1;
                        else
                        if (POPCAT == 15) XCV[6] = 1;
                        else
                        if (POPCAT == 16) XCV[7] = 1;
                        else
                        if (POPCAT == 17) XCV[8] = 1;
                        else
                        if (POPCAT == 18) XCV[9] = 1;
                        // Same four MDRG values as in the first switch, with MDC 19 as the
                        // fallback at 14 and no catch-all.
                        if (MDRG == "413") XCV[10] = 1;
                        else
                        if (MDRG == "533") XCV[11] = 1;
                        else
                        if (MDRG == "1915") XCV[12] = 1;
                        else
                        if (MDRG == "2019") XCV[13] = 1;
                        else
                        if (MDC == 19) XCV[14] = 1;
                        else
                        { }
                        // TRNSFER and NOPRDAY have no X counterpart, so both vectors get the same
                        // values at 15 and 16.
                        if (TRNSFER == true) XCV[15] = 1;
                        if (NOPRDAY) XCV[16] = 1;
                        // From here on the X flags replace the plain ones: a discharge with CHF
                        // true but XCHF false gets ZCV[17] = 1 and XCV[17] = 0.
                        if (XCHF == true) XCV[17] = 1;
                        if (XNEURO == true) XCV[18] = 1;
                        if (XCHRNLUNG == true) XCV[19] = 1;
                        if (XHYPOTHY == true) XCV[20] = 1;
                        if (XRENLFAIL == true) XCV[21] = 1;
                        if (XOBESE == true) XCV[22] = 1;
                        if (XANEMDEF == true) XCV[23] = 1;
                        break;
                    // X form of case 3, positions 110 to 125. NOPOUB04 and NOPRDAY are shared and
                    // the rest are X flags; XLen must be at least 125 for this indicator.
                    case 3:
                        // PSI_3
                        if (NOPOUB04) XCV[110] = 1;
                        if (NOPRDAY) XCV[111] = 1;
                        // XHTN_C sets 112 independently of HTN_C, so the two vectors can differ at
                        // every comorbidity position.
                        if (XHTN_C == true) XCV[112] = 1;
                        if (XNEURO == true) XCV[113] = 1;
                        if (XCHRNLUNG == true) XCV[114] = 1;
                        if (XDM == true) XCV[115] = 1;
                        if (XDMCX == true) XCV[116] = 1;
                        if (XHYPOTHY == true) XCV[117] = 1;
                        if (XRENLFAIL == true) XCV[118] = 1;
                        if (XAIDS == true) XCV[119] = 1;
                        if (XTUMOR == true) XCV[120] = 1;
                        if (XWGHTLOSS == true) XCV[121] = 1;
                        if (XANEMDEF == true) XCV[122] = 1;
                        if (XDRUG == true) XCV[123] = 1;
                        if (XPSYCH == true) XCV[124] = 1;
                        if (XDEPRESS) XCV[125] = 1; else { }
                        break;
                    // X form of case 4; the age, MDRG and MDC chains mirror it, including MDRG 807
                    // setting nothing and the catch-all at 70.
                    case 4:
                        // PSI_4
                        if (POPCAT == 5) XCV[1] = 1;
                        else
                        if (POPCAT == 6) XCV[2] = 1;
                        else
                        if (POPCAT == 7) XCV[3] = 1;
                        else
                        if (POPCAT == 8) XCV[4] = 1;
                        else
                        if (POPCAT == 9) XCV[5] = 1;
                        else
                        if (POPCAT == 10) XCV[6] = 1;
                        else
                        if (POPCAT == 11 || POPCAT == 12) XCV[7] = 1;
                        else
                        if (POPCAT == 13) { }
                        else
                        if (POPCAT == 14) XCV[8] = 1;
                        else
                        if (POPCAT == 15) XCV[9] = 1;
                        else
                        if (POPCAT == 16) XCV[10] = 1;
                        else
                        if (POPCAT == 17) XCV[11] = 1;
                        else
                        if (POPCAT == 18) XCV[12] = 1;
                        else
                        { }
                        // Same MDRG-then-MDC chain as for ZCV: MDRG 1401 sets 43, and an unlisted
                        // MDRG with unlisted MDC 2 sets 70.
                        if (MDRG == "101") XCV[13] = 1;
                        else
                        if (MDRG == "102") XCV[14] = 1;
                        else
                        if (MDRG == "103") XCV[15] = 1;
                        else
                        if (MDRG == "107") XCV[16] = 1;
                        else
                        if (MDRG == "401") XCV[17] = 1;
                        else
                        if (MDRG == "402") XCV[18] = 1;
                        else
                        if (MDRG == "502") XCV[19] = 1;
                        else
                        if (MDRG == "503") XCV[20] = 1;
                        else
                        if (MDRG == "505") XCV[21] = 1;
                        else
                        if (MDRG == "507") XCV[22] = 1;
                        else
                        if (MDRG == "508") XCV[23] = 1;
                        else
                        if (MDRG == "509") XCV[24] = 1;
                        else
                        if (MDRG == "514") XCV[25] = 1;
                        else
                        if (MDRG == "519") XCV[26] = 1;
                        else
                        if (MDRG == "601") XCV[27] = 1;
                        else
                        if (MDRG == "602") XCV[28] = 1;
                        else
                        if (MDRG == "603") XCV[29] = 1;
                        else
                        if (MDRG == "604") XCV[30] = 1;
                        else
                        if (MDRG == "610") XCV[31] = 1;
                        else
                        if (MDRG == "611") XCV[32] = 1;
                        else
                        if (MDRG == "701") XCV[33] = 1;
                        else
                        if (MDRG == "704") XCV[34] = 1;
                        else
                        if (MDRG == "705") XCV[35] = 1;
                        else
                        if (MDRG == "805") XCV[36] = 1;
                        else
                        if (MDRG == "807") { }
                        else
                        if (MDRG == "811") XCV[37] = 1;
                        else
                        if (MDRG == "901") XCV[38] = 1;
                        else
                        if (MDRG == "1102") XCV[39] = 1;
                        else
                        if (MDRG == "1103") XCV[40] = 1;
                        else
                        if (MDRG == "1104") XCV[41] = 1;
                        else
                        if (MDRG == "1109") XCV[42] = 1;
                        else
                        if (MDRG == "1401") XCV[43] = 1;
                        else
                        if (MDRG == "1707") XCV[44] = 1;
                        else
                        if (MDRG == "1708") XCV[45] = 1;
                        else
                        if (MDRG == "1709") XCV[46] = 1;
                        else
                        if (MDRG == "1801") XCV[47] = 1;
                        else
                        if (MDRG == "1802") XCV[48] = 1;
                        else
                        if (MDRG == "2104") XCV[49] = 1;
                        else
                        if (MDRG == "2406") XCV[50] = 1;
                        else
                        if (MDRG == "2407") XCV[51] = 1;
                        else
                        if (MDRG == "2408") XCV[52] = 1;
                        else
                        if (MDC == 1) XCV[53] = 1;
                        else
                        if (MDC == 3) XCV[54] = 1;
                        else
                        if (MDC == 4) XCV[55] = 1;
                        else
                        if (MDC == 5) XCV[56] = 1;
                        else
                        if (MDC == 6) XCV[57] = 1;
                        else
                        if (MDC == 7) XCV[58] = 1;
                        else
                        if (MDC == 8) XCV[59] = 1;
                        else
                        if (MDC == 9) XCV[60] = 1;
                        else
                        if (MDC == 10) XCV[61] = 1;
                        else
                        if (MDC == 11) XCV[62] = 1;
                        else
                        if (MDC == 12) XCV[63] = 1;
                        else
                        if (MDC == 13) XCV[64] = 1;
                        else
                        if (MDC == 14) XCV[65] = 1;
                        else
                        if (MDC == 16) XCV[66] = 1;
                        else
                        if (MDC == 17) XCV[67] = 1;
                        else
                        if (MDC == 18) XCV[68] = 1;
                        else
                        if (MDC == 21) XCV[69] = 1;
                        else
                        XCV[70] = 1;
                        // Transfer at 71 is shared; 72 to 87 use the X flags in the order that
                        // cases 42 to 46 use below.
                        if (TRNSFER) XCV[71] = 1;
                        // A discharge whose plain and X flags agree gets identical values at 71 to
                        // 87 in ZCV and XCV.
                        if (XCHF == true) XCV[72] = 1;
                        if (XPULMCIRC == true) XCV[73] = 1;
                        if (XPERIVASC == true) XCV[74] = 1;
                        if (XHTN_C == true) XCV[75] = 1;
                        if (XPARA == true) XCV[76] = 1;
                        if (XDMCX == true) XCV[77] = 1;
                        if (XHYPOTHY == true) XCV[78] = 1;
                        if (XRENLFAIL == true) XCV[79] = 1;
                        if (XLIVER == true) XCV[80] = 1;
                        if (XMETS == true) XCV[81] = 1;
                        if (XWGHTLOSS == true) XCV[82] = 1;
                        if (XBLDLOSS == true) XCV[83] = 1;
                        if (XANEMDEF == true) XCV[84] = 1;
                        if (XDRUG == true) XCV[85] = 1;
                        if (XPSYCH == true) XCV[86] = 1;
                        if (XDEPRESS) XCV[87] = 1; else { }
                        break;
                    // X form of case 6: NOPRDAY at 15 and nine X flags at 16 to 24.
                    case 6:
                        // PSI_6
                        if (NOPRDAY) XCV[15] = 1;
                        if (XHTN_C == true) XCV[16] = 1;
                        if (XNEURO == true) XCV[17] = 1;
                        if (XCHRNLUNG == true) XCV[18] = 1;
                        if (XDM == true) XCV[19] = 1;
                        if (XDMCX == true) XCV[20] = 1;
                        if (XMETS == true) XCV[21] = 1;
                        if (XOBESE == true) XCV[22] = 1;
                        if (XWGHTLOSS == true) XCV[23] = 1;
                        if (XDRUG) XCV[24] = 1; else { }
                        break;
                    // X form of case 7. MDRG positions 1 to 59 and MDC 60 to 75 are the same, with
                    // no catch-all, and MDRG 807 again sets 41.
                    case 7:
                        // PSI_7
                        if (MDRG == "101") XCV[1] = 1;
                        else
                        if (MDRG == "102") XCV[2] = 1;
                        else
                        if (MDRG == "103") XCV[3] = 1;
                        else
                        if (MDRG == "114") XCV[4] = 1;
                        else
                        if (MDRG == "118") XCV[5] = 1;
                        else
                        if (MDRG == "128") XCV[6] = 1;
                        else
                        if (MDRG == "401") XCV[7] = 1;
                        else
                        if (MDRG == "402") XCV[8] = 1;
                        else
                        if (MDRG == "404") XCV[9] = 1;
                        else
                        if (MDRG == "408") XCV[10] = 1;
                        else
                        if (MDRG == "409") XCV[11] = 1;
                        else
                        if (MDRG == "410") XCV[12] = 1;
                        else
                        if (MDRG == "416") XCV[13] = 1;
                        else
                        if (MDRG == "502") XCV[14] = 1;
                        else
                        if (MDRG == "503") XCV[15] = 1;
                        else
                        if (MDRG == "504") XCV[16] = 1;
                        else
                        if (MDRG == "507") XCV[17] = 1;
                        else
                        if (MDRG == "508") XCV[18] = 1;
                        else
                        if (MDRG == "509") XCV[19] = 1;
                        else
                        if (MDRG == "511") XCV[20] = 1;
                        else
                        if (MDRG == "514") XCV[21] = 1;
                        else
                        if (MDRG == "520") XCV[22] = 1;
                        else
                        if (MDRG == "522") XCV[23] = 1;
                        else
                        if (MDRG == "524") XCV[24] = 1;
                        else
                        if (MDRG == "531") XCV[25] = 1;
                        else
                        if (MDRG == "601") XCV[26] = 1;
                        else
                        if (MDRG == "602") XCV[27] = 1;
                        else
                        if (MDRG == "604") XCV[28] = 1;
                        else
                        if (MDRG == "611") XCV[29] = 1;
                        else
                        if (MDRG == "613") XCV[30] = 1;
                        else
                        if (MDRG == "615") XCV[31] = 1;
                        else
                        if (MDRG == "619") XCV[32] = 1;
                        else
                        if (MDRG == "620") XCV[33] = 1;
                        else
                        if (MDRG == "621") XCV[34] = 1;
                        else
                        if (MDRG == "701") XCV[35] = 1;
                        else
                        if (MDRG == "705") XCV[36] = 1;
                        else
                        if (MDRG == "708") XCV[37] = 1;
                        else
                        if (MDRG == "710") XCV[38] = 1;
                        else
                        if (MDRG == "711") XCV[39] = 1;
                        else
                        if (MDRG == "805") XCV[40] = 1;
                        else
                        if (MDRG == "807") XCV[41] = 1;
                        else
                        if (MDRG == "832") XCV[42] = 1;
                        else
                        if (MDRG == "901") XCV[43] = 1;
                        else
                        if (MDRG == "910") XCV[44] = 1;
                        else
                        if (MDRG == "1007") XCV[45] = 1;
                        else
                        if (MDRG == "1008") XCV[46] = 1;
                        else
                        if (MDRG == "1109") XCV[47] = 1;
                        else
                        if (MDRG == "1110") XCV[48] = 1;
                        else
                        if (MDRG == "1113") XCV[49] = 1;
                        else
                        if (MDRG == "1604") XCV[50] = 1;
                        else
                        if (MDRG == "1801") XCV[51] = 1;
                        else
                        if (MDRG == "1802") XCV[52] = 1;
                        else
                        if (MDRG == "1807") XCV[53] = 1;
                        else
                        if (MDRG == "1808") XCV[54] = 1;
                        else
                        if (MDRG == "2019") XCV[55] = 1;
                        else
                        if (MDRG == "2104") XCV[56] = 1;
                        else
                        if (MDRG == "2107") XCV[57] = 1;
                        else
                        if (MDRG == "2302") XCV[58] = 1;
                        else
                        if (MDRG == "2408") XCV[59] = 1;
                        else
                        if (MDC == 1) XCV[60] = 1;
                        else
                        if (MDC == 4) XCV[61] = 1;
                        else
                        if (MDC == 5) XCV[62] = 1;
                        else
                        if (MDC == 6) XCV[63] = 1;
                        else
                        if (MDC == 7) XCV[64] = 1;
                        else
                        if (MDC == 8) XCV[65] = 1;
                        else
                        if (MDC == 9) XCV[66] = 1;
                        else
                        if (MDC == 10) XCV[67] = 1;
                        else
                        if (MDC == 11) XCV[68] = 1;
                        else
                        if (MDC == 13) XCV[69] = 1;
                        else
                        if (MDC == 16) XCV[70] = 1;
                        else
                        if (MDC == 18) XCV[71] = 1;
                        else
                        if (MDC == 21) XCV[72] = 1;
                        else
                        if (MDC == 22) XCV[73] = 1;
                        else
                        if (MDC == 23) XCV[74] = 1;
                        else
                        if (MDC == 24) XCV[75] = 1;
                        // Transfer, NOPOUB04 and NOPRDAY are shared at 76 to 78; positions 79 to
                        // 92 come from the X flags.
                        if (TRNSFER) XCV[76] = 1;
                        if (NOPOUB04) XCV[77] = 1;
                        if (NOPRDAY) XCV[78] = 1;
                        // With XCHF and XDRUG set, the row gets XCV[79] and XCV[92], whatever the
                        // plain flags held.
                        if (XCHF == true) XCV[79] = 1;
                        if (XVALVE == true) XCV[80] = 1;
                        if (XHTN_C == true) XCV[81] = 1;
                        if (XPARA == true) XCV[82] = 1;
                        if (XNEURO == true) XCV[83] = 1;
                        if (XCHRNLUNG == true) XCV[84] = 1;
                        if (XRENLFAIL == true) XCV[85] = 1;
                        if (XLIVER == true) XCV[86] = 1;
                        if (XARTH == true) XCV[87] = 1;
                        if (XOBESE == true) XCV[88] = 1;
                        if (XWGHTLOSS == true) XCV[89] = 1;
                        if (XBLDLOSS == true) XCV[90] = 1;
                        if (XANEMDEF == true) XCV[91] = 1;
                        if (XDRUG) XCV[92] = 1; else { }
                        break;

                    // Makes its own draw, separate from the first switch's, so ZCV[2] and XCV[2]
                    // for the same discharge can differ: draws of 0.3 then 0.7 give ZCV[2] = 1 and
                    // XCV[2] = 0.
                    case 8:
                        // PSI_8
                        XCV[2] = UNIFORM.NextDouble() <= 0.5 ? 1 : 0;
                        // MDC 5 sets XCV[1], as it set ZCV[1] in the first switch.
                        if (MDC == 5) XCV[1] = 1; else { }
                        break;
                    // X form of case 9: sex at 1, the MDRG and MDC chains at 2 to 60 with the
                    // catch-all, then shared flags and X comorbidities.
                    case 9:
                        // PSI_9
                        if (SEXCAT == 2) XCV[1] = 1;
                        // Same chain as for ZCV: MDRG 807 sets nothing and blocks the MDC branch,
                        // and an unlisted MDRG with unlisted MDC takes 60.
                        if (MDRG == "107") XCV[2] = 1;
                        else
                        if (MDRG == "302") XCV[3] = 1;
                        else
                        if (MDRG == "401") XCV[4] = 1;
                        else
                        if (MDRG == "503") XCV[5] = 1;
                        else
                        if (MDRG == "504") XCV[6] = 1;
                        else
                        if (MDRG == "507") XCV[7] = 1;
                        else
                        if (MDRG == "508") XCV[8] = 1;
                        else
                        if (MDRG == "509") XCV[9] = 1;
                        else
                        if (MDRG == "514") XCV[10] = 1;
                        else
                        if (MDRG == "519") XCV[11] = 1;
                        else
                        if (MDRG == "601") XCV[12] = 1;
                        else
                        if (MDRG == "602") XCV[13] = 1;
                        else
                        if (MDRG == "603") XCV[14] = 1;
                        else
                        if (MDRG == "604") XCV[15] = 1;
                        else
                        if (MDRG == "606") XCV[16] = 1;
                        else
                        if (MDRG == "609") XCV[17] = 1;
                        else
                        if (MDRG == "610") XCV[18] = 1;
                        else
                        if (MDRG == "701") XCV[19] = 1;
                        else
                        if (MDRG == "704") XCV[20] = 1;
                        else
                        if (MDRG == "705") XCV[21] = 1;
                        else
                        if (MDRG == "803") XCV[22] = 1;
                        else
                        if (MDRG == "805") XCV[23] = 1;
                        else
                        if (MDRG == "807") { }
                        else
                        if (MDRG == "808") XCV[24] = 1;
                        else
                        if (MDRG == "902") XCV[25] = 1;
                        else
                        if (MDRG == "903") XCV[26] = 1;
                        else
                        if (MDRG == "904") XCV[27] = 1;
                        else
                        if (MDRG == "1003") XCV[28] = 1;
                        else
                        if (MDRG == "1005") XCV[29] = 1;
                        else
                        if (MDRG == "1101") XCV[30] = 1;
                        else
                        if (MDRG == "1103") XCV[31] = 1;
                        else
                        if (MDRG == "1105") XCV[32] = 1;
                        else
                        if (MDRG == "1109") XCV[33] = 1;
                        else
                        if (MDRG == "1204") XCV[34] = 1;
                        else
                        if (MDRG == "1303") XCV[35] = 1;
                        else
                        if (MDRG == "1304") XCV[36] = 1;
                        else
                        if (MDRG == "1707") XCV[37] = 1;
                        else
                        if (MDRG == "1801") XCV[38] = 1;
                        else
                        if (MDRG == "1802") XCV[39] = 1;
                        else
                        if (MDRG == "2104") XCV[40] = 1;
                        else
                        if (MDRG == "2408") XCV[41] = 1;
                        else
                        if (MDRG == "7702") XCV[42] = 1;
                        else
                        if (MDC == 1) XCV[43] = 1;
                        else
                        if (MDC == 3) XCV[44] = 1;
                        else
                        if (MDC == 4) XCV[45] = 1;
                        else
                        if (MDC == 5) XCV[46] = 1;
                        else
                        if (MDC == 6) XCV[47] = 1;
                        else
                        if (MDC == 7) XCV[48] = 1;
                        else
                        if (MDC == 8) XCV[49] = 1;
                        else
                        if (MDC == 9) XCV[50] = 1;
                        else
                        if (MDC == 10) XCV[51] = 1;
                        else
                        if (MDC == 11) XCV[52] = 1;
                        else
                        if (MDC == 12) XCV[53] = 1;
                        else
                        if (MDC == 13) XCV[54] = 1;
                        else
                        if (MDC == 16) XCV[55] = 1;
                        else
                        if (MDC == 17) XCV[56] = 1;
                        else
                        if (MDC == 18) XCV[57] = 1;
                        else
                        if (MDC == 21) XCV[58] = 1;
                        else
                        if (MDC == 24) XCV[59] = 1;
                        else
                        XCV[60] = 1;
                        // Transfer and NOPOUB04 are shared at 61 and 62; positions 63 to 72 are X
                        // flags.
                        if (TRNSFER) XCV[61] = 1;
                        if (NOPOUB04) XCV[62] = 1;
                        if (XCHF == true) XCV[63] = 1;
                        if (XVALVE == true) XCV[64] = 1;
                        if (XPERIVASC == true) XCV[65] = 1;
                        if (XHTN_C == true) XCV[66] = 1;
                        if (XDM == true) XCV[67] = 1;
                        if (XRENLFAIL == true) XCV[68] = 1;
                        if (XLIVER == true) XCV[69] = 1;
                        if (XTUMOR == true) XCV[70] = 1;
                        if (XANEMDEF == true) XCV[71] = 1;
                        if (XDRUG) XCV[72] = 1; else { }
                        break;
                    // X form of case 10. The age chain uses combined conditions but gives the same
                    // positions as the first switch: 5 to 12 set 2, 14 to 16 set 3, 17 and 18 set
                    // 4, and 13 sets none.
                    case 10:
                        // PSI_10
                        if (SEXCAT == 2) XCV[1] = 1;
                        if (POPCAT == 5 || POPCAT == 6 || POPCAT == 7 || POPCAT == 8 || POPCAT == 9 || POPCAT == 10 || POPCAT == 11 || POPCAT == 12) XCV[2] = 1;
                        else
                        if (POPCAT == 13) { }
                        else
                        if (POPCAT == 14 || POPCAT == 15 || POPCAT == 16) XCV[3] = 1;
                        else
                        if (POPCAT == 17 || POPCAT == 18) XCV[4] = 1;
                        else
                        { }
                        // Same diagnosis positions as ZCV: MDRG 602 sets nothing, and an unlisted
                        // MDRG with an MDC other than 4, 7 or 8 sets 10.
                        if (MDRG == "503") XCV[5] = 1;
                        else
                        if (MDRG == "508") XCV[6] = 1;
                        else
                        if (MDRG == "602") { }
                        else
                        if (MDC == 4) XCV[7] = 1;
                        else
                        if (MDC == 7) XCV[8] = 1;
                        else
                        if (MDC == 8) XCV[9] = 1;
                        else XCV[10] = 1;
                        // Eight X comorbidities at 11 to 18, in the same order as the first
                        // switch.
                        if (XVALVE == true) XCV[11] = 1;
                        if (XOBESE == true) XCV[12] = 1;
                        if (XRENLFAIL == true) XCV[13] = 1;
                        if (XPERIVASC == true) XCV[14] = 1;
                        if (XCHF == true) XCV[15] = 1;
                        if (XLIVER == true) XCV[16] = 1;
                        if (XDMCX == true) XCV[17] = 1;
                        if (XHTN_C == true) XCV[18] = 1; else { }
                        break;
                    // X form of case 11: sex at 1, one position per age category 5 to 18 except
                    // 13, the same MDRG and MDC chain with catch-all 66, then shared flags and X
                    // comorbidities.
                    case 11:
                        // PSI_11
                        if (SEXCAT == 2) XCV[1] = 1;
                        if (POPCAT == 5) XCV[2] = 1;
                        else
                        if (POPCAT == 6) XCV[3] = 1;
                        else
                        if (POPCAT == 7) XCV[4] = 1;
                        else
                        if (POPCAT == 8) XCV[5] = 1;
                        else
                        if (POPCAT == 9) XCV[6] = 1;
                        else
                        if (POPCAT == 10) XCV[7] = 1;
                        else
                        if (POPCAT == 11) XCV[8] = 1;
                        else
                        if (POPCAT == 12) XCV[9] = 1;
                        else
                        if (POPCAT == 13) { }
                        else
                        if (POPCAT == 14) XCV[10] = 1;
                        else
                        if (POPCAT == 15) XCV[11] = 1;
                        else
                        if (POPCAT == 16) XCV[12] = 1;
                        else
                        if (POPCAT == 17) XCV[13] = 1;
                        else
                        if (POPCAT == 18) XCV[14] = 1;
                        else
                        { }
                        // Mirrors the first switch: MDRG 826 sets 37, MDRG 807 sets nothing, and
                        // an unlisted MDRG with MDC 4 sets 66.
                        if (MDRG == "101") XCV[15] = 1;
                        else
                        if (MDRG == "102") XCV[16] = 1;
                        else
                        if (MDRG == "103") XCV[17] = 1;
                        else
                        if (MDRG == "107") XCV[18] = 1;
                        else
                        if (MDRG == "601") XCV[19] = 1;
                        else
                        if (MDRG == "602") XCV[20] = 1;
                        else
                        if (MDRG == "603") XCV[21] = 1;
                        else
                        if (MDRG == "604") XCV[22] = 1;
                        else
                        if (MDRG == "607") XCV[23] = 1;
                        else
                        if (MDRG == "610") XCV[24] = 1;
                        else
                        if (MDRG == "611") XCV[25] = 1;
                        else
                        if (MDRG == "701") XCV[26] = 1;
                        else
                        if (MDRG == "704") XCV[27] = 1;
                        else
                        if (MDRG == "705") XCV[28] = 1;
                        else
                        if (MDRG == "801") XCV[29] = 1;
                        else
                        if (MDRG == "802") XCV[30] = 1;
                        else
                        if (MDRG == "803") XCV[31] = 1;
                        else
                        if (MDRG == "805") XCV[32] = 1;
                        else
                        if (MDRG == "806") XCV[33] = 1;
                        else
                        if (MDRG == "807") { }
                        else
                        if (MDRG == "808") XCV[34] = 1;
                        else
                        if (MDRG == "811") XCV[35] = 1;
                        else
                        if (MDRG == "815") XCV[36] = 1;
                        else
                        if (MDRG == "826") XCV[37] = 1;
                        else
                        if (MDRG == "901") XCV[38] = 1;
                        else
                        if (MDRG == "1001") XCV[39] = 1;
                        else
                        if (MDRG == "1003") XCV[40] = 1;
                        else
                        if (MDRG == "1102") XCV[41] = 1;
                        else
                        if (MDRG == "1103") XCV[42] = 1;
                        else
                        if (MDRG == "1104") XCV[43] = 1;
                        else
                        if (MDRG == "1201") XCV[44] = 1;
                        else
                        if (MDRG == "1302") XCV[45] = 1;
                        else
                        if (MDRG == "1303") XCV[46] = 1;
                        else
                        if (MDRG == "1304") XCV[47] = 1;
                        else
                        if (MDRG == "1707") XCV[48] = 1;
                        else
                        if (MDRG == "1709") XCV[49] = 1;
                        else
                        if (MDRG == "1801") XCV[50] = 1;
                        else
                        if (MDRG == "1802") XCV[51] = 1;
                        else
                        if (MDRG == "2104") XCV[52] = 1;
                        else
                        if (MDRG == "7702") XCV[53] = 1;
                        else
                        if (MDC == 1) XCV[54] = 1;
                        else
                        if (MDC == 3) XCV[55] = 1;
                        else
                        if (MDC == 6) XCV[56] = 1;
                        else
                        if (MDC == 7) XCV[57] = 1;
                        else
                        if (MDC == 8) XCV[58] = 1;
                        else
                        if (MDC == 10) XCV[59] = 1;
                        else
                        if (MDC == 11) XCV[60] = 1;
                        else
                        if (MDC == 12) XCV[61] = 1;
                        else
                        if (MDC == 13) XCV[62] = 1;
                        else
                        if (MDC == 16) XCV[63] = 1;
                        else
                        if (MDC == 17) XCV[64] = 1;
                        else
                        if (MDC == 21) XCV[65] = 1;
                        else
                        XCV[66] = 1;
                        // Transfer, NOPOUB04 and NOPRDAY are shared at 67 to 69.
                        if (TRNSFER) XCV[67] = 1;
                        if (NOPOUB04) XCV[68] = 1;
                        if (NOPRDAY) XCV[69] = 1;
                        // Positions 70 to 86 come from the X flags, so XALCOHOL, not ALCOHOL,
                        // decides XCV[85].
                        if (XCHF == true) XCV[70] = 1;
                        if (XVALVE == true) XCV[71] = 1;
                        if (XPULMCIRC == true) XCV[72] = 1;
                        if (XHTN_C == true) XCV[73] = 1;
                        if (XPARA == true) XCV[74] = 1;
                        if (XNEURO == true) XCV[75] = 1;
                        if (XCHRNLUNG == true) XCV[76] = 1;
                        if (XDM == true) XCV[77] = 1;
                        if (XHYPOTHY == true) XCV[78] = 1;
                        if (XRENLFAIL == true) XCV[79] = 1;
                        if (XLIVER == true) XCV[80] = 1;
                        if (XMETS == true) XCV[81] = 1;
                        if (XOBESE == true) XCV[82] = 1;
                        if (XWGHTLOSS == true) XCV[83] = 1;
                        if (XANEMDEF == true) XCV[84] = 1;
                        if (XALCOHOL == true) XCV[85] = 1;
                        if (XDRUG) XCV[86] = 1; else { }
                        break;
                    // X form of case 12: no sex position, the same age, MDRG and MDC chains with
                    // no catch-all, transfer at 85 and twenty-three X comorbidities at 86 to 108.
                    case 12:
                        // PSI_12
                        if (POPCAT == 5) XCV[1] = 1;
                        else
                        if (POPCAT == 6) XCV[2] = 1;
                        else
                        if (POPCAT == 7) XCV[3] = 1;
                        else
                        if (POPCAT == 8) XCV[4] = 1;
                        else
                        if (POPCAT == 9) XCV[5] = 1;
                        else
                        if (POPCAT == 10) XCV[6] = 1;
                        else
                        if (POPCAT == 11 || POPCAT == 12) XCV[7] = 1;
                        else
                        if (POPCAT == 14 || POPCAT == 15) XCV[8] = 1;
                        else
                        if (POPCAT == 16) XCV[9] = 1;
                        else
                        if (POPCAT == 17) XCV[10] = 1;
                        else
                        if (POPCAT == 18) XCV[11] = 1;
                        else
                        { }
                        // Same MDRG list as the first switch: MDRG 807 sets 42 and MDRG 7701 sets
                        // 70; an unlisted MDRG with unlisted MDC 3 sets nothing.
                        if (MDRG == "101") XCV[12] = 1;
                        else
                        if (MDRG == "102") XCV[13] = 1;
                        else
                        if (MDRG == "103") XCV[14] = 1;
                        else
                        if (MDRG == "104") XCV[15] = 1;
                        else
                        if (MDRG == "105") XCV[16] = 1;
                        else
                        if (MDRG == "107") XCV[17] = 1;
                        else
                        if (MDRG == "108") XCV[18] = 1;
                        else
                        if (MDRG == "401") XCV[19] = 1;
                        else
                        if (MDRG == "402") XCV[20] = 1;
                        else
                        if (MDRG == "502") XCV[21] = 1;
                        else
                        if (MDRG == "503") XCV[22] = 1;
                        else
                        if (MDRG == "505") XCV[23] = 1;
                        else
                        if (MDRG == "507") XCV[24] = 1;
                        else
                        if (MDRG == "508") XCV[25] = 1;
                        else
                        if (MDRG == "509") XCV[26] = 1;
                        else
                        if (MDRG == "511") XCV[27] = 1;
                        else
                        if (MDRG == "514") XCV[28] = 1;
                        else
                        if (MDRG == "519") XCV[29] = 1;
                        else
                        if (MDRG == "601") XCV[30] = 1;
                        else
                        if (MDRG == "602") XCV[31] = 1;
                        else
                        if (MDRG == "603") XCV[32] = 1;
                        else
                        if (MDRG == "604") XCV[33] = 1;
                        else
                        if (MDRG == "611") XCV[34] = 1;
                        else
                        if (MDRG == "701") XCV[35] = 1;
                        else
                        if (MDRG == "705") XCV[36] = 1;
                        else
                        if (MDRG == "801") XCV[37] = 1;
                        else
                        if (MDRG == "802") XCV[38] = 1;
                        else
                        if (MDRG == "804") XCV[39] = 1;
                        else
                        if (MDRG == "805") XCV[40] = 1;
                        else
                        if (MDRG == "806") XCV[41] = 1;
                        else
                        if (MDRG == "807") XCV[42] = 1;
                        else
                        if (MDRG == "808") XCV[43] = 1;
                        else
                        if (MDRG == "811") XCV[44] = 1;
                        else
                        if (MDRG == "815") XCV[45] = 1;
                        else
                        if (MDRG == "1001") XCV[46] = 1;
                        else
                        if (MDRG == "1003") XCV[47] = 1;
                        else
                        if (MDRG == "1006") XCV[48] = 1;
                        else
                        if (MDRG == "1101") XCV[49] = 1;
                        else
                        if (MDRG == "1102") XCV[50] = 1;
                        else
                        if (MDRG == "1103") XCV[51] = 1;
                        else
                        if (MDRG == "1104") XCV[52] = 1;
                        else
                        if (MDRG == "1107") XCV[53] = 1;
                        else
                        if (MDRG == "1109") XCV[54] = 1;
                        else
                        if (MDRG == "1201") XCV[55] = 1;
                        else
                        if (MDRG == "1301") XCV[56] = 1;
                        else
                        if (MDRG == "1302") XCV[57] = 1;
                        else
                        if (MDRG == "1303") XCV[58] = 1;
                        else
                        if (MDRG == "1304") XCV[59] = 1;
                        else
                        if (MDRG == "1707") XCV[60] = 1;
                        else
                        if (MDRG == "1708") XCV[61] = 1;
                        else
                        if (MDRG == "1709") XCV[62] = 1;
                        else
                        if (MDRG == "1801") XCV[63] = 1;
                        else
                        if (MDRG == "1802") XCV[64] = 1;
                        else
                        if (MDRG == "2104") XCV[65] = 1;
                        else
                        if (MDRG == "2406") XCV[66] = 1;
                        else
                        if (MDRG == "2407") XCV[67] = 1;
                        else
                        if (MDRG == "2408") XCV[68] = 1;
                        else
                        if (MDRG == "2501") XCV[69] = 1;
                        else
                        if (MDRG == "7701") XCV[70] = 1;
                        else
                        if (MDRG == "7702") XCV[71] = 1;
                        else
                        if (MDC == 1) XCV[72] = 1;
                        else
                        if (MDC == 4) XCV[73] = 1;
                        else
                        if (MDC == 5) XCV[74] = 1;
                        else
                        if (MDC == 7) XCV[75] = 1;
                        else
                        if (MDC == 11) XCV[76] = 1;
                        else
                        if (MDC == 12) XCV[77] = 1;
                        else
                        if (MDC == 16) XCV[78] = 1;
                        else
                        if (MDC == 17) XCV[79] = 1;
                        else
                        if (MDC == 18) XCV[80] = 1;
                        else
                        if (MDC == 21) XCV[81] = 1;
                        else
                        if (MDC == 22) XCV[82] = 1;
                        else
                        if (MDC == 24) XCV[83] = 1;
                        else
                        if (MDC == 25) XCV[84] = 1;
                        else
                        { }
                        // Transfer at 85 is shared; 86 to 108 follow the X flags, so XLen must be
                        // at least 108 for this indicator.
                        if (TRNSFER) XCV[85] = 1;
                        if (XCHF == true) XCV[86] = 1;
                        if (XVALVE == true) XCV[87] = 1;
                        if (XPULMCIRC == true) XCV[88] = 1;
                        if (XPERIVASC == true) XCV[89] = 1;
                        if (XHTN_C == true) XCV[90] = 1;
                        if (XPARA == true) XCV[91] = 1;
                        if (XNEURO == true) XCV[92] = 1;
                        if (XCHRNLUNG == true) XCV[93] = 1;
                        if (XDM == true) XCV[94] = 1;
                        if (XHYPOTHY == true) XCV[95] = 1;
                        if (XRENLFAIL == true) XCV[96] = 1;
                        if (XAIDS == true) XCV[97] = 1;
                        if (XLYMPH == true) XCV[98] = 1;
                        if (XMETS == true) XCV[99] = 1;
                        if (XTUMOR == true) XCV[100] = 1;
                        if (XOBESE == true) XCV[101] = 1;
                        if (XWGHTLOSS == true) XCV[102] = 1;
                        if (XBLDLOSS == true) XCV[103] = 1;
                        if (XANEMDEF == true) XCV[104] = 1;
                        if (XALCOHOL == true) XCV[105] = 1;
                        if (XDRUG == true) XCV[106] = 1;
                        if (XPSYCH == true) XCV[107] = 1;
                        if (XDEPRESS) XCV[108] = 1; else { }
                        break;
                    // X form of case 13. The age chain uses combined conditions but matches the
                    // first switch: 5 to 8 set 2, 9 to 12 set 3, 14 to 18 set 4 to 8, and 13 sets
                    // none.
                    case 13:
                        // PSI_13
                        if (SEXCAT == 2) XCV[1] = 1;
                        if (POPCAT == 5 || POPCAT == 6 || POPCAT == 7 || POPCAT == 8) XCV[2] = 1;
                        else
                        if (POPCAT == 9 || POPCAT == 10 || POPCAT == 11 || POPCAT == 12) XCV[3] = 1;
                        else
                        if (POPCAT == 13) { }
                        else
                        if (POPCAT == 14) XCV[4] = 1;
                        else
                        if (POPCAT == 15) XCV[5] = 1;
                        else
                        if (POPCAT == 16) XCV[6] = 1;
                        else
                        if (POPCAT == 17) XCV[7] = 1;
                        else
                        if (POPCAT == 18) XCV[8] = 1;
                        else
                        { }
                        // Same diagnosis positions 9 to 22 as ZCV, with MDRG 807 setting nothing
                        // and 22 as the catch-all.
                        if (MDRG == "503") XCV[9] = 1;
                        else
                        if (MDRG == "505") XCV[10] = 1;
                        else
                        if (MDRG == "508") XCV[11] = 1;
                        else
                        if (MDRG == "601") XCV[12] = 1;
                        else
                        if (MDRG == "602") XCV[13] = 1;
                        else
                        if (MDRG == "806") XCV[14] = 1;
                        else
                        if (MDRG == "807") { }
                        else
                        if (MDRG == "1003") XCV[15] = 1;
                        else
                        if (MDRG == "1104") XCV[16] = 1;
                        else
                        if (MDC == 4) XCV[17] = 1;
                        else
                        if (MDC == 5) XCV[18] = 1;
                        else
                        if (MDC == 7) XCV[19] = 1;
                        else
                        if (MDC == 8) XCV[20] = 1;
                        else
                        if (MDC == 10) XCV[21] = 1;
                        else XCV[22] = 1;
                        // Transfer at 23 is shared; positions 24 to 36 follow the X flags.
                        if (TRNSFER == true) XCV[23] = 1;
                        if (XCHF == true) XCV[24] = 1;
                        if (XVALVE == true) XCV[25] = 1;
                        if (XPULMCIRC == true) XCV[26] = 1;
                        if (XHTN_C == true) XCV[27] = 1;
                        if (XPARA == true) XCV[28] = 1;
                        if (XCHRNLUNG == true) XCV[29] = 1;
                        if (XHYPOTHY == true) XCV[30] = 1;
                        if (XRENLFAIL == true) XCV[31] = 1;
                        if (XLIVER == true) XCV[32] = 1;
                        if (XOBESE == true) XCV[33] = 1;
                        if (XWGHTLOSS == true) XCV[34] = 1;
                        if (XALCOHOL == true) XCV[35] = 1;
                        if (XDEPRESS) XCV[36] = 1; else { }
                        break;
                    // X form of case 14: six X comorbidity positions, 10 to 15, and nothing else.
                    case 14:
                        // PSI_14
                        if (XCHF == true) XCV[10] = 1;
                        if (XHTN_C == true) XCV[11] = 1;
                        if (XCHRNLUNG == true) XCV[12] = 1;
                        if (XOBESE == true) XCV[13] = 1;
                        if (XWGHTLOSS == true) XCV[14] = 1;
                        if (XALCOHOL) XCV[15] = 1; else { }
                        break;
                    // X form of case 15. It keeps the same three age positions, with categories 13
                    // to 18 setting nothing, and the same MDRG and MDC chains without a catch-all.
                    case 15:
                        // PSI_15
                        if (SEXCAT == 2) XCV[1] = 1;
                        if (POPCAT == 5) XCV[2] = 1;
                        else
                        if (POPCAT == 6) XCV[3] = 1;
                        else
                        if (POPCAT == 7 || POPCAT == 8 || POPCAT == 9 || POPCAT == 10 || POPCAT == 11 || POPCAT == 12) XCV[4] = 1;
                        else
                        if (POPCAT == 13) { }
                        else
                        if (POPCAT == 14) { }
                        else
                        if (POPCAT == 15) { }
                        else
                        if (POPCAT == 16) { }
                        else
                        if (POPCAT == 17) { }
                        // Same MDRG chain as for ZCV: MDRG 524 sets nothing, and an unlisted MDRG
                        // with MDC 10 sets nothing either.
                        if (MDRG == "101") XCV[5] = 1;
                        else
                        if (MDRG == "103") XCV[6] = 1;
                        else
                        if (MDRG == "107") XCV[7] = 1;
                        else
                        if (MDRG == "302") XCV[8] = 1;
                        else
                        if (MDRG == "401") XCV[9] = 1;
                        else
                        if (MDRG == "402") XCV[10] = 1;
                        else
                        if (MDRG == "416") XCV[11] = 1;
                        else
                        if (MDRG == "502") XCV[12] = 1;
                        else
                        if (MDRG == "503") XCV[13] = 1;
                        else
                        if (MDRG == "504") XCV[14] = 1;
                        else
                        if (MDRG == "505") XCV[15] = 1;
                        else
                        if (MDRG == "506") XCV[16] = 1;
                        else
                        if (MDRG == "507") XCV[17] = 1;
                        else
                        if (MDRG == "508") XCV[18] = 1;
                        else
                        if (MDRG == "510") XCV[19] = 1;
                        else
                        if (MDRG == "511") XCV[20] = 1;
                        else
                        if (MDRG == "513") XCV[21] = 1;
                        else
                        if (MDRG == "514") XCV[22] = 1;
                        else
                        if (MDRG == "519") XCV[23] = 1;
                        else
                        if (MDRG == "520") XCV[24] = 1;
                        else
                        if (MDRG == "522") XCV[25] = 1;
                        else
                        if (MDRG == "524") { }
                        else
                        if (MDRG == "601") XCV[26] = 1;
                        else
                        if (MDRG == "602") XCV[27] = 1;
                        else
                        if (MDRG == "603") XCV[28] = 1;
                        else
                        if (MDRG == "604") XCV[29] = 1;
                        else
                        if (MDRG == "606") XCV[30] = 1;
                        else
                        if (MDRG == "609") XCV[31] = 1;
                        else
                        if (MDRG == "610") XCV[32] = 1;
                        else
                        if (MDRG == "611") XCV[33] = 1;
                        else
                        if (MDRG == "621") XCV[34] = 1;
                        else
                        if (MDRG == "701") XCV[35] = 1;
                        else
                        if (MDRG == "702") XCV[36] = 1;
                        else
                        if (MDRG == "703") XCV[37] = 1;
                        else
                        if (MDRG == "704") XCV[38] = 1;
                        else
                        if (MDRG == "705") XCV[39] = 1;
                        else
                        if (MDRG == "712") XCV[40] = 1;
                        else
                        if (MDRG == "806") XCV[41] = 1;
                        else
                        if (MDRG == "807") XCV[42] = 1;
                        else
                        if (MDRG == "815") XCV[43] = 1;
                        else
                        if (MDRG == "816") XCV[44] = 1;
                        else
                        if (MDRG == "1001") XCV[45] = 1;
                        else
                        if (MDRG == "1003") XCV[46] = 1;
                        else
                        if (MDRG == "1005") XCV[47] = 1;
                        else
                        if (MDRG == "1006") XCV[48] = 1;
                        else
                        if (MDRG == "1101") XCV[49] = 1;
                        else
                        if (MDRG == "1102") XCV[50] = 1;
                        else
                        if (MDRG == "1103") XCV[51] = 1;
                        else
                        if (MDRG == "1104") XCV[52] = 1;
                        else
                        if (MDRG == "1105") XCV[53] = 1;
                        else
                        if (MDRG == "1107") XCV[54] = 1;
                        else
                        if (MDRG == "1109") XCV[55] = 1;
                        else
                        if (MDRG == "1201") XCV[56] = 1;
                        else
                        if (MDRG == "1204") XCV[57] = 1;
                        else
                        if (MDRG == "1301") XCV[58] = 1;
                        else
                        if (MDRG == "1302") XCV[59] = 1;
                        else
                        if (MDRG == "1303") XCV[60] = 1;
                        else
                        if (MDRG == "1304") XCV[61] = 1;
                        else
                        if (MDRG == "1305") XCV[62] = 1;
                        else
                        if (MDRG == "1306") XCV[63] = 1;
                        else
                        if (MDRG == "1307") XCV[64] = 1;
                        else
                        if (MDRG == "1308") XCV[65] = 1;
                        else
                        if (MDRG == "1707") XCV[66] = 1;
                        else
                        if (MDRG == "1709") XCV[67] = 1;
                        else
                        if (MDRG == "1801") XCV[68] = 1;
                        else
                        if (MDRG == "1802") XCV[69] = 1;
                        else
                        if (MDRG == "2104") XCV[70] = 1;
                        else
                        if (MDRG == "2108") XCV[71] = 1;
                        else
                        if (MDRG == "2408") XCV[72] = 1;
                        else
                        if (MDRG == "7702") XCV[73] = 1;
                        else
                        if (MDC == 1) XCV[74] = 1;
                        else
                        if (MDC == 3) XCV[75] = 1;
                        else
                        if (MDC == 4) XCV[76] = 1;
                        else
                        if (MDC == 5) XCV[77] = 1;
                        else
                        if (MDC == 6) XCV[78] = 1;
                        else
                        if (MDC == 7) XCV[79] = 1;
                        else
                        if (MDC == 8) XCV[80] = 1;
                        else
                        if (MDC == 9) XCV[81] = 1;
                        else
                        if (MDC == 11) XCV[82] = 1;
                        else
                        if (MDC == 12) XCV[83] = 1;
                        else
                        if (MDC == 13) XCV[84] = 1;
                        else
                        if (MDC == 16) XCV[85] = 1;
                        else
                        if (MDC == 17) XCV[86] = 1;
                        else
                        if (MDC == 18) XCV[87] = 1;
                        else
                        if (MDC == 21) XCV[88] = 1;
                        else
                        if (MDC == 24) XCV[89] = 1;
                        else
                        { }

                        // Transfer and NOPRDAY are shared at 90 and 91; positions 92 to 99 follow
                        // the X flags.
                        if (TRNSFER == true) XCV[90] = 1;
                        if (NOPRDAY) XCV[91] = 1;
                        if (XPERIVASC == true) XCV[92] = 1;
                        if (XDM == true) XCV[93] = 1;
                        if (XDMCX == true) XCV[94] = 1;
                        if (XRENLFAIL == true) XCV[95] = 1;
                        if (XOBESE == true) XCV[96] = 1;
                        if (XWGHTLOSS == true) XCV[97] = 1;
                        if (XBLDLOSS == true) XCV[98] = 1;
                        if (XANEMDEF) XCV[99] = 1; else { }
                        break;
                    // X form of case 42. This and cases 43 to 46 below are identical, with
                    // transfer at 71 and X comorbidities at 72 to 87, matching the tail of the X
                    // form of case 4.
                    case 42:
                        // PSI_42
                        if (TRNSFER == true) XCV[71] = 1;
                        if (XCHF == true) XCV[72] = 1;
                        if (XPULMCIRC == true) XCV[73] = 1;
                        if (XPERIVASC == true) XCV[74] = 1;
                        if (XHTN_C == true) XCV[75] = 1;
                        if (XPARA == true) XCV[76] = 1;
                        if (XDMCX == true) XCV[77] = 1;
                        if (XHYPOTHY == true) XCV[78] = 1;
                        if (XRENLFAIL == true) XCV[79] = 1;
                        if (XLIVER == true) XCV[80] = 1;
                        if (XMETS == true) XCV[81] = 1;
                        if (XWGHTLOSS == true) XCV[82] = 1;
                        if (XBLDLOSS == true) XCV[83] = 1;
                        if (XANEMDEF == true) XCV[84] = 1;
                        if (XDRUG == true) XCV[85] = 1;
                        if (XPSYCH == true) XCV[86] = 1;
                        if (XDEPRESS) XCV[87] = 1; else { }
                        break;
                    // Same body as the X form of case 42, positions 71 to 87.
                    case 43:
                        // PSI_43
                        if (TRNSFER == true) XCV[71] = 1;
                        if (XCHF == true) XCV[72] = 1;
                        if (XPULMCIRC == true) XCV[73] = 1;
                        if (XPERIVASC == true) XCV[74] = 1;
                        if (XHTN_C == true) XCV[75] = 1;
                        if (XPARA == true) XCV[76] = 1;
                        if (XDMCX == true) XCV[77] = 1;
                        if (XHYPOTHY == true) XCV[78] = 1;
                        if (XRENLFAIL == true) XCV[79] = 1;
                        if (XLIVER == true) XCV[80] = 1;
                        if (XMETS == true) XCV[81] = 1;
                        if (XWGHTLOSS == true) XCV[82] = 1;
                        if (XBLDLOSS == true) XCV[83] = 1;
                        if (XANEMDEF == true) XCV[84] = 1;
                        if (XDRUG == true) XCV[85] = 1;
                        if (XPSYCH == true) XCV[86] = 1;
                        if (XDEPRESS) XCV[87] = 1; else { }
                        break;
                    // Same body as the X form of case 42, positions 71 to 87.
                    case 44:
                        // PSI_44
                        if (TRNSFER == true) XCV[71] = 1;
                        if (XCHF == true) XCV[72] = 1;
                        if (XPULMCIRC == true) XCV[73] = 1;
                        if (XPERIVASC == true) XCV[74] = 1;
                        if (XHTN_C == true) XCV[75] = 1;
                        if (XPARA == true) XCV[76] = 1;
                        if (XDMCX == true) XCV[77] = 1;
                        if (XHYPOTHY == true) XCV[78] = 1;
                        if (XRENLFAIL == true) XCV[79] = 1;
                        if (XLIVER == true) XCV[80] = 1;
                        if (XMETS == true) XCV[81] = 1;
                        if (XWGHTLOSS == true) XCV[82] = 1;
                        if (XBLDLOSS == true) XCV[83] = 1;
                        if (XANEMDEF == true) XCV[84] = 1;
                        if (XDRUG == true) XCV[85] = 1;
                        if (XPSYCH == true) XCV[86] = 1;
                        if (XDEPRESS) XCV[87] = 1; else { }
                        break;
                    // Same body as the X form of case 42, positions 71 to 87.
                    case 45:
                        // PSI_45
                        if (TRNSFER == true) XCV[71] = 1;
                        if (XCHF == true) XCV[72] = 1;
                        if (XPULMCIRC == true) XCV[73] = 1;
                        if (XPERIVASC == true) XCV[74] = 1;
                        if (XHTN_C == true) XCV[75] = 1;
                        if (XPARA == true) XCV[76] = 1;
                        if (XDMCX == true) XCV[77] = 1;
                        if (XHYPOTHY == true) XCV[78] = 1;
                        if (XRENLFAIL == true) XCV[79] = 1;
                        if (XLIVER == true) XCV[80] = 1;
                        if (XMETS == true) XCV[81] = 1;
                        if (XWGHTLOSS == true) XCV[82] = 1;
                        if (XBLDLOSS == true) XCV[83] = 1;
                        if (XANEMDEF == true) XCV[84] = 1;
                        if (XDRUG == true) XCV[85] = 1;
                        if (XPSYCH == true) XCV[86] = 1;
                        if (XDEPRESS) XCV[87] = 1; else { }
                        break;
                    // Same body as the X form of case 42, positions 71 to 87.
                    case 46:
                        // PSI_46
                        if (TRNSFER == true) XCV[71] = 1;
                        if (XCHF == true) XCV[72] = 1;
                        if (XPULMCIRC == true) XCV[73] = 1;
                        if (XPERIVASC == true) XCV[74] = 1;
                        if (XHTN_C == true) XCV[75] = 1;
                        if (XPARA == true) XCV[76] = 1;
                        if (XDMCX == true) XCV[77] = 1;
                        if (XHYPOTHY == true) XCV[78] = 1;
                        if (XRENLFAIL == true) XCV[79] = 1;
                        if (XLIVER == true) XCV[80] = 1;
                        if (XMETS == true) XCV[81] = 1;
                        if (XWGHTLOSS == true) XCV[82] = 1;
                        if (XBLDLOSS == true) XCV[83] = 1;
                        if (XANEMDEF == true) XCV[84] = 1;
                        if (XDRUG == true) XCV[85] = 1;
                        if (XPSYCH == true) XCV[86] = 1;
                        if (XDEPRESS) XCV[87] = 1; else { }
                        break;

                }

        }
        

    }
}
