/*
 * When the scheduler runs the report: from runAt ("yyyy-MM-dd HH:mm"), once or again every day,
 * week or month (recurrence Once, Daily, Weekly, Monthly), both on the scheduled report.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class ScheduledTimePage : WizardPageBase, IWizardPage
	{
		private System.Windows.Forms.Label lblRunAt;
		private System.Windows.Forms.DateTimePicker dtRunAt;
		private System.Windows.Forms.Label lblRecurrence;
		private System.Windows.Forms.ComboBox cbRecurrence;

		private const string RunAtFormat = "yyyy-MM-dd HH:mm";

		public ScheduledTimePage()
		{
			InitializeComponent();
			// The default first run is midnight at the start of tomorrow, since Today has no time
			// part; index 1 selects "Daily".
			dtRunAt.Value = DateTime.Today.AddDays(1);
			cbRecurrence.SelectedIndex = 1;
		}

		private void InitializeComponent()
		{
			this.lblRunAt = new System.Windows.Forms.Label();
			this.dtRunAt = new System.Windows.Forms.DateTimePicker();
			this.lblRecurrence = new System.Windows.Forms.Label();
			this.cbRecurrence = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			InitializeTop("ScheduledTimePage", "Schedule", "Choose when the report is generated");
			// 
			// lblRunAt, dtRunAt
			// 
			this.lblRunAt.Location = new System.Drawing.Point(24, 96);
			this.lblRunAt.Name = "lblRunAt";
			this.lblRunAt.Size = new System.Drawing.Size(120, 16);
			this.lblRunAt.Text = "First run :";
			this.dtRunAt.CustomFormat = RunAtFormat;
			this.dtRunAt.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtRunAt.Location = new System.Drawing.Point(152, 93);
			this.dtRunAt.Name = "dtRunAt";
			this.dtRunAt.Size = new System.Drawing.Size(160, 20);
			this.dtRunAt.TabIndex = 0;
			// 
			// lblRecurrence, cbRecurrence
			// 
			this.lblRecurrence.Location = new System.Drawing.Point(24, 136);
			this.lblRecurrence.Name = "lblRecurrence";
			this.lblRecurrence.Size = new System.Drawing.Size(120, 16);
			this.lblRecurrence.Text = "Repeat :";
			this.cbRecurrence.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRecurrence.Items.AddRange(new object[] { "Once", "Daily", "Weekly", "Monthly" });
			this.cbRecurrence.Location = new System.Drawing.Point(152, 133);
			this.cbRecurrence.Name = "cbRecurrence";
			this.cbRecurrence.Size = new System.Drawing.Size(160, 21);
			this.cbRecurrence.TabIndex = 1;
			// 
			// ScheduledTimePage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblRunAt, this.dtRunAt, this.lblRecurrence, this.cbRecurrence });
			this.ResumeLayout(false);
		}

		public int InitializePage()
		{
			// Only an edited schedule has saved values to load, and only on the first visit, so
			// returning to the page keeps the user's changes.
			if (!_IsInitialized && _Data.Type == WizardType.EditScheduleReport)
			{
				try
				{
					string runAt = LoadValue(null, "runAt");
					// A missing value reads as "", which keeps the default; text in another format
					// throws, and the recurrence below is then left at its default too.
					if (runAt.Length != 0)
						dtRunAt.Value = DateTime.ParseExact(runAt, RunAtFormat, CultureInfo.InvariantCulture);
					// IndexOf gives -1 for text that is not one of the four items, including ""
					// when nothing was saved.
					int recurrence = cbRecurrence.Items.IndexOf(LoadValue(null, "recurrence"));
					if (recurrence != -1)
						cbRecurrence.SelectedIndex = recurrence;
				}
				catch (Exception e)
				{
					GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, e.Message);
				}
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
			// The same format and invariant culture as ParseExact above, so a saved value loads
			// back unchanged.
			SaveScheduleValue(wizData, null, "runAt", dtRunAt.Value.ToString(RunAtFormat, CultureInfo.InvariantCulture));
			SaveScheduleValue(wizData, null, "recurrence", (string)cbRecurrence.SelectedItem);
		}
	}
}
