using System;

namespace TeltaVo.View.Components.DataGridViewCells
{
    /// <summary>
    /// Editing control of DirectorySelectionCell: a path box that only picks directories and raises TextChanged on every path change.
    /// </summary>
    class DirectorySelectionCellControl : FileOrDirectorySelectionCellControl
    {
        public DirectorySelectionCellControl()
        {
            SelectionType = TypeOfSelection.OnlyDirectories;
            PathChanged += (s, path) =>
            {
                EditingControlValueChanged = true;
                if (EditingControlDataGridView != null) EditingControlDataGridView.NotifyCurrentCellDirty(true);
                OnTextChanged(EventArgs.Empty);
            };
        }
    }
}
