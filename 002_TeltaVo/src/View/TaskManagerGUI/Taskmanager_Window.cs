using TeltaVo.Controller;
using TeltaVo.Controller.Commands.Tasks;
using TeltaVo.Model;
using TeltaVo.Model.Tasks;
using TeltaVo.View.Components.Settings;
using TeltaVo.View.Macros;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.View.TaskManagerGUI
{
    /// <summary>
    /// Lists all tasks and adds, edits and removes them through the task commands.
    /// </summary>
    public partial class Taskmanager_Window : Form
    {
        private bool _darkmode;
        private TaskWrapper _editedTask;
        private EventTrigger _editTrigger;
        private Macro _editMacro;
        private I_Eventsource_ParamEditor _paramEditor;

        public Taskmanager_Window(bool darkMode)
        {
            InitializeComponent();
            _darkmode = darkMode;
            if (darkMode)
            {
                this.BackColor = WindowSettings.BackgroundColor_Dark;
                this.ForeColor = WindowSettings.ForegroundColor_Dark;
                dgv_tasks.BackgroundColor = WindowSettings.BackgroundColor_Dark;
                dgv_tasks.DefaultCellStyle.BackColor = WindowSettings.BackgroundColor_Dark;
                dgv_tasks.DefaultCellStyle.ForeColor = WindowSettings.ForegroundColor_Dark;
            }
            foreach (EventSourcePlugin es in MainController.getInstance().taskManager.EventSources)
                cb_eventSource.Items.Add(es.Name);
            MainController.getInstance().taskManager.TaskAdded += taskManager_TasksChanged;
            MainController.getInstance().taskManager.TaskRemoved += taskManager_TasksChanged;
            refreshTasks();
        }

        private void taskManager_TasksChanged(object sender, TaskWrapper e)
        {
            if (IsHandleCreated)
                BeginInvoke(new Action(refreshTasks));
        }

        private void refreshTasks()
        {
            dgv_tasks.Rows.Clear();
            foreach (TaskWrapper tw in MainController.getInstance().taskManager.GetAllTasks())
            {
                int index = dgv_tasks.Rows.Add(tw.IsEnabled, tw.Name, tw.Trigger.EventSourceName, tw.AttachedMacro == null ? "" : tw.AttachedMacro.CommandName);
                dgv_tasks.Rows[index].Tag = tw;
            }
        }

        private TaskWrapper getSelectedTask()
        {
            return dgv_tasks.SelectedRows.Count > 0 ? (TaskWrapper)dgv_tasks.SelectedRows[0].Tag : null;
        }

        private void startEditing(TaskWrapper task)
        {
            _editedTask = task;
            _editMacro = task == null ? null : task.AttachedMacro;
            tb_name.Text = task == null ? "New task" : task.Name;
            cb_enabled.Checked = task == null || task.IsEnabled;
            _editTrigger = task == null ? null : new EventTrigger(task.Trigger.EventSourceName, new Dictionary<string, string>(task.Trigger.TriggerParams));
            cb_eventSource.SelectedIndex = -1;
            cb_eventSource.SelectedItem = task == null ? cb_eventSource.Items.Cast<object>().FirstOrDefault() : task.Trigger.EventSourceName;
            showMacro();
            gb_editor.Enabled = true;
        }

        private void stopEditing()
        {
            setParamEditor(null);
            _editedTask = null;
            gb_editor.Enabled = false;
        }

        private void setParamEditor(I_Eventsource_ParamEditor editor)
        {
            if (_paramEditor != null)
            {
                _paramEditor.ResultChanged -= paramEditor_ResultChanged;
                _paramEditor.Removed();
            }
            p_params.Controls.Clear();
            _paramEditor = editor;
            if (editor == null)
                return;
            Control control = (Control)editor;
            control.Dock = DockStyle.Fill;
            p_params.Controls.Add(control);
            editor.UseDarkmode = _darkmode;
            editor.ResultChanged += paramEditor_ResultChanged;
            editor.Added();
        }

        private void paramEditor_ResultChanged(object sender, EventTrigger e)
        {
            _editTrigger = e;
        }

        private void cb_eventSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = cb_eventSource.SelectedItem as string;
            if (name == null)
                return;
            EventSourcePlugin es = MainController.getInstance().taskManager.GetEventSource(name);
            if (_editTrigger == null || _editTrigger.EventSourceName != name)
                _editTrigger = es.GetDefautlTrigger();
            l_description.Text = es.ES_Description;
            I_Eventsource_ParamEditor editor = es.getTriggerEditView();
            if (editor != null)
            {
                editor.EventSourceName = name;
                editor.Result = _editTrigger;
            }
            setParamEditor(editor);
        }

        private void showMacro()
        {
            l_macro.Text = _editMacro == null ? "no command selected" : _editMacro.CommandName;
        }

        private void b_macro_Click(object sender, EventArgs e)
        {
            MacroEditorWindow mew = new MacroEditorWindow(_editMacro) { TopMost = this.TopMost };
            if (mew.ShowDialog(this) != DialogResult.OK)
                return;
            _editMacro = mew.Result;
            showMacro();
        }

        private void b_add_Click(object sender, EventArgs e)
        {
            startEditing(null);
        }

        private void b_edit_Click(object sender, EventArgs e)
        {
            TaskWrapper task = getSelectedTask();
            if (task != null)
                startEditing(task);
        }

        private void dgv_tasks_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                startEditing((TaskWrapper)dgv_tasks.Rows[e.RowIndex].Tag);
        }

        private void b_remove_Click(object sender, EventArgs e)
        {
            TaskWrapper task = getSelectedTask();
            if (task == null || MessageBox.Show(this, "Remove the task '" + task.Name + "'?", "Remove task", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            if (task == _editedTask)
                stopEditing();
            MainController.getInstance().commandQueue.enqueueCommand(new RemoveTask(task, true));
        }

        private void b_save_Click(object sender, EventArgs e)
        {
            if (_editTrigger == null || _editMacro == null || String.IsNullOrWhiteSpace(tb_name.Text))
            {
                MessageBox.Show(this, "Please enter a name and choose an event source and a command.", "Task incomplete");
                return;
            }
            if (_editedTask != null)
                MainController.getInstance().commandQueue.enqueueCommand(new RemoveTask(_editedTask, false));
            MainController.getInstance().commandQueue.enqueueCommand(new AddTask(new TaskWrapper(tb_name.Text, _editTrigger, _editMacro, cb_enabled.Checked), true));
            stopEditing();
        }

        private void b_cancelEdit_Click(object sender, EventArgs e)
        {
            stopEditing();
        }

        private void b_close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Taskmanager_Window_FormClosed(object sender, FormClosedEventArgs e)
        {
            setParamEditor(null);
            MainController.getInstance().taskManager.TaskAdded -= taskManager_TasksChanged;
            MainController.getInstance().taskManager.TaskRemoved -= taskManager_TasksChanged;
        }
    }
}
