/*
 * Lets a local client control the program over a named pipe on Windows or a Unix domain socket on
 * Linux, and supplies the settings record and settings panel for that connection. start() chooses
 * the pipe name, then a background task waits for a single client; after a client connects, one
 * task reads lines into a JSON_Handler while the other watches the connection. Replies produced by
 * the handler's jsonOutput event are written back line by line under the locker lock. end() does
 * its work only once, guarded by _disposed under that same lock: it closes the stream and
 * listener, releases the handler and raises Disconnected and closed. The panel starts or ends the
 * interface through the main controller's interface manager.
 */
using Newtonsoft.Json.Linq;
using LansaRio;
using TeltaVo.Controller;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TeltaVo.Plugins.UserInterfaces
{
    public class NamedPipe_Interface_Settings_GUI : View.Components.SettingsGUI
    {
        public NamedPipe_Interface_Settings_GUI()
        {
            this.InitializeComponent();
        }

        private NamedPipe_Interface_Settings npi_settings;

        private bool ignoreChange;

        public override object Settings
        {
            get
            {
                return npi_settings;
            }
            set
            {
                npi_settings = (NamedPipe_Interface_Settings)value;
                SuspendLayout();
                //Ignore changes during loading
                ignoreChange = true;

                InterfacePlugin ip = null;
                // The checkbox reflects whether an interface under this name is running, not
                // npi_settings.IsActivated; when none is running, neither control is changed.
                if (MainController.getInstance().interfaceManager.RunningInterfaces.TryGetValue("Namedpipe Interface", out ip))
                {
                    tb_adress.Text = (ip as NamedPipe_Interface).Pipename;
                    cb_activate.Checked = true;
                }

                ignoreChange = false;
                ResumeLayout(false);
            }
        }

        private void cb_activate_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChange)
                return;
            if (((CheckBox)sender).Checked)
            {
                try
                {
                    // IsActivated is set only after the start call has returned without throwing.
                    var ipi = (NamedPipe_Interface)MainController.getInstance().interfaceManager.startInterface("Namedpipe Interface", npi_settings);
                    npi_settings.IsActivated = true;
                    tb_adress.Text = ipi.Pipename;
                }
                catch (Exception ex)
                {
                    MainController.getInstance().informUser(new Model.Message("Error while starting namedpipe remote", "Error was: " + ex.Message, Model.Message.MessageType.Error));
                    // The checkbox is reset under ignoreChange so the uncheck does not run the
                    // ending branch.
                    ignoreChange = true;
                    cb_activate.Checked = false;
                    npi_settings.IsActivated = false;
                    ignoreChange = false;
                }
            }
            else
            {
                // Loops over a snapshot of the values and ends every NamedPipe_Interface found.
                foreach (var pl in MainController.getInstance().interfaceManager.RunningInterfaces.Values.ToList())
                {
                    if (pl is NamedPipe_Interface)
                        pl.end();
                }
                npi_settings.IsActivated = false;
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cb_activate;
        private System.Windows.Forms.TextBox tb_adress;
        private System.Windows.Forms.Label label2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tb_adress = new System.Windows.Forms.TextBox();
            this.cb_activate = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tb_adress
            // 
            this.tb_adress.Location = new System.Drawing.Point(79, 48);
            this.tb_adress.Name = "tb_adress";
            this.tb_adress.ReadOnly = true;
            this.tb_adress.Size = new System.Drawing.Size(256, 20);
            this.tb_adress.TabIndex = 3;
            this.toolTip1.SetToolTip(this.tb_adress, "This is the name of the pipe TeltaVo can be controlled with");
            // 
            // cb_activate
            // 
            this.cb_activate.AutoSize = true;
            this.cb_activate.Location = new System.Drawing.Point(15, 13);
            this.cb_activate.Name = "cb_activate";
            this.cb_activate.Size = new System.Drawing.Size(193, 17);
            this.cb_activate.TabIndex = 0;
            this.cb_activate.Text = "Activate named pipe remote control";
            this.toolTip1.SetToolTip(this.cb_activate, "If activated TeltaVo can be controlled via named pipe");
            this.cb_activate.UseVisualStyleBackColor = true;
            this.cb_activate.CheckedChanged += new System.EventHandler(this.cb_activate_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Pipename:";
            // 
            // NamedPipe_Interface_Settings_GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cb_activate);
            this.Controls.Add(this.tb_adress);
            this.Controls.Add(this.label2);
            this.Name = "NamedPipe_Interface_Settings_GUI";
            this.Size = new System.Drawing.Size(357, 401);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    [Serializable()]
    public class NamedPipe_Interface_Settings : PluginSettings
    {
        public NamedPipe_Interface_Settings()
            : base(typeof(NamedPipe_Interface), false)
        { }

        /// <summary>
        /// Base name of the pipe: on Windows it may be replaced by the next free name, and on Linux
        /// it becomes a file name inside the temp TeltaVo folder.
        /// </summary>
        public String DefaultPipename
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a new panel on each call.
        /// </summary>
        public override View.Components.SettingsGUI getOptionsGUI()
        {
            return new NamedPipe_Interface_Settings_GUI();
        }
    }


    public class NamedPipe_Interface : InterfacePlugin, IDisposable
    {
        /// <summary>
        /// Serializes writes from json_Handler_jsonOutput with end(), so the stream is not closed
        /// in the middle of a write.
        /// </summary>
        private Object locker = new Object();

        public const String PLUGIN_NAME = "Namedpipe Interface";

        /// <summary>
        /// On Windows this is assigned in start(); on Linux it stays null until a client has been
        /// accepted, and end() sets it back to null.
        /// </summary>
        private System.IO.Stream serverStream;

        public event Action Disconnected;

        public event Action<InterfacePlugin> closed;

        public String Pipename { get; private set; }

        public String Name { get { return PLUGIN_NAME; } }

        public NamedPipe_Interface_Settings NP_Settings { get; set; }

        public PluginSettings Settings { get { return NP_Settings; } set { NP_Settings = (NamedPipe_Interface_Settings)value; } }

        /// <summary>
        /// On Windows this turns true as soon as start() creates the pipe, before any client
        /// connects; on Linux it turns true only after a client is accepted.
        /// </summary>
        public Boolean Running { get { return serverStream != null; } }

        /// <summary>
        /// Set only by end() and never cleared here, so loops that check it stop for good and the
        /// body of end() runs once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Typed dynamic, so its Start, AcceptUnixClient and Stop members are resolved at run time
        /// on whatever Common.getUnixListener returns.
        /// </summary>
        private dynamic unixListener;


        private TeltaVo.Controller.JSON_Handler json_Handler;

        public NamedPipe_Interface()
        {
            // Default settings used until initialize supplies the real ones.
            Settings = new NamedPipe_Interface_Settings() { DefaultPipename = "TeltaVo_Remote" };
        }

        public void initialize(PluginSettings settings)
        {
            this.Settings = settings;
        }

        public void start()
        {
            #region GetPipeName
            if (!Common.RunningOnLinux)
            {
                // The configured name is only a starting point; getNextFreeNamedPipeName may
                // return a different one.
                Pipename = NP_Settings.DefaultPipename;
                //Check that pipe is not already in use
                Pipename = Common.getNextFreeNamedPipeName(Pipename);
            }
            else
            {
                var dir = Path.Combine(System.IO.Path.GetTempPath(), "TeltaVo");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                Pipename = Path.Combine(dir, NP_Settings.DefaultPipename);
                // A leftover socket file at this path would stop a new Unix socket from binding to
                // it, so it is removed first.
                if (File.Exists(Pipename))
                {
                    File.Delete(Pipename);
                }


            }

            #endregion GetPipeName

            if (!Common.RunningOnLinux)
            {
                // One server instance, two-way, message mode and asynchronous.
                serverStream = new NamedPipeServerStream(Pipename, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            }

            json_Handler = new JSON_Handler();
            if (!Common.RunningOnLinux)
            {
                // Until a writer exists (on Linux, until a client is accepted), writeLine drops
                // any handler output.
                streamWriter = new StreamWriter(serverStream);
            }

            // Subscribed before a client connects; writeLine drops any output that arrives
            // earlier.
            json_Handler.jsonOutput += json_Handler_jsonOutput;


            // Runs without being awaited, so start() returns before any client connects.
            Task.Run(() =>

                {
                    try
                    {
                        if (!Common.RunningOnLinux)
                        {
                            MainController.writeDebug(this, "Start named pipe with name: " + Pipename);
                            ((NamedPipeServerStream)serverStream).WaitForConnection();
                            MainController.writeDebug(this, "Client connected to named pipe " + Pipename);
                        }
                        else
                        {
                            MainController.writeDebug(this, "Start socket with path: " + Pipename);
                            //Start the socket
                            try
                            {
                                unixListener = Common.getUnixListener(Pipename);
                                unixListener.Start();
                                dynamic unixClient = unixListener.AcceptUnixClient();
                                Thread.Sleep(150);
                                serverStream = unixClient.GetStream();
                                Thread.Sleep(150);
                                streamWriter = new StreamWriter(serverStream);
                                MainController.writeDebug(this, "Client connected to socket " + Pipename);
                            }
                            catch (Exception e)
                            {
                                MainController.writeDebug(this, "Could not create socket : " + Pipename + " error was: " + e.Message);
                                // Rethrown: an IOException then lands in the outer catch and ends
                                // the task quietly, while any other exception faults this task,
                                // which nothing awaits.
                                throw;
                            }
                        }

                    }
                    catch (IOException)
                    {
                        // Logged as the pipe closing before a client arrived; the task then
                        // returns without starting either polling loop.
                        MainController.writeDebug(this, (Common.RunningOnLinux ? "socket '" : "named pipe '") + Pipename + "'closed before a connection was established");
                        return;
                    }

                    // Each WriteLine is sent at once instead of waiting in the writer's buffer.
                    streamWriter.AutoFlush = true;
                    Task.Run(() =>
                    {
                        pollNamedPipe(serverStream);
                    });
                    // Reading runs on its own task while this task stays in the connection check
                    // until it ends.
                    pollConnectionStatus(serverStream);
                });
        }

        /// <summary>
        /// Forwards each handler reply to the client; it does nothing after end() has run, and
        /// errors are logged rather than thrown.
        /// </summary>
        void json_Handler_jsonOutput(object sender, string e)
        {
            try
            {
                if (!this._disposed)
                {
                    lock (locker)
                    {
                        writeLine(e);
                    }
                }
            }
            catch (Exception ex)
            {
                MainController.writeDebug(this, "Error while sending message via namedpipe, error was: " + ex.Message);
            }
        }

        #region reading from namedpipe
        /// <summary>
        /// Reads one line at a time until the interface stops. A null line, whether from end of
        /// stream or from a swallowed read error, calls end(); for example, a client closing its
        /// side makes ReadLine return null and shuts the interface down.
        /// </summary>
        private void pollNamedPipe(System.IO.Stream stream)
        {
            streamReader = new StreamReader(stream);
            MainController.writeDebug(this, "start reading from pipe");
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Namedpipe polling thread";
            while (Running && !_disposed)
            {
                String line = null;
                try
                {
                    line = streamReader.ReadLine();
                }
                catch (Exception e)
                {
                    // These two exceptions are swallowed, leaving line null so the next check ends
                    // the interface.
                    if (e is IOException || e is ObjectDisposedException)
                    {

                    }
                    else
                    {
                        throw;
                    }
                }
                if (line == null)
                {
                    end();
                    return;
                }

                // Each line goes to the handler, whose answers come back through jsonOutput.
                json_Handler.handle_JSON_input(line);

            }
        }

        StreamWriter streamWriter;

        /// <summary>
        /// With no writer yet, the text is dropped silently; IOException and
        /// ObjectDisposedException are swallowed, and any other exception reaches
        /// json_Handler_jsonOutput, which logs it.
        /// </summary>
        public void writeLine(string text)
        {
            try
            {
                if (streamWriter != null)
                {
                    streamWriter.WriteLine(text);
                }
            }
            catch (Exception ex)
            {
                if (ex is IOException || ex is ObjectDisposedException)
                {

                }
                else
                {
                    throw;
                }
            }
        }

        StreamReader streamReader;
        #endregion

        /// <summary>
        /// On Windows, checks IsConnected every 50 ms and calls end() once the client is gone;
        /// end() nulls serverStream, so Running turns false and the loop exits. On Linux, the loop
        /// runs only while _disposed is true, so disconnection there is found by the reader
        /// reaching end of stream.
        /// </summary>
        private void pollConnectionStatus(System.IO.Stream stream)
        {
            MainController.writeDebug(this, "start checking pipe status");
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Namedpipe state check";
            if (Common.RunningOnLinux)
            {
                while (_disposed)
                {
                    Thread.Sleep(50);
                }
            }
            else
            {
                while (Running)
                {
                    Thread.Sleep(50);

                    if (!((NamedPipeServerStream)stream).IsConnected)
                    {
                        end();
                    }
                }
            }
            MainController.writeDebug(this, "end checking pipe status");
        }

        /// <summary>
        /// The body runs only once, under locker. _disposed is set first so the read loop and the
        /// reply writer stop, then the stream and listener are closed and the handler is detached
        /// and disposed. Both events are raised while locker is still held.
        /// </summary>
        public void end()
        {
            lock (locker)
            {
                if (!_disposed)
                {
                    _disposed = true;

                    MainController.writeDebug(this, "closing pipe");
                    if (serverStream != null)
                    {
                        serverStream.Close();
                        serverStream.Dispose();
                        serverStream = null;
                    }
                    if (unixListener != null)
                    {
                        unixListener.Stop();
                        unixListener = null;
                    }
                    json_Handler.jsonOutput -= json_Handler_jsonOutput;
                    // Its program events are let go too, else every ended interface keeps building them.
                    json_Handler.Dispose();

                    if (Disconnected != null)
                        Disconnected();

                    if (closed != null)
                        closed(this);
                }
            }
        }

        /// <summary>
        /// Disposing is the same as calling end(), so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            this.end();
        }
    }
}
