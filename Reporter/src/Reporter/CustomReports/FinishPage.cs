/*
 * The last page: sums up what the wizard is about to save. Its Next button reads Generate, and
 * leaving it starts the save; it writes nothing itself.
 */
using System;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class FinishPage : WizardPageBase, IWizardPage
	{
		private System.Windows.Forms.Label lblSummary;

		public FinishPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblSummary = new System.Windows.Forms.Label();
			this.SuspendLayout();
			InitializeTop("FinishPage", "Completing the Wizard", "The wizard has all it needs");
			// 
			// lblSummary
			// 
			this.lblSummary.Location = new System.Drawing.Point(16, 88);
			this.lblSummary.Name = "lblSummary";
			this.lblSummary.Size = new System.Drawing.Size(464, 200);
			this.lblSummary.TabIndex = 0;
			// 
			// FinishPage
			// 
			this.Controls.Add(this.lblSummary);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// There is no _IsInitialized check, so the summary is rebuilt on every visit and follows
		/// changes made on earlier pages.
		/// </summary>
		public int InitializePage()
		{
			// The three schedule wizard types read as a scheduled report; every other type as a
			// custom report.
			bool schedule = _Data.Type == WizardType.NewScheduleGeneralReport || _Data.Type == WizardType.NewScheduleCustomReport
				|| _Data.Type == WizardType.EditScheduleReport;
			// The button name comes from the string table, matching the text the Next button shows
			// on this page.
			lblSummary.Text = String.Format("{0} based on the report :\n\n{1}\n\n{2}\n\nClick {3} to save it.",
				schedule ? "A scheduled report" : "A custom report", _Data.ReportName, _Data.ReportDescription,
				_Strings.GetString("IDS_GENERATE"));
			return 1;
		}

		public bool ValidateData()
		{
			return true;
		}

		public void SaveData(Filter filter, WizardData wizData)
		{
		}

		public void SaveScheduleData(WizardData wizData)
		{
		}
	}
}
