/*
 * Finds, creates and configures plugins. On first use it loads every .dll from the plugins folder
 * into the current application domain. It then scans all loaded assemblies for classes assignable
 * to Plugin and caches that type list. Types from this application's assembly are always accepted.
 * Types from other assemblies are accepted only under a full license, and they are recorded as
 * external. The singleton instance holds one initialized instance per type for lookups and
 * defaults. The static methods build separate instances with default or copied settings. Plugin
 * update archives are dropped into the same folder and extracted by applyPendingUpdates.
 */
using LansaRio;
using LansaRio.Compression;
using LansaRio.Serialization;
using TeltaVo.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TeltaVo.Plugins.URLResolver;
using TeltaVo.Plugins.Player;
using System.IO;
using System.Reflection.Emit;
using TeltaVo.Model;
using TeltaVo.Plugins.Connection;

namespace TeltaVo.Controller
{
    /// <summary>
    /// This class is responsible for creating plugins.
    /// There should be no other way to access single plugins 
    /// </summary>
    public class PluginFactory
    {
        /// <summary>
        /// Recomputed on every access from the application data path. Loading, updating and update
        /// downloads all use this one folder.
        /// </summary>
        public static string PluginPath
        {
            get
            {
                return System.IO.Path.Combine(MainController.AppDataPath, "plugins");
            }
        }

        /// <summary>
        /// The result is cached after the first call. Plugin files added later, and license
        /// changes, are not seen until the process restarts.
        /// </summary>
        static List<Type> allPluginTypes = null;
        public static List<Type> getAllPluginTypes()
        {
          
            if (allPluginTypes != null)
                return allPluginTypes;


            // Only the current domain is searched, so every plugin assembly is loaded into it.
            var searchAssemblies = new List<AppDomain>();

            //look for plugins in main assembly
            searchAssemblies.Add(AppDomain.CurrentDomain);

            //look for plugins in external plugins
            MainController.writeDebug("PluginFactory", "loading additional plugins");
            // The folder is created if missing, so GetFiles below does not throw on a first run.
            if(!System.IO.Directory.Exists(PluginPath))
                System.IO.Directory.CreateDirectory(PluginPath);

            foreach(string externalPluginFile in System.IO.Directory.GetFiles(PluginPath))
            {
                // The extension check ignores case, so ".DLL" files load too. Any other file, such
                // as a pending update archive, is skipped.
                if (!externalPluginFile.ToLower().EndsWith(".dll"))
                    continue;

                MainController.writeDebug("PluginFactory", "loading plugin: " + externalPluginFile);
                try
                {
                    // A file that fails to load is logged and skipped, so one broken plugin does
                    // not stop the others.
                    Assembly.LoadFrom(externalPluginFile);
                }
                catch (Exception e)
                {
                    MainController.writeDebug("PluginFactory", "error occured while loading plugin: " + e);
                }
            }


            // Without a full license, only plugins built into this assembly are registered.
            bool restrictPluginUsage = !MainController.licenseManagment.HasFullLicense;
            MainController.writeDebug("PluginFactory", "register all plugins");


            List<Type> pluginTypes = new List<Type>();

            foreach (var searchAssembly in searchAssemblies)
            {
                foreach (var a in searchAssembly.GetAssemblies())
                {
                    try
                    {
                        var validTypes = false;
                        // The else pairs with the nearer if. A plugin class from this assembly is
                        // added with no license check. A plugin class from any other assembly is
                        // added only when not restricted, and it is then marked external and its
                        // assembly recorded.
                        foreach (Type t in a.GetTypes())
                            if (t.IsClass && typeof(Plugin).IsAssignableFrom(t))
                                if(t.Assembly == typeof(PluginFactory).Assembly)
                                    pluginTypes.Add(t);

                                //check if limited license or full licensed
                                else if(!restrictPluginUsage)
                                    {
                                        pluginTypes.Add(t);
                                        ExternalPlugins.Add(t.FullName);
                                        validTypes = true;
                                    }

                        // An assembly is recorded only if it supplied at least one external
                        // plugin. Built-in ones never mark it.
                        if (validTypes)
                            LoadedAssemblies.Add(a);
                    }catch (ReflectionTypeLoadException ex)
                    {
                        //Internal plugins (current assembly) should throw no exception, if that happens the next sentence is written...
                        string error = "Error while loading plugin from assembly '" + a.FullName + "'." +
                            "Error was:\n";
                        // GetTypes threw before any type was checked, so none from this assembly
                        // is added. The loop continues with the next assembly.
                        if (ex.InnerException != null)
                            error += ex.InnerException.Message;
                        else
                            error += ex.Message;
                        error += "Please inform the creator of the assembly to fix the problem.";
                        MainController.writeDebug("PluginFactory", error);
                    }
                }
            }
            // The list is stored even if it is empty. An empty result is cached like any other.
            allPluginTypes = pluginTypes;
            return pluginTypes;
        }

        
        /// <summary>
        /// Full type names of plugins that came from outside this assembly. It is filled only under
        /// a full license, so without one isExternalPlugin is false for every plugin.
        /// </summary>
        public static List<string> ExternalPlugins = new List<string>();
        
