/*
 * Lists search plugins in a grid, one row per plugin with an active checkbox and a display name.
 * Clicking a checkbox cell flips that entry's Active flag, and dragging a row moves its entry
 * within SearchProviderSettings. Both actions change the settings list by grid row index, then
 * rebuild the whole grid through refreshValues and select the affected row again. A drag starts
 * only after mouse-down on a row is followed by a left-button move outside a small box around the
 * press point.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public partial class SearchSettings_GUI : SettingsGUI
    {
        /// <summary>
        /// Box of the system drag size centred on the mouse-down point; Rectangle.Empty when the
        /// press was not on a row, which keeps MouseMove from starting a drag.
        /// </summary>
        private Rectangle dragBoxFromMouseDown;
        /// <summary>
        /// Row under the last mouse-down, or -1 when none; this row is handed to DoDragDrop.
        /// </summary>
        private int rowIndexFromMouseDown;
        /// <summary>
        /// Set during the grid rebuild so CellContentClick ignores events raised meanwhile.
        /// </summary>
        private bool _ignoreChange = false;

        public SearchSettings settings { get; private set; }

        public SearchSettings_GUI() : base()
        {
            InitializeComponent();
        }

        public SearchSettings_GUI(SearchSettings searchSettings) : this()
        {
            this.settings = searchSettings;
            refreshValues();
        }

        private void refreshValues()
        {
            this._ignoreChange = true;
            // Rows are rebuilt in the order GetSearchPlugins returns, with each Active value
            // looked up by plugin name.
            this.dgv_SearchPlugins.Rows.Clear();
            foreach (SearchPlugin plugin in MainController.getInstance().searchManager.GetSearchPlugins(true, false))
            {
                SearchSettings.SearchProviderSetting pluginSetting = MainSettings.getCurrent().SearchSettings.getSettingsForSearchProvider(plugin.Name, false);
                this.dgv_SearchPlugins.Rows.Add(pluginSetting.Active, plugin.DisplayName);
            }

            this._ignoreChange = false;
        }

        private void setValues()
        {
            if (this._ignoreChange)
            {
                return;
            }
        }

        private void cb_alwaysOnTop_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void dgv_SearchPlugins_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this._ignoreChange)
            {
                return;
            }

            // Clicks on the column header report RowIndex -1.
            if (e.RowIndex < 0)
            {
                return;
            }

            // Only the checkbox column counts; the grid is read-only, so the flag is flipped in
            // settings and shown by rebuilding.
            if (e.ColumnIndex != 0)
            {
                return;
            }

            // The grid row index is used directly as an index into SearchProviderSettings, so both
            // must be in the same order.
            SearchSettings.SearchProviderSetting pluginSetting = this.settings.SearchProviderSettings[e.RowIndex];
            pluginSetting.Active = !pluginSetting.Active;
            this.refreshValues();
            // The rebuild drops the selection, so the clicked row is selected again.
            this.dgv_SearchPlugins.Rows[e.RowIndex].Selected = true;
        }

        private void dgv_SearchPlugins_MouseDown(object sender, MouseEventArgs e)
        {
            // Get the index of the item the mouse is below.
            rowIndexFromMouseDown = dgv_SearchPlugins.HitTest(e.X, e.Y).RowIndex;
            if (rowIndexFromMouseDown != -1)
            {
                // Remember the point where the mouse down occurred. 
                // The DragSize indicates the size that the mouse can move 
                // before a drag event should be started.                 
                Size dragSize = SystemInformation.DragSize;

                // Create a rectangle using the DragSize, with the mouse position being
                // at the center of the rectangle.
                dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2),
                                                                e.Y - (dragSize.Height / 2)), dragSize);
            }
            else
                // Reset the rectangle if the mouse is not over a row.
                dragBoxFromMouseDown = Rectangle.Empty;
        }

        private void dgv_SearchPlugins_DragDrop(object sender, DragEventArgs e)
        {
            // The drop position arrives in screen coordinates and must be converted to grid
            // coordinates before HitTest.
            Point clientPoint = this.dgv_SearchPlugins.PointToClient(new Point(e.X, e.Y));
            int targetIndex = this.dgv_SearchPlugins.HitTest(clientPoint.X, clientPoint.Y).RowIndex;

            if (e.Effect == DragDropEffects.Move)
            {
                DataGridViewRow row = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
                if (row == null)
                {
                    return;
                }

                int sourceIndex = row.Index;
                SearchSettings.SearchProviderSetting pluginSetting = this.settings.SearchProviderSettings[sourceIndex];
                
                // The target index was taken before removal, so later entries shift down. Example:
                // A,B,C,D with A dropped on row 2 gives B,C,D, then inserting at 2 gives B,C,A,D.
                this.settings.SearchProviderSettings.RemoveAt(sourceIndex);
                // A drop outside any row gives -1, and the entry goes to the end.
                if (targetIndex >= 0)
                {
                    this.settings.SearchProviderSettings.Insert(targetIndex, pluginSetting);
                }
                else
                {
                    this.settings.SearchProviderSettings.Add(pluginSetting);
                }

                this.refreshValues();
                if (targetIndex < 0)
                {
                    // The appended entry is shown as the last row.
                    this.dgv_SearchPlugins.Rows[this.dgv_SearchPlugins.Rows.Count - 1].Selected = true;
                }
                else
                {
                    this.dgv_SearchPlugins.Rows[targetIndex].Selected = true;
                }
            }
        }

        private void dgv_SearchPlugins_DragOver(object sender, DragEventArgs e)
        {
            // Any data dragged over the grid is accepted as a move; data that is not a row becomes
            // null above and is ignored.
            e.Effect = DragDropEffects.Move;
        }

        private void dgv_SearchPlugins_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a drag with the left button held can start a row move.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // If the mouse moves outside the rectangle, start the drag.
                if (dragBoxFromMouseDown != Rectangle.Empty &&
                    !dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    // Proceed with the drag and drop, passing in the row.                    
                    DragDropEffects dropEffect = dgv_SearchPlugins.DoDragDrop(
                        dgv_SearchPlugins.Rows[rowIndexFromMouseDown], DragDropEffects.Move);
                }
            }
        }
    }
}
