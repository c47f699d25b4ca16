/*
 * Path input made of a hint-capable textbox and a "..." label that acts as a browse button.
 * Clicking the label opens a file dialog, a folder dialog, or a small menu offering both,
 * depending on SelectionType. The chosen path is written to Text, which forwards to the inner
 * textbox, whose TextChanged raises PathChanged. The panel height is capped at 24 pixels, and the
 * textbox is resized on every size change to leave room for the label.
 */
using LansaRio;
using TeltaVo.Model;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaVo.View.Components
{
    public class PathSelectionTextbox : Panel
    {
        /// <summary>
        /// Width kept free for the label, and also the maximum panel height in SetBoundsCore.
        /// </summary>
        private const int BUTTON_WIDTH = 24;
        private PlaceholderTextbox _textbox;
        private Label _label;
        private bool _darkmode = false;

        public TypeOfSelection SelectionType { get; set; }
        /// <summary>
        /// True after a folder is picked and false after a file; typed text does not change it.
        /// </summary>
        public bool PathSelected { get; private set; }

        public PlaceholderTextbox Textbox { get { return _textbox; } }

        public Label ButtonLabel { get { return _label; } }

        /// <summary>
        /// Both branches set the panel border to none. The textbox border is forced to none after
        /// its own UseDarkmode setter runs, since that setter would otherwise give it a single or
        /// 3D border.
        /// </summary>
        public bool UseDarkmode
        {
            get { return _darkmode; }
            set
            {
                if (value)
                {
                    BorderStyle = BorderStyle.None;
                    ForeColor = WindowSettings.ForegroundColor_Dark;
                    BackColor = WindowSettings.BackgroundColorButton_Dark;
                    _textbox.UseDarkmode = true;
                }
                else
                {
                    BorderStyle = BorderStyle.None;
                    ForeColor = SystemColors.ControlText;
                    BackColor = SystemColors.Window;
                    _textbox.UseDarkmode = false;
                }
                _textbox.BorderStyle = BorderStyle.None;
                _darkmode = value;
            }
        }

        /// <summary>
        /// Reads and writes the inner textbox, so assigning it also raises PathChanged through the
        /// textbox's TextChanged.
        /// </summary>
        public override string Text
        {
            get
            {
                return _textbox.Text;
            }
            set
            {
                _textbox.Text = value;
            }
        }

        public event EventHandler<string> PathChanged;

        /// <summary>
        /// The textbox ends up undocked at (0, 4), and OnSizeChanged sets its size. Outside Mono
        /// the label docks right; under Mono, OnSizeChanged places it by hand instead.
        /// </summary>
        public PathSelectionTextbox()
        {
            _textbox = new PlaceholderTextbox();
            _textbox.Name = "text";
            _textbox.Dock = DockStyle.Left;
            _textbox.BorderStyle = BorderStyle.None;
            _textbox.Dock = DockStyle.None;
            _textbox.Location = new Point(0, 4);
            _label = new Label();
            _label.Text = "...";
            _label.Cursor = Cursors.Hand;
            if (!LansaRio.Common.RunningInMono)
                _label.Dock = DockStyle.Right;
            _label.BorderStyle = BorderStyle.FixedSingle;
            _label.Width = 22;
            Controls.Add(_textbox);
            Controls.Add(_label);
            _textbox.TextChanged += _textbox_TextChanged;
            _label.Click += _label_Click;
            SelectionType = TypeOfSelection.Both;
        }

        public enum TypeOfSelection
        {
            OnlyFiles,
            OnlyDirectories,
            Both
        }

        /// <summary>
        /// Single-type selections open their dialog directly. Both shows a file/directory menu
        /// below the label, aligned to its right edge and drawn in the current dark mode.
        /// </summary>
        private void _label_Click(object sender, EventArgs e)
        {
            if (SelectionType == TypeOfSelection.OnlyDirectories)
            {
                selectDirectory();
                return;
            }
            if (SelectionType == TypeOfSelection.OnlyFiles)
            {
                selectFile();
                return;
            }
            ContextMenuStrip ctm = new ContextMenuStrip();
            ToolStripMenuItemEx menuItem_selectfile = new ToolStripMenuItemEx("file", null, (s, eve) =>
            {
                selectFile();
            });
            ToolStripMenuItemEx menuItem_selectdirectory = new ToolStripMenuItemEx("directory", null, (s, eve) =>
            {
                selectDirectory();
            });
            ctm.Renderer = new CustomMenuItemRender(UseDarkmode);
            ctm.Items.Add(menuItem_selectfile);
            ctm.Items.Add(menuItem_selectdirectory);
            ctm.Show(_label, new System.Drawing.Point(_label.Width, _label.Height),ToolStripDropDownDirection.BelowLeft);
        }

        private void _textbox_TextChanged(object sender, EventArgs e)
        {
            if (PathChanged != null)
                PathChanged(this, _textbox.Text);
        }

        public void Select(int start, int length)
        {
            _textbox.Select(start, length);
        }

        /// <summary>
        /// Heights above 24 are clamped: a request for 30 becomes 24, while 20 is kept.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height > BUTTON_WIDTH ? BUTTON_WIDTH : height, specified);
        }

        /// <summary>
        /// The textbox fills the width minus the label space, e.g. 200 - 24 = 176.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            _textbox.Height = Height;
            _textbox.Width = Width - BUTTON_WIDTH;
            if (LansaRio.Common.RunningInMono)
                _label.Location = new Point(_textbox.Width + 2, 0);
        }

        /// <summary>
        /// Uses a save dialog, so the name of a file that does not exist yet can be chosen.
        /// </summary>
        private void selectFile()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                PathSelected = false;
                Text = sfd.FileName;
            }
        }

        private void selectDirectory()
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                PathSelected = true;
                string result = fbd.SelectedPath;
                // A trailing separator marks the result as a directory: "C:\Temp" becomes
                // "C:\Temp\", and on Linux "/tmp" becomes "/tmp/".
                if (LansaRio.Common.RunningOnLinux)
                {
                    result += "/";
                }
                else
                    result += "\\";
                Text = result;
            }
        }
    }
}
