using System;
using System.IO;
using System.Linq;
using LansaRio;
using TeltaVo.Controller;
using Newtonsoft.Json.Linq;

namespace TeltaVo.Plugins.URLResolver
{
    /// <summary>
    /// Describes the release found at a script's Update_URL. NewVersion is not compared with the
    /// current version here; the caller decides whether it is newer.
    /// </summary>
    public class PhantomJS_Script_Update
    {
        private string completeScript;

        /// <summary>
        /// Loaded lazily from NewScriptPath on first read and cached. A null download result is not
        /// cached, so a later read tries again.
        /// </summary>
        public string CompleteScript
        {
            get
            {
                //check cache first
                if (completeScript != null) return completeScript;

                if (NewScriptPath == null) return null;

                string r = null;

                //the script can either be locally available or downloadable
                if (Common.IsPathValidLocalAbsolutePath(NewScriptPath))
                {
                    r = File.ReadAllText(NewScriptPath);
                }
                else {
                    r = Common.getSite(NewScriptPath);
                }
                //cache it for the future
                completeScript = r;
                return r;
            }
            set { completeScript = value; }
        }

        public System.Version NewVersion { get; set; }

        public string Updatefile_Path { get; set; }

        /// <summary>
        /// Download URL or absolute local path, where the new script can be found (can only occur in combination with Updatefile_Path property)
        /// </summary>
        public string NewScriptPath { get; set; }

        public string ScriptFilename { get; set; }

        public string Changelog { get; set; }

        public static PhantomJS_Script_Update fromScript(PhantomJS_Script script)
        {
            //do some basic checks first
            if (script.Update_URL == null || script.Version == null) return null;

            var r = new PhantomJS_Script_Update();
            r.Updatefile_Path = script.Update_URL;
            r.ScriptFilename = script.getFilenameOnly();
            var scriptString = "";

            //the update path might a URL or a local path
            if (Common.IsPathValidLocalAbsolutePath(script.Update_URL))
            {
                //update_path is a local file
                try
                {
                    scriptString = File.ReadAllText(script.Update_URL);
                }
                catch (IOException)
                {
                    MainController.writeDebug("PhantomJS_Script_Update", "Error while reading script update file '" + script.Update_URL + "'");
                    return null;
                }
            }
            else
            {
                //update_path is actually a URL, let's check
                scriptString = Common.getSite(script.Update_URL);
                if (scriptString == null)
                {
                    MainController.writeDebug("PhantomJS_Script_Update", "Error while downloading script update via '" + script.Update_URL + "'");
                    return null;
                }
            }

            var lines = scriptString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Count() <= 0) return null;

            //determine if the file used comments (direct script file) or to meta data (JSON file with version and script location of lated release)
            System.Version newVersion = null;
            // A leading "//" means the file is itself a full script with its own metadata line.
            // Anything else is treated as JSON release info.
            if (lines.First().StartsWith("//"))
            {
                // Goes through fromLines, so the update must pass the same three-line and JSON
                // header rules as a local script.
                var sScript = PhantomJS_Script.fromLines(script.Update_URL, lines);
                if (sScript == null) return null;

                if (sScript.Version == null)
                {
                    MainController.writeDebug("PhantomJS_Script_Update", "Missing Version parameter in script update file '" + script.Update_URL + "'");
                    return null;
                }

                newVersion = sScript.Version;
                r.NewScriptPath = script.Update_URL;
                // The fetched text is already the new script, so it is cached here to avoid a
                // second read of the same path.
                r.CompleteScript = scriptString;
            }
            else {
                //assume its a meta data JSON file containing information about the latest release
                try
                {
                    var ui = LansaRio.Updater.Updater.getNewestVersionFromJSON(scriptString);
                    newVersion = ui.Version;
                    r.Changelog = ui.Changelog;
                    r.NewScriptPath = ui.LinkToNewVersion;
                }
                catch (FormatException e)
                {
                    //update file has wrong syntax
                    MainController.writeDebug("PhantomJS_Script_Update", e.Message);
                    return null;
                }
            }

            r.NewVersion = newVersion;

            return r;
        }
    }

}
