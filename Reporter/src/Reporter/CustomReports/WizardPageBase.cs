/*
 * What the wizard pages that do not draw their own top panel share: the white top panel with the
 * report's icon, a title and a description; the strings and data the wizard hands every page;
 * refusing an entry with a warning; and reading or writing a value in the filter or schedule that
 * the wizard type names. A value lies on a tab ("tabGeneral", "tabPeriod", ...) or, with tab null,
 * on the filter or scheduled report itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class WizardPageBase : System.Windows.Forms.UserControl
	{
		protected ResStrings _Strings;
		protected WizardData _Data;
		/// <summary>
		/// Set by the first InitializePage, so later visits keep what the user entered.
		/// </summary>
		protected bool _IsInitialized = false;

		protected System.Windows.Forms.Panel panelTop;
		protected System.Windows.Forms.Label lblCheckTitle;
		protected System.Windows.Forms.Label lblCheckDescription;
		protected System.Windows.Forms.PictureBox pictureTop;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Builds the top panel that ScanPropsPage, SelectCompareItems, SortPage and TopCountPage draw in
		/// their designer code.
		/// </summary>
		protected void InitializeTop(string name, string title, string description)
		{
			this.panelTop = new System.Windows.Forms.Panel();
			this.lblCheckDescription = new System.Windows.Forms.Label();
			this.lblCheckTitle = new System.Windows.Forms.Label();
			this.pictureTop = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panelTop.SuspendLayout();

			this.panelTop.BackColor = System.Drawing.Color.White;
			this.panelTop.Controls.Add(this.lblCheckDescription);
			this.panelTop.Controls.Add(this.lblCheckTitle);
			this.panelTop.Controls.Add(this.pictureTop);
			this.panelTop.Controls.Add(this.label1);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(495, 64);
			this.panelTop.TabIndex = 20;

			this.lblCheckDescription.Location = new System.Drawing.Point(40, 32);
			this.lblCheckDescription.Name = "lblCheckDescription";
			this.lblCheckDescription.Size = new System.Drawing.Size(392, 28);
			this.lblCheckDescription.Text = description;

			this.lblCheckTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold);
			this.lblCheckTitle.Location = new System.Drawing.Point(16, 10);
			this.lblCheckTitle.Name = "lblCheckTitle";
			this.lblCheckTitle.Size = new System.Drawing.Size(408, 17);
			this.lblCheckTitle.Text = title;

			this.pictureTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureTop.Location = new System.Drawing.Point(438, 8);
			this.pictureTop.Name = "pictureTop";
			this.pictureTop.Size = new System.Drawing.Size(48, 48);
			this.pictureTop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureTop.TabStop = false;

			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Location = new System.Drawing.Point(0, 62);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(495, 2);

			this.Controls.Add(this.panelTop);
			this.Name = name;
			this.Size = new System.Drawing.Size(495, 313);
			this.panelTop.ResumeLayout(false);
		}

		public ResStrings Strings
		{
			get { return _Strings; }
			set { _Strings = value; }
		}

		/// <summary>
		/// The report's icon goes into the top panel as soon as the data arrives.
		/// </summary>
		public WizardData Data
		{
			get { return _Data; }
			set
			{
				_Data = value;
				if (value != null && value.ReportIcon != null)
					pictureTop.Image = value.ReportIcon;
			}
		}

		public Control Page
		{
			get { return this; }
		}

		/// <summary>
		/// Shows the warning named by the string id (module Wizards) and returns false, for
		/// ValidateData to return.
		/// </summary>
		protected bool Refuse(string id)
		{
			MessageBox.Show(this, _Strings.GetString(id), _Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		/// <summary>
		/// The filter this wizard type starts from: the report's default filter for a new report
		/// or a new schedule of a report, the edited custom report, the scheduled custom report,
		/// the filter handed to a special wizard; none for an edited schedule.
		/// </summary>
		protected Filter SourceFilter()
		{
			switch (_Data.Type)
			{
				case WizardType.NewReport:
				case WizardType.NewScheduleGeneralReport:
					return _Data.FilterFramework.GetDefaultFilter();
				case WizardType.EditReport:
					return _Data.FilterFramework.FindFilter(_Data.FilterId);
				case WizardType.NewScheduleCustomReport:
					return _Data.FilterFramework.FindFilter(_Data.ReportId);
				case WizardType.EditScheduleReport:
					return null;
				default:
					return _Data.UseFilter;
			}
		}

		/// <summary>
		/// The value a page starts with: from the edited schedule, or from SourceFilter. Missing
		/// values give "".
		/// </summary>
		protected string LoadValue(string tab, string name)
		{
			string value = null;
			if (_Data.Type == WizardType.EditScheduleReport)
			{
				ScheduleSettings schedule = _Data.ScheduleSettings;
				if (schedule != null && schedule.MoveToReport(_Data.ScheduleId))
				{
					if (tab != null)
						schedule.SetScheduledWorkingNode(tab);
					value = schedule.GetProperty(name);
				}
			}
			else
			{
				Filter filter = SourceFilter();
				if (filter != null)
				{
					if (tab != null)
						filter.SelectTab(tab);
					value = filter.GetProperty(name, tab != null);
				}
			}
			return value == null ? "" : value;
		}

		protected static void SaveValue(Filter filter, string tab, string name, string value)
		{
			if (tab != null)
				filter.SelectTab(tab);
			filter.SetProperty(name, tab != null, value);
		}

		/// <summary>
		/// Writes into the scheduled report the wizard saves (wizData, which the wizard may have
		/// fetched anew, not the page's Data).
		/// </summary>
		protected static void SaveScheduleValue(WizardData wizData, string tab, string name, string value)
		{
			ScheduleSettings schedule = wizData.ScheduleSettings;
			schedule.MoveToReport(wizData.ScheduleId);
			if (tab != null)
				schedule.SetScheduledWorkingNode(tab);
			schedule.SetProperty(name, value);
		}
	}
}
