using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using CPHRE.DataApplicationBlock;
using QUALANIX;

namespace RARates
{
    /// <summary>
    /// Runs the discharge-level risk adjustment of every module, one after another: IQI and PDI
    /// for each indicator the indicators table marks risk_adjust_discharge = 'Y', then NQI and PSI
    /// through their own calculation classes. The modules' notifications are passed on through
    /// QINotification. Any failure is thrown to the caller, with the module and indicator that
    /// were running in the message.
    /// </summary>
    public class RiskAdj
    {
        /// <summary>
        /// Highest covariate slot that the indicator-specific code of IQIIndicatorRA and
        /// PDIIndicatorRA writes (PDI 12 writes slot 34); the arrays are never sized below it.
        /// </summary>
        private const int FixedCovariateSlots = 34;

        private SqlConnection conn;

        public RiskAdj()
        {
            conn = new SqlConnection(global.ExtractStringFromSS(global.dbSecureConnString));
        }

        // Notification event;
        public event QINotificationEventHandler QINotification;
        // Trigger the notification event;
        protected virtual void Notify(QINotificationEventArgs e)
        {
            if (QINotification != null)
                QINotification(this, e);
        }

        private void PassOn(object sender, QINotificationEventArgs e)
        {
            Notify(e);
        }

        public void CalculateRiskAdjustments()
        {
            // step records the module and indicator in progress for the error message.
            string step = "";
            try
            {
                step = "IQI";
                IQIIndicatorRA iqi = null;
                foreach (int n in GetRiskAdjustedIndicators("IQI"))
                {
                    step = "IQI" + n.ToString();
                    if (iqi == null) iqi = new IQIIndicatorRA("IQI");
                    Notify(new QINotificationEventArgs("IQI", n, "started"));
                    iqi.IQISetModule(n, "IQI", CovariateCount("IQI", n, "NOPOA"), CovariateCount("IQI", n, "POA"));
                }

                step = "PDI";
                PDIIndicatorRA pdi = null;
                foreach (int n in GetRiskAdjustedIndicators("PDI"))
                {
                    step = "PDI" + n.ToString();
                    if (pdi == null) pdi = new PDIIndicatorRA("PDI");
                    Notify(new QINotificationEventArgs("PDI", n, "started"));
                    pdi.PDISetModule(n, "PDI", CovariateCount("PDI", n, "NOPOA"), CovariateCount("PDI", n, "POA"));
                }

                // NQI and PSI run their own fixed lists, when the database risk-adjusts the module.
                step = "NQI";
                if (GetRiskAdjustedIndicators("NQI").Count > 0)
                {
                    NQICalcRARates nqi = new NQICalcRARates();
                    nqi.QINotification += new QINotificationEventHandler(PassOn);
                    nqi.CalculateRates();
                }

                step = "PSI";
                if (GetRiskAdjustedIndicators("PSI").Count > 0)
                {
                    PSICalcRARates psi = new PSICalcRARates();
                    psi.QINotification += new QINotificationEventHandler(PassOn);
                    psi.CalculateRates();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Application Exception in CalculateRiskAdjustments; " + step, ex);
            }
        }

        /// <summary>
        /// Numbers of the module's indicators that are risk-adjusted at discharge level.
        /// </summary>
        private ArrayList GetRiskAdjustedIndicators(string module)
        {
            string query = "Select indicator_number From indicators " +
                " Where module = @module And risk_adjust_discharge = 'Y' " +
                " Order By indicator_number";
            DataTable dt = SqlHelper.ExecuteDataset(conn, CommandType.Text, query,
                new SqlParameter("@module", module)).Tables[0];

            ArrayList numbers = new ArrayList();
            foreach (DataRow dr in dt.Rows)
                numbers.Add(Convert.ToInt32(dr["indicator_number"]));
            return numbers;
        }

        /// <summary>
        /// Length of a covariate array (Z for "NOPOA", X for "POA"): at least the number of
        /// coefficient lines after the intercept in QI50_MOD_NN_POA/NOPOA.csv, the highest
        /// ra_formats index of the indicator, and the fixed indicator-specific slots.
        /// </summary>
        private int CovariateCount(string module, int n, string poa)
        {
            int count = FixedCovariateSlots;

            // Same folder and name as QIRARates.CalculateDischargeExpected reads.
            string fileName = string.Format("{0}rawork\\{1}\\QI50_{1}_{2:00}_{3}.csv",
                global.CommonAppDataFiles, module, n, poa);
            if (File.Exists(fileName))
                count = Math.Max(count, File.ReadAllLines(fileName).Length - 1);

            string query = "Select ra_value From ra_formats " +
                " Where module = @module And indicator_number = @indicator_number";
            DataTable dt = SqlHelper.ExecuteDataset(conn, CommandType.Text, query,
                new SqlParameter("@module", module), new SqlParameter("@indicator_number", n)).Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                int raValue;
                if (int.TryParse(dr["ra_value"].ToString(), out raValue))
                    count = Math.Max(count, raValue);
            }
            return count;
        }
    }
}
