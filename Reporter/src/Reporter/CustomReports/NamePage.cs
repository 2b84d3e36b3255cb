/*
 * Names the custom or scheduled report and sets what its cover page shows: the title, the
 * description and whether the cover page is printed. A custom report keeps name, description and
 * showCoverPage on the filter and reportTitle on its tabGeneral; a schedule keeps all four on the
 * scheduled report. A new custom report's id goes back to the wizard data (FilterId), where the
 * plug-in finds the filter to add to its tree.
 */
using System;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class NamePage : WizardPageBase, IWizardPage
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.CheckBox chkCoverPage;

		public NamePage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.chkCoverPage = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			InitializeTop("NamePage", "Report Name", "Enter the name of the report and what its cover page shows");
			// 
			// lblName, txtName
			// 
			this.lblName.Location = new System.Drawing.Point(16, 80);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(200, 16);
			this.lblName.Text = "Report name :";
			this.txtName.Location = new System.Drawing.Point(16, 98);
			this.txtName.MaxLength = 100;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(464, 20);
			this.txtName.TabIndex = 0;
			// 
			// lblTitle, txtTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(16, 126);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(200, 16);
			this.lblTitle.Text = "Report title :";
			this.txtTitle.Location = new System.Drawing.Point(16, 144);
			this.txtTitle.MaxLength = 200;
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(464, 20);
			this.txtTitle.TabIndex = 1;
			// 
			// lblDescription, txtDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(16, 172);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(200, 16);
			this.lblDescription.Text = "Description :";
			this.txtDescription.Location = new System.Drawing.Point(16, 190);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDescription.Size = new System.Drawing.Size(464, 80);
			this.txtDescription.TabIndex = 2;
			// 
			// chkCoverPage
			// 
			this.chkCoverPage.Checked = true;
			this.chkCoverPage.Location = new System.Drawing.Point(16, 280);
			this.chkCoverPage.Name = "chkCoverPage";
			this.chkCoverPage.Size = new System.Drawing.Size(300, 24);
			this.chkCoverPage.TabIndex = 3;
			this.chkCoverPage.Text = "Show the cover page";
			// 
			// NamePage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblName, this.txtName, this.lblTitle, this.txtTitle,
																		  this.lblDescription, this.txtDescription, this.chkCoverPage});
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The name the wizard gives a new custom report (AddFilter).
		/// </summary>
		public string ReportName
		{
			get { return txtName.Text.Trim(); }
		}

		/// <summary>
		/// An edited report or schedule starts from its saved values; a new one from the report's
		/// own name and description, its name left for the user to enter.
		/// </summary>
		public int InitializePage()
		{
			if (_IsInitialized)
				return 1;
			try
			{
				string title = "", description = _Data.ReportDescription, cover = "";
				if (_Data.Type == WizardType.EditScheduleReport)
				{
					txtName.Text = LoadValue(null, "name");
					title = LoadValue(null, "reportTitle");
					description = LoadValue(null, "description");
					cover = LoadValue(null, "showCoverPage");
				}
				else
				{
					if (_Data.Type == WizardType.EditReport)
					{
						txtName.Text = LoadValue(null, "name");
						description = LoadValue(null, "description");
					}
					title = LoadValue("tabGeneral", "reportTitle");
					cover = LoadValue(null, "showCoverPage");
				}
				txtTitle.Text = title.Length != 0 ? title : _Data.ReportName;
				txtDescription.Text = description;
				if (cover.Length != 0)
					chkCoverPage.Checked = Boolean.Parse(cover);
			}
			catch (Exception e)
			{
				GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, e.Message);
			}
			_IsInitialized = true;
			return 1;
		}

		public bool ValidateData()
		{
			if (ReportName.Length == 0)
				return Refuse("IDS_ENTER_REPORT_NAME");
			return true;
		}

		public void SaveData(Filter filter, WizardData wizData)
		{
			SaveValue(filter, null, "name", ReportName);
			SaveValue(filter, null, "description", txtDescription.Text);
			SaveValue(filter, null, "showCoverPage", chkCoverPage.Checked.ToString());
			SaveValue(filter, "tabGeneral", "reportTitle", txtTitle.Text.Trim());
			if (wizData.Type == WizardType.NewReport)
				wizData.FilterId = filter.GetProperty("id", false);
		}

		public void SaveScheduleData(WizardData wizData)
		{
			SaveScheduleValue(wizData, null, "name", ReportName);
			SaveScheduleValue(wizData, null, "reportTitle", txtTitle.Text.Trim());
			SaveScheduleValue(wizData, null, "description", txtDescription.Text);
			SaveScheduleValue(wizData, null, "showCoverPage", chkCoverPage.Checked.ToString());
		}
	}
}
