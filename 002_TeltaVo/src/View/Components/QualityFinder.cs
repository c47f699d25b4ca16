using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    /// <summary>
    /// Editable quality name with a button that resolves URL and lists its qualities.
    /// </summary>
    public partial class QualityFinder : UserControl
    {
        public delegate void QualityChangedDelegate(object sender, QualityChanged_EventArgs e);

        public class QualityChanged_EventArgs : EventArgs { }

        public event QualityChangedDelegate QualityChanged;

        private string _url;
        public string URL
        {
            get { return _url; }
            set
            {
                _url = value;
                b_find.Enabled = !String.IsNullOrWhiteSpace(value);
            }
        }

        public string QualityName
        {
            get { return String.IsNullOrWhiteSpace(cb_quality.Text) ? null : cb_quality.Text; }
            set { cb_quality.Text = value ?? ""; }
        }

        public QualityFinder()
        {
            InitializeComponent();
        }

        private void cb_quality_TextChanged(object sender, EventArgs e)
        {
            if (QualityChanged != null)
                QualityChanged(this, new QualityChanged_EventArgs());
        }

        private void b_find_Click(object sender, EventArgs e)
        {
            string url = URL;
            b_find.Enabled = false;
            Task.Run(() =>
            {
                List<string> names = new List<string>();
                try
                {
                    Playlist pl = ResolverManager.ResolvingTask.ResolveURL(url);
                    if (pl != null && pl.Entries.Count > 0)
                        names = pl.Entries[0].StreamInformation.AvailableQualityNames;
                }
                catch (Exception ex)
                {
                    MainController.writeDebug(this, "Error while finding qualities of " + url + ": " + ex.Message);
                }
                if (!IsHandleCreated)
                    return;
                BeginInvoke(new Action(() =>
                {
                    string current = cb_quality.Text;
                    cb_quality.Items.Clear();
                    cb_quality.Items.AddRange(new object[] { "best", "worst" });
                    foreach (string name in names)
                        cb_quality.Items.Add(name);
                    cb_quality.Text = current;
                    b_find.Enabled = true;
                    if (names.Count > 0)
                        cb_quality.DroppedDown = true;
                }));
            });
        }
    }
}
