/*
 * Persists and changes application settings. SaveSettings optionally runs another command first
 * and then writes the current settings, so the save includes that command's change. ChangeSettings
 * writes each path/value pair into the current settings, saves through SaveSettings when asked,
 * and then raises Finished on a thread-pool task. Its JSON_Init builds the pairs from a required
 * "settings" object.
 */
using global::TeltaVo.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TeltaVo.Controller.Commands.Settings {
    public class SaveSettings : ICommand {
        public ICommand command;

        /// <summary>
        /// command to saveSettings
        /// </summary>
        /// <param name="commandToSaveAfter">Command, after which the settings should be saved. Use reason: Object has been changed and the change should be saved</param>
        public SaveSettings(ICommand commandToSaveAfter = null) {
            this.command = commandToSaveAfter;
        }



        public string Name {
            get {
                return "SaveSettings";
            }
        }


        /// <summary>
        /// The wrapped command runs before saving so its change is part of what is written.
        /// </summary>
        public void execute() {
            if (command != null)
                command.execute();

            MainSettings.getCurrent().saveSettings();
        }
    }


    public class ChangeSettings : ICommand, InformsWhenFinished, JSON_Parsable {
        public string Name {
            get {
                return "ChangeSettings";
            }
        }

        public Dictionary<string, object> NewSettings { get; set; }
        public bool SaveSettings { get; set; }

        public ChangeSettings() { }

        /// <summary>
        /// Convenience form for changing a single setting, wrapped in a one-entry dictionary.
        /// </summary>
        public ChangeSettings(string settingsPath, object newValue, bool saveSettings = true) : this(new Dictionary<string, object> { { settingsPath, newValue } }, saveSettings) {

        }

        public ChangeSettings(Dictionary<string, object> newSettings, bool saveSettings = true) {
            this.NewSettings = newSettings;
            this.SaveSettings = saveSettings;
        }

        public event EventHandler<object> Finished;

        public void execute() {
            // Values are applied one key at a time in dictionary order. NewSettings must be set,
            // and the parameterless constructor leaves it null.
            foreach (var kvp in NewSettings)
                MainSettings.getCurrent().setSetting(kvp.Key,kvp.Value);

            if (this.SaveSettings)
                new SaveSettings().execute();

            if (Finished != null) {
                // Finished runs on a thread-pool thread with a null argument, so handlers may run
                // after execute returns and off the caller's thread.
                Task.Run(() => {
                    Finished(this, null);
                });
            }
        }

        public void JSON_Init(JObject parameter) {
            JObject jo = parameter;
            JToken settings = null;
            // A missing "settings" key throws. A present value that is not a JSON object fails at
            // the cast below.
            if (!((IDictionary<string, JToken>)jo).TryGetValue("settings", out settings)) {
                throw new Exception("Missing settings object");
            }

            this.NewSettings = new Dictionary<string, object>();

            foreach (KeyValuePair<string, JToken> kvp in (JObject)settings) {
                string key = kvp.Key;
                // Each value is expected to be a plain JSON value, whose underlying .NET value is
                // stored under its settings path.
                dynamic val = settings[key];
                NewSettings.Add(key, val.Value);
              
            }
        }

        public JSONCommand_Contract getContract() {
            return new JSONCommand_Contract(this.Name,"Sets the new values for the specified settings", new JSONCommand_Contract.Property []{
                new JSONCommand_Contract.Property("settings","object","A JSON object mapping settings path to new value",true)
            });
        }
    }

}
