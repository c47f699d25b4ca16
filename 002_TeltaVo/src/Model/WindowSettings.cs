using TeltaVo.Controller;
using TeltaVo.Plugins.Player;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaVo.Model
{
    [Serializable()]
    public class WindowSettings
    {
        //user defined
        public bool AlwaysOnTop { get; set; }
        /// <summary>
        /// Turning this off also clears LastURL, so a saved "false" together with a stale URL can't
        /// come back on load.
        /// </summary>
        private bool rememberLastURL;
        public bool RememberLastURL
        {
            get { return rememberLastURL; }
            set
            {
                rememberLastURL = value;
                // This setter runs in the constructor before LastURL is assigned, which is why the
                // constructor sets LastURL to "" right after.
                if (!rememberLastURL)  LastURL = "";
            }
        }
        public string LastURL { get; set; }
        public bool StartDirectly { get; set; }
        public bool TryNextQualityOnFailure { get; set; }
        public bool KeepInHistory { get; set; }
        public List<string> History { get; set; }
        public int MaxEntryCountHistory { get; set; }
        public bool MinimizeToTray { get; set; }
        public string LastSelectedPlayer { get; set; }

        /// <summary>
        /// If true, a sepparate Window is opended., which displays discovered streams in the Clipboard
        /// </summary>
        public bool AddLinksFromClipboard { get; set; }

        /// <summary>
        /// If true, the next stream is automatically added to taskbar, if a stream is stopped.
        /// </summary>
        public bool ContinousPlay { get; set; }
        /// <summary>
        /// If true, taskbar icons are only shown, if there are any streams active
        /// </summary>
        public bool StartMinimzed { get; set; }
        /// <summary>
        /// If true, playback is paused once, if the scheduler playes the next stream, 
        /// which would require more ressources than left in the plan.
        /// </summary>
        public bool StopBeforNextStream { get; set; }
        public bool ShowAddToFavouritesButton { get; set; }
        /// <summary>
        /// If false, a dialog is openend
        /// </summary>
        public bool DirectlyAddPlayerProfileToFavourite { get; set; }
        /// <summary>
        /// The program starts to try to stop the stream with that time until the end. 0= no timed stop
        /// </summary>
        public int SecondsBeforeStreamEnd { get; set; }
        [Description("If true, all players playing a certain entry are closed, when the entry is removed")]
        public bool ClosePlayersWhenEntryIsRemoved { get; set; }
        /// <summary>
        /// If true, closes all players at when the application is closed
        /// </summary>
        [Description("If true, all players opened by this programe will be closed together with it")]
        public bool ClosePlayerOnExit { get; set; }
        /// <summary>
        /// If true, all qualities without a video are ignored
        /// </summary>
        [Description("Hide Stream qualities, which have no video")]
        public bool Qualities_HideAudioOnly { get; set; }
        /// <summary>
        /// If true, all qualities without audio are ignored
        /// </summary>
        [Description("Hide Stream qualities, which have no audio")]
        public bool Qualities_HideVideoOnly { get; set; }
        /// <summary>
        /// If true, only the qualities the source offers are shown.
        /// </summary>
        [Description("Hide Stream qualities, which have are not originally in the source")]
        public bool Qualities_HideCustom { get; set; }
        /// <summary>
        /// If true, only the best qualities per resolution are shown.
        /// </summary>
        [Description("Hides all but the best Stream qualities per resolution")]
        public bool Qualities_HideRedundant { get; set; }
        /// <summary>
        /// If true, all qualities are shown - ignoring the previous settings
        /// </summary>
        [Description("All Stream qualities are shown, ignoring the previous settings")]
        public bool ShowAllQualities { get; set; }
      
        /// <summary>
        /// If true, the qualities are shown with an easy to read name instead of the resolution
        /// </summary>
        [Description("Displays only simple names for qualities ")]
        public bool Qualities_ShowEasyNames { get; set; }
        /// <summary>
        /// If true, the left shift must be pressed to resolve a copied link
        /// </summary>
        [Description("If true, the left shift key must be pressed while copying links to resolve them")]
        public bool ShiftPressedToAddLink { get; set; }

        [Description("If true, a small preview window is shown, if the mouse stays on the taskbaricon")]
        public bool ShowPreviewWindowWhenMouseOver { get; set; }

        [Description("If activated clicking with middle mouse will permanently open taskbar preview window. If not, clicking with left button permanently opens taskbar preview window and main window can only be opened with teh icons context menu.")]
        public bool UseMiddleMouseOnTaskbaricon { get; set; }

        [Description("Only messages of Error type are displayed to the user")]
        public bool OnlyShowErrorNotifications { get; set; }

        [Description("Only changes the favourite main window button to favorite")]
        public bool AmericanEnglish { get; set; }

        [Description("The maximal height of the Taskbar preview window, if below 100 or above the screen height, the maximal possible screen height is used")]
        public int PreviewWindow_MaxHeight { get; set; }
        [Description("If activated the notifications use the dark theme")]
        public bool UseDarkThemeNotifications { get; set; }
        [Description("If activated system build-in notifications are used")]
        public bool UseSystemNotifications { get; set; }
        [Description("If activated dark theme for preview window is used")]
        public bool UseDarkThemeForTaskbarPreviewWindow { get; set; }
        [Description("If activated dark theme for main window is used")]
        public bool UseDarkThemeForMainWindow { get; set; }

        [Description("If activated subtitles are automatically loaded on playback")]
        public bool AutomaticSubtitlesForPlayer { get; set; }
        [Description("The 2 digit language code of the preferred subtitle language for playback")]
        public string PreferredSubtitlesForPlayer { get; set; }

        [Description("If activated will ask via dialog for confirmation to close")]
        public bool AskBeforeClosing { get; set; }
        [TypeConverter(typeof(PlayerConverter))]
        public string DefaultPlayer 
        {
            get
            {
                // An empty or null name falls back to the plugin factory default, so the getter
                // never returns an empty name.
                return (String.IsNullOrEmpty(defaultPlayer)) ? PluginFactory.DefaultPlayerPluginName : this.defaultPlayer;
            }
            set { defaultPlayer = value; }
        }

        public string DefaultConnection 
        {
            get
            {
                // Same fallback rule as DefaultPlayer: an empty value means the factory's default
                // connection.
                return (String.IsNullOrEmpty(defaultConnection)) ? PluginFactory.DefaultConnectionPluginName : this.defaultConnection;
            }
            set { defaultConnection = value; }
        }

        public bool InformAboutLastPlaybackPosition {get; set;}
        public List<String> PlaybackPositions { get; set; }
        public int MaxPlaylistpositionsCount { get; set; }


        private static System.Drawing.Size windowBorderSize;
        private string defaultPlayer;
        private string defaultConnection;

        /// <summary>
        /// The size is computed lazily from system metrics and then cached in a static field. An
        /// empty size (0x0) means not yet set.
        /// </summary>
        public static System.Drawing.Size getWindowBorderSize()
        {
            if (WindowSettings.windowBorderSize.IsEmpty)
            {
                // Width is two 3D borders. Height is the caption plus two 3D borders, e.g. a
                // caption of 23 with a border of 2 gives 27.
                WindowSettings.windowBorderSize = new System.Drawing.Size((SystemInformation.Border3DSize.Width * 2), (SystemInformation.CaptionHeight + (SystemInformation.Border3DSize.Height * 2)));
            }
            return WindowSettings.windowBorderSize;
        }

        /// <summary>
        /// This overwrites the cached estimate with the real border of a shown form. All instances
        /// share the value.
        /// </summary>
        internal static void setWindowBorderSize(System.Windows.Forms.Form mainWindow)
        {
            WindowSettings.windowBorderSize = LansaRio.GUI.WindowHelper.BorderSize(mainWindow);
        }

        /// <summary>
        /// Duplicates are ignored and keep their old position. New URLs go to the end, so index 0
        /// is the oldest entry.
        /// </summary>
        public void addToHistory(string url)
        {
            if (!this.History.Contains(url))
            {
                // A negative limit is clamped to 0 and stored back into the setting.
                MaxEntryCountHistory = (MaxEntryCountHistory < 0) ? 0 : MaxEntryCountHistory;
                // Trimming happens before the add, so the list ends at MaxEntryCountHistory + 1
                // entries. With the default of 10, the list can hold 11.
                while (History.Count > MaxEntryCountHistory)
                    History.RemoveAt(0);
                History.Add(url);
            }
        }

        public WindowSettings()
        {
            AlwaysOnTop = false;
            // This is set through the property setter, which only clears LastURL when the value is
            // false.
            RememberLastURL = true;
            LastURL = "";
            StartDirectly = false;
            KeepInHistory = false;
            History = new List<string>();
            TryNextQualityOnFailure = true;
            LastSelectedPlayer = "";
            MinimizeToTray = true;
            ClosePlayersWhenEntryIsRemoved = true;
            AddLinksFromClipboard = false;
            ContinousPlay = false;
            StartMinimzed = false;
            StopBeforNextStream = false;
            ShowAddToFavouritesButton = true;
            SecondsBeforeStreamEnd = 60;
            MaxEntryCountHistory = 10;
            ClosePlayerOnExit = true;
            Qualities_HideAudioOnly = true;
            Qualities_HideVideoOnly = true;
            Qualities_HideCustom = false;
            Qualities_HideRedundant = true;
            Qualities_ShowEasyNames = true;
            ShowAllQualities = false;
            ShiftPressedToAddLink = false;
            ShowPreviewWindowWhenMouseOver = true;
            UseMiddleMouseOnTaskbaricon = true;
            this.defaultPlayer = MPV.PlayerName;
            this.defaultConnection = "Network connection";
            DirectlyAddPlayerProfileToFavourite = false;
            OnlyShowErrorNotifications = false;
            AmericanEnglish = false;
            // 0 is below 100, so the maximal possible screen height is used, as the Description
            // states.
            PreviewWindow_MaxHeight = 0;
            UseDarkThemeNotifications = true;
            UseSystemNotifications = false;
            UseDarkThemeForTaskbarPreviewWindow = true;
            UseDarkThemeForMainWindow = true;
            InformAboutLastPlaybackPosition = true;
            PlaybackPositions = new List<string>();
            MaxPlaylistpositionsCount = 25;
            AutomaticSubtitlesForPlayer = false;
            PreferredSubtitlesForPlayer = "en";
            AskBeforeClosing = false;
        }

        public static Color ForegroundColor_Dark = Color.LightGray;
        public static Color BackgroundColor_Dark = Color.FromArgb(51, 51, 51);
        public static Color DisabledColor_Dark = Color.FromArgb(30, 30, 30);

        public static Color ForegroundColorButton_Dark = Color.FromArgb(180, 180, 180);
        public static Color BackgroundColorButton_Dark = Color.FromArgb(80, 80, 80);
    }
}
