// Stand-in for the modified HTML renderer (TheArtOfDev.HtmlRenderer fork and HTMLRendererCore, source not here): no CSS/layout engine,
// it shows the text and images of the HTML with each <a href> as a clickable link, written from its callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HTMLRendererCore;
using TheArtOfDev.HtmlRenderer.Adapters;
using TheArtOfDev.HtmlRenderer.Core;
using TheArtOfDev.HtmlRenderer.Core.Entities;
using TheArtOfDev.HtmlRenderer.WinForms.Adapters;

namespace HTMLRendererCore
{
    public class HTML_Element
    {
        public string Href { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
    }
}

namespace TheArtOfDev.HtmlRenderer.Adapters
{
    public abstract class RImage : IDisposable
    {
        public abstract void Dispose();
    }
}

namespace TheArtOfDev.HtmlRenderer.Core
{
    public class CssData { }

    public class ResourceServerUpdatedEventArgs : EventArgs { }

    public interface IResourceServer
    {
        string Html { get; set; }
        event EventHandler<ResourceServerUpdatedEventArgs> Updated;
        RImage GetImage(string href, Dictionary<string, string> attributes);
    }

    public class DefaultResourceServer : IResourceServer
    {
        private string html;
        public CssData CssData { get; set; }
        public string Html { get { return html; } set { html = value; Updated?.Invoke(this, new ResourceServerUpdatedEventArgs()); } }
        public event EventHandler<ResourceServerUpdatedEventArgs> Updated;
        public RImage GetImage(string href, Dictionary<string, string> attributes) { return null; }
    }
}

namespace TheArtOfDev.HtmlRenderer.Core.Entities
{
    public class HtmlLinkClickedEventArgs : EventArgs
    {
        public HtmlLinkClickedEventArgs(string link, Dictionary<string, string> attributes, MouseButtons mouseButton)
        {
            Link = link;
            Attributes = attributes;
            MouseButton = mouseButton;
        }

        public string Link { get; }
        public Dictionary<string, string> Attributes { get; }
        public MouseButtons MouseButton { get; }
        public bool Handled { get; set; }
    }
}

namespace TheArtOfDev.HtmlRenderer.WinForms.Adapters
{
    public class ImageAdapter : RImage
    {
        public ImageAdapter(Image image) { Image = image; }
        public Image Image { get; }
        public double Width { get { return Image.Width; } }
        public override void Dispose() { Image.Dispose(); }
    }

    public class WinFormsAdapter
    {
        public static WinFormsAdapter Instance { get; } = new WinFormsAdapter();

        public RImage ConvertImage(Image image) { return image == null ? null : new ImageAdapter(image); }

        public RImage ImageFromStream(Stream stream)
        {
            using (var img = Image.FromStream(stream)) return new ImageAdapter(new Bitmap(img));
        }
    }
}

namespace TheArtOfDev.HtmlRenderer.WinForms
{
    /// <summary>Reads HTML into runs of text, images and breaks, and lays them out in lines.</summary>
    internal class HtmlDoc
    {
        internal class Run { public string Text; public Dictionary<string, string> Img; public HTML_Element Link; public bool Bold, Break; public string[] Ids; }
        internal class Box { public RectangleF R; public Run Run; public string Text; public Image Image; }

        private static readonly HashSet<string> blocks = new HashSet<string> { "p", "div", "tr", "table", "li", "ul", "ol", "h1", "h2", "h3", "h4", "h5", "h6" };
        private static readonly HashSet<string> voids = new HashSet<string> { "br", "img", "hr", "meta", "link", "input" };
        private static readonly HashSet<string> hidden = new HashSet<string> { "head", "style", "script", "title" };

        private const TextFormatFlags Flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix;
        public List<Run> Runs = new List<Run>();
        public List<Box> Boxes = new List<Box>();
        public float Height, Width;

        public static Dictionary<string, string> attributes(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(s, @"([\w:-]+)\s*(?:=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?"))
                d[m.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value);
            return d;
        }

