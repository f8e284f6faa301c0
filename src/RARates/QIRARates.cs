/*
 * Computes risk-adjusted expected values for quality indicators and inserts one row per discharge
 * into the discharge_expected table. Indicators come from the indicators table joined to
 * indicator_rates (has_poa = 'N') for the current module. CalculateDischargeExpected scores one
 * discharge from coefficient CSVs in raDefFolder. ExecuteRAPrediction runs an external program on
 * a Prediction_*.xml file, ReadRA loads per-discharge prediction CSVs from raWorkFolder, and
 * CalculateRA writes fixed values for discharges flagged for an indicator. The caller must first
 * set module, the folders, conn and, for single-discharge scoring, Z, X, ZCV, XCV, NOPOA, QI and
 * P1; the indicator loops overwrite indicator_id, indicator_number and fInd as they go.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using CPHRE.DataApplicationBlock;

namespace RARates
{
    /// <summary>
    /// Holds configuration, per-indicator and per-discharge state as protected fields, so every
    /// method reads whatever the caller or the current loop last stored.
    /// </summary>
    class QIRARates
    {
        protected bool NOPRDAY;

        /// <summary>
        /// Ends in a backslash so that a file name can be appended directly.
        /// </summary>
        protected string raFolder = QUALANIX.global.CommonAppDataFiles + "rawork" + '\\';
        /// <summary>
        /// Folder of QI50_* coefficient CSVs and Prediction_*.xml files; file names are appended
        /// with no separator, so the path must end in one.
        /// </summary>
        protected string raDefFolder;
        /// <summary>
        /// Folder that ReadRA reads GEE_*_IndividualPredictions.csv from and that ClearModWorkFiles
        /// empties; it must also end in a separator.
        /// </summary>
        protected string raWorkFolder;
        /// <summary>
        /// Path of the executable that ExecuteRAPrediction starts.
        /// </summary>
        protected string raPrediction;
        protected string module;
        /// <summary>
        /// Overwritten for each indicator row by CalculateRA and ReadRA; CalculateDischargeExpected
        /// reads it to build its file names and query.
        /// </summary>
        protected int indicator_number;
        protected int indicator_id;
        protected string indicator;
        protected double intercept_term;
        protected double pop_rate;
        protected double intercept_term_wopoa;
        protected double pop_rate_wopoa;

        /// <summary>
        /// KEY and HOSPID, together with QI and P1, form the leading columns of a discharge line in
        /// WriteDischarge.
        /// </summary>
        protected string KEY;
        protected string HOSPID;
        protected string AGECAT;
        protected Int32 SEXCAT;
        protected Int32 PAYCAT;
        protected Int32 RACECAT;
        protected string P1;
        protected Int32 POPCAT;
        protected Int32 ADDRAPR;
        protected bool NOPOA;
        /// <summary>
        /// When true, CalculateDischargeExpected checks the NOPOA coefficient count against Z;
        /// otherwise it checks the POA count against X.
        /// </summary>
        protected bool TRNSFER;
        protected bool NOPOUB04;
        protected bool RUPTURED;
        protected bool WHIPPLE;
        protected Int32 MDC;
        protected string MDRG;

        protected Int32 SIDX;
        protected Int32 AIDX;
        protected Int32 DIDX;
        protected Int32 MIDX;
        protected Int32 XIDX;
        protected Int32 ZIDX;
        protected Int32 PIDX;
        protected Int32 BIDX;

        protected bool? QIValue;
        protected string QValue;
        /// <summary>
        /// Counts of no-POA (Z) and POA (X) covariates; ZCV and XCV are read from index 1 up to
        /// these counts, so the arrays need lengths of at least Z+1 and X+1, and index 0 is never
        /// read.
        /// </summary>
        protected Int32 Z;
        protected Int32 X;

        protected double[] ZCV;
        /// <summary>
        /// A null entry counts as 0 in the POA linear predictor and is written as an empty field by
        /// WriteDischarge, since a nullable with no value prints as an empty string.
        /// </summary>
        protected double?[] XCV;
        /// <summary>
        /// Multiplies the weights computed in CalculateDischargeExpected; with the default of 1.0
        /// the weights stay unscaled.
        /// </summary>
        protected double DISCWT = 1.0;
        protected Random UNIFORM;
        /// <summary>
        /// Indicator-number suffix used in prediction file names: 5 becomes "05", 12 stays "12" and
        /// 123 stays "123".
        /// </summary>
        protected string fInd;
        /// <summary>
        /// CalculateRA and ReadRA both call Open on this connection, and SqlConnection.Open throws
        /// if it is already open; ReadRA closes it when done.
        /// </summary>
        protected SqlConnection conn;
        protected SqlDataReader rdrInd;
        protected SqlCommand cmdInd;
        protected DataTable dtRA;
        protected DataRow drRA;
        protected string query;
        /// <summary>
        /// Outcome flag as text; CalculateDischargeExpected parses it with int.Parse, so it must
        /// hold an integer such as "0" or "1".
        /// </summary>
        protected string QI;

        public QIRARates() { UNIFORM = new Random(); }

        /// <summary>
        /// Deletes the files in raWorkFolder so that a new run starts clean, but keeps the
        /// regression analysis CSVs and any .def or .exe files.
        /// </summary>
        protected void ClearModWorkFiles()
        {
            // An empty string means there is no work folder to clear.
            if (raWorkFolder == "") return;

            DirectoryInfo di = new DirectoryInfo(raWorkFolder);
            FileInfo[] fi = di.GetFiles();

            foreach (FileInfo afi in fi)
            {
                // The two CSV names are compared in lower case, while ".def" and ".exe" are
                // matched case-sensitively.
                if (!afi.Name.ToLower().Contains("regressionanalysisgee.csv") && !afi.Name.Contains(".def") && !afi.Name.Contains(".exe") && !afi.Name.ToLower().Contains("regressionanalysis.csv"))
                {
                    // The first file that can't be deleted stops the loop; files deleted before it
                    // stay deleted.
                    try { afi.Delete(); }
                    catch (Exception ex) { throw new Exception("Cannot remove existing regression analysis work file: " + afi.Name + "_local", ex); }
                }
            }
        }

        /// <summary>
        /// Maps the module to the three-letter prefix of prediction names, e.g. "PSI" with fInd
        /// "03" gives "PPS03"; an unknown module yields "", so the name is fInd alone.
        /// </summary>
        protected string GetSASMOD()
        {
            string result = "";

            switch (module)
            {
                case "IQI": result = "PIQ"; break;
                case "NQI": result = "PNQ"; break;
                case "PDI": result = "PPD"; break;
                case "PSI": result = "PPS"; break;
            }

            return result;
        }

        /// <summary>
        /// Builds the header KEY,HOSPID,YT&lt;fInd&gt;,P1, then ZCV1..ZCVZ, then XCV1..XCVX with no
        /// comma after the last; when X is 0 the line ends with the comma after the last ZCV.
        /// </summary>
        protected void WriteDischargeHeader()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("KEY,HOSPID,YT" + fInd.ToString() + ",P1,");

            for (int z = 1; z <= Z; z++) sb.Append("ZCV" + z.ToString() + ",");
            for (int x = 1; x <= X; x++) 
            {
                if (x == X) sb.Append("XCV" + x.ToString());
                else sb.Append("XCV" + x.ToString() + ",");
            }
        }
        
        /// <summary>
        /// Builds a data line in the same column order as WriteDischargeHeader, with QI in the YT
        /// column.
        /// </summary>
        protected void WriteDischarge()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(KEY + "," + HOSPID + "," + QI + "," + P1 + ",");

            for (int z = 1; z <= Z; z++) sb.Append(ZCV[z].ToString() + ",");
            for (int x = 1; x <= X; x++)
            {
                if (x == X) sb.Append(Convert.IsDBNull(XCV[x]) ? "" : XCV[x].ToString());
                else sb.Append(Convert.IsDBNull(XCV[x]) ? "" : XCV[x].ToString() + ",");
            }
        }

        /// <summary>
        /// Scores one discharge: it sums intercept plus covariate times coefficient from the POA
        /// and NOPOA CSVs, turns each sum into a probability with the logistic function and inserts
        /// the two rates, numerators and weights under rowNumber.
        /// </summary>
        protected void CalculateDischargeExpected(string rowNumber)
        {
            string[] poaFields;
            string[] noPoaFields;
            string noPoaIntercept;
            string noPoaFileName;
            string poaFileName;
            double XZBETA = 0.0;
            double ZZBETA = 0.0;
            // The coefficient is the third comma-separated field of every line, the intercept line
            // included.
            int columnno = 2;

            // {2:00} pads the number, so module "PSI" with indicator 3 gives raDefFolder +
            // "QI50_PSI_03_NOPOA.csv".
            noPoaFileName = string.Format("{0}QI50_{1}_{2:00}_NOPOA.csv", raDefFolder, module, indicator_number);       
            poaFileName = string.Format("{0}QI50_{1}_{2:00}_POA.csv", raDefFolder, module, indicator_number);       

            // Only the existence of the two files is checked here.
            FileInfo poaFile = new FileInfo(poaFileName);
            FileInfo noPoaFile = new FileInfo(noPoaFileName);

            // If either file is missing, nothing is inserted for this discharge.
            if (!poaFile.Exists || !noPoaFile.Exists) return;

            // The first line of each file holds the intercept that starts the sum.
            StreamReader poaReader = new StreamReader(poaFileName);
            string poaLine = poaReader.ReadLine();
            poaFields = poaLine.Split(new string[] { "," }, StringSplitOptions.None);
            string poaIntercept = poaFields[columnno];
            double temp;
            if (!double.TryParse(poaIntercept, out temp)) throw new InvalidOperationException(string.Format("Can't parse \"{0}\" as Double , input file :{1}", poaIntercept, poaFileName));

            XZBETA = temp;

            StreamReader noPoaReader = new StreamReader(noPoaFileName);
            string noPoaLine = noPoaReader.ReadLine();
            noPoaFields = noPoaLine.Split(new string[] { "," }, StringSplitOptions.None);
            noPoaIntercept = noPoaFields[columnno];
            if (!double.TryParse(noPoaIntercept, out temp)) throw new InvalidOperationException(string.Format("Can't parse \"{0}\" as Double , input file :{1}", noPoaIntercept, noPoaFileName));

            ZZBETA = temp;
            poaLine = poaReader.ReadLine();
            noPoaLine = noPoaReader.ReadLine();
            int lineNumber = 1;
            // Coefficient lines are read in pairs, and the loop stops when the shorter file ends.
            while ((poaLine != null) && (noPoaLine != null))
            {
                // Only the file that matches NOPOA is checked against its covariate count; e.g.
                // with X = 3, a fourth POA coefficient line throws at lineNumber 4.
                if (NOPOA && lineNumber > Z)
                    throw new InvalidOperationException(string.Format("number of coefficients in file {0} is more than expected , expected :{1}", noPoaFileName, Z));
                if (!NOPOA && lineNumber > X)
                    throw new InvalidOperationException(string.Format("number of coefficients in file {0} is more than expected , expected :{1}", poaFileName, X));

                poaFields = poaLine.Split(new string[] { "," }, StringSplitOptions.None);
                string XEBETAstr = poaFields[columnno];
                double XEBETA;
                if (!double.TryParse(XEBETAstr, out XEBETA)) throw new InvalidOperationException(string.Format("Can't parse \"{0}\" as Double , input file :{1}", XEBETAstr, poaFileName));

                noPoaFields = noPoaLine.Split(new string[] { "," }, StringSplitOptions.None);
                string ZEBETAstr = noPoaFields[columnno];
                double ZEBETA = 0;
                if (!double.TryParse(ZEBETAstr, out ZEBETA)) throw new InvalidOperationException(string.Format("Can't parse \"{0}\" as Double , input file :{1}", ZEBETAstr, noPoaFileName));

                // lineNumber starts at 1, matching the 1-based covariate arrays. Example:
                // intercept -2, coefficient 0.5 and ZCV[1] = 1 give ZZBETA = -1.5.
                ZZBETA = ZZBETA + ZCV[lineNumber] * ZEBETA;
                XZBETA = XZBETA + (XCV[lineNumber].HasValue?XCV[lineNumber].Value:0) * XEBETA;
                poaLine = poaReader.ReadLine();
                noPoaLine = noPoaReader.ReadLine();
                lineNumber++;
            }
            // One pair of readers is opened per discharge, so they are closed here rather than
            // left to the garbage collector.
            poaReader.Close();
            noPoaReader.Close();

            // Finds the indicator's id for this module and number; the insert below uses it from
            // the first row returned.
            string query = @" Select ind.id as indicator_id , ind.indicator_number, irt.intercept_term, irt.pop_rate, irt.intercept_term_wopoa, irt.pop_rate_wopoa 
                                     From indicators ind 
                                     Right Join indicator_rates irt On ind.id = irt.indicator_id 
                                     Where 
                                     ind.module = @module 
                                     and irt.has_poa = 'N' 
                                     and ind.indicator_number=@indicator_number";

            // Uses its own connection built from the secure connection string, not the shared conn
            // field.
            SqlConnection conn1 = new SqlConnection(QUALANIX.global.ExtractStringFromSS(QUALANIX.global.dbSecureConnString));
            SqlCommand cmd1 = new SqlCommand(query, conn1);
            cmd1.Parameters.AddWithValue("@module", (object)module ?? DBNull.Value);
            cmd1.Parameters.AddWithValue("@indicator_number", indicator_number);

            SqlDataAdapter adp = new SqlDataAdapter();
            adp.SelectCommand = cmd1;

            DataSet ds = new DataSet();
            conn1.Open();
            adp.Fill(ds);
            conn1.Close();

            DataRow indRow = ds.Tables[0].Rows[0];

            double indPopRate = double.Parse(indRow["pop_rate"] == System.DBNull.Value ? "0.0" : indRow["pop_rate"].ToString());
            double interceptTerm = double.Parse(indRow["intercept_term"] == System.DBNull.Value ? "0.0" : indRow["intercept_term"].ToString());
            double XYP1 = 0.0;
            double YP1Prime = 0.0;
            int Y = int.Parse(QI);

            // Logistic transform: XZBETA = 0 gives 0.5, and XZBETA = -1.5 gives about 0.2231 /
            // 1.2231 ≈ 0.182.
            XYP1 = Math.Exp(XZBETA) / (1 + Math.Exp(XZBETA));
            // With no P1 the weight is (1 - Y) * DISCWT. Otherwise it is (1 - P1) * DISCWT, and a
            // P1 of 1 with Y = 1 resets Y to 0, so both wtd_num and weight become 0.
            if (P1 == "")
            {
                YP1Prime = (1 - Y) * DISCWT;
            }
            else
            {
                YP1Prime = (1.0 - double.Parse(P1)) * DISCWT;
                if ((double.Parse(P1) == 1.0) && (Y == 1))
                {
                    Y = 0;
                }
            }

            // The no-POA side starts with weight DISCWT and does not use P1; its numerator comes
            // straight from QI.
            double ZYP1 = Math.Exp(ZZBETA) / (1 + Math.Exp(ZZBETA));
            double ZYP1Prime = DISCWT;
            int ZY = int.Parse(QI);

            // A Y that is still 1 forces the weight to 1.0. E.g. P1 "" with Y = 1 gives 0 above
            // and then 1.0 here, while P1 "0.25" with Y = 0 keeps 0.75.
            if (Y == 1)
            { YP1Prime = 1.0; }

            if (ZY == 1)
            { ZYP1Prime = 1.0; }

            string queryUPD = @"INSERT INTO discharge_expected (
                                                            indicator_id, row_number, 
                                                            wtd_num, rate, weight,
                                                            wtd_num_wopoa, rate_wopoa, weight_wopoa) 
                                    VALUES (@indicator_id, @row_number, @wtd_num, @rate, @weight, @wtd_num_wopoa, @rate_wopoa, @weight_wopoa)";

            conn1.Open();

            cmd1.CommandText = queryUPD;
            // Clearing the parameters means the insert receives only its own eight parameters, not
            // the select's @module and @indicator_number.
            cmd1.Parameters.Clear();
            cmd1.Parameters.AddWithValue("@indicator_id", indRow["indicator_id"]);
            // A null row number is stored as NULL.
            cmd1.Parameters.AddWithValue("@row_number", (object)rowNumber ?? DBNull.Value);
            cmd1.Parameters.AddWithValue("@wtd_num", Y);
            cmd1.Parameters.AddWithValue("@rate", XYP1);
            cmd1.Parameters.AddWithValue("@weight", YP1Prime);
            cmd1.Parameters.AddWithValue("@wtd_num_wopoa", ZY);
            cmd1.Parameters.AddWithValue("@rate_wopoa", ZYP1);
            cmd1.Parameters.AddWithValue("@weight_wopoa", ZYP1Prime);
            cmd1.ExecuteNonQuery();

            conn1.Close();
        }

        /// <summary>
        /// Runs the external prediction program on
        /// raDefFolder\Prediction_&lt;prefix&gt;&lt;fInd&gt;.xml and waits for it. The name comes
        /// from the module field (through GetSASMOD) and the fInd field, so fInd must already hold
        /// the indicator's suffix.
        /// </summary>
        protected void ExecuteRAPrediction(string module, int indicator_number)
        {
            string predictionName = GetSASMOD() + fInd;
            Process AHRQsas = new Process();
            AHRQsas.StartInfo.FileName = raPrediction;
            // The path is wrapped in double quotes so that a folder containing spaces stays one
            // argument.
            AHRQsas.StartInfo.Arguments = '"' + raDefFolder + "Prediction_" + predictionName + ".xml" + '"';
            int returnVal;

            try
            {
                AHRQsas.Start();
                // Blocks with no timeout until the program exits.
                AHRQsas.WaitForExit();
                returnVal = AHRQsas.ExitCode;

                // Any non-zero exit code counts as failure. This exception is caught and wrapped
                // by the catch below, so callers see the prediction name outside and the exit code
                // in the inner exception.
                if (returnVal != 0)
                {
                    throw new Exception("QUALANIXPrediction returned an error of " + returnVal + " for " + predictionName + ".  The latest Prediction Module may not be loaded - otherewise, please contact QUALANIX Quality Indicators Support at support@helpdesk.example");
                }
            }
            catch (Exception ex) { throw new Exception("QUALANIXPrediction " + predictionName, ex); }
            finally { AHRQsas.Close(); }
        }       

        /// <summary>
        /// For each indicator of the module whose POA coefficient file exists, inserts a fixed row
        /// for every discharge that has a value in that indicator's column.
        /// </summary>
        public void CalculateRA()
        {
            string query = @"Select ind.id, ind.indicator_number, irt.intercept_term, irt.pop_rate, irt.intercept_term_wopoa, irt.pop_rate_wopoa " +
                             " From indicators ind " +
                             " Right Join indicator_rates irt On ind.id = irt.indicator_id " +
                             " Where ind.module = @module and irt.has_poa = 'N' ";

            DataTable dt = null;

            try { dt = SqlHelper.ExecuteDataset(conn, CommandType.Text, query, new SqlParameter("@module", (object)module ?? DBNull.Value)).Tables[0]; }
            catch (SqlException ex) { throw new Exception(module + "CalcRates.ReadRA; Get IQI Indicator Rates", ex); }

            query = "INSERT INTO discharge_expected (indicator_id, row_number, wtd_num, rate, weight, wtd_num_wopoa, rate_wopoa, weight_wopoa) " +
                " VALUES (@indicator_id, @row_number, @wtd_num, @rate, @weight, @wtd_num_wopoa, @rate_wopoa, @weight_wopoa)";

            SqlCommand cmd = new SqlCommand(query, conn);
            SqlParameter prmIndId = new SqlParameter("@indicator_id", SqlDbType.Int);
            SqlParameter prmRowNum = new SqlParameter("@row_number", SqlDbType.Int);
            SqlParameter prmRate = new SqlParameter("@rate", SqlDbType.Float);
            SqlParameter prmWeight = new SqlParameter("@weight", SqlDbType.Float);
            SqlParameter prmRateWOPOA = new SqlParameter("@rate_wopoa", SqlDbType.Float);
            SqlParameter prmWeightWOPOA = new SqlParameter("@weight_wopoa", SqlDbType.Float);
            SqlParameter prmWtdNum = new SqlParameter("@wtd_num", SqlDbType.Float);
            SqlParameter prmWtdNumWOPOA = new SqlParameter("@wtd_num_wopoa", SqlDbType.Float);

            cmd.Parameters.Add(prmIndId);
            cmd.Parameters.Add(prmRowNum);
            cmd.Parameters.Add(prmRate);
            cmd.Parameters.Add(prmWeight);
            cmd.Parameters.Add(prmRateWOPOA);
            cmd.Parameters.Add(prmWeightWOPOA);
            cmd.Parameters.Add(prmWtdNum);
            cmd.Parameters.Add(prmWtdNumWOPOA);

            cmd.CommandTimeout = QUALANIX.global.options.QueryFlagTimeout;
            conn.Open();

            foreach (DataRow drInd in dt.Rows)
            {         
                // Null rate columns in the database are read as 0.0.
                indicator_id = int.Parse(drInd["id"].ToString());
                indicator_number = int.Parse(drInd["indicator_number"].ToString());
                intercept_term = double.Parse(drInd["intercept_term"] == System.DBNull.Value ? "0.0" : drInd["intercept_term"].ToString());
                pop_rate = double.Parse(drInd["pop_rate"] == System.DBNull.Value ? "0.0" : drInd["pop_rate"].ToString());
                intercept_term_wopoa = double.Parse(drInd["intercept_term_wopoa"] == System.DBNull.Value ? "0.0" : drInd["intercept_term_wopoa"].ToString());
                pop_rate_wopoa = double.Parse(drInd["pop_rate_wopoa"] == System.DBNull.Value ? "0.0" : drInd["pop_rate_wopoa"].ToString());

                prmIndId.Value = indicator_id;
                // Pads the indicator number to at least two digits: "0" + "12" = "012", then the
                // last two characters give "12", while "0123" keeps its last three, "123".
                fInd = "0" + indicator_number.ToString();
                indicator = indicator_number.ToString();
                if (fInd.Length == 4)
                    fInd = fInd.Substring(fInd.Length - 3, 3);
                else
                    fInd = fInd.Substring(fInd.Length - 2, 2);

                string rawPOAFile = String.Format("{0}QI50_{1}_{2:00}_POA.csv", raDefFolder, module, indicator_number);

                FileInfo  fiPOA = new FileInfo(rawPOAFile);

                if (fiPOA.Exists)
                {
                    double rateUnadj;
                    double rateUnadjWOPOA;
                    double yp1Prime;
                    double yp1PrimeUnadj;
                    double yp1PrimeUnadjWOPOA;
                    double p1;
                    double wnum;
                    double wnumUnadj;
                    double wnumUnadjWOPOA;

                    rateUnadj = 0.0;
                    rateUnadjWOPOA = 0.0;
                    yp1Prime = 0.0;
                    yp1PrimeUnadj = 1;
                    yp1PrimeUnadjWOPOA = 0.0;
                    p1 = 0.0;

                    // The column tested is module plus the unpadded number, e.g. PSI3; rows are
                    // ordered by hospital and then row number.
                    string q = string.Format(@"select * 
                                            from 
	                                            discharge_main dm 
                                                Left Join lookup_age lka On dm.age = lka.age 
                                                Left Join ra_flags raf ON dm.row_number = raf.row_number 
                                                Left Join ra_xflags rafx ON dm.row_number = rafx.row_number 
                                            Where {0}{1} is not null 
                                            Order By dm.HOSPID,  dm.row_number
                                            ", module, indicator_number);
            
                    DataTable dtRows = null;
            
                    try { dtRows = SqlHelper.ExecuteDataset(conn, CommandType.Text, q).Tables[0]; }
                    catch (SqlException f) { throw new Exception(module + "CalcRates.CalculateRA; Get " + indicator + " Indicator related Rows Query", f); }

                    foreach (DataRow drRows in dtRows.Rows)
                    {
                        // Every selected row is treated as an event, so each computed value below
                        // starts from 1.
                        string qi = "1";

                        prmRowNum.Value = int.Parse(drRows["row_number"].ToString());

                        wnum = double.Parse(qi);
                        wnumUnadj = double.Parse(qi);
                        wnumUnadjWOPOA = wnum;

                        // The rate scale is pop_rate / (pop_rate - intercept_term); e.g. 0.02 and
                        // 0.01 give 2.0.
                        rateUnadjWOPOA = pop_rate_wopoa / (pop_rate_wopoa - intercept_term_wopoa) * double.Parse(qi);
                        rateUnadj = pop_rate / (pop_rate - intercept_term) * double.Parse(qi);
                        
                        string p1Value = qi;

                        p1 = double.Parse(p1Value);

                        // p1Value is always "1" here, so the weight is (1 - 1) * 1 = 0, while
                        // weight_wopoa is 1.
                        if (p1Value == "") yp1Prime = (1.0 - p1) * yp1PrimeUnadj;
                        else yp1Prime = (1 - double.Parse(p1Value)) * yp1PrimeUnadj;

                        yp1PrimeUnadjWOPOA = yp1PrimeUnadj;

                        prmRate.Value = rateUnadj;
                        prmWeight.Value = yp1Prime;
                        prmRateWOPOA.Value = rateUnadjWOPOA;
                        prmWeightWOPOA.Value = yp1PrimeUnadjWOPOA;
                        prmWtdNum.Value = wnumUnadj;
                        prmWtdNumWOPOA.Value = wnumUnadjWOPOA;

                        // A failed insert stops both loops; rows already inserted are not rolled
                        // back by this method.
                        try { cmd.ExecuteNonQuery(); }
                        catch (SqlException f) { throw new Exception(module + "CalcRARates.ReadRA; " + cmd.CommandText, f); }
                    }
                }           
            }
        }

        /// <summary>
        /// For each indicator of the module, reads
        /// raWorkFolder\GEE_&lt;prefix&gt;&lt;fInd&gt;_IndividualPredictions.csv and inserts one
        /// discharge_expected row per data line; an indicator with no such file is skipped.
        /// </summary>
        public void ReadRA()
        {
            string predictionName = "";
            string lineNew;
            string[] s;

            string sql = @"Select ind.id, ind.indicator_number, irt.intercept_term, irt.pop_rate, irt.intercept_term_wopoa, irt.pop_rate_wopoa " +
                " From indicators ind " +
                " Right Join indicator_rates irt On ind.id = irt.indicator_id " +
                " Where ind.module = @module and irt.has_poa = 'N' ";

            DataTable dt = null;

            try { dt = SqlHelper.ExecuteDataset(conn, CommandType.Text, sql, new SqlParameter("@module", (object)module ?? DBNull.Value)).Tables[0]; }
            catch (SqlException ex) { throw new Exception(module + "CalcRates.ReadRA; Get IQI Indicator Rates", ex); }

            sql = "INSERT INTO discharge_expected (indicator_id, row_number, wtd_num, rate, weight, wtd_num_wopoa, rate_wopoa, weight_wopoa) " +
                " VALUES (@indicator_id, @row_number, @wtd_num, @rate, @weight, @wtd_num_wopoa, @rate_wopoa, @weight_wopoa)";

            SqlCommand cmd = new SqlCommand(sql, conn);
            SqlParameter prmIndId = new SqlParameter("@indicator_id", SqlDbType.Int);
            SqlParameter prmRowNum = new SqlParameter("@row_number", SqlDbType.Int);
            SqlParameter prmRate = new SqlParameter("@rate", SqlDbType.Float);
            SqlParameter prmWeight = new SqlParameter("@weight", SqlDbType.Float);
            SqlParameter prmRateWOPOA = new SqlParameter("@rate_wopoa", SqlDbType.Float);
            SqlParameter prmWeightWOPOA = new SqlParameter("@weight_wopoa", SqlDbType.Float);
            SqlParameter prmWtdNum = new SqlParameter("@wtd_num", SqlDbType.Float);
            SqlParameter prmWtdNumWOPOA = new SqlParameter("@wtd_num_wopoa", SqlDbType.Float);

            cmd.Parameters.Add(prmIndId);
            cmd.Parameters.Add(prmRowNum);
            cmd.Parameters.Add(prmRate);
            cmd.Parameters.Add(prmWeight);
            cmd.Parameters.Add(prmRateWOPOA);
            cmd.Parameters.Add(prmWeightWOPOA);
            cmd.Parameters.Add(prmWtdNum);
            cmd.Parameters.Add(prmWtdNumWOPOA);

            cmd.CommandTimeout = QUALANIX.global.options.QueryFlagTimeout;
            conn.Open();

            foreach (DataRow drInd in dt.Rows)
            {                
                indicator_id = int.Parse(drInd["id"].ToString());
                indicator_number = int.Parse(drInd["indicator_number"].ToString());
                intercept_term = double.Parse(drInd["intercept_term"] == System.DBNull.Value ? "0.0" : drInd["intercept_term"].ToString());
                pop_rate = double.Parse(drInd["pop_rate"] == System.DBNull.Value ? "0.0" : drInd["pop_rate"].ToString());
                intercept_term_wopoa = double.Parse(drInd["intercept_term_wopoa"] == System.DBNull.Value ? "0.0" : drInd["intercept_term_wopoa"].ToString());
                pop_rate_wopoa = double.Parse(drInd["pop_rate_wopoa"] == System.DBNull.Value ? "0.0" : drInd["pop_rate_wopoa"].ToString());

                prmIndId.Value = indicator_id;
                fInd = "0" + indicator_number.ToString();
                indicator = indicator_number.ToString();
                if (fInd.Length == 4)
                    fInd = fInd.Substring(fInd.Length - 3, 3);
                else
                    fInd = fInd.Substring(fInd.Length - 2, 2);

                predictionName = GetSASMOD() + fInd;

                string rawFile = raWorkFolder + "GEE_" + predictionName + "_IndividualPredictions.csv";
                
                double rateUnadj;
                double rateUnadjWOPOA;
                double yp1Prime;
                double yp1PrimeUnadj;
                double yp1PrimeUnadjWOPOA;
                double wnumerator;
                double wnumeratorUnadj;
                double wtdNum;
                double wtdWum;
                
                rateUnadj = 0.0;
                rateUnadjWOPOA = 0.0;                           
                yp1Prime = 0.0;                        
                yp1PrimeUnadj = 1;
                yp1PrimeUnadjWOPOA = 0.0;      

                FileInfo fiPredictions = new FileInfo(rawFile);

                if (fiPredictions.Exists)
                {
                    StreamReader predictionReader = new StreamReader(rawFile);
                    // The first read skips the header, and the second reads the first data line.
                    lineNew = predictionReader.ReadLine();
                    lineNew = predictionReader.ReadLine();

                    while (lineNew != null)
                    {
                        s = lineNew.Split(new string[] { "," }, StringSplitOptions.None);                         
                        // Column 0 is the row number, given as text; the Int parameter converts it
                        // when the insert runs, and lines with an empty first column are skipped.
                        prmRowNum.Value = s[0];

                        if (prmRowNum.Value.ToString() != "")
                        {
                            // Column 2 becomes wtd_num_wopoa and column 5 becomes wtd_num.
                            wnumerator = double.Parse(s[2]);
                            wnumeratorUnadj = double.Parse(s[5]);
                            wtdNum = wnumerator;

                            // Columns 3 and 7 are multiplied by the no-POA and POA rate scales;
                            // e.g. pop_rate 0.05, intercept_term 0.03 and s[7] = 0.1 give 2.5 *
                            // 0.1 = 0.25.
                            rateUnadjWOPOA = pop_rate_wopoa / (pop_rate_wopoa - intercept_term_wopoa) * double.Parse(s[3]);
                            rateUnadj = pop_rate / (pop_rate - intercept_term) * double.Parse(s[7]);
                         
                            string p1 = s[8];

                            wtdWum = double.Parse(s[10]);

                            // The weight is 1 minus column 8, or 1 minus column 10 when column 8
                            // is empty; weight_wopoa is always 1.
                            if (p1 == "") yp1Prime = (1.0 - wtdWum) * yp1PrimeUnadj;
                            else yp1Prime = (1.0 - double.Parse(s[8])) * yp1PrimeUnadj;
                            yp1PrimeUnadjWOPOA = yp1PrimeUnadj;
                            
                            prmRate.Value = rateUnadj;
                            prmWeight.Value = yp1Prime;
                            prmRateWOPOA.Value = rateUnadjWOPOA;
                            prmWeightWOPOA.Value = yp1PrimeUnadjWOPOA;
                            prmWtdNum.Value = wnumeratorUnadj;
                            prmWtdNumWOPOA.Value = wtdNum;

                            try { cmd.ExecuteNonQuery(); }
                            catch (SqlException f) { throw new Exception(module + "CalcRARates.ReadRA; " + cmd.CommandText, f); }
                        }

                        lineNew = predictionReader.ReadLine();
                    }

                    predictionReader.Close();
                }
            }

            // Closes the shared connection that this method opened.
            conn.Close();
        }
    }
}