        /// <summary>
        /// Plugin creator is starting all available 
        /// plugins when it is initiated.
        /// </summary>
        private PluginFactory()
        {
            // Runs once, through getInstance. For each discovered type it builds an instance and
            // initializes it with fresh default settings.
            LoadedPlugins = new List<Plugin>();

            //first load all normal plugins
            foreach (Type pluginType in getAllPluginTypes())
            {
                //create plugin type
                PluginSettings settings = MainSettings.createDefaultSettings(pluginType);
                // The stub constructor is preferred where one exists, so the plugin is set up only
                // once, by initialize on the next line.
                Plugin p = getNewInstanceOf(pluginType);
                p.initialize(settings);
                LoadedPlugins.Add(p);
            }
        }

        /// <summary>
        /// moves the external plugin update files to their target (the plugins folder, thus the update is done)
        /// </summary>
        public static void applyPendingUpdates()
        {
            // With no folder there can be no updates, so the check returns early.
            if (!System.IO.Directory.Exists(PluginPath))
            {
                MainController.writeDebug("PluginFactory", "skip plugin update checking, no plugins folder found");
                return;
            }
                

            MainController.writeDebug("PluginFactory", "checking for new plugin updates");
            foreach (string externPluginUpdateFileAbsolute in System.IO.Directory.GetFiles(PluginPath))
            {
                // ToLower makes this match the ".pluginUpdate" name written by
                // get_PluginUpdate_Action. DLLs and other files are left alone.
                if (!externPluginUpdateFileAbsolute.ToLower().EndsWith(".pluginupdate"))
                    continue;

                string externPluginUpdateFile = System.IO.Path.GetFileName(externPluginUpdateFileAbsolute);
                MainController.writeDebug("PluginFactory", "found external plugin update: " + externPluginUpdateFile );

                bool error = false;
                try
                {
                    // The archive is unpacked directly into the plugins folder. Only updates
                    // applied before the first getAllPluginTypes call are loaded in this session.
                    LansaRio.Compression.Tools.ExtractToDirectory(externPluginUpdateFileAbsolute, PluginPath, true);                    
                    System.IO.File.Delete(externPluginUpdateFileAbsolute);//only remove file when extraction succeeded
                }
                catch (Exception e)
                {
                    // A failed archive is still deleted, so a broken update is not retried at
                    // every start.
                    MainController.writeDebug("PluginFactory", "Error while extracting plugin: " + e.Message);
                    MainController.writeDebug("PluginFactory", "Try to remove the pluginupdate file");
                    // remove plugin file
                    try
                    {
                        System.IO.File.Delete(externPluginUpdateFileAbsolute);
                    }catch (Exception ex)
                    {
                        MainController.writeDebug("PluginFactory", "Error occured while removing pluginupdate file " + ex);
                    }
                    error = true;                    
                }
                if (!error)
                    MainController.writeDebug("PluginFactory", "extracted external plugin update");
            }
        }

        /// <summary>
        /// Returns a callback for a download step. The plugin name is turned into a file name, and
        /// the downloaded file becomes that name plus ".pluginUpdate" in the plugins folder.
        /// </summary>
        public static Action<string> get_PluginUpdate_Action(string pluginName)
        {
            return downloadedFile_Path =>
            {
                var pFileName = Common.getCleanFileName(pluginName);
                // The path is built from the cleaned name, so characters not allowed in file names
                // do not reach the path.
                var pPath = System.IO.Path.Combine(PluginPath, pFileName);

                //the update file is extracted into the plugins folder on the next start
                System.IO.File.Delete(pPath + ".pluginUpdate");
                // The delete just before this clears a previous pending update first, so that the
                // move has a free target and the newest download wins.
                System.IO.File.Move(downloadedFile_Path, pPath + ".pluginUpdate");
            };
        }

        /// <summary>
        /// Instances shared by every lookup on the singleton. getNewInstance methods never add to
        /// it.
        /// </summary>
        public List<Plugin> LoadedPlugins = new List<Plugin>();
        List<AppDomain> LoadedAppDomains = new List<AppDomain>();
        public static List<Assembly> LoadedAssemblies = new List<Assembly>();

