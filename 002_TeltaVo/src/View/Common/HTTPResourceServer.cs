/*
 * Serves HTML, CSS and images to an HTML renderer. Images come from a shared cache guarded by
 * _locker. On a miss, GetImage either downloads on the calling thread (DirectDownload) or stores a
 * loading placeholder and fetches in a background task. When that task finishes, the placeholder
 * is replaced and Updated is raised so the view asks again. Sources are tried in order: a "!"
 * resource id, a data URI, a local absolute path, then a network download. The "size", "style",
 * "text" and "progress" attributes can resize the picture and draw overlays on it.
 */
using LansaRio;
using HtmlAgilityPack;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using TheArtOfDev.HtmlRenderer.Adapters;
using TheArtOfDev.HtmlRenderer.Core;
using TheArtOfDev.HtmlRenderer.WinForms.Adapters;

namespace TeltaVo.View.Common
{
    public class HTTPResourceServer : IResourceServer, IDisposable
    {
        private string _html;
        private CssData _css;
        /// <summary>
        /// Keyed by href exactly as passed to GetImage. A value can be the loading placeholder
        /// while a download is pending, the error image, or null. Every method after construction
        /// touches it only under _locker.
        /// </summary>
        private Dictionary<string, RImage> _imageCache;
        /// <summary>
        /// Holds the dictionary given to the constructor itself, not a copy, so ClearCache also
        /// empties the caller's dictionary. May be null.
        /// </summary>
        public Dictionary<string, CssData> _cssCache;
        RImage _loadingImage;
        RImage _errorImage;
        bool _disposed;

        /// <summary>
        /// When true, GetImage fetches on the caller's thread and returns the result directly.
        /// downloadImage then raises no Updated event.
        /// </summary>
        public bool DirectDownload { get; set; }
        public event EventHandler<ResourceServerUpdatedEventArgs> Updated;
        public event EventHandler Disposed;
        object _locker = new object();
                
        /// <summary>
        /// Copies a manifest resource of the executing assembly into a byte array in 1024-byte
        /// chunks. A Read result of 0 marks the end of the stream.
        /// </summary>
        public static byte[] ReadResource(string resourceName)
        {
            using (Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                byte[] buffer = new byte[1024];
                using (var ms = new MemoryStream())
                {
                    while (true)
                    {
                        int read = st.Read(buffer, 0, buffer.Length);
                        if (read <= 0)
                            return ms.ToArray();
                        ms.Write(buffer, 0, read);
                    }
                }
            }
        }

        /// <summary>
        /// Splits an inline style into lowercased, trimmed property names and untrimmed values. For
        /// example, "width: 120px; height:80px" gives {"width":" 120px", "height":"80px"}. A part
        /// without exactly one colon, such as a url with a scheme, is dropped. A repeated property
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetCSSValues(string cssAttribute)
        {
            var ret = new Dictionary<string, string>();
            foreach (var param in cssAttribute.Split(';'))
            {
                var pAndV = param.Split(':');
                if (pAndV.Length == 2)
                    ret.Add(pAndV[0].Trim().ToLower(), pAndV[1]);
            }
            return ret;
        }

        /// <summary>
        /// Builds the 160x90 placeholder: a half-transparent gray field with three 10-pixel dots at
        /// x = 55, 75 and 95, all at y = 40. The bitmap is wrapped for the renderer through
        /// WinFormsAdapter.
        /// </summary>
        public static RImage GetLoadingImage()
        {
            Bitmap imgBmp = new Bitmap(160, 90);

            using (Graphics g = Graphics.FromImage(imgBmp))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;

                using (var brush = new SolidBrush(Color.FromArgb(125, Color.Gray))) 
                    g.FillRectangle(brush, 0, 0, 160, 90);

                g.FillEllipse(Brushes.White, 55, 40, 10, 10);
                g.FillEllipse(Brushes.LightGray, 75, 40, 10, 10);
                g.FillEllipse(Brushes.DarkGray, 95, 40, 10, 10);
            }

            return WinFormsAdapter.Instance.ConvertImage(imgBmp);
        }

