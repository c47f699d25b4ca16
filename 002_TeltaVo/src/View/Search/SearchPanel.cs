/*
 * A search box control that raises SearchIssued with the box text on Enter or a button click, and
 * SearchCanceled on Escape before clearing the box. Key events from both the text box and the
 * panel go through handleKey. Dropped text replaces the box content and is then selected.
 * UseDarkmode switches the colors of the panel, the text box and the button together.
 */
using TeltaVo.Model;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.View.Search {
    public partial class SearchPanel : UserControl {
        private bool _usingDarkmode = false;
        public event EventHandler<String> SearchIssued;
        public event EventHandler SearchCanceled;
        /// <summary>
        /// Forwards to the inner text box, so setting Text and reading it back both work on the box
        /// content.
        /// </summary>
        public override String Text { get { return placeholderTextbox1.Text; } set { placeholderTextbox1.Text = value; } }
        public bool UseDarkmode {
            get { return _usingDarkmode; }
            set {
                if(value) {
                    this.BackColor = WindowSettings.BackgroundColor_Dark;
                    this.ForeColor = WindowSettings.ForegroundColor_Dark;
                    placeholderTextbox1.BackColor = WindowSettings.BackgroundColor_Dark;
                    placeholderTextbox1.ForeColor = WindowSettings.ForegroundColor_Dark;
                    placeholderTextbox1.BorderStyle = BorderStyle.FixedSingle;
                } else {
                    this.BackColor = SystemColors.Control;
                    this.ForeColor = SystemColors.ControlText;
                    placeholderTextbox1.BackColor = SystemColors.Window;
                    placeholderTextbox1.ForeColor = SystemColors.WindowText;
                    placeholderTextbox1.BorderStyle = BorderStyle.Fixed3D;

                }
                b_search.UseDarkmode = value;
                _usingDarkmode = value;
            }
        }
        public SearchPanel() {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base Select so that focus goes to the text box instead of the panel.
        /// </summary>
        public new void Select() {
            placeholderTextbox1.Focus();
        }

        public void MarkText() {
            placeholderTextbox1.SelectionStart = 0;
            placeholderTextbox1.SelectionLength = placeholderTextbox1.Text.Length;
        }

        /// <summary>
        /// Enter and Escape are marked handled with key press suppressed, so the text box does not
        /// process them further. Every other key passes through untouched.
        /// </summary>
        private void handleKey(KeyEventArgs e) {
            if(e.KeyCode == Keys.Enter) {
                if(SearchIssued != null)
                    SearchIssued.Invoke(this, placeholderTextbox1.Text);
                e.Handled = true;
                e.SuppressKeyPress = true;
                // Selecting all the text after a search means the next typed query replaces it.
                placeholderTextbox1.Select();
                placeholderTextbox1.SelectionStart = 0;
                placeholderTextbox1.SelectionLength = placeholderTextbox1.Text.Length;
                return;
            }
            if(e.KeyCode == Keys.Escape) {
                // Raised before the text is cleared, so handlers can still read the old Text.
                if(SearchCanceled != null)
                    SearchCanceled.Invoke(this, null);
                placeholderTextbox1.Text = "";
                e.Handled = true;
                e.SuppressKeyPress = true;


                return;
            }
        }

        private void b_search_Click(object sender, EventArgs e) {
            if(SearchIssued != null)
                SearchIssued.Invoke(this, placeholderTextbox1.Text);
        }

        private void placeholderTextbox1_KeyDown(object sender, KeyEventArgs e) {
            handleKey(e);
        }

        private void SearchPanel_KeyDown(object sender, KeyEventArgs e) {
            handleKey(e);
        }

        /// <summary>
        /// Only plain text is accepted. Other drag data leaves the effect unset, and the drop is
        /// refused.
        /// </summary>
        private void SearchPanel_DragEnter(object sender, DragEventArgs e) {
            if(e.Data.GetDataPresent(DataFormats.Text))
                e.Effect = DragDropEffects.Copy;
        }

        private void SearchPanel_DragDrop(object sender, DragEventArgs e) {
            if(e.Data.GetFormats().Contains(DataFormats.Text)) {
                this.Text = e.Data.GetData(DataFormats.Text).ToString();
                MarkText();
            }
        }
    }
}
