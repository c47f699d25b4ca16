/*
 * Static UI helpers for the main window: they build play, clip and playlist context menus that
 * turn clicks into commands on the main controller's command queue or run them at once, and they
 * show a single shared HTML popup near a control. A background watcher hides that popup once the
 * cursor leaves a given rectangle or hideInfoPopup signals the shared event. Dropped files and
 * text are sorted by type or line count and queued for resolving, or sent to a search list when
 * lines are not plain links. Image helpers scale, recolour, invert and render character glyphs,
 * and the rest covers window placement, control or tree-node walks and hex colour strings.
 */
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.IO;
using TeltaVo.Controller.Commands.Resolving;
using TeltaVo.Controller.Tools;
using TeltaVo.Model;
using TeltaVo.Properties;
using TeltaVo.View.Common;
using TeltaVo.View.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using TheArtOfDev.HtmlRenderer.Core;

namespace TeltaVo.View
{
  public static class Tools
  {
    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
    /// <summary>
    /// Win32 values for SetWindowPos: -1 places the window above all non-topmost windows, and 16
    /// keeps it from taking focus.
    /// </summary>
    private const int HWND_TOPMOST = -1;
    private const uint SWP_NOACTIVATE = 16;

    /// <summary>
    /// Used by showAndAutohidePopup as the popup size when the caller passes none.
    /// </summary>
    public static readonly Size DefaultPopupSize = new Size(340, 640);

    /// <summary>
    /// Holds only glyphs drawn without a background colour, keyed by character. A cached Image is
    /// handed out as the same instance to every caller.
    /// </summary>
    public static Dictionary<char, Image> CachedCharImages = new Dictionary<char, Image>();

    /// <summary>
    /// Alpha 0, so the glyph bitmap starts fully transparent.
    /// </summary>
    public static readonly Color TransparentColor = Color.FromArgb(0, Color.White);

    /// <summary>
    /// Draws the character in black on a 16x16 bitmap. The text is offset by (-1, -5) so the
    /// 12-point bold glyph fits the small square.
    /// </summary>
    public static Image getCharImage(char c, Color? backgroundColor = null)
    {
      Image timg = null;
      // A custom background makes the image caller-specific, so only the default transparent
      // variant is cached or served from the cache.
      bool useCache = backgroundColor == null;
      if (backgroundColor == null && CachedCharImages.TryGetValue(c, out timg))
      {
        return timg;
      }


      timg = new Bitmap(16, 16);
      if (backgroundColor == null)
      {
        backgroundColor = TransparentColor;
      }


      using (Graphics graph = Graphics.FromImage(timg))
      {
        graph.Clear(backgroundColor.Value);
        // Single-bit grid-fit rendering gives hard pixel edges with no antialiasing blended into
        // the transparent background.
        graph.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
        using (Font font = new Font("Comic Sans MS", 12, FontStyle.Bold))
        {
          graph.DrawString(c.ToString(), font, Brushes.Black, -1, -5);
        }
      }

      if (useCache)
      {
        CachedCharImages[c] = timg;
      }

      return timg;
    }




    /// <summary>
    /// Both public overloads set exactly one of url or entry, so the private builder's argument
    /// check never fails through them.
    /// </summary>
    public static ToolStripMenuItem[] createPlayerContextMenuItems(string url)
    {
      return Tools.createPlayerContextMenuItems(url, null);
    }
    public static ToolStripMenuItem[] createPlayerContextMenuItems(PlaylistEntry entry)
    {
      return Tools.createPlayerContextMenuItems(null, entry);
    }

    /// <summary>
    /// Pre-order walk: the start node comes first, followed by each child's whole subtree in order.
    /// </summary>
    public static List<TreeNode> GetAllTreenodes(TreeNode start)
    {
      var list = new List<TreeNode>();
      list.Add(start);
      foreach (TreeNode node in start.Nodes)
      {
        list.AddRange(GetAllTreenodes(node));
      }
      return list;
    }

