/*
 * A base settings control exposes an overridable Settings object and an InitializeComponent hook
 * that its constructor calls. The generic subclass builds a PropertyGrid in that hook and shows
 * any settings object in it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public class SettingsGUI : UserControl
    {
        public virtual Object Settings { get; set; }
        public SettingsGUI() { InitializeComponent(); }

        protected virtual void InitializeComponent()
        {
        }
    }



    public class SettingsGUI_Generic : SettingsGUI
    {
        private PropertyGrid pg_settings;

        public override object Settings
        {
            get { return pg_settings.SelectedObject; }
            set
            {
                // The value is kept in the field as well so it can be applied to the grid again
                // later; the getter reads from the grid.
                settings = value;
                if (initialized)
                    pg_settings.SelectedObject = value;
            }
        }

        protected override void InitializeComponent()
        {
            pg_settings = new PropertyGrid();
            this.SuspendLayout();
            pg_settings.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            pg_settings.Dock = DockStyle.Fill;
            pg_settings.Location = new System.Drawing.Point(0, 0);
            pg_settings.Name = "pg_settings";
            pg_settings.Size = new System.Drawing.Size(367, 238);
            pg_settings.TabIndex = 5;
            pg_settings.ToolbarVisible = false;
            this.Controls.Add(pg_settings);
            this.Name = "SettingsGUI_Generic";
            this.Size = new System.Drawing.Size(367, 238);
            this.ResumeLayout(false);
            initialized = true;
        }

        /// <summary>
        /// Field initializers run before the base constructor, which calls the override above, so
        /// this flag is already true when the constructor body runs.
        /// </summary>
        private bool initialized = false;
        private Object settings;
        public SettingsGUI_Generic(){}

        private void SettingsGUI_Generic_VisibleChanged(object sender, EventArgs e)
        {
            // Puts the stored object back into the grid whenever visibility changes.
            this.Settings = settings;
        }
    }
}
