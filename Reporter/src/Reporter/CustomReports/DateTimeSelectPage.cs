/*
 * Lets the user choose the report's period: a relative period, a single day, a calendar month or
 * a range of dates. Saved on tabPeriod the way the plug-in reads it: selectedType 0 to 3 in that
 * order; relativeVal 0 today, 1 yesterday, 2 the last 7 days, 3 this month, 4 last month; dayDate,
 * rangeFirst and rangeLast as OLE Automation date numbers written in en-US (rangeLast is the last
 * second of its day, since the report keeps dates up to it); monthMonth 0 to 11 and monthYear.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class DateTimeSelectPage : WizardPageBase, IWizardPage
	{
		private System.Windows.Forms.RadioButton rbRelative;
		private System.Windows.Forms.RadioButton rbDay;
		private System.Windows.Forms.RadioButton rbMonth;
		private System.Windows.Forms.RadioButton rbRange;
		private System.Windows.Forms.ComboBox cbRelative;
		private System.Windows.Forms.DateTimePicker dtDay;
		private System.Windows.Forms.ComboBox cbMonth;
		private System.Windows.Forms.NumericUpDown numYear;
		private System.Windows.Forms.DateTimePicker dtFirst;
		private System.Windows.Forms.DateTimePicker dtLast;
		private System.Windows.Forms.Label lblTo;

		/// <summary>
		/// Fixed culture so the OA numbers are written and read with a period decimal separator
		/// whatever the machine's regional settings; false also ignores user overrides of en-US.
		/// </summary>
		private static readonly CultureInfo enUS = new CultureInfo("en-US", false);

		public DateTimeSelectPage()
		{
			InitializeComponent();
			// Index 2 is Last 7 days, the relative period offered when nothing saved replaces it.
			cbRelative.SelectedIndex = 2;
			// Month runs 1 to 12 and the combo's indices 0 to 11, so March becomes index 2.
			cbMonth.SelectedIndex = DateTime.Today.Month - 1;
			numYear.Value = DateTime.Today.Year;
		}

		private void InitializeComponent()
		{
			this.rbRelative = new System.Windows.Forms.RadioButton();
			this.rbDay = new System.Windows.Forms.RadioButton();
			this.rbMonth = new System.Windows.Forms.RadioButton();
			this.rbRange = new System.Windows.Forms.RadioButton();
			this.cbRelative = new System.Windows.Forms.ComboBox();
			this.dtDay = new System.Windows.Forms.DateTimePicker();
			this.cbMonth = new System.Windows.Forms.ComboBox();
			this.numYear = new System.Windows.Forms.NumericUpDown();
			this.dtFirst = new System.Windows.Forms.DateTimePicker();
			this.dtLast = new System.Windows.Forms.DateTimePicker();
			this.lblTo = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numYear)).BeginInit();
			this.SuspendLayout();
			InitializeTop("DateTimeSelectPage", "Report Period", "Select the period of time the report covers");
			// 
			// rbRelative, cbRelative
			// 
			this.rbRelative.Location = new System.Drawing.Point(24, 88);
			this.rbRelative.Name = "rbRelative";
			this.rbRelative.Size = new System.Drawing.Size(136, 24);
			this.rbRelative.TabIndex = 0;
			this.rbRelative.Text = "Relative period :";
			this.cbRelative.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRelative.Items.AddRange(new object[] { "Today", "Yesterday", "Last 7 days", "This month", "Last month" });
			this.cbRelative.Location = new System.Drawing.Point(168, 89);
			this.cbRelative.Name = "cbRelative";
			this.cbRelative.Size = new System.Drawing.Size(160, 21);
			this.cbRelative.TabIndex = 1;
			// 
			// rbDay, dtDay
			// 
			this.rbDay.Location = new System.Drawing.Point(24, 136);
			this.rbDay.Name = "rbDay";
			this.rbDay.Size = new System.Drawing.Size(136, 24);
			this.rbDay.TabIndex = 2;
			this.rbDay.Text = "Single day :";
			this.dtDay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtDay.Location = new System.Drawing.Point(168, 137);
			this.dtDay.Name = "dtDay";
			this.dtDay.Size = new System.Drawing.Size(160, 20);
			this.dtDay.TabIndex = 3;
			// 
			// rbMonth, cbMonth, numYear
			// 
			this.rbMonth.Location = new System.Drawing.Point(24, 184);
			this.rbMonth.Name = "rbMonth";
			this.rbMonth.Size = new System.Drawing.Size(136, 24);
			this.rbMonth.TabIndex = 4;
			this.rbMonth.Text = "Calendar month :";
			this.cbMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMonth.Items.AddRange(enUS.DateTimeFormat.MonthNames);
			this.cbMonth.Items.RemoveAt(12);
			this.cbMonth.Location = new System.Drawing.Point(168, 185);
			this.cbMonth.Name = "cbMonth";
			this.cbMonth.Size = new System.Drawing.Size(112, 21);
			this.cbMonth.TabIndex = 5;
			this.numYear.Location = new System.Drawing.Point(288, 185);
			this.numYear.Maximum = new decimal(9999);
			this.numYear.Minimum = new decimal(1900);
			this.numYear.Name = "numYear";
			this.numYear.Size = new System.Drawing.Size(64, 20);
			this.numYear.TabIndex = 6;
			// 
			// rbRange, dtFirst, lblTo, dtLast
			// 
			this.rbRange.Location = new System.Drawing.Point(24, 232);
			this.rbRange.Name = "rbRange";
			this.rbRange.Size = new System.Drawing.Size(136, 24);
			this.rbRange.TabIndex = 7;
			this.rbRange.Text = "Range of dates :";
			this.dtFirst.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtFirst.Location = new System.Drawing.Point(168, 233);
			this.dtFirst.Name = "dtFirst";
			this.dtFirst.Size = new System.Drawing.Size(120, 20);
			this.dtFirst.TabIndex = 8;
			this.lblTo.Location = new System.Drawing.Point(296, 236);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(24, 16);
			this.lblTo.Text = "to";
			this.dtLast.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtLast.Location = new System.Drawing.Point(328, 233);
			this.dtLast.Name = "dtLast";
			this.dtLast.Size = new System.Drawing.Size(120, 20);
			this.dtLast.TabIndex = 9;
			// 
			// DateTimeSelectPage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.rbRelative, this.cbRelative, this.rbDay, this.dtDay,
																		  this.rbMonth, this.cbMonth, this.numYear,
																		  this.rbRange, this.dtFirst, this.lblTo, this.dtLast});
			((System.ComponentModel.ISupportInitialize)(this.numYear)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Starts from the saved period; without one, the last 7 days are offered.
		/// </summary>
		public int InitializePage()
		{
			// Later visits return at once, so moving back and forth keeps the user's edits.
			if (_IsInitialized)
				return 1;
			try
			{
				// Any value other than 1, 2 or 3 falls to the relative period.
				switch (LoadValue("tabPeriod", "selectedType"))
				{
					case "1":
						rbDay.Checked = true;
						dtDay.Value = FromOADate(LoadValue("tabPeriod", "dayDate"));
						break;
					case "2":
						rbMonth.Checked = true;
						cbMonth.SelectedIndex = Int32.Parse(LoadValue("tabPeriod", "monthMonth"));
						numYear.Value = Int32.Parse(LoadValue("tabPeriod", "monthYear"));
						break;
					case "3":
						rbRange.Checked = true;
						dtFirst.Value = FromOADate(LoadValue("tabPeriod", "rangeFirst"));
						dtLast.Value = FromOADate(LoadValue("tabPeriod", "rangeLast"));
						break;
					default:
						rbRelative.Checked = true;
						string relative = LoadValue("tabPeriod", "relativeVal");
						// With no saved relativeVal the combo keeps index 2.
						if (relative.Length != 0)
							cbRelative.SelectedIndex = Int32.Parse(relative);
						break;
				}
			}
			catch (Exception e)
			{
				// A value that fails to parse is logged and the page still counts as initialized,
				// keeping the controls set before the exception.
				GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, e.Message);
			}
			_IsInitialized = true;
			return 1;
		}

		private static DateTime FromOADate(string value)
		{
			// Dropping the time part lets a saved rangeLast show as its own day: 45000.99998 reads
			// back as day 45000.
			return DateTime.FromOADate(Double.Parse(value, enUS)).Date;
		}

		private static string ToOADate(DateTime value)
		{
			// A midnight date gives a whole number, e.g. 45000, written with a period separator if
			// it has a fraction.
			return value.ToOADate().ToString(enUS);
		}

		public bool ValidateData()
		{
			// Only the dates are compared, so a range starting and ending on the same day passes.
			if (rbRange.Checked && dtFirst.Value.Date > dtLast.Value.Date)
				return Refuse("IDS_INVALID_DATE_RANGE");
			return true;
		}

		/// <summary>
		/// The chosen period as (property, value) pairs, selectedType first.
		/// </summary>
		private string[,] Period()
		{
			// The checked radio button decides the type; with none checked the relative period is
			// saved.
			if (rbDay.Checked)
				return new string[,] { { "selectedType", "1" }, { "dayDate", ToOADate(dtDay.Value.Date) } };
			if (rbMonth.Checked)
				return new string[,] { { "selectedType", "2" }, { "monthMonth", cbMonth.SelectedIndex.ToString() }, { "monthYear", numYear.Value.ToString() } };
			if (rbRange.Checked)
				return new string[,] { { "selectedType", "3" }, { "rangeFirst", ToOADate(dtFirst.Value.Date) },
										 { "rangeLast", ToOADate(dtLast.Value.Date.AddSeconds(86399)) } };
			return new string[,] { { "selectedType", "0" }, { "relativeVal", cbRelative.SelectedIndex.ToString() } };
		}

		public void SaveData(Filter filter, WizardData wizData)
		{
			string[,] period = Period();
			// Only the chosen type's pairs are written; GetLength(0) gives 2 rows, or 3 for month
			// and range.
			for (int i = 0; i < period.GetLength(0); i++)
				SaveValue(filter, "tabPeriod", period[i, 0], period[i, 1]);
		}

		public void SaveScheduleData(WizardData wizData)
		{
			string[,] period = Period();
			// The same pairs as SaveData, written into the schedule's data instead of the filter.
			for (int i = 0; i < period.GetLength(0); i++)
				SaveScheduleValue(wizData, "tabPeriod", period[i, 0], period[i, 1]);
		}
	}
}
