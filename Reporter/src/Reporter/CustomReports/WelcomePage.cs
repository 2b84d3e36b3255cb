/*
 * The first page of the custom and scheduled report wizards: the report's name, description and
 * icon from the wizard data. A new custom report gets the report's query, report files and icon,
 * which the plug-in reads from the filter when it runs or schedules it; a schedule gets the id of
 * the report it runs (parentID).
 */
using System;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class WelcomePage : WizardPageBase, IWizardPage
	{
		private System.Windows.Forms.Label lblReportName;
		private System.Windows.Forms.Label lblReportDescription;
		private System.Windows.Forms.Label lblInfo;

		public WelcomePage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblReportName = new System.Windows.Forms.Label();
			this.lblReportDescription = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			InitializeTop("WelcomePage", "Welcome", "This wizard builds a report on the report below");
			// 
			// lblReportName
			// 
			this.lblReportName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblReportName.Location = new System.Drawing.Point(16, 88);
			this.lblReportName.Name = "lblReportName";
			this.lblReportName.Size = new System.Drawing.Size(464, 16);
			this.lblReportName.TabIndex = 0;
			// 
			// lblReportDescription
			// 
			this.lblReportDescription.Location = new System.Drawing.Point(16, 112);
			this.lblReportDescription.Name = "lblReportDescription";
			this.lblReportDescription.Size = new System.Drawing.Size(464, 96);
			this.lblReportDescription.TabIndex = 1;
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(16, 240);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(464, 32);
			this.lblInfo.TabIndex = 2;
			this.lblInfo.Text = "Click Next to continue.";
			// 
			// WelcomePage
			// 
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblReportDescription);
			this.Controls.Add(this.lblReportName);
			this.ResumeLayout(false);
		}

		public int InitializePage()
		{
			lblReportName.Text = _Data.ReportName;
			lblReportDescription.Text = _Data.ReportDescription;
			return 1;
		}

		public bool ValidateData()
		{
			return true;
		}

		/// <summary>
		/// Only a new custom report needs the report's identity; an edited one keeps its own.
		/// </summary>
		public void SaveData(Filter filter, WizardData wizData)
		{
			if (wizData.Type != WizardType.NewReport)
				return;
			SaveIfSet(filter, "queryId", wizData.QueryId);
			SaveIfSet(filter, "reportFile", wizData.ReportFile);
			SaveIfSet(filter, "reportFileSQL", wizData.ReportFileSQL);
			SaveIfSet(filter, "imageIndex", wizData.ReportIconIndex);
		}

		private static void SaveIfSet(Filter filter, string name, string value)
		{
			if (value != null && value.Length != 0)
				SaveValue(filter, null, name, value);
		}

		public void SaveScheduleData(WizardData wizData)
		{
			SaveScheduleValue(wizData, null, "parentID", wizData.ReportId);
		}
	}
}
