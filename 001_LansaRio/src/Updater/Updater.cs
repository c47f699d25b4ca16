using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Net;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Threading.Tasks;

using LansaRio.Net;
using Newtonsoft.Json;



namespace LansaRio.Updater { 
    /// <summary>
    /// This class provides all functionality to check for available updates and just automatically downloads them - if needed. The next restart of the application then actually installs/removes the files.
    /// </summary>
    public class Updater {


        #region fields

        public class UpdateInfo {

            
            Version version;
            /// <summary>
            /// Newer verison availalbe
            /// </summary>
            public Version Version { get { return version; } set { version = value; } }

            string linkToNewVersion;
            /// <summary>
            /// Link to new version (Zip archive)
            /// </summary>
            public string LinkToNewVersion { get { return linkToNewVersion; } set { linkToNewVersion = value; } }


            string changelog;
            /// <summary>
            /// Get/Set changelog. Set it to a link from which the changelog should be downloaded (as raw HTML string). To get the changelog the actual string is given back, the link has been replaced.
            /// </summary>
            public string Changelog {
                get {
                    var clogLink = changelog;

                    if (Uri.IsWellFormedUriString(clogLink, UriKind.Absolute))
                        changelog = Common.getSite(clogLink, TimeoutMs: 5000, UserAgent: UpdaterUserAgent);

                    if (changelog == null)
                        changelog = Common.getSite(clogLink, TimeoutMs: 5000, UserAgent: UpdaterUserAgent);

                    if (changelog == null)
                        changelog = "Error while downloading changelog. It can be found here: " + clogLink;

                        return changelog;
                    
                }

                set { changelog = value; }
            }
        }







        public const string UpdaterUserAgent = "TeltaVo Updater";
        static string updateFolder, updateFilePath,updaterScriptFile;

