/*
 * A wizard page lets the user tick which comparison sections to include and, when enabled, pick
 * one earlier host scan as the baseline. InitializePage reads the stored filter once: LoadData
 * restores the ticked sections and the chosen host. Later calls only refresh the host list.
 * ValidateData requires at least one section, and a selected host when chooseStandard is set.
 * SaveData writes the sections and the baseline into the filter's "tabCompare" tab.
 * FillHostsListView queries scans through ADODB using filterProfile and filterScanTarget, so Data
 * and those two properties must be set before InitializePage runs.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using reporterCRMI;
using WFC.Wizard;
using ProgressDialog;
using System.Collections;
using System.Resources;
using GfiLogging;
using System.Globalization;

namespace Reporter.CustomReports
{
	/// <summary>
	/// Data and Strings must be assigned before InitializePage or ValidateData runs, because both
	/// dereference _Data and _Strings without null checks.
	/// </summary>
	public class SelectCompareItems : System.Windows.Forms.UserControl, IWizardPage
	{

        private ResStrings _Strings;
        private WizardData _Data;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Label lblCheckDescription;
        private System.Windows.Forms.Label lblCheckTitle;
        private System.Windows.Forms.PictureBox pictureTop;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox chklbCompareItems;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblCompareItems;
		private ArrayList chkbCompareArray = new ArrayList();
		/// <summary>
		/// Becomes true only after a first InitializePage call that does not throw; from then on
		/// the filter is not reloaded, so the user's later tick changes are kept.
		/// </summary>
		private bool _IsInitialized = false;
		private System.Windows.Forms.ColumnHeader colHost;
		private System.Windows.Forms.ColumnHeader colDateScanned;
		/// <summary>
		/// This value and filterScanTarget go into the WHERE clause of the host query, so only
		/// scans whose Profile and ScanTarget equal them exactly are listed.
		/// </summary>
		private string filterProfile = "";
		private string filterScanTarget = "";
		/// <summary>
		/// Applied to the section list and its label on every InitializePage call.
		/// </summary>
		private bool enableSections = true;
		/// <summary>
		/// Decides whether ValidateData demands a host selection and whether SaveData writes the
		/// "standard", "stdDateValue" and "stdScanId" properties.
		/// </summary>
		private bool chooseStandard = false;
		private System.Windows.Forms.Label lblStandard;
		private System.Windows.Forms.ListView lvStandard;

        /// <summary>
        /// Unlike the ChooseStandard setter, which only sets the flag, this method also enables or
        /// disables the host list and its label.
        /// </summary>
        public void SetHasStandard(bool hasStandard)
        {
            lblStandard.Enabled = hasStandard;
            lvStandard.Enabled = hasStandard;
			chooseStandard = hasStandard;
        }
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public SelectCompareItems()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

			// Every section starts ticked, so a filter without a stored "compareSections" value
			// includes them all. Each item pairs display text with the code saved in the filter,
			// and LoadData matches stored codes against these items.
			chklbCompareItems.Items.Clear();
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Users","ctUsers"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Groups","ctGroups"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("TCP Ports","ctTCPPorts"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("UDP Ports","ctUDPPorts"),CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("Services", "ctServices"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("NetBIOS Names", "ctNames"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("Transports", "ctTransports"), CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Shares","ctShares"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Mail Alerts","ctMailAlerts"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Info Alerts","ctInfoAlerts"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Hotfixes","ctHotfixes"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("FTP Alerts","ctFTPAlerts"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("DNS Alerts","ctDNSAlerts"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("CGI Abuses","ctCGIAbuses"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Backdoors","ctBackdoors"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Registry","ctRegistry"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Service Alerts","ctServiceAlerts"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Missing Hotfixes","ctMissingHotfixes"),CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Security Audit","ctSecurityAudit"),CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("RPC Services", "ctRPCServices"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("RPC Alerts", "ctRPCAlerts"), CheckState.Checked);
			chklbCompareItems.Items.Add(new CompareItemCheckBox("Registry Alerts","ctRegistryAlerts"),CheckState.Checked);
                       
            chklbCompareItems.Items.Add(new CompareItemCheckBox("NetBIOS Alerts", "ctNetBIOSAlerts"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("Misc. Alerts", "ctMiscAlerts"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("Password Policy", "ctPasswordPolicy"), CheckState.Checked);


            chklbCompareItems.Items.Add(new CompareItemCheckBox("USB Devices", "ctUSBDevices"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("Applications", "ctApplications"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("IIS Audit", "ctIisAudit"), CheckState.Checked);
            chklbCompareItems.Items.Add(new CompareItemCheckBox("Vulnerability Level", "ctVulnerabilityLevel"), CheckState.Checked);

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectCompareItems));
			this.panelTop = new System.Windows.Forms.Panel();
			this.lblCheckDescription = new System.Windows.Forms.Label();
			this.lblCheckTitle = new System.Windows.Forms.Label();
			this.pictureTop = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chklbCompareItems = new System.Windows.Forms.CheckedListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.lblCompareItems = new System.Windows.Forms.Label();
			this.lblStandard = new System.Windows.Forms.Label();
			this.lvStandard = new System.Windows.Forms.ListView();
			this.colHost = new System.Windows.Forms.ColumnHeader();
			this.colDateScanned = new System.Windows.Forms.ColumnHeader();
			this.panelTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelTop
			// 
			this.panelTop.BackColor = System.Drawing.Color.White;
			this.panelTop.Controls.Add(this.lblCheckDescription);
			this.panelTop.Controls.Add(this.lblCheckTitle);
			this.panelTop.Controls.Add(this.pictureTop);
			this.panelTop.Controls.Add(this.label1);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(495, 64);
			this.panelTop.TabIndex = 1;
			// 
			// lblCheckDescription
			// 
			this.lblCheckDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCheckDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblCheckDescription.Location = new System.Drawing.Point(40, 32);
			this.lblCheckDescription.Name = "lblCheckDescription";
			this.lblCheckDescription.Size = new System.Drawing.Size(392, 14);
			this.lblCheckDescription.TabIndex = 6;
			this.lblCheckDescription.Text = "Specify the settings by wich the comparison will be made";
			// 
			// lblCheckTitle
			// 
			this.lblCheckTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCheckTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold);
			this.lblCheckTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblCheckTitle.Location = new System.Drawing.Point(16, 10);
			this.lblCheckTitle.Name = "lblCheckTitle";
			this.lblCheckTitle.Size = new System.Drawing.Size(408, 17);
			this.lblCheckTitle.TabIndex = 5;
			this.lblCheckTitle.Text = "Compare settings";
			// 
			// pictureTop
			// 
			this.pictureTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureTop.Image = ((System.Drawing.Image)(resources.GetObject("pictureTop.Image")));
			this.pictureTop.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureTop.Location = new System.Drawing.Point(438, 8);
			this.pictureTop.Name = "pictureTop";
			this.pictureTop.Size = new System.Drawing.Size(48, 48);
			this.pictureTop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureTop.TabIndex = 4;
			this.pictureTop.TabStop = false;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(0, 62);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(495, 2);
			this.label1.TabIndex = 3;
			// 
			// chklbCompareItems
			// 
			this.chklbCompareItems.Location = new System.Drawing.Point(8, 120);
			this.chklbCompareItems.Name = "chklbCompareItems";
			this.chklbCompareItems.Size = new System.Drawing.Size(200, 184);
			this.chklbCompareItems.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label3.Location = new System.Drawing.Point(224, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(3, 232);
			this.label3.TabIndex = 15;
			// 
			// lblCompareItems
			// 
			this.lblCompareItems.Location = new System.Drawing.Point(8, 80);
			this.lblCompareItems.Name = "lblCompareItems";
			this.lblCompareItems.Size = new System.Drawing.Size(192, 32);
			this.lblCompareItems.TabIndex = 18;
			this.lblCompareItems.Text = "Specify the sections that will appear in the comparison report :";
			// 
			// lblStandard
			// 
			this.lblStandard.Enabled = false;
			this.lblStandard.Location = new System.Drawing.Point(240, 80);
			this.lblStandard.Name = "lblStandard";
			this.lblStandard.Size = new System.Drawing.Size(240, 32);
			this.lblStandard.TabIndex = 19;
			this.lblStandard.Text = "Choose the standard host for Security Settings Comparison :";
			// 
			// lvStandard
			// 
			this.lvStandard.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.colHost,
																						 this.colDateScanned});
			this.lvStandard.Enabled = false;
			this.lvStandard.FullRowSelect = true;
			this.lvStandard.HideSelection = false;
			this.lvStandard.Location = new System.Drawing.Point(240, 120);
			this.lvStandard.MultiSelect = false;
			this.lvStandard.Name = "lvStandard";
			this.lvStandard.Size = new System.Drawing.Size(240, 184);
			this.lvStandard.TabIndex = 20;
			this.lvStandard.View = System.Windows.Forms.View.Details;
			// 
			// colHost
			// 
			this.colHost.Text = "Host";
			this.colHost.Width = 107;
			// 
			// colDateScanned
			// 
			this.colDateScanned.Text = "Date Scanned";
			this.colDateScanned.Width = 137;
			// 
			// SelectCompareItems
			// 
			this.Controls.Add(this.lvStandard);
			this.Controls.Add(this.lblStandard);
			this.Controls.Add(this.lblCompareItems);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.chklbCompareItems);
			this.Controls.Add(this.panelTop);
			this.Name = "SelectCompareItems";
			this.Size = new System.Drawing.Size(495, 313);
			this.panelTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The source filter depends on the wizard type: the default filter for new reports,
		/// compare-specify and new general schedules, FilterId for EditReport, and ScheduleId for
		/// any other type.
		/// </summary>
		private void LoadData()
		{
			CultureInfo enUS = new CultureInfo("en-US",false);
			Filter newFilter = new Filter(null, null);
			if ((_Data.Type == WizardType.NewReport) || (_Data.Type == WizardType.CustomCompareSpecify) || (_Data.Type == WizardType.NewScheduleGeneralReport))
				newFilter = _Data.FilterFramework.GetDefaultFilter();
			else if (_Data.Type == WizardType.EditReport)
				newFilter = _Data.FilterFramework.FindFilter(_Data.FilterId);
			else 
				newFilter = _Data.FilterFramework.FindFilter(_Data.ScheduleId);
			// A lookup that finds no filter leaves every control at its constructor defaults.
			if (newFilter != null)
			{
				// Both reads below come from "tabCompare", the same tab SaveData writes to.
				newFilter.SelectTab("tabCompare");
				string compareSections = newFilter.GetProperty("compareSections",true);
				
				// A stored list first clears every tick and then re-ticks only the matching codes.
				// For example, "ctUsers;ctShares" leaves only Users and Shares ticked. Codes that
				// match no item are ignored.
				if (compareSections != null)
				{
                    // uncheck all 
					for (int i = 0;i<chklbCompareItems.Items.Count;i++)
						chklbCompareItems.SetItemChecked(i,false);

                    // check elements from report
					string[] sectionCodes = compareSections.Split(';');
					for (int i = 0;i<sectionCodes.Length;i++)
					{
						for (int j = 0;j<chklbCompareItems.Items.Count;j++) // search corresponding CompareItemCheckBox
							if (sectionCodes[i] == ((CompareItemCheckBox) chklbCompareItems.Items[j]).CompareTypeField) 
							{
								chklbCompareItems.SetItemChecked(j,true);
								break;
							}
					}
				}

                // The stored value has the form "host;date", as written by SaveData. A row is
                // selected only when both its host and date texts match, so if no row matches,
                // nothing is selected.
                if (FilterHasStandard(newFilter))
                {
                    // This runs the database query with the current filterProfile and
                    // filterScanTarget, so those properties must already be set.
                    FillHostsListView();
                    // The tab is selected again here, keeping the read tied to "tabCompare"
                    // explicitly.
                    newFilter.SelectTab("tabCompare");
                    string hostAndDate = newFilter.GetProperty("standard", true);

                    string[] hostAndDateArray = hostAndDate.Split(';');

                    // find hostname and date from lvStandard
                    for (int i = 0; i < lvStandard.Items.Count; i++)
                        if ((lvStandard.Items[i].SubItems[0].Text == hostAndDateArray[0]) && 
                            (lvStandard.Items[i].SubItems[1].Text == hostAndDateArray[1]))
                        {
                            lvStandard.Items[i].Selected = true;
                            lvStandard.Items[i].Focused = true;
                            lvStandard.Items[i].EnsureVisible();
                            break;
                        }
                }
			}
		}

        /// <summary>
        /// Returns true only for a non-null, non-empty "standard" property. As a side effect, the
        /// filter is left with "tabCompare" selected.
        /// </summary>
        public bool FilterHasStandard(Filter filter)
        {
            filter.SelectTab("tabCompare");
            string standard = filter.GetProperty("standard",true);
            if ((standard != null) && (standard.Length != 0))
                return true;
            else
                return false;
        }

		public string FilterProfile 
		{ 
			get
			{
				return filterProfile;
			}

			set
			{
				filterProfile = value;
			}
		}

		public string FilterScanTarget
		{
			get
			{
				return filterScanTarget;
			}

			set
			{
				filterScanTarget = value;
			}
		}

		public bool EnableSections 
		{
			get
			{
				return enableSections;
			}

			set
			{
				enableSections = value;
			}
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
		/// O'Brien becomes O''Brien.
		/// </summary>
		private string Format4Sql(string s)
		{
			s = s.Replace("'","''");

			return s;
		}

		/// <summary>
		/// Rebuilds the host list from the database, newest scan first. Each row holds four
		/// subitems: host name, CreatedOn text, OLE Automation date number and scan id. Only the
		/// first two show as columns, but SaveData reads all four.
		/// </summary>
		private void FillHostsListView()
		{
			lvStandard.Items.Clear();
			
			CultureInfo enUS = new CultureInfo("en-US",false);

			ADODB.Connection cn = new ADODB.ConnectionClass();
			cn.Open(Data.DatabaseConnectionString,"","",0);
			ADODB.Recordset rs = new ADODB.RecordsetClass();
			string sSQL = "";
				
			// the sql differs for SQL Server and Access
            if (!IsOnSqlServer())
			{
				string profile = Format4Sql(filterProfile);
				// The Access and SQL Server queries differ only in how CreatedOn is converted to a
				// number (CDbl versus cast as float).
				sSQL = "SELECT DISTINCT [Scan].[HostName], [Scans].[CreatedOn], CDbl([Scans].[CreatedOn]) AS [DblDate], [Scan].[ScanId]" +
					"FROM [Scans] INNER JOIN [Scan] ON [Scans].[ScansID]=[Scan].[ScansID] WHERE [Scans].[Profile]='" + 
					profile + "' AND [Scans].[ScanTarget]='" + 
					Format4Sql(filterScanTarget) + "' ORDER BY [Scans].[CreatedOn] DESC";
			} 
			else
			{
				string profile = Format4Sql(filterProfile);
				sSQL = "SELECT DISTINCT [Scan].[HostName], [Scans].[CreatedOn], cast([Scans].[CreatedOn] as float) AS [DblDate], [Scan].[ScanId]" +
					"FROM [Scans] INNER JOIN [Scan] ON [Scans].[ScansID]=[Scan].[ScansID] WHERE [Scans].[Profile]='" + 
					profile + "' AND [Scans].[ScanTarget]='" + 
					Format4Sql(filterScanTarget) + "' ORDER BY [Scans].[CreatedOn] DESC";
			}
			rs.Open(sSQL, cn, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockOptimistic, (int)ADODB.CommandTypeEnum.adCmdText);
			// MoveFirst is called only when the recordset has rows.
			if (!rs.EOF)
				rs.MoveFirst();

			string sHost = "";			
			string sDate = "";
			string sCreationDate = "";
            string sScanId = "";

			while (!rs.EOF)
			{
				sHost = rs.Fields["HostName"].Value.ToString();
				sDate = rs.Fields["CreatedOn"].Value.ToString();
                sScanId = rs.Fields["ScanId"].Value.ToString();
				
                // Forcing "." as the decimal separator makes the OLE date text independent of user
                // settings. For example, noon on OLE day 40000 becomes "40000.5".
                enUS.NumberFormat.NumberDecimalSeparator = ".";
                sCreationDate = System.DateTime.Parse(sDate).ToOADate().ToString(enUS);

				// Rows with an empty host or date are not added to the list.
				if (sHost != null && sHost.Length != 0 && sDate!=null && sDate.Length!=0)
				{
                    System.Windows.Forms.ListViewItem item;
                    string[] itemArray = new string[4]{sHost,sDate,sCreationDate,sScanId};
					item = new System.Windows.Forms.ListViewItem(itemArray);
					lvStandard.Items.Add(item);
				}

				rs.MoveNext();
			}
			rs.Close();
			cn.Close();
		
		}

		private void LoadScheduleData()
		{
		}

        /// <summary>
        /// Any connection string that does not contain "SQLOLEDB" is treated as Access and gets the
        /// CDbl query.
        /// </summary>
        private bool IsOnSqlServer()
        {
            return (_Data.DatabaseConnectionString.IndexOf("SQLOLEDB") > 0);
        }

        /// <summary>
        /// Called when we are asked to initialize our panel.
        /// </summary>
        public int InitializePage()
        {
            // Applied on every visit, so EnableSections can change between visits.
            chklbCompareItems.Enabled = enableSections;
            lblCompareItems.Enabled = enableSections;

            // On return visits the host list is refilled only when the default filter holds a
            // standard. Refilling clears lvStandard, so an earlier selection is dropped and must
            // be made again.
            if (this._IsInitialized)
            {
                if (FilterHasStandard(_Data.FilterFramework.GetDefaultFilter()))
                    FillHostsListView();
                return (int)ButtonAction.BTN_ACTION_NEXT; // Go straight to next page
            }
			
            // First time through, fill with the defaults.
            try
            {
				// Cleared first so that wizard types which do not reach LoadData start with an
				// empty host list.
				lvStandard.Items.Clear();
				// populate own fields
				if ((_Data.Type == WizardType.EditReport) || (_Data.Type == WizardType.NewReport) || (_Data.Type == WizardType.CustomCompareSpecify)
					|| (_Data.Type == WizardType.NewScheduleGeneralReport))
					LoadData();
				else if (_Data.Type == WizardType.EditScheduleReport)
					LoadScheduleData();
            }
            catch (Exception exc)
            {
                // After an error, _IsInitialized stays false, so the next call retries the full
                // load.
                GFILog.LogEntry(GFILogType.Error, exc.Message); 
                
                return (int)ButtonAction.BTN_ACTION_ERROR;
            }
            this._IsInitialized = true;

            return (int)ButtonAction.BTN_ACTION_NEXT; // Just go to the next page.
        }

        /// <summary>
        /// Our funky string resources
        /// </summary>
        public ResStrings Strings
        {
            set
            {
                _Strings = value;
            }
            get
            {
                return _Strings;
            }
        }

        
        /// <summary>
        /// Check data, return true if valid, false if not valid.
        /// </summary>
        public bool ValidateData()
        {
            // Fails with a warning when no section is ticked.
            if (chklbCompareItems.CheckedIndices.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(this, _Strings.GetString("IDS_SELECT_COMPARESECTIONS"),
                    _Strings.GetString("IDS_MsgBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
			else if ((chooseStandard) && (lvStandard.SelectedIndices.Count == 0))
			{
				// Gives separate messages for the two cases: no matching scans to choose from, or
				// scans listed but none selected.
				if (lvStandard.Items.Count == 0)
                    System.Windows.Forms.MessageBox.Show(this, _Strings.GetString("IDS_SELECT_SCAN_WITH_STANDARD"),							
                        _Strings.GetString("IDS_MsgBox_Title"),
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				else
                    System.Windows.Forms.MessageBox.Show(this, _Strings.GetString("IDS_SELECT_STANDARD"),							
						_Strings.GetString("IDS_MsgBox_Title"),
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				return false;
			}

            return true;
        }

        /// <summary>
        /// Return our page/control.
        /// </summary>
        public System.Windows.Forms.Control Page
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Reference to common stuff
        /// </summary>
        public WizardData Data
        {
            set
            {
                _Data = value;
            }
            get
            {
                return _Data;
            }
        }
        
        /// <summary>
        /// Save away the data.
        /// </summary>
        public void SaveData(Filter filter, WizardData wizData)
        {
			// Every tick is saved each time, so unticked sections disappear from the stored list.
			filter.SelectTab("tabCompare");
            string compareSections = "";
			// go through each CompareItemCheckBox to see if checked
			for (int i = 0;i < chklbCompareItems.Items.Count;i++)
				if (chklbCompareItems.GetItemChecked(i)) compareSections += ((CompareItemCheckBox) chklbCompareItems.Items[i]).CompareTypeField + ";";
			// Drops the trailing separator, so ticking Users and Shares stores "ctUsers;ctShares".
			if (compareSections != "") compareSections = compareSections.Remove(compareSections.Length - 1,1);
			filter.SetProperty("compareSections",true,compareSections);
			
			if (chooseStandard)
			{
                // Reading SelectedItems[0] depends on ValidateData having confirmed a selection;
                // MultiSelect is off, so there is at most one.
                System.Windows.Forms.ListViewItem lvItem = lvStandard.SelectedItems[0];
                string host = lvItem.SubItems[0].Text;
                string date = lvItem.SubItems[1].Text;
                string dateValue = lvItem.SubItems[2].Text;
                string scanId = lvItem.SubItems[3].Text;
                
				// "standard" keeps host and date as displayed, which LoadData splits to reselect
				// the row. The date value and scan id are stored separately.
				filter.SetProperty("standard",true,host+";"+date);
                filter.SetProperty("stdDateValue", true, dateValue);
                filter.SetProperty("stdScanId", true, scanId);
			}
        }
        
        /// <summary>
        /// Save away the data.
        /// </summary>
        public void SaveScheduleData(WizardData wizData)
        {
            
        }

		public bool ChooseStandard
		{
			get
			{
				return chooseStandard;
			}

			set
			{
				chooseStandard = value;
			}
		}

	}

	/// <summary>
	/// helper class to implement checkboxes that have CompareTypeField values
	/// while still remaining informative
	/// </summary>
	class CompareItemCheckBox
	{
		/// <summary>
		/// The code stored in the filter's "compareSections" list; it is fixed at construction.
		/// </summary>
		private string compareTypeField = "";
		private string compareTypeName = "";

		public string CompareTypeField
		{
			get
			{
                return compareTypeField;
			}
		}

		/// <summary>
		/// CheckedListBox displays each item through ToString, so this supplies the visible section
		/// name.
		/// </summary>
		public override string ToString()
		{
			return compareTypeName;
		}

		public CompareItemCheckBox(string compareTypeName,string compareTypeField)
		{
			this.compareTypeName = compareTypeName;
			this.compareTypeField = compareTypeField;
		}
	}
}
