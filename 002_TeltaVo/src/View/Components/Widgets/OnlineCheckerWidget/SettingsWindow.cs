/*
 * A settings dialog for an online-checker widget. The constructor loads an object obtained through
 * getJSONCopy into the controls while ignoreChange blocks the change handlers. After that, every
 * control event funnels into setValues, which rewrites Result from all controls at once. Callers
 * read Result, and use UrlChanged and InformstatusChanged to compare against the URL and
 * notification mode captured at construction. The notification mode is not kept in Result;
 * InformStatus reads it from the selected combo item's Tag.
 */
namespace TeltaVo.View.Components.Widgets.OnlineCheckerWidget
{
    using LansaRio.Serialization;
    using TeltaVo.Model;
    using TeltaVo.Plugins.EventSources;
    using TeltaVo.View.Controls;
    using System;
    using System.Linq;
    using System.Windows.Forms;

    public class SettingsWindow : Form
    {
        public OnlineCheckerWidget.OnlineCheckerWidgetSettings Result { get; set; }
        public string InitialUrl { get; private set; }
        /// <summary>
        /// setValues stores null for a blank URL box, so an initial empty string followed by typing
        /// and clearing the box counts as changed.
        /// </summary>
        public bool UrlChanged { get { return InitialUrl != Result.URL; } }

        public bool InformstatusChanged { get { return InitialInformStatus != InformStatus; } }
        public StreamOnlineChecker.InformOnChange InitialInformStatus { get; private set; }
        /// <summary>
        /// Requires an item to be selected. The constructor's switch selects one for each of the
        /// four enum values.
        /// </summary>
        public StreamOnlineChecker.InformOnChange InformStatus { get { return (StreamOnlineChecker.InformOnChange)(ecb_informstatus.SelectedItem as ComboboxItem).Tag; } }

        /// <summary>
        /// Without this guard, setting tb_Name.Text during construction would run setValues while
        /// tb_URL is still empty, overwriting Result.URL with null before it is loaded.
        /// </summary>
        private bool ignoreChange;

        private System.ComponentModel.IContainer components;
        private Button b_ok;
        private Button b_cancel;
        private Label l_Name;
        private Label label1;
        private Label label2;
        private NumericUpDown nud_Seconds;
        private TextBox tb_URL;
        private TextBox tb_Name;
        private ToolTip toolTip1;
        private Label label3;
        private ComboBox cb_PlayerProfile;
        private Label label4;
        private QualityFinder qualityFinder;
        private EnhancedCombobox ecb_informstatus;
        private Label label5;

        /// <summary>
        /// Result stays null here; only the other constructor fills it.
        /// </summary>
        public SettingsWindow()
        {
            InitializeComponent();
        }

        public SettingsWindow(OnlineCheckerWidget.OnlineCheckerWidgetSettings settings)
        {
            InitializeComponent();
            this.Result = settings.getJSONCopy<OnlineCheckerWidget.OnlineCheckerWidgetSettings>();

            ignoreChange = true;
            tb_Name.Text = Result.Name;
            nud_Seconds.Value = Result.SecondsBetweenChecks;
            tb_URL.Text = Result.URL;
            InitialUrl = Result.URL;

            // Item 0 is the "default" string and the profiles follow it, so the profile at list
            // index i sits at combo index i+1.
            var profiles = MainSettings.getCurrent().PlayerProfiles;
            cb_PlayerProfile.Items.Add("default");
            cb_PlayerProfile.SelectedIndex = 0;
            cb_PlayerProfile.Items.AddRange(profiles.ToArray());

            var profileNames = profiles.Select(pp => pp.ToString());
            if (Result.PlayerProfile != null)
            {
                // Example: profiles [A, B] and a stored name "B" give index 1, so combo index 2 is
                // selected. A stored name that matches no profile is cleared to null, which means
                // the default.
                var index = profileNames.ToList().IndexOf(Result.PlayerProfile);
                if (index >= 0)
                {
                    cb_PlayerProfile.SelectedIndex = index + 1;
                }
                else
                {
                    this.Result.PlayerProfile = null;
                }
            }

            qualityFinder.URL = Result.URL;
            qualityFinder.QualityName = Result.Quality;

            ecb_informstatus.AddItems(new System.Collections.Generic.List<ComboboxItem>()
            {
                new ComboboxItem("Never", "Won't notify about stream changes", false, (object)StreamOnlineChecker.InformOnChange.Never),
                new ComboboxItem("Stream goes online", "Show a notification when the stream goes online.<br>Not on status changes like changing stream title.", false, (object)StreamOnlineChecker.InformOnChange.GoingOnline),
                new ComboboxItem("Status change", "Show a notification upon change in the sream.<br>This can be change of title or other metadata.", false, (object)StreamOnlineChecker.InformOnChange.StatusChange),
                new ComboboxItem("Stream goes offline", "Show a notification when the stream goes offline.<br>Not on status changes like changing stream title.", false, (object)StreamOnlineChecker.InformOnChange.GoingOffline),
            });
            // The initial mode comes from StreamOnlineChecker for this URL, not from Result. Each
            // case selects the position at which that value was added above.
            InitialInformStatus = StreamOnlineChecker.GetStatusForUrl(Result.URL);
            switch (InitialInformStatus)
            {
                case StreamOnlineChecker.InformOnChange.Never:
                    ecb_informstatus.SelectedIndex = 0;
                    break;
                case StreamOnlineChecker.InformOnChange.GoingOnline:
                    ecb_informstatus.SelectedIndex = 1;
                    break;
                case StreamOnlineChecker.InformOnChange.StatusChange:
                    ecb_informstatus.SelectedIndex = 2;
                    break;
                case StreamOnlineChecker.InformOnChange.GoingOffline:
                    ecb_informstatus.SelectedIndex = 3;
                    break;
            }

            ignoreChange = false;
        }

