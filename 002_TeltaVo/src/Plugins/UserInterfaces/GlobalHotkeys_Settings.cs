/*
 * Serializable settings for the global hotkeys plugin: one combination string per built-in action,
 * where an empty or null string leaves that action without a hotkey. Custom hotkeys are kept as
 * tasks in the task manager instead. getCustomCommands reads them back as (keys, macro) pairs, and
 * setCustomCommands replaces them all and saves. Assigning CustomCommandsJSON turns (keys, macro
 * JSON) pairs into task wrappers queued in TaskManagerSettings.PreInitWrappers.
 */
using Gma.System.MouseKeyHook;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Search;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.Model.Tasks;
using TeltaVo.View;
using TeltaVo.View.Components;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static TeltaVo.Model.Tasks.EventTrigger;
using static TeltaVo.Model.Tasks.TaskWrapper;

namespace TeltaVo.Plugins.UserInterfaces
{
     [Serializable]
    public class GlobalHotkeys_Settings : PluginSettings
    {
        public String ToggleMainWindow_Combination { get; set; }
        public String TogglePreviewWindow_Combination { get; set; }

        /// <summary>
        /// Not set in the constructor, so it starts null; refreshHotkeys treats null like an empty
        /// string.
        /// </summary>
        public string Toogle_HideEverything { get; set; }
        public String Close_Combination { get; set; }
        public String BossKeyCombination { get; set; }

        public String PlayLastEntry_Combination { get; set; }
        public String ToggleMuteAllPlayer_Combination { get; set; }
        public String CloseAllPlayer_Combination { get; set; }

        public String Search_ShowQuicksearch { get; set; }

        /// <summary>
        /// Has no getter. Each pair is keys then macro JSON; a null or empty list does nothing.
        /// </summary>
        public List<Tuple<string, String>> CustomCommandsJSON
        {
            set
            {
                if (value == null || value.Count == 0)
                    return;

                foreach (var macro in value)
                {
                    var keys = macro.Item1;
                    var json = macro.Item2;

                    Macro command = null;
                    try
                    {
                        command = Macro.FromJSON(json);
                    }
                    catch (Exception)
                    {
                        // An entry whose JSON fails to parse is skipped silently, and the other
                        // entries still load.
                        continue;
                    }

                    var wrapper = getTaskWrapper(keys, command);

                    // Only queued here; nothing in this class adds these wrappers to the task
                    // manager.
                    TaskManagerSettings.PreInitWrappers.Add(wrapper);
                }
            }
        }

        /// <summary>
        /// Only the boss key has a default combination; every other action starts empty and so has
        /// no hotkey.
        /// </summary>
        public GlobalHotkeys_Settings() : base(typeof(GlobalHotkeys), false)
        {
            BossKeyCombination = "LControlKey + B";
            ToggleMainWindow_Combination = "";
            TogglePreviewWindow_Combination = "";
            Close_Combination = "";
            ToggleMuteAllPlayer_Combination = "";
            CloseAllPlayer_Combination = "";
            PlayLastEntry_Combination = "";
            Search_ShowQuicksearch = "";
        }

        public override SettingsGUI getOptionsGUI()
        {
            return new GlobalHotKeys_Settings_GUI();
        }

        /// <summary>
        /// Throws if the task manager has no GlobalHotkeys event source. Each task's "keys"
        /// parameter is paired with its attached macro.
        /// </summary>
        public List<Tuple<String, Macro>> getCustomCommands()
        {
            var manager = MainController.getInstance().taskManager;
            var s = manager.GetEventSource(GlobalHotkeys.PLUGIN_NAME) as GlobalHotkeys;
            if (s == null)
                throw new Exception("Global Hotkeys is not registered");

            var result = new List<Tuple<string, Macro>>();

            var hotkeys = manager.GetAllTasks(GlobalHotkeys.PLUGIN_NAME);
            foreach (var hotkey in hotkeys)
            {
                var comb = hotkey.Trigger.TriggerParams["keys"];
                result.Add(new Tuple<string, Macro>(comb, hotkey.AttachedMacro));
            }

            return result;
        }

        /// <summary>
        /// All tasks of the hotkeys source are removed first, so the list given here becomes the
        /// complete set; settings are saved once after every task is added.
        /// </summary>
        public void setCustomCommands(List<Tuple<string, Macro>> commands)
        {
            var manager = MainController.getInstance().taskManager;
            var s = manager.GetEventSource(GlobalHotkeys.PLUGIN_NAME) as GlobalHotkeys;
            if (s == null)
                throw new Exception("Global Hotkeys is not registered");

            manager.Removetasks(s);

            foreach (var com in commands)
            {
                var wrapper = getTaskWrapper(com.Item1, com.Item2);
                manager.AddTask(wrapper, false);
            }

            manager.saveSettings();
        }

        /// <summary>
        /// Builds a task named after its keys, e.g. "Pressing F5" for keys "F5", with a Global
        /// Hotkeys trigger whose only parameter is "keys".
        /// </summary>
        private TaskWrapper getTaskWrapper(String keys, Macro macro)
        {
            var trigger = new Dictionary<String, String>();
            trigger.Add("keys", keys);

            var wrapper = new TaskWrapper(
                      "Pressing " + keys,
                      new EventTrigger(GlobalHotkeys.PLUGIN_NAME, trigger),
                      macro, true);

            return wrapper;
        }
    }
}
