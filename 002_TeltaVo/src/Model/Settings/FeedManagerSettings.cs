/*
 * Manages the feed-checking options and the list of feeds, stored as JSON in a file under the app
 * data folder. loadSettings starts from constructor defaults and, if the file exists, fills them
 * from its content. A read or parse failure is reported to the user, and the object is returned as
 * filled so far. saveSettings writes getJSONObject's text back, and getDeepCopy builds a new
 * object through a JSON round trip.
 */
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TeltaVo.Model.Settings
{
    public class FeedManagerSettings
    {
        public const string FEEDSETTINGS_FILENAME = "FeedSettings.ini";

        public static string SettingsPath { get { return Path.Combine(MainController.AppDataPath, FEEDSETTINGS_FILENAME); } }

        public bool CheckPeriodically { get; set; }
        public int SecondsBetweenChecks { get; set; }
        public bool CheckOnStartup { get; set; }
        public bool InformAboutNewLinks { get; set; }

        public List<Feed> AllFeeds { get; set; }

        /// <summary>
        /// creates default settings;
        /// </summary>
        private FeedManagerSettings()
        {
            // The constructor is private, so instances are made only through loadSettings,
            // fromJSON and getDeepCopy.
            AllFeeds = new List<Feed>();
            CheckPeriodically = true;
            // By default checks are three hours apart, which is 10800 seconds.
            SecondsBetweenChecks = 3 * 60 * 60;
            InformAboutNewLinks = false;
            CheckOnStartup = true;
        }

        /// <summary>
        /// loads settings from saved FeedSettings.ini
        /// </summary>
        /// <returns></returns>
        public static FeedManagerSettings loadSettings()
        {
            var ret = new FeedManagerSettings();
            if (!File.Exists(SettingsPath))
            {
                return ret;
            }

            MainController.writeDebug("FeedManagerSettings", "found settings file");
            try
            {
                // fromJSON fills this same default object, so a failure part-way leaves ret
                // holding whatever was read before the error.
                ret = fromJSON(File.ReadAllText(SettingsPath), ret);
            }
            catch (Exception ex)
            {
                MainController.getInstance().informUser(new Message("Error while reading feedSettings.ini",
                                                                    "Following error occured while loading settings file: " + ex.Message,
                                                                    Message.MessageType.Error));
            }
            MainController.writeDebug("FeedManagerSettings", "loaded feed settings correctly");
            return ret;
        }

        /// <summary>
        /// Creates a settingsobject from a saved json object
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static FeedManagerSettings fromJSON(string content, FeedManagerSettings ret = null)
        {
            // With no target object, a fresh default one is used. A target passed in keeps its
            // existing feeds and gets the new ones appended.
            if(ret == null)
            {
                ret = new FeedManagerSettings();
            }
            var jobj = JObject.Parse(content);

            // Feeds, CheckPeriodically and SecondsBetweenChecks are required, and a missing key
            // throws. Each array entry is cast with as JObject, so an entry that is not an object
            // reaches Feed.fromJObject as null.
            foreach (var entry in jobj["Feeds"].ToArray())
            {
                ret.AllFeeds.Add(Feed.fromJObject(entry as JObject));
            }
            ret.CheckPeriodically = jobj["CheckPeriodically"].ToObject<bool>();
            ret.SecondsBetweenChecks = jobj["SecondsBetweenChecks"].ToObject<int>();
            // Files without these two keys get the constructor values: true for CheckOnStartup and
            // false for InformAboutNewLinks.
            if (jobj["CheckOnStartup"] != null)
            {
                ret.CheckOnStartup = jobj["CheckOnStartup"].ToObject<bool>();
            }
            else
            {
                ret.CheckOnStartup = true;
            }
            if (jobj["InformAboutNewLinks"] != null)
            {
                ret.InformAboutNewLinks = jobj["InformAboutNewLinks"].ToObject<bool>();
            }
            else
            {
                ret.InformAboutNewLinks = false;
            }
            return ret;
        }

        /// <summary>
        /// Stores the current settings in FeedSettings.ini
        /// </summary>
        public void saveSettings()
        {
            var jsonText = getJsonText();
            // WriteAllText replaces any existing file, and IO errors propagate to the caller.
            File.WriteAllText(SettingsPath, jsonText);
        }

        public JObject getJSONObject() {
            var jar_just_tasks = new JArray();
            foreach (var entry in AllFeeds)
            {
                jar_just_tasks.Add(entry.getJObject(false));
            }

            return new JObject
            {
                { "Feeds", jar_just_tasks },
                { "CheckPeriodically", CheckPeriodically },
                { "SecondsBetweenChecks", SecondsBetweenChecks },
                { "InformAboutNewLinks", InformAboutNewLinks },
                { "CheckOnStartup", CheckOnStartup }
            };
        }
        public string getJsonText()
        {
            // Concatenating with an empty string calls JObject.ToString, which gives indented
            // JSON.
            return getJSONObject() + "";
        }
        public FeedManagerSettings getDeepCopy()
        {
            // The copy is rebuilt from text with a new feed list, so later edits to its settings
            // or list do not reach this object.
            return fromJSON(getJsonText());
        }
    }
}
