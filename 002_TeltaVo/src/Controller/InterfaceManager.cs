using TeltaVo.Plugins.UserInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltaVo.Controller
{
    /// <summary>
    /// Keeps the running interface plugins by name and drops each one from the dictionary when it
    /// raises closed.
    /// </summary>
    public class InterfaceManager :IDisposable
    {
        /// <summary>
        /// Guards RunningInterfaces. A C# lock is reentrant, so a closed event raised on the same
        /// thread inside a locked method can run Ip_closed without deadlocking.
        /// </summary>
        object locker = new object();
        public Dictionary<String, InterfacePlugin> RunningInterfaces{ get; set; }

        public InterfaceManager(){
            RunningInterfaces = new Dictionary<String, InterfacePlugin>();
        }

        /// <summary>
        /// Initializes and activates all interface plugins which should be active after start.
        /// </summary>
        public void startActiveInterfaces()
        {
            var itfps = PluginFactory.getInstance().getPluginsOfType<InterfacePlugin>();
            foreach (var itf in itfps)
            {
                if (itf.Settings.IsActivated)
                {
                    itf.closed += Ip_closed;
                    itf.start();
                    try
                    {
                        // Dictionary.Add throws on a duplicate name. The catch logs it so the
                        // remaining activated plugins still get started.
                        addInterface(itf.Name, itf);
                    }
                    catch (Exception ex)
                    {
                        MainController.writeDebug(this, "Error while starting interface " + itf.Name+": "+ex.Message);
                    }
                }
            }
        }

        public HTTP_RemoteControll getRunningHTTP_Remotecontroll()
        {
            InterfacePlugin remoteapi = null;
            // Returns null when nothing runs under this name, and also when the plugin registered
            // there is not an HTTP_RemoteControll.
            if (!RunningInterfaces.TryGetValue("HTTP remote control", out remoteapi))
            {
                return null;
            }
            return remoteapi as HTTP_RemoteControll;
        }

        private void Ip_closed(InterfacePlugin sender)
        {
            lock (locker)
            {
                sender.closed -= Ip_closed;
                string key = null;

                // The plugin does not carry its key, and startInterface can register it under a
                // name the caller chose, so the entry is found by reference. Only the first match
                // is removed.
                foreach (var pair in RunningInterfaces)
                    if (pair.Value == sender)
                    {
                        key = pair.Key; break;
                    }
                if (key != null)
                    RunningInterfaces.Remove(key);

            }
        }

        /// <summary>
        /// Stops the Interface with the given name if one is running where you give the settings, creates an instance of the plugin with the given settings and runs it.
        /// </summary>
        /// <param name="name">The name under which the instance should run.</param>
        /// <param name="settings">The settings of the instance you want to run.</param>
        public InterfacePlugin startInterface(string name, PluginSettings settings)
        {
            lock (locker)
            {
                InterfacePlugin plugin = PluginFactory.getNewInstanceWithCopiedSettings(settings) as InterfacePlugin;

                if (plugin == null)
                    throw new ArgumentException("Given settings are not for an Interface plugin !");

                // The new plugin is started before the old one is ended. If creation or start
                // throws, the instance already running under this name stays registered.
                plugin.start();

                //Stop interface if it's already running
                if (RunningInterfaces.ContainsKey(name))
                {
                    // If end raises closed on this thread, Ip_closed re-enters the lock and may
                    // already have removed the entry, hence the second check.
                    RunningInterfaces[name].end();
                    if (RunningInterfaces.ContainsKey(name))
                        RunningInterfaces.Remove(name);
                }

                RunningInterfaces.Add(name, plugin);
                plugin.closed += Ip_closed;
                return plugin;
            }
        }

        public void addInterface(string name, InterfacePlugin ip)
        {
            lock (locker)
                RunningInterfaces.Add(name, ip);
        }

        public void Dispose()
        {
            lock (locker)
            {
                if (RunningInterfaces != null)
                {
                    //Create a copy first because the Interfaces will remove them from the dictionary when they close
                    var interfaces = RunningInterfaces.Values.ToList();
                    foreach (var i in interfaces)
                        i.end();

                    RunningInterfaces = null;
                }
            }
        }
    }
}
