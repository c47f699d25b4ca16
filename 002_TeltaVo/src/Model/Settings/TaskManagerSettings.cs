using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Model.Tasks;
using System;
using System.Collections.Generic;
using System.IO;

namespace TeltaVo.Model.Settings
{
    /// <summary>
    /// Saved tasks, stored as a "tasks" array in TaskSettings.ini under the app data folder.
    /// </summary>
    public class TaskManagerSettings
    {
        public const string TASKSETTINGS_FILENAME = "TaskSettings.ini";

        public static string SettingsPath { get { return Path.Combine(MainController.AppDataPath, TASKSETTINGS_FILENAME); } }

        /// <summary>
        /// Tasks queued before the settings load. After loadSettings sets this to null, any later
        /// Add throws.
        /// </summary>
        public static List<TaskWrapper> PreInitWrappers = new List<TaskWrapper>();

        public List<TaskWrapper> Tasks { get; set; }

        public bool SaveIntially { get; private set; }

        public TaskManagerSettings()
        {
            Tasks = new List<TaskWrapper>();
        }

        /// <summary>
        /// Create TaskSettings Object and load settings from file
        /// </summary>
        /// <returns>instance of TaskSettings class</returns>
        public static TaskManagerSettings loadSettings()
        {
            var ret = new TaskManagerSettings();
            // Pre-init tasks come first, so they precede the tasks read from file.
            ret.Tasks.AddRange(PreInitWrappers); // load any preinit tasks and save to get rid of all tasks in the preinit list
            if(PreInitWrappers.Count > 0)
            {
                // Flags that a save is needed so the pre-init tasks are persisted.
                ret.SaveIntially = true;
            }
            PreInitWrappers = null; // after that clear list and thus set it to null to allow future thread recognition

            if (!File.Exists(SettingsPath))
            {
                return ret; //no exception here bc if no settings are saved yet this is no exception
            }

            MainController.writeDebug("TaskManagerSettings", "found settings file");
            try
            {
                var content = File.ReadAllText(SettingsPath);
                // Tasks parsed before an error stay in the list. The error is reported to the
                // user, not thrown.
                fromJSON(content, ref ret);
            }
            catch (Exception ex)
            {
                MainController.getInstance().informUser(new Message("Error while reading TaskSettings.ini", 
                                                                     "Following error occured while loading settings file: " + ex.Message,
                                                                     Message.MessageType.Error));
            }
            // This line is logged even after an error was reported.
            MainController.writeDebug("TaskManagerSettings", "loaded taskmanager settings correctly");
            return ret;
        }


        /// <summary>
        /// Appends to settings.Tasks and does not clear it. Non-object entries are skipped.
        /// </summary>
        public static void fromJSON(string json, ref TaskManagerSettings settings)
        {
            JObject jsonObjct = null;
            try
            {
                jsonObjct = JObject.Parse(json);
            }
            //throws exception on illegal jsons
            catch (Exception)
            {
                MainController.writeDebug("TaskManagerSettings", "Error while reading TaskManagerSettings");
                throw;
            }

            if (jsonObjct["tasks"] is JArray)
            {
                foreach (var task in ((JArray)jsonObjct["tasks"]))
                {
                    if ((task is JObject))
                    {
                        //dont catch exceptions here bc only task wrappers are created->no file operations->incorrect or illegal tasks log handled in the wrappers caller
                        var tw = TaskWrapper.getTaskWrapper((JObject)task);
                        settings.Tasks.Add(tw);
                    }
                }
            }
        }

        /// <summary>
        /// Write this TaskSettings Object to the default filepath
        /// </summary>
        public void save()
        {
            var jsonText = getJsonText();
            File.WriteAllText(SettingsPath, jsonText);
        }

        public JObject getJSONObject()
        {
            var jar_just_tws = new JArray();
            foreach (var tw in Tasks)
            {
                jar_just_tws.Add(tw.getJSON());
            }
            return new JObject
            {
                { "tasks", jar_just_tws }
            };
        }
        public string getJsonText()
        {
            return getJSONObject() + "";
        }
    }
}
