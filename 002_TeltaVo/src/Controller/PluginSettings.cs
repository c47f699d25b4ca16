using TeltaVo.View.Components;
using TeltaVo.View.SetupWizard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Settings for an plugin.
    /// Must be serializable.
    /// Settings objects are always instanciated using <code>createDefaultSettings</code> in MainSettings, having 
    /// a constructor is not required, but possible if it's too complex for the central settings.
    /// 
    /// If it's not possible to create the settings using createDefaultSettings (i.e. no Plugin-class-constructor taking a PluginSettings object),
    /// make sure to override <code>PluginSettings().getExcludedProperties()</code>, so that this property is not stored at the central settings.
    /// </summary>
    [Serializable]
    public abstract class PluginSettings
    {
        /// <summary>
        /// This property is used to store if a 
        /// MediaControlLibrary (Plugin) is activated or not by the user within the UI.
        /// Library subclasses should by default be activated.
        /// This constructor only makes sense for the MediaControlLibraryInfo class,
        /// not for the actual settings class of a library.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsActivated
        {
            // Kept out of the property grid; settings GUIs show only browsable properties.
            get;
            set;
        }

        /// <summary>
        /// This property helps the MainController to find the class of the plugin, for which this setting is used.
        /// It is initialized from the constructor.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Type PluginClass
        {
            // Set only by the constructor; PluginFactory uses it to create the plugin instance
            // that owns these settings.
            get;
            private set;
        }

        /// <summary>
        /// If there are any properties of the settings class, which can't be stored within a configuration file and should not be
        /// stored, you can exlclude the return them within this method.
        /// These properties then need to be provided in the plugin manually, otherwise a System.NullReferenceException will occur.
        /// </summary>
        public virtual List<string> getExcludedProperties()
        {
            // Returns a new empty list each call, so callers may change it without affecting later
            // calls.
            return new List<string>(); 
        }

        /// <summary>
        /// Minimal initialization for one PluginSettings.
        /// It's necessary, that subclasses override the constructor and call this constructor via super(pluginClass, isActivated), where pluginClass must
        /// be the class of the plugin itself (e.g. typeof(ZAttoRTMPDump))
        /// </summary>
        /// <param name="pluginClass"></param>
        /// <param name="isActivated"></param>
        public PluginSettings(Type pluginClass, bool isActivated = true)
        {
            // Defaults to activated unless a subclass passes false.
            IsActivated = isActivated;
            PluginClass = pluginClass;
        }

        /// <summary>
        /// Override this method to provider hints if the settings are not ok.<br/>
        /// e.g. check if all required files are available and return true/false
        /// </summary>
        /// <returns></returns>
        public virtual bool checkSettings()
        {
            // The base class reports settings as always valid; subclasses override to add checks.
            return true;
        }

        /// <summary>
        /// This method is called to get the GUI for the checkSettings method.
        /// It should return an object, which implements at least one SetupWizard GUI class.<br/>
        /// e.g. ISetupWizard_GUI, if your check says, that something is wrong, let users edit the problem here.
        /// You could also use another container library like winforms, and just put this conainter here in a
        /// step (just check the examples)
        /// </summary>
        /// <returns></returns>
        public virtual IStep_GUI getCheckSettingsGUI()
        {
            // Null means no check GUI is offered.
            return null;
        }

        /// <summary>
        /// Override this method to check for plugin updates and return true/false if any are available.
        /// </summary>
        /// <returns></returns>
        public virtual bool isUpdateAvailable()
        {
            // The base class never reports an update.
            return false;
        }

        /// <summary>
        /// This method is called to get the GUI for the update process, if <code>isUpdateAvailable()</code> had returned true.
        /// It should return an object, which implements at least one SetupWizard GUI class.<br/>
        /// e.g. IStreamBuffSetupWizard_GUI. Use the method <code>DownloadHelper.getFileDownloadStepGUI()</code> in the GetUpdate method, if you
        /// can provide the download URL for the update. This helps ensuring the download works as expected.
        /// </summary>
        /// <returns></returns>
        public virtual IStep_GUI getUpdateGUI()
        {
            // Null means no update GUI; only asked for when isUpdateAvailable returned true.
            return null;
        }

        /// <summary>
        /// Use this method to return an object, that implements the interface ISettingsGUI, which can be used within a WinForms application
        /// by using <code>GenericPluginGUI</code>.<br/>
        /// Return null if no GUI is available. Your SettingsController-subclass should call "initializeGUI" to initialize the GUI
        /// with the current settings.
        /// </summary>
        /// <returns></returns>
        public virtual SettingsGUI getOptionsGUI()
        {
            // Null means the plugin has no options page.
            return null;
        }

    }

    /// <summary>
    /// This settings class is used whenever the initializing pluginType 
    /// has no settings e.g. Youtube_DL
    /// </summary>
    public class EmptyPluginSettings : PluginSettings
    {
        /// <summary>
        /// Always activated; carries only the plugin class.
        /// </summary>
        public EmptyPluginSettings(Type pluginClass) : base(pluginClass, true) { }
    }
}
