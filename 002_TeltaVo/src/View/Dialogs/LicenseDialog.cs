using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using TeltaVo.Controller;

namespace TeltaVo.View.Dialogs
{
    /// <summary>
    /// Shows the given licence and activates a licence key through LicenseManagment.
    /// </summary>
    public partial class LicenseDialog : Form
    {
        private License _usedLicense;

        public License UsedLicense
        {
            get { return _usedLicense; }
            set
            {
                _usedLicense = value;
                tb_license.Text = value == null ? "" : value.easyToReadStringVersion().Replace("\n", Environment.NewLine);
            }
        }

        public LicenseDialog()
        {
            InitializeComponent();
        }

        private async void b_activate_Click(object sender, EventArgs e)
        {
            string key = tb_key.Text.Trim();
            if (key.Length == 0) return;
            b_activate.Enabled = false;
            UseWaitCursor = true;
            bool activated = false;
            string error = null;
            try { activated = await Task.Run(() => MainController.licenseManagment.ActivateLicenseKey(key)); }
            catch (Exception ex) { error = ex.Message; }
            UseWaitCursor = false;
            b_activate.Enabled = true;
            if (activated)
            {
                UsedLicense = MainController.licenseManagment.ActiveLicense;
                MessageBox.Show(this, "The license key was activated.", "License");
            }
            else
            {
                MessageBox.Show(this, "The license key could not be activated." + (error == null ? "" : "\n" + error), "License");
            }
        }
    }
}