    /// <summary>
    /// Inserts a space once a run of visible characters reaches maxWordLength without a space, so
    /// long words can wrap. Characters from startChar to endChar count as a tag and are skipped.
    /// For example, "abcde" with a limit of 4 becomes "abcd e".
    /// </summary>
    public static string breakText(string text, int maxWordLength, char startChar = '<', char endChar = '>')
    {
      var sb = new StringBuilder(text);
      int pos = 0;
      int lastBreak = 0;
      // int.MaxValue means no tag has been seen yet. While it holds, insideTag is false even when
      // tagEnd is -1.
      int tagStart = int.MaxValue;
      int tagEnd = -1;
      while (pos < sb.Length)
      {
        char ch = sb[pos];
        int current = pos;
        pos++;
        if (ch == startChar)
        {
          tagStart = current;
        }
        if (ch == endChar)
        {
          tagEnd = current;
        }
        // A character is inside a tag when the last startChar comes after the last endChar, or
        // when it is one of the delimiters itself.
        bool insideTag = (tagEnd < tagStart || ch == startChar || ch == endChar) && tagStart != int.MaxValue;
        if (!insideTag)
        {
          // Right after a tag closes, the run count restarts at the tag's end, so tag text never
          // counts toward a word's length.
          if (lastBreak < tagEnd)
          {
            lastBreak = tagEnd;
          }
          else
          {
            if (ch == ' ')
            {
              lastBreak = current;
            }
            if (current - lastBreak >= maxWordLength)
            {
              // The space is inserted before the current character. The extra pos++ steps past
              // that shifted character, which has already been counted.
              sb.Insert(current, ' ');
              lastBreak = current;
              pos++;
            }
          }
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Escapes &lt; and &gt; as entities, so markup is shown as literal text when rendered as HTML.
    /// Null or whitespace-only input gives an empty string.
    /// </summary>
    public static string removeHTMLTags(string html)
    {
      if (string.IsNullOrWhiteSpace(html))
      {
        return "";
      }
      html = html.Replace("<", "&lt;");
      html = html.Replace(">", "&gt;");
      return html;
    }

    /// <summary>
    /// Always adds "play". With a full license it also adds "play in new player" (a default entry
    /// plus one per player profile) and, when more than one player is running, "play in running
    /// player". A playlist entry is played directly; a bare URL is resolved first.
    /// </summary>
    private static ToolStripMenuItem[] createPlayerContextMenuItems(string url, PlaylistEntry entry, bool playSynced = false)
    {
      if (url == null && entry == null)
      {
        throw new ArgumentException("Either an url or an entry has to be provided.");
      }

      var list = new List<ToolStripMenuItem>();

      list.Add(new ToolStripMenuItemEx("play", Resources.Status_Play, delegate (object sender, EventArgs ev)
      {
        if (entry != null)
        {
          MainController.getInstance().commandQueue.enqueueCommand(new PlayStream(entry));
        }
        else
        {
          MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(url, null));
        }
      }));

      if (MainController.licenseManagment.HasFullLicense)
      {
        EventHandler eh = delegate (object sender, EventArgs ev)
        {
          if (entry != null)
          {
            // The clicked sub-item's Text is passed as the profile name, so the "default" item
            // passes the literal string "default".
            MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Player.PlayInNewPlayer(entry, ((ToolStripMenuItem)sender).Text));
          }
          else
          {
            MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(url, ((ToolStripMenuItem)sender).Text, null, true));
          }
        };
        var playInNewPlayerMenuItem = new ToolStripMenuItemEx("play in new player", Resources.icon_playPlus);
        playInNewPlayerMenuItem.DropDownItems.Add("default", null, eh);
        foreach (var profile in MainSettings.getCurrent().PlayerProfiles)
        {
          playInNewPlayerMenuItem.DropDownItems.Add(profile.Name, null, eh);
        }
        list.Add(playInNewPlayerMenuItem);


        var indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
        // With a single player running, the submenu is left out.
        if (indexToPlayer.Count > 1)
        {

          var playInRunningPlayerMenuItem = new ToolStripMenuItemEx("play in running player", Resources.icon_playDirectly);
          foreach (var player in indexToPlayer)
          {
            // The label shows the player's index key, while the handler passes the player object
            // in Value. Each iteration's handler captures its own pair.
            playInRunningPlayerMenuItem.DropDownItems.Add("Player " + player.Key, null, delegate (object sender, EventArgs ev)
            {
              if (entry != null)
              {
                MainController.getInstance().commandQueue.enqueueCommand(new PlayStream(entry, 1, player.Value));
              }
              else
              {
                MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(url, null, null, false, player.Value));
              }
            });

          }
          list.Add(playInRunningPlayerMenuItem);
        }
      }


