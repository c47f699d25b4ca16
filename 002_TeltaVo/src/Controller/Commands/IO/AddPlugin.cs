namespace TeltaVo.Controller.Commands.IO
{
    using LansaRio;
    using TeltaVo.Controller;
    using System;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Installs a plugin file by copying it into the plugin folder; it is only loaded after a
    /// restart.
    /// </summary>
    public class AddPlugin : ICommand
    {
        /// <summary>
        /// The path of the file to add as plugin
        /// </summary>
        public string PluginPath { get; set; }

        public string Name
        {
            get
            {
                return "AddPlugin";
            }
        }

        /// <param name="pluginPath">the path to the file that should be added as new plugin</param>
        public AddPlugin(string pluginPath)
        {
            this.PluginPath = pluginPath;
        }

        /// <summary>
        /// Copies the given .dll to the pluginfolder and asks the user to restart TeltaVo
        /// 
        /// NOT CHECKING if dll is actually dll of a plugin and not just any library
        /// 
        /// </summary>
        public void execute()
        {
            String fileName = Path.GetFileName(this.PluginPath);

            //just copy to plugin folder
            File.Copy(PluginPath, Path.Combine(PluginFactory.PluginPath, fileName), true);

            if (MessageBox.Show("To use the added plugin, TeltaVo needs to restart.\nDo you want to restart TeltaVo now?", "Restart TeltaVo?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                TeltaVo.Program.restart();

        }

    }
}
