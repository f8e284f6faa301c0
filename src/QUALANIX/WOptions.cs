/*
 * Shows the report options held in global.options, lets the user change them and writes them back.
 * The constructor copies each option into its control and fits values the controls cannot show:
 * the confidence level becomes 90 or 95, the suppression size is clamped to the spin box's range
 * and an unlisted rates-per value falls back to the first item. ValidateUserInput refuses rate
 * combinations that depend on one another, and CompleteScreen then copies the controls back, saves
 * them with SaveReportingOptionsToDatabase and logs them. The geography box is hidden for Provider
 * reports and its options are left as they were.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUALANIX
{
	/// <summary>
	/// "Additional Options" wizard screen of the Area and Provider report wizards: which rates the
	/// report calculates, confidence intervals, cell suppression, totals, rates per, the layout and
	/// title of the report, and for Area reports the geography options. The choice goes into
	/// global.options, which the report generators read, and is saved to QI_OPTIONS.
	/// </summary>
	public class WOptions : GWizardScreen
	{
		private System.Windows.Forms.Label WindowTitleLabel;
		private System.Windows.Forms.GroupBox RatesBox;
		private System.Windows.Forms.CheckBox ObservedRates;
		private System.Windows.Forms.CheckBox ExpectedRates;
		private System.Windows.Forms.CheckBox RiskAdjustedRates;
		private System.Windows.Forms.CheckBox SmoothedRates;
		private System.Windows.Forms.CheckBox OERatio;
		private System.Windows.Forms.CheckBox PopRate;
		private System.Windows.Forms.GroupBox CalculationBox;
		private System.Windows.Forms.CheckBox ConfidenceInterval;
		private System.Windows.Forms.ComboBox ConfidenceIntervalPercent;
		private System.Windows.Forms.CheckBox CellSuppression;
		private System.Windows.Forms.NumericUpDown CellSuppressionSize;
		private System.Windows.Forms.CheckBox Totals;
		private System.Windows.Forms.Label RatesPerLabel;
		private System.Windows.Forms.ComboBox RatesPer;
		private System.Windows.Forms.GroupBox LayoutBox;
		private System.Windows.Forms.CheckBox IndicatorsAsColumns;
		private System.Windows.Forms.CheckBox IndicatorNames;
		private System.Windows.Forms.Label TitleLabel;
		private System.Windows.Forms.TextBox ReportTitle;
		private System.Windows.Forms.GroupBox GeographyBox;
		private System.Windows.Forms.CheckBox TotalPopulation;
		private System.Windows.Forms.CheckBox GeoNames;
		private System.ComponentModel.IContainer components = null;

		public WOptions()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Options o = @global.options;
			if (@global.Target == Target.Area)
			{
				helpPage = Help.Additional_Options_For_Data_Analysis;
			}
			else
			{
				helpPage = Help.Additional_Options_For_Data_Analysis_Provider_Report_Wizard;
				// the geography options only apply to Area reports
				GeographyBox.Visible = false;
			}

			ObservedRates.Checked = o.CalculateObservedRates;
			ExpectedRates.Checked = o.CalculateExpectedRates;
			RiskAdjustedRates.Checked = o.CalculateRiskAdjustedRates;
			SmoothedRates.Checked = o.CalculateSmoothedRates;
			OERatio.Checked = o.CalculateOERatio;
			PopRate.Checked = o.CalculatePopRate;
			ConfidenceInterval.Checked = o.CalculateConfidenceInterval;
			// the generators use 1.645 for 90 and 1.96 for anything else
			ConfidenceIntervalPercent.SelectedItem = (o.ConfidenceIntervalPercent == 90) ? "90" : "95";
			CellSuppression.Checked = o.ApplyCellSuppression;
			// Setting Value outside the spin box's range of 1 to 10000 throws, so the saved size
			// is clamped first: 0 shows as 1 and 25000 as 10000.
			CellSuppressionSize.Value = Math.Max(CellSuppressionSize.Minimum, Math.Min(CellSuppressionSize.Maximum, o.CellSuppressionSize));
			Totals.Checked = o.CalculateTotals;
			// A value whose text is not one of 1, 100, 1000 or 100000 leaves nothing selected, and
			// the first item, 1, is used instead.
			RatesPer.SelectedItem = o.RatesPer.ToString();
			if (RatesPer.SelectedIndex < 0)
				RatesPer.SelectedIndex = 0;
			IndicatorsAsColumns.Checked = o.ShowIndicatorsAsColumns;
			IndicatorNames.Checked = o.ShowIndicatorNames;
			// An empty saved title is replaced by "Area Report" or "Provider Report".
			ReportTitle.Text = (o.ReportTitle.Length > 0) ? o.ReportTitle :
				((@global.Target == Target.Area) ? "Area" : "Provider") + " Report";
			// Geography controls are filled for both targets but read back only for Area.
			TotalPopulation.Checked = o.UseTotalPopulation;
			GeoNames.Checked = o.ShowGeoNames;
		}

		/// <summary>
		/// Refuses the combinations the report generation cannot calculate.
		/// </summary>
		public override bool ValidateUserInput()
		{
			// risk adjusted and smoothed rates are both built from the reference population rate
			if ((RiskAdjustedRates.Checked || SmoothedRates.Checked) && !PopRate.Checked)
			{
				// Validation returns at the first rule broken, so only one message is shown per
				// attempt.
				MessageBox.Show("Risk adjusted and smoothed rates are calculated from the reference population rate.\n" +
					"Please also select Reference Population Rate.");
				return false;
			}
			// Area expected values are only calculated for expected or risk adjusted rates
			if (@global.Target == Target.Area && SmoothedRates.Checked && !ExpectedRates.Checked && !RiskAdjustedRates.Checked)
			{
				MessageBox.Show("Smoothed rates need the expected values.\nPlease also select Expected Rates or Risk Adjusted Rates.");
				return false;
			}
			// confidence intervals are calculated for the observed and the risk adjusted rates
			if (ConfidenceInterval.Checked && !ObservedRates.Checked && !RiskAdjustedRates.Checked)
			{
				MessageBox.Show("Confidence intervals are calculated for observed and risk adjusted rates.\n" +
					"Please also select Observed Rates or Risk Adjusted Rates.");
				return false;
			}
			return true;
		}

		public override void CompleteScreen()
		{
			Options o = @global.options;
			o.CalculateObservedRates = ObservedRates.Checked;
			o.CalculateExpectedRates = ExpectedRates.Checked;
			o.CalculateRiskAdjustedRates = RiskAdjustedRates.Checked;
			o.CalculateSmoothedRates = SmoothedRates.Checked;
			o.CalculateOERatio = OERatio.Checked;
			o.CalculatePopRate = PopRate.Checked;
			o.CalculateConfidenceInterval = ConfidenceInterval.Checked;
			// The constructor always selects "90" or "95" and a drop-down list cannot be left
			// empty, so Parse gets one of these.
			o.ConfidenceIntervalPercent = Int32.Parse((string) ConfidenceIntervalPercent.SelectedItem);
			o.ApplyCellSuppression = CellSuppression.Checked;
			o.CellSuppressionSize = (int) CellSuppressionSize.Value;
			o.CalculateTotals = Totals.Checked;
			// The constructor's fallback guarantees a selection, so Parse gets one of the listed
			// numbers.
			o.RatesPer = Int32.Parse((string) RatesPer.SelectedItem);
			o.ShowIndicatorsAsColumns = IndicatorsAsColumns.Checked;
			o.ShowIndicatorNames = IndicatorNames.Checked;
			// A title of only spaces is stored as empty, and the constructor then shows the
			// default title next time.
			o.ReportTitle = ReportTitle.Text.Trim();
			if (@global.Target == Target.Area)
			{
				// Provider runs do not touch these two options.
				o.UseTotalPopulation = TotalPopulation.Checked;
				o.ShowGeoNames = GeoNames.Checked;
			}

			o.SaveReportingOptionsToDatabase();
			@global.Logger.Log("Report options:");
			o.LogReportingOptions();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.WindowTitleLabel = new System.Windows.Forms.Label();
			this.RatesBox = new System.Windows.Forms.GroupBox();
			this.ObservedRates = new System.Windows.Forms.CheckBox();
			this.ExpectedRates = new System.Windows.Forms.CheckBox();
			this.RiskAdjustedRates = new System.Windows.Forms.CheckBox();
			this.SmoothedRates = new System.Windows.Forms.CheckBox();
			this.OERatio = new System.Windows.Forms.CheckBox();
			this.PopRate = new System.Windows.Forms.CheckBox();
			this.CalculationBox = new System.Windows.Forms.GroupBox();
			this.ConfidenceInterval = new System.Windows.Forms.CheckBox();
			this.ConfidenceIntervalPercent = new System.Windows.Forms.ComboBox();
			this.CellSuppression = new System.Windows.Forms.CheckBox();
			this.CellSuppressionSize = new System.Windows.Forms.NumericUpDown();
			this.Totals = new System.Windows.Forms.CheckBox();
			this.RatesPerLabel = new System.Windows.Forms.Label();
			this.RatesPer = new System.Windows.Forms.ComboBox();
			this.LayoutBox = new System.Windows.Forms.GroupBox();
			this.IndicatorsAsColumns = new System.Windows.Forms.CheckBox();
			this.IndicatorNames = new System.Windows.Forms.CheckBox();
			this.TitleLabel = new System.Windows.Forms.Label();
			this.ReportTitle = new System.Windows.Forms.TextBox();
			this.GeographyBox = new System.Windows.Forms.GroupBox();
			this.TotalPopulation = new System.Windows.Forms.CheckBox();
			this.GeoNames = new System.Windows.Forms.CheckBox();
			this.WorkArea.SuspendLayout();
			this.SuspendLayout();
			// 
			// WorkArea
			// 
			this.WorkArea.Controls.Add(this.WindowTitleLabel);
			this.WorkArea.Controls.Add(this.RatesBox);
			this.WorkArea.Controls.Add(this.CalculationBox);
			this.WorkArea.Controls.Add(this.LayoutBox);
			this.WorkArea.Controls.Add(this.GeographyBox);
			this.WorkArea.Name = "WorkArea";
			this.WorkArea.Size = new System.Drawing.Size(640, 576);
			// 
			// Buttons
			// 
			this.Buttons.Location = new System.Drawing.Point(0, 624);
			this.Buttons.Name = "Buttons";
			this.Buttons.Size = new System.Drawing.Size(778, 32);
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(144, 576);
			// 
			// WindowTitleLabel
			// 
			this.WindowTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.WindowTitleLabel.Location = new System.Drawing.Point(48, 8);
			this.WindowTitleLabel.Name = "WindowTitleLabel";
			this.WindowTitleLabel.Size = new System.Drawing.Size(480, 23);
			this.WindowTitleLabel.Text = "Additional Options";
			// 
			// RatesBox
			// 
			this.RatesBox.Controls.Add(this.ObservedRates);
			this.RatesBox.Controls.Add(this.ExpectedRates);
			this.RatesBox.Controls.Add(this.RiskAdjustedRates);
			this.RatesBox.Controls.Add(this.SmoothedRates);
			this.RatesBox.Controls.Add(this.OERatio);
			this.RatesBox.Controls.Add(this.PopRate);
			this.RatesBox.Location = new System.Drawing.Point(24, 40);
			this.RatesBox.Name = "RatesBox";
			this.RatesBox.Size = new System.Drawing.Size(280, 200);
			this.RatesBox.Text = "Rates";
			this.ObservedRates.Location = new System.Drawing.Point(16, 24);
			this.ObservedRates.Size = new System.Drawing.Size(250, 24);
			this.ObservedRates.Text = "Observed Rates";
			this.ExpectedRates.Location = new System.Drawing.Point(16, 52);
			this.ExpectedRates.Size = new System.Drawing.Size(250, 24);
			this.ExpectedRates.Text = "Expected Rates";
			this.RiskAdjustedRates.Location = new System.Drawing.Point(16, 80);
			this.RiskAdjustedRates.Size = new System.Drawing.Size(250, 24);
			this.RiskAdjustedRates.Text = "Risk Adjusted Rates";
			this.SmoothedRates.Location = new System.Drawing.Point(16, 108);
			this.SmoothedRates.Size = new System.Drawing.Size(250, 24);
			this.SmoothedRates.Text = "Smoothed Rates";
			this.OERatio.Location = new System.Drawing.Point(16, 136);
			this.OERatio.Size = new System.Drawing.Size(250, 24);
			this.OERatio.Text = "Observed / Expected Ratio";
			this.PopRate.Location = new System.Drawing.Point(16, 164);
			this.PopRate.Size = new System.Drawing.Size(250, 24);
			this.PopRate.Text = "Reference Population Rate";
			// 
			// CalculationBox
			// 
			this.CalculationBox.Controls.Add(this.ConfidenceInterval);
			this.CalculationBox.Controls.Add(this.ConfidenceIntervalPercent);
			this.CalculationBox.Controls.Add(this.CellSuppression);
			this.CalculationBox.Controls.Add(this.CellSuppressionSize);
			this.CalculationBox.Controls.Add(this.Totals);
			this.CalculationBox.Controls.Add(this.RatesPerLabel);
			this.CalculationBox.Controls.Add(this.RatesPer);
			this.CalculationBox.Location = new System.Drawing.Point(320, 40);
			this.CalculationBox.Name = "CalculationBox";
			this.CalculationBox.Size = new System.Drawing.Size(300, 200);
			this.CalculationBox.Text = "Calculation";
			this.ConfidenceInterval.Location = new System.Drawing.Point(16, 24);
			this.ConfidenceInterval.Size = new System.Drawing.Size(180, 24);
			this.ConfidenceInterval.Text = "Confidence Interval (%)";
			this.ConfidenceIntervalPercent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ConfidenceIntervalPercent.Items.AddRange(new object[] {"90", "95"});
			this.ConfidenceIntervalPercent.Location = new System.Drawing.Point(200, 24);
			this.ConfidenceIntervalPercent.Size = new System.Drawing.Size(80, 21);
			this.CellSuppression.Location = new System.Drawing.Point(16, 60);
			this.CellSuppression.Size = new System.Drawing.Size(180, 24);
			this.CellSuppression.Text = "Cell Suppression below";
			this.CellSuppressionSize.Location = new System.Drawing.Point(200, 60);
			this.CellSuppressionSize.Maximum = new decimal(new int[] {10000, 0, 0, 0});
			this.CellSuppressionSize.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.CellSuppressionSize.Size = new System.Drawing.Size(80, 20);
			this.Totals.Location = new System.Drawing.Point(16, 96);
			this.Totals.Size = new System.Drawing.Size(250, 24);
			this.Totals.Text = "Calculate Totals";
			this.RatesPerLabel.Location = new System.Drawing.Point(16, 136);
			this.RatesPerLabel.Size = new System.Drawing.Size(180, 21);
			this.RatesPerLabel.Text = "Rates Per";
			this.RatesPerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.RatesPer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RatesPer.Items.AddRange(new object[] {"1", "100", "1000", "100000"});
			this.RatesPer.Location = new System.Drawing.Point(200, 136);
			this.RatesPer.Size = new System.Drawing.Size(80, 21);
			// 
			// LayoutBox
			// 
			this.LayoutBox.Controls.Add(this.IndicatorsAsColumns);
			this.LayoutBox.Controls.Add(this.IndicatorNames);
			this.LayoutBox.Controls.Add(this.TitleLabel);
			this.LayoutBox.Controls.Add(this.ReportTitle);
			this.LayoutBox.Location = new System.Drawing.Point(24, 256);
			this.LayoutBox.Name = "LayoutBox";
			this.LayoutBox.Size = new System.Drawing.Size(596, 120);
			this.LayoutBox.Text = "Report Layout";
			this.IndicatorsAsColumns.Location = new System.Drawing.Point(16, 24);
			this.IndicatorsAsColumns.Size = new System.Drawing.Size(260, 24);
			this.IndicatorsAsColumns.Text = "Show Indicators As Columns";
			this.IndicatorNames.Location = new System.Drawing.Point(296, 24);
			this.IndicatorNames.Size = new System.Drawing.Size(260, 24);
			this.IndicatorNames.Text = "Show Indicator Names";
			this.TitleLabel.Location = new System.Drawing.Point(16, 64);
			this.TitleLabel.Size = new System.Drawing.Size(80, 21);
			this.TitleLabel.Text = "Report Title";
			this.TitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ReportTitle.Location = new System.Drawing.Point(104, 64);
			this.ReportTitle.MaxLength = 100;
			this.ReportTitle.Size = new System.Drawing.Size(472, 20);
			// 
			// GeographyBox
			// 
			this.GeographyBox.Controls.Add(this.TotalPopulation);
			this.GeographyBox.Controls.Add(this.GeoNames);
			this.GeographyBox.Location = new System.Drawing.Point(24, 392);
			this.GeographyBox.Name = "GeographyBox";
			this.GeographyBox.Size = new System.Drawing.Size(596, 64);
			this.GeographyBox.Text = "Geography";
			this.TotalPopulation.Location = new System.Drawing.Point(16, 24);
			this.TotalPopulation.Size = new System.Drawing.Size(260, 24);
			this.TotalPopulation.Text = "Use Total Population";
			this.GeoNames.Location = new System.Drawing.Point(296, 24);
			this.GeoNames.Size = new System.Drawing.Size(260, 24);
			this.GeoNames.Text = "Show Geography Names";
			// 
			// WOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(778, 656);
			this.Name = "WOptions";
			this.Text = "Additional Options";
			this.WorkArea.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