        public void Parse(string html)
        {
            Runs = new List<Run>();
            var stack = new List<KeyValuePair<string, string>>();
            string[] ids = new string[0];
            HTML_Element link = null;
            bool linkContent = false;
            Action<bool> brk = hard => { if (hard || (Runs.Count > 0 && !Runs[Runs.Count - 1].Break)) Runs.Add(new Run { Break = true, Ids = ids }); };
            foreach (Match m in Regex.Matches(html ?? "", @"<!--.*?-->|<(/?)([a-zA-Z][\w-]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline)) {
                bool bold = stack.Any(t => t.Key == "b" || t.Key == "strong" || t.Key.StartsWith("h") && t.Key.Length == 2);
                if (stack.Any(t => hidden.Contains(t.Key)) && !(m.Groups[1].Value == "/" && hidden.Contains(m.Groups[2].Value.ToLowerInvariant())))
                    continue;
                if (!m.Groups[2].Success) {
                    if (m.Value.StartsWith("<!--")) continue;
                    var text = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
                    if (text.Trim().Length > 0 && link != null) linkContent = true;
                    Runs.Add(new Run { Text = text, Link = link, Bold = bold, Ids = ids });
                    continue;
                }
                string name = m.Groups[2].Value.ToLowerInvariant();
                if (m.Groups[1].Value == "/") {
                    int i = stack.FindLastIndex(t => t.Key == name);
                    if (i < 0) continue;
                    stack.RemoveRange(i, stack.Count - i);
                    ids = stack.Where(t => t.Value != null).Select(t => t.Value).ToArray();
                    if (name == "a" && link != null) {
                        if (!linkContent) Runs.Add(new Run { Text = link.Href, Link = link, Bold = bold, Ids = ids });
                        link = null;
                    }
                    if (blocks.Contains(name)) brk(false);
                    continue;
                }
                var attrs = attributes(m.Groups[3].Value.TrimEnd('/'));
                if (blocks.Contains(name)) brk(false);
                if (name == "br") brk(true);
                if (name == "td" || name == "th") Runs.Add(new Run { Text = " ", Ids = ids });
                if (name == "img") {
                    string alt;
                    attrs.TryGetValue("alt", out alt);
                    if (link != null) linkContent = true;
                    Runs.Add(new Run { Img = attrs, Text = alt ?? link?.Href, Link = link, Ids = ids });
                }
                if (name == "a" && attrs.ContainsKey("href")) {
                    link = new HTML_Element { Href = attrs["href"], Attributes = attrs };
                    linkContent = false;
                }
                if (voids.Contains(name) || m.Groups[3].Value.EndsWith("/")) continue;
                string id;
                attrs.TryGetValue("id", out id);
                stack.Add(new KeyValuePair<string, string>(name, string.IsNullOrEmpty(id) ? null : id));
                if (id != null) ids = stack.Where(t => t.Value != null).Select(t => t.Value).ToArray();
            }
        }

        public static string ToPlain(string html)
        {
            var d = new HtmlDoc();
            d.Parse(html);
            return string.Concat(d.Runs.Select(r => r.Break ? "\n" : r.Text)).Trim();
        }

        private static FontStyle style(Run r) { return (r.Bold ? FontStyle.Bold : FontStyle.Regular) | (r.Link != null ? FontStyle.Underline : FontStyle.Regular); }

        public void Layout(int width, Font font, IResourceServer server)
        {
            Boxes = new List<Box>();
            float x = 0, y = 0, lh = 0;
            Width = 0;
            Action newLine = () => { y += lh > 0 ? lh : font.Height; x = 0; lh = 0; };
            Action<Box, SizeF> place = (b, s) => {
                if (x > 0 && x + s.Width > width) newLine();
                b.R = new RectangleF(x, y, s.Width, s.Height);
                x += s.Width;
                lh = Math.Max(lh, s.Height);
                Width = Math.Max(Width, x);
                Boxes.Add(b);
            };
            foreach (var r in Runs) {
                if (r.Break) { newLine(); continue; }
                if (r.Img != null) {
                    string src;
                    r.Img.TryGetValue("src", out src);
                    var img = src == null || server == null ? null : server.GetImage(src, r.Img) as ImageAdapter;
                    if (img != null) { place(new Box { Run = r, Image = img.Image }, img.Image.Size); continue; }
                }
                if (string.IsNullOrEmpty(r.Text)) continue;
                var f = style(r) == FontStyle.Regular ? font : new Font(font, style(r));
                var space = TextRenderer.MeasureText("a a", f, Size.Empty, Flags).Width - TextRenderer.MeasureText("aa", f, Size.Empty, Flags).Width;
                foreach (var word in Regex.Split(r.Text, "( )")) {
                    if (word == " ") { if (x > 0) x += space; }
                    else if (word.Length > 0) place(new Box { Run = r, Text = word }, TextRenderer.MeasureText(word, f, Size.Empty, Flags));
                }
                if (f != font) f.Dispose();
            }
            if (x > 0) newLine();
            Height = y;
        }

        public RectangleF? GetRectangle(string id)
        {
            RectangleF? res = null;
            foreach (var b in Boxes.Where(b => b.Run.Ids.Contains(id)))
                res = res == null ? b.R : RectangleF.Union(res.Value, b.R);
            return res;
        }

        public HTML_Element HitTest(Point p)
        {
            var b = Boxes.FirstOrDefault(x => x.Run.Link != null && x.R.Contains(p));
            return b?.Run.Link;
        }

        public void Paint(Graphics g, Point offset, Font font, Color fore)
        {
            foreach (var b in Boxes) {
                var p = new Point((int)b.R.X + offset.X, (int)b.R.Y + offset.Y);
                if (b.Image != null) { g.DrawImage(b.Image, p.X, p.Y, b.R.Width, b.R.Height); continue; }
                using (var f = new Font(font, style(b.Run)))
                    TextRenderer.DrawText(g, b.Text, f, p, b.Run.Link != null ? Color.RoyalBlue : fore, Flags);
            }
        }
    }

