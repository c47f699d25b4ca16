/*
 * Watches system-wide keyboard events and runs an action when the keys held down match a
 * configured combination. refreshHotkeys rebuilds the HotKeys table from the fixed combinations in
 * GlobalHotkey_Settings plus the "keys" parameter of each registered trigger. start builds the
 * table and then attaches handleKeyDown and handleKeyUp to the global hook; end detaches them and
 * raises closed. On a match, handleKeyDown runs the action on the thread pool and starts a fresh
 * combination. The actions either enqueue commands on the main controller or marshal onto the main
 * window's thread.
 */
using LansaRio.MouseKeyHook;
using Gma.System.MouseKeyHook;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands.GUI;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Controller.Commands.Search;
using TeltaVo.Model;
using TeltaVo.Model.Settings;
using TeltaVo.Model.Tasks;
using TeltaVo.View;
using TeltaVo.View.Components;
using TeltaVo.View.Components.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;


using static TeltaVo.Model.Tasks.EventTrigger;
using static TeltaVo.Model.Tasks.TaskWrapper;

namespace TeltaVo.Plugins.UserInterfaces
{
    public class GlobalHotkeys : InterfacePlugin, EventSourcePlugin, IDisposable
    {
        public const String PLUGIN_NAME = "Global Hotkeys";

        #region  Fields
            
        /// <summary>
        /// Created by registerHotkeys, so it stays null until start runs; unregisterHotkeys checks
        /// for that.
        /// </summary>
        Gma.System.MouseKeyHook.IKeyboardMouseEvents globalEvents;
        /// <summary>
        /// Taken only in end, around unhooking.
        /// </summary>
        object locker = new object();
        /// <summary>
        /// refreshHotkeys replaces this with a new dictionary and fills it one entry at a time;
        /// when a duplicate throws, the filling stops and only the entries added before it remain.
        /// </summary>
        private Dictionary<KeyCombination, Action> HotKeys = new Dictionary<KeyCombination, Action>();
        /// <summary>
        /// Keys seen down and not yet released, updated by addKeys and removeKeys; replaced with an
        /// empty combination after each hotkey fires.
        /// </summary>
        private KeyCombination currentlyPressedKeys = new KeyCombination(null);
        #endregion

        #region Constructor
        /// <summary>
        /// Starts with default settings and not running; the hook is only attached by start.
        /// </summary>
        public GlobalHotkeys()
        {
            Settings = new GlobalHotkeys_Settings();
            Running = false;
        }
        #endregion
        #region Plugin Members
                
        public event Action<InterfacePlugin> closed;

        public String Name
        {
            get { return PLUGIN_NAME;  }
        }

        public bool Paused { get; set; }

        public GlobalHotkeys_Settings GlobalHotkey_Settings { get; set; }

        /// <summary>
        /// The setter casts, so assigning settings of another type throws InvalidCastException.
        /// </summary>
        public PluginSettings Settings
        {
            get
            {
                return GlobalHotkey_Settings;
            }
            set
            {
                GlobalHotkey_Settings = (GlobalHotkeys_Settings)value;
            }
        }

        /// <summary>
        /// Only stores the settings; no hotkeys exist until start or refreshHotkeys runs.
        /// </summary>
        public void initialize(PluginSettings settings)
        {
            Settings = settings;
        }

        #endregion
        #region EventSource Members

        public bool Running { get; private set; }

        /// <summary>
        /// Called by each custom trigger's action with this plugin and that trigger.
        /// </summary>
        public TaskWrapper.TriggeringHandler EventCallback { get; set; }

        public String ES_Description
        {
            get { return "This lets you execute tasks, when a button or a combination of buttons "
                       + "is pressed. This also works whenever TeltaVo runs, no matter if it has no "
                       + "focus or is minimized.";
            }
        }

        private List<EventTrigger> _customTrigger = new List<EventTrigger>();