        private void tb_Name_TextChanged(object sender, EventArgs e)
        {
            setValues();
        }

        /// <summary>
        /// The quality picker is disabled while the URL is blank.
        /// </summary>
        private void tb_URL_TextChanged(object sender, EventArgs e)
        {
            setValues();
            qualityFinder.Enabled = !String.IsNullOrWhiteSpace(tb_URL.Text);
        }

        private void nud_Seconds_ValueChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_PlayerProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void qualityFinder_QualityChanged(object sender, QualityFinder.QualityChanged_EventArgs _args)
        {
            setValues();
        }

        private void cb_checkOnline_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void cb_checkStatus_CheckedChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void ecb_informstatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            setValues();
        }

        private void SettingsWindow_Shown(object sender, EventArgs e)
        {
            tb_URL.Select();
        }

        /// <summary>
        /// Enter clicks ok, whose DialogResult is OK, so the dialog closes accepting the edits.
        /// </summary>
        private void tb_URL_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                b_ok.PerformClick();
            }
        }

        /// <summary>
        /// Every field is rebuilt on each call, so it doesn't matter which control triggered it.
        /// The "default" entry is a plain string, so the PlayerProfile cast yields null and the
        /// stored profile becomes null.
        /// </summary>
        private void setValues()
        {
            if (ignoreChange) { return; }
            Result.Name = tb_Name.Text;
            Result.SecondsBetweenChecks = (int)nud_Seconds.Value;
            Result.URL = String.IsNullOrWhiteSpace(tb_URL.Text) ? null : tb_URL.Text;
            qualityFinder.URL = Result.URL;

            var profile = cb_PlayerProfile.SelectedItem as PlayerProfile;
            if (profile != null)
            {
                Result.PlayerProfile = profile.ToString();
            }
            else
            {
                Result.PlayerProfile = null;
            }

            Result.Quality = qualityFinder.QualityName;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The seconds box is limited to 60 through 86400 and starts at 60. StartPosition is
        /// Manual, so the caller is expected to set Location before showing the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsWindow));
            this.b_ok = new Button();
            this.b_cancel = new Button();
            this.l_Name = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.nud_Seconds = new NumericUpDown();
            this.tb_URL = new TextBox();
            this.tb_Name = new TextBox();
            this.label3 = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.cb_PlayerProfile = new ComboBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.ecb_informstatus = new EnhancedCombobox();
            this.qualityFinder = new QualityFinder();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Seconds)).BeginInit();
            this.SuspendLayout();
            // 
            // b_ok
            // 
            this.b_ok.DialogResult = DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(12, 183);
            this.b_ok.Name = "b_ok";
            this.b_ok.Size = new System.Drawing.Size(75, 23);
            this.b_ok.TabIndex = 0;
            this.b_ok.Text = "ok";
            this.b_ok.UseVisualStyleBackColor = true;
            // 
            // b_cancel
            // 
            this.b_cancel.DialogResult = DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(180, 183);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 1;
            this.b_cancel.Text = "cancel";
            this.b_cancel.UseVisualStyleBackColor = true;
            // 
            // l_Name
            // 
            this.l_Name.AutoSize = true;
            this.l_Name.Location = new System.Drawing.Point(12, 9);
            this.l_Name.Name = "l_Name";
            this.l_Name.Size = new System.Drawing.Size(38, 13);
            this.l_Name.TabIndex = 2;
            this.l_Name.Text = "Name:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "URL:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(143, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Seconds between checking:";
            // 
            // nud_Seconds
            // 
            this.nud_Seconds.Location = new System.Drawing.Point(161, 58);
            this.nud_Seconds.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.nud_Seconds.Minimum = new decimal(new int[] { 60, 0, 0, 0 });
            this.nud_Seconds.Name = "nud_Seconds";
            this.nud_Seconds.Size = new System.Drawing.Size(94, 20);
            this.nud_Seconds.TabIndex = 5;
            this.toolTip1.SetToolTip(this.nud_Seconds, "The minimum time between checking.\r\nTo low values might cost unnecessary\r\nbandwidth, high values lead to outdated\r\nresults.");
            this.nud_Seconds.Value = new decimal(new int[] { 60, 0, 0, 0 });
            this.nud_Seconds.ValueChanged += new EventHandler(this.nud_Seconds_ValueChanged);
            // 
            // tb_URL
            // 
            this.tb_URL.Location = new System.Drawing.Point(59, 32);
            this.tb_URL.Name = "tb_URL";
            this.tb_URL.Size = new System.Drawing.Size(196, 20);
            this.tb_URL.TabIndex = 6;
            this.toolTip1.SetToolTip(this.tb_URL, "URL leading to the stream to check");
            this.tb_URL.TextChanged += new EventHandler(this.tb_URL_TextChanged);
            this.tb_URL.KeyDown += new KeyEventHandler(this.tb_URL_KeyDown);
            // 
            // tb_Name
            // 
            this.tb_Name.Location = new System.Drawing.Point(59, 6);
            this.tb_Name.Name = "tb_Name";
            this.tb_Name.Size = new System.Drawing.Size(196, 20);
            this.tb_Name.TabIndex = 7;
            this.toolTip1.SetToolTip(this.tb_Name, "Name of the stream to check");
            this.tb_Name.TextChanged += new EventHandler(this.tb_Name_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 86);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Player profile:";
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 25000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // cb_PlayerProfile
            // 
            this.cb_PlayerProfile.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_PlayerProfile.FormattingEnabled = true;
            this.cb_PlayerProfile.Location = new System.Drawing.Point(89, 83);
            this.cb_PlayerProfile.Name = "cb_PlayerProfile";
            this.cb_PlayerProfile.Size = new System.Drawing.Size(166, 21);
            this.cb_PlayerProfile.TabIndex = 9;
            this.cb_PlayerProfile.SelectedIndexChanged += new EventHandler(this.cb_PlayerProfile_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 113);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Quality:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 150);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(66, 13);
            this.label5.TabIndex = 30;
            this.label5.Text = "Notify when:";
            // 
            // ecb_informstatus
            // 
            this.ecb_informstatus.DrawMode = DrawMode.OwnerDrawVariable;
            this.ecb_informstatus.DropDownHeight = 100;
            this.ecb_informstatus.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ecb_informstatus.FormattingEnabled = true;
            this.ecb_informstatus.IntegralHeight = false;
            this.ecb_informstatus.Location = new System.Drawing.Point(91, 147);
            this.ecb_informstatus.Name = "ecb_informstatus";
            this.ecb_informstatus.Size = new System.Drawing.Size(164, 21);
            this.ecb_informstatus.TabIndex = 29;
            this.ecb_informstatus.SelectedIndexChanged += new EventHandler(this.ecb_informstatus_SelectedIndexChanged);
            // 
            // qualityFinder
            // 
            this.qualityFinder.Location = new System.Drawing.Point(65, 110);
            this.qualityFinder.Name = "qualityFinder";
            this.qualityFinder.QualityName = null;
            this.qualityFinder.Size = new System.Drawing.Size(190, 21);
            this.qualityFinder.TabIndex = 28;
            this.qualityFinder.URL = null;
            this.qualityFinder.QualityChanged += new QualityFinder.QualityChangedDelegate(this.qualityFinder_QualityChanged);
            // 
            // SettingsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(265, 216);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.ecb_informstatus);
            this.Controls.Add(this.qualityFinder);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cb_PlayerProfile);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tb_Name);
            this.Controls.Add(this.tb_URL);
            this.Controls.Add(this.nud_Seconds);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.l_Name);
            this.Controls.Add(this.b_cancel);
            this.Controls.Add(this.b_ok);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsWindow";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Online Checker Settings";
            this.TopMost = true;
            this.Shown += new EventHandler(this.SettingsWindow_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.nud_Seconds)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
