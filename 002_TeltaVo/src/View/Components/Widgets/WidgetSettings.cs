/*
 * Lazily creates one shared, ordered list of widget settings. It is loaded from a JSON file in the
 * app data folder and saved back when MainController raises Exiting. The file holds an object
 * whose "WidgetSettings" array has one single-property object per widget; the property name is the
 * widget's name and its value holds the settings. Loading turns each entry into a name and value
 * pair, creates a fresh plugin of that name and fills its settings. Saving reverses this, finding
 * each widget's name by the type of its settings and dropping excluded properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LansaRio.Serialization;
using TeltaVo.Controller;
using TeltaVo.Model;
using Newtonsoft.Json.Linq;
using System.IO;

namespace TeltaVo.View.Components.Widgets {
    public class WidgetSettings {
        #region Path

        public const string WIDGETSETTINGS_FILENAME = "WidgetSettings.ini";
        public const string WIDGETSETTINGS_JSONNAME = "WidgetSettings";

        public static string WidgetSettingsPath { get { return Path.Combine(MainController.AppDataPath, WIDGETSETTINGS_FILENAME); } }

        #endregion

        #region Singleton

        static WidgetSettings() { }

        private static WidgetSettings instance;
        /// <summary>
        /// First read loads the file. A missing file gives an empty list. A file that fails to
        /// parse gives the user an error message and an empty list (settings stays null, and the
        /// constructor replaces null with an empty list).
        /// </summary>
        public static WidgetSettings Instance {
            get {
                if (instance == null) {
                    var path = WidgetSettingsPath;
                    if (File.Exists(path)) {
                        var settingsString = File.ReadAllText(path);
                        List<WidgetSettingsParent> settings = null;
                        try {
                            settings = loadSettings(settingsString);
                        } catch (Exception ex) {
                            MainController.getInstance().informUser(new Message(
                                "Error loading Widget settings.",
                                "Will use default settings.\n" + "Error was: " + ex,
                                Message.MessageType.Error));
                            // Not hooked to exit, so the unreadable file is kept unless the user
                            // changes widgets (TaskbarPreviewWindow.Dismiss saves the list).
                            instance = new WidgetSettings(settings);
                            return instance;
                        }
                        instance = new WidgetSettings(settings);
                    } else {
                        instance = new WidgetSettings(new List<WidgetSettingsParent>());
                    }
                    // Runs only when the instance is first created, so the exit handler is
                    // attached once.
                    MainController.Exiting += MainController_Exiting;
                }
                return instance;
            }
        }

        private static void MainController_Exiting() {
            Instance.save();
        }

        #endregion

        public List<WidgetSettingsParent> ListOfSettings { get; private set; }

        /// <summary>
        /// Any negative index appends. An index greater than the list's count makes List.Insert
        /// throw.
        /// </summary>
        public void registerWidget(WidgetSettingsParent settings, int index = -1) {
            if (index > -1) {
                ListOfSettings.Insert(index, settings);
            } else {
                ListOfSettings.Add(settings);
            }
        }

        public bool unregisterWidget(WidgetSettingsParent settings) {
            // Returns false when the settings are not in the list.
            return ListOfSettings.Remove(settings);
        }

        private WidgetSettings(List<WidgetSettingsParent> listOfSettings) {
            if (listOfSettings != null) {
                ListOfSettings = listOfSettings;
            } else {
                ListOfSettings = new List<WidgetSettingsParent>();
            }
        }

        #region JSON LOADING

        public static string getNameFromSettings(WidgetSettingsParent settings) {
            foreach (var pair in WidgetFactory.AvailableWidgets) {
                // Compares exact runtime types; a settings object of an unlisted type gives null.
                if (pair.Settings.GetType() == settings.GetType()) {
                    return pair.Name;
                }
            }

            return null;
        }

        public static List<WidgetSettingsParent> loadSettings(string settingsString) {
            var list = getSettingsDicts(settingsString);
            var result = new List<WidgetSettingsParent>();

            foreach (var item in list) {
                var settings = getWidgetSettingsParent(item.Item1, item.Item2);
                result.Add(settings);
            }

            return result;
        }

        public static List<Tuple<string, Dictionary<string, object>>> getSettingsDicts(string settingsString) {
            // Example: {"WidgetSettings":[{"Clock":{"WidgetHeight":100}}]} yields one pair
            // ("Clock", {WidgetHeight: 100}). Input with another shape makes these casts throw,
            // and Instance catches that.
            var settingsList = (JArray)((Dictionary<string, object>)JSON_Helper.parseJSON(settingsString))[WIDGETSETTINGS_JSONNAME];
            var result = new List<Tuple<string, Dictionary<string, object>>>();

            foreach (var item in settingsList) {
                // Only the first property of each array element is read.
                var jProp = (JProperty)((JObject)item).Children().First();
                var widgetName = jProp.Name;
                var values = jProp.Value.ToObject<Dictionary<string, object>>();

                result.Add(new Tuple<string, Dictionary<string, object>>(widgetName, values));
            }

            return result;
        }

        public static WidgetSettingsParent getWidgetSettingsParent(string controlName, Dictionary<string, object> values) {
            // A new plugin instance's settings supply the defaults, and the stored values
            // overwrite them in place through the ref argument.
            object settings = PluginFactory.getNewInstanceOf(controlName).Settings;
            JSON_Helper.JsonToObject(values, ref settings);
            return (WidgetSettingsParent)settings;
        }

        #endregion

        #region JSON Saving

        public void save() {
            saveSettings(ListOfSettings);
        }

        public static string getSettingsString(List<WidgetSettingsParent> settings) {
            JArray jArr = new JArray();

            foreach (var item in settings) {
                var widgetName = getNameFromSettings(item);
                var subDict = JSON_Helper.DictionaryFromObject(item, null, null);

                // Properties the settings object lists as excluded are left out of the file.
                foreach (var ignore in item.getExcludedProperties()) {
                    subDict.Remove(ignore);
                }

                JObject jObj = new JObject();
                jObj.Add(widgetName, JObject.FromObject(subDict));

                jArr.Add(jObj);
            }

            JObject main = new JObject() {
                { WIDGETSETTINGS_JSONNAME, jArr }
            };

            return main.ToString();
        }

        public static void saveSettings(List<WidgetSettingsParent> settings) {
            saveSettings(getSettingsString(settings));
        }

        public static void saveSettings(string settingsString) {
            // Replaces the whole file each time.
            File.WriteAllText(WidgetSettingsPath, settingsString);
        }

        #endregion
    }
}
