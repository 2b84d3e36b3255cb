/*
 * Lets the user pick one scan profile and the scan targets recorded for it, reading both from the
 * Scans table over ADODB and saving them into a report filter or schedule settings. InitializePage
 * fills the profile combo and, when editing a report, restores the saved choice. Selecting a
 * profile fires cmbProfiles_SelectedIndexChanged, which reloads the target list for that profile.
 * ValidateData needs a profile and at least one checked target, and caches both for the
 * SelectedProfile and SelectedTargets properties. SaveData and SaveScheduleData write the same
 * values under "profile" and "scanTarget" on the "tabGeneral" node.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using WFC.Wizard;
using reporterCRMI;
using System.Text;
using ADODB;
using System.Globalization;

namespace Reporter.CustomReports
{
	/// <summary>
	/// Summary description for ScanPropsPage.
	/// </summary>
	public class ScanPropsPage : System.Windows.Forms.UserControl, IWizardPage
	{
		// Non-visual members
		private ResStrings _Strings;
		/// <summary>
		/// Must be set through the Data property before InitializePage runs, because the fill and
		/// load methods read its connection string, wizard type and ids.
		/// </summary>
		private WizardData _Data;
		
		#region Visual Members
		
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Label lblCheckDescription;
		private System.Windows.Forms.Label lblCheckTitle;
		private System.Windows.Forms.PictureBox pictureTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox chklbTargets;
		private System.Windows.Forms.ComboBox cmbProfiles;
		private System.Windows.Forms.Label lblProfiles;
		private System.Windows.Forms.Label lblTargets;
		private System.Windows.Forms.Label lblInfo;

		#endregion
		// Variables that hold the selected scan profile and selected targets...
		private string[] selectedTargets;
		/// <summary>
		/// Stays empty, and selectedTargets stays null, until ValidateData succeeds.
		/// </summary>
		private string selectedProfile = "";

		/// <summary>
		/// Set only after a successful fill and load, so a failed InitializePage is retried on the
		/// next call.
		/// </summary>
		private bool			 _IsInitialized = false;
		private System.ComponentModel.Container components = null;

		public ScanPropsPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Overriden Methods
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region LoadData ( Internal )
		/// <summary>
		/// Load data from existing filter
		/// </summary>
		/// 
		private void LoadData()
		{
			CultureInfo ci = new CultureInfo("en-US",false);
			Filter filter = null;
		
			if (_Data.Type == WizardType.NewReport)
			{
				filter = _Data.FilterFramework.GetDefaultFilter();
			}
			else if (_Data.Type == WizardType.EditReport)
			{
				filter = _Data.FilterFramework.FindFilter(_Data.FilterId);
			}
			else
			{
				filter = _Data.FilterFramework.FindFilter(_Data.ScheduleId);
			}
		
			if (filter != null)
			{
				filter.SelectTab("tabGeneral");
				// Check for an existing profile...
				string profile = filter.GetProperty("profile",true);
				// Stays -1 when no combo item equals the stored profile, and the combo selection
				// is then left as it is.
				int idx = -1;
			
				if(profile != null && profile.Trim().Length != 0)
				{
										
					// find the matching combo index & set it
					for (int i=0; i<cmbProfiles.Items.Count; i++)
					{
						// Compares whole strings exactly, and a later equal item overwrites an
						// earlier match.
						if ( cmbProfiles.Items[i].ToString() == profile )
						{
							idx = i;
						}
					}
								
					if (idx != -1)
					{
						// Fires cmbProfiles_SelectedIndexChanged, which refills chklbTargets for
						// this profile before the stored targets are matched against it below.
						cmbProfiles.SelectedIndex = idx;
					}
				
					// Check for an existing target(s) list.
					string targetsList = filter.GetProperty("scanTarget",true);

					if(targetsList != null && targetsList.Trim().Length != 0)
					{
						string[] targets;

						// Targets are stored ';'-joined by SaveData, so "a;c" yields "a" and "c";
						// names with no matching list item are ignored.
						targets = targetsList.Split(new char[] {';'});

						int idx1;
						foreach(string str in targets)
						{
							idx1 =0;

							for(; idx1 < chklbTargets.Items.Count; idx1++)
								if(chklbTargets.Items[idx1].ToString() ==  str)
									chklbTargets.SetItemChecked(idx1,true);
						}
					}
				}
			}
		}

		private void LoadScheduleData()
		{
			// not implemented for this custom report
		}

		#endregion

		// Formatting String for SQL
		#region Format4Sql
		private string Format4Sql(string s)
		{
			// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Brien
			// becomes O''Brien.
			s = s.Replace("'","''");
			return s;
		}

		#endregion
		#region FillProfilesCombo ( Private )

		private void FillProfilesCombo()
		{
			CultureInfo ci = new CultureInfo("en-US",false);
			ADODB.Connection myAdoConn = new ADODB.Connection();
			// Opens a new connection from the wizard data on every call, so Data must already be
			// assigned.
			myAdoConn.Open(Data.DatabaseConnectionString,"","",0);
			

			ADODB.Recordset myRs = new ADODB.Recordset();

			// Open the query as a dynamic, optimistically locked recordset
			string csSql = "SELECT DISTINCT [Scans].[Profile] FROM [Scans]";

			// DISTINCT gives each profile once, however many scans used it.
			myRs.Open(csSql, myAdoConn, CursorTypeEnum.adOpenDynamic, LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdText);
			
			// clear the combobox (all entries)...
			this.cmbProfiles.Items.Clear();

			// clear the listbox also..
			this.chklbTargets.Items.Clear();
			
			string  s="";
			
			// fill the combobox...
			if (!myRs.EOF)
				myRs.MoveFirst();
			// Null or blank profiles are skipped, so the combo holds only non-empty names.
			while (!myRs.EOF)
			{
				s = myRs.Fields["Profile"].Value.ToString();

				if(s != null && s.Trim().Length != 0)
					this.cmbProfiles.Items.Add(s);
				
				myRs.MoveNext();
			}
			myRs.Close();
			myAdoConn.Close();
		}

		#endregion
		#region FillTargetsChkBoxList ( Private )

		/// <summary>
		/// The parameter shadows the selectedProfile field, which this method leaves unchanged.
		/// </summary>
		private void FillTargetsChkBoxList(string selectedProfile)
		{
			CultureInfo ci = new CultureInfo("en-US",false);
			// Clear the targets...
			this.chklbTargets.Items.Clear();
			
			ADODB.Connection myAdoConn = new ADODB.Connection();
			myAdoConn.Open(Data.DatabaseConnectionString,"","",0);
			

			ADODB.Recordset myRs = new ADODB.Recordset();

			// Open the query as a dynamic, optimistically locked recordset
			string csSql = "SELECT DISTINCT [Scans].[ScanTarget] FROM [Scans] WHERE [Scans].[Profile]='" + Format4Sql(selectedProfile) + "'";
			
			// Returns each target scanned under the given profile once; the list is cleared first,
			// so targets from an earlier profile never remain.
			myRs.Open(csSql, myAdoConn, CursorTypeEnum.adOpenDynamic, LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdText);
			
			myRs.MoveFirst();
			
			string  s="";

			while (!myRs.EOF)
			{
				s = myRs.Fields["ScanTarget"].Value.ToString();

				if(s != null && s.Trim().Length != 0)
					this.chklbTargets.Items.Add(s);

				myRs.MoveNext();
			}
			myRs.Close();
			myAdoConn.Close();
		}
		#endregion
		#region Page Properties

		public string SelectedProfile
		{
			get{return selectedProfile;}
		}

		public string[] SelectedTargets
		{
			get{return selectedTargets;}
		}
		#endregion

		#region IWizardPage Members
		/// <summary>
		/// Initialize the page (before it is shown)
		/// </summary>
		/// <returns></returns>
		/// 
		public int InitializePage()
		{
			// Data is loaded only if we're loading data 
			// from the report.
		
			if(_IsInitialized)
				return 1;

			// Any database or load error is logged and reported as -1, and the page stays
			// uninitialized.
			try 
			{
				// Fill profiles combo
				FillProfilesCombo();
				// Only EditReport restores saved values, so LoadData's NewReport and schedule
				// branches are not reached from here.
				if (_Data.Type == WizardType.EditReport)
				{
					LoadData();
				}
				else if (_Data.Type == WizardType.EditScheduleReport)
				{
					LoadScheduleData();
				}
			}
			catch(Exception e)
			{
				// Something bad happened...
				GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, e.Message);
				return -1;
			}
			_IsInitialized = true;
		
			
			return 1;
		}

		/// <summary>
		/// Data that holds information about reports / schedules.
		/// </summary>
		public WizardData Data
		{
			get { return _Data; }
			set { _Data = value; }
		}

		/// <summary>
		/// Page in the wizard
		/// </summary>
		public System.Windows.Forms.Control Page
		{
			get { return this; }
		}
		
		/// <summary>
		/// Save all data (copy from page (controls) to data (filter)
		/// </summary>
		public void SaveData(Filter filter, WizardData wizData)
		{
			// Save profile
			string profile = this.cmbProfiles.Text;
			// A blank profile writes nothing, so the filter keeps whatever it held before.
			if(profile != null && profile.Trim().Length != 0)
			{
				filter.SelectTab("tabGeneral");
				filter.SetProperty("profile",true,profile);

				// Save target
				string targets = "";

				// Checked items are the active ones...
				for(int i =0 ; i < this.chklbTargets.Items.Count; i++)
					if (this.chklbTargets.GetItemChecked(i))
						targets += this.chklbTargets.Items[i].ToString() + ";";
				
				// remove the last occurence...
				if(targets != "")
				{
					// Drops the trailing ';', e.g. checked "a" and "c" build "a;c;" and store
					// "a;c"; with nothing checked, scanTarget is not written.
					targets = targets.Remove(targets.Length - 1, 1);
					filter.SetProperty("scanTarget",true,targets);
				}
			}
		}

		public void SaveScheduleData(WizardData wizData)
		{
			// Save profile
			string profile = this.cmbProfiles.Text;
			if(profile != null && profile.Trim().Length != 0)
			{
				// Mirrors SaveData, writing into the schedule's "tabGeneral" node instead of a
				// filter tab.
				wizData.ScheduleSettings.SetScheduledWorkingNode("tabGeneral");
				wizData.ScheduleSettings.SetProperty("profile",profile);

				// Save target
				string targets = "";

				// Checked items are the active ones...
				for(int i =0 ; i < this.chklbTargets.Items.Count; i++)
					if (this.chklbTargets.GetItemChecked(i))
						targets += this.chklbTargets.Items[i].ToString() + ";";
				
				// remove the last occurence...
				if(targets != "")
				{
					targets = targets.Remove(targets.Length - 1, 1);
					wizData.ScheduleSettings.SetProperty("scanTarget",targets);
				}
			}
		}

		public ResStrings Strings
		{
			get { return _Strings; }
			set { _Strings = value; }
		}

		/// <summary>
		/// Validate data (called when trying to move to next page)
		/// </summary>
		/// <returns></returns>
		public bool ValidateData()
		{

			//Check if Profile is selected.
			if(this.cmbProfiles.SelectedIndex == -1)
			{
				// The combo is a DropDownList, so no profile is chosen exactly when SelectedIndex
				// is -1.
				MessageBox.Show(this,this._Strings.GetString("IDS_SELECT_PROFILE"),this._Strings.GetString("IDS_MsgBox_Title"),MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
			
			// Checked items are the active ones...
			ArrayList myList = new ArrayList();
			
			for(int i =0 ; i < this.chklbTargets.Items.Count; i++)
				if (this.chklbTargets.GetItemChecked(i))
					myList.Add(this.chklbTargets.Items[i].ToString());

			// Check to see if any items are selected.
			if(myList.Count == 0)
			{
				MessageBox.Show(this,this._Strings.GetString("IDS_SELECT_TARGETS"),this._Strings.GetString("IDS_MsgBox_Title"),MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}

			// Copy to the array of selected targets...
			this.selectedTargets =new string[myList.Count];
			// The cached array and profile are replaced only when both checks pass.
			myList.CopyTo(this.selectedTargets);

			// Assign the selected profile...
			this.selectedProfile = this.cmbProfiles.Text;

			return true;
		}
		#endregion
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ScanPropsPage));
			this.panelTop = new System.Windows.Forms.Panel();
			this.lblCheckDescription = new System.Windows.Forms.Label();
			this.lblCheckTitle = new System.Windows.Forms.Label();
			this.pictureTop = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chklbTargets = new System.Windows.Forms.CheckedListBox();
			this.cmbProfiles = new System.Windows.Forms.ComboBox();
			this.lblProfiles = new System.Windows.Forms.Label();
			this.lblTargets = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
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
			this.panelTop.TabIndex = 2;
			// 
			// lblCheckDescription
			// 
			this.lblCheckDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCheckDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblCheckDescription.Location = new System.Drawing.Point(40, 32);
			this.lblCheckDescription.Name = "lblCheckDescription";
			this.lblCheckDescription.Size = new System.Drawing.Size(392, 14);
			this.lblCheckDescription.TabIndex = 1;
			this.lblCheckDescription.Text = "Select the scan(s) settings on which to base the report";
			// 
			// lblCheckTitle
			// 
			this.lblCheckTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCheckTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Bold);
			this.lblCheckTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblCheckTitle.Location = new System.Drawing.Point(16, 10);
			this.lblCheckTitle.Name = "lblCheckTitle";
			this.lblCheckTitle.Size = new System.Drawing.Size(408, 17);
			this.lblCheckTitle.TabIndex = 0;
			this.lblCheckTitle.Text = "Scan(s) Properties";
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
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(0, 62);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(495, 2);
			this.label1.TabIndex = 2;
			// 
			// chklbTargets
			// 
			this.chklbTargets.Location = new System.Drawing.Point(240, 144);
			this.chklbTargets.Name = "chklbTargets";
			this.chklbTargets.Size = new System.Drawing.Size(232, 154);
			this.chklbTargets.TabIndex = 3;
			this.chklbTargets.SelectedIndexChanged += new System.EventHandler(this.chklbTargets_SelectedIndexChanged);
			// 
			// cmbProfiles
			// 
			this.cmbProfiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbProfiles.Location = new System.Drawing.Point(16, 144);
			this.cmbProfiles.Name = "cmbProfiles";
			this.cmbProfiles.Size = new System.Drawing.Size(216, 21);
			this.cmbProfiles.TabIndex = 4;
			this.cmbProfiles.SelectedIndexChanged += new System.EventHandler(this.cmbProfiles_SelectedIndexChanged);
			// 
			// lblProfiles
			// 
			this.lblProfiles.Location = new System.Drawing.Point(16, 120);
			this.lblProfiles.Name = "lblProfiles";
			this.lblProfiles.Size = new System.Drawing.Size(100, 16);
			this.lblProfiles.TabIndex = 5;
			this.lblProfiles.Text = "Scan(s) Profile :";
			// 
			// lblTargets
			// 
			this.lblTargets.Location = new System.Drawing.Point(240, 120);
			this.lblTargets.Name = "lblTargets";
			this.lblTargets.Size = new System.Drawing.Size(100, 16);
			this.lblTargets.TabIndex = 6;
			this.lblTargets.Text = "Scan(s) Targets :";
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(16, 72);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(464, 32);
			this.lblInfo.TabIndex = 7;
			this.lblInfo.Text = "This report shows relevant information about scans that where made by using the s" +
				"ame Profile. You may choose also which Scan Targets should be present in the rep" +
				"ort.";
			// 
			// ScanPropsPage
			// 
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblTargets);
			this.Controls.Add(this.lblProfiles);
			this.Controls.Add(this.cmbProfiles);
			this.Controls.Add(this.chklbTargets);
			this.Controls.Add(this.panelTop);
			this.Name = "ScanPropsPage";
			this.Size = new System.Drawing.Size(495, 313);
			this.panelTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#region Event Handlers

		/// <summary>
		/// Changing the profile always discards the current target checks, because the list is
		/// rebuilt from the database.
		/// </summary>
		private void cmbProfiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.FillTargetsChkBoxList(this.cmbProfiles.Text);
		}

		#endregion

		/// <summary>
		/// Unchecks every item except the selected one, so choosing an item in the list leaves at
		/// most that item checked.
		/// </summary>
		private void chklbTargets_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// allow only a single checked item
			for(int i =0 ; i < this.chklbTargets.Items.Count; i++)
				if (this.chklbTargets.SelectedIndex != i)
					this.chklbTargets.SetItemCheckState(i,CheckState.Unchecked);
		}

	}
}
