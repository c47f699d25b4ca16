/*
 * Holds the ChatPopout plugin's user settings, with each property described for the settings
 * screen by its Description attribute. The constructor fills in defaults, and -1 in any window
 * coordinate or size means "not set". ChatPopout applies a window layout only when the values it
 * needs are all zero or greater. The static browser checks match on the executable's file name,
 * and ChatPopout uses them to choose command-line flags and to decide whether to move the window
 * itself.
 */
using TeltaVo.Controller;
using TeltaVo.View.Components;
using System;
using System.ComponentModel;
using System.Linq;

namespace TeltaVo.Plugins.ExternalApp
{
    public class ChatPopout_Settings : PluginSettings
    {
        [Description("If false the icon for this plugin is not shown in the context menu of playlistentries for livestreams")]
        public Boolean ShowIcon { get; set; }

        [Description("If false the link to the chatpopout will just be opened as link in the default browser (can't be false in free version)")]
        public Boolean UseCustomBrowser { get; set; }

        [Description("Path of the browser executbale (e.g. firefox.exe)")]
        public String ExecutablePath { get; set; }

        [Description("If true, the new browser will always be above all other windows.")]
        public Boolean AlwaysOnTop { get; set; }

        [Description("(chrome only) If true, a minimal browser window is used.")]
        public Boolean MinimalWindow { get; set; }

        [Description("If true, the new browser will be opened instead of a new tab.")]
        public Boolean OpenNewWindow { get; set; }

        [Description("True if the default window title should be overwritten")]
        public Boolean CustomWindowTitle { get; set; }

        [Description("Browserwindow Position X")]
        public int WindowX { get; set; }

        [Description("Browserwindow Position Y")]
        public int WindowY { get; set; }

        [Description("Browserwindow Width")]
        public int WindowWidth { get; set; }

        [Description("Browserwindow Height")]
        public int WindowHeight { get; set; }

        [Description("Add any further command line parameters go here")]
        public string AdditionalParameter { get; set; }
        
        [Description("If false the url will be opened via custom browser or default browser (depends onthe other settings)")]
        public bool Use_Chatty { get; set; }

        [Description("Path of the chatty executbale chatty.exe")]
        public string Chatty_ExecutablePath { get; set; }

        [Description("Chatty window Position X")]
        public int Chatty_WindowX { get; set; }

        [Description("Chatty window Position Y")]
        public int Chatty_WindowY { get; set; }

        [Description("Chatty window Width")]
        public int Chatty_WindowWidth { get; set; }

        [Description("Chatty window Height")]
        public int Chatty_WindowHeight { get; set; }
        
        [Description("If true Chatty will save all it's settings in the programs folder making in portable (-cd)")]
        public bool Chatty_Portable { get; set; }
        
        [Description("If true new chats will be opened in the already running chatty instance")]
        public bool Chatty_SingleInstance { get; set; }

        [Description("Add any further command line parameters for chatty go here")]
        public string Chatty_AdditionalParameter { get; set; }
        
        /// <summary>
        /// A new settings GUI instance is created on every call.
        /// </summary>
        public override SettingsGUI getOptionsGUI()
        {
            return new ChatPopoutSettings_GUI();
        }

        public ChatPopout_Settings():base(typeof(ChatPopout), true)
        {
            ShowIcon = true;
            UseCustomBrowser = false;
            ExecutablePath = "";
            AlwaysOnTop = false;
            MinimalWindow = false;
            OpenNewWindow = false;
            CustomWindowTitle = false;
            // -1 marks the window layout as unset. For example, with WindowX at -1, ChatPopout
            // adds no --window-position for Chromium and skips MoveWindow for other browsers.
            WindowX = -1;
            WindowY = -1;
            WindowWidth = -1;
            WindowHeight = -1;
            AdditionalParameter = "";
            // The Chatty window is moved only when all four Chatty values are zero or greater. The
            // Chatty path, flags and extra parameters are left at the type defaults, null or
            // false.
            Chatty_WindowX = -1;
            Chatty_WindowY = -1;
            Chatty_WindowWidth = -1;
            Chatty_WindowHeight = -1;
        }

        /// <summary>
        /// Plain case-sensitive substring test, so callers must pass a lowercase name. ChatPopout
        /// passes the lowercased file name without its extension, so "chrome.exe" arrives as
        /// "chrome" and matches.
        /// </summary>
        public static bool IsChromiumBased(string programName)
        {
            return programName.Contains("chrome") || programName.Contains("iron") || programName.Contains("vivaldi");
        }

        /// <summary>
        /// For these browsers ChatPopout puts "-new-window" in front of the url.
        /// </summary>
        public static bool IsFirefoxBased(string programName)
        {
            return programName.Contains("firefox") || programName.Contains("palemoon");
        }

        /// <summary>
        /// True for any name matched by either browser family above.
        /// </summary>
        public static bool IsKnwonBrowser(string programName)
        {
            return IsChromiumBased(programName) || IsFirefoxBased(programName);
        }
    }

    
}
