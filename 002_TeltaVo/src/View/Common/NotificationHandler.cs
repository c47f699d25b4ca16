/*
 * Keeps a list of on-screen notifications, each paired with an expiry time, and draws them
 * together as HTML in one popup at the bottom-right of the primary screen. showMessage adds a
 * message and redraws. A background task, started with the first message, polls every 200 ms,
 * drops expired entries and ends once the list is empty. Clicks go through HandleOption, which
 * removes the message, raises NotificationClosed and then either enqueues its attached command or
 * runs the chosen option's callback. The caller, the ticker and the UI thread all share the list
 * through _locker, and window updates are posted to the main window's UI thread.
 */
using TeltaVo.Controller;
using TeltaVo.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using TheArtOfDev.HtmlRenderer.Core;

namespace TeltaVo.View.Common
{
    public class NotificationHandler
    {
        private HTTPResourceServer _rServer;
        private Task _backgroundTicker;

        public HTMLWindow NotificationWindow { get; set; }

        public event Action<int> NotificationClosed;

        /// <summary>
        /// Guards _displayedMessages and _backgroundTicker. Monitor locks are reentrant, so
        /// refreshNotificationWindow can lock it again while tickerLoop already holds it.
        /// </summary>
        private object _locker = new object();
        private ManualResetEvent _waitTillHide = new ManualResetEvent(false);

        //Messages with options are sorted behind the ones without, otherwise by closing time
        private Comparison<Tuple<Message, DateTime>> _comparator = (t1, t2) =>
        {
            bool firstHasOptions = t1.Item1.Options != null && t1.Item1.Options.Count > 0;
            bool secondHasOptions = t2.Item1.Options != null && t2.Item1.Options.Count > 0;

            // XOR is true only when exactly one of the two has options. Example: a message with
            // options compared against a plain one returns 1, which sorts it later.
            if (firstHasOptions ^ secondHasOptions)
            {
                if (firstHasOptions)
                    return 1;
                return -1;
            }

            // When both messages have options or both lack them, the one that expires earlier
            // comes first.
            return t1.Item2.CompareTo(t2.Item2);
        };

        /// <summary>
        /// Each entry pairs a message with the time after which the ticker removes it. The list is
        /// re-sorted after every add, and that order is the top-to-bottom order in the popup.
        /// </summary>
        private List<Tuple<Message, DateTime>> _displayedMessages = new List<Tuple<Message, DateTime>>();

        public NotificationHandler()
        {
            Dictionary<string, Image> images = getDefaultImages();
            // The resource server supplies the image named "logo" that getHtml places in each
            // message's img tag.
            _rServer = new HTTPResourceServer(images, null);

            NotificationWindow = new HTMLWindow(MainWindow.WindowInstance, _rServer, null, HTMLWindow.OpeningAnimation.ExpandFromTop);
            NotificationWindow.Cursor = System.Windows.Forms.Cursors.Hand;
            NotificationWindow.OpenAnimation = HTMLWindow.OpeningAnimation.ExpandFromBottom;
            NotificationWindow.CloseOnMouseDown = true;
        }

        public void showMessage(Message msg)
        {
            addMessage(msg);
            refreshNotificationWindow();
        }

        private void addMessage(Message msg)
        {
            lock (_locker)
            {
                _displayedMessages.Add(getMessageTuple(msg));
                _displayedMessages.Sort(_comparator);

                // The ticker is created lazily; tickerLoop clears this field when the list
                // empties, so a later message starts a new one.
                if (_backgroundTicker == null)
                {
                    _backgroundTicker = new Task(tickerLoop, TaskCreationOptions.LongRunning);
                    _backgroundTicker.Start();
                }
            }
        }

        private Dictionary<string, Image> getDefaultImages()
        {
            Image logo = TeltaVo.Properties.Resources.Main_Icon_image;
            logo = Tools.ResizeImage(logo, 16, 16, true);

            return new Dictionary<string, Image>() { { "logo", logo } };
        }