        /// <summary>
        /// Get path to folder containing application binary and data.
        /// </summary>
        public static string StartupPath { get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); } }
        /// <summary>
        /// Get path to folder where update files are written to.
        /// </summary>
        public static string UpdateFolder { get { if (updateFolder == null) updateFolder = Path.Combine(Path.GetTempPath(), "TeltaVo_Update"); return updateFolder; } }
        /// <summary>
        /// Get path to temporary packaged update file.
        /// </summary>
        public static string UpdateFilePath { get { if (updateFilePath == null)  updateFilePath = Path.GetTempFileName()+"_TeltaVo_Update.zip"; return updateFilePath; } }
        /// <summary>
        /// Get path to update script to replace current file with new ones.
        /// </summary>
        public static string UpdaterScriptFile { get { if (updaterScriptFile == null) updaterScriptFile = Path.GetTempFileName()+"_TeltaVo_Update.bat"; return updaterScriptFile; } }



        #endregion
        

        #region Update processing

        /// <summary>
        /// Download given file and unpack it
        /// </summary>
        /// <param name="linkToNewBinary">URL to file. Only HTTP URLs are supported. Content is assumed to be zip archive - no check is performed and exception will be thrown if assumtion fails.</param>
        /// <param name="progressChanged">Action called on updated in progress. Second argument is progress in percent</param>
        /// <param name="finished">Action called after finish of download/unpacking. If no error occured exception argument is null</param>
        public static void downloadUpdate(string linkToNewBinary, DownloadProgressChangedEventHandler progressChanged = null, Action<Exception> finished = null) {

            AsyncCompletedEventHandler completed = (sender, e) => {
                if (e.Error != null) {
                    if (finished != null) finished(e.Error);
                    return;                    
                }

                // remove old folder if available
                if (Directory.Exists(UpdateFolder)) Directory.Delete(UpdateFolder, true);

                // unzip update
                ZipFile.ExtractToDirectory(UpdateFilePath, UpdateFolder);
                File.Delete(UpdateFilePath);

                if (finished != null) finished(null);
            };

            // Copy file with System System.IO or download with HTTP
            if (!Tools.isLocalFile(linkToNewBinary))
                LansaRio.Net.Tools.downloadFile(linkToNewBinary, UpdateFilePath, progressChanged, completed);
            else {
                File.Copy(linkToNewBinary, UpdateFilePath, true);
                completed(null, new AsyncCompletedEventArgs(null, false, null));
            }
        }



        public static void createExchangeScript(string updatedApplicationPath, string[] filesToRemove = null) {

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("@echo off");
            sb.AppendLine();
            sb.AppendLine("Title Updating, please wait...");
            sb.AppendLine();
            sb.AppendLine("echo Update started");
            sb.AppendLine("echo Waiting for application to close...");
            string pid = Process.GetCurrentProcess().Id.ToString();


            // code part taken from:https://stackoverflow.com/questions/3511137/check-for-a-program-not-running-in-a-batch-file
            sb.AppendLine(
@"
SET /A iterations=0
SET /A restTime=25

:loop
tasklist | find """ + pid + @""" >nul
if not errorlevel 1 (
  SET /A restTime=20-%iterations%*5
  echo ... waiting for another %restTime% seconds ...
  timeout /t 5 >nul
  SET /A iterations=%iterations%+1  
  IF /I ""%iterations%"" EQU ""4"" (    
    echo Application is still running, forcing it to close ...
    taskkill /PID "+pid+@"
    timeout /t 5 >nul
    tasklist | find """ + pid + @""" >nul
    if not errorlevel 1 (
      cls 
      color C         
      echo Error while updating
      echo _            
      echo Close this window and restart the application
      timeout /t 100 >nul
      exit 
    )    
    goto :closed
  )
  goto :loop
)

:closed
"   );
            sb.AppendLine("echo ... Application closed");


            sb.AppendLine("echo _");
            sb.AppendLine("echo Waiting three seconds to ensure nothing is in use anymore, please wait");
            sb.AppendLine("timeout 3");


            sb.AppendLine("echo Copy all new files...");
            sb.AppendLine("XCOPY \"" + UpdateFolder + "\\*\" \"" + StartupPath + "\" /Y /S");

            // retry one more time after a few second if error while copying files (e.g. ressources are still held directly after termination)
            sb.AppendLine("if errorlevel 1 (");
            sb.AppendLine(" echo ERROR while copying files, trying again in five seconds, please wait");
            sb.AppendLine(" timeout 5");
            sb.AppendLine(" XCOPY \"" + UpdateFolder + "\\*\" \"" + StartupPath + "\" /Y /S");
            sb.AppendLine(" if errorlevel 1 (");

            // exit without restarting because of erros (due to error, an application might be running using the old files which might create unexpected errors
            sb.AppendLine("     exit");
            sb.AppendLine("     echo ERROR while copying files");
            sb.AppendLine("     echo Please start applicaiton again and try updateing again. If you stuck in an update loop please inform the developer about it!");
            sb.AppendLine("     pause");
            sb.AppendLine("     exit");

            sb.AppendLine(" )");
            sb.AppendLine(")");


            sb.AppendLine("echo ... all files copied");
            sb.AppendLine("echo _");
            sb.AppendLine("echo Do cleanup...");
         
            sb.AppendLine("echo ...remove temp update folder...");
            sb.AppendLine("@RD /S /Q \"" + UpdateFolder + "\"" );
            if ((filesToRemove != null) && (filesToRemove.Length>0)) {

                // remove deleted files
                foreach (string file in filesToRemove) {
                    sb.AppendLine("del \"" + file + "\"");
                }
                sb.AppendLine("echo ...removed additional files...");

            }
            sb.AppendLine("echo ... finished cleanup");
            sb.AppendLine("echo _");
            sb.AppendLine("echo Update done, waiting three seconds before restarting application");
            sb.AppendLine("timeout 3");

            if (updatedApplicationPath != null) {

                sb.AppendLine("echo Restarting application...");
                string pathToApp = Path.GetDirectoryName(updatedApplicationPath);
                sb.AppendLine("cd \"" + pathToApp + "\"");
                sb.AppendLine("start \"restarting application\" \"" + updatedApplicationPath + "\" /B");
                sb.AppendLine("echo ... done");
                sb.AppendLine("echo _");
            }
            sb.AppendLine("echo Finally remove the update script. See ya next time...");
            sb.AppendLine("DEL \"%~f0\"");
     

            string bat = sb.ToString();
            File.WriteAllText(UpdaterScriptFile, bat);



        }



        public static void createExchangeScript_Unix(string updatedApplicationPath, string[] filesToRemove = null,string command=null,string startParam=null) {

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("echo \"Title Updating, please wait...\"");
            sb.AppendLine();
            sb.AppendLine("echo \"Update started\"");
            sb.AppendLine("echo \"Waiting for application to close...\"");
            
            string pid = Process.GetCurrentProcess().Id.ToString();
            
            // wait for our app to close
            sb.AppendLine("while ps -p "+pid+" > /dev/null; do sleep 2; done;");

            sb.AppendLine("echo \"... Application closed\"");


            sb.AppendLine("echo \"_\"");
            sb.AppendLine("echo \"Waiting three seconds to ensure nothing is in use anymore, please wait\"");
            sb.AppendLine("sleep 3");


            sb.AppendLine("echo \"Copy all new files...\"");
            sb.AppendLine("\\cp -r  \""+UpdateFolder+"/.\" \"" +StartupPath + "/\"");


            sb.AppendLine("echo \"... all files copied\"");
            sb.AppendLine("echo \"_\"");
            sb.AppendLine("echo \"Do cleanup...\"");

            sb.AppendLine("echo \"...remove temp update folder...\"");
            sb.AppendLine("rm -rf \"" + UpdateFolder + "\"");
            if ((filesToRemove != null) && (filesToRemove.Length > 0)) {

                // remove deleted files
                foreach (string file in filesToRemove) {
                    sb.AppendLine("rm -f \"" + file + "\"");
                }
                sb.AppendLine("echo \"...removed additional files...\"");

            }
            sb.AppendLine("echo \"... finished cleanup\"");
            sb.AppendLine("echo \"_\"");
            sb.AppendLine("echo \"Update done, waiting three seconds before restarting application\"");
            sb.AppendLine("sleep 3");

            if (updatedApplicationPath != null) {
                string pathToApp = Path.GetDirectoryName(updatedApplicationPath);
                sb.AppendLine("cd \"" + pathToApp + "\"");

                sb.AppendLine("echo \"Restarting application...\"");
                sb.AppendLine("sleep 1");

                sb.AppendLine(command + " "+startParam + " mono "+"\"" + updatedApplicationPath  +"\"");

                sb.AppendLine("sleep 1");
                sb.AppendLine("echo \"... done\"");
                sb.AppendLine("echo \"_\"");
            }
          

            string bat = sb.ToString();
            File.WriteAllText(UpdaterScriptFile, bat);

        }






        #endregion

        #region Utilities


    


        ///<summary>
        ///Simplest method to call. Check for updates, if founder ask user for update and install it. 
        ///</summary> 
        /// <param name="currentVersion">Current application verison.</param> 
        /// <param name="versionFileURL">A URL to a JSON file of the form {"current version":"x.x.x.x", "url":"http://URL_TO_ZIP.ZIP","changelog": "CHANGELOG_Text"}.</param>
        /// <param name="applicationPath">Path of application to run after update, might be null.</param> 
        /// <param name="filesToRemove">List of file which should be removed after update as well. This can be necessary in case the current application is loaded at execution start and changed during runtime (e.g. plugins shipped with old application version).</param>
        /// <param name="programeIcon">Icon which gets applied to window.</param>
        /// <param name="adminRightsNecessary">Flag whether to run update script with admin rights.</param>
        /// <param name="closeApplication">Lamda allowing to close the application programatically. Otherwise Enviroment.Exit(0) is called.</param>
        /// <param name="foundNewerCallback">Function invoked after a check on the versionfile. Parameter indicates whether a newer version has been found</param>
        public static void checkForUpdates(Version currentVersion, string versionFileURL,string applicationPath=null,string[] filesToRemove=null,Icon programeIcon=null,bool adminRightsNecessary=false,Action closeApplication=null,Func<bool,bool> foundNewerCallback=null) {





            // Check if update is available
            
            var isNewerResult = Updater.IsNewVersionAvailable(currentVersion, versionFileURL);

            if (!isNewerResult.Item1) {
                if (foundNewerCallback != null)
                    foundNewerCallback(false);

                return;
            }
           

            UpdateInfo info = isNewerResult.Item2;


            // Inform callback
            if ((foundNewerCallback != null)) {
                if (foundNewerCallback(true) == false)
                    return;
            }





            // Show updater form to download / carry out update
            UpdaterForm updater = new UpdaterForm(info.LinkToNewVersion) { Changelog=info.Changelog, Version=""+info.Version, CurrentVersion = currentVersion.ToString(), Icon = programeIcon };
            updater.ShowDialog();

            // Quit early if update has not been downloaded
            if (!updater.downloaded)
                return;






            // Setup update (e.g. write update script which replaces current executable with new version)
            if (applicationPath == null)
                applicationPath = Assembly.GetEntryAssembly().Location;
            if (filesToRemove == null)
                filesToRemove = new string[0];





            if(Common.RunningOnLinux==false) {
                createExchangeScript(applicationPath, filesToRemove);

                // Execute update script
                ProcessStartInfo ps = new ProcessStartInfo(UpdaterScriptFile);

                // Run update script elevated, necessary if application is installed globally in system folder
                if (adminRightsNecessary) {
                    ps.UseShellExecute = true;
                    ps.Verb = "runas";
                }
                try {
                    Process.Start(ps);
                } catch (Exception) { }
            }
             
            else {
                // xterm is most common... but gnome-termianl is nicer?


                string terminal = null;
                string argumentString="";
                string commandParameter = "";

                if (checkIfCommandAvailable("xterm", "-help")) {
                    terminal = "xterm";
                    argumentString = "-e bash '" + UpdaterScriptFile + "'";                    
                    commandParameter = "-e";

                }

                if (terminal == null) {
                    if (checkIfCommandAvailable("gnome-terminal", "--help")) {
                        terminal = "gnome-terminal";
                        argumentString = "-x bash '" + UpdaterScriptFile + "'";
                        commandParameter = "-x";
                      
                    }

                }

                if (terminal == null) {
                    if (checkIfCommandAvailable("konsole", "--help")) {
                        terminal = "konsole";
                        argumentString = "-e bash '" + UpdaterScriptFile + "'";
                        commandParameter = "-e";

                    }

                }

                if (terminal == null) {
                    if (checkIfCommandAvailable("terminal", "--help")) {
                        terminal = "terminal";
                        argumentString = "-e bash '" + UpdaterScriptFile + "'";
                        commandParameter = "-e";

                    }

                }


                if(terminal==null) 
                    throw new FileNotFoundException("No valid terminal to launch update in was found");
                

                
                createExchangeScript_Unix(applicationPath, filesToRemove,terminal,commandParameter);
                Console.WriteLine("Executing command: " + terminal + " " + argumentString);
                try {
                    
                    Process.Start(terminal, argumentString);
                  
                } catch (Exception) { }

                System.Threading.Thread.Sleep(500);
            }
           


            // Close application
            if (closeApplication != null) {
                Task.Run(closeApplication);              
            }
            else {

                Environment.Exit(0);
            }



        }

        /// <summary>
        /// Check if given executable cmd is available, e.g. in PATH enviroment or in working path.
        /// </summary>
        /// <param name="cmd">Command to execute</param>
        /// <param name="arguments">Arguments for given application</param>
        /// <returns>True if application is available</returns>
        public static bool checkIfCommandAvailable(string cmd, string arguments) {
            try {
               if( Common.executeBlocking(cmd,arguments).Item1==0)
                    return true; else return false;



            }catch(Exception ex) { Console.WriteLine("Error occured while executing command "+cmd+" :"+ex); return false; }


        }




        /// <summary>
        /// Check if newer version is available non blocking. Checking if newer version is available is a fast equality test of version text, updating UI or downloading update is blocking.
        /// </summary>
        /// <param name="currentVersion">Current application verison.</param>
        /// <param name="versionFileUrl">A URL to a JSON file of the form {"current version":"x.x.x.x", "url":"http://URL_TO_ZIP.ZIP","changelog": "CHANGELOG_Text"}.</param>
        /// <returns>Returns version update object. Use LinkToNewVersion to get link to newer version and Changelog to get the changelog. Use of application can be continued during update availaibilty test.</returns>
        public static Tuple<bool,UpdateInfo>  IsNewVersionAvailable(Version currentVersion, string versionFileUrl) {
            UpdateInfo info = Updater.getNewestVersion(versionFileUrl);

            // Early quit if we already run the newest version of the application
            if (info.Version <= currentVersion) { return new Tuple<bool,UpdateInfo>(false, null); }

            return new Tuple<bool, UpdateInfo>(true,info);

        }



        /// <summary>
        /// Run checkForUpdates in background. Exceptions thrown during the check or update are passed to exceptionCallback.
        /// </summary>
        /// <param name="currentVersion">Current application verison.</param>
        /// <param name="versionFileURL">A URL to a JSON file of the form {"current version":"x.x.x.x", "url":"http://URL_TO_ZIP.ZIP","changelog": "CHANGELOG_Text"}.</param>
        /// <param name="applicationPath">Path of application to run after update, might be null.</param>
        /// <param name="filesToRemove">List of file which should be removed after update as well.</param>
        /// <param name="exceptionCallback">Action invoked with exception occured while checking or updating.</param>
        /// <param name="icon">Icon which gets applied to window.</param>
        /// <param name="adminRightsNecessary">Flag whether to run update script with admin rights.</param>
        /// <param name="closeApplication">Lamda allowing to close the application programatically. Otherwise Enviroment.Exit(0) is called.</param>
        /// <param name="checkresultCallback">Function invoked after a check on the versionfile. Parameter indicates whether a newer version has been found</param>
        public static void checkForUpdates_NonBlocking(Version currentVersion, string versionFileURL, string applicationPath = null, string[] filesToRemove = null, Action<Exception> exceptionCallback = null, Icon icon = null, bool adminRightsNecessary = false, Action closeApplication = null, Func<bool, bool> checkresultCallback = null) {
            Task.Run(() => {
                try {
                    checkForUpdates(currentVersion, versionFileURL, applicationPath, filesToRemove, icon, adminRightsNecessary, closeApplication, checkresultCallback);
                } catch (Exception ex) {
                    if (exceptionCallback != null)
                        exceptionCallback(ex);
                }
            });
        }

        #endregion


        /// <summary>
        /// Checks against flatfile of format {"current version":"x.x.x.x", "url":"url_to_file"}.
        /// </summary>
        /// <param name="versionFileURL">Link to file containing JSON data to parse.</param>
        /// <returns>A version updater object containing changelog and link to new version. Version is getter of version information and LinkToNewVersion contains a link to an update archive.</returns>
        public static UpdateInfo getNewestVersion(string versionFileURL) {
            string text = null;

            // Assume local file
            if (Tools.isLocalFile(versionFileURL)) {
                text = File.ReadAllText(versionFileURL);
            }
            // assume web resource
            else {
                text = Common.getSite(versionFileURL, TimeoutMs: 100000, UserAgent: UpdaterUserAgent);
                if(text==null)
                    throw new Exception("No connection to update service.");

            }


            // parse file
            return getNewestVersionFromJSON(text);



        }


        /// <summary>
        /// Parse json string with interesting update data in it for further processing (e.g. comparing with current version)
        /// </summary>
        /// <param name="json">JSON string taken from server of format {"current version":"x.x.x.x", "url":"http://URL_TO_ZIP.ZIP","changelog": "CHANGELOG_Text / URL -> e.g. to php generating markdown /  htmlcontent of changelog -> downloaded automatically"}</param>
        /// <returns></returns>
        public static UpdateInfo getNewestVersionFromJSON(string json) {
            try {
                json = json.Replace("\r\n", "\n");

                var vars = LansaRio.Serialization.JSON_Helper.parseJSON(json);
                var result = new UpdateInfo() { LinkToNewVersion = vars["url"].ToString(),Changelog=vars["changelog"].ToString() };



                Version newVersion = Version.Parse(vars["current version"].ToString());
                result.Version = newVersion;


            


                return result;
            } catch (Exception) {
                throw new FormatException("Given update string is not well formed: \n" + json);
            }
        }



    }
}
