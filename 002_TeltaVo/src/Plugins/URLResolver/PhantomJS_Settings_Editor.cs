using TeltaVo.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Shows and edits a PhantomJS resolver script and runs it with a test url.
    /// </summary>
    public partial class PhantomJS_Settings_Editor : Form
    {
        private PhantomJS_Script currentScript;
        public PhantomJS_Script CurrentScript
        {
            get { return currentScript; }
            set
            {
                currentScript = value;
                Text = "PhantomJS script - " + value.getFilenameOnly();
                tb_Script.Text = File.ReadAllText(value.Filename);
            }
        }

        public Dictionary<string, string> ParameterValues { get; set; }

        public PhantomJS_Settings_Editor()
        {
            InitializeComponent();
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            File.WriteAllText(currentScript.Filename, tb_Script.Text);
            ((PhantomJS_Resolver_Settings)PluginFactory.getInstance().getPluginInstance(PhantomJS_Resolver.PluginName).Settings).getAvailableScripts(true);
        }

        private void b_Test_Click(object sender, EventArgs e)
        {
            string url = tb_Url.Text;
            b_Test.Enabled = false;
            tb_Result.Text = "running...";
            Task.Run(() =>
            {
                string result;
                try
                {
                    var resolver = (PhantomJS_Resolver)PluginFactory.getInstance().getPluginInstance(PhantomJS_Resolver.PluginName);
                    result = resolver.executeScript(currentScript, url, ParameterValues);
                }
                catch (Exception ex)
                {
                    result = "Error: " + ex.Message;
                }
                BeginInvoke(new Action(() =>
                {
                    tb_Result.Text = result.Replace("\n", Environment.NewLine);
                    b_Test.Enabled = true;
                }));
            });
        }
    }
}