        /// <summary>
        /// Builds one div per message, and the click callback reads the msgId attribute back to
        /// find which message was clicked. isLast adds the bottom border only to the final block,
        /// so stacked blocks share a single dividing line.
        /// </summary>
        public string getHtml(Message msg, bool isLast = true, bool useDark = false)
        {
            string content = msg.Content;
            if (string.IsNullOrEmpty(content))
                content = "";

            content = content.Replace("\n", "<br>");

            string style = "style=\"";
            if (useDark)
                style += "background-color:#0f2027;background-gradient:#2c5364;padding: 8px; Font: 9pt Tahoma;";
            else
                style += "background-color:white;background-gradient:#E4E5F0;padding: 8px; Font: 9pt Tahoma;";

            style += "border-top:solid 1px #767676;";
            style += "border-left:solid 1px #767676;";
            style += "border-right:solid 1px #767676;";

            if (isLast)
                style += "border-bottom:solid 1px #767676;";

            style += "\"";

            string html = "<div msgId=\"" + msg.Id + "\" " + style + ">";
            html += "<img src=\"logo\"></img>";
            html += "<b";

            if (msg.Type == Message.MessageType.Error)
                html += " style=\"color:red;\"";
            else if (useDark)
                html += " style=\"color:#CCCCCC;\"";

            html += ">" + msg.Title + "</b>";
            html += "<br><br>";
            html += "<div";

            if (useDark)
                html += " style=\"color:#CCCCCC;\"";

            html += ">" + content + "</div>";

            if (msg.Options != null && msg.Options.Count > 0)
            {
                html += "<br style=\"font-size:5px;\">";

                // Integer division splits the row evenly: three options get 33% each.
                int cellWidth = 100 / msg.Options.Count;

                html += "<table style=\"width: 100%;height:32px;\"><tr style=\"height:25px;\">";

                foreach (MessageOption option in msg.Options)
                {
                    string optionStyle = "style=\"text-decoration: none;color:black;corner-radius: 2px;padding:2px 6px 2px 6px;";

                    if (LansaRio.Common.RunningInMono)
                        optionStyle += "font: 12px;";
                    else
                        optionStyle += "font: 14px;";

                    if (option.Type == MessageOption.OptionType.Recomended)
                        optionStyle += "background-color:green;color:white;";
                    else if (option.Type == MessageOption.OptionType.NotRecommended)
                        optionStyle += "background-color:crimson;color:#DDDDDD;";
                    else if (useDark)
                        optionStyle += "background-color:lightgray;color:black;";
                    else
                        optionStyle += "background-color:darkgray;color:black;";

                    optionStyle += "\"";

                    html += "<td style=\"width:" + cellWidth + "%;height:24px;text-align:center;\" valign=\"middle\">";
                    // The href holds option.Name, which HandleOption compares with the string
                    // passed back from the click callback.
                    html += "<a " + optionStyle + " href=\"" + option.Name + "\">" + option.Text + "</a>";
                    html += "</td>";
                }

                html += "</tr></table>";
            }

            html += "</div>";

            return html;
        }

        public Point getLocation()
        {
            Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            int taskbarOffset = 0;

            LansaRio.GUI.TaskbarPosition position = LansaRio.GUI.Taskbar.Position;
            // When an auto-hiding taskbar sits at the bottom, or its position is unknown, the
            // anchor is raised by the taskbar's height.
            if (position == LansaRio.GUI.TaskbarPosition.Bottom || position == LansaRio.GUI.TaskbarPosition.Unknown)
            {
                if (LansaRio.GUI.Taskbar.AutoHide)
                    taskbarOffset = LansaRio.GUI.Taskbar.DisplayBounds.Height;
            }

            return new Point(workingArea.Right, workingArea.Bottom - taskbarOffset);
        }

