namespace QUALANIX
{
	/// <summary>
	/// One row of the INDICATORS table. Each caller fills only the columns it reads: the
	/// selection screen, the report generators and the report viewer use one constructor each.
	/// The 'Y'/'N' columns are turned into bools here.
	/// </summary>
	public class Indicator
	{
		public string module;
		public int indicatorNumber;
		public int id;
		public string target;
		public string name;
		public bool isSelected;
		public string colname;
		public string summaryTable;
		public bool summarizeNumerator;
		public bool summarizeDenominator;
		public bool riskAdjustDischarge;
		public bool riskAdjustPop;
		public bool isComposite;
		public bool hasRates;

		/// <summary>
		/// Used by WSelectIndicators; isSelected follows the checkbox from then on. riName is
		/// read from the same column as name, so it is not kept.
		/// </summary>
		public Indicator(int indicatorNumber, string module, string target, string name, string riName, bool isSelected)
		{
			this.indicatorNumber = indicatorNumber;
			this.module = module;
			this.target = target;
			this.name = name;
			this.isSelected = isSelected;
		}

		/// <summary>
		/// Used by the report generators for the indicators selected for a report.
		/// </summary>
		public Indicator(string module, int indicatorNumber, int id, string target, string colname, string summaryTable,
			string summarizeNum, string summarizeDen, string riskAdjustDischarge, string riskAdjustPop,
			string isComposite, string isSelected)
		{
			this.module = module;
			this.indicatorNumber = indicatorNumber;
			this.id = id;
			this.target = target;
			this.colname = colname;
			this.summaryTable = summaryTable;
			this.summarizeNumerator = IsYes(summarizeNum);
			this.summarizeDenominator = IsYes(summarizeDen);
			this.riskAdjustDischarge = IsYes(riskAdjustDischarge);
			this.riskAdjustPop = IsYes(riskAdjustPop);
			this.isComposite = IsYes(isComposite);
			this.isSelected = IsYes(isSelected);
		}

		/// <summary>
		/// Used by the report viewer to build the column headers of a report.
		/// </summary>
		public Indicator(string module, int indicatorNumber, string target, string colname, string hasRates,
			string riskAdjustDischarge, string riskAdjustPop)
		{
			this.module = module;
			this.indicatorNumber = indicatorNumber;
			this.target = target;
			this.colname = colname;
			this.hasRates = IsYes(hasRates);
			this.riskAdjustDischarge = IsYes(riskAdjustDischarge);
			this.riskAdjustPop = IsYes(riskAdjustPop);
		}

		/// <summary>
		/// true for an Area level indicator.
		/// </summary>
		public bool area
		{
			get { return "Area".Equals(target); }
		}

		/// <summary>
		/// The module as a SQL string literal, e.g. 'PQI'.
		/// </summary>
		public string quotedModule
		{
			get { return "'" + module + "'"; }
		}

		private static bool IsYes(string flag)
		{
			return flag != null && flag.Trim().ToUpper().Equals("Y");
		}

		/// <summary>
		/// The string form is the column name prefix, which is what the report headers show.
		/// </summary>
		public override string ToString()
		{
			return colname;
		}
	}
}
