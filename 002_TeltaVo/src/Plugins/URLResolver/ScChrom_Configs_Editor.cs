using TeltaVo.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Shows and edits a ScChrom resolver config and runs it with a test url.
    /// </summary>
    public partial class ScChrom_Configs_Editor : Form
    {
        private ScChromResolver_Script currentScript;
        public ScChromResolver_Script CurrentScript
        {
            get { return currentScript; }
            set
            {
                currentScript = value;
                Text = "ScChrom config - " + value.getFilenameOnly();
                tb_Script.Text = File.ReadAllText(value.Filename);
            }
        }

        public Dictionary<string, string> ParameterValues { get; set; }

        public ScChrom_Configs_Editor()
        {
            InitializeComponent();
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            File.WriteAllText(currentScript.Filename, tb_Script.Text);
            ScChrom_Resolver.GetRunningInstance().CRSettings.getAvailableScripts(true);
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
                    var parameter = new Dictionary<string, Dictionary<string, string>> { { currentScript.getFilenameOnly(), ParameterValues } };
                    result = ScChrom_Resolver.GetRunningInstance().executeScChromScript(currentScript.Filename, url,
                        ScChrom_Resolver.GetFormattedParameters(currentScript, parameter), false);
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