        /// <summary>
        /// Builds the 160x90 error picture: a page outline with a folded top-left corner and a red
        /// cross, centred on the field. With the numbers below, the page spans x 72..88 and y
        /// 33..57, the fold is 7 pixels, and the cross starts at (77, 45).
        /// </summary>
        public static RImage GetErrorImage()
        {
            int width = 160;
            int height = 90;
            Bitmap imgBmp = new Bitmap(width, height);

            using (Graphics g = Graphics.FromImage(imgBmp))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;

                using (var brush = new SolidBrush(Color.FromArgb(125, Color.Gray)))
                    g.FillRectangle(brush, 0, 0, 160, 90);

                int boxWidth = 16;
                int boxHeight = 24;
                int boxUpperY = height / 2 - boxHeight / 2;
                int boxLowerY = height / 2 + boxHeight / 2;
                int boxLeftX = width / 2 - boxWidth / 2;
                int boxRightX = width / 2 + boxWidth / 2;
                int boxNotchSize = 7;

                int crossSize = 7;
                int crossX = width / 2 - boxWidth / 2 + 5;
                int crossY = height / 2 - boxHeight / 2 + 12;

                // Each edge is drawn twice, one pixel apart, which gives lines two pixels thick.
                g.DrawLine(Pens.Black, boxLeftX + boxNotchSize, boxUpperY, boxRightX, boxUpperY);
                g.DrawLine(Pens.Black, boxLeftX + boxNotchSize, boxUpperY - 1, boxRightX, boxUpperY - 1);
                g.DrawLine(Pens.Black, boxRightX, boxUpperY, boxRightX, boxLowerY);
                g.DrawLine(Pens.Black, boxRightX + 1, boxUpperY, boxRightX + 1, boxLowerY);
                g.DrawLine(Pens.Black, boxLeftX, boxLowerY, boxRightX, boxLowerY);
                g.DrawLine(Pens.Black, boxLeftX, boxLowerY - 1, boxRightX, boxLowerY - 1);
                g.DrawLine(Pens.Black, boxLeftX, boxUpperY + boxNotchSize, boxLeftX, boxLowerY);
                g.DrawLine(Pens.Black, boxLeftX - 1, boxUpperY + boxNotchSize, boxLeftX - 1, boxLowerY);

                // These three pairs draw the fold: its bottom and right sides, then the diagonal
                // from (72, 40) to (79, 33).
                g.DrawLine(Pens.Black, boxLeftX, boxUpperY + boxNotchSize, boxLeftX + boxNotchSize, boxUpperY + boxNotchSize);
                g.DrawLine(Pens.Black, boxLeftX, boxUpperY + boxNotchSize - 1, boxLeftX + boxNotchSize, boxUpperY + boxNotchSize - 1);
                g.DrawLine(Pens.Black, boxLeftX + boxNotchSize, boxUpperY, boxLeftX + boxNotchSize, boxUpperY + boxNotchSize);
                g.DrawLine(Pens.Black, boxLeftX + boxNotchSize - 1, boxUpperY, boxLeftX + boxNotchSize - 1, boxUpperY + boxNotchSize);
                g.DrawLine(Pens.Black, boxLeftX, boxUpperY + boxNotchSize, boxLeftX + boxNotchSize, boxUpperY);
                g.DrawLine(Pens.Black, boxLeftX - 1, boxUpperY + boxNotchSize, boxLeftX + boxNotchSize - 1, boxUpperY);

                // The two crossing strokes are also doubled, shifted one pixel to the right.
                g.DrawLine(Pens.Red, crossX, crossY, crossX + crossSize, crossY + crossSize);
                g.DrawLine(Pens.Red, crossX + 1, crossY, crossX + crossSize + 1, crossY + crossSize);
                g.DrawLine(Pens.Red, crossX, crossY + crossSize, crossX + crossSize, crossY);
                g.DrawLine(Pens.Red, crossX + 1, crossY + crossSize, crossX + crossSize + 1, crossY);
            }

