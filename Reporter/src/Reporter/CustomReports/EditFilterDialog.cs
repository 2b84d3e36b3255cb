/*
 * Lets the user build or change one report filter condition and returns it through Item. On load,
 * the field list is filled from the wizard's filter queries. Each field change rebuilds the
 * condition list and picks either a free text box or a list of standard values for the value.
 * Condition changes and typing refresh a description whose "[Value]" placeholder shows the current
 * value. OK checks the value by the condition's ValidationMethod, then copies the choices into the
 * item. All lookups share the cursor of _Data.FilterQuery, so MoveToQuery and the condition walk
 * must run before any query or condition property is read.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using LandetroLogging;
using reporterCRMI;

namespace Reporter.CustomReports
{
    internal class EditFilterDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Field combo entry: ToString gives the query name, which the combo shows and the dialog
		/// passes to MoveToQuery, and ImageIndex picks its icon.
		/// </summary>
		internal class FilterItem
		{
			private string _Text;
			private int _ImageIndex;
			public FilterItem(string text, int image)
			{
				_Text = text;
				_ImageIndex = image;
			}
			public override string ToString()
			{
				return _Text;
			}
			public int ImageIndex 
			{ 
				get
				{
					return _ImageIndex;
				}
			}
		}

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label label2;

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbFilterField;
        private System.Windows.Forms.ComboBox cbCondition;
        private System.Windows.Forms.TextBox edValue;
        private System.Windows.Forms.ComboBox cbLinkOperator;
        private System.Windows.Forms.ImageList imageListConditions;
        private System.Windows.Forms.Label lblLinkOperator;
        private System.Windows.Forms.Label lbDesc;
        private System.Windows.Forms.Label lbDescValue;
        private System.Windows.Forms.ComboBox cbValue;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its FilterQuery keeps a current query and condition, so each property read depends on
        /// which method moved that cursor last.
        /// </summary>
        private WizardData _Data;
        /// <summary>
        /// Filled into the controls on load when given, created empty otherwise, and overwritten
        /// from the controls on OK.
        /// </summary>
        private FilterConditionsPage.ConditionItem _ConditionItem;
        private ResStrings _Strings;
        /// <summary>
        /// Read while fields are loaded, so it must be set before the dialog loads.
        /// </summary>
        private 	bool	_IsFirst;

        public EditFilterDialog(WizardData data, FilterConditionsPage.ConditionItem item)
		{
			_Data = data;
			// added support for filled item
			_ConditionItem = item;
			InitializeComponent();
		}
		public FilterConditionsPage.ConditionItem Item
		{
			get
			{
				return _ConditionItem;
			}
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EditFilterDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.cbFilterField = new System.Windows.Forms.ComboBox();
			this.cbCondition = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.edValue = new System.Windows.Forms.TextBox();
			this.cbLinkOperator = new System.Windows.Forms.ComboBox();
			this.lblLinkOperator = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.imageListConditions = new System.Windows.Forms.ImageList(this.components);
			this.lbDesc = new System.Windows.Forms.Label();
			this.lbDescValue = new System.Windows.Forms.Label();
			this.cbValue = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(246, 14);
			this.label1.TabIndex = 0;
			this.label1.Text = "Specify the filter condition to apply to the report:";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnCancel.Location = new System.Drawing.Point(210, 294);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnOk.Location = new System.Drawing.Point(128, 294);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 10;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(13, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(77, 14);
			this.label2.TabIndex = 1;
			this.label2.Text = "&Filter condition:";
			// 
			// cbFilterField
			// 
			this.cbFilterField.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cbFilterField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFilterField.ItemHeight = 18;
			this.cbFilterField.Location = new System.Drawing.Point(13, 52);
			this.cbFilterField.Name = "cbFilterField";
			this.cbFilterField.Size = new System.Drawing.Size(269, 24);
			this.cbFilterField.TabIndex = 2;
			this.cbFilterField.SelectedIndexChanged += new System.EventHandler(this.cbFilterField_SelectedIndexChanged);
			this.cbFilterField.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbFilterField_DrawItem);
			// 
			// cbCondition
			// 
			this.cbCondition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCondition.Items.AddRange(new object[] {
																											 "is equal to",
																											 "not equal to",
																											 "includes"});
			this.cbCondition.Location = new System.Drawing.Point(14, 94);
			this.cbCondition.Name = "cbCondition";
			this.cbCondition.Size = new System.Drawing.Size(134, 21);
			this.cbCondition.TabIndex = 4;
			this.cbCondition.SelectedIndexChanged += new System.EventHandler(this.cbCondition_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(14, 78);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 14);
			this.label3.TabIndex = 3;
			this.label3.Text = "&Logical relation:";
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(14, 120);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(77, 14);
			this.label4.TabIndex = 5;
			this.label4.Text = "&Value:";
			// 
			// edValue
			// 
			this.edValue.Location = new System.Drawing.Point(13, 136);
			this.edValue.MaxLength = 200;
			this.edValue.Name = "edValue";
			this.edValue.Size = new System.Drawing.Size(269, 20);
			this.edValue.TabIndex = 6;
			this.edValue.Text = "";
			this.edValue.EnabledChanged += new System.EventHandler(this.edValue_EnabledChanged);
			this.edValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edValue_KeyPress);
			this.edValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.edValue_KeyUp);
			// 
			// cbLinkOperator
			// 
			this.cbLinkOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLinkOperator.Items.AddRange(new object[] {
																												 "and",
																												 "or"});
			this.cbLinkOperator.Location = new System.Drawing.Point(14, 178);
			this.cbLinkOperator.Name = "cbLinkOperator";
			this.cbLinkOperator.Size = new System.Drawing.Size(134, 21);
			this.cbLinkOperator.TabIndex = 8;
			// 
			// lblLinkOperator
			// 
			this.lblLinkOperator.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLinkOperator.Location = new System.Drawing.Point(14, 161);
			this.lblLinkOperator.Name = "lblLinkOperator";
			this.lblLinkOperator.Size = new System.Drawing.Size(244, 14);
			this.lblLinkOperator.TabIndex = 7;
			this.lblLinkOperator.Text = "Filter &property condition when added:";
			// 
			// label6
			// 
			this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(13, 210);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(269, 2);
			this.label6.TabIndex = 9;
			// 
			// imageListConditions
			// 
			this.imageListConditions.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListConditions.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListConditions.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListConditions.ImageStream")));
			this.imageListConditions.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lbDesc
			// 
			this.lbDesc.Location = new System.Drawing.Point(12, 218);
			this.lbDesc.Name = "lbDesc";
			this.lbDesc.Size = new System.Drawing.Size(100, 14);
			this.lbDesc.TabIndex = 12;
			this.lbDesc.Text = "Description :";
			// 
			// lbDescValue
			// 
			this.lbDescValue.Location = new System.Drawing.Point(12, 236);
			this.lbDescValue.Name = "lbDescValue";
			this.lbDescValue.Size = new System.Drawing.Size(270, 48);
			this.lbDescValue.TabIndex = 13;
			this.lbDescValue.Text = "label7";
			// 
			// cbValue
			// 
			this.cbValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbValue.Location = new System.Drawing.Point(13, 136);
			this.cbValue.Name = "cbValue";
			this.cbValue.Size = new System.Drawing.Size(269, 21);
			this.cbValue.TabIndex = 14;
			this.cbValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbValue_KeyUp);
			this.cbValue.SelectedIndexChanged += new System.EventHandler(this.cbValue_SelectedIndexChanged);
			// 
			// EditFilterDialog
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 327);
			this.Controls.Add(this.cbValue);
			this.Controls.Add(this.lbDescValue);
			this.Controls.Add(this.lbDesc);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.cbLinkOperator);
			this.Controls.Add(this.lblLinkOperator);
			this.Controls.Add(this.edValue);
			this.Controls.Add(this.cbFilterField);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cbCondition);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditFilterDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Filter Property...";
			this.Load += new System.EventHandler(this.EditFilterDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Must be assigned before OK is pressed, since validateData reads every warning text from
		/// it.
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
		public bool IsFirst 
		{
			set 
			{
				_IsFirst = value;
			}
			get 
			{
				return _IsFirst;
			}
		}

        #region UI Event Handling

		private void cbFilterField_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// Index is -1 when there is no item to paint. The icon is drawn 2 px in and 1 px down,
			// and the name starts at image width plus 4, so 20 px in; ItemHeight 18 leaves room
			// for the 16 px icon.
			if (e.Index >=0 && e.Index < cbFilterField.Items.Count)
			{
				FilterItem item = cbFilterField.Items[e.Index] as FilterItem;
				e.DrawBackground();
				if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
					e.DrawFocusRectangle();
				e.Graphics.DrawImage(imageListConditions.Images[item.ImageIndex], e.Bounds.Left+2, e.Bounds.Top + 1, 
						imageListConditions.ImageSize.Width, imageListConditions.ImageSize.Height);
				using (SolidBrush brush = new SolidBrush(e.ForeColor))
					e.Graphics.DrawString(item.ToString(), e.Font, brush, 
						e.Bounds.Left + imageListConditions.ImageSize.Width + 4, e.Bounds.Top + 2);
			}
		}

        private void FillConditionsCombo()
        {
            cbFilterField.Items.Clear();

			// scan for exclusive filters
			Filter f = _Data.FilterFramework.GetDefaultFilter();

			// Comma-separated query names. When it has non-blank text, only those queries are
			// listed; otherwise each query is listed unless its isExclusive parses as true. Names
			// are compared exactly and untrimmed, so "A, B" matches A and " B".
			string exclusiveFilters = f.GetProperty ("exclusiveFilters", false);
			string[] exclusives = null;
			if (exclusiveFilters != null)
				exclusives = exclusiveFilters.Split(',');

			string q = _Data.FilterQuery.GetFirstQuery();
			for ( ; q != null; q = _Data.FilterQuery.GetNextQuery() )
			{
				// if no formal filters go forward
				if (exclusiveFilters == null || exclusiveFilters.Trim().Length==0)
				{
					// check if query should appear in the list
					int image = Convert.ToInt32(_Data.FilterQuery.GetQueryProperty("ImageIndex"));
					string isExclusive = _Data.FilterQuery.GetQueryProperty("isExclusive");
					if (isExclusive == null || isExclusive.Trim().Length == 0)
						cbFilterField.Items.Add (new FilterItem(q, image));
					else 
					{
						// bool.Parse accepts only true or false, in any case; other text throws.
						if (bool.Parse(isExclusive) == false)
							cbFilterField.Items.Add (new FilterItem(q, image));
					}
				}
				else
				{
					// filters appear only in filter exclusive framework
					foreach (string queryName in exclusives)
					{
						if (q == queryName)
						{
							int image	 = Convert.ToInt32(_Data.FilterQuery.GetQueryProperty("ImageIndex"));
							cbFilterField.Items.Add (new FilterItem(q, image));
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Rebuilds the conditions for the selected field and sets up the value controls; it runs
        /// on every field change, including those raised by Load and UpdateDialogData.
        /// </summary>
        private void LoadConditions()
        {
			FilterItem current = cbFilterField.SelectedItem as FilterItem;

            if (_Data.FilterQuery.MoveToQuery(current.ToString()))
			{
				// Keeps the old condition position and clamps it. Old index 2 with two new
				// conditions selects index 1; an old -1 stays -1, and the next step selects item
				// 0.
				int idx = cbCondition.SelectedIndex;
				// fill conditions
				cbCondition.Items.Clear();

				string cond = _Data.FilterQuery.GetFirstCondition();
				for (; cond != null; cond = _Data.FilterQuery.GetNextCondition())
					cbCondition.Items.Add (cond);

				if (idx < cbCondition.Items.Count)
					cbCondition.SelectedIndex = idx;
				else
					cbCondition.SelectedIndex = cbCondition.Items.Count - 1;
    
				// if nothing is selected for condition, we need to make sure that
				// ValidationMethod is not LanguageDependent for first condition
                if (cbCondition.SelectedItem == null)
                    cbCondition.SelectedItem = cbCondition.Items[0];

                // Advances the condition cursor to the selected condition, so the reads below and
                // the description handlers use that condition's properties.
                string cond1 = _Data.FilterQuery.GetFirstCondition ();
                if (cond1 != null)
                {
                    // The braced block below is not the loop body; it runs once, after the loop
                    // stops on the matching condition.
                    while (!cbCondition.SelectedItem.ToString().Equals(cond1) || cond1 == "")
                        cond1 = _Data.FilterQuery.GetNextCondition();
                    {
                        string s = _Data.FilterQuery.GetConditionProperty ("ValidationMethod");
                        
                        // NoValue disables the text box, and edValue_EnabledChanged then empties
                        // it.
                        if (s.Equals ("NoValue"))
                            edValue.Enabled = false;
                        else
                            edValue.Enabled = true;
						// Check for standard values
						string values = _Data.FilterQuery.GetQueryProperty ("stdValues");
						string valuesRO = _Data.FilterQuery.GetQueryProperty ("stdValuesRO");
						// stdValues is a semicolon-separated list on the current query: "Low;High"
						// swaps the text box for cbValue holding Low and High in that order.
						if (values.Trim().Length != 0)
						{
							// disable edit & convert it to non-editable combo
							edValue.Visible = false;
							cbValue.Visible = true;

							// tokenize
							string[] std = values.Split(';');
							cbValue.Items.Clear();
							foreach (string valueStr in std)
								cbValue.Items.Add (valueStr);

							// True limits cbValue to the listed values, and false lets the user
							// type. Blank keeps the previous style, which starts as DropDownList.
							if (valuesRO.Trim().Length != 0)
							{
								// read only switch
								if (bool.Parse(valuesRO))
									cbValue.DropDownStyle = ComboBoxStyle.DropDownList;
								else
									cbValue.DropDownStyle = ComboBoxStyle.DropDown;
							}		
						}
						else
						{
							// must be in edit mode
							edValue.Visible = true;
							cbValue.Visible = false;
						}
                    }
                }
            }

			// The first condition has nothing earlier to link to; nothing here enables the
			// operator again.
			if (_IsFirst)
			{
				cbLinkOperator.Enabled = false;
				lblLinkOperator.Enabled = false;
			}
			
			// Drops a value typed for the previous field; UpdateDialogData relies on this running
			// before it restores the stored value.
			edValue.Text = "";
 
        }

		/// <summary>
		/// Reads whichever control LoadConditions left visible.
		/// </summary>
		private string CurrentValueText ()
		{
			if (edValue.Visible == true)
				return edValue.Text;
			else 
				return cbValue.Text;
		}

        /// <summary>
        /// Shows a warning and returns false on the first failed check; if the query is not found,
        /// nothing is checked.
        /// </summary>
        private bool validateData(bool silent)
        {
			FilterItem current = cbFilterField.SelectedItem as FilterItem;

			if (_Data.FilterQuery.MoveToQuery(current.ToString()))
			{
				// find current condition
                string cond = _Data.FilterQuery.GetFirstCondition();
                while (!cbCondition.SelectedItem.ToString().Equals(cond) || cond == "")
					cond = _Data.FilterQuery.GetNextCondition();
                
                string s = _Data.FilterQuery.GetConditionProperty ("ValidationMethod");

                switch (s)
				{


                    case "NoInvalidChars":
						if (CurrentValueText().Trim().Length == 0)
						{
							MessageBox.Show(this, _Strings.GetString("IDS_ERROR_VALUE"),_Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							edValue.Focus();
							return false;
                        }
						
                        // Every character here is forbidden, brackets included. The first one in
                        // this list that the value contains is named, so "a.b?" reports '?', not
                        // '.'.
                        string invalidChars = "[!@#$%^&*~<>?\\/:.{}+=']";
                        for (int i = 0; i < invalidChars.Length; i++)
                            if (CurrentValueText().IndexOf (invalidChars[i].ToString()) != -1)
                            {
								MessageBox.Show(this, _Strings.GetString("IDS_ERROR_INVALID_CHARS") + invalidChars[i].ToString() 
									,_Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
								edValue.Focus();
								return false;                                
                            }
                        break;

                    // NoValue and AllowEmptyValue accept any value, including empty.
                    case "NoValue":
                        break;

                    case "AllowEmptyValue":
                        break;

                    case "PositiveNumber":
                        {
                            // Non-digits and numbers beyond int range throw and land in the catch;
                            // "0" and "-3" parse but are rejected below, while "12" passes.
                            int i = -1;
                            try
                            {
                                i = int.Parse (CurrentValueText().Trim());
                            }
                            catch (Exception)
                            {
								MessageBox.Show(this, _Strings.GetString("IDS_ERROR_INVALID_NUMBER")
									,_Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
								edValue.Focus();
								return false;
                            }

                            if (i <= 0)
                            {
								MessageBox.Show(this, _Strings.GetString("IDS_ERROR_INVALID_NUMBER")
									,_Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
								edValue.Focus();
								return false;
                            }
                        }
                        break;

                    case "TcpUdpPort":
                        {
                            // Whole numbers from 1 to 65535 after trimming: " 80 " passes, while
                            // "0" and "65536" are rejected.
                            int port = -1;
                            try
                            {
                                port = int.Parse (CurrentValueText().Trim());
                            }
                            catch (Exception)
                            {
								MessageBox.Show(this, _Strings.GetString("IDS_INVALIDPORTNUMBER")
									,_Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
								edValue.Focus();
								return false;
                            }

                            if (port <1 || port > 65535)
                            {
								MessageBox.Show(this, _Strings.GetString("IDS_INVALIDPORTNUMBER")
									,_Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
								edValue.Focus();
								return false;
                            }
                        }
                        break;

                    // Any other or unset method only requires a non-blank value.
                    default:
						// get value resource 
						if (CurrentValueText().Trim().Length == 0)
						{
							MessageBox.Show(this, _Strings.GetString("IDS_ERROR_VALUE"),_Strings.GetString("IDS_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							edValue.Focus();
							return false;
						}
                        break;
				}

            }

			return true;
		}

        /// <summary>
        /// The order matters: setting index 0 raises cbFilterField_SelectedIndexChanged, so
        /// conditions and value controls exist before a stored item is applied.
        /// </summary>
        private void EditFilterDialog_Load(object sender, System.EventArgs e)
        {
			FillConditionsCombo();
			cbFilterField.SelectedIndex = 0;
			cbCondition.SelectedIndex = 0;
			cbLinkOperator.SelectedIndex = 0;

			if (_ConditionItem != null)
			{
				LANDETROLog.LogEntry(LANDETROLogType.Debug,"Load Event");
				UpdateDialogData();
			}
			else
				_ConditionItem = new FilterConditionsPage.ConditionItem();

        }

        private void cbFilterField_SelectedIndexChanged(object sender, System.EventArgs e)
        {
			LoadConditions();
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // btnOk has no DialogResult of its own, so a failed check keeps the dialog open.
            if (!validateData(true))
                return;

			// update condition data
			DialogResult = DialogResult.OK;
			// The modal dialog closes only after this handler returns, so the item is filled
			// before the caller reads it.
			UpdateConditionItem();

        }

		private void UpdateConditionItem()
		{
			FilterItem current = cbFilterField.SelectedItem as FilterItem;

			_ConditionItem.Name = current.ToString();
			_ConditionItem.ImageIndex = current.ImageIndex;
			// Stored both as list position and as text; the value below is trimmed.
			_ConditionItem.Condition = cbCondition.SelectedIndex;
			_ConditionItem.StrCondition = cbCondition.SelectedItem as string;

			if (edValue.Visible == true)
				_ConditionItem.Value = edValue.Text.Trim();
			else
				_ConditionItem.Value = cbValue.Text.Trim();

			_ConditionItem.Operator = cbLinkOperator.SelectedItem as string;
 
		}

		/// <summary>
		/// The field is matched by name, ignoring case, and stays on the first field if none
		/// matches. Selecting it rebuilds conditions and clears the value, so the value is written
		/// afterwards.
		/// </summary>
		private void UpdateDialogData()
		{
			foreach (FilterItem item in cbFilterField.Items)
				if (String.Compare(item.ToString(), _ConditionItem.Name, true) == 0)
				{
					if (cbFilterField.Items.Count == 0)
						LANDETROLog.LogEntry(LANDETROLogType.Debug,"ComboBox : count = 0");
					else
						LANDETROLog.LogEntry(LANDETROLogType.Debug,"ComboBox : count = {0}, to_set = {1}",cbFilterField.Items.Count, item.ToString());

					cbFilterField.SelectedItem = item;
					break;
				}

			// Restored by position, so the field's conditions must be listed in the order they had
			// when the item was saved.
			cbCondition.SelectedIndex = _ConditionItem.Condition;
			if (edValue.Visible == true)
				edValue.Text = _ConditionItem.Value;
			else
				cbValue.Text = _ConditionItem.Value;
			// An operator not in the list gives -1 and falls back to the first entry.
			cbLinkOperator.SelectedIndex = cbLinkOperator.Items.IndexOf(_ConditionItem.Operator);
			if (cbLinkOperator.SelectedIndex == -1)
				cbLinkOperator.SelectedIndex = 0;

			// For example, a description "is [Value]" with stored value 80 becomes "is 80".
			if (lbDescValue.Text.Trim().Length!=0)
				lbDescValue.Text = lbDescValue.Text.Replace("[Value]", _ConditionItem.Value);
		}

        /// <summary>
        /// Moves the cursor onto the chosen condition, enables the text box unless NoValue, and
        /// shows the Description with its placeholder unfilled.
        /// </summary>
        private void cbCondition_SelectedIndexChanged(object sender, System.EventArgs e)
        {
			FilterItem current = cbFilterField.SelectedItem as FilterItem;

 			if (_Data.FilterQuery.MoveToQuery(current.ToString()))
			{
				if (cbCondition.SelectedItem == null)
					cbCondition.SelectedItem = cbCondition.Items[0];

				string cond = _Data.FilterQuery.GetFirstCondition ();
                if (cond != null)
                {
                    while (!cbCondition.SelectedItem.ToString().Equals(cond) || cond == "")
                        cond = _Data.FilterQuery.GetNextCondition();
                    {
                        string s = _Data.FilterQuery.GetConditionProperty ("ValidationMethod");

                        if (s.Equals ("NoValue"))
                            edValue.Enabled = false;
                        else
                            edValue.Enabled = true;

						Refresh();

						string temp = _Data.FilterQuery.GetConditionProperty("Description");
						lbDescValue.Text = temp;

					}
				}
			}
        }

        private void edValue_EnabledChanged(object sender, System.EventArgs e)
        {
            if (!edValue.Enabled)
                edValue.Text = "";
        }

        private void edValue_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {

		}

		private void edValue_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
			// Uses the condition the cursor sits on; a blank value leaves the [Value] placeholder
			// showing.
			string temp = _Data.FilterQuery.GetConditionProperty("Description");
			if (edValue.Text.Trim().Length != 0)
				temp = temp.Replace("[Value]", edValue.Text);
			lbDescValue.Text = temp;
		}

		private void cbValue_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Same refresh when the user types into the standard-values combo.
			string temp = _Data.FilterQuery.GetConditionProperty("Description");
			if (cbValue.Text.Trim().Length != 0)
				temp = temp.Replace("[Value]", cbValue.Text);
			lbDescValue.Text = temp;
		}

		private void cbValue_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Same refresh when a listed value is picked.
			string temp = _Data.FilterQuery.GetConditionProperty("Description");
			if (cbValue.Text.Trim().Length != 0)
				temp = temp.Replace("[Value]", cbValue.Text);
			lbDescValue.Text = temp;
		}

		#endregion
    }
}
