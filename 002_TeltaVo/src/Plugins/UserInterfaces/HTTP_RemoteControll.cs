/*
 * Runs the HTTP remote control as a separate helper process and talks to it over a named pipe.
 * start picks a local address and free TCP port, opens the pipe under a fresh name, then launches
 * the helper with IP, port, pipe name and HTML root as arguments. sendCommand writes "@"-prefixed
 * single-line commands to the pipe. If the pipe breaks, the plugin disposes itself; if the helper
 * exits, end runs, which under a lock ends the pipe, kills the helper if it is still running, and
 * raises Disconnected and closed.
 */
using LansaRio;
using LansaRio.Net;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.View.Components;
using System;
using System.Diagnostics;
using System.IO;

namespace TeltaVo.Plugins.UserInterfaces
{
    public class HTTP_RemoteControll : InterfacePlugin, IDisposable
    {

        public const String PLUGIN_NAME = "HTTP remote control";
        public static String FILENAME = "HTTPRemoteControll.exe";

        /// <summary>
        /// Helper process; null when none is running. end nulls it before anything else, so its
        /// teardown runs at most once per start.
        /// </summary>
        Process NamedpipeToHTTP;
        NamedPipe_Interface namedPipe_Interface;

        public event Action<InterfacePlugin> closed;

        public String Name
        {
            get
            {
                return PLUGIN_NAME;
            }
        }
        public HTTP_RemoteControll_Settings HTTPInterface_Settings
        {
            get;
            set;
        }

        public PluginSettings Settings
        {
            get
            {
                return HTTPInterface_Settings;
            }
            set
            {
                HTTPInterface_Settings = (HTTP_RemoteControll_Settings)value;
            }
        }

        /// <summary>
        /// Reflects the pipe, not the helper process, and needs initialize to have created the pipe
        /// interface.
        /// </summary>
        public bool Running
        {
            get
            {
                return namedPipe_Interface.Running;
            }
        }
        public HTTP_RemoteControll()
        {
            Settings = new HTTP_RemoteControll_Settings();
        }
        /// <summary>
        /// "ip:port" text set by start; the IP is "localhost" if no local address is found.
        /// </summary>
        public String Adress { get; private set; }
        object locker = new object();

        /// <summary>
        /// Must run before start, which uses the pipe interface created here.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
            Settings = settings;
            namedPipe_Interface = new NamedPipe_Interface();
        }
        /// <summary>
        /// A non-null CustomHTMLRoot wins, even an empty one; otherwise the RemoteHTTP folder next
        /// to the application is used.
        /// </summary>
        String HTMLRootPath
        {
            get
            {
                String result = null;
                if (HTTPInterface_Settings.CustomHTMLRoot != null)
                {
                    result = HTTPInterface_Settings.CustomHTMLRoot;
                }
                else
                {
                    result = Path.Combine(MainController.StartupPath, "RemoteHTTP");
                }

                return result;
            }
        }