            return WinFormsAdapter.Instance.ConvertImage(imgBmp);
        }

        /// <summary>
        /// Converts each System.Drawing image into the cache. Each instance draws its own loading
        /// and error images.
        /// </summary>
        public HTTPResourceServer(Dictionary<string, Image> predefinedImages, Dictionary<string, CssData> cssData = null)
        {
            _imageCache = new Dictionary<string, RImage>();
            foreach (var kvp in predefinedImages)
            {
                _imageCache.Add(kvp.Key, WinFormsAdapter.Instance.ConvertImage(kvp.Value));                
            }
            if (_loadingImage == null)
                _loadingImage = GetLoadingImage();
            if (_errorImage == null)
                _errorImage = GetErrorImage();
            _cssCache = cssData;
        }

        /// <summary>
        /// Uses the caller's dictionary as the cache itself, so later additions, removals and
        /// ClearCache are visible on both sides.
        /// </summary>
        public HTTPResourceServer(Dictionary<string, RImage> predefinedImages, Dictionary<string, CssData> cssData = null)
        {
            _imageCache = predefinedImages;
            if (_loadingImage == null)
                _loadingImage = GetLoadingImage();
            if (_errorImage == null)
                _errorImage = GetErrorImage();
            _cssCache = cssData;
        }

        /// <summary>
        /// Only adds keys that are absent. An existing entry, including a pending placeholder, is
        /// kept and not replaced.
        /// </summary>
        public void addImagesToCache(Dictionary<string, RImage> images)
        {
            lock (_locker)
            {
                foreach (var kvp in images)
                {
                    if (!_imageCache.ContainsKey(kvp.Key))
                        _imageCache.Add(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Returns true if the entry existed. The next GetImage for that href fetches it again.
        /// </summary>
        public bool removeImageFromCache(string imagePath)
        {
            lock (_locker)
            {
                return _imageCache.Remove(imagePath);
            }
        }

        /// <summary>
        /// Handlers run on whichever thread calls this. After a background download, that is a
        /// thread-pool thread, so UI work in a handler must be marshalled. A NullReferenceException
        /// from a handler is caught here; any other exception reaches the caller.
        /// </summary>
        public void raiseUpdate()
        {
            try
            {
                if (Updated != null)
                    Updated(this, new ResourceServerUpdatedEventArgs());
            }
            catch (NullReferenceException) { }
        }

        /// <summary>
        /// The containment check and the placeholder write share one lock. Concurrent GetImage
        /// calls for the same href therefore start only a single download.
        /// </summary>
        private void addToCache(string href, Dictionary<string, string> attributes)
        {
            lock (_locker)
            {
                if (_imageCache.ContainsKey(href))
                    return;
                // The placeholder is stored before the task starts, so the finished picture
                // replaces it and is never overwritten by it.
                _imageCache[href] = _loadingImage;
            }

            // The download runs off the calling thread; downloadImage takes _locker while it
            // touches _imageCache.
            Task.Run(() =>
            {
                try
                {
                    downloadImage(href, attributes);

                }
                catch (Exception)
                {
                    // After disposal, exceptions are swallowed. Otherwise they are rethrown inside
                    // the task, where nothing here observes them. In both cases the placeholder
                    // stays cached and no Updated is raised for that href.
                    if (!_disposed)
                        throw;
                }
            });
        }

        /// <summary>
        /// Resolves href to an image and writes it into the cache. For example, "!logo" loads
        /// resource "logo". For "data:image/png;base64,&lt;payload&gt;", the regex takes everything
        /// after the first comma and base64-decodes it. Local files are read whole, and anything
        /// else goes to LansaRio.Common.downloadData. A resource hit sets ret, so the later
        /// branches are skipped.
        /// </summary>
        private RImage downloadImage(string href, Dictionary<string, string> attributes)
        {
            byte[] imageData = null;
            RImage ret = null;

            if (href.StartsWith("!"))
            {
                var id = href.Substring(1, href.Length - 1);
                var img = (Image)(TeltaVo.Properties.Resources.ResourceManager.GetObject(id));
                ret = WinFormsAdapter.Instance.ConvertImage(img);
                resizeImage(ref ret, attributes);
                addInfoToImage(ret, attributes);
            }

            if (href.StartsWith("data:image"))
            {
                imageData = Convert.FromBase64String(Regex.Match(href, @"data:image/(?<type>.+?),(?<data>.+)").Groups["data"].Value);
            }
            if (ret == null && imageData == null && LansaRio.Common.IsPathValidLocalAbsolutePath(href))
            {
                imageData = File.ReadAllBytes(href);
            }
            if (ret == null && imageData == null)
            {
                imageData = LansaRio.Common.downloadData(href, 2000);
            }

            // Bytes from a data URI, file or download are decoded, resized and annotated in the
            // same way as resource images.
            if (imageData != null)
            {
                using (var mem = new MemoryStream(imageData))
                {
                    ret = WinFormsAdapter.Instance.ImageFromStream(mem);
                    resizeImage(ref ret, attributes);
                    addInfoToImage(ret, attributes);
                }
            }
            // If the href is absent (a direct download, or an entry removed or cleared during the
            // fetch), ret is stored as is, possibly null. If an entry exists, typically the
            // placeholder, it is overwritten, with the error image standing in for a null result.
            lock (_locker)
            if (_imageCache != null)
            {
                if (!_imageCache.ContainsKey(href))
                {
                    _imageCache.Add(href, ret);
                }
                else
                {

                    if (ret == null)
                        ret = _errorImage;
                    _imageCache[href] = ret;
                    
                }
            }
            // In direct mode the caller receives the image as the return value, so no event is
            // needed.
            if (!DirectDownload)
                raiseUpdate();

            return ret;
        }

        /// <summary>
        /// Draws on the underlying bitmap in place, so only ImageAdapter-backed images get
        /// overlays. Anything else is left untouched.
        /// </summary>
        private void addInfoToImage(RImage img, Dictionary<string, string> attributes)
        {
            if (attributes.ContainsKey("text"))
            {
                string text = attributes["text"];
                var nativeRImage = (img as ImageAdapter);
                if (nativeRImage != null)
                {
                    using (var graph = Graphics.FromImage(nativeRImage.Image))
                    using (var font = new Font(SystemFonts.DefaultFont.Name, 12f, FontStyle.Regular, GraphicsUnit.Pixel))
                    using (var brush = new System.Drawing.SolidBrush(Color.FromArgb(180, 60, 60, 60)))
                    {
                        // The label box sits in the bottom-right corner, 5 pixels of padding
                        // across and 2 down. Text measuring 40x15 on a 160x90 image gives a 50x19
                        // box at (110, 71), with the text at (115, 73).
                        Size measure = TextRenderer.MeasureText(graph, text, font);
                        const int spaceX = 5;
                        const int spaceY = 2;
                        int boxWidth = measure.Width + spaceX * 2;
                        int boxHeight = measure.Height + spaceY * 2;
                        int y = nativeRImage.Image.Height - boxHeight;
                        int x = nativeRImage.Image.Width - boxWidth;
                        int textY = y + spaceY;
                        int textX = x + spaceX;
                        
                        graph.FillRectangle(brush, x, y, boxWidth, boxHeight);
                        TextRenderer.DrawText(graph, text, font, new Point(textX, textY), Color.White);
                    }
                }
            }
            if (attributes.ContainsKey("progress"))
            {
                float progressPercent;
                // Only digits and a decimal point are accepted under the invariant culture. "0.25"
                // parses, while "-0.5" or "1e-1" fail and skip the bar entirely.
                if (!float.TryParse(attributes["progress"], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out progressPercent))
                    return;
                if (progressPercent < 0)
                    progressPercent = 0;
                if (progressPercent > 1)
                    progressPercent = 1;
                var nativeRImage = (img as ImageAdapter);
                if (nativeRImage != null)
                {
                    using (var graph = Graphics.FromImage(nativeRImage.Image))
                    using (var font = new Font(SystemFonts.DefaultFont.Name, 12f, FontStyle.Regular, GraphicsUnit.Pixel))
                    {
                        const int spaceX = 3;
                        const int spaceY = 2;
                        const int height = 3;
                        float y = nativeRImage.Image.Height;
                        float progressWidth = 0f;
                        if (progressPercent > 0)
                            progressWidth = (float)nativeRImage.Width * (float)progressPercent;
                        if (progressWidth > 0)
                        {
                            float barTopY = nativeRImage.Image.Height - height;
                            float barBottomY = nativeRImage.Image.Height - spaceY;
                            // A 3-pixel gray strip spans the full width, with a 2-pixel red fill
                            // on its lower part. The height argument is the full image height, so
                            // both fills run to the bottom edge and GDI+ clips the rest.
                            graph.FillRectangle(Brushes.LightGray, 0f, barTopY, (float)nativeRImage.Width, y);
                            graph.FillRectangle(Brushes.Firebrick, 0f, barBottomY, progressWidth, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the size from "size" as "W;H" (for example "120;80"), or else from the style's
        /// width and height. Only the characters passing Char.IsNumber are kept, so " 120px"
        /// becomes 120 and "12.5px" becomes 125. A parse failure or a zero dimension leaves img
        /// unchanged. Otherwise img is replaced with a wrapper around the resized bitmap.
        /// </summary>
        private void resizeImage(ref RImage img, Dictionary<string, string> attributes)
        {
            Size newSize = new Size();
            if (attributes.ContainsKey("size"))
            {
                try
                {
                    var splitted = attributes["size"].Split(';');
                    newSize = new Size(Int32.Parse(splitted[0]), Int32.Parse(splitted[1]));
                }
                catch (Exception)
                {
                    return;
                }
            }
            else if (attributes.ContainsKey("style"))
            {
                try
                {
                    var css = GetCSSValues(attributes["style"]);
                    if (css.ContainsKey("width") && css.ContainsKey("height"))
                    {
                        string wString = new string(css["width"].Where(c => Char.IsNumber(c)).ToArray());
                        string hString = new string(css["height"].Where(c => Char.IsNumber(c)).ToArray());
                        newSize = new Size(Int32.Parse(wString), Int32.Parse(hString));
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
            if (newSize.Height == 0 || newSize.Width == 0)
            {
                return;
            }
            var newBitmap = Tools.ResizeImage((img as ImageAdapter).Image, newSize.Width, newSize.Height, true);
            img = WinFormsAdapter.Instance.ConvertImage(newBitmap);
        }

        #region IResourceServer methods

        public CssData CssData
        {
            get { return _css; }
            // Setting the stylesheet raises Updated so listeners re-render.
            set
            {
                _css = value;
                raiseUpdate();
            }
        }

        public string Html
        {
            get
            {
                return _html;
            }
            // Setting new markup raises Updated in the same way.
            set
            {
                _html = value;
                raiseUpdate();
            }
        }

        /// <summary>
        /// Looks up by href alone; the attributes are not used. Returns null when there is no CSS
        /// cache or no entry.
        /// </summary>
        public CssData GetCssData(string href, Dictionary<string, string> attributes)
        {
            if (_cssCache == null)
                return null;
            CssData cssData = null;
            _cssCache.TryGetValue(href, out cssData);
            return cssData;            
        }

        /// <summary>
        /// "_missingThumb" always gets the placeholder and never touches the cache. Only the lookup
        /// is locked. A download runs outside the lock, and downloadImage relocks for its write.
        /// </summary>
        public RImage GetImage(string href, Dictionary<string, string> attributes)
        {
            if (href == "_missingThumb")
                return _loadingImage;

            RImage img = null;
            bool found;
            lock (_locker)
                found = _imageCache.TryGetValue(href, out img);
            if (found)
            {
                return img;
            }
            else
            {
                if (DirectDownload)
                    return downloadImage(href, attributes);

                addToCache(href, attributes);
                // The caller shows the placeholder until the Updated event prompts a new request,
                // which then finds the finished image.
                return _loadingImage;
            }
        }

        public Task Go(string href)
        {
            return null;
        }

        /// <summary>
        /// Both dictionaries are emptied in place. A download still in flight will find its key
        /// absent and add its result afresh.
        /// </summary>
        public void ClearCache()
        {
            lock (_locker)
            {
                if (_cssCache != null)
                    _cssCache.Clear();
                if (_imageCache != null)
                    _imageCache.Clear();
            }
        }

        public void RealDispose()
        {
        }
        #endregion

        /// <summary>
        /// Only raises Disposed, passing null as the event args. The cached images are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            if (Disposed != null)
                Disposed(this, null);
        }
    }
}