      return list.ToArray();
    }

    /// <summary>
    /// Returns null when the entry has no stream job or its stream has a fixed length, so callers
    /// must check before adding the item. Given seconds, the clip ends at the buffer segment for
    /// that time; otherwise startIndex stays -1.
    /// </summary>
    public static ToolStripMenuItem getClipMenutItemStrip(PlaylistEntry entry, int? seconds = null, bool hasFullLicense = false)
    {
      if (entry.streamJob == null)
      {
        return null;
      }
      if (entry.StreamInformation.IsFixedLength)
      {
        return null;
      }

      long startIndex = -1;
      ToolStripMenuItem clipMenuItem = null;
      if (seconds == null)
      {
        clipMenuItem = new ToolStripMenuItem("Create clip", Resources.clip);
      }
      else
      {
        clipMenuItem = new ToolStripMenuItem("Create clip till " + seconds, Resources.clip);
        var ts = entry.streamJob.MainStreamBuffer.getSegmentIndex(seconds.Value);
        if (ts != null)
        {
          // If getSegmentIndex finds no segment, startIndex keeps -1, the same value as when no
          // end time is given.
          startIndex = ts.Value;
        }
      }

      // Builds one handler per clip length. Every handler shares the same entry and startIndex and
      // differs only in secs.
      Func<float, MouseEventHandler> clipFuncForSeconds = delegate (float secs)
      {
        return (object s, MouseEventArgs e) =>
        {
          MainController.getInstance().commandQueue.enqueueCommand(new CreateClip(entry, secs, null, startIndex));
        };
      };

      var secondsMenues = new List<ToolStripMenuItem>();
      secondsMenues.Add(new ToolStripMenuItem("last 15 seconds"));
      // Handlers are attached to MouseDown rather than Click, so a clip starts on a mouse press
      // over the item.
      secondsMenues.Last().MouseDown += clipFuncForSeconds.Invoke(15);

      if (!hasFullLicense)
      {
        // Without a full license only the 15-second clip is offered, with a disabled hint item
        // below it.
        secondsMenues.Add(new ToolStripMenuItem("Get a full license for longer clips") { Enabled = false });
      }
      else
      {
        secondsMenues.Add(new ToolStripMenuItem("last 30 seconds"));
        secondsMenues.Last().MouseDown += clipFuncForSeconds.Invoke(30);

        secondsMenues.Add(new ToolStripMenuItem("last 45 seconds"));
        secondsMenues.Last().MouseDown += clipFuncForSeconds.Invoke(45);

        secondsMenues.Add(new ToolStripMenuItem("last 60 seconds"));
        secondsMenues.Last().MouseDown += clipFuncForSeconds.Invoke(60);

        secondsMenues.Add(new ToolStripMenuItem("last 90 seconds"));
        secondsMenues.Last().MouseDown += clipFuncForSeconds.Invoke(90);
      }


      clipMenuItem.DropDownItems.AddRange(secondsMenues.ToArray());
      return clipMenuItem;
    }

    /// <summary>
    /// Builds a classic ContextMenu for a URL at a given quality. "play" and "play in new player"
    /// build a ResolveAndPlay and run execute() at once, in the click handler. The running-player,
    /// add and buffer items go through the command queue.
    /// </summary>
    public static ContextMenu createPlayContextMenu(string url, string quality, string defaultPlayerProfileName = "default")
    {
      var menu = new ContextMenu();
      var playMenu = new MenuItem("play", delegate (object sender, EventArgs ev)
      {
        ResolveAndPlay rAp = new ResolveAndPlay(url, defaultPlayerProfileName, quality);
        rAp.execute();
      });
      menu.MenuItems.Add(playMenu);

      if (MainController.licenseManagment.HasFullLicense)
      {
        var playInNewMenu = new MenuItem("play in new player");

        playInNewMenu.MenuItems.Add("default", delegate (object sender, EventArgs ev)
        {
          // A null profile name here stands for the default profile. The per-profile items pass
          // pp.Name.
          ResolveAndPlay rAp = new ResolveAndPlay(url, null, quality, true);
          rAp.execute();
        });

        foreach (var pp in Model.MainSettings.getCurrent().PlayerProfiles)
        {
          playInNewMenu.MenuItems.Add(pp.Name, delegate (object sender, EventArgs ev)
           {
             ResolveAndPlay rAp = new ResolveAndPlay(url, pp.Name, quality, true);
             rAp.execute();
           });
        }

        menu.MenuItems.Add(playInNewMenu);
      }

      if (MainController.licenseManagment.HasFullLicense)
      {
        var indexToPlayer = MainController.getInstance().playerManager.getIndexToPlayer();
        if (indexToPlayer.Count > 1)
        {
          var playInRunningMenu = new MenuItem("play in running player");
          foreach (var player in indexToPlayer)
          {
            playInRunningMenu.MenuItems.Add("Player " + player.Key, delegate (object sender, EventArgs ev)
            {
              MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndPlay(url, null, quality, false, player.Value));
            });
          }
          menu.MenuItems.Add(playInRunningMenu);
        }
      }