        public void HandleOption(int id, string s)
        {
            Message msg = null;

            lock (_locker)
            {
                foreach (Tuple<Message, DateTime> entry in _displayedMessages)
                {
                    if (entry.Item1.Id == id)
                    {
                        msg = entry.Item1;
                        break;
                    }
                }
            }

            // A message that has already expired or been handled is no longer in the list, so the
            // click is ignored.
            if (msg == null)
                return;

            if (NotificationClosed != null)
                NotificationClosed(msg.Id);

            lock (_locker)
                _displayedMessages.RemoveAll(mt => mt.Item1 == msg);
            refreshNotificationWindow();

            // An empty option string with an attached command enqueues that command and skips
            // option matching altogether.
            if (string.IsNullOrEmpty(s) && msg.AttachedCommand != null)
            {
                MainController.getInstance().commandQueue.enqueueCommand(msg.AttachedCommand);
                return;
            }

            if (msg.Options != null)
            {
                MessageOption selected = null;

                foreach (MessageOption option in msg.Options)
                {
                    if (option.Name == s)
                    {
                        selected = option;
                        break;
                    }
                }

                // Task.Run executes the callback on the thread pool rather than on the thread that
                // handled the click.
                if (selected != null && selected.Callback != null)
                    Task.Run(selected.Callback);
            }
        }

        private void tickerLoop()
        {
            Thread.CurrentThread.Name = "NotificationClosePoller";

            while (true)
            {
                // WaitOne serves as the 200 ms poll delay and returns true only when _waitTillHide
                // is signalled, which ends the loop.
                if (_waitTillHide.WaitOne(200))
                    break;

                lock (_locker)
                {
                    DateTime now = DateTime.Now;

                    // The refresh runs while _locker is held; because the lock is reentrant, the
                    // lock inside refreshNotificationWindow does not block here.
                    if (_displayedMessages.RemoveAll(tupple => tupple.Item2 < now) > 0)
                        refreshNotificationWindow();

                    if (_displayedMessages.Count <= 0)
                    {
                        // Clearing the field inside the lock means a concurrent addMessage either
                        // adds before this check, which keeps the loop running, or sees null
                        // afterwards and starts a new ticker.
                        _backgroundTicker = null;
                        return;
                    }
                }
            }

            _backgroundTicker = null;
        }

        private Tuple<Message, DateTime> getMessageTuple(Message msg)
        {
            // Example: a ShowTime of 5 for a message added at time t gives an expiry of t + 5 s.
            return new Tuple<Message, DateTime>(msg, DateTime.Now.AddSeconds(msg.ShowTime));
        }

        private void refreshNotificationWindow()
        {
            // When notifications are blocked, a non-empty list is not shown, but entries keep
            // expiring and an empty list still hides the window.
            bool notificationsBlocked = !LansaRio.GUI.Tools.CheckIfNotificationsAllowed();

            NotificationWindow.CssClass = "notused";

            lock (_locker)
            {
                Action action = null;

                if (_displayedMessages.Count == 0)
                {
                    action = () =>
                    {
                        NotificationWindow.Hide();
                    };
                }
                else
                {
                    if (notificationsBlocked)
                        return;

                    action = () =>
                    {
                        string html = "";
                        bool useDark = MainSettings.getCurrent().WindowSettings.UseDarkThemeNotifications;

                        List<Tuple<Message, DateTime>> shown;
                        // The action runs later on the UI thread, so it copies the list under the
                        // lock at that point instead of using the list as it was when the action
                        // was queued.
                        lock (_locker)
                            shown = new List<Tuple<Message, DateTime>>(_displayedMessages);

                        for (int i = 0; i < shown.Count; i++)
                            html += getHtml(shown[i].Item1, i == shown.Count - 1, useDark);

                        // Only a lone message animates in; when several are stacked, the window is
                        // redrawn with no animation.
                        NotificationWindow.OpenAnimation = shown.Count > 1 ? HTMLWindow.OpeningAnimation.None : HTMLWindow.OpeningAnimation.ExpandFromBottom;

                        NotificationWindow.Show(MainWindow.WindowInstance, getLocation(), html, new Size(400, 1080), true, null, s =>
                        {
                            // The click is matched to a message through the msgId attribute of the
                            // element under the cursor, and missing or non-numeric text ends the
                            // handler.
                            string msgIdText = NotificationWindow.GetAttribValueUnderCursor("msgId");
                            int msgId = 0;

                            if (!int.TryParse(msgIdText, out msgId))
                                return;

                            HandleOption(msgId, s);
                        });
                    };
                }

                // BeginInvoke only queues the action, so this method can return and release
                // _locker before the action locks it again on the UI thread.
                MainWindow.WindowInstance.BeginInvoke(action);
            }
        }
    }
}