        public List<URLResolverPlugin> URLResolverPlugins
        {
            get
            {
                // The locker only serializes readers of this property; other members read
                // LoadedPlugins without it. The generic resolver is put last so that every
                // specific resolver is offered the input first.
                lock (locker)
                {
                    var l = new List<URLResolverPlugin>();
                    //first Add all providers without Youtube_DL
                    foreach (var u in LoadedPlugins)
                        if ((u is URLResolverPlugin) && u.GetType() != GenericURLResolverType)
                            l.Add((URLResolverPlugin)u);

                    //at least LAST add Youtube_DL as all other providers have to be tested first!
                    //Otherwise it will only decline the input (as far as I know)
                    foreach (var u in LoadedPlugins)
                        if (u.GetType() == GenericURLResolverType)
                            l.Add((URLResolverPlugin)u);

                    return l;
                }
            }   
        }
        /// <summary>
        /// Exact type comparison: a subclass of this type counts as a normal resolver and is not
        /// moved to the end.
        /// </summary>
        public Type GenericURLResolverType = typeof(Youtube_DL);
        

        public List<PlayerPlugin> PlayerPlugins
        {
            get
            {
                return getPluginsOfType<PlayerPlugin>();
            }
        }

        /// <summary>
        /// Matches by assignability, so subclasses and interface implementers are included, in
        /// LoadedPlugins order.
        /// </summary>
        public List<T> getPluginsOfType<T>()
        {
            var l = new List<T>();
            foreach (var plugin in LoadedPlugins)
                if (plugin is T)
                    l.Add((T)(object)plugin);
            return l;
        }

        public PlayerPlugin Default_PlayerPlugin
        {
            get
            {
                // The first player whose Name equals the configured default wins. With no match,
                // the first loaded player is returned. With no players at all, First throws
                // InvalidOperationException.
                foreach(var p in PlayerPlugins)
                {
                    if(p.Name == TeltaVo.Model.MainSettings.getCurrent().WindowSettings.DefaultPlayer)
                    {
                        return p;
                    }
                }

                //return any
                return PlayerPlugins.First();
            }
        }

        public TeltaVo.Plugins.Connection.ConnectionPlugin Default_ConnectionPlugin
        {
            get
            {
                // Same choice rule as the default player, using the configured connection name and
                // the same exception when none is loaded.
                var allCl = getPluginsOfType<ConnectionPlugin>();
                foreach (var p in allCl)
                {
                    if (p.Name == MainSettings.getCurrent().WindowSettings.DefaultConnection)
                    {
                        return p;
                    }
                }

                //return any
                return allCl.First();
            }
        }

        /// <summary>
        /// A separate instance with copied settings, so changes to it do not reach the shared
        /// default player.
        /// </summary>
        public PlayerPlugin getNewDefault_PlayerPlugin()
        {
            return (PlayerPlugin)getNewInstanceWithCopiedSettings(Default_PlayerPlugin.Settings);
        }
        
        /// <summary>
        /// Returns the first loaded plugin that is a RemotePlayerController, or null if none is
        /// loaded.
        /// </summary>
        public RemotePlayerController Default_RPC
        {
            get
            {
                var l = new List<RemotePlayerController>();
                foreach (var u in LoadedPlugins)
                    if (u is RemotePlayerController)
                        return (RemotePlayerController)u;
                return null;
            }
        }

        object locker = new object();


        /// <summary>
        /// this is the instance of Plugin  or it's subclasses
        /// associated to the class
        /// </summary>
        /// <param name="pluginType"></param>
        /// <returns></returns>
        public Plugin getPluginInstance(Type pluginType)
        {
            // Needs an exact runtime type; a base type or interface will not match. A miss throws
            // rather than returning null.
            foreach (Plugin ip in LoadedPlugins)
            {
                if (pluginType == ip.GetType())
                    return ip;
            }
            throw new PluginNotAvilableException(pluginType.FullName, "No plugin of Type " + pluginType.FullName + " is loaded.");
        }

        /// <summary>
        /// Matches on Name, returning the first loaded plugin with that name. A miss throws with no
        /// message.
        /// </summary>
        public Plugin getPluginInstance(string pluginName)
        {
            foreach (Plugin ip in LoadedPlugins)
            {
                if (pluginName == ip.Name)
                    return ip;
            }
            throw new PluginNotAvilableException(pluginName, null);
        }

        public static Plugin getNewInstanceOf(PluginSettings settings)
        {
            // Settings name their plugin type, so this delegates to the Type overload. The
            // instance is returned without being initialized.
            return getNewInstanceOf(settings.PluginClass);
        }

        /// <summary>
        /// returns new instance of a specific plugin (by providing its name)
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public static Plugin getNewInstanceOf(string pluginName)
        {
            // A new instance of each discovered type is built until one has the requested name.
            // Every built instance is uninitialized, and null means no type matched.
            foreach(var p in getAllPluginTypes())
            {
                Plugin plugin = getNewInstanceOf(p);
                if (plugin.Name == pluginName)
                    return plugin;
            }
            return null;
        }

