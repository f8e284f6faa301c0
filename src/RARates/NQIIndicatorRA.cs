using System;
using System.Data;
using System.Data.SqlClient;
using CPHRE.DataApplicationBlock;
using QUALANIX;

namespace RARates
{
    /// <summary>
    /// Discharge-level risk adjustment of the neonatal indicators (NQI). It works like the other
    /// modules: the constructor clears the module's work files and reads the module's ra_formats
    /// rows; NQISetModule then rebuilds the covariate vectors of every discharge in the
    /// indicator's denominator and writes its expected rate through CalculateDischargeExpected.
    /// The covariates come only from ra_formats (sex, age in days, birth weight, MDRG/MDC); there
    /// are no fixed indicator-specific positions.
    /// </summary>
    internal class NQIIndicatorRA : QIRARates
    {
        int AGEDCAT;
        int BWHTCAT;

        public NQIIndicatorRA(string mod)
        {
            module = mod;
            raDefFolder = raFolder + module + @"\";
            raWorkFolder = raFolder + module + @"\work\";
            conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
            ClearModWorkFiles();

            // Read in info from ra_formats table...needed for constructing the design matrix
            query = "Select * from ra_formats where module = @module";
            try
            {
                dtRA = SqlHelper.ExecuteDataset(conn, CommandType.Text, query,
                    new SqlParameter("@module", module)).Tables[0];
            }
            catch (SqlException e)
            {
                throw new Exception("getting NQI ra_formats", e);
            }

            // Rows.Find below takes (indicator, format, key) in this order.
            dtRA.PrimaryKey = new DataColumn[3] { dtRA.Columns["indicator_number"], dtRA.Columns["format"], dtRA.Columns["key_value"] };
        }

        /// <summary>
        /// Recomputes indicator N. Its old discharge_expected rows are deleted first, the arrays
        /// are sized ZLen and XLen (1-based), and every discharge with a non-null NQI N flag gets
        /// one expected row.
        /// </summary>
        public void NQISetModule(int N, string PS, int ZLen, int XLen)
        {
            indicator_number = N;
            query = "Delete discharge_expected " +
                    "From discharge_expected disxp " +
                    " Join indicators indic on indic.id = disxp.indicator_id " +
                    " Where indic.module = @module And " +
                    " indic.indicator_number = " + indicator_number.ToString();
            try
            {
                SqlHelper.ExecuteNonQuery(conn, CommandType.Text, query, new SqlParameter("@module", module));
            }
            catch (SqlException e)
            {
                throw new Exception("NQICalcRARates.NQISetModule; " +
                    "Deleting discharge_expected for NQI" + indicator_number.ToString(), e);
            }

            Z = ZLen;
            X = XLen;
            ZCV = new double[Z + 1];
            XCV = new double?[X + 1];
            indicator = module + indicator_number.ToString();
            // 1 becomes "01", 12 stays "12"
            fInd = "0" + indicator_number.ToString();
            fInd = fInd.Substring(fInd.Length - 2, 2);

            HOSPID = "";
            KEY = "";
            query = "Select dm.row_number as [KEY], " +
                "dm.HOSPID, " +
                "IsNull(dm.sex, 0) as SEXCAT, " +
                "IsNull(dm.agedaycat, 0) AS AGEDCAT, " +
                "IsNull(dm.BWHTCAT, 0) AS BWHTCAT, " +
                "Case When dm.payer Is Null Or dm.payer = 0 Then 6 Else dm.payer End as PAYCAT, " +
                "Case When dm.race Is Null Or dm.race = 0 Then 6 Else dm.race End as RACECAT, " +
                indicator + " as QIValue, " +
                indicator + "_pal as QValue, " +
                "1 as DISCWT, " +
                "IsNull(dm.no_poa, 1) as NOPOA, " +
                "IsNull(dm.MDC, 0) as MDC, " +
                "dm.mdrg as MDRG " + // string so no zero on null
                "From discharge_main dm " +
                "Where " + indicator + " is not null " +
                "Order By dm.HOSPID, dm.row_number";

            cmdInd = new SqlCommand(query, conn);
            cmdInd.CommandTimeout = global.options.QueryFlagTimeout;
            rdrInd = null;

            // The connection stays open for the whole read loop.
            conn.Open();
            try
            {
                try
                {
                    rdrInd = cmdInd.ExecuteReader();
                }
                catch (SqlException e)
                {
                    throw new Exception("NQICalcRARates.NQISetModule; Get " + indicator, e);
                }

                while (rdrInd.Read())
                {
                    // The arrays are reused from row to row, so every slot is reset first. X
                    // slots stay null for a discharge without present-on-admission data.
                    for (int i = 1; i <= Z; i++) ZCV[i] = 0;
                    NOPOA = (bool)rdrInd["NOPOA"];
                    for (int i = 1; i <= X; i++) XCV[i] = NOPOA ? (double?)null : 0;

                    KEY = rdrInd["KEY"].ToString();
                    HOSPID = rdrInd["HOSPID"].ToString();
                    SEXCAT = int.Parse(rdrInd["SEXCAT"].ToString());
                    AGEDCAT = int.Parse(rdrInd["AGEDCAT"].ToString());
                    BWHTCAT = int.Parse(rdrInd["BWHTCAT"].ToString());
                    PAYCAT = int.Parse(rdrInd["PAYCAT"].ToString());
                    RACECAT = int.Parse(rdrInd["RACECAT"].ToString());
                    QIValue = bool.Parse(rdrInd["QIValue"].ToString());
                    // "" for a null _pal flag, otherwise "1" or "0"
                    QValue = rdrInd["QValue"] == DBNull.Value ? "" : bool.Parse(rdrInd["QValue"].ToString()) ? "1" : "0";
                    DISCWT = double.Parse(rdrInd["DISCWT"].ToString());
                    MDC = int.Parse(rdrInd["MDC"].ToString());
                    MDRG = rdrInd["MDRG"].ToString();

                    // Each category takes its own ra_formats row, else the indicator's OTHER row;
                    // an index of 0 or less sets nothing.
                    SIDX = FormatIndex(N, "SEXCAT", SEXCAT);
                    AIDX = FormatIndex(N, "AGEDCAT", AGEDCAT);
                    BIDX = FormatIndex(N, "BWHTCAT", BWHTCAT);
                    DIDX = FormatIndex(N, "MDRG", MDRG);
                    MIDX = FormatIndex(N, "MDC", MDC);

                    SetFlag(SIDX);
                    SetFlag(AIDX);
                    SetFlag(BIDX);
                    SetFlag(DIDX);
                    // An MDRG index of -1 sends the discharge to its MDC category.
                    if (DIDX == -1) SetFlag(MIDX);

                    QI = (QIValue == true) ? "1" : "0";
                    P1 = QValue;

                    CalculateDischargeExpected(KEY);
                }
            }
            finally
            {
                if (rdrInd != null) rdrInd.Close();
                conn.Close();
            }
        }

        /// <summary>
        /// ra_value of (N, format, key), falling back to (N, format, "OTHER"); 0 (no covariate)
        /// when the indicator has neither row.
        /// </summary>
        private int FormatIndex(int N, string format, object key)
        {
            drRA = dtRA.Rows.Find(new object[] { N, format, key });
            if (drRA == null)
                drRA = dtRA.Rows.Find(new object[] { N, format, "OTHER" });
            return drRA == null ? 0 : int.Parse(drRA["ra_value"].ToString());
        }

        private void SetFlag(int idx)
        {
            if (idx <= 0) return;
            ZCV[idx] = 1;
            if (!NOPOA) XCV[idx] = 1;
        }
    }
}
