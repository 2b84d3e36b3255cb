/*
 * Runs a multi-page report wizard. The constructor looks at the report file name, the wizard type
 * and the default filter's tabs to choose an ordered array of shared page objects, then gives
 * every page the resource strings and the wizard data. Next and Back move a 1-based step through
 * that array, and leaving the scan-selection page can rebuild the array to fit the chosen scan
 * type. On the last page a background thread saves either the filter file or the schedule file,
 * while the UI thread pumps messages until that thread ends. Schedule saves first take a named
 * global mutex and refetch the wizard data through the passControl delegate; on success they set a
 * registry value. The outcome comes back through DialogResult and GetError.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using reporterCRMI;
using Microsoft.Win32;
using ProgressDialog;

namespace Reporter.CustomReports
{
	/// <summary>
	/// Form that shows one page at a time inside panelClient. Schedule types need passControl
	/// assigned before the last page is reached, because SaveSchedule calls it through
	/// refreshWizardData.
	/// </summary>
	public class CustomReportsWizard : System.Windows.Forms.Form
	{
		/// <summary>
		/// 1-based position in _Pages, so the page on screen is _Pages[_CurrentStep-1]. When it
		/// equals _Pages.Length, the Next button becomes the generate button.
		/// </summary>
		int _CurrentStep;
		ResStrings _Strings;

		// Progress Bar Dialog
		LoadReportDialog m_LoadReportDialog = null;
		UserControl ctrl;
		

		/// <summary>
		/// Callback that rebuilds the wizard data while the scheduler mutex is held. A null return
		/// means the scheduled report can no longer be found.
		/// </summary>
		public delegate WizardData PassControl(Object sender);

		/// <summary>
		/// Ordered pages for this run. The constructor picks the array and UpdatePageSequency may
		/// replace it mid-run, so its length can change while _CurrentStep keeps its value.
		/// </summary>
		IWizardPage[] _Pages;
		public PassControl passControl = null;
		private System.Windows.Forms.Panel panelButtom;
		private System.Windows.Forms.Panel panelClient;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonNext;
		private System.Windows.Forms.Button buttonBack;


		/// <summary>
		/// Copy of the wizard type taken from the constructor argument. UpdatePageSequency branches
		/// on this copy, not on _Data, which refreshWizardData can replace.
		/// </summary>
		WizardType type;

		/// <summary>
		/// Sort pages are offered only when the general tab's sortFields property is non-empty.
		/// SelectTab must come first because GetProperty reads from the selected tab, so this call
		/// leaves the filter on tabGeneral.
		/// </summary>
		bool FilterHasSortOptions(Filter filter )
		{
			if( filter == null )
				throw new ArgumentNullException("filter can not be null");

			String sortFields = null;
			filter.SelectTab("tabGeneral");
			sortFields = filter.GetProperty("sortFields",true);
			if( sortFields == null  || sortFields.Length == 0 )
				return false;

			return true;
		}
		/// <summary>
		/// Same test as FilterHasSortOptions, applied to the general tab's profile property. A
		/// non-empty value sends the report through _ScanPropsPage.
		/// </summary>
		bool FilterHasProfileOptions( Filter filter )
		{
			if( filter == null )
				throw new ArgumentNullException("filter can not be null.");

			String value = null;
			filter.SelectTab("tabGeneral");
			value = filter.GetProperty("profile",true);
			if( value == null || value.Length == 0 )
				return false;

			return true;
		}
		/// <summary>
		/// True when the compare tab lists compareSections. The constructor tests this before the
		/// profile and sort checks, so a compare filter never reaches those branches.
		/// </summary>
		bool FilterHasCompare( Filter filter )
		{
			if( filter == null )
				throw new ArgumentNullException("filter can not be null.");

			filter.SelectTab("tabCompare");
			
			String value = null;
			value = filter.GetProperty("compareSections",true);
			if( value == null || value.Length == 0 )
				return false;

			return true;
		}
		/// <summary>
		/// A non-empty standard on the compare tab makes the constructor limit the past-scan page
		/// to a single target and tell the compare page that a standard is in use.
		/// </summary>
		bool FilterHasCompareStandard( Filter filter )
		{
			if( filter == null )
				throw new ArgumentNullException("filter can not be null");

			filter.SelectTab("tabCompare");
			String value = null;
			value = filter.GetProperty("standard",true);
			if( value == null || value.Length == 0 )
				return false;

			return true;
		}
		/// <summary>
		/// Reads topCount from the general tab. Only the constructor's plain custom-report branch
		/// asks this, and a true result puts _TopCountPage right after the welcome page.
		/// </summary>
		bool FilterHasTopCount(Filter filter)
		{
			if( filter == null )
				throw new ArgumentNullException("filter can not be null");
			filter.SelectTab("tabGeneral");
			String value = null;
			value = filter.GetProperty("topCount",true);
			if( value == null || value.Length == 0 )
				return false;
			return true;
		}

		/// <summary>
		/// Each page is created once and reused by every page array, so rebuilding _Pages keeps
		/// whatever the user has already entered on those pages.
		/// </summary>
		WelcomePage _WelcomePage = new WelcomePage();
		ScanPropsPage _ScanPropsPage = new ScanPropsPage();
		SelectCompareItems _SelectCompareItems = new SelectCompareItems();
		SortPage _SortPage = new SortPage();
		TopCountPage _TopCountPage = new TopCountPage();
		SelectScanPage _SelectScanPage = new SelectScanPage();
		PastScanSelectPage _PastScanSelectPage = new PastScanSelectPage();
		DateTimeSelectPage _DateTimeSelectPage = new DateTimeSelectPage();
		FilterConditionsPage _ConditionsPage = new FilterConditionsPage();
		NamePage _NamePage = new NamePage();
		FinishPage _FinalPage = new FinishPage();
		ScheduledTimePage _ScheduleTimePage = new ScheduledTimePage();
		AdvancedPage _AdvancedPage = new AdvancedPage();

		// THread for saving while suspending UI activity...
		System.Threading.Thread _SavingThread = null;

		/// <summary>
		/// Holds the data given to the pages. refreshWizardData replaces it directly, bypassing the
		/// Data setter, so the pages keep the earlier object while SaveScheduleData receives the
		/// new one as its argument.
		/// </summary>
		WizardData _Data = null;
		/// <summary>
		/// Empty means the last save succeeded. SaveReport and SaveSchedule store the exception
		/// message here, and buttonNext turns a non-empty value into DialogResult.Retry.
		/// </summary>
		string _SaveReportsError = "";
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Page arrays are chosen in this order: the three deployment report files, then compare,
		/// profile and sort options on the default filter, then a plain fallback by type. The
		/// separate if blocks further down run regardless of what came before and overwrite any
		/// array picked above. For example, a CustomDateSpecify wizard ends with only
		/// _DateTimeSelectPage even when the filter has compare sections.
		/// </summary>
		public CustomReportsWizard(ResStrings strings, WizardData data)
		{
			// Determine Type of WIzard
			// Hook up correct Pages...
			// of filter... and set pages appropriately...
			type = data.Type;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Assign Pages Based on Type Of Wizard...
			if( data.ReportFile == "[T29]_DeploymentsByHost.dfr" || data.ReportFile == "[T30]_DeploymentsByDate.dfr" || data.ReportFile == "[T31]_DeploymentsByPatch.dfr")
			{
				// [T29]_DeploymentsByHost.dfr or [T30]_DeploymentsByDate.dfr or [T31]_DeploymentsByPatch.dfr)
				    if(data.Type==WizardType.NewReport||data.Type==WizardType.EditReport)
				    {
					    // Deployment reports skip scan selection entirely and offer only sorting,
					    // a date range and conditions.
					    _Pages = new IWizardPage[] { _WelcomePage, _SortPage, _DateTimeSelectPage, _ConditionsPage, _NamePage , _FinalPage };
					    this.Text="Custom Report Wizard";
				    }
				    else{
					    // Only NewScheduleGeneralReport gets an array in this branch; the other
					    // schedule types are assigned further down.
					    if(data.Type==WizardType.NewScheduleGeneralReport)
					    {
						    _Pages = new IWizardPage[] { _WelcomePage, _DateTimeSelectPage, _ScheduleTimePage, _AdvancedPage , _NamePage , _FinalPage };
						    this.Text="Schedule Report Wizard";
					    }
				    }
			}
			else if( FilterHasCompare(data.FilterFramework.GetDefaultFilter()) )
			{
				// I know this portion is a bit redundant, but I didn't want to put a any 
				// of the logic into seemingly unrelated pages...
				bool hasStandard = false;
				// With a standard, the past-scan page allows a single target only, and for new
				// general schedules the compare page also stops offering section choice.
				if( FilterHasCompareStandard( data.FilterFramework.GetDefaultFilter() ) )
				{
					_SelectCompareItems.SetHasStandard( true );	
					_PastScanSelectPage.MultipleTargets = false;
					hasStandard = true;

					// This page will be used automatically...
					// too much to explain;
					if( data.Type == WizardType.NewScheduleGeneralReport )
						_SelectCompareItems.EnableSections = false;
				}
				else
				{
					_SelectCompareItems.SetHasStandard(false);
					_PastScanSelectPage.MultipleTargets = true;
				}
				// Compare reports always allow picking several scans, whichever array is chosen
				// below.
				_SelectScanPage.MultipleScans = true;
				this.Text="Custom Report Wizard";
				// When sort options exist, only the custom and edit arrays contain
				// _SelectCompareItems and _SortPage; the schedule array leaves out both.
				if( FilterHasSortOptions(data.FilterFramework.GetDefaultFilter() ) )
				{
					if( data.Type == WizardType.NewReport ||
						data.Type == WizardType.EditReport )
					{
						_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, _SelectCompareItems, 
													   _SortPage, _SelectScanPage ,_PastScanSelectPage,
													   _DateTimeSelectPage,_ConditionsPage, _NamePage , 
													   _FinalPage };
						this.Text="Custom Report Wizard";
					}
					else
					{
						_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, 
													   _SelectScanPage ,_PastScanSelectPage,
													   _DateTimeSelectPage, _ScheduleTimePage, 
													   _AdvancedPage,_NamePage , 
													   _FinalPage };
						this.Text="Schedule Report Wizard";
					}
				}
				else
				{
					if( data.Type == WizardType.NewReport ||
						data.Type == WizardType.EditReport )
					{
						_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, _SelectCompareItems, 
													   _SelectScanPage ,_PastScanSelectPage,
													   _DateTimeSelectPage,_ConditionsPage, _NamePage , 
													   _FinalPage };
						this.Text="Custom Report Wizard";
					}
					else if( data.Type == WizardType.NewScheduleGeneralReport )
					{
						// Without sort options, a new general schedule keeps the compare page only
						// when a standard is used.
						if( hasStandard )
						{
							_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, _SelectCompareItems, 
															 _SelectScanPage ,_PastScanSelectPage,
															 _DateTimeSelectPage, _ScheduleTimePage, 
															 _AdvancedPage ,_NamePage , 
															 _FinalPage };
						}
						else
						{
							_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, 
															 _SelectScanPage ,_PastScanSelectPage,
															 _DateTimeSelectPage, _ScheduleTimePage, 
															 _AdvancedPage,_NamePage , 
															 _FinalPage };
							
						}
						this.Text="Schedule Report Wizard";
					}
				}
			}
			else if( FilterHasProfileOptions( data.FilterFramework.GetDefaultFilter()) )
			{
				if( data.Type == WizardType.NewReport ||
					data.Type == WizardType.EditReport )
				{
					// Profile reports let the user choose several scans and several past targets,
					// in both the custom and the schedule arrays.
					_SelectScanPage.MultipleScans = true;
					_PastScanSelectPage.MultipleTargets = true;
					_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, 
												   _SelectScanPage,_PastScanSelectPage,
												   _DateTimeSelectPage, _ConditionsPage, 
												   _NamePage , _FinalPage };
					this.Text="Custom Report Wizard";
				}
				else if( data.Type == WizardType.NewScheduleGeneralReport )
				{
					_SelectScanPage.MultipleScans = true;
					_PastScanSelectPage.MultipleTargets = true;
					_Pages = new IWizardPage[] {	_WelcomePage, _ScanPropsPage, 
													   _SelectScanPage,_PastScanSelectPage,
													   _DateTimeSelectPage, _ScheduleTimePage, 
													   _AdvancedPage,_NamePage , 
													   _FinalPage };
					this.Text="Schedule Report Wizard";
				}
			}		
			else if( FilterHasSortOptions(data.FilterFramework.GetDefaultFilter()) )
			{
				if( data.Type == WizardType.NewReport ||
					data.Type == WizardType.EditReport )
				{
					// Sort-only reports show _SortPage after the welcome page for custom and edit
					// runs; the schedule array below has no sort page.
					_Pages = new IWizardPage[] {_WelcomePage, 
												_SortPage, _SelectScanPage ,_PastScanSelectPage,
												_DateTimeSelectPage,_ConditionsPage, _NamePage , 
												_FinalPage };
					this.Text="Custom Report Wizard";
				}
				else if( data.Type == WizardType.NewScheduleGeneralReport )
				{
					_Pages = new IWizardPage[] {	_WelcomePage, 
												   _SelectScanPage ,_PastScanSelectPage,
												   _DateTimeSelectPage, _ScheduleTimePage, 
												   _AdvancedPage,_NamePage , 
												   _FinalPage };
					this.Text="Schedule Report Wizard";
				}
			}
			else if( data.Type == WizardType.NewReport ||
					 data.Type == WizardType.EditReport )
			{
				// A report with a topCount value gets _TopCountPage; otherwise the array starts
				// straight at scan selection.
				if( FilterHasTopCount( data.FilterFramework.GetDefaultFilter() ) )
				{
					_Pages = new IWizardPage[] {_WelcomePage, _TopCountPage, 
													_SelectScanPage ,_PastScanSelectPage,
													_DateTimeSelectPage,_ConditionsPage, 
													_NamePage , 
													_FinalPage };
				}
				else
				{
					_Pages = new IWizardPage[] {_WelcomePage,
												   _SelectScanPage ,_PastScanSelectPage,
												   _DateTimeSelectPage,_ConditionsPage, 
												   _NamePage , 
												   _FinalPage };
				}
				this.Text="Custom Report Wizard";
			}
			else if( data.Type == WizardType.NewScheduleGeneralReport )
			{
				_Pages = new IWizardPage[] {	_WelcomePage, 
											   _SelectScanPage ,_PastScanSelectPage,
											   _DateTimeSelectPage, _ScheduleTimePage, 
											   _AdvancedPage,_NamePage , 
											   _FinalPage };
				this.Text="Schedule Report Wizard";
			}


			// Replaces any array chosen above. No scan, date or condition pages are shown for this
			// type.
			if( data.Type == WizardType.NewScheduleCustomReport )
			{
				_Pages = new IWizardPage[] {	_WelcomePage, 
											   _ScheduleTimePage, 
											   _AdvancedPage,_NamePage , 
											   _FinalPage };
				this.Text="Schedule Report Wizard";
			}

			if( data.Type == WizardType.EditScheduleReport )
			{
				// Schedule IDs starting with repPlugIn get the scan and date pages back. Any other
				// edited schedule shows only the timing, advanced, name and finish pages.
				if (data.ReportId.StartsWith("repPlugIn"))
				{
					_Pages = new IWizardPage[] {	_WelcomePage, 
													    _SelectScanPage ,_PastScanSelectPage,
													   _DateTimeSelectPage, _ScheduleTimePage, 
													   _AdvancedPage,_NamePage , 
													   _FinalPage };
				}
				else
				{
					_Pages = new IWizardPage[] {	_WelcomePage,_ScheduleTimePage, 
													   _AdvancedPage,_NamePage , 
													   _FinalPage };
				}
				this.Text="Schedule Report Wizard";
			}

			// Add Specific Cases of Pages Here...
			if( data.Type == WizardType.CustomDateSpecify )
			{
				// Single-page wizards. With one page, step 1 is already the last step, so the
				// first Next saves at once through SaveSpecialCustom.
				_Pages = new IWizardPage[] {   _DateTimeSelectPage };
				this.Text="Specify Custom Date";
			}

			if( data.Type == WizardType.CustomProfileTargetSpecify )
			{
				_Pages = new IWizardPage[] {   _ScanPropsPage };
				this.Text="Specify Custom Profile and Target";
			}

			if( data.Type == WizardType.CustomCompareSpecify )
			{
				_Pages = new IWizardPage[] {   _ScanPropsPage, _SelectCompareItems};
				this.Text="Specify Custom Compare Settings";
			}

			// Hookup Common Data and resource strings...
			Strings = strings;
			// This line and the Strings assignment above must come after page selection, because
			// both setters loop over _Pages.
			Data = data;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Almost every layout value is read from the form's resource file. The code itself sets
		/// the Cancel dialog result, the accept and cancel buttons, the fixed dialog border, the
		/// click handlers and the Load handler.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomReportsWizard));
			this.panelButtom = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonBack = new System.Windows.Forms.Button();
			this.panelClient = new System.Windows.Forms.Panel();
			this.panelButtom.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelButtom
			// 
			this.panelButtom.AccessibleDescription = ((string)(resources.GetObject("panelButtom.AccessibleDescription")));
			this.panelButtom.AccessibleName = ((string)(resources.GetObject("panelButtom.AccessibleName")));
			this.panelButtom.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelButtom.Anchor")));
			this.panelButtom.AutoScroll = ((bool)(resources.GetObject("panelButtom.AutoScroll")));
			this.panelButtom.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelButtom.AutoScrollMargin")));
			this.panelButtom.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelButtom.AutoScrollMinSize")));
			this.panelButtom.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelButtom.BackgroundImage")));
			this.panelButtom.Controls.Add(this.label2);
			this.panelButtom.Controls.Add(this.buttonCancel);
			this.panelButtom.Controls.Add(this.buttonNext);
			this.panelButtom.Controls.Add(this.buttonBack);
			this.panelButtom.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelButtom.Dock")));
			this.panelButtom.Enabled = ((bool)(resources.GetObject("panelButtom.Enabled")));
			this.panelButtom.Font = ((System.Drawing.Font)(resources.GetObject("panelButtom.Font")));
			this.panelButtom.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelButtom.ImeMode")));
			this.panelButtom.Location = ((System.Drawing.Point)(resources.GetObject("panelButtom.Location")));
			this.panelButtom.Name = "panelButtom";
			this.panelButtom.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelButtom.RightToLeft")));
			this.panelButtom.Size = ((System.Drawing.Size)(resources.GetObject("panelButtom.Size")));
			this.panelButtom.TabIndex = ((int)(resources.GetObject("panelButtom.TabIndex")));
			this.panelButtom.Text = resources.GetString("panelButtom.Text");
			this.panelButtom.Visible = ((bool)(resources.GetObject("panelButtom.Visible")));
			// 
			// label2
			// 
			this.label2.AccessibleDescription = ((string)(resources.GetObject("label2.AccessibleDescription")));
			this.label2.AccessibleName = ((string)(resources.GetObject("label2.AccessibleName")));
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label2.Anchor")));
			this.label2.AutoSize = ((bool)(resources.GetObject("label2.AutoSize")));
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label2.Dock")));
			this.label2.Enabled = ((bool)(resources.GetObject("label2.Enabled")));
			this.label2.Font = ((System.Drawing.Font)(resources.GetObject("label2.Font")));
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.ImageAlign")));
			this.label2.ImageIndex = ((int)(resources.GetObject("label2.ImageIndex")));
			this.label2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label2.ImeMode")));
			this.label2.Location = ((System.Drawing.Point)(resources.GetObject("label2.Location")));
			this.label2.Name = "label2";
			this.label2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label2.RightToLeft")));
			this.label2.Size = ((System.Drawing.Size)(resources.GetObject("label2.Size")));
			this.label2.TabIndex = ((int)(resources.GetObject("label2.TabIndex")));
			this.label2.Text = resources.GetString("label2.Text");
			this.label2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.TextAlign")));
			this.label2.Visible = ((bool)(resources.GetObject("label2.Visible")));
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = ((string)(resources.GetObject("buttonCancel.AccessibleDescription")));
			this.buttonCancel.AccessibleName = ((string)(resources.GetObject("buttonCancel.AccessibleName")));
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonCancel.Anchor")));
			this.buttonCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonCancel.BackgroundImage")));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonCancel.Dock")));
			this.buttonCancel.Enabled = ((bool)(resources.GetObject("buttonCancel.Enabled")));
			this.buttonCancel.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonCancel.FlatStyle")));
			this.buttonCancel.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Font")));
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCancel.ImageAlign")));
			this.buttonCancel.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageIndex")));
			this.buttonCancel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonCancel.ImeMode")));
			this.buttonCancel.Location = ((System.Drawing.Point)(resources.GetObject("buttonCancel.Location")));
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonCancel.RightToLeft")));
			this.buttonCancel.Size = ((System.Drawing.Size)(resources.GetObject("buttonCancel.Size")));
			this.buttonCancel.TabIndex = ((int)(resources.GetObject("buttonCancel.TabIndex")));
			this.buttonCancel.Text = resources.GetString("buttonCancel.Text");
			this.buttonCancel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCancel.TextAlign")));
			this.buttonCancel.Visible = ((bool)(resources.GetObject("buttonCancel.Visible")));
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonNext
			// 
			this.buttonNext.AccessibleDescription = ((string)(resources.GetObject("buttonNext.AccessibleDescription")));
			this.buttonNext.AccessibleName = ((string)(resources.GetObject("buttonNext.AccessibleName")));
			this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonNext.Anchor")));
			this.buttonNext.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonNext.BackgroundImage")));
			this.buttonNext.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonNext.Dock")));
			this.buttonNext.Enabled = ((bool)(resources.GetObject("buttonNext.Enabled")));
			this.buttonNext.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonNext.FlatStyle")));
			this.buttonNext.Font = ((System.Drawing.Font)(resources.GetObject("buttonNext.Font")));
			this.buttonNext.Image = ((System.Drawing.Image)(resources.GetObject("buttonNext.Image")));
			this.buttonNext.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonNext.ImageAlign")));
			this.buttonNext.ImageIndex = ((int)(resources.GetObject("buttonNext.ImageIndex")));
			this.buttonNext.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonNext.ImeMode")));
			this.buttonNext.Location = ((System.Drawing.Point)(resources.GetObject("buttonNext.Location")));
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonNext.RightToLeft")));
			this.buttonNext.Size = ((System.Drawing.Size)(resources.GetObject("buttonNext.Size")));
			this.buttonNext.TabIndex = ((int)(resources.GetObject("buttonNext.TabIndex")));
			this.buttonNext.Text = resources.GetString("buttonNext.Text");
			this.buttonNext.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonNext.TextAlign")));
			this.buttonNext.Visible = ((bool)(resources.GetObject("buttonNext.Visible")));
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonBack
			// 
			this.buttonBack.AccessibleDescription = ((string)(resources.GetObject("buttonBack.AccessibleDescription")));
			this.buttonBack.AccessibleName = ((string)(resources.GetObject("buttonBack.AccessibleName")));
			this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonBack.Anchor")));
			this.buttonBack.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonBack.BackgroundImage")));
			this.buttonBack.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonBack.Dock")));
			this.buttonBack.Enabled = ((bool)(resources.GetObject("buttonBack.Enabled")));
			this.buttonBack.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonBack.FlatStyle")));
			this.buttonBack.Font = ((System.Drawing.Font)(resources.GetObject("buttonBack.Font")));
			this.buttonBack.Image = ((System.Drawing.Image)(resources.GetObject("buttonBack.Image")));
			this.buttonBack.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonBack.ImageAlign")));
			this.buttonBack.ImageIndex = ((int)(resources.GetObject("buttonBack.ImageIndex")));
			this.buttonBack.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonBack.ImeMode")));
			this.buttonBack.Location = ((System.Drawing.Point)(resources.GetObject("buttonBack.Location")));
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonBack.RightToLeft")));
			this.buttonBack.Size = ((System.Drawing.Size)(resources.GetObject("buttonBack.Size")));
			this.buttonBack.TabIndex = ((int)(resources.GetObject("buttonBack.TabIndex")));
			this.buttonBack.Text = resources.GetString("buttonBack.Text");
			this.buttonBack.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonBack.TextAlign")));
			this.buttonBack.Visible = ((bool)(resources.GetObject("buttonBack.Visible")));
			this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
			// 
			// panelClient
			// 
			this.panelClient.AccessibleDescription = ((string)(resources.GetObject("panelClient.AccessibleDescription")));
			this.panelClient.AccessibleName = ((string)(resources.GetObject("panelClient.AccessibleName")));
			this.panelClient.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelClient.Anchor")));
			this.panelClient.AutoScroll = ((bool)(resources.GetObject("panelClient.AutoScroll")));
			this.panelClient.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelClient.AutoScrollMargin")));
			this.panelClient.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelClient.AutoScrollMinSize")));
			this.panelClient.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelClient.BackgroundImage")));
			this.panelClient.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelClient.Dock")));
			this.panelClient.Enabled = ((bool)(resources.GetObject("panelClient.Enabled")));
			this.panelClient.Font = ((System.Drawing.Font)(resources.GetObject("panelClient.Font")));
			this.panelClient.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelClient.ImeMode")));
			this.panelClient.Location = ((System.Drawing.Point)(resources.GetObject("panelClient.Location")));
			this.panelClient.Name = "panelClient";
			this.panelClient.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelClient.RightToLeft")));
			this.panelClient.Size = ((System.Drawing.Size)(resources.GetObject("panelClient.Size")));
			this.panelClient.TabIndex = ((int)(resources.GetObject("panelClient.TabIndex")));
			this.panelClient.Text = resources.GetString("panelClient.Text");
			this.panelClient.Visible = ((bool)(resources.GetObject("panelClient.Visible")));
			// 
			// CustomReportsWizard
			// 
			this.AcceptButton = this.buttonNext;
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.buttonCancel;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.ControlBox = false;
			this.Controls.Add(this.panelClient);
			this.Controls.Add(this.panelButtom);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "CustomReportsWizard";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.CustomReportsWizard_Load);
			this.panelButtom.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Load always restarts at step 1 and clears any earlier error before showing the first
		/// page.
		/// </summary>
		private void CustomReportsWizard_Load(object sender, System.EventArgs e)
		{
			_CurrentStep = 1;
            _SaveReportsError = "";
			ShowCurrentPage();
		}
        /// <summary>
        /// Returns the message behind a Retry result. It is empty after a successful save.
        /// </summary>
        public string GetError()
        {
            
            return _SaveReportsError;
        }
		// Custom Stuff...
		public ResStrings Strings
		{
			// Passes the strings to each page in the current _Pages array; pages outside that
			// array at this moment are not touched.
			set
			{
				_Strings = value;
				foreach( IWizardPage page in _Pages )
					page.Strings = value;
			}
			get
			{
				return _Strings;
			}
		}

		/// <summary>
		/// The Debug.Assert calls run only in debug builds. They list the fields each schedule type
		/// needs before the pages see the data; release builds accept any value.
		/// </summary>
		public WizardData Data
		{	
			set	
			{
				// check for defaults!
				switch( value.Type )
				{
					case WizardType.NewScheduleGeneralReport:
					{
						System.Diagnostics.Debug.Assert( value.ScheduleFileName != "", "ScheduleFileName property is empty" );
						System.Diagnostics.Debug.Assert( value.DataFileName != "", "DataFileName property is empty" );
						System.Diagnostics.Debug.Assert( value.ReportIcon != null, "ReportIcon property is empty" );
						System.Diagnostics.Debug.Assert( value.ReportId != "", "ReportId property is empty" );
						System.Diagnostics.Debug.Assert( value.ReportName != "", "ReportName property is empty" );
						System.Diagnostics.Debug.Assert( value.ReportDescription != "", "ReportDescription property is empty" );
					}break;
					case WizardType.NewScheduleCustomReport:
					{
						System.Diagnostics.Debug.Assert( value.ScheduleFileName != "", "ScheduleFileName property is empty" );
						System.Diagnostics.Debug.Assert( value.DataFileName != "", "DataFileName property is empty" );
						System.Diagnostics.Debug.Assert( value.ReportIcon != null, "ReportIcon property is empty" );
						System.Diagnostics.Debug.Assert( value.ReportId != "", "ReportId property is empty" );
					}break;
					case WizardType.EditScheduleReport:
					{
						System.Diagnostics.Debug.Assert( value.ScheduleFileName != "", "ScheduleFileName property is empty" );
						System.Diagnostics.Debug.Assert( value.ReportIcon != null, "ReportIcon property is empty" );
						System.Diagnostics.Debug.Assert( value.ScheduleId != "", "ScheduleId property is empty" );
					}break;


				}
				// The data is stored first, then handed to every page in the current array.
				_Data = value;
				foreach( IWizardPage page in _Pages )
					page.Data = value;
			}
			get
			{
				return _Data;
			}
		}
		/// <summary>
		/// Clears panelClient, resets the buttons, lets the current page initialize, then docks and
		/// focuses it. With 6 pages, step 1 disables Back and step 6 relabels Next with
		/// IDS_GENERATE.
		/// </summary>
		public void ShowCurrentPage()
		{
			// if _SavingThread is running, just return.
			if( _SavingThread != null && _SavingThread.IsAlive )
				return;
			
			// Show the new page...
			panelClient.Controls.Clear();
			
			// First, Reset Next/Back Button Visiblility
			buttonBack.Enabled = true;
			buttonNext.Enabled = true;
			
			// Button captions come from the Wizards module, so SetModule must run before
			// GetString.
			_Strings.SetModule("Wizards");
			buttonNext.Text = _Strings.GetString("IDS_NEXT");
			// Reset back/next if friggin necessary
			if( _CurrentStep == 1 )
				buttonBack.Enabled = false;
			else if( _CurrentStep == _Pages.Length )
				buttonNext.Text = _Strings.GetString("IDS_GENERATE");
			
			// Get the current page in sync, then add it...
			int returnVal = _Pages[_CurrentStep-1].InitializePage();
			
			// InitializePage returns -1 to close the wizard without a message, and -2 when the
			// edited schedule is gone, which is reported to the user before closing.
			if(returnVal==-1)
				this.Close();
			if(returnVal==-2)
			{	// this was added to handle if the user was editing a report 
				// that disappeared from the system...
				System.Windows.Forms.MessageBox.Show(@"Scheduled report has been removed by the scheduler from the scheduled report lists. Wizard will close now.",
							"Removed report ...",System.Windows.Forms.MessageBoxButtons.OK,
							System.Windows.Forms.MessageBoxIcon.Information); 
				this.Close();
			}
			panelClient.Controls.Add( _Pages[_CurrentStep-1].Page );

			
			_Pages[_CurrentStep-1].Page.Dock = DockStyle.Fill;
			_Pages[_CurrentStep-1].Page.Focus();
		}		

		/// <summary>
		/// Validates the current page, then either advances or, on the last page, runs the matching
		/// save on _SavingThread and waits for it to end.
		/// </summary>
		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			try
			{
				// if _SavingThread is running, just return.
				if( _SavingThread != null && _SavingThread.IsAlive )
					return;

				// Validate Data of this page..before advancing....
				if( _Pages[_CurrentStep-1].ValidateData() )
				{
					// Not the last page yet. Leaving _SelectScanPage can rebuild the array first,
					// and leaving _ScanPropsPage can pass its selection on to the compare page.
					if( _CurrentStep < _Pages.Length )
					{
						// Regular Case
						// Check for page switch value update

						if( _Pages[_CurrentStep-1] == _SelectScanPage )
							UpdatePageSequency();

						// Reset filter for standards
						if( _Pages[_CurrentStep-1] == _ScanPropsPage && 
							_SelectCompareItems.ChooseStandard == true )
						{
							// When a standard is chosen, the compare page is filtered to the
							// selected profile and to the first selected target only. An empty
							// SelectedTargets throws here, and the catch below logs it without
							// advancing.
							_SelectCompareItems.FilterProfile = _ScanPropsPage.SelectedProfile;
							_SelectCompareItems.FilterScanTarget = _ScanPropsPage.SelectedTargets[0];
						}
						// _CurrentStep is not adjusted after a rebuild, so the next page is
						// whatever the new array holds at this index.
						_CurrentStep++;
						
						ShowCurrentPage();	
					}
					else
					{
						// Attempt to save the report file...
						// By default everything should be in the right place
						// If you are editing all data should be restored properly...
						if( _Data.Type == WizardType.CustomCompareSpecify ||  
							_Data.Type == WizardType.CustomProfileTargetSpecify ||   
							_Data.Type == WizardType.CustomDateSpecify ) 
							_SavingThread = new System.Threading.Thread( new System.Threading.ThreadStart(SaveSpecialCustom) );

						// The three type groups do not overlap, so exactly one of these checks
						// assigns _SavingThread.
						if( _Data.Type == WizardType.NewReport || 
							_Data.Type == WizardType.EditReport )
							_SavingThread = new System.Threading.Thread( new System.Threading.ThreadStart(SaveReport) );

						if( _Data.Type == WizardType.EditScheduleReport ||
							_Data.Type == WizardType.NewScheduleCustomReport ||
							_Data.Type == WizardType.NewScheduleGeneralReport  )
						{
							// The progress dialog must exist before the thread starts, because
							// SaveSchedule casts it to IProgressCallback and reports to it.
							m_LoadReportDialog = new LoadReportDialog(true);
							ctrl = new UserControl();
							ctrl.CreateControl();

							_SavingThread = new System.Threading.Thread( new System.Threading.ThreadStart(SaveSchedule) );
						}

						_SavingThread.Start();
							

						// Call the load report dialog only for schedules..
						if( _Data.Type == WizardType.EditScheduleReport ||
							_Data.Type == WizardType.NewScheduleCustomReport ||
							_Data.Type == WizardType.NewScheduleGeneralReport  )
							m_LoadReportDialog.ShowDialog();
							

						// For schedules, ShowDialog above has already blocked until SaveSchedule
						// closed the dialog. The loop then pumps messages every millisecond until
						// the thread ends, with Back and Cancel disabled.
						buttonBack.Enabled = false;
						buttonCancel.Enabled = false;
						while( _SavingThread.IsAlive )
						{
							System.Threading.Thread.Sleep(1);
							Application.DoEvents();
						}

						// This is a hackish method for selecting ID_CANCEL Button
						// The method is used when the filter gets refreshed during the scheduling process...
						// Its a last ditch fix...
						if( this.DialogResult != DialogResult.Abort && this.DialogResult != DialogResult.Ignore )
						{
							// If there is anerror display it...then remark the behaviour
							if( _SaveReportsError.Length > 0 )
							{
								// Reached only when SaveSchedule left neither Abort (mutex not
								// obtained) nor Ignore (report not found). A saved error message
								// gives Retry, so the caller can read it through GetError.
								DialogResult = DialogResult.Retry;

							}
							else
							{
								// If successfull THen Return DialogResult OK
								this.DialogResult = DialogResult.OK;
                                //This indicates that the user edited a scheduled report, and we need to notify the scheduler
                                if (_Data.Type == WizardType.EditScheduleReport || _Data.Type == WizardType.NewScheduleCustomReport || _Data.Type == WizardType.NewScheduleGeneralReport)
                                {
                                    // Only schedule saves set the registry flag; plain report
                                    // saves skip it.
                                    UpdateScheduledUI();
                                }
							}
						}
						// Close the wizard...
						this.Close();
					}
				}
			}
            catch (Exception ex)
            {
                // An exception during navigation or while starting the save is logged and
                // swallowed.
                GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.ERROR, ex.Message);
            }
		}

		/// <summary>
		/// Back does nothing on the first page or while a save runs. It never restores an array
		/// that UpdatePageSequency replaced.
		/// </summary>
		private void buttonBack_Click(object sender, System.EventArgs e)
		{
			// if _SavingThread is running, just return.
			if( _SavingThread != null && _SavingThread.IsAlive )
				return;

			if(_CurrentStep > 1)
			{
				_CurrentStep--;
				ShowCurrentPage();	
			}
		}
		/// <summary>
		/// Rebuilds _Pages for the scan type chosen on _SelectScanPage. It keeps the front pages of
		/// the original array (scan properties, compare, sort or top count), detected by which page
		/// sits at index 1, 2 or 3. LatestScan drops both the past-scan and the date pages,
		/// PastScan keeps past-scan and drops date, and TimeRange keeps date and drops past-scan.
		/// </summary>
		private void UpdatePageSequency()
		{
			if( type == WizardType.NewScheduleCustomReport )
				return;

			switch( _SelectScanPage.GetScanType() )
			{
				case SelectScanPage.ScanType.LatestScan:
				{
					// A sort page at index 1 gives the same custom layout whatever the wizard
					// type.
					if( _Pages[1] == _SortPage )
					{
						// [T7]
						_Pages = new IWizardPage[] {_WelcomePage, 
													   _SortPage, _SelectScanPage,
													   _ConditionsPage, _NamePage , 
													   _FinalPage };
					}
					// This fixes the topcount config problem
					// in custom editing...too complex to do this generically, or provide
					// a better hook...
					else if( type == WizardType.NewReport || type == WizardType.EditReport )
					{
						// A top-count page at index 1 is kept; otherwise the array starts at scan
						// selection.
						if( _Pages[1] == _TopCountPage )
						{
							// [T8, T9, T10]
							_Pages = new IWizardPage[] {_WelcomePage, 
														   _TopCountPage, _SelectScanPage,
														   _ConditionsPage, _NamePage, _FinalPage};

						}
						else
						{
							_Pages = new IWizardPage[] {_WelcomePage,
														   _SelectScanPage,
														   _ConditionsPage, _NamePage , 
														   _FinalPage };
						}
					}
					else // type == WizardType.NewScheduleGeneralReport or type == WizardType.EditScheduleReport
					{
						// Both schedule types get the same array here.
						if( type == WizardType.NewScheduleGeneralReport )
							_Pages = new IWizardPage[] {_WelcomePage, 
														   _SelectScanPage,_ScheduleTimePage, 
														   _AdvancedPage,_NamePage , 
														   _FinalPage };

						if( type == WizardType.EditScheduleReport )
							_Pages = new IWizardPage[] {_WelcomePage, 
														   _SelectScanPage,_ScheduleTimePage, 
														   _AdvancedPage,_NamePage , 
														   _FinalPage };
					}
				}break;
				case SelectScanPage.ScanType.PastScan:
				{
					// _ScanPropsPage sits at index 1 only in compare and profile arrays. Its
					// chosen profile, and usually its targets, filter the past-scan page before
					// that page is shown.
					if( _Pages[1] == _ScanPropsPage )
					{
						_PastScanSelectPage.FilterProfile = _ScanPropsPage.SelectedProfile;
						// The network computer compare report uses no target filter
						if(_Data.ReportFile == "[T28]_NetworkComputerCompare.dfr")
							_PastScanSelectPage.FilterTargets = null;
						else
							_PastScanSelectPage.FilterTargets = _ScanPropsPage.SelectedTargets;
						
						// Since a single compare summary
						// [T1,T2,T3,T4,T5,T6]
						if( _Pages[2] == _SelectCompareItems )
						{
							// _SortPage at index 3 occurs only in the custom compare arrays;
							// schedule compare arrays never place sorting there.
							if( _Pages[3] == _SortPage )
								_Pages = new IWizardPage[] {	_WelcomePage, _ScanPropsPage, _SelectCompareItems,
															   _SortPage, _SelectScanPage ,_PastScanSelectPage,
															   _ConditionsPage,_NamePage , _FinalPage 
														   };
							else
							{
								if( type == WizardType.NewScheduleGeneralReport )
									_Pages = new IWizardPage[] {	_WelcomePage, _ScanPropsPage, _SelectCompareItems,
																   _SelectScanPage ,_PastScanSelectPage,
																   _ScheduleTimePage, 
																   _AdvancedPage,_NamePage , _FinalPage 
															   };
								else
									_Pages = new IWizardPage[] {	_WelcomePage, _ScanPropsPage, _SelectCompareItems,
															   _SelectScanPage ,_PastScanSelectPage,
															   _ConditionsPage,_NamePage , _FinalPage 
														   };
							}
						}
						else
						{
							// No compare page at index 2: the profile layout, or a compare
							// schedule without a standard.
							if( type == WizardType.NewScheduleGeneralReport )
								_Pages = new IWizardPage[] {	_WelcomePage, _ScanPropsPage, 
															   _SelectScanPage ,_PastScanSelectPage,
															   _ScheduleTimePage, 
															   _AdvancedPage,_NamePage , _FinalPage 
														   };
							else
								_Pages = new IWizardPage[] {	_WelcomePage, _ScanPropsPage, 
															_SelectScanPage ,_PastScanSelectPage,
															_ConditionsPage,_NamePage , _FinalPage 
														   };
						}
					}
					else
					{
						if( _Pages[1] == _SortPage )
						{
							// [T16, T17, T18, T19, T20, T21]
							_Pages = new IWizardPage[] {	_WelcomePage,  _SortPage, 
															_SelectScanPage ,_PastScanSelectPage,
															_ConditionsPage,_NamePage , _FinalPage };
						}
						else if( type == WizardType.NewReport || type == WizardType.EditReport )
						{
							// As in the LatestScan branch, a top-count page at index 1 is carried
							// over, now followed by the past-scan page.
							if( _Pages[1] == _TopCountPage )
							{
								// [T11, T12, T13, T14, T15, T22, T23]
								_Pages = new IWizardPage[] {_WelcomePage, 
															  _TopCountPage, _SelectScanPage,_PastScanSelectPage,
															  _ConditionsPage,_NamePage, _FinalPage};
							}
							else
							{
							
								_Pages = new IWizardPage[] {_WelcomePage,
															_SelectScanPage,
															_PastScanSelectPage,
															_ConditionsPage,_NamePage , 
															_FinalPage };
							}
						}
						else  // type == WizardType.NewScheduleGeneralReport or type == WizardType.EditScheduleReport
						{
							if( type == WizardType.NewScheduleGeneralReport )
								_Pages = new IWizardPage[] { _WelcomePage,
															   _SelectScanPage ,_PastScanSelectPage,
															   _ScheduleTimePage, 
															   _AdvancedPage,_NamePage , 
															   _FinalPage };

							if( type == WizardType.EditScheduleReport )
								_Pages = new IWizardPage[] { _WelcomePage,
															   _SelectScanPage ,_PastScanSelectPage,
															   _ScheduleTimePage, 
															   _AdvancedPage,_NamePage , 
															   _FinalPage };
						}
					}
				}break;
				case SelectScanPage.ScanType.TimeRange:
				{
					// Mirrors the PastScan branch, but keeps _DateTimeSelectPage instead of
					// _PastScanSelectPage and does not set the past-scan filters.
					if( _Pages[1] == _ScanPropsPage )
					{
						if( _Pages[2] == _SelectCompareItems )
						{
							if( _Pages[3] == _SortPage )
								_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, _SelectCompareItems,
															   _SortPage, _SelectScanPage , _DateTimeSelectPage,
															   _ConditionsPage, _NamePage , _FinalPage};
															   
							else
							{
								if( type == WizardType.NewScheduleGeneralReport )
									_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, _SelectCompareItems,
																   _SelectScanPage , _DateTimeSelectPage,
																   _ScheduleTimePage, 
																   _AdvancedPage, _NamePage , _FinalPage};
								else
									_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage, _SelectCompareItems,
															   _SelectScanPage , _DateTimeSelectPage,
															   _ConditionsPage, _NamePage , _FinalPage};
							}
						}
						else
						{
							// The final else covers EditScheduleReport, which gets the schedule
							// layout here.
							if( type == WizardType.NewScheduleGeneralReport )
								_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage,
															   _SelectScanPage , _DateTimeSelectPage,
															   _ScheduleTimePage, 
															   _AdvancedPage, _NamePage , _FinalPage};
							else if( type == WizardType.NewReport || type == WizardType.EditReport )
								_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage,
															   _SelectScanPage , _DateTimeSelectPage,
															   _ConditionsPage, _NamePage , _FinalPage};
							else
								_Pages = new IWizardPage[] { _WelcomePage, _ScanPropsPage,
															   _SelectScanPage , _DateTimeSelectPage,
															   _ScheduleTimePage, 
															   _AdvancedPage, _NamePage , _FinalPage};
						}
					}
					else if( _Pages[1] == _SortPage )
					{
						_Pages = new IWizardPage[] { _WelcomePage, _SortPage,
													   _SelectScanPage , _DateTimeSelectPage,
													   _ConditionsPage, _NamePage , _FinalPage};
					}
					else if( type == WizardType.NewReport || type == WizardType.EditReport )
					{
						if( _Pages[1] == _TopCountPage )
						{
							_Pages = new IWizardPage[] { _WelcomePage,
														   _TopCountPage, _SelectScanPage , _DateTimeSelectPage,
														   _ConditionsPage,  _NamePage , _FinalPage};
						}
						else
						{
							_Pages = new IWizardPage[] {	_WelcomePage, _SelectScanPage, 
															 _DateTimeSelectPage, _ConditionsPage,
															 _NamePage , _FinalPage};
						}
					}
					else // type == WizardType.NewScheduleGeneralReport || type == WizardType.EditScheduleReport
					{
						if( type == WizardType.NewScheduleGeneralReport )
							_Pages = new IWizardPage[] {	_WelcomePage, _SelectScanPage, 
															 _DateTimeSelectPage, _ScheduleTimePage,
															 _AdvancedPage,_NamePage , _FinalPage};

						if( type == WizardType.EditScheduleReport )
							_Pages = new IWizardPage[] {	_WelcomePage, _SelectScanPage, 
															 _DateTimeSelectPage, _ScheduleTimePage,
															 _AdvancedPage,_NamePage , _FinalPage};

					}
				}break;
			}

		}
		
		/// <summary>
		/// Runs on _SavingThread. It finds the filter being edited or adds a new one named from
		/// _NamePage, then lets each page in the current array write into it in order. Last, it
		/// writes the filters to DataFileName; any exception becomes _SaveReportsError.
		/// </summary>
		public void SaveReport()
		{
			GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, ">>" );
			try
			{
				Filter mainFilter = null;
				if( _Data.Type == WizardType.EditReport )
					mainFilter = _Data.FilterFramework.FindFilter( _Data.FilterId );
				if( _Data.Type == WizardType.NewReport )
					mainFilter = _Data.FilterFramework.AddFilter( _NamePage.ReportName );
				
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Saving the wizard pages data ..." );
				// Only pages in the final array save, so pages dropped by UpdatePageSequency add
				// nothing to the filter.
				foreach( IWizardPage page in _Pages )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Saving page {0} ...", page.Page.Name );
					page.SaveData(mainFilter, _Data );
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Done." );
				}


				mainFilter.SaveFilters( _Data.DataFileName );
                		}
			catch( System.Exception e )
			{
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.ERROR, "An exception occurred. " + e.Message );
				_SaveReportsError = e.Message;
			}
			GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "<<");
		}

		/// <summary>
		/// Runs on _SavingThread while the UI thread waits in m_LoadReportDialog.ShowDialog. It
		/// reports progress through the dialog's IProgressCallback and closes the dialog in
		/// finally, so ShowDialog returns on every path.
		/// </summary>
		public void SaveSchedule()
		{
			Boolean haveMutex = false;
			reporterCRMI.MutexClass myMutex = new MutexClass();

			// The Progress Dialog needs to be completely accurate...
			GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, ">>");

			IProgressCallback cb = (IProgressCallback)m_LoadReportDialog;
			try
			{
				cb.setWindowText( "Synchronizing ..." );
				cb.SetText( "Synchronizing with Scheduler. Please wait ..." );

				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Attempting to create mutex.");
				// createMutex must return 1. Any other value logs and returns Abort without saving,
				// and the finally block still closes the dialog.
				int ret = myMutex.createMutex(false , "Global\\My.Mutex.Test" );
				if( ret != 1 )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Error or locked mutex");
					this.Invoke(new MethodInvoker(delegate { this.DialogResult = DialogResult.Abort; }));
					return;
				}
                    
				int i=0;
				// Waits in 500 ms slices, up to 20 times, for about 10 seconds in total. Each
				// slice adds 5 to the progress bar, so 20 slices reach 100.
				for( i=0; i<20; i++)
				{
					cb.Increment(5);
					if( myMutex.waitMutex(500, false ))
					{
						haveMutex = true;
						GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Having mutex.");
						break;
					}
					// After the first failed wait the wizard form is hidden, leaving only the
					// progress dialog on screen.
					if( i == 0 )
						this.Invoke(new MethodInvoker(this.Hide));
				}				
				if( !haveMutex )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Aborting synchronization process, wizard not saved ...");
					// Abort is kept by buttonNext's result check instead of being turned into OK
					// or Retry.
					this.Invoke(new MethodInvoker(delegate { this.DialogResult = DialogResult.Abort; }));
					this.Invoke(new MethodInvoker(Close));
					return;
				}
				
				cb.SetText( "Finished synchronizing." );
				cb.StepTo( 100 );
				System.Threading.Thread.Sleep(50);
				cb.End();
				
				// The data is refetched only once the mutex is held. A null result sets Ignore and
				// skips saving.
				if( !refreshWizardData() )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Scheduled report could not be found, closing wizard.");
					this.DialogResult = DialogResult.Ignore;
					return;
				}


				// A new schedule creates a node, reads its generated id back into ScheduleId,
				// selects that node and fills in the application, enabled and parent report
				// fields. An edit simply selects the existing node by ScheduleId.
				if( _Data.Type == WizardType.NewScheduleGeneralReport || _Data.Type == WizardType.NewScheduleCustomReport )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Create the new schedule report node...");

					// Create the new report node, find the id for customized nodes automatically...
					_Data.ScheduleSettings.CreateScheduledReportNode();
					_Data.ScheduleId = _Data.ScheduleSettings.GetProperty("id");
					_Data.ScheduleSettings.MoveToReport( _Data.ScheduleId );

					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Set the new schedule general properties {0}...", _Data.ScheduleId );

					_Data.ScheduleSettings.SetProperty( "applicationid", _Data.ApplicationId );
					_Data.ScheduleSettings.SetProperty( "applicationname", _Data.ApplicationName );

					_Data.ScheduleSettings.SetProperty( "enabled", true.ToString() );
					
					// Setup report node data...
					// if regular report, default icon and use reportParentId as
					// parentReportId...
					// must override icon for specialized reports!
					_Data.ScheduleSettings.SetProperty( "reportid", _Data.ReportParentId );
				}
				else
				{
					_Data.ScheduleSettings.MoveToReport( _Data.ScheduleId );
				}
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Saving schedule settings to {0}...", _Data.ScheduleFileName );

				// Each page writes its schedule settings into the selected node, and then the
				// whole config file is written.
				foreach( IWizardPage page in _Pages )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Saving page {0}...", page.Page.Name );

					page.SaveScheduleData(_Data);
				}

				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Done saving pages." );

				_Data.ScheduleSettings.SaveConfigFile( _Data.ScheduleFileName );
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Done saving file." );
			}
                        catch( System.Exception ex )
			{
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.ERROR, "An exception occurred. " + ex.Message );
				_SaveReportsError = ex.Message;
			}
			finally
			{
				// Cleanup has its own try, so a failure while releasing the mutex or closing the
				// dialog is logged instead of leaving the thread.
				try
				{
					// clean up mutex..
					if( haveMutex )
					{
						// haveMutex records whether the wait succeeded, so the mutex is released
						// only when it was actually taken.
						myMutex.releaseMutex();
						haveMutex = false;
						GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.DEV, "Released the mutex.");
					}
					if( cb != null )
						cb.End();
					
					// This line NEEDED!
					m_LoadReportDialog.Close();				
				}
				catch( System.Exception ex )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.ERROR, "An exception occurred. " + ex.Message );
				}
			}
            
			GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "<<" );
		}

		// This handles refreshing the wizard data...
		// for schedule only...
		Boolean refreshWizardData()
		{
			// Scheduler must have frozen -> so we check to see if the scheduler can proceed 
			// normally... make sure the mutex is locked o_o
			// wait here until the scheduler can proceed..don't think of anything complex...
			// Can be filtered by editing SaveSchedule

			// You MUST Re Create The Whole Data here if successfull
			// (I can't find a better way of doing this right now..)
			WizardData data = passControl(this);
			// The delegate's result replaces _Data as a whole. Null means the report was not
			// found, and SaveSchedule turns that into DialogResult.Ignore.
			if(data == null)
				return false;
			_Data = data;
			return true;
		}
		
		/// <summary>
		/// Runs on _SavingThread for the three Custom...Specify types. The pages write into the
		/// filter supplied as _Data.UseFilter rather than a looked-up or newly added one, and that
		/// filter is saved to DataFileName; any exception becomes _SaveReportsError.
		/// </summary>
		public void SaveSpecialCustom()
		{
			Filter tempFilter = _Data.UseFilter;

			try
			{
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Saving the special wizard pages ...");
				foreach( IWizardPage page in _Pages )
				{
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Saving page {0} ...", page.Page.Name );
					page.SaveData(tempFilter, _Data );
					GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Done.");
				}
			
				tempFilter.SaveFilters( _Data.DataFileName );
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV, "Done saving.");
			}
			catch( System.Exception e )
			{
				GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.ERROR, "An exception occurred. " + e.Message );
				_SaveReportsError = e.Message;
			}
		}	
		
		/// <summary>
		/// Closing is left to the button's DialogResult.Cancel, which ends a modal showing of the
		/// form.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Closes with Cancel. closeWizardForced uses Abort instead, which buttonNext's result
		/// check keeps.
		/// </summary>
		public void closeWizard()
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		private void closeWizardForced()
		{
			this.DialogResult = DialogResult.Abort;
			this.Close();
		}


        /// <summary>
        /// Opens the configuration key under HKEY_LOCAL_MACHINE for writing and sets
        /// UpdateScheduled to 1. Any failure, including a key that does not exist, is swallowed, so
        /// a successful save still ends with OK.
        /// </summary>
        private void UpdateScheduledUI()
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey
                    ( Config.RegistryConfig, true );
                key.SetValue ("UpdateScheduled", 1 );
                key.Close();
			
                GfiLogging.GFILog.LogEntry( GfiLogging.GFILogType.DEV,"UpdateScheduled=1"); 
            
            
            }
            catch
            {
            }
       
        }
	

	}	// end of CustomReportsWizard
}	// end of namespace
