using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace LansaRio.GUI
{
    /// <summary>
    /// Wrapper for a <see cref="Thread"/> polling the clipboard for new content. It always checks the Clipboard every 50 ms (assuming that the user marks and copies given text with ctrl + c or right click + copy, etc.).
    /// </summary>
    public class ClipboardListener
    {
        private bool addFromClipboard;
        private string clipboardValue;
        /// <summary>
        /// endListening sets this to wake the polling thread out of its 50 ms wait.
        /// </summary>
        private ManualResetEventSlim _wait = new ManualResetEventSlim(false);
        private Thread pollClipboard;

        /// <summary>
        /// Reads the clipboard on Linux with xclip, given up after a second; null means no text or no
        /// answer, and the next poll tries again. Mono's own read runs only on the UI thread and waits
        /// without end once the program that copied has exited.
        /// </summary>
        private static string xclipText()
        {
            var read = Common.executeBlocking("xclip", "-o -selection clipboard", 1000, Encoding.UTF8, true);
            return read.Item1 == 0 ? string.Join("\n", read.Item2) : null;
        }

        /// <summary>
        /// An event that is raised the clipboard has changed
        /// </summary>
        public event Action<string> ClipboardContentChanged;

        /// <summary>
        /// A flag that indicates if this clipboard listener is ignoring the clipboard changes.
        /// </summary>
        public bool IgnoreChange = false;

        /// <summary>
        /// A key that needs to be pressed in order to raise the event <see cref="ClipboardContentChanged"/> - used for ctrl + c + v functionality
        /// </summary>
        public Keys? ExtraPressedKey = null;

        /// <summary>
        /// Gets or sets a value indicating whether to let listen to clipboard, thus raising the <see cref="ClipboardContentChanged"/> event when copying text in other applications.
        /// </summary>
        /// <value>
        /// <c>true</c> if [add from clipboard]; otherwise, <c>false</c>.
        /// </value>
        public bool ListenToClipboard
        {
            get { return addFromClipboard; }
            set
            {
                // Any running poll thread is stopped first, so at most one exists, even when the
                // same value is assigned again.
                endListening();
                addFromClipboard = value;
                if (!value)
                {
                    return;
                }

                //add the clipboard value that was until initialising this listener
                try
                {
                    // This snapshot of the current content keeps text copied before listening
                    // started from being reported as new.
                    if (!Common.RunningOnLinux)
                        clipboardValue = Clipboard.GetText(); //must not be in separate thread
                }
                catch (Exception)
                { //clipbaord was empty
                }
                // endListening left the event set. Without this reset the new thread would return
                // at its first wait.
                _wait.Reset();
                pollClipboard = new Thread(() =>
                {
                    try
                    {
                        // On Linux the snapshot is taken here: the UI thread must stay free to answer xclip
                        // when this program holds the clipboard.
                        if (Common.RunningOnLinux)
                            clipboardValue = xclipText();
                        while (addFromClipboard)
                        {
                            // True means endListening was called. False is the normal 50 ms
                            // timeout (500 ms on Linux, where each read starts xclip).
                            if (_wait.Wait(Common.RunningOnLinux ? 500 : 50))
                            {
                                return;
                            }

                            string text = null;
                            if (Common.RunningOnLinux)
                            {
                                text = xclipText();
                            }
                            else if (Clipboard.ContainsText())
                            {
                                try { text = Clipboard.GetText(); } //must not be in separate method, since Clipboard can have only one thread, otherwise a try-catch doesn't catch the error.
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            if (text != null)
                            {
                                //if clipboard contains other text than given by user
                                if (clipboardValue == null || (clipboardValue != text && !string.IsNullOrWhiteSpace(text)))
                                {
                                    // IgnoreChange covers one change only: it is cleared when the
                                    // next differing text is seen.
                                    if (IgnoreChange)
                                    {
                                        //just update clipboard value, but dont raise the event
                                        clipboardValue = text;
                                        IgnoreChange = false;
                                    }
                                    else
                                    {
                                        clipboardValue = text;

                                        // ModifierKeys holds only Shift, Control and Alt flags, so
                                        // ExtraPressedKey matches only when it is one of these.
                                        if (ExtraPressedKey == null || (Control.ModifierKeys & ExtraPressedKey.Value) != 0)
                                        { //if link is copied (right click, copy) and norvevex is still the foreground window; or if copied with ctrl + c and the ctrl pressed
                                            // Only absolute, well-formed URIs are reported. Other
                                            // text just updates the stored value.
                                            if (Uri.IsWellFormedUriString(clipboardValue, UriKind.Absolute))
                                            {
                                                // Handlers run on a thread-pool thread, not the UI
                                                // thread, so UI work must be marshalled.
                                                Task.Run(() => ClipboardContentChanged.Invoke(clipboardValue));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.Out.WriteLine("Error occured while reading from clipboard: " + ex);
                    }
                });
                pollClipboard.Name = "Clipboard listener";
                // Clipboard access requires a single-threaded apartment thread.
                pollClipboard.SetApartmentState(ApartmentState.STA);
                // As a background thread it does not keep the process alive.
                pollClipboard.IsBackground = true;
                pollClipboard.Start();
            }
        }

        /// <summary>
        /// Sets the clipboard value programmatically, without raising the event <see cref="ClipboardContentChanged"/> that there's a new Clipboard value
        /// </summary>
        /// <param name="value">The clipboard value.</param>
        public void setClipboardValue(string value)
        {
            // The flag is set before writing, so the poll thread swallows this change instead of
            // raising the event.
            IgnoreChange = true;
            Clipboard.SetText(value);
        }

        /// <summary>
        /// Ends the listening
        /// </summary>
        public void endListening()
        {
            _wait.Set();
            addFromClipboard = false;
            if (pollClipboard != null)
            {
                // Waits at most 500 ms, so the thread may still be running when this returns.
                pollClipboard.Join(500);
            }
        }
    }
}
