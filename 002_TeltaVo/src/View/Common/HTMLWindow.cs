using HTMLRendererCore;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TheArtOfDev.HtmlRenderer.Core.Entities;

namespace TeltaVo.View.Common
{
    /// <summary>
    /// Borderless topmost popup that shows HTML, used for notifications, stream infos and dropdowns.
    /// </summary>
    public partial class HTMLWindow : Form
    {
        public enum OpeningAnimation { None, ExpandFromTop, ExpandFromBottom }

        public event EventHandler<HTML_Element> LinkHovered;

        public OpeningAnimation OpenAnimation { get; set; }
        public bool ShrinkToContentHorizontally { get; set; }
        public bool CloseOnMouseDown { get; set; }
        public string CssClass { get; set; }

        private HTTPResourceServer _rserver;
        public HTTPResourceServer RessourceServer
        {
            get { return _rserver; }
            set
            {
                _rserver = value;
                htmlPanel.ResourceServer = value;
            }
        }

        /// <summary>
        /// Every tag with attributes gets an id, so the attributes under the cursor can be found by position.
        /// </summary>
        public string HTMLText
        {
            get { return _rserver.Html; }
            set
            {
                _elementAttributes.Clear();
                _rserver.Html = Regex.Replace(value ?? "", @"<([a-zA-Z]\w*)(\s[^>]*?)(/?)>", m =>
                {
                    string id = "htmlwindow_" + _elementAttributes.Count;
                    var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (Match a in Regex.Matches(m.Groups[2].Value, @"([\w:-]+)\s*=\s*(?:""([^""]*)""|'([^']*)')"))
                        attributes[a.Groups[1].Value] = a.Groups[2].Value + a.Groups[3].Value;
                    if (attributes.ContainsKey("id"))
                    {
                        _elementAttributes[attributes["id"]] = attributes;
                        return m.Value;
                    }
                    _elementAttributes[id] = attributes;
                    return "<" + m.Groups[1].Value + " id=\"" + id + "\"" + m.Groups[2].Value + m.Groups[3].Value + ">";
                });
            }
        }

        private Dictionary<string, Dictionary<string, string>> _elementAttributes = new Dictionary<string, Dictionary<string, string>>();
        private Action<string> _linkClicked;
        private bool _linkWasClicked;
        private Rectangle _targetBounds;

        public HTMLWindow(Control parent, HTTPResourceServer rserver, string cssClass = null, OpeningAnimation openAnimation = OpeningAnimation.None)
        {
            InitializeComponent();
            ShrinkToContentHorizontally = true;
            RessourceServer = rserver;
            CssClass = cssClass;
            OpenAnimation = openAnimation;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Shows the html at location (its top left corner, or its bottom right corner if locationIsBottomRight), at most maxSize big.
        /// linkClicked gets the href of a clicked link, or "" for a click beside links.
        /// </summary>
        public void Show(IWin32Window owner, Point location, string html, Size maxSize, bool locationIsBottomRight = false, object tag = null, Action<string> linkClicked = null)
        {
            _linkClicked = linkClicked;
            Tag = tag;
            int width = maxSize.Width;
            if (ShrinkToContentHorizontally)
                width = Math.Min(width, TextRenderer.MeasureText(Regex.Replace(html ?? "", "<[^>]*>", ""), htmlPanel.Font).Width + 20);
            ClientSize = new Size(width, maxSize.Height);
            HTMLText = String.IsNullOrEmpty(CssClass) ? html : String.Format("<div class=\"{0}\">{1}</div>", CssClass, html);
            int height = Math.Max(1, Math.Min(maxSize.Height, htmlPanel.AutoScrollMinSize.Height + 4));
            Point topLeft = locationIsBottomRight ? new Point(location.X - width, location.Y - height) : location;
            _targetBounds = new Rectangle(topLeft, new Size(width, height));

            if (Visible || OpenAnimation == OpeningAnimation.None)
            {
                Bounds = _targetBounds;
                timer_animation.Stop();
            }
            else
            {
                Bounds = new Rectangle(_targetBounds.X, OpenAnimation == OpeningAnimation.ExpandFromTop ? _targetBounds.Y : _targetBounds.Bottom - 1, width, 1);
                timer_animation.Start();
            }
            if (!Visible)
                base.Show();
        }

        private void timer_animation_Tick(object sender, EventArgs e)
        {
            int height = Math.Min(_targetBounds.Height, Height + Math.Max(10, _targetBounds.Height / 8));
            int top = OpenAnimation == OpeningAnimation.ExpandFromBottom ? _targetBounds.Bottom - height : _targetBounds.Y;
            Bounds = new Rectangle(_targetBounds.X, top, _targetBounds.Width, height);
            if (height >= _targetBounds.Height)
                timer_animation.Stop();
        }

        /// <summary>
        /// Value of the attribute on the innermost element under the cursor that has it, or null.
        /// </summary>
        public string GetAttribValueUnderCursor(string attributeName)
        {
            Point p = htmlPanel.PointToClient(Cursor.Position);
            p.Offset(-htmlPanel.AutoScrollPosition.X - htmlPanel.Padding.Left, -htmlPanel.AutoScrollPosition.Y - htmlPanel.Padding.Top);
            string result = null;
            float smallest = float.MaxValue;
            foreach (var element in _elementAttributes.Where(e => e.Value.ContainsKey(attributeName)))
            {
                RectangleF? r = htmlPanel.GetElementRectangle(element.Key);
                if (r != null && r.Value.Top <= p.Y && p.Y <= r.Value.Bottom && r.Value.Height < smallest)
                {
                    smallest = r.Value.Height;
                    result = element.Value[attributeName];
                }
            }
            return result;
        }

        private void htmlPanel_LinkClicked(object sender, HtmlLinkClickedEventArgs e)
        {
            e.Handled = true;
            _linkWasClicked = true;
            if (_linkClicked != null)
                _linkClicked(e.Link);
        }

        private void htmlPanel_LinkHovered(object sender, HTML_Element e)
        {
            if (LinkHovered != null)
                LinkHovered(this, e);
        }

        private void htmlPanel_MouseDown(object sender, MouseEventArgs e)
        {
            _linkWasClicked = false;
        }

        private void htmlPanel_MouseUp(object sender, MouseEventArgs e)
        {
            BeginInvoke(new Action(() =>
            {
                if (!_linkWasClicked && _linkClicked != null)
                    _linkClicked("");
                if (CloseOnMouseDown)
                    Hide();
            }));
        }
    }
}
