using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TeltaVo.Controller;
using TeltaVo.Model;
using System.Drawing;
using System.Drawing.Design;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;

namespace TeltaVo.View.Components.DataGridViewCells
{
    /// <summary>
    /// DataGridView cell for selecting a file or directory.
    /// </summary>
    public class FileOrDirectorySelectionCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileOrDirectorySelectionCell"/> class.
        /// </summary>
        public FileOrDirectorySelectionCell() : base()
        {
            // The cell starts with no value, so a new cell shows blank rather than an empty
            // string.
            this.Value = null;
        }


        DataGridViewTextBoxEditingControl _editingControl;
        
        
        /// <summary>
        /// Initializes the editing control.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="initialFormattedValue">The initial formatted value.</param>
        /// <param name="dataGridViewCellStyle">The data grid view cell style.</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            
            // The grid may host either this cell's own editing control or the shared plain text
            // editing control, depending on which editing type it created; the two paths set up
            // editing differently.
            var _ctl = this.DataGridView.EditingControl as FileOrDirectorySelectionCellControl;
            if (_ctl == null)
            {
                var _tb = this.DataGridView.EditingControl as DataGridViewTextBoxEditingControl;
                if (_tb != null)
                {
                    // With the plain text box, the path picker is attached once the box gains
                    // focus, because only then is it in place inside the cell.
                    _tb.Enter += GenericCtrl_GotFocus;
                }
                
                // The plain text box path ends here; the text and change wiring below apply only
                // to the dedicated control.
                return;
            }
            // A null or whitespace-only value is shown as no text at all, so blanks never reach
            // the control as spaces.
            if(this.Value == null || (this.Value is string && string.IsNullOrWhiteSpace((string) this.Value)))
                _ctl.Text = null;
            else
                _ctl.Text = this.Value.ToString();

            // Each picked path is written straight into the cell value, so the choice is kept even
            // if the edit ends without a commit.
            _ctl.PathChanged += Ctl_PathChanged;
        }

        /// <summary>
        /// Writes the picked path of the dedicated control into the cell value.
        /// </summary>
        private void Ctl_PathChanged(object sender, string e)
        {
            FileOrDirectorySelectionCellControl ctl = (FileOrDirectorySelectionCellControl) sender;
            this.Value = ctl.Text;
        }

        /// <summary>
        /// Detaches the editing control and unhooks this cell from the shared control.
        /// </summary>
        public override void DetachEditingControl()
        {
            var ctl = this.DataGridView == null ? null : this.DataGridView.EditingControl as FileOrDirectorySelectionCellControl;
            if (ctl != null)
                ctl.PathChanged -= Ctl_PathChanged;
            base.DetachEditingControl();
        }

        /// <summary>
        /// Places a path picker over the plain text editing box and keeps the box text, the picker
        /// text and the cell value in step.
        /// </summary>
        void GenericCtrl_GotFocus(object sender, EventArgs e)
        {
            _editingControl = sender as DataGridViewTextBoxEditingControl;
            
            PathSelectionTextbox ctl = new PathSelectionTextbox();
            _editingControl.Controls.Add(ctl);
            // The cast assumes the value is a string or null, which matches the string value type
            // declared below.
            ctl.Text = (string)Value;
            
            ctl.PathChanged += delegate (object s, string eve)
            {
                PathSelectionTextbox ctle = (PathSelectionTextbox)s;
                this.Value = ctle.Text;
                // The text box is updated as well as the cell value, so that committing the edit
                // does not overwrite the picked path with stale text.
                _editingControl.Text = ctle.Text;
            };

            // Under Mono the picker's default spacing does not fit inside the cell, so padding and
            // margins are cleared and the controls are pulled to the top left corner.
            if (LansaRio.Common.RunningInMono)
            {
                ctl.Padding = Padding.Empty;
                ctl.Margin = Padding.Empty;
                ctl.Textbox.Margin = Padding.Empty;
                ctl.Textbox.Location = new Point(0,0);
                ctl.Location = new Point(0, 0);
                // The text box is narrowed by 10 pixels and the button moved left by the same 10
                // pixels, so the button stays inside the cell.
                ctl.Textbox.Width -= 10;
                ctl.ButtonLabel.Location = new Point(ctl.ButtonLabel.Location.X - 10, 0);
                ctl.ButtonLabel.Padding = Padding.Empty;
                ctl.ButtonLabel.Margin = Padding.Empty;
            }
        }
        
        /// <summary>
        /// Gets the type of the cell edit.
        /// </summary>
        /// <value>
        /// The type of the cell edit.
        /// </value>
        public override System.Type EditType
        {
            get
            {
                return typeof(FileOrDirectorySelectionCellControl);
            }
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        /// <value>
        /// The type of the value.
        /// </value>
        public override System.Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Gets the default new row value.
        /// </summary>
        /// <value>
        /// The default new row value.
        /// </value>
        public override object DefaultNewRowValue
        {
            get
            {
                return null;
            }
        }
    }
}
