/*
 * The schedule's remaining setting: whether the scheduler runs it (the scheduled report's
 * enabled property, True or False).
 */
using System;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class AdvancedPage : WizardPageBase, IWizardPage
	{
		private System.Windows.Forms.CheckBox chkEnabled;

		public AdvancedPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.chkEnabled = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			InitializeTop("AdvancedPage", "Advanced Settings", "Choose whether the scheduler runs this report");
			// 
			// chkEnabled
			// 
			this.chkEnabled.Checked = true;
			this.chkEnabled.Location = new System.Drawing.Point(24, 96);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Size = new System.Drawing.Size(400, 24);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.Text = "The scheduled report is enabled";
			// 
			// AdvancedPage
			// 
			this.Controls.Add(this.chkEnabled);
			this.ResumeLayout(false);
		}

		public int InitializePage()
		{
			// Only an edited schedule has a saved value to load, so a new one keeps the checked
			// default. The _IsInitialized flag stops a return to this page from overwriting the
			// user's choice.
			if (!_IsInitialized && _Data.Type == WizardType.EditScheduleReport)
			{
				string enabled = LoadValue(null, "enabled");
				// An empty value leaves the default. Boolean.Parse accepts True or False in any
				// letter case.
				if (enabled.Length != 0)
					chkEnabled.Checked = Boolean.Parse(enabled);
			}
			_IsInitialized = true;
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
			// The value is written with Checked.ToString(), giving True or False, the form
			// InitializePage parses back.
			SaveScheduleValue(wizData, null, "enabled", chkEnabled.Checked.ToString());
		}
	}
}
