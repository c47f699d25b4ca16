/*
 * Starts the desktop application and provides process-wide proxy, update, restart and exit
 * helpers. Main prepares the thread pool, TLS, exception handlers and log file, then loads
 * settings, applies the proxy, and either runs the first-run wizard or starts an update check.
 * After the controller is initialized, a failed settings check or pending plugin updates can still
 * end startup, the latter by launching a fresh process. Otherwise interfaces and connections start
 * and the main window runs the message loop. exit and restart close the main window when one
 * exists and otherwise end the process directly.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using TeltaVo.Controller;
using TeltaVo.Model;
using TeltaVo.View;
using System.IO;
using TeltaVo.View.SetupWizard;
using TeltaVo.View.Dialogs;
using LansaRio.Updater;
using System.Net;
using System.Diagnostics;

namespace TeltaVo
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Players, pipes and providers each hold a pool thread while they run; Mono adds one beyond the minimum only every half second or slower.
            System.Threading.ThreadPool.SetMinThreads(64, 64);
            #region logging setup
            // Assigning the flags replaces the process-wide set, so web requests made afterwards
            // offer only TLS 1.1 and 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11
                                                   | SecurityProtocolType.Tls12;
            // Exceptions on the UI thread and unhandled exceptions on any other thread go to the
            // same handler.
            Application.ThreadException += (sender, ev) => MainController.handleUnhandledExceptions(sender, ev.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, ev) => MainController.handleUnhandledExceptions(sender, (Exception)ev.ExceptionObject);
            MainController.licenseManagment = new LicenseManagment();

            // A log file that exists at start is deleted, so each run writes into a fresh log.
            if (File.Exists(MainController.LogFilePath))
                File.Delete(MainController.LogFilePath);
            #endregion

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);


            // This runs before PluginFactory.getInstance further down creates the factory.
            PluginFactory.applyPendingUpdates();
            MainController main = MainController.getInstance();
            MainSettings settings = loadSettings(main);
            // A null result ends startup without showing any window.
            if (settings == null)
                return;
            // The proxy is set before the plugin factory is created and before any update check
            // starts.
            Program.applyProxySettings(settings);
            PluginFactory.getInstance();

            if (settings.FirstRun)
            {
                //check for updates
                new UpdateCheckDialog().ShowDialog();

                // A cancelled wizard disposes the controller and quits before the controller is
                // initialized.
                if (!firstRun(settings))
                {
                    main.Dispose();
                    return;
                }
            }
            else
            {
                try
                {
                    // Later runs check without blocking and with the default update URL; an
                    // exception here is only written to the console.
                    Program.checkForUpdate_main();
                }
                catch (Exception e) { Console.WriteLine(e); }//silently fail on update 
            }
            
            

            main.initialize(settings);

            if (!settings.checkSettings())
            {
                main.Dispose();
                return;
            }
            settings.setDefaultPlayer();


            // When plugin updates are pending, this process disposes the controller, starts a new
            // copy of the executable and returns without opening a window.
            if (settings.checkPluginUpdates())
            {
                main.Dispose();
                
                Process.Start(Application.ExecutablePath);
                return;
            }


            MainWindow main_window = new MainWindow(true);


            main.interfaceManager.startActiveInterfaces();
            main.connectionManager.init(settings.ConnectionSettings);

            MainController.writeDebug("working directory: ", Directory.GetCurrentDirectory());

            // Blocks on the message loop until the main window closes.
            Application.Run(main_window);
        }


        /// <summary>
        /// Host and port must both be non-blank. For example, host "proxy" and port "8080" become
        /// the address "proxy:8080", with local addresses bypassed. If either is blank, an existing
        /// default proxy is set to null, which also turns off any system proxy for WebRequest.
        /// </summary>
        public static void applyProxySettings(MainSettings settings = null)
        {
            if (settings == null)
                settings = MainSettings.getCurrent();

            if (!string.IsNullOrWhiteSpace(settings.DownloadSettings.ProxyHost) && !string.IsNullOrWhiteSpace(settings.DownloadSettings.ProxyPort))
            {
                MainController.writeDebug("Program", "Apply proxy settings");
                WebRequest.DefaultWebProxy = new WebProxy(settings.DownloadSettings.ProxyHost + ":" + settings.DownloadSettings.ProxyPort, true);
            }
            else if (WebRequest.DefaultWebProxy != null)
            {
                MainController.writeDebug("Program", "Removing proxy settings");
                WebRequest.DefaultWebProxy = null;
            }
        }


        static bool firstRun(MainSettings settings)
        {
            // Modal setup dialog
            if (!View.SetupWizard.Tools.Show_FirstTimeWizard())
                return false;

            settings.saveSettings();
            return true;
        }

        /// <summary>
        /// A SerializationException offers a reset to default settings, a
        /// MissingInternetConnectionException asks whether to continue, and any other exception is
        /// swallowed. Apart from accepting the defaults, every path through the catch returns null.
        /// </summary>
        static MainSettings loadSettings(MainController main)
        {

            MainController.writeDebug("Program", "Start loading settings: ");

            try
            {
                return MainSettings.getCurrent();
            }
            catch (Exception ex)
            {
                if (ex is System.Runtime.Serialization.SerializationException)
                {
                    MainController.writeDebug("Program", "Invalid settings found, error was: " + ex);
                    if (MessageBox.Show("Invalid settings file found. Should they be replaced by the default settings?", "Invalid settings found", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        MainSettings.createDefaultSettings();
                        return MainSettings.getCurrent();
                    }
                    else
                    {
                        main.Dispose();
                        return null;
                    }
                }
                else if (ex is TeltaVo.Exceptions.MissingInternetConnectionException)
                {
                    MainController.writeDebug("Program", "No connection to the internet on startup detected");
                    if (MessageBox.Show("An error occured, because no internet connection could be established.\nShould the programe start anyway?", "Missing internet conenction", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        main.Dispose();
                        return null;
                    }
                }
            }
            return null;
        }

        


        public static void checkForUpdate_main(bool nonBlocking = true, string updateURL = null, Func<bool, bool> checkresultCallback = null)
        {
            Version currentVersion = Version.Parse(Properties.Resources.Version);


            string[] commandlineargs = System.Environment.GetCommandLineArgs();

            for (int i = 0; i < commandlineargs.Length; i++)
            {
                // Only the first "-customUpdate" followed by a value overrides updateURL; a
                // trailing "-customUpdate" with nothing after it is ignored.
                if (commandlineargs[i] == "-customUpdate" && commandlineargs.Length > (i + 1))
                {
                    updateURL = commandlineargs[i + 1];
                    break;
                }
            }

            // A blank URL, whether passed in or taken from the arguments, falls back to the URL
            // stored in the resources.
            if (string.IsNullOrWhiteSpace(updateURL))
            {
                updateURL = Properties.Resources.UpdateURL;
            }

            try
            {
                string exePath = Assembly.GetEntryAssembly().Location;
                // When started as livestreamergui.exe, the updater is pointed at TeltaVo.exe
                // in the same folder.
                if (exePath.ToLower().EndsWith("livestreamergui.exe"))
                {
                    exePath = Path.Combine(Path.GetDirectoryName(exePath), "TeltaVo.exe");
                }

                string[] files = {
                    Path.Combine(Path.GetDirectoryName(exePath), "Microsoft.Win32.TaskScheduler.dll")
                };

                MainController.writeDebug("Program", "Starting updater");
                if (nonBlocking)
                {
                    // Errors reported through this callback wait until the controller is
                    // initialized before informing the user, because the check can finish while
                    // startup is still running.
                    Updater.checkForUpdates_NonBlocking(currentVersion, updateURL, exePath, files, (ex) =>
                    {
                        MainController.WaitTillProgrameInitialized();
                        MainController.getInstance().informUser(new Model.Message("Error while checking for updates", "Following error occured while checking for updates: " + ex.Message, Model.Message.MessageType.Error));


                    }, Properties.Resources.TaskbarIcon1, MainController.IsInstalled, exit, checkresultCallback);
                }
                else
                {
                    // The blocking variant receives the same arguments except the error callback;
                    // its failures only reach the catch below.
                    Updater.checkForUpdates(currentVersion, updateURL, exePath, files, Properties.Resources.TaskbarIcon1, MainController.IsInstalled, exit, checkresultCallback);
                }
            }
            catch (Exception ex)
            {
                MainController.writeDebug("Program", "Error occured while starting updater: " + ex.Message);
            }
        }


        /// <summary>
        /// Exit is called on the controller before the new process starts in the same working
        /// directory. The old window then closes, or the process ends at once when no window
        /// exists.
        /// </summary>
        public static void restart()
        {
            MainController.Exit();
            ProcessStartInfo info = new ProcessStartInfo(Application.ExecutablePath);
            info.WorkingDirectory = Directory.GetCurrentDirectory();
            Process.Start(info);
            if (MainWindow.WindowInstance != null)
            {
                MainController.writeDebug("Program", "Closing main window");
                MainWindow.WindowInstance.Close();
            }
            else
                Environment.Exit(0);
        }

        /// <summary>
        /// BeginInvoke queues Close on the window's thread and returns without waiting, so the
        /// final log line can be written before the window has closed. On the Environment.Exit path
        /// that line is never reached.
        /// </summary>
        public static void exit()
        {
            MainController.writeDebug("Program", "Start exiting, wait for program");
            if (MainWindow.WindowInstance != null)
            {
                MainController.WaitTillProgrameInitialized();

                MainController.writeDebug("Program", "Closing main window");
                MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                {
                    MainWindow.WindowInstance.Close();
                }));
            }
            else
                Environment.Exit(0);
            MainController.writeDebug("Program", "Exit");
        }

    }
}
