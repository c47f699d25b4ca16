/*
 * Lets the user pick a command from a categorized dropdown and fill in its parameters in a grid,
 * building the Macro exposed through Result. On Load, refreshCommands fills the dropdown grouped
 * by each command type's last namespace segment. setNewCommand then either reapplies an existing
 * macro's parameters or starts with the first listed command. setNewCommand replaces Result and
 * rebuilds the grid from the current contract; edits to the value column are written back into
 * Result.Paremeter. checkMacroValues enables Ok and Test only while Result.CheckIfValid raises no
 * InvalidParametersException, and Test enqueues the built command on the main controller's queue.
 */
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Model;
using TeltaVo.View.Components.DataGridViewCells;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.View.Macros
{
    /// <summary>
    /// A Dialog to create or edit a Macro(=command) with parameters.
    /// <para>
    /// Use Result property to access the new/edited Macro after ShowDialog().
    /// </para>
    /// </summary>
	public class MacroEditorWindow : Form
	{
        /// <summary>
        /// Null means a new macro and a non-null value means edit mode, as checked in Load.
        /// setNewCommand replaces this with a new Macro object, so callers should read it again
        /// after ShowDialog instead of keeping the instance they passed in.
        /// </summary>
        public Macro Result { get; set; }

        /// <summary>
        /// Set only by setNewCommand; refreshMacroValues builds rows from it and the selection
        /// handler looks up parameter descriptions in it.
        /// </summary>
        private JSONCommand_Contract _curContract;

        /// <summary>
        /// While false, the dropdown's selection handler returns early, so selections made during
        /// Load cannot replace Result before the saved parameters are applied.
        /// </summary>
        private bool _isInitialized = false;

        //GUI-Design Code:

        #region GUI-Design

        private System.ComponentModel.IContainer components = null;

        //GUI Elements:

        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DataGridView dgv_parameter;
		private System.Windows.Forms.DataGridViewTextBoxColumn ParamName;
		private System.Windows.Forms.DataGridViewTextBoxColumn ValueColumn;
		private System.Windows.Forms.RichTextBox rtb_commandDescription;
		private System.Windows.Forms.RichTextBox rtb_parameterInfo;
		private TeltaVo.View.Controls.EnhancedCombobox ecb_commands;
		private System.Windows.Forms.CheckBox cb_hideOptional;
		private System.Windows.Forms.Button b_ok;
		private System.Windows.Forms.Button b_cancel;
        private System.Windows.Forms.Button b_test;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        #endregion GUI-Design

        public MacroEditorWindow()
		{
			InitializeComponent();
		}
                
        /// <summary>
        /// Passing an existing macro makes Load select its command and restore its parameter
        /// values.
        /// </summary>
        public MacroEditorWindow(Macro result)
            :this()
        {
            this.Result = result;
        }


        private void MacroEditorWindow_Load(object sender, EventArgs e)
        {
            refreshCommands();

            //Is it a editing-dialoag?
            if (Result != null)
            {
                //Result selects in combobox editing still working
                foreach (ComboboxItem item in ecb_commands.Items)
                {
                    // Category header items are skipped, so a category sharing a command's name is
                    // never selected.
                    if (!item.IsCategory && item.Name == Result.CommandName)
                    {
                        // _isInitialized is still false here, so this selection does not reset
                        // Result; the saved parameters are applied right after the loop.
                        ecb_commands.SelectedItem = item;
                        break;
                    }
                }

                //previous result set must be applied manually
                setNewCommand(Result.CommandName, Result.Paremeter);
            }
            else
            {
                //new MacroEditorWindow has been created
                //For some reason the first selects the empty field
                _isInitialized = true;
                // refreshCommands puts a category header first, so index 1 is the first command of
                // the alphabetically first category.
                var com = ((ComboboxItem) ecb_commands.Items[1]).Name;
                setNewCommand(com);
            }
            // From here on, dropdown changes rebuild the macro through the selection handler.
            _isInitialized = true;
            checkMacroValues();
        }

        /// <summary>
        /// Refreshed Combobox with new Command Items
        /// </summary>
        private void refreshCommands()
        {
            // The dropdown is rebuilt from CommandFactory_JSON.Commands on every call.
            ecb_commands.Items.Clear();
            //Classify every command inside a Hashmap
            Dictionary<string, List<ComboboxItem>> cats = new Dictionary<string, List<ComboboxItem>>();
            var commands = CommandFactory_JSON.Commands;

            foreach (KeyValuePair<string, Type> cKey in commands)
            {
                var nKey = cKey.Key;
                // The category is the text after the last dot of the command type's namespace,
                // e.g. "X.Y.Z" gives "Z"; a type without a namespace would make Namespace null and
                // throw here.
                var splitKey = cKey.Value.Namespace.Split('.').ToList().Last();
                if (!cats.ContainsKey(splitKey))
                {
                    cats.Add(splitKey, new List<ComboboxItem>());
                }

                // A command instance is created only to read its name and contract description; it
                // is stored with the item for the selection handler.
                var newCon = (JSON_Parsable)CommandFactory_JSON.getCommandByName(nKey);
                newCon.getContract();
                cats[splitKey].Add(new ComboboxItem(newCon.Name, newCon.getContract().Description, false, newCon));
            }

            //Create List and Sort keys
            var newItems = new List<ComboboxItem>();
            List<string> sortedKeys = cats.Keys.ToList();
            // Category headers appear in the default string sort order of their names.
            sortedKeys.Sort();

            //Create ordered Combobox Item-List with Categories
            foreach (string cKey in sortedKeys)
            {
                List<ComboboxItem> cItem = cats[cKey];
                // Relies on ComboboxItem being comparable; List.Sort throws
                // InvalidOperationException otherwise.
                cItem.Sort();
                // Header entries carry no description and no command, and are marked as
                // categories.
                newItems.Add(new ComboboxItem(cKey, null, true, null));
                foreach (var ck2 in cItem)
                {
                    newItems.Add(ck2);
                }
            }

            //Add Categories and Commands
            ecb_commands.AddItems(newItems);

            //Set selected Item (First)
            ecb_commands.SelectedIndex = 0;
        }


        /// <summary>
        /// Sets a new Command in this dialoag. Puts its contract into this dialoag
        /// </summary>
        /// <param name="comName"></param>
        private void setNewCommand(string comName, Dictionary<string,string> properties = null)
        {
            // If the named command is not a JSON_Parsable, newCon is null and the next line throws
            // NullReferenceException.
            var newCon = CommandFactory_JSON.getCommandByName(comName) as JSON_Parsable;

            _curContract = newCon.getContract();
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }

            // Without a properties argument the new macro starts empty, so values typed for the
            // previous command are dropped.
            Result = new Macro(comName, properties);
            // Cleared because the shown description belongs to the previous contract's parameter.
            rtb_parameterInfo.Text = "";
            refreshMacroValues();
        }


        /// <summary>
        /// Resets the DataGridView Columns and refills them.
        /// </summary>
        private void refreshMacroValues()
        {
            // Rows are rebuilt from scratch, and the values come only from Result.Paremeter.
            rtb_commandDescription.Text = _curContract.Description;
            dgv_parameter.Rows.Clear();

            //Sort Properties so the bold-ones are at the top
            List<JSONCommand_Contract.Property> fakeList = _curContract.Properties.ToList();
            fakeList.Sort();

            //refill
            foreach (var value in fakeList)
            {
                // When optional parameters are hidden, their stored values stay in
                // Result.Paremeter, because the change handler only walks visible rows.
                if (!cb_hideOptional.Checked || value.Necassary)
                {
                    DataGridViewRow newRow = new DataGridViewRow();

                    //Create the correctly formatted Text Cell
                    DataGridViewTextBoxCell paramTextCell = new DataGridViewTextBoxCell();
                    if (value.Necassary)
                    {
                        paramTextCell.Style.Font = new Font(this.Font, FontStyle.Bold);
                    }
                    paramTextCell.Value = value.Name;

                    //Create the correct Value editing cell
                    DataGridViewCell valueCell = null;
                    if (value.CustomEditingCellType != null)
                    {

                        // IsSubclassOf is false for DataGridViewCell itself, so only derived cell
                        // types pass; a type without a public parameterless constructor makes
                        // GetConstructor return null and the Invoke below throw.
                        if (!value.CustomEditingCellType.IsSubclassOf(typeof(DataGridViewCell)))
                        {
                            throw new InvalidCastException("Given Contract has an invalid custom cell type for property " + value.Name);
                        }
                        valueCell = (DataGridViewCell)value.CustomEditingCellType.GetConstructor(new Type[] { }).Invoke(new Object[] { });

                    }
                    else
                    {
                        switch (value.TypeName)
                        {
                            // The empty third choice lets the user unset the value; the change
                            // handler removes keys whose content is empty.
                            case "bool":
                                valueCell = new DataGridViewComboBoxCell();
                                ((DataGridViewComboBoxCell)valueCell).Items.Add("true");
                                ((DataGridViewComboBoxCell)valueCell).Items.Add("false");
                                ((DataGridViewComboBoxCell)valueCell).Items.Add("");
                                break;
                            case "int":
                                // Integer parameters get a NumericUpDownCell constructed with
                                // false, while floats below get true.
                                valueCell = new NumericUpDownCell(false);
                                break;
                            case "float":
                                valueCell = new NumericUpDownCell(true);
                                break;
                            default:
                                valueCell = new DataGridViewTextBoxCell();
                                break;
                        }
                    }
                    if (value.Necassary)
                    {
                        // Derived from the name cell's already-bold font, so required values match
                        // their names.
                        valueCell.Style.Font = new Font(paramTextCell.Style.Font, FontStyle.Bold);
                    }

                    //Parameter already set? -> Set it to its saved value
                    if (Result.Paremeter.ContainsKey(value.Name))
                    {
                        // Stored keys without a matching contract property get no row but remain
                        // in the dictionary.
                        valueCell.Value = Result.Paremeter[value.Name];
                    }

                    newRow.Cells.Add(paramTextCell);
                    newRow.Cells.Add(valueCell);
                    dgv_parameter.Rows.Add(newRow);
                }
            }
        }


        /// <summary>
        /// After a macro is switched or a property is changed,
        /// the contract-checkup-function shall be called to ensure correctness.
        /// </summary>
        private void checkMacroValues()
        {
            if (Result == null)
            {
                b_test.Enabled = false;
                b_ok.Enabled = false;
                return;
            }

            bool isOk = true;
            try
            {
                // Only InvalidParametersException counts as invalid; any other exception from the
                // check propagates to the caller.
                Result.CheckIfValid();
            }
            catch (InvalidParametersException)
            {
                isOk = false;
            }
            b_test.Enabled = isOk;
            b_ok.Enabled = isOk;
        }


        //Event-Methods:

        private void ecb_commands_SelectedItemChanged(object sender, ComboboxItem e)
        {
            if (!_isInitialized)
            {
                return;
            }
            // Reads the command name from the item's Tag and starts a fresh macro, discarding the
            // current parameters.
            setNewCommand(((ICommand)e.Tag).Name);
            checkMacroValues();
        }

        private void dgv_parameter_SelectionChanged(object sender, EventArgs e)
        {
            //Is a cell selected?
            if(dgv_parameter.SelectedRows.Count <= 0)
            {
                return;
            }

            //Get Row Index
            int rowIndex = dgv_parameter.SelectedRows[0].Index;
            // With FullRowSelect and MultiSelect off, at most one row is selected, so index 0 is
            // that row.
            if(rowIndex<0)
            {
                return;
            }

            //Get contract property and show description
            string paramName = dgv_parameter.Rows[rowIndex].Cells[0].Value.ToString();
            // The loop does not stop at a match, so with duplicate property names the last
            // description wins.
            foreach (var prop in _curContract.Properties)
            {
                if(prop.Name == paramName)
                {
                    rtb_parameterInfo.Text = prop.Description;
                }
            }
        }

        private void b_test_Click(object sender, EventArgs e)
        {
            ICommand args = null;
            try
            {
                // Any failure while building the command shows a message and nothing is queued.
                args = Result.getInitializedCommand();
            }
            catch (Exception)
            {
                MessageBox.Show("Could not execute, maybe invalid parameter.");
                return;
            }
            // The command is only enqueued on the main controller's queue; it runs there, not
            // inside this dialog.
            MainController.getInstance().commandQueue.enqueueCommand(args);
        }

        private void dgv_parameter_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            //Is key column? (!0)
            if (e.ColumnIndex != 1)
            {
                // Column 0 is read-only names, so only value edits are handled.
                return;
            }

            //Read all cells and update Dictionary
            foreach (DataGridViewRow row in dgv_parameter.Rows)
            {
                string key = row.Cells[0].Value as string;
                // The "as" cast turns a non-string cell value into null, so such a value counts as
                // empty and its key is removed.
                string content = row.Cells[1].Value as string;

                if (string.IsNullOrEmpty(content))
                {
                    if (Result.Paremeter.ContainsKey(key))
                    {
                        Result.Paremeter.Remove(key);
                    }
                }
                else
                {
                    // Non-empty content overwrites or adds the key, so the dictionary mirrors
                    // every visible row after each edit.
                    Result.Paremeter[key] = content;
                }
            }

            //Check for Invalid Parameter
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                // A header-cell event has already synced the dictionary, but it returns here
                // without rechecking validity.
                return;
            }
            _ = dgv_parameter.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

            //Recheck if the parameters valid?
            checkMacroValues();
        }

        private void cb_hideOptional_CheckedChanged(object sender, EventArgs e)
        {
            // The grid is rebuilt from Result.Paremeter, so values entered before toggling
            // survive.
            refreshMacroValues();
        }

        //Help function for ComboxBox
        //Source #1: https://stackoverflow.com/a/5870420
        private void dgv_parameter_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgv_parameter.IsCurrentCellDirty)
            {
                // Committing on every dirty change makes combobox and up-down edits raise
                // CellValueChanged at once instead of when the cell loses focus.
                dgv_parameter.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        //GUI-Design code:

        #region GUI Desing
       

        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Ok and Cancel close the dialog only through their DialogResult and have no click
		/// handlers; only Test, the grid, the checkbox and the dropdown are wired to handlers here.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacroEditorWindow));
            this.label1 = new System.Windows.Forms.Label();
            this.dgv_parameter = new System.Windows.Forms.DataGridView();
            this.ParamName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rtb_commandDescription = new System.Windows.Forms.RichTextBox();
            this.rtb_parameterInfo = new System.Windows.Forms.RichTextBox();
            this.cb_hideOptional = new System.Windows.Forms.CheckBox();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.b_test = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ecb_commands = new TeltaVo.View.Controls.EnhancedCombobox();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_parameter)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Command:";
            // 
            // dgv_parameter
            // 
            this.dgv_parameter.AllowUserToAddRows = false;
            this.dgv_parameter.AllowUserToDeleteRows = false;
            this.dgv_parameter.AllowUserToResizeColumns = false;
            this.dgv_parameter.AllowUserToResizeRows = false;
            this.dgv_parameter.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_parameter.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ParamName,
            this.ValueColumn});
            this.dgv_parameter.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgv_parameter.Location = new System.Drawing.Point(12, 152);
            this.dgv_parameter.MultiSelect = false;
            this.dgv_parameter.Name = "dgv_parameter";
            this.dgv_parameter.RowHeadersVisible = false;
            this.dgv_parameter.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_parameter.Size = new System.Drawing.Size(280, 102);
            this.dgv_parameter.TabIndex = 2;
            this.dgv_parameter.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_parameter_CellValueChanged);
            this.dgv_parameter.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgv_parameter_CurrentCellDirtyStateChanged);
            this.dgv_parameter.SelectionChanged += new System.EventHandler(this.dgv_parameter_SelectionChanged);
            // 
            // ParamName
            // 
            this.ParamName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ParamName.Frozen = true;
            this.ParamName.HeaderText = "Parameter";
            this.ParamName.Name = "ParamName";
            this.ParamName.ReadOnly = true;
            this.ParamName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ParamName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ParamName.Width = 61;
            // 
            // ValueColumn
            // 
            this.ValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ValueColumn.HeaderText = "Value";
            this.ValueColumn.Name = "ValueColumn";
            this.ValueColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ValueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // rtb_commandDescription
            // 
            this.rtb_commandDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtb_commandDescription.DetectUrls = false;
            this.rtb_commandDescription.Location = new System.Drawing.Point(12, 33);
            this.rtb_commandDescription.Name = "rtb_commandDescription";
            this.rtb_commandDescription.ReadOnly = true;
            this.rtb_commandDescription.Size = new System.Drawing.Size(280, 62);
            this.rtb_commandDescription.TabIndex = 4;
            this.rtb_commandDescription.Text = "";
            // 
            // rtb_parameterInfo
            // 
            this.rtb_parameterInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.rtb_parameterInfo.DetectUrls = false;
            this.rtb_parameterInfo.Location = new System.Drawing.Point(12, 260);
            this.rtb_parameterInfo.Name = "rtb_parameterInfo";
            this.rtb_parameterInfo.ReadOnly = true;
            this.rtb_parameterInfo.Size = new System.Drawing.Size(280, 55);
            this.rtb_parameterInfo.TabIndex = 5;
            this.rtb_parameterInfo.Text = "";
            // 
            // cb_hideOptional
            // 
            this.cb_hideOptional.AutoSize = true;
            this.cb_hideOptional.Location = new System.Drawing.Point(154, 129);
            this.cb_hideOptional.Name = "cb_hideOptional";
            this.cb_hideOptional.Size = new System.Drawing.Size(138, 17);
            this.cb_hideOptional.TabIndex = 7;
            this.cb_hideOptional.Text = "Hide optional parameter";
            this.toolTip1.SetToolTip(this.cb_hideOptional, "Optional parameters can be ommited most of the times.\r\nNecessary parameters are w" +
        "ritten bold, optional ones\r\nare written in normal font.");
            this.cb_hideOptional.UseVisualStyleBackColor = true;
            this.cb_hideOptional.CheckedChanged += new System.EventHandler(this.cb_hideOptional_CheckedChanged);
            // 
            // b_ok
            // 
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(12, 321);
            this.b_ok.Name = "b_ok";
            this.b_ok.Size = new System.Drawing.Size(68, 33);
            this.b_ok.TabIndex = 8;
            this.b_ok.Text = "Ok";
            this.b_ok.UseVisualStyleBackColor = true;
            // 
            // b_cancel
            // 
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(224, 321);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(68, 33);
            this.b_cancel.TabIndex = 9;
            this.b_cancel.Text = "Cancel";
            this.b_cancel.UseVisualStyleBackColor = true;
            // 
            // b_test
            // 
            this.b_test.Location = new System.Drawing.Point(121, 321);
            this.b_test.Name = "b_test";
            this.b_test.Size = new System.Drawing.Size(68, 33);
            this.b_test.TabIndex = 10;
            this.b_test.Text = "Test";
            this.toolTip1.SetToolTip(this.b_test, "Excecutes the command with \r\nthe specified parameters");
            this.b_test.UseVisualStyleBackColor = true;
            this.b_test.Click += new System.EventHandler(this.b_test_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewTextBoxColumn1.Frozen = true;
            this.dataGridViewTextBoxColumn1.HeaderText = "Parameter";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.HeaderText = "Value";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ecb_commands
            // 
            this.ecb_commands.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.ecb_commands.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ecb_commands.FormattingEnabled = true;
            this.ecb_commands.Location = new System.Drawing.Point(75, 6);
            this.ecb_commands.MaxDropDownItems = 18;
            this.ecb_commands.Name = "ecb_commands";
            this.ecb_commands.Size = new System.Drawing.Size(217, 21);
            this.ecb_commands.TabIndex = 6;
            this.ecb_commands.SelectedItemChanged += new System.EventHandler<TeltaVo.View.Controls.ComboboxItem>(this.ecb_commands_SelectedItemChanged);
            // 
            // MacroEditorWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 367);
            this.Controls.Add(this.b_test);
            this.Controls.Add(this.b_cancel);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.cb_hideOptional);
            this.Controls.Add(this.ecb_commands);
            this.Controls.Add(this.rtb_parameterInfo);
            this.Controls.Add(this.rtb_commandDescription);
            this.Controls.Add(this.dgv_parameter);
            this.Controls.Add(this.label1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MacroEditorWindow";
            this.Text = "Command editor";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MacroEditorWindow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_parameter)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}

        #endregion GUI Design
    }
}
