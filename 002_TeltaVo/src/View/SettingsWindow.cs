using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.View
{
    /// <summary>
    /// All settings: the general pages and the option page of every loaded plugin. The pages edit the
    /// current settings in place; closing the window saves them.
    /// </summary>
    public partial class SettingsWindow : Form
    {
        private Dictionary<string, Func<SettingsGUI>> _pages = new Dictionary<string, Func<SettingsGUI>>();
        private Dictionary<string, SettingsGUI> _createdPages = new Dictionary<string, SettingsGUI>();

        public SettingsWindow() : this(null) { }

        public SettingsWindow(string pageName)
        {
            InitializeComponent();
            MainSettings settings = MainSettings.getCurrent();
            _pages.Add("Player Settings", () => new PlayerSettings_GUI(settings.WindowSettings));
            _pages.Add("Buffering Settings", () => new BufferingSettings_Gui(settings.BufferingSettings));
            _pages.Add("Download Settings", () => new DownloadSettings_GUI(settings.DownloadSettings));
            _pages.Add("URL Resolver", () => new ResolverSettings_GUI(settings.ResolverSettings));
            _pages.Add("Search Settings", () => new SearchSettings_GUI(settings.SearchSettings));
            _pages.Add("Connection Settings", () => new ConnectionSettings_GUI(settings.ConnectionSettings));
            foreach (Plugin plugin in PluginFactory.getInstance().LoadedPlugins.OrderBy(p => p.Name))
            {
                Plugin p = plugin;
                if (p.Settings != null && p.Settings.GetType().GetMethod("getOptionsGUI").DeclaringType != typeof(PluginSettings) && !_pages.ContainsKey(p.Name))
                    _pages.Add(p.Name, () =>
                    {
                        SettingsGUI gui = p.Settings.getOptionsGUI();
                        if (gui != null)
                            gui.Settings = p.Settings;
                        return gui;
                    });
            }
            lb_pages.Items.AddRange(_pages.Keys.ToArray());
            int index = pageName == null ? -1 : lb_pages.Items.IndexOf(pageName);
            lb_pages.SelectedIndex = index >= 0 ? index : 0;
        }

        private void lb_pages_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = lb_pages.SelectedItem as string;
            if (name == null)
                return;
            SettingsGUI page;
            if (!_createdPages.TryGetValue(name, out page))
            {
                try
                {
                    page = _pages[name]();
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "Error while opening settings page " + name + ": " + ex.Message);
                }
                if (page == null)
                    return;
                page.Dock = DockStyle.Fill;
                _createdPages.Add(name, page);
            }
            p_page.Controls.Clear();
            p_page.Controls.Add(page);
            l_heading.Text = name;
        }

        private void b_close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SettingsWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            MainSettings.getCurrent().saveSettings();
        }
    }
}
