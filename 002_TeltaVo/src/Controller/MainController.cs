/*
 * Serves as the application's central hub: a lazily created single instance builds every manager
 * in its constructor, and initialize stores the settings once, initializes the playlist controller
 * and hooks a license reminder onto ProgramInitialized. Static properties resolve where data
 * lives. When a file named "installed" sits beside the executable, data goes to a per-user local
 * application data folder; otherwise it goes to the executable's own folder, and the log and
 * exception paths build on that choice. writeDebug serializes log output under one lock and sends
 * it to the console, the DebugMessageWritten event and the log file, while informUser routes
 * messages to listeners and the console by type. Exit raises Exiting before Dispose, which
 * releases initialization waiters and then disposes the managers.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using TeltaVo.Controller.Commands.IO;
using static LansaRio.Common;
using static TeltaVo.Properties.Resources;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace TeltaVo.Controller
{
    public class MainController : IDisposable
    {
        #region Singleton

        /// <summary>
        /// Stays null until getInstance first runs; handleUnhandledExceptions checks it to decide
        /// between an in-app message and a plain message box.
        /// </summary>
        private static MainController instance = null;

        public static MainController getInstance()
        {
            if (instance == null) instance = new MainController();
            return instance;
        }

        #endregion

        #region fields and properties

        /// <summary>
        /// Shared by every writeDebug call, so concurrent log lines are written one at a time and
        /// reportingLogError is read and set under the same lock.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// True only while a logging failure is being reported, so a failure raised while reporting
        /// returns at once instead of recursing.
        /// </summary>
        private static bool reportingLogError = false;
        private Model.MainSettings settings;
        /// <summary>
        /// Read by the handler that initialize adds to ProgramInitialized, so it must be assigned
        /// before initialization is signaled.
        /// </summary>
        public static LicenseManagment licenseManagment;
        #region managers

        public FavouriteManager favouriteManager { get; private set; }

        public FeedManager feedManager { get; private set; }

        public PlayerManager playerManager { get; private set; }

        public ResolverManager resolverManager { get; private set; }

        public PlaylistController playlistController { get; private set; }

        public ConverterManager converterManager { get; private set; }

        public InterfaceManager interfaceManager { get; private set; }

        public CommandQueue commandQueue { get; private set; }

        public ConnectionManager connectionManager { get; private set; }

        public SearchManager searchManager { get; private set; }

        public TaskManager taskManager { get; private set; }

        #endregion

        /// <summary>
        /// Gets the directory where the starting .exe lies in.
        /// </summary>
        public static string StartupPath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }

        /// <summary>
        /// Gets the appdatadirectory for the current application.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                // For example, with the marker file present, log.txt resolves under
                // LocalApplicationData\TeltaVo; without it, log.txt sits next to the executable.
                if (IsInstalled)
                    return LocalApplicationData_Directory;

                return StartupPath;
            }
        }

        private static string LocalApplicationData_Directory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TeltaVo");
            }
        }

        /// <summary>
        /// Caches the marker check for the whole process, so adding or removing the marker later
        /// has no effect until restart.
        /// </summary>
        private static bool? isInstalled = null;
        /// <summary>
        /// Current running SBR Version is installed.
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                // On Linux the application never counts as installed, so data always goes beside
                // the executable.
                if (RunningOnLinux)
                    return false;
                if (!isInstalled.HasValue)
                {
                    isInstalled = File.Exists(Path.Combine(StartupPath, "installed"));
                    // Creates the per-user folder on the first check, so later writes of log and
                    // exception files there find the directory.
                    if (isInstalled.Value && !Directory.Exists(LocalApplicationData_Directory))
                    {
                        Directory.CreateDirectory(LocalApplicationData_Directory);
                    }
                }
                return isInstalled.Value;
            }
        }

        /// <summary>
        /// Gets the directory where application exceptions are stored (appdatadir+exceptions)
        /// </summary>
        public static string ExceptionPath
        {
            get
            {
                return Path.Combine(AppDataPath, "Exceptions");
            }
        }

        /// <summary>
        /// Path to entry executable of TeltaVo.
        /// </summary>
        public static string StartupExeFile
        {
            get
            {
                return Process.GetCurrentProcess().MainModule.FileName;
            }
        }

        /// <summary>
        /// Path to the generated Log-File (appdatadir+log.txt)
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                return Path.Combine(AppDataPath, "log.txt");
            }
        }

        /// <summary>
        /// Path to current ExceptionFile (appdatadir+exceptions+Exception dd.MM.yyyy HH-mm-ss.txt)
        /// </summary>
        public static string ExceptionFilePath
        {
            get
            {
                if (!Directory.Exists(ExceptionPath)) Directory.CreateDirectory(ExceptionPath);
                // Creates the folder as a side effect. The name uses the current time to the
                // second in day.month.year order, with dashes instead of colons so it is a valid
                // file name, and two calls within the same second return the same path.
                return Path.Combine(ExceptionPath, "Exception " + DateTime.Now.ToString("dd.MM.yyyy HH-mm-ss", CultureInfo.InvariantCulture) + ".txt");
            }
        }
        #endregion

        public event Action<Model.Message> MessageCreated;

        /// <summary>
        /// Occurs when debug-message occurs.
        /// </summary>
        public static event Action<string> DebugMessageWritten;

        /// <summary>
        /// Called when the application starts shutting down.
        /// </summary>
        public static event Action Exiting;

        /// <summary>
        /// Called when the application gets initialized.
        /// </summary>
        public static event Action ProgramInitialized;

        /// <summary>
        /// Starts unset; once set it stays set, so waiters arriving later return immediately.
        /// </summary>
        private static ManualResetEvent waitTillInitialized = new ManualResetEvent(false);

        /// <summary>
        /// Use this function to wait for the application until it has been fully initialized.
        /// </summary>
        public static void WaitTillProgrameInitialized()
        {
            waitTillInitialized.WaitOne();
        }

        /// <summary>
        /// Invoke this function to set the application as initialized. Use this within an extension.
        /// </summary>
        internal static void SetProgrameInitialized()
        {
            // The event is set before ProgramInitialized is raised, so a handler that itself waits
            // for initialization does not block.
            waitTillInitialized.Set();
            if (ProgramInitialized != null) ProgramInitialized.Invoke();
        }

        /// <summary>
        /// Private, so instances come only through getInstance; every manager is built eagerly
        /// here, before any settings exist.
        /// </summary>
        private MainController()
        {
            commandQueue = new CommandQueue();
            favouriteManager = new FavouriteManager();
            feedManager = new FeedManager();
            playerManager = new PlayerManager();
            resolverManager = new ResolverManager();
            converterManager = new ConverterManager();
            playlistController = new PlaylistController();
            interfaceManager = new InterfaceManager();
            connectionManager = new ConnectionManager();
            searchManager = new SearchManager();
            taskManager = new TaskManager();
        }

        public void initialize(Model.MainSettings settings)
        {
            // Once settings are stored, later calls return immediately, so the playlist controller
            // and the license handler are set up at most once per instance.
            if (this.settings != null) return;

            writeDebug(this, "initializing version " + TeltaVo.Properties.Resources.Version + " ...");

            this.settings = settings;


            playlistController.initialize();

            writeDebug(this, "... initializing finished \n");

            // The license check runs on each raise of ProgramInitialized, not here, and it reads
            // licenseManagment at that moment.
            ProgramInitialized += () =>
            {
                if (licenseManagment.HasFullLicense)
                {
                    // Annual licenses with fewer than five whole days left get a reminder;
                    // lifetime and developer licenses report int.MaxValue and never qualify.
                    if (licenseManagment.RemainingFullLicenseDays < 5)
                    {
                        Task.Run(() =>
                        {
                            // Runs on a worker thread after five seconds, so the event handler
                            // returns immediately and the reminder arrives shortly after
                            // initialization.
                            Thread.Sleep(5000);
                            MainController.getInstance().informUser(new Model.Message("Full license is running out", "Your full license is running out in " + MainController.licenseManagment.RemainingFullLicenseDays + " days. Click here to get a new one.",
                                  Model.Message.MessageType.Info, new OpenLink("https://licensing.example/license/"), 600));
                        });
                    }
                }
                else
                {
                    // DidOldLicenseRanOut is true only for an annual license past its end time, so
                    // the default free license shows nothing here.
                    if (licenseManagment.DidOldLicenseRanOut)
                    {
                        Task.Run(() =>
                        {
                            Thread.Sleep(5000);
                            MainController.getInstance().informUser(new Model.Message("Your full license ran out", "Your full license ran out, thus TeltaVo runs as free version. Click here to get a new full license.",
                                  Model.Message.MessageType.Info, new OpenLink("https://licensing.example/license/"), 600));
                        });
                    }
                }
                
            };
        }

        /// <summary>
        /// Handles exceptions. Logs these into the default logFile and shows these to users.
        /// </summary>
        /// <param name="sender">Object causing the exception.</param>
        /// <param name="ex">The occured exception.</param>
        public static void handleUnhandledExceptions(object sender, Exception ex)
        {
            // Logs the exception first, so the copy made below already contains it.
            writeDebug(instance, ex.ToString());
            var filePath = ExceptionFilePath;
            try
            {
                // Snapshots the whole log into the timestamped file. An IOException, for example
                // from a file of that name created in the same second, is ignored, and the message
                // still names the path.
                File.Copy(LogFilePath, filePath);
            }
            catch (IOException)
            {
            }

            if (instance != null)
                instance.informUser(new Model.Message("Exception occured", "An exception occured and logged to: " + filePath, Model.Message.MessageType.Error));
            else
            {
                // Mainwindow is not initialized yet, start failed
                MessageBox.Show("Error occured before mainwindow was ready, check Exception log and restart.");
            }
        }

        /// <summary>
        /// Informs the user.
        /// </summary>
        /// <param name="message">The message that should be shown to the user.</param>
        public void informUser(Model.Message message)
        {
            // Listeners never receive Debug messages; Error and Debug messages also go through
            // writeDebug, while Info messages reach only the console.
            if (MessageCreated != null && message.Type != Model.Message.MessageType.Debug)
                MessageCreated.Invoke(message);

            switch (message.Type)
            {
                case Model.Message.MessageType.Error:
                    Console.Error.WriteLine(message.Title + " \t- " + message.Content);
                    writeDebug(this, message.Title + " \t- " + message.Content);
                    break;
                case Model.Message.MessageType.Info:
                    Console.Out.WriteLine(message.Title + " \t- " + message.Content);
                    break;
                case Model.Message.MessageType.Debug:
                    Console.Out.WriteLine(message.Title + " \t- " + message.Content);
                    writeDebug(this, message.Title + " \t- " + message.Content);
                    break;
            }
        }

        /// <summary>
        /// Writes the given string to DebugConsole and toFile.
        /// </summary>
        /// <param name="sender">Type of class to show as origin.</param>
        /// <param name="message">Text o be logged.</param>
        public static void writeDebug(object sender, string message)
        {
            lock (locker)
            {
                string s = "";
                // A string sender is used as is, any other object contributes its type name, and
                // null contributes nothing. For example, sender "MainController" with message
                // "disposing" gives "MainController disposing".
                if (sender is string) s += sender;
                else if (sender != null) s += sender.GetType().Name;
                s += " " + message;
                Console.WriteLine(s);
                if (DebugMessageWritten != null)
                    DebugMessageWritten.Invoke(s);
                try
                {
                    // Each file line starts with the local long time and ends with CRLF.
                    File.AppendAllText(LogFilePath, DateTime.Now.ToLongTimeString() + " - " + s + "\r\n");
                }
                catch (Exception ex)
                {
                    if (reportingLogError) return;
                    reportingLogError = true;
                    try
                    {
                        // This Error message calls writeDebug again on the same thread. The lock
                        // is reentrant, and the flag makes that nested call return if the file
                        // write fails again.
                        MainController.getInstance().informUser(new Model.Message(
                            "Critical Error while logging",
                            "A critical error occured while writing log, please restart TeltaVo, erro  was: " + ex.Message,
                            Model.Message.MessageType.Error));
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Cleared in finally, so a later logging failure can be reported again.
                        reportingLogError = false;
                    }
                }
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Closes the application and disposes all loaded resources.
        /// </summary>
        public static void Exit()
        {
            //run exit handlers before disposing anything
            if (Exiting != null) Exiting.Invoke();


            // Uses a string sender because Exit is static and has no object to name.
            writeDebug("MainController", "disposing MainController");
            // Requires getInstance to have run; Exiting handlers have already run while the
            // managers were still usable.
            instance.Dispose();
            writeDebug("MainController", "application exited successfully");
        }
        #endregion

        /// <summary>
        /// Signals initialization before disposing anything, which also raises ProgramInitialized
        /// and its handlers once more.
        /// </summary>
        public void Dispose()
        {
            //make sure nothing is waiting for Initialization anymore
            MainController.SetProgrameInitialized();

            commandQueue.Dispose();
            converterManager.Dispose();
            favouriteManager.Dispose();
            playlistController.Dispose();
            feedManager.Dispose();
            interfaceManager.Dispose();
            connectionManager.Dispose();
            searchManager.Dispose();

        }
    }
}