        /// <summary>
        /// Reads as false while no settings are set, and the setter does nothing then.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return (GlobalHotkey_Settings != null && GlobalHotkey_Settings.IsActivated);
            }
            set
            {
                if (GlobalHotkey_Settings != null)
                    GlobalHotkey_Settings.IsActivated = value;
            }
        }

        /// <summary>
        /// Rebuilds the table at once, so a combination already in use is reported through
        /// informUser right away.
        /// </summary>
        public void RegisterTrigger(EventTrigger trigger)
        {
            _customTrigger.Add(trigger);
            refreshHotkeys();
        }

        /// <summary>
        /// A null argument clears every trigger. The table is not rebuilt here, so removed
        /// combinations stay in HotKeys until the next refreshHotkeys or start.
        /// </summary>
        public void RemoveTrigger(EventTrigger trigger = null)
        {
            if (trigger == null)
            {
                _customTrigger.Clear();
                return;
            }
            _customTrigger.Remove(trigger);
        }

        /// <summary>
        /// Empty keys are skipped by _addToHotkeys, so a default trigger fires nothing until a
        /// combination is set.
        /// </summary>
        public EventTrigger GetDefautlTrigger()
        {
            return new EventTrigger(Name, new Dictionary<String, String>()
            {
                {"keys",""}
            });
        }

        public List<EventTrigger> GetTriggers()
        {
            return _customTrigger;
        }

        /// <summary>
        /// Returns a new editor on every call.
        /// </summary>
        public I_Eventsource_ParamEditor getTriggerEditView()
        {
            return new GlobalHotKeys_Parameter_View();
        }
        #endregion

        #region HotkeysHandling
        /// <summary>
        /// Null or blank strings add nothing; this is how the empty defaults in the settings leave
        /// an action without a hotkey.
        /// </summary>
        private void _addToHotkeys(ref Dictionary<KeyCombination, Action> hotkeys, String keys, Action act)
        {
            if (String.IsNullOrWhiteSpace(keys))
                return;

            var combination = new KeyCombination(keys);
            _addToHotkeys(ref hotkeys, combination, act);
        }

        /// <summary>
        /// Duplicates are found through KeyCombination's equality, and the exception carries the
        /// combination text for the error message.
        /// </summary>
        private void _addToHotkeys(ref Dictionary<KeyCombination, Action> hotkeys, KeyCombination comb, Action act)
        {
            if (hotkeys.ContainsKey(comb))
                throw new KeyCombinationInUseException("Combination " + comb.ToString() + " is already used!")
                {
                    KeyCombination = comb.ToString()
                };

            hotkeys.Add(comb, act);
        }

        /// <summary>
        /// Passing settings replaces the stored ones first. The entries are added in a fixed order,
        /// and a duplicate aborts the rest: if ToggleMainWindow and Close both use "F9", the Close
        /// entry throws, the user is informed, and every later entry (including all custom
        /// triggers) is missing.
        /// </summary>
        public void refreshHotkeys(GlobalHotkeys_Settings ghs = null)
        {

            if (ghs != null)
                GlobalHotkey_Settings = ghs;

            HotKeys = new Dictionary<KeyCombination, Action>();

            try
            {
                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.ToggleMainWindow_Combination,
                   () =>
                   {
                       // Actions run on thread-pool threads, so window state must be changed
                       // through Invoke on the form's UI thread.
                       MainWindow.WindowInstance.Invoke(new Action(() =>
                       {
                           if (MainWindow.WindowInstance.WindowState == FormWindowState.Minimized)
                               MainWindow.WindowInstance.WindowState = FormWindowState.Normal;
                           else
                           {
                               MainWindow.WindowInstance.WindowState = FormWindowState.Minimized;
                           }
                       }));
                   });

                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.TogglePreviewWindow_Combination,
                       () => TaskbarPreviewWindow.ToggleVisbility()
                   );

                // Only enqueues the command, so the key hook returns without waiting for it to
                // run.
                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.Toogle_HideEverything,
                    () =>
                    {
                        var mainController = MainController.getInstance();
                        mainController.commandQueue.enqueueCommand(new HideEverything());
                    }
                );
                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.Close_Combination, () =>
               {
                   MainWindow.WindowInstance.Invoke(new Action(() =>
                   {
                       MainWindow.WindowInstance.Close();
                   }));
               });

                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.PlayLastEntry_Combination, () =>
               {
                   // Plays the last entry of the current playlist; an empty playlist does nothing.
                   var playlist = MainController.getInstance().playlistController.CurrentPlaylist.Entries;
                   if (playlist.Count == 0)
                       return;

                   var lastEntry = playlist.Last();
                   var command = new PlayStream(lastEntry);
                   MainController.getInstance().commandQueue.enqueueCommand(command);
               });

                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.BossKeyCombination, () =>
               {
                   // Only the first player counts: its remote control's visibility decides between
                   // hide and show, and a player without a remote control is left alone.
                   var ctrl = MainController.getInstance().playerManager.getPlayers();
                   if (ctrl.Count <= 0)
                       return;

                   var player = ctrl.First();
                   if (player.RemoteControl != null)
                   {
                       if (player.RemoteControl.IsVisible)
                       {
                           var command = new HidePlayer();
                           MainController.getInstance().commandQueue.enqueueCommand(command);
                       }
                       else
                       {
                           var command = new ShowPlayer();
                           MainController.getInstance().commandQueue.enqueueCommand(command);
                       }
                   }
               });


                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.ToggleMuteAllPlayer_Combination, () =>
               {
                   var command = new ToggleMutePlayer();
                   MainController.getInstance().commandQueue.enqueueCommand(command);
               });


                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.CloseAllPlayer_Combination, () =>
               {
                   // Enqueues one ClosePlayer per player currently known to the player manager.
                   foreach (var ctrl in MainController.getInstance().playerManager.getPlayers())
                   {
                       var command = new ClosePlayer(ctrl.RemoteControl);
                       MainController.getInstance().commandQueue.enqueueCommand(command);
                   }
               });

                _addToHotkeys(ref HotKeys, GlobalHotkey_Settings.Search_ShowQuicksearch, () =>
               {
                   var command = new Search_showQuicksearchGUI();
                   MainController.getInstance().commandQueue.enqueueCommand(command);
               });


                // A trigger without a "keys" entry is skipped; one with empty keys is skipped by
                // the string overload.
                foreach (var et in _customTrigger)
                {
                    String keys = "";
                    if (et.TriggerParams.TryGetValue("keys", out keys))
                    {
                        // Since C# 5 each foreach iteration has its own et, so every action
                        // reports its own trigger to EventCallback.
                        _addToHotkeys(ref HotKeys, keys, () => EventCallback(this, et));
                    }
                }

            }
            catch (KeyCombinationInUseException kciue)
            {
                // Shows the clashing combination to the user instead of letting the exception
                // escape to callers such as start.
                MainController.getInstance().informUser(new Model.Message(
                    "Error in global hotkeys settings",
                    "Key combination '" + kciue.KeyCombination + "' used multiple times.",
                    Model.Message.MessageType.Error
                    ));
            }
        }
        #endregion

        #region Start End
        /// <summary>
        /// The table is built before the handlers are attached, so the first key event already sees
        /// the current settings and triggers.
        /// </summary>
        public void start()
        {
            refreshHotkeys();
            registerHotkeys();
            Running = true;
        }

        /// <summary>
        /// Example with the default boss key "LControlKey + B": pressing left Control adds it and
        /// matches nothing, then pressing B makes the held keys equal the entry, and the event is
        /// marked handled, the action is queued and the held keys start empty again.
        /// </summary>
        public void handleKeyDown(object sender, KeyEventArgs e)
        {
            if (Paused)
                return;

            currentlyPressedKeys.addKeys(e);

            KeyCombination triggeredComb = null;
            // Linear scan using KeyCombination.Equals against every entry.
            foreach (var key in HotKeys.Keys)
                if (key.Equals(currentlyPressedKeys))
                    triggeredComb = key;


            if (triggeredComb != null)
            {
                e.Handled = true;
                // Task.Run keeps the hook callback short; the action itself runs on a pool thread.
                Task.Run(HotKeys[triggeredComb]);
                currentlyPressedKeys = new KeyCombination(null);
            }
        }

        public void handleKeyUp(object sender, KeyEventArgs e)
        {
            if (Paused)
                return;

            currentlyPressedKeys.removeKeys(e);
        }

        public void registerHotkeys()
        {
            globalEvents = Hook.GlobalEvents();
            globalEvents.KeyDown += handleKeyDown;
            globalEvents.KeyUp += handleKeyUp;
        }


        public void unregisterHotkeys()
        {
            if (globalEvents == null) return;
            globalEvents.KeyDown -= handleKeyDown;
            globalEvents.KeyUp -= handleKeyUp;
        }

        /// <summary>
        /// The text is parsed into a KeyCombination, so the check uses combination equality rather
        /// than string comparison.
        /// </summary>
        public bool checkIfInUse(String combination)
        {
            return checkIfInUse(new KeyCombination(combination));
        }

        public bool checkIfInUse(KeyCombination kc)
        {
            // Only an unbuilt table is treated as free; an empty one also returns false below.
            if (HotKeys == null)
                return false;

            return (HotKeys.ContainsKey(kc));
        }

        /// <summary>
        /// Running is cleared and closed is raised even if the hook was never attached.
        /// </summary>
        public void end()
        {
            Console.WriteLine("Global hotkeys stopped");
            lock (locker)
            {
                unregisterHotkeys();
            }
            Running = false;

            if (closed != null)
                closed(this);
        }
        #endregion

        /// <summary>
        /// Disposing is the same as end.
        /// </summary>
        public void Dispose()
        {
            end();
        }
    }
}