    public class HtmlPanel : ScrollableControl
    {
        private readonly HtmlDoc doc = new HtmlDoc();
        private IResourceServer server;
        private HTML_Element hovered;
        private const int M = 3;

        public HtmlPanel()
        {
            AutoScroll = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public string BaseStylesheet { get; set; }
        public bool IsSelectionEnabled { get; set; }
        public bool IsContextMenuEnabled { get; set; }
        public event EventHandler LoadComplete;
        public event EventHandler<HtmlLinkClickedEventArgs> LinkClicked;
        public event EventHandler<HTML_Element> LinkHovered;

        public IResourceServer ResourceServer {
            get { return server; }
            set {
                if (server != null) server.Updated -= server_Updated;
                server = value;
                if (server != null) server.Updated += server_Updated;
                render();
            }
        }

        public override string Text {
            get { return server != null ? server.Html ?? "" : base.Text; }
            set {
                base.Text = value;
                if (server != null) server.Html = value;
                else render();
            }
        }

        public RectangleF? GetElementRectangle(string elementId) { return doc.GetRectangle(elementId); }

        private void server_Updated(object sender, ResourceServerUpdatedEventArgs e)
        {
            if (!InvokeRequired) render();
            else if (IsHandleCreated) BeginInvoke(new Action(render));
        }

        private void render()
        {
            doc.Parse(Text);
            relayout();
            LoadComplete?.Invoke(this, EventArgs.Empty);
        }

        private void relayout()
        {
            doc.Layout(Math.Max(ClientSize.Width - 2 * M - (AutoScroll ? SystemInformation.VerticalScrollBarWidth : 0), 1), Font, server);
            if (AutoScroll) AutoScrollMinSize = new Size(0, (int)doc.Height + 2 * M);
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            relayout();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            relayout();
        }

        private Point toDoc(Point p) { return new Point(p.X - AutoScrollPosition.X - M, p.Y - AutoScrollPosition.Y - M); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            doc.Paint(e.Graphics, new Point(AutoScrollPosition.X + M, AutoScrollPosition.Y + M), Font, ForeColor);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var link = doc.HitTest(toDoc(e.Location));
            Cursor = link != null ? Cursors.Hand : Cursors.Default;
            if (link != hovered) {
                hovered = link;
                LinkHovered?.Invoke(this, link);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (hovered != null) {
                hovered = null;
                LinkHovered?.Invoke(this, null);
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var link = doc.HitTest(toDoc(e.Location));
            if (link != null) LinkClicked?.Invoke(this, new HtmlLinkClickedEventArgs(link.Href, link.Attributes, e.Button));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && server != null) server.Updated -= server_Updated;
            base.Dispose(disposing);
        }
    }

    public class HtmlLabel : HtmlPanel
    {
        public HtmlLabel() { AutoScroll = false; }
    }

    public class HtmlToolTip : ToolTip
    {
        public Size MaximumSize { get; set; }
        public string TooltipCssClass { get; set; }
        public IResourceServer ResourceServer { get; set; }

        public new void Show(string html, IWin32Window window, int x, int y) { base.Show(HtmlDoc.ToPlain(html), window, x, y); }
    }
}
