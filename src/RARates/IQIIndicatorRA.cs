/*
 * Computes risk-adjustment covariates for each discharge of one IQI indicator and passes them to
 * the base-class routine that stores expected values. The constructor loads the module's
 * ra_formats rows into an in-memory table keyed by indicator number, format name and key value.
 * IQISetModule then clears earlier discharge_expected rows for the indicator and streams the
 * qualifying discharges. For each discharge it maps sex, age category, MDC and APR-DRG with risk
 * level to covariate slots through that table, adds indicator-specific flags, and calls
 * CalculateDischargeExpected. The per-row values (ZCV, XCV, KEY, the flags) live in shared
 * base-class fields, so rows must be handled strictly one after another.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using CPHRE.DataApplicationBlock;

namespace RARates
{
  /// <summary>
  ///   Please see comments in NQIIndicatorRA.cs
  /// </summary>
  internal class IQIIndicatorRA : QIRARates
  {
    public IQIIndicatorRA(string mod)
    {
      // Paths are built from the base-class raFolder; for module "IQI" the work folder is raFolder
      // + "IQI\work\".
      module = mod;
      raDefFolder = raFolder + module + "\\";
      raWorkFolder = raFolder + module + "\\work\\";
      conn = new SqlConnection(QUALANIX.global.ExtractStringFromSS(QUALANIX.global.dbSecureConnString));
      ClearModWorkFiles();
      query = "Select * from ra_formats where module = @module";
      try
      {
        // The composite key lets Rows.Find resolve a covariate slot from (indicator number, format
        // name, key value) for every discharge with no further queries; a SqlException here is
        // rethrown wrapped.
        dtRA = SqlHelper.ExecuteDataset(conn, CommandType.Text, query, new SqlParameter("@module", module)).Tables[0];
        // Set the primary key
        dtRA.PrimaryKey = new DataColumn[3] { dtRA.Columns["indicator_number"], dtRA.Columns["format"], dtRA.Columns["key_value"] };
      }
      catch(SqlException ex)
      {
        throw new Exception("Getting IQI ra_formats. ", ex);
      }
    }

    /// <summary>
    /// Called once per indicator with that indicator's covariate counts: ZLen sizes ZCV and XLen
    /// sizes XCV. Earlier expected rows for this module and indicator are deleted first, so a rerun
    /// replaces them rather than adding to them.
    /// </summary>
    public void IQISetModule(int N, string PS, int ZLen, int XLen)
    {
      indicator_number = N;
      query = "Delete discharge_expected " +
              "From discharge_expected disxp " +
              " Join indicators indic on indic.id = disxp.indicator_id " + 
              " Where indic.module = @module " +
              " And  indic.indicator_number = " +
              indicator_number.ToString();
      try
      {
        SqlHelper.ExecuteNonQuery(conn, CommandType.Text, query, new SqlParameter("@module", module));
      }
      catch (SqlException sqlEx)
      {
        throw new Exception("IQICalcRARages.IQISetModule; " +
                    "Deleting discharge_expected for IQI" + indicator_number.ToString(), sqlEx);
      }

      Z = ZLen;
      X = XLen;
      // Each array is one longer than its count because slots are numbered from 1, so index 0 is
      // never used.
      ZCV = new double[Z + 1];
      XCV = new double?[X + 1];

      indicator = module + indicator_number.ToString();
      // Builds a zero-padded indicator code: 9 gives "09", 11 gives "011" cut to "11", and 111
      // gives "0111" cut to "111".
      fInd = "0" + indicator_number.ToString();
      if (fInd.Length == 4)
      {
        fInd = fInd.Substring(fInd.Length - 3, 3);
      }
      else
      {
        fInd = fInd.Substring(fInd.Length - 2, 2);
      }
      HOSPID = "";
      KEY = "";

      // The indicator name is used as a column name, so it is bracket-quoted with any ']' doubled;
      // module "IQI" and number 9 give [IQI9].
      string indicatorColumn = "[" + indicator.Replace("]", "]]") + "]";

      // Only discharges with a non-null value in the indicator column are read, ordered by
      // hospital and then row number. A payer or race that is null or 0 becomes 6, and each ICD
      // subquery yields 1 when any diagnosis or procedure of the discharge is in the named set.
      query = "Select dm.row_number as [KEY],  " +
              " dm.HOSPID,  " +
              " lka.age_cat_id as POPCAT,   " + // IQI uses age_cat.
              " lka.age_cat_id as AGECAT,  " +
              " sex as SEXCAT,    " +
              " Case IsNull(dm.payer, 0)     " +
                  " when null Then 6     " +
                  " When 0 Then 6     " + 
                  " Else dm.payer " + 
              " End as PAYCAT,   " +
              " Case IsNull(dm.race, 0)     " +
                  " when null Then 6     " +
                  " When 0 Then 6     " + 
                  " Else dm.race " + 
              " End as RACECAT,   " +
              indicatorColumn +" as QIValue,  " +
              " IsNull(apr_drg, 0) as APRDRG, " +
              " IsNull(riskmort, 0) AS RISKMORT, " +
              " IsNull(xriskmort, 0) AS XRISKMORT,  " +
              " 1 as DISCWT, " +
              " IsNull(no_poa,  1) as NOPOA,  " +
              " MDRG,  " +
              " Case     " +
                  " When (atype != 4 And (asource = 2 Or point_of_origin = 4)) Then 1     " +
                  " Else 0 " +
              " End As TRNSFER,   " +
              " Case      " +
                  " When asource != 0 And point_of_origin = 0 Then 1     " +
                  " Else 0 " +
              " End As NOPOUB04,   " +
              " Case " +
                  " When (select count(*) from discharge_diagnoses dd " +
                  " Join icd9cm_codes icd On icd.code = dd.Code  " +
                  " Where dd.row_number = dm.row_number " +
                  " AND icd.set_name = 'PRAAARD') > 0 Then 1 else 0 End As RUPTURED,  " +
              " Case " +
                  " When (select count(*) from discharge_procedures pr " +
                  " Join icd9cm_codes icd On icd.code = pr.Code  " +
                  " Where pr.row_number = dm.row_number " +
                  " AND icd.set_name = 'PRPAN2P') > 0 Then 1 else 0 End As WHIPPLE,  " +
              " IsNull(dm.MDC, 0) as MDC, " +
              " dm.mdrg " +
              " From discharge_main dm " +
              " Join lookup_age lka On dm.age = lka.age " +
              " Where " + indicatorColumn +  " is not null " + 
              " Order By dm.HOSPID,  dm.row_number";

      // Reading uses its own timeout from the global options, since the subqueries run once per
      // discharge row.
      cmdInd = new SqlCommand(query, conn);
      cmdInd.CommandTimeout = QUALANIX.global.options.QueryFlagTimeout; 
      rdrInd = null;
      // The connection stays open for the whole reader loop and is closed after the last row.
      conn.Open();
      try { rdrInd = cmdInd.ExecuteReader(); }
      catch (SqlException sqlEx)
      {
        conn.Close();
        throw new Exception("IQICalcRates.IQISetModule; Get IQI" + fInd, sqlEx);
      }

      while (rdrInd.Read())
      {
        // The arrays are reused across rows, so both are reset here. With NOPOA true every XCV
        // slot stays null; otherwise each starts at 0.
        for (int i = 1; i <= Z; i++) { ZCV[i] = 0; }
        NOPOA = (bool)rdrInd["NOPOA"];
        for (int i = 1; i <= X; i++)
        {
          XCV[i] = null;
          if (!NOPOA) { XCV[i] = 0; }
        }

        KEY = rdrInd["KEY"].ToString();
        HOSPID = rdrInd["HOSPID"].ToString();
        // int.Parse and bool.Parse throw on unexpected text, which ends the whole indicator run.
        POPCAT = int.Parse(rdrInd["POPCAT"].ToString());
        AGECAT = rdrInd["AGECAT"].ToString();
        SEXCAT = int.Parse(rdrInd["SEXCAT"].ToString());
        PAYCAT = int.Parse(rdrInd["PAYCAT"].ToString());
        RACECAT = int.Parse(rdrInd["RACECAT"].ToString());
        QIValue = bool.Parse(rdrInd["QIValue"].ToString());
        string APRDRG = rdrInd["APRDRG"].ToString();
        string RISKMORT = rdrInd["RISKMORT"].ToString();
        string XRISKMORT = rdrInd["XRISKMORT"].ToString();
        DISCWT = double.Parse(rdrInd["DISCWT"].ToString());

        TRNSFER = rdrInd["TRNSFER"].ToString() == "1" ? true : false;
        NOPOUB04 = rdrInd["NOPOUB04"].ToString() == "1" ? true : false;
        RUPTURED = rdrInd["RUPTURED"].ToString() == "1" ? true : false;
        WHIPPLE = rdrInd["WHIPPLE"].ToString() == "1" ? true : false;
        MDC = int.Parse(rdrInd["MDC"].ToString());
        MDRG = rdrInd["MDRG"].ToString();
        
        ///// SET INDEXES

        //setting SIDX;
        SIDX = int.Parse(dtRA.Rows.Find(new object[] { N, "SEXCAT", SEXCAT })["ra_value"].ToString());
          
        //setting AIDX;
        drRA = dtRA.Rows.Find(new object[] { N, "POPCAT", POPCAT });
        // An age category with no row of its own falls back to the indicator's "OTHER" row. Sex
        // has no such fallback, so each sex value needs its own row or the lookup throws.
        if (drRA == null)
        {
          AIDX = int.Parse(dtRA.Rows.Find(new object[] { N, "POPCAT", "OTHER" })["ra_value"].ToString());
        }
        else
        {
          AIDX = int.Parse(drRA["ra_value"].ToString());
        }

        //setting MIDX;
        drRA = dtRA.Rows.Find(new object[] { N, "MDC", MDC });
        // An MDC with no row of its own uses the indicator's "other" row.
        if (drRA == null)
        {
          MIDX = int.Parse(dtRA.Rows.Find(new object[] { N, "MDC", "other" })["ra_value"].ToString());
        }
        else
        {
          MIDX = int.Parse(drRA["ra_value"].ToString());
        }


        //setting ZIDX;
        string tAPRDRG = ("000" + APRDRG.ToString()).Substring(APRDRG.Length, 3); // Left-pads with zeros: '1' to '001', '11' to '011'
        // Catenate 3-char string to number.    

        string RARiskMort = tAPRDRG + int.Parse(RISKMORT);

        // The key is the 3-digit DRG followed by the risk level without leading zeros: DRG "1"
        // with risk "2" gives "0012". If neither this key nor "other" exists, drRA stays null and
        // the next line throws.
        drRA = dtRA.Rows.Find(new object[] { N, "APRDRG", RARiskMort });

        if (drRA == null)
        {
          drRA = dtRA.Rows.Find(new object[] { N, "APRDRG", "other" });
        }
        ZIDX = int.Parse(drRA["ra_value"].ToString());

        // Same lookup using XRISKMORT, so ZCV and XCV can select different DRG slots for one
        // discharge.
        string XRARiskMort = tAPRDRG + int.Parse(XRISKMORT);

        //setting XIDX;
        drRA = dtRA.Rows.Find(new object[] { N, "APRDRG", XRARiskMort });
        if (drRA == null)
        {
          drRA = dtRA.Rows.Find(new object[] { N, "APRDRG", "other" });
        }
        XIDX = int.Parse(drRA["ra_value"].ToString());


        //setting MIDX;
        MIDX = int.Parse(dtRA.Rows.Find(new object[] {N, "MDC", MDC}) != null ? dtRA.Rows.Find(new object[] {N, "MDC", MDC})["ra_value"].ToString()
               : dtRA.Rows.Find(new object[] { N, "MDC", "other" })["ra_value"].ToString());

        // A positive index sets its slot to 1. A DRG index of -1 makes the MDC slot be used
        // instead: SIDX 2, AIDX 5, ZIDX -1 and MIDX 12 set ZCV[2], ZCV[5] and ZCV[12].
        if (SIDX > 0) { ZCV[SIDX] = 1; }
        if (AIDX > 0) { ZCV[AIDX] = 1; }
        if (ZIDX > 0) { ZCV[ZIDX] = 1; }
        if ((ZIDX == -1)&(MIDX > 0)) { ZCV[MIDX] = 1; }

        // XCV gets flags only when POA data is present, matching the null reset above.
        if (!NOPOA)
        {
          if (SIDX > 0) { XCV[SIDX] = 1; }
          if (AIDX > 0) { XCV[AIDX] = 1; }
          if (XIDX > 0) { XCV[XIDX] = 1; }
          if ((XIDX == -1) & (MIDX > 0)) { XCV[MIDX] = 1; }
        }

        // IQI specific indicators;
        IQIIndicatorSpecific();
        
        // Calculate QI Value flag (for the output file) and D value;
        QI = (QIValue == true) ? "1" : "0";
        // P1 is empty for rows without POA data and "0" otherwise. QI, P1 and both vectors must
        // all be set before CalculateDischargeExpected reads them for this KEY.
        P1 = "";
        if (!NOPOA) { P1 = "0"; }

        CalculateDischargeExpected(KEY);  // QIRARates function
      }  // End read data loop

      // The reader and connection are closed only after the last row has been processed.
      rdrInd.Close();
      conn.Close();
    }


    /// <summary>
    /// For fInd "09" with Z and X both 2, the header is "KEY,HOSPID,YT09,P1,ZCV1,ZCV2,XCV1,XCV2",
    /// with no comma after the last XCV.
    /// </summary>
    private void WriteDischargeHeader()
    {
      StringBuilder header = new StringBuilder();

      header.Append("KEY,HOSPID,YT" + fInd.ToString() + ",P1,");
      for (int i = 1; i <= Z; i++) { header.Append("ZCV" + i.ToString() + ","); }
      for (int i = 1; i <= X; i++)
      {
        if (i == X) { header.Append("XCV" + i.ToString()); }
        else { header.Append("XCV" + i.ToString() + ","); }
      }
    }


    /// <summary>
    /// Adds fixed-slot flags for the listed indicators on top of the table-driven slots; other
    /// indicator numbers get none. Each slot number must lie within the Z and X counts given to
    /// IQISetModule, or the assignment throws IndexOutOfRangeException.
    /// </summary>
    private void IQIIndicatorSpecific()
    {
      switch (indicator_number)
      {
        case 9:
          if (WHIPPLE) { ZCV[7] = 1; }
          if (!NOPOA)
          {
            if (WHIPPLE) { XCV[7] = 1; }
          }
          break;
        case 11:
          if (RUPTURED) { ZCV[11] = 1; }
          if (!NOPOA)
          {
            if (RUPTURED) { XCV[11] = 1; }
          }
          break;
        case 13:
          if (TRNSFER) { ZCV[16] = 1; }
          if (!NOPOA)
          {
            if (TRNSFER) { XCV[16] = 1; }
          }
          break;
        case 15:
          if (TRNSFER) { ZCV[26] = 1; }
          if (!NOPOA)
          {
            if (TRNSFER) { XCV[26] = 1; }
          }
          break;
        case 16:
          if (TRNSFER) { ZCV[27] = 1; }
          // Indicator 16 can set two slots for one discharge, one for transfer and one for the
          // point-of-origin flag.
          if (NOPOUB04) { ZCV[28] = 1; }

          if (!NOPOA)
          {
            if (TRNSFER) { XCV[27] = 1; }
            if (NOPOUB04) { XCV[28] = 1; }
          }
          break;
        case 17:
          if (NOPOUB04) { ZCV[29] = 1; }
          if (!NOPOA)
          {
            if (NOPOUB04) { XCV[29] = 1; }
          }
          break;
        case 18:
          if (TRNSFER) { ZCV[24] = 1; }
          if (!NOPOA)
          {
            if (TRNSFER) { XCV[24] = 1; }
          }
          break;
        case 19:
          if (TRNSFER) { ZCV[16] = 1; }
          if (NOPOUB04) { ZCV[17] = 1; }

          if (!NOPOA)
          {
            if (TRNSFER) { XCV[16] = 1; }
            if (NOPOUB04) { XCV[17] = 1; }
          }
          break;
        case 20:
          if (TRNSFER) { ZCV[28] = 1; }
          if (!NOPOA)
          {
            if (TRNSFER) { XCV[28] = 1; }
          }
          break;
        case 30:
          if (TRNSFER) { ZCV[20] = 1; }
          if (NOPOUB04) { ZCV[21] = 1; }

          if (!NOPOA)
          {
            if (TRNSFER) { XCV[20] = 1; }
            if (NOPOUB04) { XCV[21] = 1; }
          }
          break;
        case 111:
          if (RUPTURED) { ZCV[11] = 1; }
          if (!NOPOA)
          {
            if (RUPTURED) { XCV[11] = 1; }
          }
          break;
        case 112:
          if (RUPTURED) { ZCV[11] = 1; }
          if (!NOPOA)
          {
            if (RUPTURED) { XCV[11] = 1; }
          }
          break;
        case 113:
          if (RUPTURED) { ZCV[11] = 1; }
          if (!NOPOA)
          {
            if (RUPTURED) { XCV[11] = 1; }
          }
          break;
        case 114:
          if (RUPTURED) { ZCV[11] = 1; }
          if (!NOPOA)
          {
            if (RUPTURED) { XCV[11] = 1; }
          }
          break;
        case 171:
          if (NOPOUB04) { ZCV[29] = 1; }
          if (!NOPOA)
          {
            if (NOPOUB04) { XCV[29] = 1; }
          }
          break;
        case 172:
          if (NOPOUB04) { ZCV[29] = 1; }
          if (!NOPOA)
          {
            if (NOPOUB04) { XCV[29] = 1; }
          }
          break;
        case 173:
          if (NOPOUB04) { ZCV[29] = 1; }
          if (!NOPOA)
          {
            if (NOPOUB04) { XCV[29] = 1; }
          }
          break;
        case 901:
          if (WHIPPLE) { ZCV[7] = 1; }
          if (!NOPOA)
          {
            if (WHIPPLE) { XCV[7] = 1; }
          }
          break;
        case 902:
          if (WHIPPLE) { ZCV[7] = 1; }
          if (!NOPOA)
          {
            if (WHIPPLE) { XCV[7] = 1; }
          }
          break;
      }
    }
  }
}
