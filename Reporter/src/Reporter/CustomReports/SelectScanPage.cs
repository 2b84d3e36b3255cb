/*
 * Lets the user base the report on the latest scan, on scans picked from the past ones, or on a
 * time range. The wizard asks GetScanType when leaving this page to rebuild its page sequence.
 * The choice is saved the way the plug-in reads it: tabPeriod selectedType 4 means "scans of
 * tabScanSelection", where useLastScan True takes the latest scan and otherwise scanSession lists
 * the picked sessions (written by PastScanSelectPage). For a time range DateTimeSelectPage writes
 * selectedType 0 to 3, and this page clears the scan selection.
 */
using System;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class SelectScanPage : WizardPageBase, IWizardPage
	{
		public enum ScanType { LatestScan, PastScan, TimeRange }

		private System.Windows.Forms.RadioButton rbLatestScan;
		private System.Windows.Forms.RadioButton rbPastScan;
		private System.Windows.Forms.RadioButton rbTimeRange;
		private System.Windows.Forms.Label lblInfo;

		public SelectScanPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.rbLatestScan = new System.Windows.Forms.RadioButton();
			this.rbPastScan = new System.Windows.Forms.RadioButton();
			this.rbTimeRange = new System.Windows.Forms.RadioButton();
			this.lblInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			InitializeTop("SelectScanPage", "Scan Selection", "Select the scans on which to base the report");
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(24, 88);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(456, 16);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "Generate the report for :";
			// 
			// rbLatestScan
			// 
			this.rbLatestScan.Location = new System.Drawing.Point(48, 120);
			this.rbLatestScan.Name = "rbLatestScan";
			this.rbLatestScan.Size = new System.Drawing.Size(400, 24);
			this.rbLatestScan.TabIndex = 1;
			this.rbLatestScan.Text = "The latest scan";
			// 
			// rbPastScan
			// 
			this.rbPastScan.Location = new System.Drawing.Point(48, 152);
			this.rbPastScan.Name = "rbPastScan";
			this.rbPastScan.Size = new System.Drawing.Size(400, 24);
			this.rbPastScan.TabIndex = 2;
			this.rbPastScan.Text = "A scan chosen from the past scans";
			// 
			// rbTimeRange
			// 
			this.rbTimeRange.Location = new System.Drawing.Point(48, 184);
			this.rbTimeRange.Name = "rbTimeRange";
			this.rbTimeRange.Size = new System.Drawing.Size(400, 24);
			this.rbTimeRange.TabIndex = 3;
			this.rbTimeRange.Text = "The scans made in a period of time";
			// 
			// SelectScanPage
			// 
			this.Controls.Add(this.rbTimeRange);
			this.Controls.Add(this.rbPastScan);
			this.Controls.Add(this.rbLatestScan);
			this.Controls.Add(this.lblInfo);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Reports that compare scans or gather a profile's scans need several scans: they are
		/// picked from the past ones or taken from a period, not the latest scan alone (whose page
		/// sequence keeps neither the profile nor the compare page).
		/// </summary>
		public bool MultipleScans
		{
			set
			{
				rbPastScan.Text = value ? "Scans chosen from the past scans" : "A scan chosen from the past scans";
				rbLatestScan.Enabled = !value;
			}
		}

		public ScanType GetScanType()
		{
			if (rbPastScan.Checked)
				return ScanType.PastScan;
			if (rbTimeRange.Checked)
				return ScanType.TimeRange;
			return ScanType.LatestScan;
		}

		/// <summary>
		/// Starts from the saved choice; a filter without one leaves nothing chosen.
		/// </summary>
		public int InitializePage()
		{
			if (_IsInitialized)
				return 1;
			try
			{
				string selectedType = LoadValue("tabPeriod", "selectedType");
				if (selectedType == "4")
				{
					string useLastScan = LoadValue("tabScanSelection", "useLastScan");
					if (useLastScan.Length != 0 && Boolean.Parse(useLastScan))
						rbLatestScan.Checked = rbLatestScan.Enabled;
					else
						rbPastScan.Checked = true;
				}
				else if (selectedType.Length != 0)
					rbTimeRange.Checked = true;
			}
			catch (Exception e)
			{
				GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, e.Message);
				return -1;
			}
			_IsInitialized = true;
			return 1;
		}

		public bool ValidateData()
		{
			if (!rbLatestScan.Checked && !rbPastScan.Checked && !rbTimeRange.Checked)
				return Refuse("IDS_SELECT_SCAN_TYPE");
			return true;
		}

		public void SaveData(Filter filter, WizardData wizData)
		{
			ScanType scanType = GetScanType();
			if (scanType != ScanType.TimeRange)
				SaveValue(filter, "tabPeriod", "selectedType", "4");
			SaveValue(filter, "tabScanSelection", "useLastScan", (scanType == ScanType.LatestScan).ToString());
			if (scanType != ScanType.PastScan)
				SaveValue(filter, "tabScanSelection", "scanSession", "");
		}

		public void SaveScheduleData(WizardData wizData)
		{
			ScanType scanType = GetScanType();
			if (scanType != ScanType.TimeRange)
				SaveScheduleValue(wizData, "tabPeriod", "selectedType", "4");
			SaveScheduleValue(wizData, "tabScanSelection", "useLastScan", (scanType == ScanType.LatestScan).ToString());
			if (scanType != ScanType.PastScan)
				SaveScheduleValue(wizData, "tabScanSelection", "scanSession", "");
		}
	}
}
