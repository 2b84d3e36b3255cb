/*
 * The report's filter conditions: rows of a field (a query of the filter-queries file), a
 * condition of that query, a value and the link to the row before ("and" / "or"), added and
 * changed through EditFilterDialog. They are saved as the condition rows of the filter's
 * tabGeneral: the value as the row's value, and name, stringcondition and operator (empty for the
 * first row), with the brackets and per-scan flag a loaded row had, as the plug-in builds its
 * WHERE text from them. No condition is needed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class FilterConditionsPage : WizardPageBase, IWizardPage
	{
		/// <summary>
		/// One row, as EditFilterDialog fills it: Name is the query, Condition the position and
		/// StrCondition the id of its condition.
		/// </summary>
		public class ConditionItem
		{
			public int Condition;
			public int ImageIndex;
			public string Name;
			public string Operator;
			public string StrCondition;
			public string Value;
			/// <summary>The row's brackets and per-scan flag, kept as loaded ("" for a new row).</summary>
			public string LBracket = "", RBracket = "", PerScan = "";
		}

		private System.Windows.Forms.ListView lvConditions;
		private System.Windows.Forms.ColumnHeader colField;
		private System.Windows.Forms.ColumnHeader colCondition;
		private System.Windows.Forms.ColumnHeader colValue;
		private System.Windows.Forms.ColumnHeader colOperator;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnRemove;

		/// <summary>
		/// The rows in order; the list view shows them.
		/// </summary>
		private ArrayList conditions = new ArrayList();

		public FilterConditionsPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lvConditions = new System.Windows.Forms.ListView();
			this.colField = new System.Windows.Forms.ColumnHeader();
			this.colCondition = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.colOperator = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.SuspendLayout();
			InitializeTop("FilterConditionsPage", "Filter Conditions", "Add the conditions the report's data must meet (optional)");
			// 
			// lvConditions
			// 
			this.colOperator.Text = "Link";
			this.colOperator.Width = 50;
			this.colField.Text = "Field";
			this.colField.Width = 150;
			this.colCondition.Text = "Condition";
			this.colCondition.Width = 110;
			this.colValue.Text = "Value";
			this.colValue.Width = 140;
			this.lvConditions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.colOperator,
																						   this.colField,
																						   this.colCondition,
																						   this.colValue});
			this.lvConditions.FullRowSelect = true;
			this.lvConditions.HideSelection = false;
			this.lvConditions.Location = new System.Drawing.Point(16, 80);
			this.lvConditions.MultiSelect = false;
			this.lvConditions.Name = "lvConditions";
			this.lvConditions.Size = new System.Drawing.Size(464, 184);
			this.lvConditions.TabIndex = 0;
			this.lvConditions.View = System.Windows.Forms.View.Details;
			this.lvConditions.DoubleClick += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnAdd, btnEdit, btnRemove
			// 
			this.btnAdd.Location = new System.Drawing.Point(245, 276);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "&Add...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnEdit.Location = new System.Drawing.Point(325, 276);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.TabIndex = 2;
			this.btnEdit.Text = "&Edit...";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			this.btnRemove.Location = new System.Drawing.Point(405, 276);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "&Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// FilterConditionsPage
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lvConditions, this.btnAdd, this.btnEdit, this.btnRemove });
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Loads the rows of the filter the wizard type names once.
		/// </summary>
		public int InitializePage()
		{
			if (_IsInitialized)
				return 1;
			try
			{
				Filter filter = SourceFilter();
				if (filter != null)
				{
					filter.SelectTab("tabGeneral");
					for (bool more = filter.MoveFirstQuery(); more; more = filter.MoveNextQuery())
					{
						ConditionItem item = new ConditionItem();
						item.Name = filter.GetQueryProperty("name");
						item.StrCondition = filter.GetQueryProperty("stringcondition");
						item.Value = filter.GetQueryProperty("");
						item.Operator = filter.GetQueryProperty("operator");
						item.LBracket = filter.GetQueryProperty("lbracket");
						item.RBracket = filter.GetQueryProperty("rbracket");
						item.PerScan = filter.GetQueryProperty("perscan");
						FindCondition(item);
						conditions.Add(item);
					}
				}
				ShowConditions();
			}
			catch (Exception e)
			{
				GfiLogging.GFILog.LogEntry(GfiLogging.GFILogType.Error, e.Message);
				return -1;
			}
			_IsInitialized = true;
			return 1;
		}

		/// <summary>
		/// The position of the row's condition among its query's conditions, as EditFilterDialog
		/// shows it.
		/// </summary>
		private void FindCondition(ConditionItem item)
		{
			FilterQuery queries = _Data.FilterQuery;
			if (!queries.MoveToQuery(item.Name))
				return;
			int i = 0;
			for (string cond = queries.GetFirstCondition(); cond != null; cond = queries.GetNextCondition(), i++)
				if (cond == item.StrCondition)
					item.Condition = i;
		}

		private void ShowConditions()
		{
			lvConditions.Items.Clear();
			for (int i = 0; i < conditions.Count; i++)
			{
				ConditionItem item = (ConditionItem)conditions[i];
				lvConditions.Items.Add(new ListViewItem(new string[] { i == 0 ? "" : item.Operator, item.Name, item.StrCondition, item.Value }));
			}
		}

		/// <summary>
		/// Opens EditFilterDialog on a row (null for a new one); the edited row, or null when the user cancelled.
		/// </summary>
		private ConditionItem EditCondition(ConditionItem item, bool isFirst)
		{
			EditFilterDialog dialog = new EditFilterDialog(_Data, item);
			dialog.Strings = _Strings;
			dialog.IsFirst = isFirst;
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return null;
			return dialog.Item;
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			ConditionItem item = EditCondition(null, conditions.Count == 0);
			if (item != null)
			{
				conditions.Add(item);
				ShowConditions();
			}
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			if (lvConditions.SelectedIndices.Count == 0)
				return;
			int index = lvConditions.SelectedIndices[0];
			if (EditCondition((ConditionItem)conditions[index], index == 0) != null)
				ShowConditions();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if (lvConditions.SelectedIndices.Count == 0)
				return;
			conditions.RemoveAt(lvConditions.SelectedIndices[0]);
			ShowConditions();
		}

		public bool ValidateData()
		{
			return true;
		}

		public void SaveData(Filter filter, WizardData wizData)
		{
			filter.SelectTab("tabGeneral");
			filter.RemoveQueries();
			for (int i = 0; i < conditions.Count; i++)
			{
				ConditionItem item = (ConditionItem)conditions[i];
				filter.AddQuery(item.Value);
				filter.SetQueryProperty("name", item.Name);
				filter.SetQueryProperty("stringcondition", item.StrCondition);
				filter.SetQueryProperty("operator", i == 0 ? "" : item.Operator);
				if (item.LBracket.Length > 0)
					filter.SetQueryProperty("lbracket", item.LBracket);
				if (item.RBracket.Length > 0)
					filter.SetQueryProperty("rbracket", item.RBracket);
				if (item.PerScan.Length > 0)
					filter.SetQueryProperty("perscan", item.PerScan);
			}
		}

		/// <summary>
		/// No schedule page sequence holds this page: a schedule of a report keeps no conditions.
		/// </summary>
		public void SaveScheduleData(WizardData wizData)
		{
		}
	}
}