        public static Plugin getNewInstanceWithCopiedSettings(PluginSettings settings)
        {
            var newInstance = getNewInstanceOf(settings.PluginClass);

            PluginSettings newSettings = null;

            // Types marked [Serializable], as the PluginSettings base is, get a deep copy.
            // Subclasses that lack the attribute take the JSON route instead.
            if(settings.GetType().IsSerializable)
            {
                newSettings = LansaRio.Common.getDeepCopy<PluginSettings>(settings);
            }else
            {
                PluginSettings tmp = MainSettings.createDefaultSettings(newInstance.Name);
                
                //use JSON Serialization - slower
                string json = JSON_Helper.ObjectToJson(settings, null, null);
                // The JSON of the source is read back onto default settings for the same plugin
                // name. Values missing from the JSON keep their defaults.
                newSettings = JSON_Helper.JsonToObject<PluginSettings>(json, tmp, true);
            }


            // The new instance gets the copy, so the source settings stay independent of it.
            newInstance.initialize(newSettings);
            
            return newInstance;
        }

        public static Plugin getNewInstanceOf(Type pluginType, bool enforceEmptyConstructor = false)
        {                        
            // The parameterless constructor is looked up first. It is used unless a stub
            // constructor is found below.
            ConstructorInfo constructor = pluginType.GetConstructor(new Type[] { }); ;

            if (!enforceEmptyConstructor)
            {
                //check if they have a stub constructor to avoid double initializations
                ConstructorInfo[] infos = pluginType.GetConstructors();
                foreach (ConstructorInfo info in infos)
                {
                    ParameterInfo[] parameters = info.GetParameters();
                    // A constructor whose only parameter is StubConstructorArg marks a cheap
                    // construction path. It is invoked with null as the argument.
                    if (parameters.Length == 1 && parameters[0].ParameterType == typeof(StubConstructorArg))
                    {
                        constructor = info;
                        return (Plugin)constructor.Invoke(new object[] { null });
                    }               

                }              
            }


            // Reached when enforceEmptyConstructor is true or no stub constructor exists.
            return (Plugin)constructor.Invoke(new object[] { });
        }

        /// <summary>
        /// Only its type matters: it lets a plugin declare the stub constructor that
        /// getNewInstanceOf prefers.
        /// </summary>
        public class StubConstructorArg
        {
            public StubConstructorArg()
            {

            }
        }

    

        public static string getNameOfPlugin(Type pluginSettings)
        {
            // Builds a settings object with its parameterless constructor, takes its PluginClass,
            // creates that plugin and returns its Name.
            return getNewInstanceOf((PluginSettings)pluginSettings.GetConstructor(new Type[] { }).Invoke(new object[] { })).Name ;
        }

        public static string DefaultPlayerPluginName
        {
            get
            {
                // The default player is identified by the MPV class's own player name, matching
                // DefaultPlayerPluginType below.
                return TeltaVo.Plugins.Player.MPV.PlayerName;
            }
        }

        public static string DefaultConnectionPluginName
        {
            get
            {
                // Compared against plugin Name values, so it must equal the connection plugin's
                // name exactly.
                return "Network connection";
            }
        }


        public static Type DefaultPlayerPluginType
        {
            get
            {
                return typeof(TeltaVo.Plugins.Player.MPV);
            }
        }
        
        public static bool PluginHasSettings(PluginSettings settings)
        { 
            return PluginHasSettings(settings.GetType());
        }

        /// <summary>
        /// returns if the plugin settings class has properties (somehow useless but it returns true for e.g. WindowSettings)
        /// </summary>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public static bool PluginHasSettings(Type settingsType)
        {
            // DeclaredOnly limits the check to properties the settings subclass itself declares.
            // The base IsActivated and PluginClass are not counted, so EmptyPluginSettings gives
            // false.
            var pInfo = settingsType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            foreach (PropertyInfo p in pInfo)
            {
                // One property with both a public getter and a public setter is enough to return
                // true.
                if (p.GetMethod != null && p.SetMethod != null && p.GetMethod.IsPublic && p.SetMethod.IsPublic )
                    return true;
            }
            return false;

        }

        public static bool isExternalPlugin(Plugin p)
        {
            // Compared by full type name against names recorded during discovery, not by assembly.
            return ExternalPlugins.Contains(p.GetType().FullName);
        }
        
        public static void copySettingsInto(
            PluginSettings source, 
            PluginSettings destination)
        {

            // Property names returned by the source's getExcludedProperties are skipped and keep
            // the destination's values.
            CommonTools.copyProperyValuesTo<PluginSettings>(source, destination, source.getExcludedProperties());
        }

        //singleton stuff
        public static PluginFactory getInstance()
        {
            // Lazy creation on first call. The first call also triggers plugin discovery and the
            // loading of every plugin.
            if (instance == null)
                instance = new PluginFactory();
            return instance;
        }        

        static PluginFactory instance;
    }
}
