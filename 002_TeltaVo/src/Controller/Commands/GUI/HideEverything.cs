/*
 * Command that toggles the whole GUI between hidden and shown: the main window, the tray icon and
 * each player's process window. The two static fields hold the state saved when hiding and are
 * shared by every instance, so one execute hides and the next restores. Both branches run on the
 * main window's thread via BeginInvoke and end by running HidePlayer or ShowPlayer. It is also
 * callable as a parameterless JSON command.
 */
using LansaRio.GUI;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller.Commands.Player;
using TeltaVo.Exceptions;
using TeltaVo.Model;
using TeltaVo.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace TeltaVo.Controller.Commands.GUI
{
    public class HideEverything : ICommand,JSON_Parsable
    {
        public string Name
        {
            get { return "HideEverything"; }
        }

        public HideEverything()
        {
        }

        public void JSON_Init(JObject parameter)
        {
           //nothing to parse
        }

        public JSONCommand_Contract getContract()
        {
            return new JSONCommand_Contract(Name, "Hides/shows TeltaVos complete GUI including all windows and players completly (used with the Bosskey)");
        }

        public void execute()
        {
            if (oldMainWindowState.HasValue) // the tray icon is never shown on Linux, so it cannot tell the state
                MainWindow.WindowInstance.BeginInvoke(new Action(() =>{
                    
                    if(oldMainWindowState.HasValue)
                        MainWindow.WindowInstance.WindowState = oldMainWindowState.Value;

                    // Example: hidden while Minimized with MinimizeToTray on gives showInTaskbar
                    // false; hidden while Normal, or with the setting off, gives true.
                    bool showInTaskbar = true;
                    if (MainSettings.getCurrent().WindowSettings.MinimizeToTray
                        && oldMainWindowState == FormWindowState.Minimized)
                        showInTaskbar = false;


                    MainWindow.WindowInstance.ShowInTaskbar = showInTaskbar;
                    MainWindow.WindowInstance.EnhancedNotifyIcon.Visible = !LansaRio.Common.RunningOnLinux;

                    if (OldWindowStates != null)
                    {
                        MainController.getInstance().playerManager.getPlayers(null); //call getPlayers, so the processes ids are refreshed

                        foreach (var oldstate in OldWindowStates)
                       {
                            try
                            {
                                WindowHelper.setWindowState(oldstate.Key, oldstate.Value);
                            }
                            catch (Exception)
                            {
                                //window does not exist anymore ignore
                            }
                        }
                    }

                    // Clearing both fields makes the next execute take the hide branch again.
                    OldWindowStates = null;
                    oldMainWindowState = null;
                   
                    new ShowPlayer().execute();
                }));
            else
               MainWindow.WindowInstance.BeginInvoke(new Action(() =>
                {
                    // Hide branch: the current state is saved first so the restore branch can put
                    // it back.
                    oldMainWindowState = MainWindow.WindowInstance.WindowState;
                    // ShowInTaskbar rebuilds the window, which Mono does in its normal state, so it is changed first
                    if (MainWindow.WindowInstance.ShowInTaskbar)
                        MainWindow.WindowInstance.ShowInTaskbar = false;
                    MainWindow.WindowInstance.WindowState = FormWindowState.Minimized;

                    MainWindow.WindowInstance.EnhancedNotifyIcon.Visible = false;

           
                    // Each player's process main window is looked up by process id, and its
                    // current show state is recorded before it is hidden.
                    foreach (PlayerPlugin player in MainController.getInstance().playerManager.getPlayers())
                    {
                        int processid = player.RemoteControl.ProcessId;
                        try
                        {
                            IntPtr ptr = Process.GetProcessById(processid).MainWindowHandle;
                            // Created lazily, so it stays null when no player window could be
                            // saved, and the restore branch then skips its loop.
                            if (OldWindowStates == null)
                                OldWindowStates = new Dictionary<IntPtr, WindowHelper.ShowWindowCommands>();
                            // Add throws on a handle already recorded, and the catch swallows
                            // that, so a shared handle is saved and hidden once.
                            OldWindowStates.Add(ptr, WindowHelper.getWindowState(ptr));
                            WindowHelper.setWindowState(ptr, WindowHelper.ShowWindowCommands.Hide);
                        }
                        catch (Exception)
                        {
                            //invalid processid/process has already exited - Ignore and leave
                        }
                    }
               
                    new HidePlayer().execute();
                }));
        }

       /// <summary>
       /// Show state of each player window hidden by the last hide, keyed by window handle; null
       /// when nothing is saved.
       /// </summary>
       public static Dictionary<IntPtr, WindowHelper.ShowWindowCommands> OldWindowStates = null;
        /// <summary>
        /// Main window state before hiding; having a value means the GUI is currently hidden.
        /// </summary>
        public static FormWindowState? oldMainWindowState = null;
    }
}
