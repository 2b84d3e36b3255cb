/*
 * Lists the past scans from the Scans table over ADODB, newest first, keeping those of
 * FilterProfile and FilterTargets when they are set (the profile and targets chosen on
 * ScanPropsPage). One scan may be picked, or several when MultipleTargets is set. A click on a
 * column header sorts by that column, again for the other order. The picked scans are saved as
 * tabScanSelection scanSession, their Session values joined by ','.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class PastScanSelectPage : WizardPageBase, IWizardPage
	{
		private System.Windows.Forms.ListView lvScans;
		private System.Windows.Forms.ColumnHeader colDate;
		private System.Windows.Forms.ColumnHeader colProfile;
		private System.Windows.Forms.ColumnHeader colTarget;
		private System.Windows.Forms.ColumnHeader colSession;
		private System.Windows.Forms.Label lblScans;

		private string filterProfile = null;
		private string[] filterTargets = null;
		/// <summary>
		/// Sessions to select when the list is next filled: the saved ones at first, then the
		/// user's own picks.
		/// </summary>
		private ArrayList selectedSessions = new ArrayList();
		private int sortColumn = -1;
		private SortOrder sortOrder = SortOrder.None;

		public PastScanSelectPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lvScans = new System.Windows.Forms.ListView();
			this.colDate = new System.Windows.Forms.ColumnHeader();
			this.colProfile = new System.Windows.Forms.ColumnHeader();
			this.colTarget = new System.Windows.Forms.ColumnHeader();
			this.colSession = new System.Windows.Forms.ColumnHeader();
			this.lblScans = new System.Windows.Forms.Label();
			this.SuspendLayout();
			InitializeTop("PastScanSelectPage", "Past Scans", "Select the past scan(s) on which to base the report");
			// 
			// lblScans
			// 
			this.lblScans.Location = new System.Drawing.Point(16, 76);
			this.lblScans.Name = "lblScans";
			this.lblScans.Size = new System.Drawing.Size(464, 16);
			this.lblScans.TabIndex = 0;
			this.lblScans.Text = "Scans :";
			// 
			// colDate .. colSession
			// 
			this.colDate.Text = "Scan Date";
			this.colDate.Width = 140;
			this.colProfile.Text = "Profile";
			this.colProfile.Width = 110;
			this.colTarget.Text = "Target";
			this.colTarget.Width = 130;
			this.colSession.Text = "Session";
			this.colSession.Width = 60;
			// 
			// lvScans
			// 
			this.lvScans.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.colDate,
																					  this.colProfile,
																					  this.colTarget,
																					  this.colSession});
			this.lvScans.FullRowSelect = true;
			this.lvScans.HideSelection = false;
			this.lvScans.Location = new System.Drawing.Point(16, 96);
			this.lvScans.MultiSelect = false;
			this.lvScans.Name = "lvScans";
			this.lvScans.Size = new System.Drawing.Size(464, 200);
			this.lvScans.TabIndex = 1;
			this.lvScans.View = System.Windows.Forms.View.Details;
			this.lvScans.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvScans_ColumnClick);
			// 
			// PastScanSelectPage
			// 
			this.Controls.Add(this.lvScans);
			this.Controls.Add(this.lblScans);
			this.ResumeLayout(false);
		}

		public string FilterProfile
		{
			set { filterProfile = value; }
		}

		public string[] FilterTargets
		{
			set { filterTargets = value; }
		}

		public bool MultipleTargets
		{
			set { lvScans.MultiSelect = value; }
		}

		/// <summary>
		/// Refills the list on every visit, since the profile and targets may have changed.
		/// </summary>
		public int InitializePage()
		{
			try
			{
				if (!_IsInitialized)
				{
					string sessions = LoadValue("tabScanSelection", "scanSession");
					if (sessions.Length != 0)
						selectedSessions.AddRange(sessions.Split(','));
				}
				else
					RememberSelection();
				FillScans();
			}
			catch (Exception e)
			{
				GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, e.Message);
				return -1;
			}
			_IsInitialized = true;
			return 1;
		}

		private void FillScans()
		{
			lvScans.Items.Clear();

			ADODB.Connection cn = new ADODB.ConnectionClass();
			cn.Open(_Data.DatabaseConnectionString, "", "", 0);
			ADODB.Recordset rs = new ADODB.RecordsetClass();
			rs.Open("SELECT [Session], [Profile], [ScanTarget], [CreatedOn] FROM [Scans] ORDER BY [CreatedOn] DESC",
				cn, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockOptimistic, (int)ADODB.CommandTypeEnum.adCmdText);
			while (!rs.EOF)
			{
				string profile = rs.Fields["Profile"].Value.ToString();
				string target = rs.Fields["ScanTarget"].Value.ToString();
				if (Listed(profile, target))
				{
					string session = rs.Fields["Session"].Value.ToString();
					string date = Convert.ToDateTime(rs.Fields["CreatedOn"].Value).ToString();
					ListViewItem item = new ListViewItem(new string[] { date, profile, target, session });
					lvScans.Items.Add(item);
					if (selectedSessions.Contains(session) && (lvScans.MultiSelect || lvScans.SelectedItems.Count == 0))
						item.Selected = true;
				}
				rs.MoveNext();
			}
			rs.Close();
			cn.Close();

			if (sortColumn != -1)
				ListViewItemComparer.ListViewItemComparer.SortList(lvScans, sortColumn, sortOrder);
		}

		private bool Listed(string profile, string target)
		{
			if (filterProfile != null && filterProfile.Length != 0 && profile != filterProfile)
				return false;
			if (filterTargets != null && Array.IndexOf(filterTargets, target) == -1)
				return false;
			return true;
		}

		private void RememberSelection()
		{
			selectedSessions.Clear();
			foreach (ListViewItem item in lvScans.SelectedItems)
				selectedSessions.Add(item.SubItems[3].Text);
		}

		/// <summary>
		/// The first click on a column sorts it ascending, the next one descending, and so on.
		/// </summary>
		private void lvScans_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			if (e.Column == sortColumn && sortOrder == SortOrder.Ascending)
				sortOrder = SortOrder.Descending;
			else
				sortOrder = SortOrder.Ascending;
			sortColumn = e.Column;
			ListViewItemComparer.ListViewItemComparer.SortList(lvScans, sortColumn, sortOrder);
		}

		public bool ValidateData()
		{
			if (lvScans.SelectedItems.Count == 0)
				return Refuse("IDS_SELECT_PAST_SCAN");
			RememberSelection();
			return true;
		}

		private string Sessions()
		{
			return String.Join(",", (string[])selectedSessions.ToArray(typeof(string)));
		}

		public void SaveData(Filter filter, WizardData wizData)
		{
			SaveValue(filter, "tabScanSelection", "scanSession", Sessions());
		}

		public void SaveScheduleData(WizardData wizData)
		{
			SaveScheduleValue(wizData, "tabScanSelection", "scanSession", Sessions());
		}
	}
}