        public void start()
        {
            var ip = Tools.getLocalIPAddress();
            var ipStr = "localhost";
            if (ip != null)
                ipStr = ip.ToString();

            // Starts searching at the configured port; Adress shows the port found here.
            var port = Tools.getNextAvailableTCPPort(HTTPInterface_Settings.DefaultPort);
            Adress = ipStr + ":" + port;

            var backgroundexe = Path.Combine(MainController.StartupPath, FILENAME);
            // Fails before the pipe is opened, so nothing needs cleaning up.
            if (!File.Exists(backgroundexe))
                throw new FileNotFoundException("The necessary " + FILENAME + " could not be found! Please check the instalation.");

            String interfaceType;
            String pipename;
            interfaceType = "TeltaVo_httpRemoteControl";
            // Reserves a pipe name based on the interface type prefix.
            pipename = Common.getNextFreeNamedPipeName(interfaceType);
            namedPipe_Interface.NP_Settings.DefaultPipename = pipename;
            namedPipe_Interface.initialize(namedPipe_Interface.NP_Settings);
            // Subscribed before the pipe starts, so a disconnect at any point after starting is
            // handled.
            namedPipe_Interface.Disconnected += NamedPipe_Interface_Disconnected;
            namedPipe_Interface.start();
            // On Linux the helper gets the name the interface actually opened rather than the
            // requested one.
            if (Common.RunningOnLinux)
                pipename = namedPipe_Interface.Pipename;

            var par = getParameter(ipStr, pipename);

            var startInfo = new ProcessStartInfo(backgroundexe, par);
            // The helper is started in the Exceptions folder, which exists only after a first exception.
            Directory.CreateDirectory(MainController.ExceptionPath);
            startInfo.WorkingDirectory = MainController.ExceptionPath;
            startInfo.CreateNoWindow = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Shell execute would hand the .exe to xdg-open on Linux; mono runs it directly.
            startInfo.UseShellExecute = !Common.RunningOnLinux;

            MainController.writeDebug(this, "Start HTTP Remote control with following parameter: " + par);

            NamedpipeToHTTP = new Process();
            NamedpipeToHTTP.StartInfo = startInfo;
            // Required for the Exited event to be raised at all.
            NamedpipeToHTTP.EnableRaisingEvents = true;
            NamedpipeToHTTP.Exited += NamedpipeToHTTP_Exited;
            NamedpipeToHTTP.Start();

        }

        public void sendCommand(JArray command)
        {
            // No formatting means no line breaks, so the whole command fits on the one line
            // written by writeLine.
            sendCommand(command.ToString(Newtonsoft.Json.Formatting.None));
        }

        public void sendCommand(String command)
        {
            // Every command sent to the helper carries an "@" prefix.
            namedPipe_Interface.writeLine("@" + command);
        }

        private void NamedPipe_Interface_Disconnected()
        {
            if (Common.RunningOnLinux)
                MainController.writeDebug(this,"Namedpipe broke");
            else
                MainController.writeDebug(this,"Socketconnection broke");
            // A broken pipe tears down the helper process as well.
            Dispose();
        }

        /// <summary>
        /// Produces "ip port pipename "root"", quoting the root so a path with spaces stays one
        /// argument. The port is searched again here, starting at the configured default.
        /// </summary>
        private String getParameter(String ipAdress, String pipeName)
        {
            String parameter = "";

            parameter += ipAdress;

            var Port = HTTPInterface_Settings.DefaultPort;
            Port = Tools.getNextAvailableTCPPort(HTTPInterface_Settings.DefaultPort);

            parameter = parameter + " " + Port;
            parameter = parameter + " " + pipeName;

            var path = HTMLRootPath;
            
            parameter = parameter + " \"" + path + "\"";
            return parameter;
        }

        public event Action Disconnected;

        private void NamedpipeToHTTP_Exited(object sender, EventArgs e)
        {

            // end has already run and cleared the field, so there is nothing left to tear down.
            if (NamedpipeToHTTP == null)
                return;

                try
                {
                    MainController.writeDebug(this, "HTTP Remote control closed");
                    // Detached before end so the process's exit is handled only once.
                    NamedpipeToHTTP.Exited -= NamedpipeToHTTP_Exited;
                    end();
                }
                catch (NullReferenceException)
                {
                }
        }
        public void end()
        {
            lock (locker)
            {
                if (NamedpipeToHTTP != null)
                {
                    MainController.writeDebug(this, "disposing http remote controll");
                    // Taking a local copy and clearing the field first makes a second call, or the
                    // Exited handler, find null and return.
                    Process p = NamedpipeToHTTP;
                    NamedpipeToHTTP = null;
                    // The pipe ends first: the helper's death ends it on its polling thread, which then waits for this lock.
                    if (namedPipe_Interface.Running)
                        namedPipe_Interface.end();

                    // Kill is only attempted while the helper still runs; if the helper exited on
                    // its own, nothing is killed.
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }

                    // Disconnected is raised before closed, and neither is raised when no helper
                    // was running.
                    if (Disconnected != null)
                        Disconnected();

                    if (closed != null)
                        closed(this);
                }
            }
        }

        public void Dispose()
        {
            end();
        }
    }
}
