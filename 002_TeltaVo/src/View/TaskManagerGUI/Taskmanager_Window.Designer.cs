namespace TeltaVo.View.TaskManagerGUI
{
    partial class Taskmanager_Window
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dgv_tasks = new System.Windows.Forms.DataGridView();
            this.col_Enabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_EventSource = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Command = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.b_add = new System.Windows.Forms.Button();
            this.b_edit = new System.Windows.Forms.Button();
            this.b_remove = new System.Windows.Forms.Button();
            this.b_close = new System.Windows.Forms.Button();
            this.gb_editor = new System.Windows.Forms.GroupBox();
            this.l_name = new System.Windows.Forms.Label();
            this.tb_name = new System.Windows.Forms.TextBox();
            this.cb_enabled = new System.Windows.Forms.CheckBox();
            this.l_eventSource = new System.Windows.Forms.Label();
            this.cb_eventSource = new System.Windows.Forms.ComboBox();
            this.l_description = new System.Windows.Forms.Label();
            this.p_params = new System.Windows.Forms.Panel();
            this.l_macroTitle = new System.Windows.Forms.Label();
            this.l_macro = new System.Windows.Forms.Label();
            this.b_macro = new System.Windows.Forms.Button();
            this.b_save = new System.Windows.Forms.Button();
            this.b_cancelEdit = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_tasks)).BeginInit();
            this.gb_editor.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgv_tasks
            // 
            this.dgv_tasks.AllowUserToAddRows = false;
            this.dgv_tasks.AllowUserToDeleteRows = false;
            this.dgv_tasks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {this.col_Enabled, this.col_Name, this.col_EventSource, this.col_Command});
            this.dgv_tasks.MultiSelect = false;
            this.dgv_tasks.ReadOnly = true;
            this.dgv_tasks.RowHeadersVisible = false;
            this.dgv_tasks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_tasks.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_tasks_CellDoubleClick);
            this.dgv_tasks.Location = new System.Drawing.Point(12, 12);
            this.dgv_tasks.Size = new System.Drawing.Size(430, 380);
            this.dgv_tasks.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.dgv_tasks.Name = "dgv_tasks";
            this.dgv_tasks.TabIndex = 0;
            // 
            // b_add
            // 
            this.b_add.Location = new System.Drawing.Point(12, 400);
            this.b_add.Size = new System.Drawing.Size(75, 23);
            this.b_add.Text = "Add";
            this.b_add.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.b_add.Click += new System.EventHandler(this.b_add_Click);
            this.b_add.UseVisualStyleBackColor = true;
            this.b_add.Name = "b_add";
            this.b_add.TabIndex = 1;
            // 
            // b_edit
            // 
            this.b_edit.Location = new System.Drawing.Point(93, 400);
            this.b_edit.Size = new System.Drawing.Size(75, 23);
            this.b_edit.Text = "Edit";
            this.b_edit.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.b_edit.Click += new System.EventHandler(this.b_edit_Click);
            this.b_edit.UseVisualStyleBackColor = true;
            this.b_edit.Name = "b_edit";
            this.b_edit.TabIndex = 2;
            // 
            // b_remove
            // 
            this.b_remove.Location = new System.Drawing.Point(174, 400);
            this.b_remove.Size = new System.Drawing.Size(75, 23);
            this.b_remove.Text = "Remove";
            this.b_remove.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.b_remove.Click += new System.EventHandler(this.b_remove_Click);
            this.b_remove.UseVisualStyleBackColor = true;
            this.b_remove.Name = "b_remove";
            this.b_remove.TabIndex = 3;
            // 
            // b_close
            // 
            this.b_close.Location = new System.Drawing.Point(367, 400);
            this.b_close.Size = new System.Drawing.Size(75, 23);
            this.b_close.Text = "Close";
            this.b_close.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.b_close.Click += new System.EventHandler(this.b_close_Click);
            this.b_close.UseVisualStyleBackColor = true;
            this.b_close.Name = "b_close";
            this.b_close.TabIndex = 4;
            // 
            // gb_editor
            // 
            this.gb_editor.Location = new System.Drawing.Point(450, 6);
            this.gb_editor.Size = new System.Drawing.Size(330, 417);
            this.gb_editor.Text = "Task";
            this.gb_editor.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.gb_editor.Enabled = false;
            this.gb_editor.Name = "gb_editor";
            this.gb_editor.TabIndex = 5;
            this.gb_editor.Controls.Add(this.l_name);
            this.gb_editor.Controls.Add(this.tb_name);
            this.gb_editor.Controls.Add(this.cb_enabled);
            this.gb_editor.Controls.Add(this.l_eventSource);
            this.gb_editor.Controls.Add(this.cb_eventSource);
            this.gb_editor.Controls.Add(this.l_description);
            this.gb_editor.Controls.Add(this.p_params);
            this.gb_editor.Controls.Add(this.l_macroTitle);
            this.gb_editor.Controls.Add(this.l_macro);
            this.gb_editor.Controls.Add(this.b_macro);
            this.gb_editor.Controls.Add(this.b_save);
            this.gb_editor.Controls.Add(this.b_cancelEdit);
            // 
            // l_name
            // 
            this.l_name.Location = new System.Drawing.Point(8, 20);
            this.l_name.Size = new System.Drawing.Size(70, 13);
            this.l_name.Text = "Name:";
            this.l_name.AutoSize = true;
            this.l_name.Name = "l_name";
            this.l_name.TabIndex = 6;
            // 
            // tb_name
            // 
            this.tb_name.Location = new System.Drawing.Point(80, 17);
            this.tb_name.Size = new System.Drawing.Size(240, 20);
            this.tb_name.Name = "tb_name";
            this.tb_name.TabIndex = 7;
            // 
            // cb_enabled
            // 
            this.cb_enabled.Location = new System.Drawing.Point(80, 43);
            this.cb_enabled.Size = new System.Drawing.Size(70, 17);
            this.cb_enabled.Text = "Enabled";
            this.cb_enabled.AutoSize = true;
            this.cb_enabled.Name = "cb_enabled";
            this.cb_enabled.TabIndex = 8;
            // 
            // l_eventSource
            // 
            this.l_eventSource.Location = new System.Drawing.Point(8, 70);
            this.l_eventSource.Size = new System.Drawing.Size(70, 13);
            this.l_eventSource.Text = "Event source:";
            this.l_eventSource.AutoSize = true;
            this.l_eventSource.Name = "l_eventSource";
            this.l_eventSource.TabIndex = 9;
            // 
            // cb_eventSource
            // 
            this.cb_eventSource.Location = new System.Drawing.Point(80, 67);
            this.cb_eventSource.Size = new System.Drawing.Size(240, 21);
            this.cb_eventSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_eventSource.SelectedIndexChanged += new System.EventHandler(this.cb_eventSource_SelectedIndexChanged);
            this.cb_eventSource.Name = "cb_eventSource";
            this.cb_eventSource.TabIndex = 10;
            // 
            // l_description
            // 
            this.l_description.Location = new System.Drawing.Point(8, 94);
            this.l_description.Size = new System.Drawing.Size(312, 30);
            this.l_description.Name = "l_description";
            this.l_description.TabIndex = 11;
            // 
            // p_params
            // 
            this.p_params.Location = new System.Drawing.Point(8, 128);
            this.p_params.Size = new System.Drawing.Size(314, 190);
            this.p_params.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.p_params.AutoScroll = true;
            this.p_params.Name = "p_params";
            this.p_params.TabIndex = 12;
            // 
            // l_macroTitle
            // 
            this.l_macroTitle.Location = new System.Drawing.Point(8, 331);
            this.l_macroTitle.Size = new System.Drawing.Size(70, 13);
            this.l_macroTitle.Text = "Command:";
            this.l_macroTitle.AutoSize = true;
            this.l_macroTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.l_macroTitle.Name = "l_macroTitle";
            this.l_macroTitle.TabIndex = 13;
            // 
            // l_macro
            // 
            this.l_macro.Location = new System.Drawing.Point(80, 331);
            this.l_macro.Size = new System.Drawing.Size(160, 13);
            this.l_macro.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.l_macro.Name = "l_macro";
            this.l_macro.TabIndex = 14;
            // 
            // b_macro
            // 
            this.b_macro.Location = new System.Drawing.Point(245, 326);
            this.b_macro.Size = new System.Drawing.Size(75, 23);
            this.b_macro.Text = "Edit ...";
            this.b_macro.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.b_macro.Click += new System.EventHandler(this.b_macro_Click);
            this.b_macro.UseVisualStyleBackColor = true;
            this.b_macro.Name = "b_macro";
            this.b_macro.TabIndex = 15;
            // 
            // b_save
            // 
            this.b_save.Location = new System.Drawing.Point(164, 384);
            this.b_save.Size = new System.Drawing.Size(75, 23);
            this.b_save.Text = "Save";
            this.b_save.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.b_save.Click += new System.EventHandler(this.b_save_Click);
            this.b_save.UseVisualStyleBackColor = true;
            this.b_save.Name = "b_save";
            this.b_save.TabIndex = 16;
            // 
            // b_cancelEdit
            // 
            this.b_cancelEdit.Location = new System.Drawing.Point(245, 384);
            this.b_cancelEdit.Size = new System.Drawing.Size(75, 23);
            this.b_cancelEdit.Text = "Cancel";
            this.b_cancelEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.b_cancelEdit.Click += new System.EventHandler(this.b_cancelEdit_Click);
            this.b_cancelEdit.UseVisualStyleBackColor = true;
            this.b_cancelEdit.Name = "b_cancelEdit";
            this.b_cancelEdit.TabIndex = 17;
            // 
            // col_Enabled
            // 
            this.col_Enabled.HeaderText = "Enabled";
            this.col_Enabled.Name = "col_Enabled";
            this.col_Enabled.ReadOnly = true;
            this.col_Enabled.Width = 55;
            // 
            // col_Name
            // 
            this.col_Name.HeaderText = "Name";
            this.col_Name.Name = "col_Name";
            this.col_Name.ReadOnly = true;
            this.col_Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            // 
            // col_EventSource
            // 
            this.col_EventSource.HeaderText = "Event source";
            this.col_EventSource.Name = "col_EventSource";
            this.col_EventSource.ReadOnly = true;
            this.col_EventSource.Width = 110;
            // 
            // col_Command
            // 
            this.col_Command.HeaderText = "Command";
            this.col_Command.Name = "col_Command";
            this.col_Command.ReadOnly = true;
            this.col_Command.Width = 110;
            // 
            // Taskmanager_Window
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 435);
            this.Controls.Add(this.dgv_tasks);
            this.Controls.Add(this.b_add);
            this.Controls.Add(this.b_edit);
            this.Controls.Add(this.b_remove);
            this.Controls.Add(this.b_close);
            this.Controls.Add(this.gb_editor);
            this.MinimumSize = new System.Drawing.Size(700, 400);
            this.Name = "Taskmanager_Window";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TeltaVo - Task manager";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Taskmanager_Window_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_tasks)).EndInit();
            this.gb_editor.ResumeLayout(false);
            this.gb_editor.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgv_tasks;
        private System.Windows.Forms.Button b_add;
        private System.Windows.Forms.Button b_edit;
        private System.Windows.Forms.Button b_remove;
        private System.Windows.Forms.Button b_close;
        private System.Windows.Forms.GroupBox gb_editor;
        private System.Windows.Forms.Label l_name;
        private System.Windows.Forms.TextBox tb_name;
        private System.Windows.Forms.CheckBox cb_enabled;
        private System.Windows.Forms.Label l_eventSource;
        private System.Windows.Forms.ComboBox cb_eventSource;
        private System.Windows.Forms.Label l_description;
        private System.Windows.Forms.Panel p_params;
        private System.Windows.Forms.Label l_macroTitle;
        private System.Windows.Forms.Label l_macro;
        private System.Windows.Forms.Button b_macro;
        private System.Windows.Forms.Button b_save;
        private System.Windows.Forms.Button b_cancelEdit;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_Enabled;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_EventSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Command;
    }
}
