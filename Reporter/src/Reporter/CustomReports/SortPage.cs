/*
 * Shows the sort-options wizard page. It fills a main and an inner sort-field list, each with a
 * direction, from the tabGeneral properties of a saved filter, and writes the choices back. The
 * host sets Data and Strings, then calls InitializePage. InitializePage decides from the default
 * filter whether the inner controls are enabled and only then calls LoadData, which reads the
 * inner properties only when they are. SaveData rebuilds the semicolon-separated field lists from
 * the combo boxes, whose SortComboItem entries pair each stored field with its display text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using GfiLogging;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class SortPage : System.Windows.Forms.UserControl, IWizardPage
	{
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Label lblCheckDescription;
		private System.Windows.Forms.Label lblCheckTitle;
		private System.Windows.Forms.PictureBox pictureTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbSortField;
		private System.Windows.Forms.Label lblSortField;
		private System.Windows.Forms.ComboBox cbSortDirection;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbInnerSortField;
		private System.Windows.Forms.ComboBox cbInnerSortDirection;
		private System.Windows.Forms.Label lblInnerSortField;
		private reporterCRMI.ResStrings _Strings;
		private WizardData	_Data;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set on the first InitializePage call, so later calls return 1 without reloading or
		/// adding the list entries a second time.
		/// </summary>
		private bool		_IsInitialized = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public SortPage()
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

		/// <summary>
		/// Picks the filter by wizard type: the default filter for NewReport, the one with
		/// FilterId for EditReport, otherwise the one with ScheduleId.
		/// </summary>
		private void LoadData()
		{
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US", false);

			Filter filter = new reporterCRMI.Filter(null, null);
			if (_Data.Type == WizardType.NewReport)
				filter = _Data.FilterFramework.GetDefaultFilter();
			else if (_Data.Type == WizardType.EditReport)
				filter = _Data.FilterFramework.FindFilter(_Data.FilterId);
			else
				filter = _Data.FilterFramework.FindFilter(_Data.ScheduleId);

			if (filter != null)
			{
				cbSortField.Items.Clear();
				
				filter.SelectTab("tabGeneral");
				string sortFields = filter.GetProperty("sortFields", true);
				string sortDirection = filter.GetProperty("sortDirection", true);
				string selectedSortField = filter.GetProperty("selectedSortField", true);

				char[] separator = { ';' };
				// Each entry becomes one list item. For example, "a;b" yields two items, and a
				// selectedSortField of "b" selects index 1. If a value appears twice, the last
				// match wins.
				string[] fields = sortFields.Split(separator);

				this.Strings.SetModule("SortFieldsName");
				int selectIdx = -1;
				for (int i = 0; i < fields.Length; ++i)
				{
					// The display text comes from the SortFieldsName module of the shared strings,
					// while DbField keeps the raw value that SaveData writes back.
					SortComboItem comboItem = new SortComboItem(fields[i], Strings.GetString(fields[i]));
					this.cbSortField.Items.Add(comboItem);
					
					// save the selectedvalue idx
					if (selectedSortField == fields[i])						
						selectIdx = i;
				}

				// The list is a drop-down list holding Ascending and Descending, so the saved text
				// picks the matching entry.
				this.cbSortDirection.Text = sortDirection;

				// With no match, the main list stays unselected, and SaveData then writes nothing
				// at all.
				if (selectIdx != -1)
					this.cbSortField.SelectedIndex = selectIdx;

				if (cbInnerSortField.Enabled && HasInnerSortCondition(filter))
				{
					string innerSortFields = filter.GetProperty("innerSortFields", true);
					string innerSortDirection = filter.GetProperty("innerSortDirection", true);
					string innerSelectedSortField = filter.GetProperty("innerSelectedSortField", true);

					fields = innerSortFields.Split(separator);

					selectIdx = -1;
					for (int i = 0; i < fields.Length; ++i)
					{
						// GetFieldName throws on an empty entry, such as the middle one in "a;;b";
						// InitializePage then logs it and returns -1.
						SortComboItem comboItem = new SortComboItem(fields[i], SortComboItem.GetFieldName(fields[i], _Strings));
						cbInnerSortField.Items.Add(comboItem);
					
						// save the selectedvalue idx
						if (innerSelectedSortField == fields[i])				
							selectIdx = i;
					}

					cbInnerSortDirection.Text = innerSortDirection;

					if (selectIdx != -1)
						cbInnerSortField.SelectedIndex = selectIdx;
				}
			}
			else
				System.Windows.Forms.MessageBox.Show("Filter is null !");
		}

		/// <summary>
		/// Gives true when innerSortFields holds anything besides whitespace; null, empty or blank
		/// give false.
		/// </summary>
		private bool HasInnerSortCondition(Filter filter)
		{
			filter.SelectTab("tabGeneral");
			string innerSorts = filter.GetProperty("innerSortFields", true);

			if (innerSorts != null && innerSorts.Trim().Length != 0)
				return true;
			else
				return false;
		}

		#region Implementation of IWizardPage
		/// <summary>
		/// Returns 1 on success and on every later call, and -1 after logging an exception. Only
		/// EditReport and NewReport load data; other types leave the lists empty.
		/// </summary>
		public int InitializePage()
		{
			if (_IsInitialized)
				return 1;

			_IsInitialized = true;
			try
			{
				if (_Data.Type == WizardType.EditReport || _Data.Type == WizardType.NewReport)
				{
					// In both types the inner controls follow the default filter, even when
					// LoadData then reads an edited filter.
					bool hasInnerSort = HasInnerSortCondition(_Data.FilterFramework.GetDefaultFilter());
					cbInnerSortField.Enabled = hasInnerSort;
					cbInnerSortDirection.Enabled = hasInnerSort;
					lblInnerSortField.Enabled = hasInnerSort;
					LoadData();
				}
			}
			catch (Exception exp)
			{
				GFILog.LogEntry(GFILogType.ErrorLog, exp.Message);
				return -1;
			}

			return 1;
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

		/// <summary>
		/// Writes nothing when no main field is selected. Otherwise it stores the direction text,
		/// the selected DbField and all list entries joined by semicolons.
		/// </summary>
		public void SaveData(Filter filter, WizardData wizData)
		{
			if (cbSortField.SelectedIndex == -1)
				return;
			SortComboItem comboItem = cbSortField.Items[cbSortField.SelectedIndex] as SortComboItem;
			
			filter.SelectTab("tabGeneral");
			filter.SetProperty("sortDirection", true, cbSortDirection.Text);
			filter.SetProperty("selectedSortField", true, comboItem.DbField);
			
			// A selection implies at least one item, so the removal always has a trailing
			// separator to drop; for example, items a and b give "a;b;" and then "a;b".
			string fields = "";
			foreach (SortComboItem item in cbSortField.Items)
				fields += item.DbField + ";";
			fields = fields.Remove(fields.Length-1, 1);

			filter.SetProperty("sortFields", true, fields);

			if (cbInnerSortField.Enabled)
			{
				// The main values are already written here, so an enabled but unselected inner
				// list only leaves the inner properties unchanged.
				if (cbInnerSortField.SelectedIndex == -1)
					return;
				
				comboItem = cbInnerSortField.Items[cbInnerSortField.SelectedIndex] as SortComboItem;
			
				filter.SetProperty("innerSortDirection", true, cbInnerSortDirection.Text);
				filter.SetProperty("innerSelectedSortField", true, comboItem.DbField);
			
				fields = "";
				foreach (SortComboItem item in cbInnerSortField.Items)
					fields += item.DbField + ";";
				fields = fields.Remove(fields.Length-1, 1);
				
				filter.SetProperty("innerSortFields", true, fields);
			}
		}

		public void SaveScheduleData(WizardData wizData)
		{
		}
		#endregion

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SortPage));
			this.panelTop = new System.Windows.Forms.Panel();
			this.lblCheckDescription = new System.Windows.Forms.Label();
			this.lblCheckTitle = new System.Windows.Forms.Label();
			this.pictureTop = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbSortDirection = new System.Windows.Forms.ComboBox();
			this.cbSortField = new System.Windows.Forms.ComboBox();
			this.lblSortField = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblInnerSortField = new System.Windows.Forms.Label();
			this.cbInnerSortField = new System.Windows.Forms.ComboBox();
			this.cbInnerSortDirection = new System.Windows.Forms.ComboBox();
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
			this.lblCheckDescription.TabIndex = 1;
			this.lblCheckDescription.Text = "Select the sorting options on which to base the report";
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
			this.lblCheckTitle.Text = "Sort Options";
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
			// cbSortDirection
			// 
			this.cbSortDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSortDirection.Items.AddRange(new object[] {
																 "Ascending",
																 "Descending"});
			this.cbSortDirection.Location = new System.Drawing.Point(296, 128);
			this.cbSortDirection.Name = "cbSortDirection";
			this.cbSortDirection.Size = new System.Drawing.Size(160, 21);
			this.cbSortDirection.TabIndex = 2;
			// 
			// cbSortField
			// 
			this.cbSortField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSortField.Location = new System.Drawing.Point(24, 128);
			this.cbSortField.Name = "cbSortField";
			this.cbSortField.Size = new System.Drawing.Size(264, 21);
			this.cbSortField.TabIndex = 1;
			// 
			// lblSortField
			// 
			this.lblSortField.Location = new System.Drawing.Point(24, 96);
			this.lblSortField.Name = "lblSortField";
			this.lblSortField.Size = new System.Drawing.Size(440, 32);
			this.lblSortField.TabIndex = 4;
			this.lblSortField.Text = "Please specify the sorting condition that will influence the order of the main g" +
				"rouping in the report :";
			this.lblSortField.Click += new System.EventHandler(this.lblSortField_Click);
			// 
			// label3
			// 
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label3.Location = new System.Drawing.Point(24, 184);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(432, 3);
			this.label3.TabIndex = 14;
			// 
			// lblInnerSortField
			// 
			this.lblInnerSortField.Location = new System.Drawing.Point(24, 216);
			this.lblInnerSortField.Name = "lblInnerSortField";
			this.lblInnerSortField.Size = new System.Drawing.Size(440, 32);
			this.lblInnerSortField.TabIndex = 17;
			this.lblInnerSortField.Text = "Please specify the sorting condition that will influence the order of the inner g" +
				"rouping in the report :";
			// 
			// cbInnerSortField
			// 
			this.cbInnerSortField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbInnerSortField.Location = new System.Drawing.Point(24, 248);
			this.cbInnerSortField.Name = "cbInnerSortField";
			this.cbInnerSortField.Size = new System.Drawing.Size(264, 21);
			this.cbInnerSortField.TabIndex = 3;
			// 
			// cbInnerSortDirection
			// 
			this.cbInnerSortDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbInnerSortDirection.Items.AddRange(new object[] {
																	  "Ascending",
																	  "Descending"});
			this.cbInnerSortDirection.Location = new System.Drawing.Point(296, 248);
			this.cbInnerSortDirection.Name = "cbInnerSortDirection";
			this.cbInnerSortDirection.Size = new System.Drawing.Size(160, 21);
			this.cbInnerSortDirection.TabIndex = 4;
			// 
			// SortPage
			// 
			this.Controls.Add(this.lblInnerSortField);
			this.Controls.Add(this.cbInnerSortField);
			this.Controls.Add(this.cbInnerSortDirection);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblSortField);
			this.Controls.Add(this.cbSortField);
			this.Controls.Add(this.cbSortDirection);
			this.Controls.Add(this.panelTop);
			this.Name = "SortPage";
			this.Size = new System.Drawing.Size(495, 313);
			this.panelTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void lblSortField_Click(object sender, System.EventArgs e)
		{
		
		}
	}


	#region Private Classes
	/// <summary>
	/// Helper class to allow fine programming
	/// </summary>
	public class SortComboItem
	{
		private readonly string dbField = "";
		private readonly string fieldName = "";

		/// <summary>
		/// Constructor
		/// </summary>
		public SortComboItem(string dbField, string fieldName)
		{
			this.dbField = dbField;
			this.fieldName = fieldName;
		}

		/// <summary>
		/// Property
		/// </summary>
		public string DbField
		{
			get
			{
				return this.dbField;
			}
		}

		/// <summary>
		/// Property
		/// </summary>
		public string FieldName
		{
			get
			{
				return this.fieldName;
			}
		}

		public override string ToString()
		{
			return fieldName;
		}


		/// <summary>
		/// Static helper methods to sort out db field names.
		/// </summary>
		public static string GetFieldName(string dbField, ResStrings _Strings)
		{
			// Rejects null arguments and a blank dbField, then looks the field up in the
			// SortFieldsName module; that module stays selected on the shared strings object
			// afterward.
			if (dbField == null)
				throw new ArgumentNullException("dbField can not be null.");
			if (_Strings == null)
				throw new ArgumentNullException("_Strings can not be null.");

			if (dbField.Trim().Length == 0)
				throw new ArgumentException("dbField can not be empty.");

			_Strings.SetModule("SortFieldsName");
			return _Strings.GetString(dbField);
		}
	}
	#endregion
}