      MenuItem addMenu = new MenuItem("add to playlist", delegate (object sender, EventArgs ev)
      {
        MainController.getInstance().commandQueue.enqueueCommand(new ResolveURL(url));
      });
      menu.MenuItems.Add(addMenu);

      MenuItem addbuffermenu = new MenuItem("add and buffer", delegate (object sender, EventArgs ev)
      {
        MainController.getInstance().commandQueue.enqueueCommand(new ResolveAndBuffer(url, quality));
      });
      menu.MenuItems.Add(addbuffermenu);

      return menu;
    }

    /// <summary>
    /// Pulls the window back on-screen for a window of the given size, using the working area of
    /// the screen under its current location. For example, with a right edge of 1920, X 1700 and
    /// width 340, X becomes 1580. Negative coordinates are then clamped to 0.
    /// </summary>
    public static void ensureWindowInsideDesktopBounds(Size size, Form window)
    {
      Rectangle rect2 = Screen.GetWorkingArea(window.Location);
      //bottom and right only 
      if (window.Location.X + size.Width > rect2.Right)
      {
        window.Location = new Point(rect2.Right - size.Width, window.Location.Y);
      }
      if (window.Location.Y + size.Height > rect2.Bottom)
      {
        window.Location = new Point(window.Location.X, rect2.Bottom - size.Height);
      }
      //left and top
      window.Location = new Point(window.Location.X < 0 ? 0 : window.Location.X, window.Location.Y < 0 ? 0 : window.Location.Y);

    }

    /// <summary>
    /// When the size already matches, the same Image instance is returned, not a copy. Otherwise a
    /// new Bitmap is created, which the caller owns.
    /// </summary>
    public static Image ResizeImage(Image image, int width, int height, bool smoothImage = true)
    {
      if (image.Width == width && image.Height == height)
      {
        return image;
      }

      // On Linux only a plain high-interpolation draw is used, without the compositing and
      // wrap-mode settings below.
      if (LansaRio.Common.RunningOnLinux)
      {
        Bitmap bitmap = new Bitmap(width, height);
        using (Graphics graph = Graphics.FromImage(bitmap))
        {
          graph.InterpolationMode = InterpolationMode.High;
          graph.DrawImage(image, 0, 0, width, height);
        }
        return bitmap;
      }

      var destRect = new Rectangle(0, 0, width, height);
      var destImage = new Bitmap(width, height);

      // Copying the source DPI keeps the resized bitmap at the same physical scale when drawn.
      destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

      using (var graphics = Graphics.FromImage(destImage))
      {
        // SourceCopy overwrites destination pixels, including alpha, instead of blending them over
        // the blank bitmap.
        graphics.CompositingMode = CompositingMode.SourceCopy;

        if (smoothImage)
        {
          graphics.CompositingQuality = CompositingQuality.HighQuality;
          graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
          graphics.SmoothingMode = SmoothingMode.HighQuality;
        }
        else
        {
          // Nearest neighbour keeps hard pixel edges, for icons or pixel art that should not blur.
          graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
        }

        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

        using (var wrapMode = new ImageAttributes())
        {
          // TileFlipXY mirrors the edge pixels during sampling, so interpolation does not pull a
          // transparent or dark fringe in from outside the image.
          wrapMode.SetWrapMode(WrapMode.TileFlipXY);

          graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
        }
      }

      return destImage;
    }



    /// <summary>
    /// Returns a new bitmap of the same size in which only pixels exactly equal to oldColor (ARGB)
    /// are replaced by newColor. All other pixels are drawn unchanged.
    /// </summary>
    public static Image ChangeColor(Image image, Color oldColor, Color newColor)
    {
      var bmap = new Bitmap(image.Width, image.Height);
      var cmap = new[] { new ColorMap { OldColor = oldColor, NewColor = newColor } };
      var imgAttribs = new ImageAttributes();

      imgAttribs.SetRemapTable(cmap);

      using (var graphics = Graphics.FromImage(bmap))
      {
        graphics.DrawImage(image, new Rectangle(0, 0, bmap.Width, bmap.Height), 0, 0, bmap.Width,
            bmap.Height, GraphicsUnit.Pixel, imgAttribs);
      }
      return bmap;
    }
    /// <summary>
    /// These two maps link each original image to its inverted version and back. That lets
    /// InvertButtonImageColor toggle between the pair and reuse the same bitmaps.
    /// </summary>
    private static Dictionary<Image, Image> _normalInverted_Images = new Dictionary<Image, Image>();
    private static Dictionary<Image, Image> _invertedNormal_Images = new Dictionary<Image, Image>();
    /// <summary>
    /// Calling this twice on a button restores its original Image. An image found in either map is
    /// swapped for its partner, and only an unseen image gets a new inverted copy.
    /// </summary>
    public static void InvertButtonImageColor(Button btn)
    {
      var img = btn.Image;
      if (img == null) { return; }
      Image invImg = null;
      if (!_normalInverted_Images.TryGetValue(img, out invImg)
          && !_invertedNormal_Images.TryGetValue(img, out invImg))
      {
        // Black turns light gray, then white turns dark gray (80, 80, 80), giving a dark-theme
        // version of a black-on-white icon.
        invImg = ChangeColor(img, Color.Black, Color.LightGray);
        invImg = ChangeColor(invImg, Color.White, Color.FromArgb(80, 80, 80));
        _normalInverted_Images.Add(img, invImg);
        _invertedNormal_Images.Add(invImg, img);
      }

      btn.Image = invImg;


    }



    /// <summary>
    /// Lists every descendant but not the control itself. Each child's nested descendants come
    /// before the direct children.
    /// </summary>
    private static IEnumerable<Control> GetAll(Control control)
    {
      var list = control.Controls.Cast<Control>();
      return list.SelectMany(ctrl => GetAll(ctrl)).Concat(list);
    }

    public static List<Control> GetAllControllsOF(Control control, bool includeSelf = false)
    {
      List<Control> all = GetAll(control).ToList();
      if (includeSelf)
      {
        all.Add(control);
      }
      return all;
    }

    public static string ColorToHex(Color col)
    {
      return "#" + toHex(col.R) + toHex(col.G) + toHex(col.B);
    }

    /// <summary>
    /// Upper-case hex padded to at least two digits, so 10 gives "0A" and 255 gives "FF". Colour
    /// channels from 0 to 255 always give two digits.
    /// </summary>
    public static string toHex(int val)
    {
      string hex = val.ToString("X");
      if (hex.Length < 2)
      {
        hex = "0" + hex;
      }

      return hex;
    }

    /// <summary>
    /// Signals the watcher started by showAndAutohidePopup to stop at its next 50 ms wait. Only
    /// popups shown with a tooltipValidRectangle have such a watcher.
    /// </summary>
    public static void hideInfoPopup()
    {
      _waitForPopupClose.Set();
    }

    /// <summary>
    /// Loads the stream's HTML description asynchronously and shows it in the shared popup from the
    /// callback. If no info comes back, the raw URL text is shown instead.
    /// </summary>
    public static void showAndAutohideStreamInfoPopup(string streamURL, Control control, Point? relativePosition = null, Size? maxSize = null, Rectangle? tooltipValidRectangle = null, HTTPResourceServer rserver = null, Action tooltipClosedCallback = null, Rectangle? controlBoundingbox = null)
    {
      StreamInfoFactory.GetHTMLInfo_Async(streamURL, (htmlInfo) =>
      {
        string htmlText = streamURL;
        if (htmlInfo != null && (!String.IsNullOrWhiteSpace(streamURL)))
        {
          htmlText = htmlInfo.getHtmlDescription(streamURL);
        }

        Tools.showAndAutohidePopup(htmlText, control, relativePosition, maxSize, tooltipValidRectangle, rserver, tooltipClosedCallback, controlBoundingbox);

      });
    }

    /// <summary>
    /// Places the popup to the left of the control by the popup width. If that crosses the screen's
    /// left edge, it moves right by the control width plus the popup width. For example, a control
    /// at X 100 and 50 wide with a 340-wide popup gives -240, then 150, the control's right edge.
    /// </summary>
    public static Point GetDefaultPopupPosition(Control control, Size? maxSize = null, Rectangle? boundingBox = null)
    {
      if (maxSize == null)
      {
        maxSize = new Size(340, 640);
      }

      Rectangle controlRect = new Rectangle();
      Rectangle screenRect = new Rectangle();
      // The control and screen rectangles are read on the main window's thread, because this can
      // be called from worker threads.
      MainWindow.WindowInstance.Invoke(new Action(() =>
      {
        controlRect = (boundingBox == null) ? control.RectangleToScreen(control.ClientRectangle) : boundingBox.Value;
        screenRect = Screen.GetWorkingArea(control);
      }));


      Point pos = (boundingBox == null) ? control.PointToScreen(new Point()) : boundingBox.Value.Location;
      pos.Offset(-maxSize.Value.Width, 0);
      if (pos.X < screenRect.Left)
      {
        pos.Offset(controlRect.Width + maxSize.Value.Width, 0);
      }
      return pos;
    }

    /// <summary>
    /// One HTMLWindow is created on first use and reused for every later popup, only changing its
    /// resource server and CSS class.
    /// </summary>
    private static HTMLWindow win = null;

    private static ManualResetEventSlim _waitForPopupClose = new ManualResetEventSlim(false);
    /// <summary>
    /// Shows HTML text in the shared popup on the control's thread. Blank text does nothing. If the
    /// control has no handle yet, it returns without showing anything or starting a watcher.
    /// </summary>
    public static void showAndAutohidePopup(string htmlText,
      Control control,
      Point? relativePosition = null,
      Size? maxSize = null,
      Rectangle? tooltipValidRectangle = null,
      HTTPResourceServer rserver = null,
      Action tooltipClosedCallback = null,
      Rectangle? controlBoundingbox = null)
    {
      if (string.IsNullOrWhiteSpace(htmlText))
      {
        return;
      }
      if (control == null)
      {
        throw new ArgumentNullException("control");
      }

      // Reset before showing, so a hideInfoPopup call from an earlier popup cannot close this one
      // at once.
      _waitForPopupClose.Reset();
      if (maxSize == null)
      {
        maxSize = DefaultPopupSize;
      }
      if (rserver == null)
      {
        // With no resource server given, an empty one is created, so images referenced in the HTML
        // resolve to nothing.
        rserver = new HTTPResourceServer(new Dictionary<string, Image>(), null);
      }

      if (control.IsHandleCreated)

        control.Invoke((Action)delegate
      {
        Point pos;
        if (relativePosition == null)
        {
          pos = GetDefaultPopupPosition(control, maxSize.Value, controlBoundingbox);
        }
        else
        {
          pos = control.PointToScreen(relativePosition.Value);
        }


        if (win == null)
        {
          win = new HTMLWindow(control, rserver);
        }
        else
        {
          win.RessourceServer = rserver;
        }

        if (MainSettings.getCurrent().WindowSettings.UseDarkThemeNotifications)
        {
          win.CssClass = "htmltooltip_dark";
        }
        else
        {
          win.CssClass = null;
        }

        win.Show(control, pos, htmlText, maxSize.Value);
      });
      else
      {
        return;
      }

      if (tooltipValidRectangle != null)
      {
        // The watcher runs on a pool thread and polls the cursor. It is started only when a valid
        // rectangle is given; without one, the popup stays until hidden elsewhere.
        Task.Run(() => waitForMouseToLeave(control, win, tooltipValidRectangle.Value, tooltipClosedCallback));
      }
    }

    /// <summary>
    /// Polls every 50 ms until the cursor is outside the rectangle or hideInfoPopup is called, then
    /// hides the popup on the UI thread and runs the callback on this worker thread. If the
    /// control's handle or visibility is lost first, the popup is hidden and the callback is
    /// skipped.
    /// </summary>
    private static void waitForMouseToLeave(Control control, Form win, Rectangle tooltipValidRectangle, Action tooltipClosedCallback)
    {
      bool waitForMouse = true;
      while (waitForMouse)
      {
        if (!control.IsHandleCreated || !control.Visible)
        {
          MainWindow.WindowInstance.BeginInvoke((Action)delegate
          {
            win.Hide();
          });
          return;
        }

        Point cursorPos = Cursor.Position;

        waitForMouse = tooltipValidRectangle.Contains(cursorPos);

        // The wait doubles as the poll delay. A set event breaks out at once; otherwise the loop
        // ends once the cursor sample taken before the wait was outside the rectangle.
        if (_waitForPopupClose.Wait(50))
        {
          break;
        }

      }

      try
      {
        // The popup is hidden via BeginInvoke, so this thread does not wait for the UI. An
        // InvalidOperationException from BeginInvoke, raised when the main window has no handle,
        // is swallowed so the callback still runs.
        MainWindow.WindowInstance.BeginInvoke((Action)delegate
        {
          win.Hide();
        });
      }
      catch (InvalidOperationException)
      {
      }

      if (tooltipClosedCallback != null)
      {
        tooltipClosedCallback();
      }
    }

    /// <summary>
    /// The drop data is read on the calling thread and handled on a worker thread so the UI is not blocked. Files take priority over
    /// text. A single line of text is queued directly as one URL to resolve.
    /// </summary>
    public static void HandleDrop(DragEventArgs e)
    {
      string[] formats = e.Data.GetFormats();
      // Both values are read here, while the drop event is being handled. Only the plain arrays
      // and strings go into the task.
      string[] droppedFiles = formats.Contains(DataFormats.FileDrop) ? (string[])e.Data.GetData(DataFormats.FileDrop) : null;
      string droppedText = (!formats.Contains(DataFormats.FileDrop) && formats.Contains(DataFormats.Text)) ? e.Data.GetData(DataFormats.Text) as string : null;
      Task.Run(() =>
      {

        if (formats.Contains(DataFormats.FileDrop))
        {
          string[] filenames = droppedFiles;
          HandleFileDrop(filenames);
        }
        else if (formats.Contains(DataFormats.Text))
        {
          string data = droppedText;

          // Removing carriage returns first makes CRLF and LF text split the same way. A trailing
          // newline, as in "a\r\n", gives ["a", ""], which takes the multi-line path where blanks
          // are removed.
          string[] lines = data.Replace("\r", "").Split('\n');

          if (lines.Count() > 1)
          {
            HandleMultipleLines(new List<string>(lines));
          }
          else if (lines.Count() == 1)
          {
            MainController.getInstance().commandQueue.enqueueCommand(new ResolveURL(lines.First()));
          }

        }
      });

    }

    /// <summary>
    /// Sorts files by lower-cased extension without its dot, so "Song.MP3" counts as mp3. Media
    /// files are gathered and queued together as one "Local files" batch; other extensions are
    /// ignored.
    /// </summary>
    public static void HandleFileDrop(string[] filenames)
    {
      List<string> fileNames = new List<string>();
      foreach (var file in filenames)
      {
        string ext = new FileInfo(file).Extension.ToLower().Replace(".", "");
        switch (ext)
        {
          case "pluginupdate":
            if (MainController.licenseManagment.HasFullLicense)
            {
              MainController.getInstance().commandQueue.enqueueCommand(new AddPlugin(file));
            }
            else
            {
              // HandleDrop runs this off the UI thread; Mono freezes on a message box shown there.
              MainWindow.WindowInstance.Invoke(new Action(() => MessageBox.Show("A full license is necessary in order to add plugins")));
            }
            // Returning here leaves the loop, so later files in the drop, and media files already
            // gathered, are not queued.
            return;
          case "txt":
            // 1 * 1024 * 1024 * 1024 is 1 GiB and still fits in an int. Larger text files are
            // logged and end the method the same way.
            if (new FileInfo(file).Length > 1 * 1024 * 1024 * 1024)
            {
              MainController.writeDebug("FileDropHandler", "txt file to big to handle: " + file);
              return;
            }
            HandleMultipleLines(new List<string>(File.ReadAllLines(file)));

            break;
          case "wav":
          case "mp3":
          case "mp4":
          case "avi":
          case "flv":
          case "mkv":
          case "ogg":
          case "webm":
            fileNames.Add(file);
            break;
        }


      }

      if (fileNames.Count() > 0)
      {
        MainController.getInstance().commandQueue.enqueueCommand(new ResolveURLs(fileNames, "Local files"));
      }
    }

    /// <summary>
    /// Blank lines are removed first. Only when every remaining line gets null from GetTitleFromURL
    /// are they queued as URLs to resolve; otherwise the changed list opens the search GUI.
    /// </summary>
    public static void HandleMultipleLines(List<string> multiline)
    {

      bool allTracksDetected = true;
      multiline.RemoveAll((string s) => { return string.IsNullOrWhiteSpace(s); });

      for (int i = 0; i < multiline.Count; i++)
      {
        // testOnly keeps the page from being fetched. Any non-null result, including non-URL text
        // returned as is, sends the whole list to search.
        string newName = GetTitleFromURL(multiline[i], true);
        if (newName != null)
        {
          allTracksDetected = false;
          multiline[i] = newName;
        }

      }
      if (allTracksDetected)
      {
        MainController.getInstance().commandQueue.enqueueCommand(new ResolveURLs(multiline));
      }
      else
      {
        MainController.getInstance().commandQueue.enqueueCommand(new Controller.Commands.Search.SearchList_showGUI(multiline));
      }

    }

    /// <summary>
    /// Returns null only for absolute URIs on hosts other than the one checked below. Non-absolute
    /// input is returned unchanged. For that host, a track link is fetched and turned into "title
    /// artist" unless testOnly is set; otherwise the URL comes back unchanged.
    /// </summary>
    public static string GetTitleFromURL(string url, bool testOnly)
    {
      Uri uri = null;

      if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
      {
        return url;
      }


      if (uri.Host.ToLower().Contains("open.spotify.com"))
      {
        // Segments keep their trailing slash, so "track/" matches a path such as /track/id.
        if (!uri.Segments.Contains("track/"))
        {
          return url;
        }

        if (testOnly)
        {
          return url;
        }

        string site = LansaRio.Common.getSite(url, 2000, null, false);

        var doc = new HtmlAgilityPack.HtmlDocument();
        doc.LoadHtml(site);


        string trackTitle = null;
        string trackArtist = null;


        // Open Graph data is used first. The class-name XPath lookups are a fallback, used only
        // when no Open Graph info is found.
        var htmlInfo = TeltaVo.Controller.Tools.NetworkTools.GetOpenGraphInfo(doc);
        if (htmlInfo != null)
        {
          if (htmlInfo.ContainsKey("og:title"))
          {
            trackTitle = htmlInfo["og:title"].First();
          }
          if (htmlInfo.ContainsKey("twitter:audio:artist_name"))
          {
            trackArtist = htmlInfo["twitter:audio:artist_name"].First();
          }
        }
        else
        {
          var titleNodes = doc.DocumentNode.SelectNodes("//*[contains(@class,'primary-title')]");
          if (titleNodes != null && titleNodes.Count() > 0)
          {
            trackTitle = titleNodes.First().InnerText;
          }

          var artistNodes = doc.DocumentNode.SelectNodes("//*[contains(@class,'secondary-title')]");
          if (artistNodes != null && artistNodes.Count() > 0)
          {
            trackArtist = artistNodes.First().InnerText;
          }

        }


        // Both parts must be found; if either is missing, the original URL is returned instead of
        // a partial name.
        if (trackTitle == null || trackArtist == null)
        {
          return url;
        }

        return trackTitle + " " + trackArtist;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Shows the form, then on Windows raises it to topmost without activating it. It passes the
    /// form's current bounds, so its position and size stay the same.
    /// </summary>
    public static void ShowTopmostWithoutActivation(Form frm)
    {
      frm.Show();
      if (!LansaRio.Common.RunningOnLinux) SetWindowPos(frm.Handle.ToInt32(), HWND_TOPMOST, frm.Left, frm.Top, frm.Width, frm.Height, SWP_NOACTIVATE);
    }
  }
}
