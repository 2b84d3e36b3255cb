/*
 * Shows the top-count wizard page, where the user picks 20, 10, 5 or a custom count. It loads and
 * saves the topCount and topCountUseOther properties on a filter's tabGeneral tab. InitializePage
 * runs once, loading from the default or edited filter for NewReport and EditReport,
 * otherwise from the filter found by ScheduleId. Choosing Other enables the number box, and
 * SaveData turns whichever option is checked back into the two properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GfiLogging;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class TopCountPage : System.Windows.Forms.UserControl, IWizardPage
	{
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Label lblCheckDescription;
		private System.Windows.Forms.Label lblCheckTitle;
		private System.Windows.Forms.PictureBox pictureTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblTopDisplay;
		private System.Windows.Forms.RadioButton rbTop5;
		private System.Windows.Forms.RadioButton rbTop10;
		private System.Windows.Forms.RadioButton rbTop20;
		private System.Windows.Forms.RadioButton rbOther;
		private System.Windows.Forms.NumericUpDown numUDOther;
		private System.Windows.Forms.Label lblOther;
		private System.Windows.Forms.Label lblLine;
		private reporterCRMI.ResStrings _Strings;
		private WizardData _Data;
		/// <summary>
		/// Set on the first InitializePage call, so later calls keep the user's choice instead of
		/// reloading.
		/// </summary>
		private bool _IsInitialized = false;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public TopCountPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// La méthode remplace Dispose pour nettoyer la liste de composants.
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

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TopCountPage));
			this.panelTop = new System.Windows.Forms.Panel();
			this.lblCheckDescription = new System.Windows.Forms.Label();
			this.lblCheckTitle = new System.Windows.Forms.Label();
			this.pictureTop = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblTopDisplay = new System.Windows.Forms.Label();
			this.rbTop5 = new System.Windows.Forms.RadioButton();
			this.rbTop10 = new System.Windows.Forms.RadioButton();
			this.rbTop20 = new System.Windows.Forms.RadioButton();
			this.rbOther = new System.Windows.Forms.RadioButton();
			this.numUDOther = new System.Windows.Forms.NumericUpDown();
			this.lblOther = new System.Windows.Forms.Label();
			this.lblLine = new System.Windows.Forms.Label();
			this.panelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUDOther)).BeginInit();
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
			this.lblCheckDescription.Text = "Select the top options on which to base the report";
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
			this.lblCheckTitle.Text = "Top Options";
			// 
			// pictureTop
			// 
			this.pictureTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureTop.Image = ((System.Drawing.Image)(resources.GetObject("pictureTop.Image")));
			this.pictureTop.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureTop.Location = new System.Drawing.Point(438, 8);
			this.pictureTop.Name = "pictureTop";
			this.pictureTop.Size = new System.Drawing.Size(48, 48);
			this.pictureTop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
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
			// lblTopDisplay
			// 
			this.lblTopDisplay.Location = new System.Drawing.Point(24, 88);
			this.lblTopDisplay.Name = "lblTopDisplay";
			this.lblTopDisplay.Size = new System.Drawing.Size(456, 32);
			this.lblTopDisplay.TabIndex = 3;
			this.lblTopDisplay.Text = "Please choose among the following options that will be used to generate the Top f" +
				"or this report :";
			// 
			// rbTop5
			// 
			this.rbTop5.Location = new System.Drawing.Point(72, 168);
			this.rbTop5.Name = "rbTop5";
			this.rbTop5.TabIndex = 3;
			this.rbTop5.Text = "Top 5";
			// 
			// rbTop10
			// 
			this.rbTop10.Location = new System.Drawing.Point(72, 144);
			this.rbTop10.Name = "rbTop10";
			this.rbTop10.TabIndex = 2;
			this.rbTop10.Text = "Top 10";
			// 
			// rbTop20
			// 
			this.rbTop20.Location = new System.Drawing.Point(72, 120);
			this.rbTop20.Name = "rbTop20";
			this.rbTop20.TabIndex = 1;
			this.rbTop20.Text = "Top 20";
			// 
			// rbOther
			// 
			this.rbOther.Location = new System.Drawing.Point(72, 208);
			this.rbOther.Name = "rbOther";
			this.rbOther.Size = new System.Drawing.Size(64, 24);
			this.rbOther.TabIndex = 4;
			this.rbOther.Text = "Other :";
			this.rbOther.CheckedChanged += new System.EventHandler(this.rbOther_CheckedChanged);
			// 
			// numUDOther
			// 
			this.numUDOther.CausesValidation = false;
			this.numUDOther.Enabled = false;
			this.numUDOther.Location = new System.Drawing.Point(202, 209);
			this.numUDOther.Minimum = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.numUDOther.Name = "numUDOther";
			this.numUDOther.ReadOnly = true;
			this.numUDOther.Size = new System.Drawing.Size(48, 20);
			this.numUDOther.TabIndex = 5;
			this.numUDOther.Value = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 0});
			this.numUDOther.Validating += new System.ComponentModel.CancelEventHandler(this.numUDOther_Validating);
			this.numUDOther.ValueChanged += new System.EventHandler(this.numUDOther_ValueChanged);
			// 
			// lblOther
			// 
			this.lblOther.Enabled = false;
			this.lblOther.Location = new System.Drawing.Point(134, 212);
			this.lblOther.Name = "lblOther";
			this.lblOther.Size = new System.Drawing.Size(63, 14);
			this.lblOther.TabIndex = 9;
			this.lblOther.Text = "Top Count :";
			// 
			// lblLine
			// 
			this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblLine.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLine.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLine.Location = new System.Drawing.Point(24, 248);
			this.lblLine.Name = "lblLine";
			this.lblLine.Size = new System.Drawing.Size(432, 3);
			this.lblLine.TabIndex = 15;
			// 
			// TopCountPage
			// 
			this.Controls.Add(this.lblLine);
			this.Controls.Add(this.lblOther);
			this.Controls.Add(this.numUDOther);
			this.Controls.Add(this.rbOther);
			this.Controls.Add(this.rbTop20);
			this.Controls.Add(this.rbTop10);
			this.Controls.Add(this.rbTop5);
			this.Controls.Add(this.lblTopDisplay);
			this.Controls.Add(this.panelTop);
			this.Name = "TopCountPage";
			this.Size = new System.Drawing.Size(495, 313);
			this.panelTop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numUDOther)).EndInit();
			this.ResumeLayout(false);

		}

		#region Implementation of IWizardPage
		/// <summary>
		/// Always returns 1. A load failure, such as a non-numeric topCount, is only logged and
		/// leaves the options as they were.
		/// </summary>
		public int InitializePage()
		{
			if (_IsInitialized)
				return 1;

			_IsInitialized = true;
			try
			{
				if (_Data.Type == WizardType.NewReport || _Data.Type == WizardType.EditReport)
					LoadData();
				else
					LoadScheduledData();
			}
			catch (Exception exp)
			{
				GFILog.LogEntry(GFILogType.ErrorLog, "Exception occured in TopCount Page Initialization : " + exp.Message);
			}

			return 1;
		}

		private void LoadData()
		{
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US", false);

			Filter filter = new reporterCRMI.Filter(null, null);
			if (_Data.Type == WizardType.NewReport)
				filter = _Data.FilterFramework.GetDefaultFilter();
			else if (_Data.Type == WizardType.EditReport)
				filter = _Data.FilterFramework.FindFilter(_Data.FilterId);

			if (filter != null)
			{
				filter.SelectTab("tabGeneral");
				string topCountString = filter.GetProperty("topCount", true);
				string useOtherString = filter.GetProperty("topCountUseOther", true);

				if (topCountString != null && topCountString.Trim().Length != 0)
				{
					bool useOther = false;
					int topCount = Int32.Parse(topCountString);

					if (useOtherString != null && useOtherString.Trim().Length != 0)
						useOther = bool.Parse(useOtherString);

					// Without the Other flag, only 20, 10 and 5 check a button. For example,
					// topCount 15 checks none, and SaveData would then write 0.
					if (!useOther)
					{
						switch (topCount)
						{
							case 20:
								rbTop20.Checked = true;
								break;
							case 10:
								rbTop10.Checked = true;
								break;
							case 5:
								rbTop5.Checked = true;
								break;
						}
					}
					else
					{
						// Checking Other raises rbOther_CheckedChanged, which enables the number
						// box. The box has a Minimum of 1 and the default Maximum of 100, so a
						// stored count outside that range makes the Value assignment throw, which
						// InitializePage logs.
						rbOther.Checked = true;
						numUDOther.Value = (decimal)topCount;
					}
				}
			}
		}

		/// <summary>
		/// Parses the same way as LoadData but always reads the filter with ScheduleId. A missing
		/// filter or a blank topCount leaves all options unchecked.
		/// </summary>
		private void LoadScheduledData()
		{
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US", false);

			Filter filter = null;
			filter = _Data.FilterFramework.FindFilter(_Data.ScheduleId);
			if (filter != null)
			{
				filter.SelectTab("tabGeneral");
				string topCountString = filter.GetProperty("topCount", true);
				string useOtherString = filter.GetProperty("topCountUseOther", true);

				if (topCountString != null && topCountString.Trim().Length != 0)
				{
					bool useOther = false;
					int topCount = Int32.Parse(topCountString);

					if (useOtherString != null && useOtherString.Trim().Length != 0)
						useOther = bool.Parse(useOtherString);

					if (!useOther)
					{
						switch (topCount)
						{
							case 20:
								rbTop20.Checked = true;
								break;
							case 10:
								rbTop10.Checked = true;
								break;
							case 5:
								rbTop5.Checked = true;
								break;
						}
					}
					else
					{
						rbOther.Checked = true;
						numUDOther.Value = (decimal)topCount;
					}
				}
			}
		}

		public ResStrings Strings
		{
			get
			{
				return _Strings;
			}
			set
			{
				_Strings = value;
			}
		}

		public bool ValidateData()
		{
			return true;
		}

		public Control Page
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Returns the data structur during construction.
		/// </summary>
		public WizardData Data
		{
			get
			{
				return _Data;
			}
			set
			{
				_Data = value;
			}
		}

		public void SaveData(Filter filter, WizardData wizData)
		{
			filter.SelectTab("tabGeneral");
			// Saved as "True" or "False", which bool.Parse reads back on the next load.
			filter.SetProperty("topCountUseOther", true, rbOther.Checked.ToString());

			// Stays 0 when no option is checked. The buttons share one container, so at most one
			// of the checks below matches.
			int topCount = 0;

			if (rbOther.Checked)
				topCount = (int)numUDOther.Value;
			else
			{
				if (rbTop20.Checked) topCount = 20;
				if (rbTop10.Checked) topCount = 10;
				if (rbTop5.Checked) topCount = 5;
			}

			filter.SetProperty("topCount", true, topCount.ToString());
		}

		public void SaveScheduleData(WizardData wizData)
		{
		}
		#endregion

		/// <summary>
		/// The designer starts the label and number box disabled; this keeps them usable only while
		/// Other is checked.
		/// </summary>
		private void rbOther_CheckedChanged(object sender, System.EventArgs e)
		{
			lblOther.Enabled = rbOther.Checked;
			numUDOther.Enabled = rbOther.Checked;
		}

		private void numUDOther_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void numUDOther_ValueChanged(object sender, System.EventArgs e)
		{
		}
	}
}
